/*
 * Holds a scene-wide instance that loads shared UI prefabs from asset bundles and offers helpers
 * for the loading overlay, the toast, the scrolling alert and mini card sprites. LoadUiPrefabs has
 * to run before the other helpers can reach their objects, because each field is filled only
 * inside its load callback; until then the helpers that null-check these fields do nothing. Mini
 * card sprites are loaded once per index and kept in listMiniCardImage for later calls.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class PopupAndLoadingScript : MonoBehaviour {

	public static PopupAndLoadingScript instance;

	public PanelMessageSytem messageSytem;
	public PanelMessageSytem messageUpdate;
	[HideInInspector]
	public GameObject objLoading;
	[HideInInspector]
	public Toast toast;
	[HideInInspector]
	public Alert alert;

	[SerializeField]
	private GameObject objParent;
	[SerializeField]
	private GameObject parentAlert;

	[HideInInspector]
	public GameObject objCard;
	[HideInInspector]
	public GameObject objPlayer;
	[HideInInspector]
	public GameObject objPlayerMauBinh;
	[HideInInspector]
	public GameObject objPlayerPoker;
	[HideInInspector]
	public GameObject objPlayerTaLa;
	public GameObject objItemGame;
	public GameObject objTaiXiu;
	[HideInInspector]
	public GameObject objItemBet;

	/// <summary>
	/// Cache of card sprites indexed 0 to 51; a null slot means not loaded yet or failed.
	/// </summary>
	public List<Sprite> listMiniCardImage=new List<Sprite> (); 

	void Awake() {
		instance = this;
	}

	public void LoadUiPrefabs () {
		// Each prefab is requested only while its field is null, so repeated calls reuse what is
		// already loaded; a field stays null until its callback runs.
		if (objLoading == null) {
			LoadAssetBundle.LoadPrefab ("panelwait", "PanelWait", 
				delegate(GameObject objBundle) {
					objLoading = objBundle;
					// Each loaded object is parented under objParent at the origin with unit scale
					// and left inactive until something shows it.
					objLoading.transform.SetParent (objParent.transform);
					objLoading.transform.localPosition = Vector3.zero;
					objLoading.transform.localScale = Vector3.one;
					objLoading.SetActive (false);}
				, null);
		}

		if (toast == null) {
			LoadAssetBundle.LoadPrefab ("toast", "Toast", 
				delegate(GameObject objBundle) {
					toast = objBundle.GetComponent<Toast> ();
					toast.transform.SetParent (objParent.transform);
					toast.transform.localPosition = Vector3.zero;
					toast.transform.localScale = Vector3.one;
					toast.gameObject.SetActive (false);}
				, null);
		}

		if (alert == null) {
			LoadAssetBundle.LoadPrefab ("alert", "Alert", 
				delegate(GameObject objBundle) {
					alert = objBundle.GetComponent<Alert> ();
					// The alert alone goes under parentAlert, 200 units above its origin, and
					// PositionAlert can move it later.
					alert.transform.SetParent (parentAlert.transform);
					alert.transform.localPosition = new Vector3(0,200,0);
					alert.transform.localScale = Vector3.one;
					alert.gameObject.SetActive (false);}
				, null);
		}

		if (objCard == null) {
			LoadAssetBundle.LoadPrefab ("prefabs", "card", 
				delegate(GameObject objBundle) {
					objCard = objBundle;
					objCard.transform.SetParent (objParent.transform);
					objCard.transform.localPosition = Vector3.zero;
					objCard.transform.localScale = Vector3.one;
					objCard.SetActive (false);}
				, null);
		}

		if (objPlayer == null) {
			LoadAssetBundle.LoadPrefab ("prefabs", "Player", 
				delegate(GameObject objBundle) {
					objPlayer = objBundle;
					objPlayer.transform.SetParent (objParent.transform);
					objPlayer.transform.localPosition = Vector3.zero;
					objPlayer.transform.localScale = Vector3.one;
					objPlayer.SetActive (false);}
				, null);
		}

		if (objPlayerTaLa == null) {
			LoadAssetBundle.LoadPrefab ("prefabs", "PlayerTaLa", 
				delegate(GameObject objBundle) {
					objPlayerTaLa = objBundle;
					objPlayerTaLa.transform.SetParent (objParent.transform);
					objPlayerTaLa.transform.localPosition = Vector3.zero;
					objPlayerTaLa.transform.localScale = Vector3.one;
					objPlayerTaLa.SetActive (false);}
				, null);
		}

		if (objPlayerPoker == null) {
			LoadAssetBundle.LoadPrefab ("prefabs", "PlayerPoker", 
				delegate(GameObject objBundle) {
					objPlayerPoker = objBundle;
					objPlayerPoker.transform.SetParent (objParent.transform);
					objPlayerPoker.transform.localPosition = Vector3.zero;
					objPlayerPoker.transform.localScale = Vector3.one;
					objPlayerPoker.SetActive (false);}
				, null);
		}

		if (objPlayerMauBinh == null) {
			LoadAssetBundle.LoadPrefab ("prefabs", "PlayerMauBinh", 
				delegate(GameObject objBundle) {
					objPlayerMauBinh = objBundle;
					objPlayerMauBinh.transform.SetParent (objParent.transform);
					objPlayerMauBinh.transform.localPosition = Vector3.zero;
					objPlayerMauBinh.transform.localScale = Vector3.one;
					objPlayerMauBinh.SetActive (false);}
				, null);
		}

		if (objItemBet == null) {
			LoadAssetBundle.LoadPrefab ("prefabs", "ItemBet", 
				delegate(GameObject objBundle) {
					objItemBet = objBundle;
					objItemBet.transform.SetParent (objParent.transform);
					objItemBet.transform.localPosition = Vector3.zero;
					objItemBet.transform.localScale = Vector3.one;
					objItemBet.SetActive (false);}
				, null);
		}
	}

	public void ShowLoading () {
		if (objLoading != null && !( objLoading.activeInHierarchy)) {
			objLoading.SetActive (true);
		}
	}

	/// <summary>
	/// Shows the loading overlay and takes it down after timeout seconds, if nothing has by then.
	/// </summary>
	public void ShowLoading (float timeout) {
		ShowLoading ();
		// Cancelling first means only the latest timeout counts: calling with 5 and then 10 hides
		// the overlay 10 seconds after the second call.
		CancelInvoke ("HideLoading");
		Invoke ("HideLoading", timeout);
	}

	public void HideLoading () {
		if (objLoading != null && objLoading.activeInHierarchy) {
			objLoading.SetActive (false);
		}
	}

	public void ClearAllPopups () {
		if (alert != null) {
			// An empty string makes showThisPriorityAlert and ShowToast deactivate their objects;
			// alerts already queued stay in the alert's list.
			alert.showThisPriorityAlert (string.Empty);
		}
		if (messageSytem != null) {
			messageSytem.HideAlert ();
		}
		if (toast != null) {
			toast.ShowToast (string.Empty);
		}
	}


	public void PositionAlert(float y) {
		// y is given against a 720-high reference and offset by 25: with Screen.height 1080 and y
		// 100 it becomes 1080*125/720 = 187.5, so the alert is placed at the horizontal centre
		// that far below the top, converted with parentAlert.InverseTransformPoint.
		y = Screen.height * (y + 25) / 720;
		alert.transform.localPosition = parentAlert.transform.InverseTransformPoint (new Vector3(Screen.width/2,Screen.height-y,0));
	}

	public void ShowTurnToast () {
		// The toast appears only when a TaiXiu view exists and its myTurn returns true.
		if (TaiXiuViewScript.instance!=null && TaiXiuViewScript.instance.myTurn ())
			toast.ShowToast (GameBootstrap.Localization.Translate ("popup_msg_turn_me"));
	}

	public void LoadMiniCardSprite(Image image,int index) {
		StartCoroutine (GetImage(image,index));
	}

	IEnumerator GetImage(Image image,int index) {

		// The first call fills 52 null slots, one per card; index must lie in 0 to 51 or the
		// indexer throws, and index 0 loads the sprite MCard_1.
		if (listMiniCardImage.Count == 0) {
			for (int i = 0; i < 52; i++) {
				listMiniCardImage.Add (null);
			}
		}

		bool stateError=false;
		if (listMiniCardImage [index] == null) {
			LoadAssetBundle.loadSprite (delegate(Sprite obj) {
				listMiniCardImage[index]=obj;
				}, 
				"minicard", "MCard_" + (index + 1), delegate {
				}, delegate {
					listMiniCardImage[index]=null;
					stateError=true;
				});
			// This sees a failure only if the error callback already ran inside loadSprite.
			if (stateError) {
				Logger.LogMessage("fail :v", null);
			}
		}
		// Waits across frames until the load callback fills the slot or the load fails, then assigns the sprite.
		yield return new WaitUntil (() => stateError || listMiniCardImage [index] != null);
		// On failure the image keeps whatever sprite it already had.
		if (stateError) {
			yield break;
		}
		image.sprite=listMiniCardImage [index];
	}

}
