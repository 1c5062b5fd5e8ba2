/*
 * Shows one received-gold message as a row with trimmed text and sends clicks on its receive
 * button to one stored handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemReceiveGold : MonoBehaviour {

	[SerializeField]
	private Text txt_nguoi_gui;
	
	[SerializeField]
	private Text txt_noi_dung;
	
	[SerializeField]
	private Text txt_ngay_gui;
	
	[SerializeField]
	private Text txt_money;

	[SerializeField]
	private UIButton btn_nhan;

	/// <summary>
	/// Must be set before ShowInfo runs.
	/// </summary>
	public GoldMessage item;
	
	public delegate void ClickHandler();

	public ClickHandler OnClickNhanGold;

	public void ShowInfo()
	{
		// Text over 12 characters keeps the first 12 plus "...", so a 15-character sender shows 12
		// and the ellipsis.
		this.txt_nguoi_gui.text = this.item.Sender.Length >12?this.item.Sender.Substring(0,12)+"...":this.item.Sender;
		this.txt_noi_dung.text = this.item.Content.Length > 12?this.item.Content.Substring(0,12)+"...":this.item.Content;
		this.txt_ngay_gui.text = this.item.Date.Length > 12?this.item.Date.Substring(0,12)+"...":this.item.Date;
		this.txt_money.text = MoneyFormatter.FormatWithGold(this.item.Gold);

		this.btn_nhan.gameObject.SetActive (true);
	}

	public void OnClickNhan()
	{
		if (this.OnClickNhanGold != null) {
			this.OnClickNhanGold ();
		}
	}
	
	/// <summary>
	/// Replaces any earlier handler; a null argument is ignored and keeps the current one.
	/// </summary>
	public void AddClickListener (ClickHandler handler)
	{
		if (null != handler) {
			this.OnClickNhanGold = handler;
		}
	}

}
