/*
 * Shows trimmed text on a panel whose image fades in over 0.2 seconds. ShowToast then waits 2.5
 * seconds, fades out over 0.2 and deactivates, while ShowToastNoFade stays up until hidden. Null
 * or empty text deactivates it at once.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Toast : MonoBehaviour {

	[SerializeField]
	private Text txt;
	[SerializeField]
	private Image img;
		
	public void ShowToast(string str) {
		if (!string.IsNullOrEmpty (str)) {
			this.txt.text = str.Trim ();
			this.gameObject.SetActive (true);
			this.img.color=new Color32(255,255,255,0);
			// Killing running tweens on img stops an earlier fade-out from deactivating the toast
			// while the new text shows.
			this.img.DOKill ();
			this.img.DOFade (1, 0.2f).OnComplete(StartCountdownToAlert);
		} else {
			this.gameObject.SetActive (false);
		}
	}

	void StartCountdownToAlert () {
		this.img.DOFade (0, 0.2f).SetDelay(2.5f).OnComplete(delegate() {
			this.gameObject.SetActive (false);
		});
	}

	public void ShowToastNoFade(string str) {
		if (!string.IsNullOrEmpty (str)) {
			this.txt.text = str.Trim();
			this.gameObject.SetActive (true);
			this.img.color=new Color32(255,255,255,0);
			this.img.DOKill ();
			this.img.DOFade (1, 0.2f);
		} else {
			this.gameObject.SetActive (false);
		}
	}
}
