/*
 * Scrolls one line of text leftward as a banner. showThisPriorityAlert queues distinct messages
 * that each play once, in order, and ShowMessage keeps a single repeating message that plays
 * whenever the queue is empty. Update moves the text every frame, and at the end of each pass it
 * picks the next text and restarts it at the right edge.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Alert : MonoBehaviour {

	[SerializeField]
	private Text txt_alert;

	const float DELTA_X = 420;
	/// <summary>
	/// Only x is used: the position where a pass ends, set to -420 minus the text's preferred width
	/// so the whole line has left the view.
	/// </summary>
	private Vector3 startPos;
	Vector3 endPos;
	/// <summary>
	/// Scroll speed in local units per second; a 300-wide text runs from 420 to -720, which is 1140
	/// units and about 7.6 seconds.
	/// </summary>
	private float speed = 150;

	/// <summary>
	/// Priority messages in arrival order; a text already waiting is not added again.
	/// </summary>
	private List<string> listMsg=new List<string>(); 
	private string msgNormal=string.Empty;

	public void ShowMessage(string str) {
		// Empty text, a loaded "login" scene or GameConfig.gameNotification being false hides the
		// banner instead of showing it.
		if (string.IsNullOrEmpty (str) || SceneManager.GetSceneByName ("login").isLoaded || ! GameConfig.gameNotification) {
			this.gameObject.SetActive (false);
			return;
		}
		this.msgNormal = str;
		// While a pass is running, the new text only replaces msgNormal and appears when the
		// current pass ends.
		if (!(this.gameObject.activeSelf)) {
			this.txt_alert.text = this.msgNormal;
			this.gameObject.SetActive (true);
			this.txt_alert.transform.localPosition = new Vector3 (DELTA_X, 0, 0);
			float w=LayoutUtility.GetPreferredWidth (txt_alert.rectTransform);
			startPos.x = -420-w;
		}
	}

	public void showThisPriorityAlert(string str) {
		if (string.IsNullOrEmpty (str) || SceneManager.GetSceneByName ("login").isLoaded || ! GameConfig.gameNotification) {
			this.gameObject.SetActive (false);
			return;
		}
		if (!(listMsg.Contains(str))) {
			listMsg.Add (str);
		}
		if (!(this.gameObject.activeSelf)) {
			this.txt_alert.text = this.listMsg [0];
			this.gameObject.SetActive (true);
			this.txt_alert.transform.localPosition = new Vector3 (DELTA_X, 0, 0);
			float w=LayoutUtility.GetPreferredWidth (txt_alert.rectTransform);
			startPos.x = -420-w;
		}
	}

	void Update() {
		Vector3 pos = this.txt_alert.transform.localPosition;
		pos.x -= Time.deltaTime * speed;
		this.txt_alert.transform.localPosition = pos; 
		if (pos.x <= startPos.x) {
			if (listMsg.Count > 0 && this.txt_alert.text == this.listMsg [0]) {
				// The head of the queue is dropped at the end of its own pass.
				listMsg.RemoveAt (0);
			}
			if (listMsg.Count <= 0) {
				if (string.IsNullOrEmpty (msgNormal)) {
					this.gameObject.SetActive (false);
				} else {
					this.txt_alert.text=this.msgNormal;
					float w=LayoutUtility.GetPreferredWidth (txt_alert.rectTransform);
					startPos.x = -420-w;
					this.txt_alert.transform.localPosition = new Vector3 (DELTA_X, 0, 0);
				}
			} else {
				this.txt_alert.text=this.listMsg[0];
				float w=LayoutUtility.GetPreferredWidth (txt_alert.rectTransform);
				startPos.x = -420-w;
				this.txt_alert.transform.localPosition = new Vector3 (DELTA_X, 0, 0);
			}
		}
	}
}
