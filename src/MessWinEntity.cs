/*
 * Chat-history entry showing a win caption and a row of mini card images filled from numeric card
 * codes.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessWinEntity : ChatHistoryEntity {
	[SerializeField]
	Image[] cardsImage;
	[SerializeField]
	Text txt;
	[SerializeField]
	GameObject CardWinContainer;
	public MessWinEntity () {
	}

	private void Start () {

	}

	public void ShowCardImages (int[] arrcards) {
		for (int i = 0; i < arrcards.Length; i++) {
			if (arrcards [i] != 0) {
					PopupAndLoadingScript.instance.LoadMiniCardSprite (cardsImage [i], Card.GAME_MAU_BINH_POKER [arrcards [i] - 1] - 1);
			} else {
				// A zero first code hides the whole card row and stops; a later zero leaves that
				// slot untouched.
				if (i == 0) {
					CardWinContainer.SetActive (false);
					return;
				}

			}
		}
	}

	public void SetWinText (string s) {
		this.txt.text = s;
	}



}
