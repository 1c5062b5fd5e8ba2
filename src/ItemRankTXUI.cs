/*
 * Fills one ranking row from a SummaryRecord with rank, name and formatted money, adding a rank
 * sprite near the top.
 */
using UnityEngine;

public class ItemRankTXUI : MonoBehaviour {

	[SerializeField]
	private UnityEngine.UI.Text txt_rank;

	[SerializeField]
	private UnityEngine.UI.Text txt_acc;

	[SerializeField]
	private UnityEngine.UI.Text txt_money_win;

	[SerializeField]
	private UnityEngine.UI.Image img_rank;

	public void ShowRank(SummaryRecord rank)
	{

		// Ranks up to 3 load "rank_" plus the number from the ui bundle, e.g. rank 2 loads rank_2.
		if (rank.Rank <= 3) {
			this.img_rank.gameObject.SetActive (true);
			LoadAssetBundle.LoadSpriteToImage (this.img_rank, "ui", "rank_" + rank.Rank);
		} else {
			this.img_rank.gameObject.SetActive (false);
		}

		this.txt_rank.text = rank.Rank + "";
		this.txt_acc.text = rank.Name;
		this.txt_money_win.text = MoneyFormatter.FormatInteger (rank.Money);
	}
}
