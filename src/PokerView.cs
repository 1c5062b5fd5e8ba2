/*
 * Drives a Unity poker table screen. Controller events marked HandleUpdateEvent arrive as object
 * arrays and update the seated player views, the dealt cards, the blinds, the bets, the board
 * cards and the showdown, while the button handlers send requests back through Controller.
 * listPlayersView is the seat order that every handler shares: GetPlayerExist finds a seat in it
 * by name, and the dealer and blind positions are indexes into it. isInTable marks a hand in
 * progress, and joins, departures, money updates and leaving all wait until ShowdownRoutine clears
 * it. tienTo holds the amount to match in the current round, and index counts folds so the
 * showdown can tell a fold-out from a showdown of cards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Us.Mobile.CoreBase;
using System.Linq;
using System.Text;
using System;

/// <summary>
/// Registers itself as the static instance when it wakes and creates a TableController3 as its
/// controller; the Controller property then routes requests from its buttons.
/// </summary>
public class PokerView : BaseAppScript
{
	/// <summary>
	/// Set in InitGameScriptInAwake, so each instance that wakes overwrites the one before it.
	/// </summary>
	public static PokerView instance;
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
	private CardTableManager cardTableManager;
	[SerializeField]
	private GameObject bg_change_scene;
	[SerializeField]
	private Transform[] tf_pos_player;
	public Transform[] tf_pos_arraychip;
	[SerializeField]
	private Text typeCardTxt;

	private bool isPlayFold = false;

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
	private GameObject miniChatPanel;
	[SerializeField]
	private Slider betSlider;
	[SerializeField]
	private GameObject betPanel;
	[SerializeField]
	private Transform dealerPos;

	[SerializeField]
	private Text[] moneyBetTexts;

	[SerializeField]
	private Text currAgBetText;
	[SerializeField]
	private Text betHienTaiText;

	/// <summary>
	/// Seat order for the whole table, capped at maxPlayer entries; the dealer, small blind, big
	/// blind and first player to act are all indexes into this list taken modulo its count.
	/// </summary>
	public List<PlayersViewScript> listPlayersView = new List<PlayersViewScript>();
	/// <summary>
	/// Every player object made by the join handlers is added here; this class only ever adds to
	/// it.
	/// </summary>
	private List<GameObject> liPlayer1 = new List<GameObject>();
	/// <summary>
	/// Board cards already placed by AddCardOnBoard. Its count is how many are on the table, so a
	/// later, longer card list only adds the new cards. DisableBetPanelPlayer destroys and clears
	/// it.
	/// </summary>
	private List<Card> listCardTemp = new List<Card>();
	[SerializeField]
	private List<Card> cardTrenBan = new List<Card>();
	/// <summary>
	/// Seats whose leave event has arrived. ProcessLeavingPlayersRoutine removes them from
	/// listPlayersView once no hand is in progress.
	/// </summary>
	private List<PlayersViewScript> listPlayerOut = new List<PlayersViewScript>();
	/// <summary>
	/// This client's hole cards from the deal or a reconnect; the reconnect handler evaluates them
	/// to highlight the hand.
	/// </summary>
	private List<int> cardFinish = new List<int>();

	[SerializeField]
	private HandStrength handStrength;
	[SerializeField]
	private GameObject objHuyRoiBan;

	/// <summary>
	/// Last positive array[3] value from HandleDatCuoc. It is handed to GatherBetsRoutine when
	/// board cards open and at showdown, and it is reset to 0 once ShowdownRoutine has started.
	/// </summary>
	private int tienCuoc = 0;

	/// <summary>
	/// Amount each player must reach this round. It starts at twice tableBet at the deal and rises
	/// whenever a reported bet exceeds it. With tableBet 100 it starts at 200, and a bet of 500
	/// raises it to 500.
	/// </summary>
	private int tienTo = 0;

	private const int maxPlayer = 9;

	/// <summary>
	/// Fold count for the current hand, reset at the deal. When index reaches indexPlayersView - 1,
	/// at most one player is still in.
	/// </summary>
	private int index = 0;
	/// <summary>
	/// Seat count captured when the hand is dealt, or one less than the rebuilt count after a
	/// mid-hand join; it is compared with index.
	/// </summary>
	private int indexPlayersView = 0;
	/// <summary>
	/// Name of the player whose action was last reported, cleared at each deal. The reconnect
	/// handler uses a local of the same name instead.
	/// </summary>
	private string currDealPlayer = string.Empty;
	[SerializeField]
	private Image objItemChatAction;
	private bool isMatched = false;
	/// <summary>
	/// True from a deal, a mid-hand join or a reconnect until the end of ShowdownRoutine. The
	/// WaitUntil loops in the join, leave and money routines poll it.
	/// </summary>
	private bool isInTable = false;
	/// <summary>
	/// Set when the user asks to leave during a hand; ShowdownRoutine then sends LeaveTableRequest.
	/// Pressing Back while it is set cancels the request.
	/// </summary>
	private bool isLeaveTable = false;

	/// <summary>
	/// Number of connect attempts made by WaitConnectToLeaveTable, capped at 4 before the user is
	/// asked to retry.
	/// </summary>
	private int checkReconnect = 0;
	/// <summary>
	/// True after joining a hand already in progress and false after a normal join. While it is
	/// true, the auto buttons and the hand strength panel stay hidden and Back offers to leave at
	/// once.
	/// </summary>
	private bool isPhienMoiMyTurn = false;
	/// <summary>
	/// Selected auto option, set by ToggleAutoType and acted on once per own turn by
	/// checkAutoTheoPhien. 0 means no selection.
	/// </summary>
	public int autoType = 0;
	[SerializeField]
	private ToggleGroup tgGroup;
	/// <summary>
	/// Looks up this client's seat by PlayerName on first use and caches it. While no seat exists
	/// it stays null and the lookup runs again on the next access.
	/// </summary>
	private PlayersViewScript mPlayer
	{
		get
		{
			if (_player == null)
			{
				_player = GetPlayerExist(GameBootstrap.PrefsStore.PlayerName);
			}
			return _player;
		}
		set
		{
			_player = value;
		}
	}
	private PlayersViewScript _player = null;
	/// <summary>
	/// Set true when a bet exceeds tienTo, and false at each deal and after each auto turn. The
	/// setter relabels the three auto buttons so their text matches the new amount to match.
	/// </summary>
	private bool isMotNguoiTheoSped
	{
		get
		{
			return _isMotNguoiTheoSped;
		}
		set
		{
			_isMotNguoiTheoSped = value;
			if (_isMotNguoiTheoSped)
			{
				switch (autoType)
				{
					case 0:
						break;
					case 1:
						btnAutoTheoUp.GetComponentInChildren<Text>().text = GameBootstrap.Localization.Translate("ingame_auto_up");
						break;
					case 2:
						tgGroup.SetAllTogglesOff();
						autoType = 0;
						// Example: with tienTo 600 and currAg 200, the auto button label shows the
						// remaining 400.
						if (tienTo - mPlayer.GetComponent<PlayerPokerDisplay>().currAg > 0)
						{
							int val = tienTo - mPlayer.GetComponent<PlayerPokerDisplay>().currAg;
							btnAutoTheo.GetComponentInChildren<Text>().text = GameBootstrap.Localization.Translate("ingame_auto_theo") + " $" + MoneyFormatter.FormatInteger(val);
						}

						// When this client cannot cover tienTo, the first auto button is hidden
						// and the all-in option takes the all-in label.
						if (mPlayer.Money < tienTo)
						{
							btnAutoTheo.SetActive(false);
							btnAutoTheoTatCa.GetComponentInChildren<Text>().text = GameBootstrap.Localization.Translate("ingame_tat_tay");
						}
						break;
					case 3:
						break;
				}
			}
			else
			{
				btnAutoTheoUp.GetComponentInChildren<Text>().text = GameBootstrap.Localization.Translate("ingame_theo_up");
				btnAutoTheo.GetComponentInChildren<Text>().text = GameBootstrap.Localization.Translate("ingame_auto_theo");
				btnAutoTheoTatCa.GetComponentInChildren<Text>().text = GameBootstrap.Localization.Translate("ingame_theo_tat");
			}
		}
	}
	private bool _isMotNguoiTheoSped = false;

	protected override void InitGameScriptInAwake()
	{
		base.InitGameScriptInAwake();
		PokerView.instance = this;
	}

	protected override Interface.IController CreateController()
	{
		return new TableController3(this);
	}

	/// <summary>
	/// Hides the message panel, then starts the scene setup and a one-time seat arrangement. It
	/// clears the shared chat history and hides the hand strength panel until a hand is dealt to
	/// this client.
	/// </summary>
	protected override void InitGameScriptInStart()
	{
		base.InitGameScriptInStart();
		this.messagePanel.SetActive(false);
		this.message.text = string.Empty;
		StartCoroutine(StartSceneRoutine());
		StartCoroutine(RefreshSeatsRoutine());
		GameControl.instance.historyChat.Clear();
		handStrength.transform.parent.gameObject.SetActive(false);
	}

	/// <summary>
	/// Waits one frame before the setup. It then unloads the login, room and lobby scenes, shows
	/// loading for up to 10 seconds and starts the controller, which begins delivering the table
	/// events handled below.
	/// </summary>
	private IEnumerator StartSceneRoutine()
	{
		yield return new WaitForEndOfFrame();
		Card.SetTypeGame(99);
		GameControl.instance.UnloadSceneIfLoaded("login");
		GameControl.instance.UnloadSceneIfLoaded("room");
		GameControl.instance.UnloadLobbyScenes();
		if (!bg_change_scene.activeSelf)
		{
			bg_change_scene.SetActive(true);
		}
		PopupAndLoadingScript.instance.ShowLoading(10f);
		Controller.StartController();
		// Reparents the chat action image under the players panel so emoji effects can move it
		// between seats.
		objItemChatAction.transform.SetParent(objPanelPlayers.transform);
		objItemChatAction.gameObject.SetActive(false);
	}

	void Update()
	{
		base.Update();
	}

	/// <summary>
	/// Rearranges the seats once, two seconds after start, without the animated flag.
	/// </summary>
	IEnumerator RefreshSeatsRoutine()
	{
		yield return new WaitForSeconds(2f);
		GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, false, null);
	}

	/// <summary>
	/// Takes the table id (int) from array[0] and the stake (long) from array[1]; ChangeBetTable
	/// also calls it directly with the same layout.
	/// </summary>
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void SetInfoTable(params object[] array)
	{
		// tableId holds the table id and tableBet the small-blind stake; both are read
		// across this class.
		GameConfig.tableId = (int)array[0];
		GameConfig.tableBet = (long)array[1];
		idTableTxt.text = "ID " + GameConfig.tableId;
		muccuocTxt.text = "Mức cược " + GameConfig.tableBet;
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void ShowMessage(params object[] array)
	{
		string messageResponse = (string)array[0];
		PopupAndLoadingScript.instance.toast.ShowToast(messageResponse);
	}

	/// <summary>
	/// An empty invite list hides loading, closes any open invite view and shows the busy message.
	/// Otherwise the list is passed to the invite scene in its load callback, so the scene's
	/// instance exists when it is used.
	/// </summary>
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleInvite(params object[] array)
	{
		var arrayData = (UserSummary[])array[0];
		if (arrayData.Length <= 0)
		{
			PopupAndLoadingScript.instance.HideLoading();
			if (InviteFriendViewScript.instance != null)
			{
				InviteFriendViewScript.instance.OnHide();
			}
			PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("invite_friend_busy"));
			return;
		}
		LoadAssetBundle.LoadScene("invite_friend", "invite_friend", () =>
		{
			InviteFriendViewScript.instance.SetInviteFriends(arrayData);
		}, 0.01f);
	}

	/// <summary>
	/// Handles joining between hands. Each server entry without a seat gets a new hidden player
	/// object, then listPlayersView is rebuilt in server order and the seats are arranged and
	/// highlighted.
	/// </summary>
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleVaoBanBinhThuong(params object[] array)
	{
		isPhienMoiMyTurn = false;
		SetAutoButtons(false);
		miniChatPanel.SetActive(true);
		var uList = (List<TableStateData>)array[0];
		for (int i = 0; i < uList.Count; i++)
		{
			PlayersViewScript _player = GetPlayerExist(uList[i].Name);
			if (_player != null) continue;
			var go = Instantiate(PopupAndLoadingScript.instance.objPlayerPoker);
			go.transform.SetParent(objPanelPlayers.transform);
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			GameObject bkgIfo = go.gameObject.GetComponent<PlayerPokerDisplay>().bkgInfo;
			SetActionButtons(false, false, false);
			liPlayer1.Add(go);
			_player = go.GetComponent<PlayersViewScript>();
			PlayerPokerDisplay player_View_Script = go.GetComponent<PlayerPokerDisplay>();
			player_View_Script.SetMoneyPanel(false);
			if (_player != null)
			{
				_player.SetPlayerInfo(uList[i].Name, uList[i].Money.ToString(), uList[i].Vip, uList[i].Avatar, uList[i].FacebookId);
				_player.SetMaster(uList[i].IsMaster);
				_player.CardHand.CreateHandHidden();
				_player.CardHand.SetStatus(false);
				_player.gameObject.SetActive(false);
				_player.SetPassed(uList[i].IsReady);
				if (!uList[i].IsMaster)
				{
					_player.SetReady(uList[i].IsReady);
				}
				// Only this client's hand is shown face up and records master status; other seats
				// use the narrower 390 hand width.
				if (_player.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
				{
					_player.CardHand.SetStatus(true);
					GameBootstrap.PrefsStore.IsTableMaster = _player.IsMaster;
				}
				else
				{
					_player.CardHand.MaxWidth = 390;

				}
				if (!listPlayersView.Contains(_player) && listPlayersView.Count < maxPlayer)
				{
					listPlayersView.Add(_player);
				}
				else
				{
					Destroy(_player.gameObject);
				}
			}
		}
		// Reorders the seats to match the server: with server order [B, A] and views [A, B, C],
		// the list becomes [B, A]. C leaves the list but its object is not destroyed here.
		List<PlayersViewScript> ls = uList.Select(data => listPlayersView.FirstOrDefault(view => view.GetPlayerName() == data.Name)).Where(view => view != null).ToList();
			
		listPlayersView = ls;
		GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, false, () =>
		{
			StartCoroutine(GameControl.instance.PlayersHighlightCoroutine(listPlayersView));
		});
		OnSetIdMeWatchingGame(GameBootstrap.PrefsStore.PlayerName, true);
	}

	/// <summary>
	/// Adds a system line to the chat history and publishes ON_CHAT. This client's own join shows
	/// the table id and stake; any other name gets a join or leave text depending on isJoin.
	/// </summary>
	private void OnSetIdMeWatchingGame(string displayName, bool isJoin)
	{
		StringBuilder strId = new StringBuilder();
		if(displayName.Equals(GameBootstrap.PrefsStore.PlayerName) && isJoin)
		{
			strId.Append(GameBootstrap.Localization.Translate("poker_thong_bao_vao_ban_0"));
			strId.Append(GameConfig.tableId);
			strId.Append("\n");
			strId.Append(GameBootstrap.Localization.Translate("poker_thong_bao_vao_ban_2"));
			strId.Append(GameConfig.tableBet);
			GameControl.instance.AddChatHistory("Monica", strId.ToString(), string.Empty, 0, null);
			EventExtensions.Publish(this, ChatEventType.ON_CHAT);
			return;
		}
		strId.Append(displayName);
        if (isJoin)
		{
			strId.Append(GameBootstrap.Localization.Translate("poker_thong_bao_vao_ban_1"));
		}
		else
		{
			strId.Append(GameBootstrap.Localization.Translate("poker_thong_bao_thoat_ban"));
		}
		GameControl.instance.AddChatHistory("Monica", strId.ToString(), string.Empty, 0, null);
		EventExtensions.Publish(this, ChatEventType.ON_CHAT);
	}

	/// <summary>
	/// Handles joining a hand already in progress. All existing seat objects are destroyed and
	/// rebuilt from the server list, with current bets and statuses restored. isInTable is set so
	/// later joins and leaves wait for the hand to end.
	/// </summary>
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleVaoBanDangDanh(params object[] array)
	{
		isPhienMoiMyTurn = true;
		SetAutoButtons(false);
		miniChatPanel.SetActive(true);
		index = 0;
		messagePanel.SetActive(true);
		message.text = GameBootstrap.Localization.Translate("ingame_dang_danh");
		SetActionButtons(false, false, false);

		var _listPlayer = (List<TableStateData>)array[0];
		if (listPlayersView.Count > 0)
		{
			for (int i = 0; i < listPlayersView.Count; i++)
			{
				var go = listPlayersView[i].gameObject;
				Destroy(go);
			}
			listPlayersView.Clear();
		}
		for (int i = 0; i < _listPlayer.Count; i++)
		{
			var go = Instantiate(PopupAndLoadingScript.instance.objPlayerPoker);
			go.transform.SetParent(objPanelPlayers.transform);
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = new Vector3(1f, 1f, 1f);
			GameObject bkgIfo = go.gameObject.GetComponent<PlayerPokerDisplay>().bkgInfo;
			liPlayer1.Add(go);
			PlayersViewScript playerViewScript = go.GetComponent<PlayersViewScript>();
			PlayerPokerDisplay player_View_Script = go.GetComponent<PlayerPokerDisplay>();
			if (playerViewScript != null)
			{
				player_View_Script.Reset();
				playerViewScript.SetPlayerInfo(_listPlayer[i].Name, _listPlayer[i].Money.ToString(), _listPlayer[i].Vip, _listPlayer[i].Avatar, _listPlayer[i].FacebookId);
				// BetAmount holds the amount already bet this hand; Money 0 marks all-in and
				// IsActive false marks a fold.
				if (_listPlayer[i].BetAmount > 0)
				{
					player_View_Script.AddBet(_listPlayer[i].BetAmount, _listPlayer[i].BetAmount);
					player_View_Script.SetStatus(PlayerPokerDisplay.PlayerStatus.THEO);
					if (_listPlayer[i].Money == 0)
					{
						player_View_Script.SetStatus(PlayerPokerDisplay.PlayerStatus.CUOC_ALL);
					}
					if (!_listPlayer[i].IsActive)
					{
						player_View_Script.SetStatus(PlayerPokerDisplay.PlayerStatus.UP_BAI);
						// Counts folded seats so the fold checks in HandleLatBaiLen and
						// ShowdownRoutine see the real number still playing.
						index++;
					}
				}
				playerViewScript.SetMaster(_listPlayer[i].IsMaster);
				if (playerViewScript.IsMaster)
				{
					playerViewScript.SetPassed(true);
				}
				playerViewScript.gameObject.SetActive(false);
				if (!playerViewScript.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
				{
					playerViewScript.CardHand.MaxWidth = 390;
					playerViewScript.CardHand.isSmall = true;
					playerViewScript.CardHand.SetStatus(false);
				}
				else
				{
					// This client has no hole cards in a hand it joined midway, so only a hidden
					// hand is created and master status is cleared.
					playerViewScript.CardHand.CreateHandHidden();
					GameBootstrap.PrefsStore.IsTableMaster = false;
				}
				if (!listPlayersView.Contains(playerViewScript) && listPlayersView.Count < maxPlayer)
				{
					listPlayersView.Add(playerViewScript);
				}
				else
				{
					Destroy(playerViewScript.gameObject);
				}
			}
		}
		// Chips for the restored bets are drawn in ReturnBetsRoutine only after the seats have
		// been arranged.
		GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, false, () =>
		{
			StartCoroutine(GameControl.instance.PlayersHighlightCoroutine(listPlayersView));
			StartCoroutine(ReturnBetsRoutine());
		});
		indexPlayersView = listPlayersView.Count - 1;
		isInTable = true;
		OnSetIdMeWatchingGame(GameBootstrap.PrefsStore.PlayerName, true);
	}

	/// <summary>
	/// After a short delay, every other seat shows two face-down cards, and a chip stack is added
	/// for any bet already recorded in currAg.
	/// </summary>
	private IEnumerator ReturnBetsRoutine()
	{
		yield return new WaitForSeconds(0.1f);
		foreach (var uq in listPlayersView)
		{
			if (!uq.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
			{
				uq.CardHand.ShowInitialCards(2);
				PlayerPokerDisplay sns = uq.GetComponent<PlayerPokerDisplay>();
				if (sns != null && sns.currAg > 0)
				{
					uq.GetComponentInChildren<ArrayChip>().AddBetChips(sns.currAg, false);
				}
			}
		}
	}
	/// <summary>
	/// Restores a hand after reconnecting. array[0] holds the players, array[1] the player to act
	/// and array[2] the board cards, sorted by rank. Seats are created if none exist; otherwise the
	/// existing ones are updated by name.
	/// </summary>
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleVaoBanReconnect(params object[] array)
	{
		var _listPlayer = (List<TableStateData>)array[0];
		string currDealPlayer = (string)array[1];
		int[] listCard = DeckPlayRules.SortByRank((int[])array[2]);
		SetActionButtons(false, false, false);
		if (listPlayersView.Count <= 0)
		{
			for (int i = 0; i < _listPlayer.Count; i++)
			{
				var go = Instantiate(PopupAndLoadingScript.instance.objPlayerPoker);
				go.transform.SetParent(objPanelPlayers.transform);
				go.transform.localScale = new Vector3(1f, 1f, 1f);
				GameObject bkgIfo = go.gameObject.GetComponent<PlayerPokerDisplay>().bkgInfo;
				liPlayer1.Add(go);
				PlayersViewScript _player = go.GetComponent<PlayersViewScript>();
				if (_player != null)
				{
					_player.SetPlayerInfo(_listPlayer[i].Name, _listPlayer[i].Money.ToString(), _listPlayer[i].Vip, _listPlayer[i].Avatar, _listPlayer[i].FacebookId);
					_player.SetMaster(_listPlayer[i].IsMaster);
					if (_player.IsMaster)
					{
						_player.SetPassed(true);
					}
					_player.CardHand.CreateHandHidden();
					_player.CardHand.SetStatus(false);
					_player.gameObject.SetActive(false);
					if (!listPlayersView.Contains(_player) && listPlayersView.Count < maxPlayer)
					{
						listPlayersView.Add(_player);
					}
					else
					{
						Destroy(_player.gameObject);
					}
				}
			}
			GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, false, () =>
			{
				StartCoroutine(GameControl.instance.PlayersHighlightCoroutine(listPlayersView));
			});
		}
		else
		{
			for (int i = 0; i < _listPlayer.Count; i++)
			{
				PlayersViewScript _player = GetPlayerExist(_listPlayer[i].Name);
				if (_player != null)
				{
					_player.SetPlayerInfo(_listPlayer[i].Name, _listPlayer[i].Money.ToString(), _listPlayer[i].Vip, _listPlayer[i].Avatar, _listPlayer[i].FacebookId);
					_player.SetMaster(_listPlayer[i].IsMaster);
					if (_player.IsMaster)
					{
						_player.SetPassed(true);
					}
					_player.CardHand.SetStatus(false);
				}
			}
		}
		// Each seated view takes the server entry bearing its name; a view with none is left as it
		// is.
		for (int i = 0; i < listPlayersView.Count; i++)
		{
			int k = _listPlayer.FindIndex(p => p.Name.Equals(listPlayersView[i].GetPlayerName()));
			if (k < 0) continue;
			if (_listPlayer[k].Name.Equals(GameBootstrap.PrefsStore.PlayerName))
			{
				listPlayersView[i].CardHand.SetCardsInteractable(true, false);
				// Only this client's hole cards are converted to display indexes; other seats take
				// the raw Cards.
				listPlayersView[i].CardHand.ApplyCardIds(DeckPlayRules.SortByRank(_listPlayer[k].Cards), true);
				listPlayersView[i].CardHand.SetStatus(true);
				cardFinish.Clear();
				cardFinish.AddRange(_listPlayer[k].Cards);
			}
			else
			{
				listPlayersView[i].CardHand.MaxWidth = 390;
				listPlayersView[i].CardHand.ApplyCardIds(_listPlayer[k].Cards, false);
			}
		}
		// Restarts the turn timer of the player to act, if that player is seated.
		PlayersViewScript player = GetPlayerExist(currDealPlayer);
		if (player != null)
		{
			player.StartTurn(true, 23);
		}

		// Replaces the shared board list with the restored cards before they are dealt into the
		// row, so ComputeResponse below reads the current board.
		DeckPlayRules.tableCards.Clear();
		DeckPlayRules.tableCards.AddRange(listCard);
		cardTableManager.DealCardsInRow(listCard);
		// When it is this client's turn, all three action buttons open and the hand is highlighted
		// if the board has cards. Loading is hidden only on this path.
		if (currDealPlayer.Equals(GameBootstrap.PrefsStore.PlayerName))
		{
			SetActionButtons(true, true, true);
			if (DeckPlayRules.tableCards.Count > 0)
			{
				var list_gState = DeckPlayRules.ComputeResponse(cardFinish.ToArray());
				if (player != null)
				{
					player.CardHand.HighlightCards(list_gState);
				}
			}
			PopupAndLoadingScript.instance.HideLoading(); 
		}
		isInTable = true;
	}

	/// <summary>
	/// Handles another player joining. With no seats yet, it retries after 1 second; during a hand,
	/// it reruns once isInTable is false. Otherwise pending departures are processed first, then
	/// the new seat is created if the name is not already seated and there is room.
	/// </summary>
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleNguoiChoiKhacVaoBan(params object[] array)
	{
		var gState = (TableStateData)array[0];
		
		if (listPlayersView.Count <= 0)
		{
			StartCoroutine(DelayedAddPlayerRoutine(gState));
			return;
		}
		if (isInTable)
		{
			StartCoroutine(WaitAndAddPlayerRoutine(gState));
			return;
		}
		checkThoatBan();
		var go = Instantiate(PopupAndLoadingScript.instance.objPlayerPoker);
		go.transform.SetParent(objPanelPlayers.transform);
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = new Vector3(1f, 1f, 1f);
		GameObject bkgIfo = go.gameObject.GetComponent<PlayerPokerDisplay>().bkgInfo;
		PlayersViewScript _player = go.GetComponent<PlayersViewScript>();
		if (_player != null)
		{
			_player.SetPlayerInfo(gState.Name, gState.Money.ToString(), gState.Vip, gState.Avatar, gState.FacebookId);
			_player.SetMaster(gState.IsMaster);
			_player.CardHand.CreateHandHidden();
			_player.CardHand.SetStatus(false);
			_player.CardHand.MaxWidth = 390;
			_player.gameObject.SetActive(false);
			if (GetPlayerExist(gState.Name) == null && listPlayersView.Count < maxPlayer)
			{
				listPlayersView.Add(_player);
			}
			else
			{
				Destroy(_player.gameObject);
			}
		}
		// Highlights only the new player object after the seats are arranged.
		GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, false, delegate
		{
			StartCoroutine(GameControl.instance.PlayerHighlightCoroutine(go));
		});
		SoundControl.instance.PlaySound("knock", false);
		OnSetIdMeWatchingGame(gState.Name, true);
	}

	private IEnumerator WaitAndAddPlayerRoutine(TableStateData gState)
	{
		yield return new WaitUntil(() => isInTable == false);
		HandleNguoiChoiKhacVaoBan(gState);
	}

	private IEnumerator DelayedAddPlayerRoutine(TableStateData gState)
	{
		yield return new WaitForSeconds(1f);
		HandleNguoiChoiKhacVaoBan(gState);
	}

	/// <summary>
	/// Clears what one hand leaves behind: hand strength, the bet panel, the board cards, the card
	/// hands and the message panel. The showdown schedules it 3 seconds later, and a new deal runs
	/// it at once.
	/// </summary>
	private void DisableBetPanelPlayer()
	{
		handStrength.Reset();
		EventExtensions.Publish(this, ChatEventType.RESET_BET_PANEL);
		for (int i = 0; i < listCardTemp.Count; i++)
		{
			Destroy(listCardTemp[i].gameObject);
		}
		listCardTemp.Clear();
		SetActiveCardHand();
		messagePanel.SetActive(false);
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleNguoiChoiSanSang(params object[] array)
	{
		string PlayerId = (string)array[0];
		PlayersViewScript _player = GetPlayerExist(PlayerId);
		if (_player != null)
		{
			_player.SetReady(true);
			_player.SetPassed(true);
		}
	}

	/// <summary>
	/// Clears master on every seat and sets it on the named one. IsTableMaster is only ever set
	/// true here, for this client.
	/// </summary>
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleChuyenChuBan(params object[] array)
	{
		string gState = (string)array[0];
		for (int i = 0; i < listPlayersView.Count; i++)
		{
			listPlayersView[i].SetMaster(false);
		}
		PlayersViewScript _playerCurr = GetPlayerExist(gState);
		if (_playerCurr != null)
		{
			_playerCurr.SetMaster(true);
			_playerCurr.SetPassed(true);
			_playerCurr.SetReady(false);
		}

		if (gState.Equals(GameBootstrap.PrefsStore.PlayerName))
		{
			GameBootstrap.PrefsStore.IsTableMaster = true;
		}
	}

	/// <summary>
	/// Starts a new hand. The delayed clean-up and leave processing are cancelled and run
	/// immediately, so leftovers from the last hand are gone before the deal. Because isInTable is
	/// already true, the leave processing started here waits until this new hand ends.
	/// </summary>
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleChiaBai(params object[] array)
	{
		isInTable = true;
		CancelInvoke(nameof(DisableBetPanelPlayer));
		CancelInvoke(nameof(checkThoatBan));
		DisableBetPanelPlayer();
		checkThoatBan();
		isMotNguoiTheoSped = false;
		EventExtensions.Publish(this, ChatEventType.CREATE_BET_PANEL);
		EventExtensions.Publish(this, ChatEventType.DELETE_ALL_CHIP);
		// The big blind, and so the first amount to match. With tableBet 100 this gives 200;
		// Convert.ToInt32 throws if the doubled stake exceeds the int range.
		tienTo = Convert.ToInt32(GameConfig.tableBet * 2);
		indexPlayersView = listPlayersView.Count;
		index = 0;
		// The hand strength panel is shown only to players dealt into the hand, not to mid-hand
		// joiners.
		if (!isPhienMoiMyTurn)
		{
			handStrength.transform.parent.gameObject.SetActive(true);
		}
		handStrength.Reset();
		StartCoroutine(DealRoundRoutine(array));
	}
	
	/// <summary>
	/// Deals after one frame. array[0] holds this client's hole cards, sorted by rank, and array[1]
	/// the dealer's name. Both names are matched case-insensitively. If the dealer is not found, no
	/// blinds are posted and no turn starts.
	/// </summary>
	private IEnumerator DealRoundRoutine(object[] array)
	{
		yield return new WaitForEndOfFrame();
		messagePanel.SetActive(false);
		SetActionButtons(false, false, false);
		isTheoSau = false;
		SetAutoButtons(true);
		tgGroup.SetAllTogglesOff();
		autoType = 0;
		var gState = DeckPlayRules.SortByRank((int[])array[0]);
		cardFinish.Clear();
		cardFinish.AddRange(gState.ToList());
		DeckPlayRules.tableCards.Clear();
		string cdPlayer = (string)array[1];
		currDealPlayer = string.Empty;
		int dealer = -1;
		for (int i = 0; i < listPlayersView.Count; i++)
		{
			listPlayersView[i].SetReady(false);
			PlayerPokerDisplay player_View_Script = listPlayersView[i].GetComponent<PlayerPokerDisplay>();
			player_View_Script.Reset();
			if (listPlayersView[i].GetPlayerName().ToLower().Equals(GameBootstrap.PrefsStore.PlayerName.ToLower()))
			{
				listPlayersView[i].CardHand.SetCardsInteractable(true, false);
				listPlayersView[i].CardHand.DealPokerCards(gState, true, dealerPos, i, null);
				foreach (var card in gState)
				{
					handStrength.AddPlayerCard(card);
				}
				handStrength.AnimateStrength(handStrength.EvaluateHoleStrength());
			}
			else
			{
				listPlayersView[i].CardHand.DealPokerCards(gState, false, dealerPos, i, null);
			}
			if (listPlayersView[i].GetPlayerName().ToLower().Equals(cdPlayer.ToLower()))
			{
				player_View_Script.SetStatus(PlayerPokerDisplay.PlayerStatus.DEALER);
				player_View_Script.AddBet(0, 0);
				dealer = i;
			}
		}
		// Blinds follow the dealer in seat order. With 5 seats and the dealer at 3, the small
		// blind is 4, the big blind is 0 and seat 1 acts first. With 2 seats and the dealer at 0,
		// seat 1 is both the small blind and the first to act.
		if (dealer != -1)
		{
			int small = (dealer + 1) % listPlayersView.Count;
			int big = (dealer + 2) % listPlayersView.Count;
			int current = (dealer + 3) % listPlayersView.Count;
			SetMoneyBet(listPlayersView[small], Convert.ToInt32(GameConfig.tableBet),
				PlayerPokerDisplay.PlayerStatus.SBLIND);
			listPlayersView[small].GetComponentInChildren<ArrayChip>().AddBetChips(GameConfig.tableBet, false);
			SetMoneyBet(listPlayersView[big], Convert.ToInt32(GameConfig.tableBet * 2),
				PlayerPokerDisplay.PlayerStatus.BBLIND);
			listPlayersView[big].GetComponentInChildren<ArrayChip>().AddBetChips(GameConfig.tableBet * 2, false);
			listPlayersView[current].StartTurn(true, 23);
			if (listPlayersView[current].GetPlayerName().ToLower().Equals(GameBootstrap.PrefsStore.PlayerName.ToLower()))
			{
				CheckCanTo(listPlayersView[current]);
			}
		}
	}

	/// <summary>
	/// Applies one betting action. array[0] is the actor, array[1] the next player, array[2] the
	/// actor's new bet total and array[3] a value for tienCuoc. A bet of 0 is a fold, and a
	/// negative bet only moves the turn. Any exception ends the handler early, and SetAutoButtons
	/// still runs.
	/// </summary>
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleDatCuoc(params object[] array)
	{
		try
		{
			string playerName = (string)array[0];
			if (!playerName.Equals(currDealPlayer))
			{
				currDealPlayer = playerName;
			}
			string nextPlayerName = (string)array[1];
			int bet = (int)array[2];
			if ((int)array[3] > 0)
			{
				tienCuoc = (int)array[3];
			}
			PlayersViewScript _player = GetPlayerExist(playerName);
			PlayerPokerDisplay _playerDisplay = _player.GetComponent<PlayerPokerDisplay>();
			ArrayChip arrayChip = _player.GetComponentInChildren<ArrayChip>();
			if (_playerDisplay != null)
			{
				if (bet == 0)
				{
					_playerDisplay.SetStatus(PlayerPokerDisplay.PlayerStatus.UP_BAI);
					if (_player == mPlayer)
					{
						// A fold by this client sets isTheoSau, so SetAutoButtons then disables
						// the auto toggles for the rest of the hand.
						isTheoSau = true;
					}
					index++;
				}
				else if (bet > 0)
				{
					// Only the difference from the amount already bet moves chips. With currAg
					// 200, a bet of 600 against tienTo 200 adds 400, counts as a raise and sets
					// tienTo to 600.
					int addBet = Mathf.Abs(bet - _playerDisplay.currAg);
					_playerDisplay.AddBet(addBet, bet);
					if (bet == tienTo)
					{
						if (addBet > 0)
						{
							_player.Money -= addBet;
							_player.SetMoney(_player.Money);
							arrayChip.AddBetChips(addBet, false);
						}
						_playerDisplay.SetStatus(PlayerPokerDisplay.PlayerStatus.THEO);
					}
					else if (bet > tienTo)
					{
						tienTo = bet;
						_playerDisplay.SetStatus(PlayerPokerDisplay.PlayerStatus.TO);
						isMotNguoiTheoSped = true;
						_player.Money -= addBet;
						_player.SetMoney(_player.Money);
						arrayChip.AddBetChips(addBet, false);
					}
					else
					{
						_player.Money -= addBet;
						_player.SetMoney(_player.Money);
						arrayChip.AddBetChips(addBet, false);
					}
					// Money at or below zero after the bet marks the seat all-in.
					if (_player.Money <= 0)
					{
						_playerDisplay.SetStatus(PlayerPokerDisplay.PlayerStatus.CUOC_ALL);
						StartCoroutine(arrayChip.PrepareChipsCoroutine());
					}
				}
			}
			if (_player != null)
			{
				_player.StartTurn(false, 20);
				if (playerName.ToLower().Equals(GameBootstrap.PrefsStore.PlayerName.ToLower()))
				{
					SetActionButtons(false, false, false);
					messagePanel.SetActive(false);
					message.text = string.Empty;
				}
			}
			// The next player's timer starts only while a hand is in progress; on this client's
			// turn the options are refreshed through CheckCanTo.
			if (isInTable)
			{
				PlayersViewScript nextPlayer = GetPlayerExist(nextPlayerName);
				if (nextPlayer != null)
				{
					nextPlayer.StartTurn(true, 25);
					if (nextPlayerName.ToLower().Equals(GameBootstrap.PrefsStore.PlayerName.ToLower()))
					{
						CheckCanTo(nextPlayer);
						PopupAndLoadingScript.instance.HideLoading();
					}
				}
			}
		}
		catch (Exception)
		{
		}
		SetAutoButtons(true);
	}

	/// <summary>
	/// array[0] is the full list of board cards, so the loop starts at the count already placed. A
	/// flop of 3 followed by a list of 4 adds only the card at index 3. Each card slides to i times
	/// the card width from the table centre and is added to the strength evaluator.
	/// </summary>
	private void AddCardOnBoard(object[] array)
	{
		var cards = (List<int>)array[0];
		GameObject card = PopupAndLoadingScript.instance.objCard;
		if (card != null)
		{
			for (int i = listCardTemp.Count; i < cards.Count; i++)
			{
				GameObject c_Card_GameOj = Instantiate(card, centerTable);
				Card _cardCtr = c_Card_GameOj.GetComponent<Card>();
				c_Card_GameOj.transform.localScale = Vector3.one;
				_cardCtr.ResetCard(true, true);
				c_Card_GameOj.transform.localPosition = Vector3.zero;
				_cardCtr.SetFlipped(true);
				_cardCtr.transform.DOLocalMove(Vector3.zero + new Vector3(_cardCtr.width * i, 0), 0.5f);
				_cardCtr.FlipCard(cards[i], 0.5f, true);
				handStrength.AddCommunityCard(cards[i]);
				listCardTemp.Add(_cardCtr);
			}
			// The strength evaluation is chosen by board size: 3 cards, 4 cards or 5 cards. It is
			// skipped for mid-hand joiners.
			if (!isPhienMoiMyTurn)
			{
				if (listCardTemp.Count == 3)
				{
					int point = (handStrength.EvaluateOpenEndedDrawStrength());
					handStrength.AnimateStrength(point);
				}
				else if (listCardTemp.Count == 4)
				{
					int point = (handStrength.EvaluateDrawHandStrength());
					handStrength.AnimateStrength(point);
				}
				else if (listCardTemp.Count == 5)
				{
					int point = handStrength.EvaluateMadeHandStrength();
					handStrength.AnimateStrength(point);
				}
			}
		}
	}

	/// <summary>
	/// Places the board cards without the fold check or the chip gathering that HandleLatBaiLen
	/// performs.
	/// </summary>
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleLatBaiLenDangDanh(params object[] array)
	{
		AddCardOnBoard(array);
	}

	/// <summary>
	/// array[0] is the sender, array[1] the target, array[2] the text and array[3] an item. Text
	/// takes priority and goes to the history. Items *f0 to *f7 fly from sender to target when both
	/// are seated and are not added to the history. Any other item plays as an emotion on the
	/// sender. Nothing happens unless the sender is seated.
	/// </summary>
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleChatTrongGame(params object[] array)
	{
		string DPName1 = (string)array[0];
		string DPName2 = (string)array[1];
		string chatText = (string)array[2];
		string chatItem = (string)array[3];
		PlayersViewScript _player = GetPlayerExist(DPName1);
		if (_player != null)
		{
			if (!string.IsNullOrEmpty(chatText))
			{
				_player.SetMessageChat(chatText);
				GameControl.instance.AddChatHistory(DPName1, chatText, string.Empty, 0, null);
			}
			else if (chatItem.Equals("*f0") || chatItem.Equals("*f1") || chatItem.Equals("*f2") || chatItem.Equals("*f3")
			|| chatItem.Equals("*f4") || chatItem.Equals("*f5") || chatItem.Equals("*f6") || chatItem.Equals("*f7"))
			{
				PlayersViewScript _playerAt = GetPlayerExist(DPName2);
				if (_playerAt != null)
				{
					GameControl.instance.SpawnEmojiEffect(_player.transform, _playerAt.transform, chatItem, objItemChatAction);
				}
			}
			else
			{
				_player.PlayEmotion(chatItem);
				GameControl.instance.AddChatHistory(DPName1, string.Empty, chatItem, 0, null);
			}
			EventExtensions.Publish(this, ChatEventType.ON_CHAT);
		}
	}

	public void RefreshAllPlayers()
	{
		for (int i = 0; i < listPlayersView.Count; i++)
		{
			listPlayersView[i].HideChatAction();
		}
	}

	/// <summary>
	/// Ends the hand. It resets the auto selection, hides the auto buttons and hands the server
	/// results to ShowdownRoutine.
	/// </summary>
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void KetThucGameRoiGameMoiThoi(params object[] array)
	{
		List<TableStateData> playerStates = (List<TableStateData>)array[0];
		tgGroup.SetAllTogglesOff();
		SetAutoButtons(false);
		autoType = 0;
		miniChatPanel.SetActive(true);
		// The routine hands the round total to the gather before its first wait, so the total is
		// cleared only after it has been started.
		StartCoroutine(ShowdownRoutine(playerStates));
		tienCuoc = 0;
	}
	/// <summary>
	/// Runs the showdown in order: gather bets, label each seat and record wins in chat, distribute
	/// chips, wait, animate money, then clear isInTable and handle a pending leave.
	/// </summary>
	private IEnumerator ShowdownRoutine(List<TableStateData> _listPlayer)
	{
		yield return BetChipInTable.instance.GatherBetsRoutine(tienCuoc);
		List<Transform> lstParent = new List<Transform>();
		var isWin = true;
		// isWin stays true only when every listed seated player has MoneyChange 0; in that case every
		// such seat is shown and gets chips.
		for (int i = 0; i < _listPlayer.Count; i++)
		{
			PlayersViewScript _player = GetPlayerExist(_listPlayer[i].Name);
			if (_player != null)
			{
				if (_listPlayer[i].MoneyChange != 0)
				{
					isWin = false;
					break;
				}
			}
		}
		int[] listIndexCardWinner = new int[5];

		for (int i = 0; i < _listPlayer.Count; i++)
		{
			PlayersViewScript _player = GetPlayerExist(_listPlayer[i].Name);

			if (_player != null)
			{
				// Priority is passed to ShowAction, which returns the hand text for that seat.
				int indexOfWinCards = _listPlayer[i].Priority;
				if (isWin)
				{
					// With no positive MoneyChange anywhere, -1 is passed to ShowAction in place of
					// the player's Priority.
					indexOfWinCards = (-1);
					lstParent.Add(_player.gameObject.transform);
				}
				var result = _player.GetComponent<PlayerPokerDisplay>().ShowAction(indexOfWinCards);
				_player.StartTurn(false, 20);
				if (_listPlayer[i].MoneyChange > 0)
				{
					var playerName = _player.GetPlayerName();
					int cardPower = _player.GetComponent<PlayerPokerDisplay>().GetHandRankLevel();
					lstParent.Add(_player.gameObject.transform);
					// A fold-out is detected by the fold count. With 4 seats at the deal and 3
					// folds, 3 <= 3, so the winner gets the win label instead of a hand text and
					// no WinCards are copied. WinCards must hold at least five entries.
					if (indexPlayersView - 1 <= index)
					{
						_player.GetComponent<PlayerPokerDisplay>().ShowAction(GameBootstrap.Localization.Translate("lieng_win"));
						result = string.Empty;
					}
					else
					{
						for (int j = 0; j < 5; j++)
						{
							listIndexCardWinner[j] = _listPlayer[i].WinCards[j];
						}
					}
					GameControl.instance.AddChatHistory(playerName, result, string.Empty, (int)_listPlayer[i].MoneyChange, listIndexCardWinner);
					EventExtensions.Publish(this, ChatEventType.ON_CHAT);
				}

				// This client's seat sets the on-screen message and stores the server Money as the
				// chip balance. After a fold-out the message shows a plain win or lose label.
				if (_player.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
				{
					string textResult = _player.GetComponent<PlayerPokerDisplay>().ShowAction(indexOfWinCards);
					if (indexPlayersView - 1 <= index)
					{
						textResult = (_listPlayer[i].MoneyChange > 0) ? GameBootstrap.Localization.Translate("lieng_win") : GameBootstrap.Localization.Translate("lieng_lose");
						_player.GetComponent<PlayerPokerDisplay>().ShowAction(textResult);
					}
					GameBootstrap.PrefsStore.ChipBalance = _listPlayer[i].Money;
					if (textResult != string.Empty)
					{
						messagePanel.SetActive(true);
					}
					else
					{
						messagePanel.SetActive(false);
					}
					message.text = textResult;
				}
                else if (_player.GetComponent<PlayerPokerDisplay>().MyStatus != default(PlayerPokerDisplay.PlayerStatus) && index < indexPlayersView - 1)
                {
                    _player.CardHand.RevealCardsTweened(_listPlayer[i].Cards, 0.1f);
                }
            }
		}
		// listIndexCardWinner keeps the five WinCards of the last winner read, or stays all zero when
		// every win was by fold.
		EventExtensions.Publish(this, ChatEventType.DISPLAY_BORDER_CARD, (object)listIndexCardWinner);
		// Chips go to the seats collected above: winners, or every seat when no money changed.
		if (lstParent.Count > 0)
		{
			BetChipInTable.instance.DistributeChips(lstParent);
		}
		// Waits until the chip distribution has finished before showing the win effects and
		// counting each seat's money up or down to the server total.
		yield return new WaitForSeconds(BetChipInTable.instance.totalWaitTime);
		for (int i = 0; i < _listPlayer.Count; i++)
		{
			PlayersViewScript _player = GetPlayerExist(_listPlayer[i].Name);
			if (_player == null) continue;
			_player.ShowWinEffect(_listPlayer[i].MoneyChange);
			StartCoroutine(AnimateChipCountRoutine(_player, (int)_listPlayer[i].Money));
		}
		yield return new WaitForSeconds(0.5f);
		// Clearing isInTable releases every routine waiting on it: queued joins, leaves, money
		// updates and table exit.
		isInTable = false;
		if (isLeaveTable)
		{
			Controller.OnHandleUIEvent("LeaveTableRequest");
		}
		
		SetActionButtons(false, false, false);
		// Deferred so the results stay visible; HandleChiaBai cancels it if a new hand starts
		// sooner.
		Invoke(nameof(DisableBetPanelPlayer), 3f);
	}

	/// <summary>
	/// Counts the displayed money toward moneyTotal in steps of a tenth of the difference, with a
	/// minimum step of 1, every 0.05 seconds. For 1000 to 1500 it moves 50 per tick over 10 ticks.
	/// Money is set to the target at once so other code reads the final value, and the last
	/// SetMoney shows the exact amount after any overshoot from rounding.
	/// </summary>
	private IEnumerator AnimateChipCountRoutine(PlayersViewScript _player, int moneyTotal, float nowView = 0f)
	{
		yield return new WaitForSeconds(nowView);
		if (_player != null)
		{
			var totalMoneyIncrease = Mathf.Abs((float)_player.Money - (float)moneyTotal);
			float dividedBy = totalMoneyIncrease / 10f;
			if (dividedBy < 1)
			{
				dividedBy = 1;
			}
			if (moneyTotal < _player.Money)
			{
				dividedBy = dividedBy * -1;
			}
			int totalMoney = (int)_player.Money;
			_player.Money = moneyTotal;
			while ((totalMoney < moneyTotal && dividedBy > 0) || (totalMoney > moneyTotal && dividedBy < 0))
			{
				yield return new WaitForSeconds(0.05f);
				totalMoney += Mathf.RoundToInt(dividedBy);
				_player.SetMoney(totalMoney);
			}
			_player.SetMoney(moneyTotal);
		}
	}

	private void SetActiveCardHand()
	{
		for (int i = 0; i < listPlayersView.Count; i++)
		{
			listPlayersView[i].SetActiveCardHand();
		}
		View.HighLightViewScript.Instance.SetShow(false);
	}

	/// <summary>
	/// array[0] is a player name or a table id. If it is this client's name or the current table
	/// id, listeners are detached, the controller is stopped and the room scene loads after 1.5
	/// seconds. Any other name is queued and processed now, or after 3.5 seconds during a hand.
	/// </summary>
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void LeaveTable(params object[] array)
	{
		string gState = (string)array[0];
		Logger.LogMessage("Thoat ban   " + gState, null);
		if (gState.Equals(GameBootstrap.PrefsStore.PlayerName) || gState.Equals(GameConfig.tableId.ToString()))
		{
			GameControl.instance.cubeia.SetSnapshotListener(null);
			GameControl.instance.cubeia.SetCreateTableListener(null);
			GameControl.instance.cubeia.SetTableListener(null);
			Controller.StopController();
			Invoke("DelayOutTable", 1.5f);
			// Cleared so LeaveTableRoutine's own guard lets the room scene load.
			isLeaveTable = false;
		}
		else
		{
			var _playerOutTable = GetPlayerExist(gState);
			if (_playerOutTable != null)
			{
				listPlayerOut.Add(_playerOutTable);
				CancelInvoke(nameof(checkThoatBan));
			}
			if (isInTable)
			{
				Invoke("checkThoatBan", 3.5f);
			}
			else
			{
				checkThoatBan();
			}
		}
	}

	private void checkThoatBan()
	{
		StartCoroutine(ProcessLeavingPlayersRoutine());
	}

	/// <summary>
	/// Waits for the hand to end, then announces each queued player, fades them out and removes
	/// them from the seat list. The seats are rearranged with the animated flag after each fade.
	/// </summary>
	private IEnumerator ProcessLeavingPlayersRoutine()
	{
		if (isInTable)
		{
			yield return new WaitUntil(() => isInTable == false);
		}
		for (int i = 0; i < listPlayerOut.Count; i++)
		{
			PlayersViewScript _player = listPlayerOut[i];
			OnSetIdMeWatchingGame(_player.GetPlayerName(), false);
			StartCoroutine(GameControl.instance.FadeOutCoroutine(_player.gameObject, delegate
			{
				GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, true, null);
			}));
			listPlayersView.Remove(_player);
		}
		listPlayerOut.Clear();
	}

	private void DelayOutTable()
	{
		StartCoroutine(LeaveTableRoutine());
	}
	/// <summary>
	/// A seated player leaving during a hand waits for the hand to end plus 1.5 seconds; otherwise
	/// the wait is 0.5 seconds. The isLeaveTable check lets only the first run that gets past its
	/// wait load the room scene.
	/// </summary>
	private IEnumerator LeaveTableRoutine()
	{
		if (isInTable && !isPhienMoiMyTurn)
		{
			yield return new WaitUntil(() => isInTable == false);
			yield return new WaitForSeconds(1.5f);
		}
		else
		{
			yield return new WaitForSeconds(0.5f);
		}
		if (!isLeaveTable)
		{
			isLeaveTable = true;
			PopupAndLoadingScript.instance.messageSytem.HideAlert();
			PopupAndLoadingScript.instance.HideLoading();
			LoadAssetBundle.LoadScene("room", "room", null, 0.01f);
		}
	}
	/// <summary>
	/// Exact, case-sensitive name match returning the first seat found, or null. The deal and bet
	/// handlers compare names case-insensitively instead.
	/// </summary>
	private PlayersViewScript GetPlayerExist(string playerView)
	{
		for (int i = 0; i < listPlayersView.Count; i++)
		{
			if (playerView.Equals(listPlayersView[i].GetPlayerName()))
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

	/// <summary>
	/// Pressing Back while a leave is pending cancels it. Between hands, or after a mid-hand join,
	/// a confirmation sends LeaveTableRequest. During a hand the leave is queued for
	/// ShowdownRoutine.
	/// </summary>
	public void Back()
	{
		if (isLeaveTable)
		{
			isLeaveTable = false;
			PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("huy_roi_ban"));
			objHuyRoiBan.SetActive(false);
			return;
		}
		if (!isInTable || isPhienMoiMyTurn)
		{
			PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_quittable"), delegate
			{
				if (!isInTable || isPhienMoiMyTurn)
				{
					Controller.OnHandleUIEvent("LeaveTableRequest");
				}
				else
				{
					PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("leave_table"));
					isLeaveTable = true;
				}
				objHuyRoiBan.SetActive(true);
			});
		}
		else
		{
			PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("leave_table"));
			isLeaveTable = true;
			objHuyRoiBan.SetActive(true);
		}
	}

	public void ClickSetting()
	{
		LoadAssetBundle.LoadScene("setting", "setting", null, 0.01f);
	}

	public void ClickChat()
	{
		LoadAssetBundle.LoadScene("chat", "chat", null, 0.01f);
	}

	public void ClickTheo()
	{
		Controller.OnHandleUIEvent("TheoRequest");
	}

	/// <summary>
	/// Opens the bet panel with marks at 0, 25, 50, 75 and 100 percent of this client's money. The
	/// percentages use integer division, so 1050 gives 250, 500, 750 and 1050. The slider runs from
	/// 0 to the full amount.
	/// </summary>
	public void ClickTo()
	{
		betPanel.SetActive(true);
		var myplayer = GetPlayerExist(GameBootstrap.PrefsStore.PlayerName);
		long money = myplayer.Money;
		moneyBetTexts[0].text = "$ 0";
		moneyBetTexts[1].text = "$ " + ((money / 100) * 25);
		moneyBetTexts[2].text = "$ " + ((money / 100) * 50);
		moneyBetTexts[3].text = "$ " + ((money / 100) * 75);
		moneyBetTexts[4].text = "$ " + money;
		betSlider.maxValue = money;
		betSlider.value = 0;
	}

	/// <summary>
	/// A zero slider sends nothing. An amount at or above this client's money sends an all-in
	/// request; any other amount is sent with the raise request. The panel closes after either
	/// request.
	/// </summary>
	public void ClickXacNhan()
	{
		int price = Mathf.RoundToInt(betSlider.value);
		if (price <= 0)
		{
			return;
		}
		if (price >= GetPlayerExist(GameBootstrap.PrefsStore.PlayerName).Money)
		{
			Controller.OnHandleUIEvent("CuocAllRequest");
		}
		else
		{
			Controller.OnHandleUIEvent("ToRequest",
				price);
		}
		betPanel.SetActive(false);
	}

	/// <summary>
	/// Steps the slider up by one stake, clamped to the maximum: at 950 with a maximum of 1000 and
	/// a stake of 100, it lands on 1000.
	/// </summary>
	public void ClickAddBetBtn()
	{
		int val = Mathf.RoundToInt(betSlider.value) + Convert.ToInt32(GameConfig.tableBet);
		if (val > Mathf.RoundToInt(betSlider.maxValue))
		{
			val = Mathf.RoundToInt(betSlider.maxValue);
		}
		betSlider.value = val;
	}

	public void ClickSubBetBtn()
	{
		int val = Mathf.RoundToInt(betSlider.value) - Convert.ToInt32(GameConfig.tableBet);
		if (val < 0)
		{
			val = 0;
		}
		betSlider.value = val;
	}

	public void ClickUpBai()
	{
		Controller.OnHandleUIEvent("UpBaiRequest");
	}

	/// <summary>
	/// Shows the slider amount, the stake and the resulting total. When this client still owes
	/// toward tienTo, the total is the slider plus tienTo: tienTo 400, own bet 200 and slider 300
	/// give 700. Otherwise it is the slider plus the own bet.
	/// </summary>
	public void UpdateTextSlider()
	{
		betSliderText.text = "$ " + MoneyFormatter.FormatInteger((int)betSlider.value);
		betHienTaiText.text = "$ " + GameConfig.tableBet;
		int myBet = 0;
		PlayersViewScript _player = GetPlayerExist(GameBootstrap.PrefsStore.PlayerName);
		if (_player != null)
		{
			myBet = _player.GetComponent<PlayerPokerDisplay>().currAg;
		}
		if (tienTo > myBet)
		{
			currAgBetText.text = "$ " + MoneyFormatter.FormatInteger((int)betSlider.value + tienTo);
		}
		else
		{
			currAgBetText.text = "$ " + MoneyFormatter.FormatInteger((int)betSlider.value + myBet);
		}
	}

	/// <summary>
	/// Acts on the selected auto option half a second into the turn, then resets the toggles and
	/// autoType, so each selection covers a single turn.
	/// </summary>
	IEnumerator AutoPlayRoutine()
	{
		SetAutoButtons(false);
		yield return new WaitForSeconds(0.5f);
		checkAutoTheoPhien();
		yield return new WaitForSeconds(0.5f);
		isMotNguoiTheoSped = false;
		tgGroup.SetAllTogglesOff();
		autoType = 0;
	}

	/// <summary>
	/// When this client's money cannot exceed the amount still owed, the raise button is hidden and
	/// the labels offer all-in. Otherwise all three buttons open, labelled with the amount owed:
	/// tienTo 400 with currAg 100 shows 300. Each call also starts the auto-play routine.
	/// </summary>
	private void CheckCanTo(PlayersViewScript _player)
	{
		if (_player.Money <= (tienTo - _player.GetComponent<PlayerPokerDisplay>().currAg))
		{
			SetActionButtons(true, false, true);
			messagePanel.SetActive(true);
			message.text = GameBootstrap.Localization.Translate("ingame_tat_tay") + "?";
			theoTxt.text = GameBootstrap.Localization.Translate("ingame_tat_tay");
		}
		else
		{
			SetActionButtons(true, true, true);
			messagePanel.SetActive(true);
			if ((tienTo - _player.GetComponent<PlayerPokerDisplay>().currAg) > 0)
			{
				int val = tienTo - _player.GetComponent<PlayerPokerDisplay>().currAg;
				theoTxt.text = GameBootstrap.Localization.Translate("ingame_theo") + " $" + MoneyFormatter.FormatInteger(val);
				message.text = GameBootstrap.Localization.Translate("ingame_theo_message") + val + "?";

			}
			else
			{
				message.text = GameBootstrap.Localization.Translate("ingame_theo_hay_to");
				theoTxt.text = GameBootstrap.Localization.Translate("ingame_theo");
			}
		}
		StartCoroutine(AutoPlayRoutine());
	}

	/// <summary>
	/// Each object is toggled only if assigned. The bet panel follows the betslider argument, but
	/// only when betSlider is assigned.
	/// </summary>
	public void SetActionButtons(bool theo, bool to, bool boluot, bool betslider = false)
	{
		if (objTheo != null)
		{
			objTheo.SetActive(theo);
		}
		if (objTo != null)
		{
			objTo.SetActive(to);
		}
		if (objBoLuot != null)
		{
			objBoLuot.SetActive(boluot);
		}
		if (betSlider != null)
		{
			betPanel.SetActive(betslider);
		}
	}

	/// <summary>
	/// Opens board cards and gathers bets only while more than one player is still in. With 4 seats
	/// and 2 folds, 3 &gt; 2, so the cards are shown.
	/// </summary>
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleLatBaiLen(params object[] array)
	{
		EventExtensions.Publish(this, ChatEventType.HIDE_STATUS);
		if (indexPlayersView - 1 > index)
		{
			AddCardOnBoard(array);
			StartCoroutine(BetChipInTable.instance.GatherBetsRoutine(tienCuoc));
		}
	}

	/// <summary>
	/// Posts a blind locally: the displayed and stored money both drop by sumBet, and the bet is
	/// recorded as both the added amount and the round total.
	/// </summary>
	private void SetMoneyBet(PlayersViewScript _player, int sumBet, PlayerPokerDisplay.PlayerStatus playerStatus)
	{
		_player.SetMoney(_player.Money - sumBet);
		_player.Money -= sumBet;
		PlayerPokerDisplay _playerDisplay = _player.GetComponent<PlayerPokerDisplay>();
		_playerDisplay.AddBet(sumBet, sumBet);
		_playerDisplay.SetStatus(playerStatus);
	}

	/// <summary>
	/// If connected, sends the leave request. Otherwise it tries to connect, up to 4 times,
	/// rechecking 1 second after each try. After that the counter resets and a retry message
	/// restarts the cycle when confirmed.
	/// </summary>
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void WaitConnectToLeaveTable(params object[] array)
	{
		if (GameControl.instance.cubeia.IsConnected())
		{
			Controller.OnHandleUIEvent("LeaveTableRequest");
			checkReconnect = 0;
		}
		else
		{
			if (checkReconnect < 4)
			{
				GameControl.instance.cubeia.Connect(GameConfig.serverIp, GameConfig.ConnectionPortPrimary);
				checkReconnect++;
				StartCoroutine(ReconnectRoutine());
			}
			else
			{
				StopCoroutine(ReconnectRoutine());
				checkReconnect = 0;
				PopupAndLoadingScript.instance.HideLoading();
				if (PopupAndLoadingScript.instance.messageSytem != null)
				{
					PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("reconect_retry"), () =>
					{
						StartCoroutine(ReconnectRoutine());
					});
				}
				return;
			}
		}

	}

	IEnumerator ReconnectRoutine()
	{
		yield return new WaitForSeconds(1);
		WaitConnectToLeaveTable();
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void NhanTienTuSV(params object[] array)
	{
		StartCoroutine(ReceiveMoneyRoutine(array));
	}

	/// <summary>
	/// Waits for the hand to end plus 1 second, then adds array[1] to the named seat's money and
	/// shows the new total.
	/// </summary>
	private IEnumerator ReceiveMoneyRoutine(object[] array)
	{
		yield return new WaitUntil(() => isInTable == false);
		yield return new WaitForSeconds(1f);
		PlayersViewScript _player = GetPlayerExist((string)array[0]);
		long winmoney = (long)array[1];
		if (_player != null)
		{
			winmoney += _player.Money;
			_player.Money = winmoney;
			_player.SetMoney(winmoney);
		}
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void ShowUpVip(params object[] array)
	{

		PlayersViewScript _player = GetPlayerExist(GameBootstrap.PrefsStore.PlayerName);
		_player.SetVipLevel(1);
		PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_msg_up_vip"));
	}

	/// <summary>
	/// The new stake arrives as a long in array[0]. Each seat's pass marker is reset to whether it
	/// is master, and all ready markers are cleared.
	/// </summary>
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void ChangeBetTable(params object[] array)
	{
		// The new stake is stored through SetInfoTable, which also sets GameConfig.tableBet
		// that blinds and slider steps read.
		long _price = (long)array[0];
		SetInfoTable(GameConfig.tableId, _price);
		for (int i = 0; i < listPlayersView.Count; i++)
		{
			listPlayersView[i].SetPassed(listPlayersView[i].IsMaster);
			listPlayersView[i].SetReady(false);
		}
		PopupAndLoadingScript.instance.toast.ShowToast(string.Format(GameBootstrap.Localization.Translate("change_bet_table"), _price));
		GameControl.instance.UnloadSceneIfLoaded("change_bet");
	}

	/// <summary>
	/// Selecting the current option again clears it: choosing 2 and then 2 leaves autoType at 0.
	/// </summary>
	public void ToggleAutoType(int type)
	{
		if(autoType != type)
		{
			autoType = type;
		}
		else
		{
			autoType = 0;
		}
	}

	[SerializeField]
	private GameObject btnAutoTheoUp;
	[SerializeField]
	private GameObject btnAutoTheo;
	[SerializeField]
	private GameObject btnAutoTheoTatCa;
	/// <summary>
	/// Performs the auto action by invoking the action buttons' own click handlers, so it takes the
	/// same path as a manual tap. Nothing happens until this client has a seat.
	/// </summary>
	private void checkAutoTheoPhien()
	{
		if (mPlayer)
		{
			switch (autoType)
			{
				case 0:
					break;
				case 1:
					if (isMotNguoiTheoSped)
					{
						objBoLuot.GetComponent<Button>().onClick.Invoke();
					}
					else
					{
						objTheo.GetComponent<Button>().onClick.Invoke();
					}
					break;
				case 2:
					objTheo.GetComponent<Button>().onClick.Invoke();
					break;
				// Option 3 with money below tienTo marks isTheoSau before clicking objTheo.
				case 3:
					if (mPlayer.Money < tienTo)
					{
						isTheoSau = true;
					}
					objTheo.GetComponent<Button>().onClick.Invoke();
					break;
			}
		}
	}
	/// <summary>
	/// Mid-hand joiners never see the auto buttons. After isTheoSau is set, only the toggles are
	/// disabled and their visibility is left unchanged. Otherwise the buttons are shown or hidden
	/// and enabled with the active flag.
	/// </summary>
	private void SetAutoButtons(bool active)
	{
		if (isPhienMoiMyTurn)
		{
			btnAutoTheo.SetActive(false);
			btnAutoTheoUp.SetActive(false);
			btnAutoTheoTatCa.SetActive(false);
			return;
		}
		if (isTheoSau)
		{
			enableToggleBtn(false);
			return;
		}
		btnAutoTheo.SetActive(active);
		btnAutoTheoUp.SetActive(active);
		btnAutoTheoTatCa.SetActive(active);
		enableToggleBtn(active);
	}

	void enableToggleBtn(bool value)
	{
		btnAutoTheo.GetComponent<Toggle>().interactable = value;
		btnAutoTheoUp.GetComponent<Toggle>().interactable = value;
		btnAutoTheoTatCa.GetComponent<Toggle>().interactable = value;
	}

	/// <summary>
	/// Set by this client's fold or by option 3 with a short stack; cleared by DealRoundRoutine.
	/// </summary>
	private bool isTheoSau = false;

	/// <summary>
	/// Shows the stored chip balance on this client's seat, if one exists.
	/// </summary>
	public override void UpdateMoney()
	{
		if (mPlayer != null)
		{
			mPlayer.SetMoney(GameBootstrap.PrefsStore.ChipBalance);
		}
	}
}
