using UnityEngine;

public class PanelSelectTypePlay : MonoBehaviour {

	public void SelectFirstType () {
		// typePlayGame holds the chosen type (0 or 1) before the bet is sent. The dialog closes even
		// when no room view exists.
		GameConfig.typePlayGame=0;
		if (RoomViewScripts.instance != null) {
			RoomViewScripts.instance.SendSelectedBet ();
		}
		this.GetComponent<UIPopUp> ().HideDialog ();
	}

	public void SelectSecondType () {
		GameConfig.typePlayGame=1;
		if (RoomViewScripts.instance != null) {
			RoomViewScripts.instance.SendSelectedBet ();
		}
		this.GetComponent<UIPopUp> ().HideDialog ();
	}
}
