/*
 * Shows one denomination tile of the safe with its icon and item count. Setup sets amount,
 * selected look and count; AddId counts items one at a time and keeps their ids. Clicking a
 * selected tile opens ShowPanelRut with amount, count and ids; an unselected tile sends a service
 * request with evt "10", the amount and the player name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemSafeGold : MonoBehaviour {

	[SerializeField]
	private Image img_value;

	[SerializeField]
	private Image img_bkg;

	[SerializeField]
	private Text txt_count;

	public long Amount{
		get ;
		set;
	}

	public int Count{
		get ;
		set;
	}

	public bool isRut = false;

	public List<int> list_id = new List<int>();

	public void Setup(long moneyValue,int countValue,	bool isSelect,int id){
		this.img_bkg.enabled = isSelect;
		// Selected tiles show their background and tilt the icon 20 degrees.
		this.img_value.transform.localEulerAngles = new Vector3 (0, 0, isSelect?20:0);

		this.Amount = moneyValue;
		this.isRut = isSelect;

		// Amounts outside the six listed values keep the icon_50k sprite.
		string nameValue = "icon_50k";
		switch (moneyValue) {
			case 50000 : 
				nameValue = "icon_50k";
				break;
			case 200000 : 
				nameValue = "icon_200k";
				break;
			case 500000 : 
				nameValue = "icon_500k";
				break;
			case 1000000:
				nameValue = "icon_1m";
				break;
			case 2000000:
				nameValue = "icon_2m";
				break;
			case 5000000:
				nameValue = "icon_5m";
				break;
		}

		LoadAssetBundle.LoadSpriteToImage(img_value, "ui", nameValue);

		// A zero or negative amount forces count 0, which hides the label and clears the ids.
		if (moneyValue <= 0) {
			countValue = 0;
		}

		this.SetCount (countValue);
	}

	public void AddId(int id){
		Count++;
		this.txt_count.text = Count + "";
		// After the increment only a count that started negative lands here; otherwise the id is
		// kept.
		if (Count <= 0) {
			this.txt_count.gameObject.SetActive (false);
			this.list_id.Clear ();
		}else{
			this.txt_count.gameObject.SetActive (true);
			this.list_id.Add (id);
		}
	}

	public void SetCount(int value){
		this.Count = value;
		this.txt_count.text = Count + "";
		if (Count <= 0) {
			this.txt_count.gameObject.SetActive (false);
			this.list_id.Clear ();
		}else{
			this.txt_count.gameObject.SetActive (false);
		}
	}

	public void OnClick(){
		if (isRut) {
			if (Count <= 0) {
				PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate ("banh_ko_du_tien_rut"));
				return;
			}
			BanhViewScript.instance.ShowPanelRut (Amount,Count, list_id.ToArray());
		}else{
			PopupAndLoadingScript.instance.ShowLoading ();
			var sendObject = new Newtonsoft.Json.Linq.JObject();
			sendObject["evt"] = "10";
			sendObject["AG"] = Amount;
			sendObject["Name"] = GameBootstrap.PrefsStore.PlayerName;
			GameControl.instance.cubeia.SendServiceTransport(sendObject);
		}
	}
}
