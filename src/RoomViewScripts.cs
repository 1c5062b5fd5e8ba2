/*
 * Drives a Unity room screen that lists betting stakes and passes player actions to the
 * controller. On start it unloads other scenes, refreshes the balance, mail badges and game name,
 * and shows or hides buttons and the solo toggle by CurrentGameId. It then either reuses a cached
 * lItemBet or asks the controller with "SendSelectGame". Handlers tagged EVN_UPDATEUI_HANDLER take
 * their inputs from an args array; LoadListBet reorders lItemBet, marks one suggested stake and
 * fills parent_Bet with ItemBetUI items. Clicking a stake checks reachability and the connection
 * with bounded retries, then the balance, before SendSelectBetRequest is sent; other buttons load
 * scenes by name through LoadAssetBundle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using Us.Mobile.CoreBase;
using Interface;

public class RoomViewScripts : BaseAppScript
{
	/// <summary>
	/// Assigned in InitGameScriptInAwake, so a later Awake of another instance overwrites it.
	/// </summary>
	public static RoomViewScripts instance;
	[SerializeField]
	private GameObject img_chip;
	[SerializeField]
	private GameObject img_gold;
	[SerializeField]
	private Transform parent_Bet;
	[SerializeField]
	private Text txt_chip;
	[SerializeField]
	private Text txt_gold;
	[SerializeField]
	private Text txt_game_name;
	[SerializeField]
	private GameObject objSearchTableTheoId;
	[SerializeField]
	private InputField inputIdTable;
	[SerializeField]
	private Text txt_num_mail;
	[SerializeField]
	private GameObject objNumberMailBanh;
	/// <summary>
	/// Stake object kept by ClickBetItem once its network and connection checks pass;
	/// SendSelectedBet sends nothing while it is null.
	/// </summary>
	private GameObject selectedBetObject;
	[SerializeField]
	private GameObject btn_caothu;
	[SerializeField]
	private GameObject btn_hu;
	[SerializeField]
	private Toggle tg_solo;

	/// <summary>
	/// Counts reconnect tries in ClickBetItem. It is reset to 0 on success, when there is no
	/// network, or when the check after the fourth try falls through to the retry prompt.
	/// </summary>
	private int reconnectAttempts;
	/// <summary>
	/// Counts OnClickPlayNow calls and is reset only when it reaches 5, so the fifth call shows an
	/// error instead of sending a request.
	/// </summary>
	private int playNowAttempts;
	/// <summary>
	/// Mirrors whether the search-by-id panel is active; ClickOpenSearchTableTheoId flips it, and a
	/// sent search clears it.
	/// </summary>
	private bool isSearchTableOpen;

	protected override void InitGameScriptInAwake()
	{
		base.InitGameScriptInAwake();
		instance = this;
	}

	protected override IController CreateController()
	{
		// The returned controller receives the named events sent through
		// Controller.OnHandleUIEvent.
		return new LobbyController2(this);
	}

	protected override void InitGameScriptInStart()
	{
		base.InitGameScriptInStart();
		StartCoroutine(StartRoutine());
	}

	private System.Collections.IEnumerator StartRoutine()
	{
		yield return new WaitForEndOfFrame();
		GameControl.instance.UnloadSceneIfLoaded("lobby");
		GameControl.instance.UnloadCasinoScenes();
		GameControl.instance.UnloadLobbyScenes();
		StartCoroutine(UpdateRoomRoutine());
		StartCoroutine(MailBadgeRoutine());
		// These two ids hide btn_caothu; for every other id it is left as it is.
		if (GameBootstrap.PrefsStore.CurrentGameId.Equals(8013.ToString()) || GameBootstrap.PrefsStore.CurrentGameId.Equals(8027.ToString()))
		{
			btn_caothu.SetActive(false);
		}
		btn_hu.SetActive(GameBootstrap.PrefsStore.CurrentGameId.Equals(8004.ToString()));
		PopupAndLoadingScript.instance.ShowLoading(120f);
		GameConfig.maxPlayers = 0;
		if (GameBootstrap.PrefsStore.CurrentGameId.Equals(8005.ToString()))
		{
			tg_solo.gameObject.SetActive(true);
			// Restores the stored solo choice; ClickBetItem writes it back when a stake is chosen.
			tg_solo.isOn = GameBootstrap.PrefsStore.TypePlayGameTlmn == 1;
		}
		else if (GameBootstrap.PrefsStore.CurrentGameId.Equals(8012.ToString()))
		{
			tg_solo.gameObject.SetActive(true);
			tg_solo.isOn = GameBootstrap.PrefsStore.TypePlayGameSam == 1;
		}
		else
		{
			tg_solo.gameObject.SetActive(false);
		}
		// Shows the loading overlay again; SpawnBetItemsRoutine hides it at its end.
		StartCoroutine(CheckBetListRoutine());
		PopupAndLoadingScript.instance.objTaiXiu.SetActive(GameConfig.isTaiXiuEnabled);
	}

	private System.Collections.IEnumerator CheckBetListRoutine()
	{
		yield return new WaitForEndOfFrame();
		PopupAndLoadingScript.instance.ShowLoading();
		// A non-empty lItemBet is reused without a request; only an empty list triggers
		// SendSelectGame.
		if (GameControl.instance.lItemBet.Count > 0)
		{
			// LoadListBet ignores its argument and reads GameControl.instance.lItemBet directly.
			LoadListBet(GameControl.instance.lItemBet);
			yield return null;
			yield break;
		}
		Controller.OnHandleUIEvent("SendSelectGame");
	}

	private System.Collections.IEnumerator UpdateRoomRoutine()
	{
		yield return new WaitForEndOfFrame();
		{
			RefreshRoom();
		}
		yield break;
	}

	public void RefreshRoom()
	{
		UpdateMoney();
		UpdateMailBadge();
		string gameId;
		// TryGetValue leaves gameId null for a missing key, so the title keeps its current text.
		GameConfig.nameMap.TryGetValue(GameBootstrap.PrefsStore.CurrentGameId, out gameId);
		if (!string.IsNullOrEmpty(gameId))
		{
			txt_game_name.text = gameId;
		}
		PopupAndLoadingScript.instance.HideLoading();
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void UpdateInfo(params object[] args)
	{
		UpdateMoney();
	}

	public override void UpdateMoney()
	{
		txt_chip.text = MoneyFormatter.FormatInteger(GameBootstrap.PrefsStore.ChipBalance);
	}

	public void UpdateMailBadge()
	{
		if (GameConfig.unreadMailCount > 0)
		{
			txt_num_mail.transform.parent.gameObject.SetActive(true);
			// The badge's parent is shown with the count for any positive unread count, and hidden
			// at 0 or below.
			txt_num_mail.text = GameConfig.unreadMailCount + string.Empty;
		}
		else
		{
			txt_num_mail.transform.parent.gameObject.SetActive(false);
		}
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void LoadListBet(params object[] args)
	{
		List<RewardData> list = new List<RewardData>();
		// Sort the stakes ascending by Mark, then rebuild lItemBet from the sorted copy. The
		// list is cleared first, so every entry must come from the copy.
		list.AddRange(GameControl.instance.lItemBet.OrderBy((RewardData item) =>
		{
			return item.Mark;
		}).ToList());
		GameControl.instance.lItemBet.Clear();
		// Above eight stakes the order is rearranged; for ten stakes sorted 0 to 9 the result is
		// 0,1,2,3,8,9,4,5,6,7.
		if (list.Count > 8)
		{
			int num = 1;
			for (int i = 0; i <= list.Count / 2; i++)
			{
				if (i < 4)
				{
					GameControl.instance.lItemBet.Add(list[i]);
				}
				else
				{
					// num starts at 1, so the first pick after the four lowest is list[8]. num
					// ends one above the number of such picks and bounds the second loop.
					GameControl.instance.lItemBet.Add(list[7 + num]);
					num++;
				}
			}
			int num2 = 2;
			for (int j = 4; j <= list.Count - num; j++)
			{
				if (j < 8)
				{
					GameControl.instance.lItemBet.Add(list[j]);
				}
				else
				{
					// num carries over from the first loop and num2 starts at 2, so this continues
					// after the last index the first loop took. For example, twelve stakes give
					// 0,1,2,3,8,9,10,4,5,6,7,11.
					GameControl.instance.lItemBet.Add(list[5 + num + num2]);
					num2++;
				}
			}
		}
		else
		{
			// Eight or fewer stakes keep plain ascending Mark order.
			GameControl.instance.lItemBet.AddRange(list);
		}
		// Only one stake is marked as suggested (IsSuggested), because each loop breaks at its first
		// match. CurrentGameId must parse as an integer here, or int.Parse throws.
		if (int.Parse(GameBootstrap.PrefsStore.CurrentGameId) == 8013 || int.Parse(GameBootstrap.PrefsStore.CurrentGameId) == 8027)
		{
			// For these two ids, the suggestion is the first stake in display order whose
			// Mark is strictly below the chip balance.
			for (int k = 0; k < GameControl.instance.lItemBet.Count; k++)
			{
				if (GameControl.instance.lItemBet[k].Mark < GameBootstrap.PrefsStore.ChipBalance)
				{
					GameControl.instance.lItemBet[k].IsSuggested = true;
					break;
				}
			}
		}
		else
		{
			// Scans from the end of the display order and marks the last stake whose Mark times 20
			// fits in the balance; with a balance of 1000, that is the last stake with Mark of 50
			// or less.
			for (int num3 = GameControl.instance.lItemBet.Count - 1; num3 >= 0; num3--)
			{
				if (GameControl.instance.lItemBet[num3].Mark * 20L <= GameBootstrap.PrefsStore.ChipBalance)
				{
					GameControl.instance.lItemBet[num3].IsSuggested = true;
					break;
				}
			}
		}
		// The ItemBet prefab is loaded from the prefabs bundle only while objItemBet is null and
		// is then cached there; later calls reuse it.
		if (PopupAndLoadingScript.instance.objItemBet == null)
		{
			LoadAssetBundle.LoadPrefab("prefabs", "ItemBet", delegate(GameObject itemPrefab)
			{
				PopupAndLoadingScript.instance.objItemBet = itemPrefab;
				StartCoroutine(SpawnBetItemsRoutine(itemPrefab));
			}, null);
		}
		else
		{
			StartCoroutine(SpawnBetItemsRoutine(PopupAndLoadingScript.instance.objItemBet));
		}
	}

	private System.Collections.IEnumerator SpawnBetItemsRoutine(GameObject itemPrefab)
	{
		yield return new WaitForEndOfFrame();
		int i;
		List<GameObject> parentControl;
		// Items are created only when parent_Bet has no children. Otherwise existing children are
		// reused, those beyond the stake count are hidden, and none are added even if there are
		// more stakes than children.
		if (parent_Bet.childCount <= 0)
		{
			parentControl = new List<GameObject>();
			for (i = 0; i < GameControl.instance.lItemBet.Count; i++)
			{
				GameObject val = Instantiate(itemPrefab);
				val.SetActive(true);
				val.transform.SetParent(parent_Bet);
				// Starting at scale zero lets DOScale below grow each item to 1 over 0.2 seconds,
				// with the items starting 0.05 seconds apart.
				val.transform.localScale = Vector3.zero;
				parentControl.Add(val);
			}
			for (i = 0; i < parentControl.Count; i++)
			{
				if (i < GameControl.instance.lItemBet.Count)
				{
					ItemBetUI lUiIBet = parentControl[i].GetComponent<ItemBetUI>();
					lUiIBet.BetInfo = GameControl.instance.lItemBet[i];
					lUiIBet.UpdateView();
					lUiIBet.transform.DOScale(1f, 0.2f);
					yield return new WaitForSeconds(0.05f);
				}
			}
		}
		else
		{
			for (i = 0; i < parent_Bet.childCount; i++)
			{
				GameObject val2 = parent_Bet.GetChild(i).gameObject;
				if (i < GameControl.instance.lItemBet.Count)
				{
					val2.SetActive(true);
					ItemBetUI lUiIBet2 = val2.GetComponent<ItemBetUI>();
					lUiIBet2.BetInfo = GameControl.instance.lItemBet[i];
					lUiIBet2.UpdateView();
					yield return new WaitForSeconds(0.05f);
				}
				else
				{
					val2.SetActive(false);
				}
			}
		}
		// Deactivates the prefab that was passed in; the copies were activated one by one above.
		itemPrefab.SetActive(false);
		PopupAndLoadingScript.instance.HideLoading();
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void UpdateMoneySV(params object[] args)
	{
		// args[0] must be a boxed long; unboxing throws for any other boxed type, such as int.
		long num = (long)args[0];
		// Only a positive amount is added and announced; zero or a negative amount just redraws
		// the current balance.
		if (num > 0)
		{
			GameBootstrap.PrefsStore.ChipBalance += num;
			if (BanhViewScript.instance != null)
			{
				// RemoveReceivedItems is called only while BanhViewScript.instance is set.
				BanhViewScript.instance.RemoveReceivedItems();
			}
			PopupAndLoadingScript.instance.messageSytem.ShowMessage(string.Format(GameBootstrap.Localization.Translate("popup_nhan_tien"), MoneyFormatter.FormatInteger(num)));
		}
		txt_chip.text = MoneyFormatter.FormatInteger(GameBootstrap.PrefsStore.ChipBalance);
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void UpdateName(params object[] args)
	{
		string text = (string)args[0];
		// The name is announced and stored only when it differs, but the loading overlay is hidden
		// in both cases.
		if (!text.Equals(GameBootstrap.PrefsStore.PlayerName))
		{
			PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_doiten_thanhcong"));
			GameBootstrap.PrefsStore.PlayerName = text;
		}
		PopupAndLoadingScript.instance.HideLoading();
	}

	public void ClickBetItem(GameObject betObject)
	{
		// With no network, the message's callback re-runs ClickBetItem with the same object, and
		// the attempt counter restarts.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			PopupAndLoadingScript.instance.HideLoading();
			PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("reconect_disconnect"), delegate
			{
				ClickBetItem(betObject);
			});
			reconnectAttempts = 0;
			return;
		}
		if (!GameControl.instance.cubeia.IsConnected())
		{
			// Allows four reconnect tries, each followed by RetryBetRoutine's one-second wait and
			// a fresh run of these checks. On the fifth failed check the counter resets and the
			// player is asked to retry.
			if (reconnectAttempts < 4)
			{
				GameControl.instance.cubeia.Connect(GameConfig.serverIp, GameConfig.ConnectionPortPrimary);
				StartCoroutine(RetryBetRoutine(betObject));
				reconnectAttempts++;
				return;
			}
			StopCoroutine(RetryBetRoutine(betObject));
			reconnectAttempts = 0;
			if (PopupAndLoadingScript.instance.messageSytem != null)
			{
				PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("reconect_retry"), delegate
				{
					StartCoroutine(RetryBetRoutine(betObject));
				});
			}
			return;
		}
		reconnectAttempts = 0;
		selectedBetObject = null;
		selectedBetObject = betObject;
		// Joining needs a balance of at least ten times the stake's Mark. The suggestion rule
		// uses a stricter twenty-times test.
		if (GameBootstrap.PrefsStore.ChipBalance < selectedBetObject.GetComponent<ItemBetUI>().BetInfo.Mark * 10)
		{
			PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_msg_emty_money"));
		}
		else
		{
			// typePlayGame defaults to 0. For ids 8005 and 8012 the solo toggle sets it to 1, and the
			// choice is stored so the toggle starts the same way next time.
			GameConfig.typePlayGame = 0;
			PopupAndLoadingScript.instance.ShowLoading();
			if (GameBootstrap.PrefsStore.CurrentGameId.Equals(8005.ToString()))
			{
				GameConfig.typePlayGame = ((!tg_solo.isOn) ? 0 : 1);
				GameBootstrap.PrefsStore.TypePlayGameTlmn = GameConfig.typePlayGame;
			}
			else if (GameBootstrap.PrefsStore.CurrentGameId.Equals(8012.ToString()))
			{
				GameConfig.typePlayGame = ((!tg_solo.isOn) ? 0 : 1);
				GameBootstrap.PrefsStore.TypePlayGameSam = GameConfig.typePlayGame;
			}
			SendSelectedBet();
		}
	}

	private System.Collections.IEnumerator RetryBetRoutine(GameObject betObject)
	{
		yield return new WaitForSeconds(1f);
		ClickBetItem(betObject);
	}

	public void SendSelectedBet()
	{
		if (selectedBetObject != null)
		{
			ItemBetUI component = selectedBetObject.GetComponent<ItemBetUI>();
			// Passes the stake's RewardData as args[0] to SendSelectBetRequest.
			SendSelectBetRequest(component.BetInfo);
			PopupAndLoadingScript.instance.ShowLoading();
		}
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void SendSelectBetRequest(params object[] args)
	{
		// args[0] must be a RewardData; the cast throws otherwise.
		Controller.OnHandleUIEvent("SendSelectBetRequest", (RewardData)args[0]);
	}

	public void OnClickBack()
	{
		// Clears both cubeia listeners before loading the lobby scene.
		GameControl.instance.cubeia.SetTableListener(null);
		GameControl.instance.cubeia.SetLeaveListener(null);
		LoadAssetBundle.LoadScene("lobby", "lobby", null, 0.01f);
	}

	public void OnClickAddChip()
	{
		LoadAssetBundle.LoadScene("poaymoenoto", "poaymoenoto", delegate
		{
		}, 0.01f);
	}

	public void OnClickAddGold()
	{
		LoadAssetBundle.LoadScene("poaymoenoto", "poaymoenoto", delegate
		{
		}, 0.01f);
	}

	public void ClickCaoThu()
	{
		LoadAssetBundle.LoadScene("caothu", "caothu", null, 0.01f);
	}

	public void OnClickBanh()
	{
		LoadAssetBundle.LoadScene("banh", "banh", delegate
		{
			// The coroutine is started on this object, so its run is tied to this object's
			// lifetime.
			StartCoroutine(BanhViewScript.instance.ShowPanelRutCoroutine());
		}, 0.01f);
	}

	public void OnClickMail()
	{
		LoadAssetBundle.LoadScene("mail", "mail", null, 0.01f);
	}

	public void OnClickMenu()
	{
		LoadAssetBundle.LoadScene("setting", "setting", null, 0.01f);
	}

	public void OnClickPlayNow()
	{
		// AgainSendPlayNowRequest re-enters here after one second through PlayNowRoutine, so
		// repeated retries stop at the fifth call with an error message.
		playNowAttempts++;
		if (playNowAttempts >= 5)
		{
			playNowAttempts = 0;
			PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_error_vao_ban"));
		}
		else
		{
			Controller.OnHandleUIEvent("SendPlayNowRequest");
			PopupAndLoadingScript.instance.ShowLoading();
		}
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void AgainSendPlayNowRequest(params object[] args)
	{
		StartCoroutine(PlayNowRoutine());
	}

	private System.Collections.IEnumerator PlayNowRoutine()
	{
		yield return new WaitForSeconds(1f);
		OnClickPlayNow();
	}

	public void OnClickChip()
	{
		img_chip.SetActive(true);
		img_gold.SetActive(false);
		// sessionCounter records the selected tab: 0 after OnClickChip, 1 after OnClickGold.
		GameConfig.sessionCounter = 0;
	}

	public void OnClickGold()
	{
		img_chip.SetActive(false);
		img_gold.SetActive(true);
		GameConfig.sessionCounter = 1;
	}

	public void OnClickCreateTable()
	{
		LoadAssetBundle.LoadScene("create_table", "create_table", null, 0.01f);
	}

	public void OnClickHu()
	{
		PopupAndLoadingScript.instance.ShowLoading();
		// An already loaded history_hu scene is loaded again by name with no request. Otherwise
		// SendJackPotRequest is sent, and ShowHistoryJackpot opens the scene with the entries it
		// receives.
		if (SceneManager.GetSceneByName("history_hu").isLoaded)
		{
			LoadAssetBundle.LoadScene("history_hu", "history_hu", null, 0.01f);
		}
		else
		{
			Controller.OnHandleUIEvent("SendJackPotRequest");
		}
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void ShowHistoryJackpot(params object[] args)
	{
		// args[0] must be a List<MetricsSnapshot>. The load callback hides the overlay and hands
		// the list to HistoryHuViewScript.
		List<MetricsSnapshot> jackpotEntries = (List<MetricsSnapshot>)args[0];
		LoadAssetBundle.LoadScene("history_hu", "history_hu", delegate
		{
			PopupAndLoadingScript.instance.HideLoading();
			HistoryHuViewScript.instance.JackPotHistory(jackpotEntries);
		}, 0.01f);
	}

	public void ClickOpenSearchTableTheoId()
	{
		isSearchTableOpen = !isSearchTableOpen;
		objSearchTableTheoId.gameObject.SetActive(isSearchTableOpen);
	}

	public void ClickSearchTableTheoId()
	{
		string text = inputIdTable.text;
		// An empty id sends nothing and leaves the panel open.
		if (!string.IsNullOrEmpty(text))
		{
			Controller.OnHandleUIEvent("SearchTableIdRequest", text);
			objSearchTableTheoId.gameObject.SetActive(false);
			isSearchTableOpen = false;
			PopupAndLoadingScript.instance.ShowLoading();
		}
	}

	private System.Collections.IEnumerator MailBadgeRoutine()
	{
		yield return new WaitForEndOfFrame();
		RefreshMailBadge();
	}

	public void RefreshMailBadge()
	{
		int numberMailInBanh = GameControl.instance.numberMailInBanh;
		// The badge object is shown for a positive numberMailInBanh and hidden otherwise; no count
		// text is written.
		if (numberMailInBanh > 0)
		{
			objNumberMailBanh.SetActive(true);
		}
		else
		{
			objNumberMailBanh.SetActive(false);
		}
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void ShowInviteBox(params object[] args)
	{
		// The args are cast in order to string, int, string, int and int, so a wrong type or a
		// shorter array throws.
		string text = (string)args[0];
		int num = (int)args[1];
		string title = (string)args[2];
		int tableId = (int)args[3];
		int num2 = (int)args[4];
		// The invite prompt appears only when ToggleSettings.InviteEnabled is set. Accepting it
		// searches for the table by its id as a string.
		if (ToggleSettings.InviteEnabled)
		{
			// The message shows the sender text and the fifth argument, and the callback captures
			// tableId for the search.
			PopupAndLoadingScript.instance.messageSytem.ShowMessage(string.Format(GameBootstrap.Localization.Translate("popup_msg_invire"), text, num2), delegate
			{
				Controller.OnHandleUIEvent("SearchTableIdRequest", tableId + string.Empty);
				PopupAndLoadingScript.instance.ShowLoading();
			});
		}
	}
}
