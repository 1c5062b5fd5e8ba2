/*
 * Shows one ranking row: SetEntry fills rank, name and score at once, while Update checks each
 * frame until that row's avatar texture is ready.
 */
using UnityEngine;

public class ItemRankUI : MonoBehaviour {

	public RankEntry Entry {
		get;
		set;
	}

	[SerializeField]
	private UnityEngine.UI.Text txt_rank;
	
	[SerializeField]
	private UnityEngine.UI.Text txt_name;

	[SerializeField]
	private UnityEngine.UI.Text txt_score;

	[SerializeField]
	private UnityEngine.UI.RawImage raw_avata;

	[SerializeField]
	private GameObject objBorderAvatar;

	/// <summary>
	/// Turns true once an avatar is assigned, which stops Update from checking again.
	/// </summary>
	private bool isLoadAvata = false;

	public void SetEntry(RankEntry ani)
	{
		this.Entry = ani;
		this.txt_rank.text = ani.Rank + "";
		this.txt_name.text = ani.Name;
		this.txt_score.text = ani.Score + "";
	}

	void Update()
	{
		if (!isLoadAvata && Entry != null) {
			// Expert entries read from CaoThuViewScript, others from VuaBaiViewScript; both lists
			// are indexed by category, then by Rank - 1, so rank 1 uses slot 0.
			if (Entry.IsExpert) {
				if ((CaoThuViewScript.instance.texture_avatas [Entry.CategoryIndex].Count > Entry.Rank - 1) &&
					(CaoThuViewScript.instance.texture_avatas [Entry.CategoryIndex] [Entry.Rank - 1] != null)) {
					this.SetBorderActive (true);
					this.raw_avata.texture = CaoThuViewScript.instance.texture_avatas [Entry.CategoryIndex] [Entry.Rank - 1];
					isLoadAvata = true;
				}
			} else {
				if ((VuaBaiViewScript.instance.texture_avatas [Entry.CategoryIndex].Count > Entry.Rank - 1) &&
					(VuaBaiViewScript.instance.texture_avatas [Entry.CategoryIndex] [Entry.Rank - 1] != null)) {
					this.SetBorderActive (true);
					this.raw_avata.texture = VuaBaiViewScript.instance.texture_avatas [Entry.CategoryIndex] [Entry.Rank - 1];
					isLoadAvata = true;
				}
			}
		}
	}

	/// <summary>
	/// Does nothing when no border object is set.
	/// </summary>
	public void SetBorderActive(bool isShow)
	{
		if (objBorderAvatar != null) {
			objBorderAvatar.SetActive (isShow);
		}
	}
}
