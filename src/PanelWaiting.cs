/*
 * Keeps a static instance of a waiting panel that hides itself 15 seconds after each enable unless
 * HidePanel runs sooner.
 */
using UnityEngine;
using System.Collections;

public class PanelWaiting : MonoBehaviour {

	public static PanelWaiting instance;

	void Awake() {
		instance = this;
	}

	void OnEnable( ) {
		StopCoroutine (WaitOut ());
		StartCoroutine (WaitOut ());
	}

	public void HidePanel () {
		this.gameObject.SetActive (false);
	}

	IEnumerator WaitOut(){
		yield return new WaitForSeconds (15f);
		HidePanel ();
	}
}
