/*
 * Drives the table screen of a seated card game with up to five seats: it turns server updates
 * into seated player views, dealt cards, bet chips and the showdown, and sends the local player's
 * actions to the controller. Methods tagged HandleUpdateEvent receive server updates through
 * object arrays, keep listPlayersView in seat order and hand it to
 * GameControl.ArrangePlayersSeats. A round runs from HandleChiaBai (deal and ante) through
 * HandleDatCuoc (bets), HandleLatBaiLen (extra cards) and KetThucGameRoiGameMoiThoi (showdown).
 * isPlaying is the shared gate: joins, leaves, exits and money credits wait on it in coroutines
 * until ShowdownRoutine clears it. SetInfoTable must run first, since the ante, the raise step and
 * the first gather all read GameConfig.tableBet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class XiToView : Us.Mobile.CoreBase.BaseAppScript
{
	/// <summary>
	/// Set in Awake; a later instance overwrites an earlier one.
	/// </summary>
	public static XiToView instance;

	[SerializeField]
	private Text idTableTxt;

	[SerializeField]
	private Text muccuocTxt;

	[SerializeField]
	private GameObject objTheo;

	[SerializeField]
	private GameObject objTo;

	[SerializeField]
	private GameObject objBoLuot;

	[SerializeField]
	private GameObject objCardTable;

	[SerializeField]
	private GameObject objPanelPlayers;

	[SerializeField]
	private GameObject objBatDau;

	[SerializeField]
	private GameObject objSanSang;

	[SerializeField]
	private CardTableManager cardTableManager;

	[SerializeField]
	private GameObject bg_change_scene;

	[SerializeField]
	private Transform[] tf_pos_player;

	public Transform[] tf_pos_arraychip;

	[SerializeField]
	private Text typeCardTxt;

	/// <summary>
	/// True from a deal or a reconnect until ShowdownRoutine ends; coroutines that use WaitUntil on
	/// it resume once it goes false.
	/// </summary>
	private bool isPlaying;

	[SerializeField]
	private Text totalAGTxt;

	[SerializeField]
	private Transform centerTable;

	[SerializeField]
	private Text message;

	[SerializeField]
	private Text betSliderText;

	[SerializeField]
	private Text theoTxt;

	[SerializeField]
	private GameObject messagePanel;

	[SerializeField]
	private Slider betSlider;

	[SerializeField]
	private GameObject betPanel;

	private bool isSeated;

	[SerializeField]
	private Text[] moneyBetTexts;

	[SerializeField]
	private Text currAgBetText;

	[SerializeField]
	private Text betHientaiText;

	[SerializeField]
	private Transform dealerPos;

	[SerializeField]
	private Text timeCountDownTxt;

	/// <summary>
	/// Seated views in seat order, kept to at most maxPlayers entries; FindPlayer looks players up
	/// here by exact name.
	/// </summary>
	public List<PlayersViewScript> listPlayersView = new List<PlayersViewScript>();

	private List<GameObject> spawnedPlayers = new List<GameObject>();

	/// <summary>
	/// DisableBetPanelPlayer destroys the game objects of these cards and then empties the list.
	/// </summary>
	private List<Card> extraCards = new List<Card>();

	[SerializeField]
	private List<Card> cardTrenBan = new List<Card>();

	/// <summary>
	/// Views queued by LeaveTable; LeaveTableRoutine fades them out, removes them from
	/// listPlayersView and clears this list.
	/// </summary>
	private List<PlayersViewScript> leavingPlayers = new List<PlayersViewScript>();

	/// <summary>
	/// The local hand's card ids from a reconnect, passed to DeckPlayRules.ComputeResponse to pick
	/// cards to highlight.
	/// </summary>
	private List<int> myCardIds = new List<int>();

	/// <summary>
	/// Set by a join handler when a view's name matches the stored player name; later host checks
	/// and UpdateMoney go through it.
	/// </summary>
	private PlayersViewScript localPlayer;

	/// <summary>
	/// Reset at each deal so ChooseCard sends only the first pick of a round.
	/// </summary>
	private bool hasChosenCard;

	/// <summary>
	/// Taken from a bet update only when its pot value is above zero; the card reveal and the
	/// showdown gather use it.
	/// </summary>
	private int totalPot;

	/// <summary>
	/// Highest stake of the round: starts at the table bet in NewRoundRoutine and is raised by
	/// HandleDatCuoc.
	/// </summary>
	private int currentBet;

	private int maxPlayers = 5;

	/// <summary>
	/// Gate for ClickBatDau; KetThucGameRoiGameMoiThoi clears it and seating, host change or the
	/// post-round cleanup sets it again.
	/// </summary>
	private bool canStart = true;

	/// <summary>
	/// True after joining a game already in progress; it lets Back and LeaveTableRoutine skip
	/// waiting for the round to end.
	/// </summary>
	private bool joinedMidGame;

	/// <summary>
	/// With foldedCount: when foldedCount reaches roundPlayerCount - 1, the local result shows the
	/// plain win or lose text. With 3 players and 2 folds, 3 - 1 &lt;= 2 holds.
	/// </summary>
	private int roundPlayerCount;

	private int foldedCount;

	[SerializeField]
	private Image objItemChatAction;

	/// <summary>
	/// Checked by TurnCountdownRoutine after each one-second wait; HandleSetDealer sets it.
	/// </summary>
	private bool stopCountdown;

	private string lastBettor = string.Empty;

	private bool isLeaving;

	/// <summary>
	/// Counts connection tries in WaitConnectToLeaveTable; it allows four before the retry popup
	/// and is reset on success or at that popup.
	/// </summary>
	private int reconnectAttempts;

	protected override void InitGameScriptInAwake()
	{
		base.InitGameScriptInAwake();
		instance = this;
	}

	/// <summary>
	/// The controller built here receives this view; the Controller calls below (StartController,
	/// OnHandleUIEvent, StopController) go to it.
	/// </summary>
	protected override Interface.IController CreateController()
	{
		return new TableController(this);
	}

	/// <summary>
	/// The two coroutines run side by side, so the seat refresh two seconds later can follow
	/// seating done by a join handler in between.
	/// </summary>
	protected override void InitGameScriptInStart()
	{
		base.InitGameScriptInStart();
		messagePanel.SetActive(false);
		message.text = string.Empty;
		StartCoroutine(StartupSequence());
		StartCoroutine(DelayedTableRefresh());
		GameControl.instance.historyChat.Clear();
	}

	/// <summary>
	/// Waits one frame, sets the card game type and unloads the login, room and lobby scenes, then
	/// starts the controller behind the loading overlay. The chat action image is moved under the
	/// players panel and hidden for SpawnEmojiEffect to use later.
	/// </summary>
	private IEnumerator StartupSequence()
	{
		yield return new WaitForEndOfFrame();
		Card.SetTypeGame(69);
		GameControl.instance.UnloadSceneIfLoaded("login");
		GameControl.instance.UnloadSceneIfLoaded("room");
		GameControl.instance.UnloadLobbyScenes();
		if (!bg_change_scene.activeSelf)
		{
			bg_change_scene.SetActive(true);
		}
		PopupAndLoadingScript.instance.ShowLoading(10f);
		Controller.StartController();
		objItemChatAction.transform.SetParent(objPanelPlayers.transform);
		objItemChatAction.gameObject.SetActive(false);
	}

	private void Update()
	{
		base.Update();
	}

	/// <summary>
	/// A second seat layout pass two seconds after start, with no completion callback.
	/// </summary>
	private IEnumerator DelayedTableRefresh()
	{
		yield return new WaitForSeconds(2f);
		GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, false, null);
	}

	[Us.Mobile.CoreBase.HandleUpdateEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_UPDATEUI_HANDLER)]
	private void SetInfoTable(params object[] args)
	{
		// The table id and the base bet are stored globally. Ante, raise step and pot size read
		// the bet from GameConfig.tableBet.
		int num = GameConfig.tableId = (int)args[0];
		long num2 = GameConfig.tableBet = (long)args[1];
		idTableTxt.text = "ID " + num;
		muccuocTxt.text = "Mức cược " + num2;
	}

	[Us.Mobile.CoreBase.HandleUpdateEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_UPDATEUI_HANDLER)]
	private void ShowMessage(params object[] args)
	{
		string text = (string)args[0];
		PopupAndLoadingScript.instance.toast.ShowToast(text);
	}

	[Us.Mobile.CoreBase.HandleUpdateEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleInvite(params object[] args)
	{
		UserSummary[] array = (UserSummary[])args[0];
		if (array.Length <= 0)
		{
			PopupAndLoadingScript.instance.HideLoading();
			if ((bool)InviteFriendViewScript.instance)
			{
				InviteFriendViewScript.instance.OnHide();
			}
			PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("invite_friend_busy"));
		}
		else
		{
			LoadAssetBundle.LoadScene("invite_friend", "invite_friend", delegate
			{
				InviteFriendViewScript.instance.SetInviteFriends(array);
			}, 0.01f);
		}
	}

	[Us.Mobile.CoreBase.HandleUpdateEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleVaoBanBinhThuong(params object[] args)
	{
		joinedMidGame = false;
		List<TableStateData> list = (List<TableStateData>)args[0];
		for (int i = 0; i < list.Count; i++)
		{
			PlayersViewScript player = FindPlayer(list[i].Name);
			if ((bool)player)
			{
				continue;
			}
			GameObject gameObject = UnityEngine.Object.Instantiate(PopupAndLoadingScript.instance.objPlayerPoker);
			gameObject.transform.SetParent(objPanelPlayers.transform);
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
			GameObject bkgInfo = gameObject.GetComponent<PlayerPokerDisplay>().bkgInfo;
			bkgInfo.transform.localScale = Vector3.zero;
			SetActionButtons(false, false, false, false);
			spawnedPlayers.Add(gameObject);
			player = gameObject.GetComponent<PlayersViewScript>();
			PlayerPokerDisplay component = gameObject.GetComponent<PlayerPokerDisplay>();
			component.SetMoneyPanel(false);
			if ((bool)player)
			{
				player.SetPlayerInfo(list[i].Name, list[i].Money.ToString(), list[i].Vip, list[i].Avatar, list[i].FacebookId);
				player.SetMaster(list[i].IsMaster);
				player.CardHand.CreateHandHidden();
				player.CardHand.SetStatus(false);
				player.gameObject.SetActive(false);
				// Every record's ready flag sets the passed mark, and only non-hosts also show the
				// ready state.
				player.SetPassed(list[i].IsReady);
				if (!list[i].IsMaster)
				{
					player.SetReady(list[i].IsReady);
				}
				if (player.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
				{
					localPlayer = player;
					player.CardHand.SetStatus(true);
					// The host check counts listPlayersView before this view and any later records
					// are added, so if the local host is the first record the count is 0 and the
					// start button stays hidden.
					if (player.IsMaster)
					{
						if (listPlayersView.Count < 2)
						{
							SetStartButtons(false, false);
						}
						else
						{
							SetStartButtons(true, false);
						}
					}
					else
					{
						SetStartButtons(false, true);
					}
				}
				else
				{
					player.CardHand.MaxWidth = 390f;
				}
				// A duplicate or a sixth player is destroyed; maxPlayers is 5.
				if (!listPlayersView.Contains(player) && listPlayersView.Count < maxPlayers)
				{
					listPlayersView.Add(player);
				}
				else
				{
					UnityEngine.Object.Destroy(player.gameObject);
				}
			}
		}
		GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, false, delegate
		{
			StartCoroutine(GameControl.instance.PlayersHighlightCoroutine(listPlayersView));
			isSeated = true;
			canStart = true;
		});
	}

	[Us.Mobile.CoreBase.HandleUpdateEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleVaoBanDangDanh(params object[] args)
	{
		joinedMidGame = true;
		foldedCount = 0;
		messagePanel.SetActive(true);
		message.text = GameBootstrap.Localization.Translate("ingame_dang_danh");
		Dictionary<PlayersViewScript, int[]> playerCards = new Dictionary<PlayersViewScript, int[]>();
		SetActionButtons(false, false, false, false);
		List<TableStateData> list = (List<TableStateData>)args[0];
		if (listPlayersView.Count > 0)
		{
			for (int i = 0; i < listPlayersView.Count; i++)
			{
				GameObject gameObject = listPlayersView[i].gameObject;
				UnityEngine.Object.Destroy(gameObject);
			}
			listPlayersView.Clear();
		}
		for (int num = 0; num < list.Count; num++)
		{
			GameObject gameObject2 = UnityEngine.Object.Instantiate(PopupAndLoadingScript.instance.objPlayerPoker);
			gameObject2.transform.SetParent(objPanelPlayers.transform);
			gameObject2.transform.localPosition = Vector3.zero;
			gameObject2.transform.localScale = new Vector3(1f, 1f, 1f);
			GameObject bkgInfo = gameObject2.GetComponent<PlayerPokerDisplay>().bkgInfo;
			bkgInfo.transform.localScale = Vector3.zero;
			spawnedPlayers.Add(gameObject2);
			PlayersViewScript component = gameObject2.GetComponent<PlayersViewScript>();
			PlayerPokerDisplay component2 = gameObject2.GetComponent<PlayerPokerDisplay>();
			if ((bool)component)
			{
				component2.Reset();
				component.SetPlayerInfo(list[num].Name, list[num].Money.ToString(), list[num].Vip, list[num].Avatar, list[num].FacebookId);
				// A positive BetAmount is the player's stake so far. A stack at or below zero shows as
				// all-in, and not visible shows as folded.
				if (list[num].BetAmount > 0)
				{
					component2.AddBet(list[num].BetAmount, list[num].BetAmount);
					component2.SetStatus(PlayerPokerDisplay.PlayerStatus.THEO);
					if (list[num].Money <= 0L)
					{
						component2.SetStatus(PlayerPokerDisplay.PlayerStatus.CUOC_ALL);
					}
					if (!list[num].IsActive)
					{
						component2.SetStatus(PlayerPokerDisplay.PlayerStatus.UP_BAI);
						foldedCount++;
					}
				}
				component.SetMaster(list[num].IsMaster);
				// The host is marked passed so ClickBatDau does not wait on it.
				if (component.IsMaster)
				{
					component.SetPassed(true);
				}
				component.gameObject.SetActive(false);
				// Opponents' cards are held in playerCards and dealt only after seating finishes;
				// the local hand is created hidden.
				if (!component.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
				{
					component.CardHand.MaxWidth = 390f;
					component.CardHand.isSmall = true;
					if (!playerCards.ContainsKey(component))
					{
						playerCards.Add(component, list[num].Cards);
					}
					component.CardHand.SetStatus(false);
				}
				else
				{
					component.CardHand.CreateHandHidden();
					localPlayer = component;
				}
				if (!listPlayersView.Contains(component) && listPlayersView.Count < maxPlayers)
				{
					listPlayersView.Add(component);
				}
				else
				{
					UnityEngine.Object.Destroy(component.gameObject);
				}
			}
		}
		GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, false, delegate
		{
			StartCoroutine(GameControl.instance.PlayersHighlightCoroutine(listPlayersView));
			StartCoroutine(ShowPlayingHandsRoutine(playerCards));
		});
	}

	/// <summary>
	/// Waits 0.1 s after seating, then deals each opponent's cards and stacks chips equal to the
	/// currAg that AddBet set from BetAmount.
	/// </summary>
	private IEnumerator ShowPlayingHandsRoutine(Dictionary<PlayersViewScript, int[]> playerCards)
	{
		yield return new WaitForSeconds(0.1f);
		foreach (KeyValuePair<PlayersViewScript, int[]> item in playerCards)
		{
			item.Key.CardHand.DealInitialCards(item.Value);
			item.Key.GetComponentInChildren<ArrayChip>().AddBetChips(item.Key.GetComponent<PlayerPokerDisplay>().currAg, false);
		}
	}

	[Us.Mobile.CoreBase.HandleUpdateEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleVaoBanReconnect(params object[] args)
	{
		List<TableStateData> list = (List<TableStateData>)args[0];
		string text = (string)args[1];
		int[] array = DeckPlayRules.SortByRank((int[])args[2]);
		SetActionButtons(false, false, false, false);
		// With no seats yet, views are built from the records; otherwise existing views take the
		// new money, host flag and hidden hand status.
		if (listPlayersView.Count <= 0)
		{
			for (int i = 0; i < list.Count; i++)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate(PopupAndLoadingScript.instance.objPlayerPoker);
				gameObject.transform.SetParent(objPanelPlayers.transform);
				gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
				GameObject bkgInfo = gameObject.GetComponent<PlayerPokerDisplay>().bkgInfo;
				bkgInfo.transform.localScale = Vector3.zero;
				spawnedPlayers.Add(gameObject);
				PlayersViewScript component = gameObject.GetComponent<PlayersViewScript>();
				if ((bool)component)
				{
					component.SetPlayerInfo(list[i].Name, list[i].Money.ToString(), list[i].Vip, list[i].Avatar, list[i].FacebookId);
					component.SetMaster(list[i].IsMaster);
					if (component.IsMaster)
					{
						component.SetPassed(true);
					}
					component.CardHand.CreateHandHidden();
					component.CardHand.SetStatus(false);
					component.gameObject.SetActive(false);
					if (!listPlayersView.Contains(component) && listPlayersView.Count < maxPlayers)
					{
						listPlayersView.Add(component);
					}
					else
					{
						UnityEngine.Object.Destroy(component.gameObject);
					}
				}
			}
			GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, false, delegate
			{
				StartCoroutine(GameControl.instance.PlayersHighlightCoroutine(listPlayersView));
			});
		}
		else
		{
			for (int j = 0; j < list.Count; j++)
			{
				PlayersViewScript playersViewScript = FindPlayer(list[j].Name);
				if ((bool)playersViewScript)
				{
					playersViewScript.SetPlayerInfo(list[j].Name, list[j].Money.ToString(), list[j].Vip, list[j].Avatar, list[j].FacebookId);
					playersViewScript.SetMaster(list[j].IsMaster);
					if (playersViewScript.IsMaster)
					{
						playersViewScript.SetPassed(true);
					}
					playersViewScript.CardHand.SetStatus(false);
				}
			}
		}
		for (int k = 0; k < listPlayersView.Count; k++)
		{
			// Each seated view takes the server entry bearing its name; a view with none is left
			// as it is.
			int m = list.FindIndex(p => p.Name.Equals(listPlayersView[k].GetPlayerName()));
			if (m < 0) continue;
			// The local hand is sorted and made clickable, and myCardIds is replaced with its ids;
			// opponents get their cards in the given order.
			if (list[m].Name.Equals(GameBootstrap.PrefsStore.PlayerName))
			{
				listPlayersView[k].CardHand.SetCardsInteractable(true, false);
				listPlayersView[k].CardHand.ApplyCardIds(DeckPlayRules.SortByRank(list[m].Cards), true);
				listPlayersView[k].CardHand.SetStatus(true);
				myCardIds.Clear();
				myCardIds.AddRange(list[m].Cards);
			}
			else
			{
				listPlayersView[k].CardHand.MaxWidth = 390f;
				listPlayersView[k].CardHand.ApplyCardIds(list[m].Cards, false);
			}
		}
		PlayersViewScript playersViewScript2 = FindPlayer(text);
		if ((bool)playersViewScript2)
		{
			playersViewScript2.StartTurn(true, 30f);
		}
		// The shared table-card list is replaced before the local turn check below reads its
		// count.
		DeckPlayRules.tableCards.Clear();
		DeckPlayRules.tableCards.AddRange(array);
		cardTableManager.DealCardsInRow(array);
		// On the local turn, call, raise and fold are shown, and when table cards exist the cards
		// picked by ComputeResponse are highlighted.
		if (text.Equals(GameBootstrap.PrefsStore.PlayerName))
		{
			SetActionButtons(true, true, true, false);
			if (DeckPlayRules.tableCards.Count > 0)
			{
				int[] array2 = DeckPlayRules.ComputeResponse(myCardIds.ToArray());
				if ((bool)playersViewScript2)
				{
					playersViewScript2.CardHand.HighlightCards(array2);
				}
			}
		}
		isPlaying = true;
	}

	[Us.Mobile.CoreBase.HandleUpdateEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleNguoiChoiKhacVaoBan(params object[] args)
	{
		GameObject gameObject = null;
		TableStateData playerInfo = (TableStateData)args[0];
		if (listPlayersView.Count <= 0)
		{
			StartCoroutine(DelayedJoinRoutine(playerInfo));
			return;
		}
		if (isPlaying)
		{
			StartCoroutine(WaitUntilNotPlayingRoutine(playerInfo));
			return;
		}
		// Runs the leave queue first so players who left are cleared before the new seat is laid
		// out.
		ThoatBanDelay();
		gameObject = UnityEngine.Object.Instantiate(PopupAndLoadingScript.instance.objPlayerPoker);
		gameObject.transform.SetParent(objPanelPlayers.transform);
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		GameObject bkgInfo = gameObject.GetComponent<PlayerPokerDisplay>().bkgInfo;
		bkgInfo.transform.localScale = Vector3.zero;
		PlayersViewScript component = gameObject.GetComponent<PlayersViewScript>();
		if ((bool)component)
		{
			component.SetPlayerInfo(playerInfo.Name, playerInfo.Money.ToString(), playerInfo.Vip, playerInfo.Avatar, playerInfo.FacebookId);
			component.SetMaster(playerInfo.IsMaster);
			component.CardHand.CreateHandHidden();
			component.CardHand.SetStatus(false);
			component.CardHand.MaxWidth = 390f;
			component.gameObject.SetActive(false);
			// A name already seated, or a full table, destroys the new view.
			if ((bool)FindPlayer(playerInfo.Name) || listPlayersView.Count >= maxPlayers)
			{
				UnityEngine.Object.Destroy(component.gameObject);
			}
			else
			{
				listPlayersView.Add(component);
			}
			Logger.LogMessage("count:" + listPlayersView.Count);
		}
		GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, false, delegate
		{
			StartCoroutine(GameControl.instance.PlayerHighlightCoroutine(gameObject));
		});
		// Expects localPlayer to have been set by an earlier join handler.
		if (localPlayer.IsMaster)
		{
			SetStartButtons(true, false);
		}
		SoundControl.instance.PlaySound("knock", false);
	}

	private IEnumerator WaitUntilNotPlayingRoutine(TableStateData playerInfo)
	{
		// Passing the record as the params argument puts it at args[0], as the server update does.
		yield return new WaitUntil(() => !isPlaying);
		HandleNguoiChoiKhacVaoBan(playerInfo);
	}

	private IEnumerator DelayedJoinRoutine(TableStateData playerInfo)
	{
		yield return new WaitForSeconds(1f);
		HandleNguoiChoiKhacVaoBan(playerInfo);
	}

	/// <summary>
	/// Runs five seconds after a showdown through Invoke, unless HandleChiaBai cancels it first.
	/// </summary>
	private void DisplayButtonAfterFinish()
	{
		if (localPlayer.IsMaster)
		{
			SetStartButtons(true, false);
		}
		else
		{
			SetStartButtons(false, true);
		}
		canStart = true;
	}

	/// <summary>
	/// Post-round cleanup, run by Invoke five seconds after a showdown or directly at the next
	/// deal.
	/// </summary>
	private void DisableBetPanelPlayer()
	{
		EventExtensions.Publish(this, ChatEventType.RESET_BET_PANEL);
		for (int i = 0; i < extraCards.Count; i++)
		{
			UnityEngine.Object.Destroy(extraCards[i].gameObject);
		}
		extraCards.Clear();
		SetActiveCardHand();
		messagePanel.SetActive(false);
		canStart = true;
	}

	[Us.Mobile.CoreBase.HandleUpdateEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleNguoiChoiSanSang(params object[] args)
	{
		string playerName = (string)args[0];
		PlayersViewScript playersViewScript = FindPlayer(playerName);
		if ((bool)playersViewScript)
		{
			playersViewScript.SetReady(true);
			playersViewScript.SetPassed(true);
		}
	}

	[Us.Mobile.CoreBase.HandleUpdateEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleChuyenChuBan(params object[] args)
	{
		StartCoroutine(ChangeHostRoutine(args));
	}

	private IEnumerator ChangeHostRoutine(object[] args)
	{
		yield return new WaitForSeconds(1f);
		string playerName = (string)args[0];
		// Every host mark is cleared before the new host is set, so one view at most is marked.
		// The new host is marked passed and not ready.
		for (int i = 0; i < listPlayersView.Count; i++)
		{
			listPlayersView[i].SetMaster(false);
		}
		PlayersViewScript newHost = FindPlayer(playerName);
		if ((bool)newHost)
		{
			newHost.SetMaster(true);
			newHost.SetPassed(true);
			newHost.SetReady(false);
		}
		// A new local host gets the start button only when at least two seats are filled.
		if (playerName.Equals(GameBootstrap.PrefsStore.PlayerName))
		{
			if (listPlayersView.Count >= 2)
			{
				SetStartButtons(true, false);
			}
			else
			{
				SetStartButtons(false, false);
			}
		}
		canStart = true;
	}

	[Us.Mobile.CoreBase.HandleUpdateEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleChonBai(params object[] args)
	{
		string text = (string)args[0];
		int num = (int)args[1];
		PlayersViewScript playersViewScript = FindPlayer(text);
		if (text.Equals(GameBootstrap.PrefsStore.PlayerName))
		{
			// Walks every hand card but the last and skips id 53. A card other than the chosen one
			// is moved to index 0 and dimmed. For hand [A, B, x] with B chosen: at i = 0, A
			// differs and is dimmed, and at i = 1 B matches. With A chosen: at i = 1, B is swapped
			// to index 0 and dimmed.
			for (int i = 0; i < playersViewScript.CardHand.listCardHand.Count - 1; i++)
			{
				if (playersViewScript.CardHand.listCardHand[i].id_Card != 53)
				{
					playersViewScript.CardHand.listCardHand[i].SetDimmed(false);
					playersViewScript.CardHand.listCardHand[i].transform.SetParent(playersViewScript.CardHand.transform);
					if (playersViewScript.CardHand.listCardHand[i].id_Card != num)
					{
						if (i == 1)
						{
							Card value = playersViewScript.CardHand.listCardHand[i];
							playersViewScript.CardHand.listCardHand[i] = playersViewScript.CardHand.listCardHand[0];
							playersViewScript.CardHand.listCardHand[0] = value;
						}
						playersViewScript.CardHand.listCardHand[0].SetDimmed(true);
					}
					float num2 = playersViewScript.CardHand.GetCardSpacing();
				}
			}
			playersViewScript.CardHand.ArrangeCardsWithTween();
			// The first gather is the table bet times the seat count; with a bet of 100 and 4
			// seats that is 400.
			StartCoroutine(BetChipInTable.instance.GatherBetsRoutine((int)GameConfig.tableBet * listPlayersView.Count));
			messagePanel.SetActive(false);
		}
		else if (playersViewScript.CardHand.align_Anchor == CardAlignment.RIGHT)
		{
			playersViewScript.CardHand.listCardHand[0].FlipCard(num, 0f, false);
			playersViewScript.CardHand.listCardHand[0].transform.SetSiblingIndex(playersViewScript.CardHand.listCardHand.Count - 1);
		}
		else
		{
			playersViewScript.CardHand.listCardHand[1].FlipCard(num, 0f, false);
			playersViewScript.CardHand.listCardHand[1].transform.SetSiblingIndex(playersViewScript.CardHand.listCardHand.Count - 1);
		}
	}

	/// <summary>
	/// Counts 10 down to 1, one number per second. Only HandleSetDealer hides the counter again.
	/// </summary>
	private IEnumerator TurnCountdownRoutine()
	{
		timeCountDownTxt.transform.parent.gameObject.SetActive(true);
		stopCountdown = false;
		int secondsLeft = 10;
		while (secondsLeft > 0 && !stopCountdown)
		{
			timeCountDownTxt.text = secondsLeft.ToString();
			secondsLeft--;
			yield return new WaitForSeconds(1f);
		}
	}

	[Us.Mobile.CoreBase.HandleUpdateEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleChiaBai(params object[] args)
	{
		isPlaying = true;
		roundPlayerCount = listPlayersView.Count;
		foldedCount = 0;
		SetStartButtons(false, false);
		CancelInvoke("DisableBetPanelPlayer");
		CancelInvoke("ThoatBanDelay");
		DisableBetPanelPlayer();
		ThoatBanDelay();
		EventExtensions.Publish(this, ChatEventType.CREATE_BET_PANEL);
		hasChosenCard = false;
		StartCoroutine(TurnCountdownRoutine());
		StartCoroutine(NewRoundRoutine(args));
	}

	private IEnumerator NewRoundRoutine(object[] args)
	{
		yield return new WaitForEndOfFrame();
		currentBet = Convert.ToInt32(GameConfig.tableBet);
		messagePanel.SetActive(false);
		SetActionButtons(false, false, false, false);
		int[] dealtCardIds = DeckPlayRules.SortByRank((int[])args[0]);
		DeckPlayRules.tableCards.Clear();
		lastBettor = string.Empty;
		for (int i = 0; i < listPlayersView.Count; i++)
		{
			listPlayersView[i].SetReady(false);
			PlayerPokerDisplay component = listPlayersView[i].GetComponent<PlayerPokerDisplay>();
			component.Reset();
			if (listPlayersView[i].GetPlayerName().ToLower()
				.Equals(GameBootstrap.PrefsStore.PlayerName.ToLower()))
			{
				listPlayersView[i].CardHand.SetCardsInteractable(true, false);
				listPlayersView[i].CardHand.DealCardsFromTransform(dealtCardIds, true, dealerPos, i, centerTable);
			}
			else
			{
				listPlayersView[i].CardHand.DealCardsFromTransform(dealtCardIds, false, dealerPos, i, centerTable);
			}
			PayAnte(listPlayersView[i], Convert.ToInt32(GameConfig.tableBet));
			listPlayersView[i].GetComponentInChildren<ArrayChip>().AddBetChips(GameConfig.tableBet, false);
		}
		message.text = GameBootstrap.Localization.Translate("xito_chon");
		messagePanel.SetActive(true);
	}

	[Us.Mobile.CoreBase.HandleUpdateEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleDatCuoc(params object[] args)
	{
		string text = (string)args[0];
		if (!text.Equals(lastBettor))
		{
			lastBettor = text;
		}
		string text2 = (string)args[1];
		int num = (int)args[2];
		if ((int)args[3] > 0)
		{
			totalPot = (int)args[3];
		}
		PlayersViewScript playersViewScript = FindPlayer(text);
		PlayerPokerDisplay component = (bool)playersViewScript ? playersViewScript.GetComponent<PlayerPokerDisplay>() : null;
		ArrayChip arrayChip = (bool)playersViewScript ? playersViewScript.GetComponentInChildren<ArrayChip>() : null;
		if ((bool)component)
		{
			if (num == 0)
			{
				component.SetStatus(PlayerPokerDisplay.PlayerStatus.UP_BAI);
				playersViewScript.CardHand.ShowBackOfCards();
				foldedCount++;
			}
			else if (num > 0)
			{
				// Only the difference from the stake already shown is charged. With currAg 100 and
				// a stake of 300, 200 is taken; if currentBet was 200, this is a raise to 300 with
				// status TO.
				int num2 = Mathf.Abs(num - component.currAg);
				Logger.LogMessage("so tien bi tru:" + num + "-" + component.currAg + "=" + num2);
				component.AddBet(num2, num);
				// Matching currentBet is a call and charges chips only when something is owed; a
				// stake below currentBet is charged without a status change.
				if (num == currentBet)
				{
					if (num2 > 0)
					{
						playersViewScript.Money -= num2;
						playersViewScript.SetMoney(playersViewScript.Money);
						arrayChip.AddBetChips(num2, false);
					}
					component.SetStatus(PlayerPokerDisplay.PlayerStatus.THEO);
				}
				else if (num > currentBet)
				{
					currentBet = num;
					component.SetStatus(PlayerPokerDisplay.PlayerStatus.TO);
					playersViewScript.Money -= num2;
					playersViewScript.SetMoney(playersViewScript.Money);
					arrayChip.AddBetChips(num2, false);
				}
				else
				{
					playersViewScript.Money -= num2;
					playersViewScript.SetMoney(playersViewScript.Money);
					arrayChip.AddBetChips(num2, false);
				}
				if (playersViewScript.Money <= 0L)
				{
					component.SetStatus(PlayerPokerDisplay.PlayerStatus.CUOC_ALL);
					StartCoroutine(arrayChip.PrepareChipsCoroutine());
				}
			}
		}
		if ((bool)playersViewScript)
		{
			playersViewScript.StartTurn(false, 20f);
			if (text.ToLower().Equals(GameBootstrap.PrefsStore.PlayerName.ToLower()))
			{
				SetActionButtons(false, false, false, false);
				messagePanel.SetActive(false);
			}
		}
		// Outside a round the next player's turn is not started.
		if (isPlaying)
		{
			PlayersViewScript nextPlayer = FindPlayer(text2);
			if ((bool)nextPlayer)
			{
				nextPlayer.StartTurn(true, 30f);
				messagePanel.SetActive(false);
				message.text = string.Empty;
				if (text2.ToLower().Equals(GameBootstrap.PrefsStore.PlayerName.ToLower()))
				{
					ShowBetOptions(nextPlayer);
				}
			}
		}
	}

	private void ShowBetOptions(PlayersViewScript player)
	{
		if (player.Money <= currentBet - player.GetComponent<PlayerPokerDisplay>().currAg)
		{
			messagePanel.SetActive(true);
			message.text = GameBootstrap.Localization.Translate("ingame_tat_tay") + "?";
			SetActionButtons(true, false, true);
			return;
		}
		SetActionButtons(true, true, true);
		messagePanel.SetActive(true);
		// With something owed the message and call button show the amount, 300 in the case above;
		// otherwise the generic prompt is shown.
		if (currentBet - player.GetComponent<PlayerPokerDisplay>().currAg > 0)
		{
			int num = currentBet - player.GetComponent<PlayerPokerDisplay>().currAg;
			message.text = GameBootstrap.Localization.Translate("ingame_theo_message") + num + "?";
			theoTxt.text = GameBootstrap.Localization.Translate("ingame_theo") + " $" + MoneyFormatter.FormatInteger(num);
		}
		else
		{
			message.text = GameBootstrap.Localization.Translate("ingame_theo_hay_to");
			theoTxt.text = GameBootstrap.Localization.Translate("ingame_theo");
		}
	}

	[Us.Mobile.CoreBase.HandleUpdateEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleLatBaiLen(params object[] args)
	{
		foreach (object[] item in (List<object[]>)args[0])
		{
			string playerName = (string)item[0];
			int cardId = (int)item[1];
			PlayersViewScript playersViewScript = FindPlayer(playerName);
			PlayerPokerDisplay component = playersViewScript.GetComponent<PlayerPokerDisplay>();
			if (component.MyStatus != 0)
			{
				if (playerName.Equals(GameBootstrap.PrefsStore.PlayerName))
				{
					playersViewScript.CardHand.DealCardToPlayer(cardId, dealerPos, true);
				}
				else
				{
					playersViewScript.CardHand.DealCardToPlayer(cardId, dealerPos, false);
				}
			}
		}
		StartCoroutine(BetChipInTable.instance.GatherBetsRoutine(totalPot));
	}

	[Us.Mobile.CoreBase.HandleUpdateEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleSetDealer(params object[] args)
	{
		stopCountdown = true;
		timeCountDownTxt.transform.parent.gameObject.SetActive(false);
		string text = (string)args[0];
		PlayersViewScript playersViewScript = FindPlayer(text);
		playersViewScript.StartTurn(true, 30f);
		if (text.Equals(GameBootstrap.PrefsStore.PlayerName))
		{
			messagePanel.SetActive(true);
			theoTxt.text = GameBootstrap.Localization.Translate("ingame_theo");
			message.text = GameBootstrap.Localization.Translate("ingame_theo_hay_to");
			SetActionButtons(true, true, true, false);
		}
		else
		{
			SetActionButtons(false, false, false, false);
		}
	}

	[Us.Mobile.CoreBase.HandleUpdateEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleChatTrongGame(params object[] args)
	{
		string text = (string)args[0];
		string text2 = (string)args[1];
		string text3 = (string)args[2];
		string text4 = (string)args[3];
		PlayersViewScript playersViewScript = FindPlayer(text);
		if ((bool)playersViewScript)
		{
			if (!string.IsNullOrEmpty(text3))
			{
				playersViewScript.SetMessageChat(text3);
				GameControl.instance.AddChatHistory(text, text3, string.Empty, 0, null);
			}
			else if (text4.Equals("*f1") || text4.Equals("*f2") || text4.Equals("*f3") || text4.Equals("*f4") || text4.Equals("*f5") || text4.Equals("*f6") || text4.Equals("*f7"))
			{
				PlayersViewScript playersViewScript2 = FindPlayer(text2);
				if ((bool)playersViewScript2)
				{
					GameControl.instance.SpawnEmojiEffect(playersViewScript.transform, playersViewScript2.transform, text4, objItemChatAction);
				}
			}
			else
			{
				playersViewScript.PlayEmotion(text4);
				GameControl.instance.AddChatHistory(text, string.Empty, text4, 0, null);
			}
			EventExtensions.Publish(this, ChatEventType.ON_CHAT);
		}
	}

	public void ResetPlayerViews()
	{
		for (int i = 0; i < listPlayersView.Count; i++)
		{
			listPlayersView[i].HideChatAction();
		}
	}

	[Us.Mobile.CoreBase.HandleUpdateEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_UPDATEUI_HANDLER)]
	private void KetThucGameRoiGameMoiThoi(params object[] args)
	{
		canStart = false;
		List<TableStateData> results = (List<TableStateData>)args[0];
		// The routine hands the pot to the gather before its first wait, so the pot is cleared
		// only after it has been started.
		StartCoroutine(ShowdownRoutine(results));
		totalPot = 0;
	}

	private IEnumerator ShowdownRoutine(List<TableStateData> results)
	{
		yield return BetChipInTable.instance.GatherBetsRoutine(totalPot);
		// This counts as a draw only when no listed player who is still seated has a nonzero
		// MoneyChange. MoneyChange is used as the win marker here.
		bool isDraw = true;
		List<Transform> winnerTransforms = new List<Transform>();
		for (int i = 0; i < results.Count; i++)
		{
			PlayersViewScript playersViewScript = FindPlayer(results[i].Name);
			if ((bool)playersViewScript && results[i].MoneyChange != 0L)
			{
				isDraw = false;
				break;
			}
		}
		for (int j = 0; j < results.Count; j++)
		{
			PlayersViewScript playersViewScript2 = FindPlayer(results[j].Name);
			if ((bool)playersViewScript2)
			{
				// The stored result money is shown here; AnimateMoneyRoutine later counts the
				// view's Money field toward the same value.
				playersViewScript2.SetMoney(results[j].Money);
				PokerHandEvaluator handEvaluator = new PokerHandEvaluator();
				string text = handEvaluator.Evaluate(results[j].Cards).ToString();
				// A positive MoneyChange marks a winner. The winner is sent chips, and gets the
				// generic win text when the hand evaluator gives an empty name.
				if (results[j].MoneyChange > 0)
				{
					if (text == string.Empty)
					{
						text = GameBootstrap.Localization.Translate("lieng_win");
					}
					winnerTransforms.Add(playersViewScript2.gameObject.transform);
				}
				// In a draw every seated player gets the draw text and is added to the chip
				// receivers.
				if (isDraw)
				{
					text = GameBootstrap.Localization.Translate("poker_hoa_bai");
					winnerTransforms.Add(playersViewScript2.gameObject.transform);
				}
				playersViewScript2.GetComponent<PlayerPokerDisplay>().ShowAction(text);
				playersViewScript2.StartTurn(false, 20f);
				if (playersViewScript2.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
				{
					string text2 = text;
					// When all but one player folded, the hand name is replaced by plain win or
					// lose text. The local balance is stored, and the message panel shows only for
					// non-empty text.
					if (roundPlayerCount - 1 <= foldedCount)
					{
						text2 = ((results[j].MoneyChange > 0) ? GameBootstrap.Localization.Translate("lieng_win") : GameBootstrap.Localization.Translate("lieng_lose"));
						playersViewScript2.GetComponent<PlayerPokerDisplay>().ShowAction(text2);
					}
					GameBootstrap.PrefsStore.ChipBalance = results[j].Money;
					if (text2 != string.Empty)
					{
						messagePanel.SetActive(true);
					}
					else
					{
						messagePanel.SetActive(false);
					}
					message.text = text2;
				}
				else if (playersViewScript2.GetComponent<PlayerPokerDisplay>().MyStatus != 0)
				{
					playersViewScript2.CardHand.RevealCardsTweened(results[j].Cards, 0.1f);
				}
				else
				{
					playersViewScript2.GetComponent<PlayerPokerDisplay>().ShowAction(GameBootstrap.Localization.Translate("lieng_lose"));
				}
			}
		}
		if (winnerTransforms.Count > 0)
		{
			BetChipInTable.instance.DistributeChips(winnerTransforms);
		}
		// Waits for the chip spread to finish before the win effects and money count-up.
		yield return new WaitForSeconds(BetChipInTable.instance.totalWaitTime);
		for (int k = 0; k < results.Count; k++)
		{
			PlayersViewScript playersViewScript3 = FindPlayer(results[k].Name);
			if ((bool)playersViewScript3)
			{
				playersViewScript3.ShowWinEffect(results[k].MoneyChange);
				StartCoroutine(AnimateMoneyRoutine(playersViewScript3, (int)results[k].Money, 0f));
			}
		}
		yield return new WaitForSeconds(0.5f);
		// Clearing isPlaying releases every coroutine waiting on it. The cleanups run five seconds
		// later unless a new deal cancels them.
		isPlaying = false;
		SetActionButtons(false, false, false, false);
		Invoke("DisplayButtonAfterFinish", 5f);
		Invoke("DisableBetPanelPlayer", 5f);
	}

	private IEnumerator AnimateMoneyRoutine(PlayersViewScript playerView, int targetMoney, float delaySeconds = 0f)
	{
		yield return new WaitForSeconds(delaySeconds);
		float difference = Mathf.Abs(playerView.Money - targetMoney);
		float num = difference / 10f;
		if (num < 1f)
		{
			num = 1f;
		}
		if (targetMoney < playerView.Money)
		{
			num *= -1f;
		}
		int num2 = (int)playerView.Money;
		playerView.Money = targetMoney;
		while ((num2 < targetMoney && num > 0f) || (num2 > targetMoney && num < 0f))
		{
			yield return new WaitForSeconds(0.05f);
			num2 += Mathf.RoundToInt(num);
			playerView.SetMoney(num2);
		}
		playerView.SetMoney(targetMoney);
	}

	private void SetActiveCardHand()
	{
		for (int i = 0; i < listPlayersView.Count; i++)
		{
			listPlayersView[i].SetActiveCardHand();
		}
		View.HighLightViewScript.Instance.SetShow(false);
		canStart = true;
	}

	private void PayAnte(PlayersViewScript player, int amount)
	{
		player.SetMoney(player.Money - amount);
		player.Money -= amount;
		PlayerPokerDisplay component = player.GetComponent<PlayerPokerDisplay>();
		component.AddBet(amount, amount);
		component.SetStatus(PlayerPokerDisplay.PlayerStatus.THEO);
	}

	[Us.Mobile.CoreBase.HandleUpdateEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_UPDATEUI_HANDLER)]
	private void LeaveTable(params object[] args)
	{
		string text = (string)args[0];
		if (text.Equals(GameBootstrap.PrefsStore.PlayerName) || text.Equals(GameConfig.tableId.ToString()))
		{
			GameControl.instance.cubeia.SetSnapshotListener(null);
			GameControl.instance.cubeia.SetCreateTableListener(null);
			GameControl.instance.cubeia.SetTableListener(null);
			Controller.StopController();
			Invoke("DelayOutTable", 1.5f);
		}
		else
		{
			// Another player's leave is queued and any pending leave run cancelled; during a round
			// the queue runs in 2 s, otherwise at once.
			PlayersViewScript playersViewScript = FindPlayer(text);
			if ((bool)playersViewScript)
			{
				leavingPlayers.Add(playersViewScript);
				CancelInvoke("ThoatBanDelay");
			}
			if (isPlaying)
			{
				Invoke("ThoatBanDelay", 2f);
			}
			else
			{
				ThoatBanDelay();
			}
		}
	}

	private void ThoatBanDelay()
	{
		StartCoroutine(LeaveTableRoutine());
	}

	private IEnumerator LeaveTableRoutine()
	{
		if (isPlaying && !joinedMidGame)
		{
			yield return new WaitUntil(() => !isPlaying);
		}
		Logger.LogMessage("bat dau thoat ban: " + Time.time + "dang choi: " + isPlaying);
		for (int i = 0; i < leavingPlayers.Count; i++)
		{
			PlayersViewScript playerView = leavingPlayers[i];
			StartCoroutine(GameControl.instance.FadeOutCoroutine(playerView.gameObject, delegate
			{
				GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, true, null);
			}));
			listPlayersView.Remove(playerView);
		}
		leavingPlayers.Clear();
	}

	private void DelayOutTable()
	{
		StartCoroutine(ExitRoomRoutine());
	}

	private IEnumerator ExitRoomRoutine()
	{
		if (isPlaying)
		{
			yield return new WaitUntil(() => !isPlaying);
			yield return new WaitForSeconds(1.5f);
		}
		else
		{
			yield return new WaitForSeconds(0.5f);
		}
		if (!isLeaving)
		{
			isLeaving = true;
			PopupAndLoadingScript.instance.messageSytem.HideAlert();
			PopupAndLoadingScript.instance.ShowLoading();
			LoadAssetBundle.LoadScene("room", "room");
		}
	}

	/// <summary>
	/// Exact, case-sensitive name match; returns null when no seat has the name.
	/// </summary>
	private PlayersViewScript FindPlayer(string playerName)
	{
		for (int i = 0; i < listPlayersView.Count; i++)
		{
			if (playerName.Equals(listPlayersView[i].GetPlayerName()))
			{
				return listPlayersView[i];
			}
		}
		return null;
	}

	public void ClickInvite()
	{
		Controller.OnHandleUIEvent("InviteRequest");
	}

	public void ChooseCard(Card card)
	{
		if (!hasChosenCard)
		{
			int value = card.id_Card;
			Controller.OnHandleUIEvent("ChonBaiRequest", value);
			hasChosenCard = true;
		}
	}

	public void Back()
	{
		if (!isPlaying || joinedMidGame)
		{
			PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_quittable"), delegate
			{
				if (!isPlaying || joinedMidGame)
				{
					Controller.OnHandleUIEvent("LeaveTableRequest");
				}
				else
				{
					PopupAndLoadingScript.instance.messageSytem.ShowMessage("Bàn đang chơi. Bạn không thể thoát bàn!");
				}
			});
		}
		else
		{
			PopupAndLoadingScript.instance.messageSytem.ShowMessage("Bàn đang chơi. Bạn không thể thoát bàn!");
		}
	}

	public void ClickSetting()
	{
		LoadAssetBundle.LoadScene("setting", "setting");
	}

	public void ClickChat()
	{
		LoadAssetBundle.LoadScene("chat", "chat");
	}

	public void ClickTheo()
	{
		Controller.OnHandleUIEvent("TheoRequest");
	}

	public void ClickTo()
	{
		betPanel.SetActive(true);
		long money = FindPlayer(GameBootstrap.PrefsStore.PlayerName).Money;
		moneyBetTexts[0].text = "$ 0";
		moneyBetTexts[1].text = "$ " + money / 100 * 25;
		moneyBetTexts[2].text = "$ " + money / 100 * 50;
		moneyBetTexts[3].text = "$ " + money / 100 * 75;
		moneyBetTexts[4].text = "$ " + money;
		betSlider.maxValue = money;
		betSlider.value = 0f;
	}

	public void ClickXacNhan()
	{
		int num = Mathf.RoundToInt(betSlider.value);
		if (num <= 0)
		{
			return;
		}
		if (num >= FindPlayer(GameBootstrap.PrefsStore.PlayerName).Money)
		{
			Controller.OnHandleUIEvent("CuocAllRequest");
		}
		else
		{
			Controller.OnHandleUIEvent("ToRequest", num);
		}
		betPanel.SetActive(false);
	}

	public void ClickAddBetBtn()
	{
		int num = Mathf.RoundToInt(betSlider.value) + Convert.ToInt32(GameConfig.tableBet);
		if (num > Mathf.RoundToInt(betSlider.maxValue))
		{
			num = Mathf.RoundToInt(betSlider.maxValue);
		}
		betSlider.value = num;
	}

	public void ClickSubBetBtn()
	{
		int num = Mathf.RoundToInt(betSlider.value) - Convert.ToInt32(GameConfig.tableBet);
		if (num < 0)
		{
			num = 0;
		}
		betSlider.value = num;
	}

	public void ClickUpBai()
	{
		Controller.OnHandleUIEvent("UpBaiRequest");
	}

	public void ClickSanSang()
	{
		Controller.OnHandleUIEvent("SanSangRequest");
	}

	public void ClickBatDau()
	{
		if (canStart)
		{
			for (int i = 0; i < listPlayersView.Count; i++)
			{
				if (!listPlayersView[i].IsPassed)
				{
					PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_tat_ca_san_sang"));
					return;
				}
			}
			Controller.OnHandleUIEvent("BatDauRequest");
		}
	}

	public void UpdateTextSlider()
	{
		betSliderText.text = "$ " + MoneyFormatter.FormatInteger((int)betSlider.value);
		betHientaiText.text = "$ " + MoneyFormatter.FormatInteger((int)betSlider.value);
		int num = 0;
		PlayersViewScript playersViewScript = FindPlayer(GameBootstrap.PrefsStore.PlayerName);
		if ((bool)playersViewScript)
		{
			num = playersViewScript.GetComponent<PlayerPokerDisplay>().currAg;
		}
		if (currentBet > num)
		{
			currAgBetText.text = "$ " + MoneyFormatter.FormatInteger((int)betSlider.value + currentBet);
		}
		else
		{
			currAgBetText.text = "$ " + MoneyFormatter.FormatInteger((int)betSlider.value + num);
		}
	}

	public void SetActionButtons(bool showCall, bool showRaise, bool showFold, bool showBetPanel = false)
	{
		if (objTheo != null)
		{
			objTheo.SetActive(showCall);
		}
		if (objTo != null)
		{
			objTo.SetActive(showRaise);
		}
		if (objBoLuot != null)
		{
			objBoLuot.SetActive(showFold);
		}
		// The bet panel is toggled only when betSlider is assigned.
		if (betSlider != null)
		{
			betPanel.SetActive(showBetPanel);
		}
	}

	public void SetStartButtons(bool showStart, bool showReady)
	{
		if (objBatDau != null)
		{
			objBatDau.SetActive(showStart);
		}
		if (objSanSang != null)
		{
			objSanSang.SetActive(showReady);
		}
	}

	public bool IsLocalPlayerHost()
	{
		if (FindPlayer(GameBootstrap.PrefsStore.PlayerName).IsMaster)
		{
			return true;
		}
		return false;
	}

	[Us.Mobile.CoreBase.HandleUpdateEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_UPDATEUI_HANDLER)]
	private void WaitConnectToLeaveTable(params object[] args)
	{
		if (GameControl.instance.cubeia.IsConnected())
		{
			Controller.OnHandleUIEvent("LeaveTableRequest");
			reconnectAttempts = 0;
		}
		else if (reconnectAttempts < 4)
		{
			GameControl.instance.cubeia.Connect(GameConfig.serverIp, GameConfig.ConnectionPortPrimary);
			reconnectAttempts++;
			StartCoroutine(RetryConnectRoutine());
		}
		else
		{
			StopCoroutine(RetryConnectRoutine());
			reconnectAttempts = 0;
			PopupAndLoadingScript.instance.HideLoading();
			if ((bool)PopupAndLoadingScript.instance.messageSytem)
			{
				PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("reconect_retry"), delegate
				{
					StartCoroutine(RetryConnectRoutine());
				});
			}
		}
	}

	private IEnumerator RetryConnectRoutine()
	{
		yield return new WaitForSeconds(1f);
		WaitConnectToLeaveTable();
	}

	[Us.Mobile.CoreBase.HandleUpdateEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_UPDATEUI_HANDLER)]
	private void NhanTienTuSV(params object[] args)
	{
		StartCoroutine(ReceiveMoneyRoutine(args));
	}

	private IEnumerator ReceiveMoneyRoutine(object[] args)
	{
		yield return new WaitUntil(() => !isPlaying);
		yield return new WaitForSeconds(1f);
		string playerName = (string)args[0];
		long newMoney = (long)args[1];
		PlayersViewScript targetPlayer = FindPlayer(playerName);
		if ((bool)targetPlayer)
		{
			newMoney += targetPlayer.Money;
			targetPlayer.Money = newMoney;
			targetPlayer.SetMoney(newMoney);
		}
	}

	[Us.Mobile.CoreBase.HandleUpdateEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_UPDATEUI_HANDLER)]
	private void ShowUpVip(params object[] args)
	{
		FindPlayer(GameBootstrap.PrefsStore.PlayerName).SetVipLevel(1);
		PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_msg_up_vip"));
	}

	[Us.Mobile.CoreBase.HandleUpdateEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_UPDATEUI_HANDLER)]
	private void ChangeBetTable(params object[] args)
	{
		long newBet = (long)args[0];
		SetInfoTable(GameConfig.tableId, newBet);
		for (int i = 0; i < listPlayersView.Count; i++)
		{
			listPlayersView[i].SetPassed(listPlayersView[i].IsMaster);
			listPlayersView[i].SetReady(false);
		}
		PopupAndLoadingScript.instance.toast.ShowToast(string.Format(GameBootstrap.Localization.Translate("change_bet_table"), newBet));
	}

	public override void UpdateMoney()
	{
		if ((bool)localPlayer)
		{
			localPlayer.SetMoney(GameBootstrap.PrefsStore.ChipBalance);
		}
	}
}
