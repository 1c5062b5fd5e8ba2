/*
 * Drives a four-seat card table screen from server events. Methods tagged HandleUpdateEvent
 * receive an object[] whose slots are cast to fixed types. They create, refresh or remove
 * PlayerViewTaLa seats in listPlayersView and switch the action buttons through SetActionButtons.
 * Button handlers send named requests through Controller.OnHandleUIEvent, and the server's replies
 * come back through those same event methods. Seats are matched by comparing player names with
 * PrefsStore.PlayerName. remainingCards, eatenCards, the last discard, isPlaying and canStart are
 * shared between the event handlers and the click handlers. The drag handlers reorder the local
 * player's hand.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Us.Mobile.CoreBase;
using DG.Tweening;
using System.Collections;
using UnityEngine.Events;
using System.Linq;
using UnityEngine.EventSystems;

public class TaLaView : BaseAppScript, IHasChanged
{
	/// <summary>
	/// Static handle set in InitGameScriptInAwake; each new view overwrites it.
	/// </summary>
	public static TaLaView instance;
	/// <summary>
	/// Seat views searched by FindPlayer; the join handlers keep it at no more than maxPlayers
	/// entries and destroy any extra seat instead of adding it.
	/// </summary>
	public List<PlayerViewTaLa> listPlayersView = new List<PlayerViewTaLa>();
	[SerializeField]
	Text idTableTxt, muccuocTxt, txt_game_name;

	[SerializeField]
	GameObject objSanSang, objBatdau, objDanh, objBocBai, objAnBai, objHaBai, objPanelPlayers, objXepBai, objGuiBai, bg_change_scene;

	[SerializeField]
	Transform[] tf_pos_player;
	[SerializeField]
	Image objItemChatAction;
	[SerializeField]
	Toggle tg_auto_choose_card;
	/// <summary>
	/// Set by the deal and reconnect handlers and cleared at end of round; Back refuses to leave
	/// while it is true, and HandleDanhBai passes the turn only when it is true.
	/// </summary>
	bool isPlaying;
	[SerializeField]
	Text txt_num_card_loc;

	/// <summary>
	/// Local player's seat, found by matching PrefsStore.PlayerName; null until a join handler
	/// finds that name, yet several click handlers dereference it directly.
	/// </summary>
	PlayerViewTaLa myPlayerView;

	List<Card> handCards;
	List<int> dealtCards = new List<int>();
	int maxPlayers = 4;
	/// <summary>
	/// Gate for ClickBatDau; cleared at end of round and set again in SetActiveCardHand or when the
	/// local player becomes master.
	/// </summary>
	bool canStart = true;
	/// <summary>
	/// Card ids the local player took in HandleAnBai; cleared on each deal, refused by ClickDanh
	/// and passed to MeldFinder and SortHandCards.
	/// </summary>
	List<int> eatenCards = new List<int>();
	List<GameObject> spawnedPlayers = new List<GameObject>();
	/// <summary>
	/// Name of the last player to discard, set by HandleDanhBai; HandleAnBai shows the negative
	/// money effect on this seat.
	/// </summary>
	string lastDiscarderId = string.Empty;

	/// <summary>
	/// Id of the last discarded card, sent with AnBaiRequest by ClickAnBai.
	/// </summary>
	int lastDiscardedCard;
	[SerializeField]
	Card card_show_mb;

	[SerializeField]
	UIPopUp popup_habai;
	[SerializeField]
	Toggle tg_ha_bai_td;

	/// <summary>
	/// Guard so DelayOutTable starts the room scene load only once.
	/// </summary>
	bool isLeaving = false;

	/// <summary>
	/// Reconnect tries made by WaitConnectToLeaveTable, reset on success or after the fourth try.
	/// </summary>
	int reconnectAttempts;
	/// <summary>
	/// Cards left to draw; SetActionButtons never shows objBocBai while this is zero or less.
	/// </summary>
	int remainingCards = 15;
	const float TurnTime = 40f;
	/// <summary>
	/// Handle of the running AutoHaBaiRoutine, kept so HandleHaBai and the end-of-round handler can
	/// stop it.
	/// </summary>
	Coroutine autoHaBaiCoroutine;

    protected override void InitGameScriptInAwake()
	{
		base.InitGameScriptInAwake();
        // Set after the base Awake work so other scripts can reach the view through instance.
        instance = this;
	}

	protected override Interface.IController CreateController()
	{
		// Builds this view's controller and passes the view itself to it.
		return new GameTableController3(this);
	}

	protected override void InitGameScriptInStart()
	{
		base.InitGameScriptInStart();
		// Setup runs one frame later in GameStartRoutine; a second pass re-seats players after two
		// seconds.
		StartCoroutine(GameStartRoutine());

		StartCoroutine(ArrangePlayersRoutine());
		GameControl.instance.historyChat.Clear();
	}

	IEnumerator GameStartRoutine()
	{
		// Waiting for end of frame lets the current frame finish before scenes are unloaded and
		// the controller starts.
		yield return new WaitForEndOfFrame();
        GameControl.instance.UnloadSceneIfLoaded("login");
        GameControl.instance.UnloadSceneIfLoaded("room");

        GameControl.instance.UnloadLobbyScenes();
        if (!bg_change_scene.activeSelf)
            bg_change_scene.SetActive(true);
        PopupAndLoadingScript.instance.ShowLoading(10);
        Controller.StartController();

        // The chat action image is moved under the players panel so SpawnEmojiEffect can fly it
        // between seat transforms in the same parent.
        objItemChatAction.transform.SetParent(objPanelPlayers.transform);
        objItemChatAction.gameObject.SetActive(false);
	}

	IEnumerator ArrangePlayersRoutine()
	{
		// Fallback seating pass with no callback, run whether or not a join event has already
		// seated players.
		yield return new WaitForSeconds(2);
		GameControl.instance.ArrangeTaLaSeats(listPlayersView, tf_pos_player, false, null);
	}

	// Update is called once per frame
	void Update()
	{
		base.Update();
	}

	PlayerViewTaLa FindPlayer(string userId)
	{
		// Linear search by name that returns the first match or null; a null userId throws,
		// because Equals is called on it.
		for (int i = 0; i < listPlayersView.Count; i++)
		{
			if (userId.Equals(listPlayersView[i].GetPlayerName()))
			{
				return listPlayersView[i];
			}
		}
		return null;
	}

	#region update ui
	// Xu ly cac su kien tu server
	/// <summary>
	/// Hien thi chi so bàn chơi
	/// </summary>
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	void SetInfoTable(params object[] param)
	{
		// param[0] must be a boxed int and param[1] a boxed long, or the casts throw;
		// ChangeBetTable calls this directly with those two types.
		GameConfig.tableId = (int)param[0];
		GameConfig.tableBet = (long)param[1];
		idTableTxt.text = "ID " + GameConfig.tableId;
		muccuocTxt.text = "Mức cược " + GameConfig.tableBet;

		if (card_show_mb != null)
		{
			// Any drag preview left from an earlier round is cleared and hidden.
			card_show_mb.isSelectCard = false;
			card_show_mb.SetActive(false);
		}

		string gameName;
		// If the current game id has no entry in nameMap, the label keeps its previous text.
		GameConfig.nameMap.TryGetValue(GameBootstrap.PrefsStore.CurrentGameId, out gameName);
		if (!string.IsNullOrEmpty(gameName))
			txt_game_name.text = gameName;
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	void ShowMessage(params object[] param)
	{
		// param[0] is the message text, shown as a toast.
		string msg = (string)param[0];
		PopupAndLoadingScript.instance.toast.ShowToast(msg);
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	void HandleVaoBanBinhThuong(params object[] param)
	{
		// Join at a table that is not in play: every entry either refreshes an existing seat or
		// creates a new one, and the local player is not a viewer.
		GameControl.instance.IsView = false;
		List<TableStateData> listPlayerInfo = (List<TableStateData>)param[0];
		for (int i = 0; i < listPlayerInfo.Count; i++)
		{
			PlayerViewTaLa _playerView = FindPlayer(listPlayerInfo[i].Name);
			if (_playerView == null)
			{
				GameObject gj = Instantiate(PopupAndLoadingScript.instance.objPlayerTaLa);
				gj.transform.SetParent(objPanelPlayers.transform);
				gj.transform.localPosition = Vector3.zero;
				// New seats start at scale zero; the callback passed to ArrangeTaLaSeats pulses
				// spawnedPlayers into view after seating.
				gj.transform.localScale = Vector3.zero;
				spawnedPlayers.Add(gj);
				_playerView = gj.GetComponent<PlayerViewTaLa>();
				if (_playerView != null)
				{
					_playerView.Setup(listPlayerInfo[i].Name, listPlayerInfo[i].Money.ToString(), listPlayerInfo[i].Vip, listPlayerInfo[i].Avatar, listPlayerInfo[i].FacebookId, null, null);
					_playerView.SetMaster(listPlayerInfo[i].IsMaster);
					// The master is always focused; any other player is focused only when ready,
					// and ClickBatDau needs every seat to be focused.
					if (listPlayerInfo[i].IsMaster)
						_playerView.SetFocused(true);
					else
					{
						_playerView.SetReadyVisible(listPlayerInfo[i].IsReady);
						_playerView.SetFocused(listPlayerInfo[i].IsReady);
					}
					_playerView.gameObject.SetActive(false);

					if (_playerView.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
					{
						myPlayerView = _playerView;
						_playerView.cardTaLaManager.ApplyLayout(true);
						// The local player gets the ready button by default; a master gets the
						// start button only with more than one seat in the data, and with one seat
						// gets no button at all.
						SetActionButtons(false, true, false, false, false, false);
						if (_playerView.IsMaster)
						{
							if (listPlayerInfo.Count > 1)
							{
								SetActionButtons(true, false, false, false, false, false);
								canStart = true;
							}
							else
								SetActionButtons(false, false, false, false, false, false);
						}
						GameBootstrap.PrefsStore.IsTableMaster = _playerView.IsMaster;
					}
					else
						_playerView.cardTaLaManager.ApplyLayout(false);

					// A name already present or a fifth seat causes the new object to be destroyed
					// instead of added.
					if (!listPlayersView.Contains(_playerView) && listPlayersView.Count < maxPlayers)
						listPlayersView.Add(_playerView);
					else
						Destroy(_playerView.gameObject);
				}
			}
			else
			{
				_playerView.Setup(listPlayerInfo[i].Name, listPlayerInfo[i].Money.ToString(), listPlayerInfo[i].Vip, listPlayerInfo[i].Avatar, listPlayerInfo[i].FacebookId, null, null);
				_playerView.SetMaster(listPlayerInfo[i].IsMaster);
				if (listPlayerInfo[i].IsMaster)
					_playerView.SetFocused(true);
				else
				{
					_playerView.SetReadyVisible(listPlayerInfo[i].IsReady);
					_playerView.SetFocused(listPlayerInfo[i].IsReady);
				}

				// For an already seated local player, a master gets the start button without the
				// player-count check used for new seats.
				if (_playerView.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
				{
					myPlayerView = _playerView;
					if (_playerView.IsMaster)
						SetActionButtons(true, false, false, false, false, false);
					else
						SetActionButtons(false, true, false, false, false, false);
					GameBootstrap.PrefsStore.IsTableMaster = _playerView.IsMaster;
				}
			}
		}

		GameControl.instance.ArrangeTaLaSeats(listPlayersView, tf_pos_player, false, () => {
			StartCoroutine(GameControl.instance.PulseScaleListCoroutine(spawnedPlayers));
		});
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	void HandleVaoBanDangDanh(params object[] param)
	{

		// Join while a round is in progress: the local player is marked as a viewer, all buttons
		// are hidden and every seat is rebuilt from the data.
		GameControl.instance.IsView = true;

		SetActionButtons (false, false, false, false, false, false);

		List<TableStateData> listPlayerInfo = (List<TableStateData>)param[0];
		if (listPlayersView.Count > 0)
		{
			// Old seats are destroyed and the list cleared, so the loop below rebuilds all of
			// them.
			for (int i = 0; i < listPlayersView.Count; i++)
			{
				GameObject gObjPlayer = listPlayersView[i].gameObject;
				Destroy(gObjPlayer);
			}
			listPlayersView.Clear();
		}
		// A viewer never holds the master role, so the flag is cleared before rebuilding.
		GameBootstrap.PrefsStore.IsTableMaster = false;
		int tongBaiDaHaBai = 0;
		for (int i = 0; i < listPlayerInfo.Count; i++)
		{
			GameObject go = Instantiate(PopupAndLoadingScript.instance.objPlayerTaLa);
			go.transform.SetParent(objPanelPlayers.transform);
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			spawnedPlayers.Add(go);
			PlayerViewTaLa _playerView = go.GetComponent<PlayerViewTaLa>();

			if (_playerView != null)
			{
				_playerView.Setup(listPlayerInfo[i].Name, listPlayerInfo[i].Money.ToString(), listPlayerInfo[i].Vip, listPlayerInfo[i].Avatar, listPlayerInfo[i].FacebookId, listPlayerInfo[i].DiscardedCards, listPlayerInfo[i].Melds);
				_playerView.SetMaster(listPlayerInfo[i].IsMaster);
				if (_playerView.IsMaster)
					_playerView.SetFocused(true);
				_playerView.gameObject.SetActive(false);
                var isCurrentUser =
                    _playerView.GetPlayerName()
                        .Equals(GameBootstrap.PrefsStore.PlayerName);

                if (isCurrentUser)
					myPlayerView = _playerView;
				_playerView.cardTaLaManager.ApplyLayout(isCurrentUser);
				if (listPlayerInfo[i].DiscardedCards != null)
					tongBaiDaHaBai += listPlayerInfo[i].DiscardedCards.Length;
				
				if (!listPlayersView.Contains(_playerView) && listPlayersView.Count < maxPlayers)
					listPlayersView.Add(_playerView);
				else
					Destroy(_playerView.gameObject);
			}
		}
		// Example: 4 seats with 5 cards discarded in total gives (4-1)*4-1-5 = 6.
		remainingCards = (listPlayersView.Count - 1) * 4 - 1 - tongBaiDaHaBai;
		SetRemainingCards(remainingCards);
		// Card state is restored only after seating, so each seat's card arrays are laid out at
		// their final positions.
		GameControl.instance.ArrangeTaLaSeats(listPlayersView, tf_pos_player, false, ()=>{
			StartCoroutine(GameControl.instance.PulseScaleListCoroutine(spawnedPlayers));
			for (int i = 0; i < listPlayerInfo.Count; i++)
			{
				PlayerViewTaLa _playerView = FindPlayer(listPlayerInfo[i].Name);
				_playerView.cardTaLaManager.RestoreCardState(listPlayerInfo[i].DiscardedCards, listPlayerInfo[i].Melds, _playerView.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName));
			}
		});
	}

	/// <summary>
	/// Handles the vao ban reconnect.
	/// </summary>
	/// <param name="param">Parameter.</param>
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	void HandleVaoBanReconnect(params object[] param)
	{
		// param[0] is the seat data, param[1] the name of the player whose turn it is and param[2]
		// the count of cards left to draw.
		List<TableStateData> listPlayerInfo = (List<TableStateData>)param[0];
		string current = (string)param[1];
		int currentBai = (int)param[2];

		SetActionButtons(false, false, false, false, false, false);

		// With no seats yet they are built from the data; otherwise the existing seats are
		// refreshed in place.
		if (listPlayersView.Count <= 0)
		{
			for (int i = 0; i < listPlayerInfo.Count; i++)
			{
				GameObject gObj = Instantiate(PopupAndLoadingScript.instance.objPlayerTaLa);
				gObj.transform.SetParent(objPanelPlayers.transform);
				gObj.transform.localScale = Vector3.zero;
				spawnedPlayers.Add(gObj);
				PlayerViewTaLa _playerView = gObj.GetComponent<PlayerViewTaLa>();
				if (_playerView != null)
				{
					_playerView.Setup(listPlayerInfo[i].Name, listPlayerInfo[i].Money.ToString(), listPlayerInfo[i].Vip, listPlayerInfo[i].Avatar, listPlayerInfo[i].FacebookId, listPlayerInfo[i].DiscardedCards, listPlayerInfo[i].Melds);
					_playerView.SetMaster(listPlayerInfo[i].IsMaster);
					if (_playerView.IsMaster)
						_playerView.SetFocused(true);
					bool isCurrent = _playerView.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName);
					if (isCurrent)
					{
						myPlayerView = _playerView;
						GameBootstrap.PrefsStore.IsTableMaster = _playerView.IsMaster;
					}
					_playerView.cardTaLaManager.ApplyLayout(isCurrent);
					_playerView.gameObject.SetActive(false);
					if (!listPlayersView.Contains(_playerView) && listPlayersView.Count < maxPlayers)
						listPlayersView.Add(_playerView);
					else
						Destroy(_playerView.gameObject);
				}
			}
			GameControl.instance.ArrangeTaLaSeats(listPlayersView, tf_pos_player, false, ()=>{
				StartCoroutine(GameControl.instance.PulseScaleListCoroutine(spawnedPlayers));
			});
		}
		else
		{
			for (int i = 0; i < listPlayerInfo.Count; i++)
			{
				PlayerViewTaLa _playerView = FindPlayer(listPlayerInfo[i].Name);
				if (_playerView != null)
				{
					_playerView.Setup(listPlayerInfo[i].Name, listPlayerInfo[i].Money.ToString(), listPlayerInfo[i].Vip, listPlayerInfo[i].Avatar, listPlayerInfo[i].FacebookId, listPlayerInfo[i].DiscardedCards, listPlayerInfo[i].Melds);
					_playerView.SetMaster(listPlayerInfo[i].IsMaster);
					if (_playerView.IsMaster)
						_playerView.SetFocused(true);
				}
			}
		}

		for (int i = 0; i < listPlayerInfo.Count; i++)
		{
			PlayerViewTaLa _playerView = FindPlayer(listPlayerInfo[i].Name);
			if (_playerView != null)
			{
				// Hands of seats other than sitNumber 0 are reset before ids are applied, and the
				// second ApplyCardIds argument is true only for sitNumber 0.
				if (_playerView.sitNumber != 0)
					_playerView.cardTaLaManager.ArrayCardHand.ResetCards();
				_playerView.cardTaLaManager.ArrayCardHand.ApplyCardIds(listPlayerInfo[i].Cards, _playerView.sitNumber == 0);
				_playerView.cardTaLaManager.ArrayCardFire.ApplyCardIds(listPlayerInfo[i].DiscardedCards, false);
				// Melds must hold no more rows than the seat has meld rows in ArrayCardPhom.
				for (int j = 0; j < listPlayerInfo[i].Melds.Length; j++)
				{
					_playerView.cardTaLaManager.ArrayCardPhom[j].ApplyCardIds(listPlayerInfo[i].Melds[j], false);
				}
			}
		}
		GameControl.instance.ApplyTaLaCardLayout(listPlayersView);
		// hien thi la dang danh
		PlayerViewTaLa _playerRun = FindPlayer (current);
		if (_playerRun != null)
			_playerRun.SetTurn(true, 40);
		// If it is the local player's turn, only the fourth flag is set, which is objBocBai.
		if (current.Equals (GameBootstrap.PrefsStore.PlayerName))
		{
			SetActionButtons(false, false, false, true, false, false);
		}
		isPlaying = true;
		SetRemainingCards (currentBai);
	}
	/// <summary>
	/// Khi co nguoi choi vao ban choi
	/// </summary>
	/// <param name="param">Parameter.</param>
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	void HandleNguoiChoiKhacVaoBan(params object[] param)
	{

		// param[0] is one TableStateData for the player who joined.
		TableStateData playerInfo = (TableStateData)param[0];
		// If no seats exist yet, the event is replayed a second later so the table join that
		// builds the seat list can be handled first.
		if (listPlayersView.Count <= 0)
		{
			StartCoroutine(ChoTatCaVaoDa(playerInfo));
			return;
		}
		StopCoroutine("ChoTatCaVaoDa");
		GameObject go = Instantiate(PopupAndLoadingScript.instance.objPlayerTaLa);

		go.transform.SetParent(objPanelPlayers.transform);
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.zero;
		PlayerViewTaLa _playerView = go.GetComponent<PlayerViewTaLa>();
		if (_playerView != null)
		{
			_playerView.Setup(playerInfo.Name, playerInfo.Money.ToString(), playerInfo.Vip, playerInfo.Avatar, playerInfo.FacebookId, null, null);
			_playerView.SetMaster(playerInfo.IsMaster);
			_playerView.cardTaLaManager.ApplyLayout(false);
			_playerView.gameObject.SetActive(false);
			// The new seat is added only when no seat has that name and fewer than maxPlayers are
			// seated; otherwise its object is destroyed.
			if (FindPlayer(playerInfo.Name) == null && listPlayersView.Count < maxPlayers)
				listPlayersView.Add(_playerView);
			else
				Destroy(_playerView.gameObject);
		}
		GameControl.instance.ArrangeTaLaSeats(listPlayersView, tf_pos_player, false, ()=>{
			StartCoroutine(GameControl.instance.PulseScaleCoroutine(go));
		});

		// A second seat lets a local master start, so the start button returns here.
		if (listPlayersView.Count > 1 && myPlayerView != null)
		{
			if (myPlayerView.IsMaster)
			{
				SetActionButtons(true, false, false, false, false, false);
				canStart = true;
			}
		}
		SoundControl.instance.PlaySound("knock", false);
	}

	/// <summary>
	/// Replays the join after one second; params wraps the single TableStateData as param[0], and
	/// the replay repeats every second until listPlayersView has an entry.
	/// </summary>
	IEnumerator ChoTatCaVaoDa(TableStateData playerInfo)
	{
		yield return new WaitForSeconds(1);
		HandleNguoiChoiKhacVaoBan(playerInfo);
	}
	/// <summary>
	/// Khi nguoi choi chọn nút san sàng
	/// </summary>
	/// <param name="param">Parameter.</param>
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	void HandleNguoiChoiSanSang(params object[] param)
	{
		// param[0] is the name of the player who pressed ready.
		string sitSource = (string)param[0];
		if (sitSource.Equals(GameBootstrap.PrefsStore.PlayerName))
		{
			// A local player who is ready has nothing left to press until the deal.
			SetActionButtons(false, false, false, false, false, false);
		}

		PlayerViewTaLa _view = FindPlayer(sitSource);
		if (_view != null)
		{
			if (!_view.IsMaster)
				_view.SetReadyVisible (true);
			// Focus is what ClickBatDau checks, so this marks the seat as ready to start.
			_view.SetFocused(true);
		}
	}

	/// <summary>
	/// Khi cthay doi nguoi choi chu ban
	/// </summary>
	/// <param name="param">Parameter.</param>
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	void HandleChuyenChuBan(params object[] param)
	{
		string current = (string)param[0];
		// Master is cleared on every seat first, so only one seat holds it after this handler.
		for (int i = 0; i < listPlayersView.Count; i++)
		{
			listPlayersView[i].SetMaster(false);
		}
		PlayerViewTaLa _playerView = FindPlayer(current);
		if (_playerView != null)
		{
			_playerView.SetMaster(true);
			_playerView.SetFocused(true);
			// The master counts as ready through focus alone, so its ready marker is hidden.
			_playerView.SetReadyVisible(false);
		}
		// IsTableMaster stands for "the local player is master": it is cleared first, then set
		// only if the new master is the local player.
		GameBootstrap.PrefsStore.IsTableMaster = false;
		if (current.Equals (GameBootstrap.PrefsStore.PlayerName))
		{
			SetActionButtons(true, false, false, false, false, false);
			canStart = true;
			GameBootstrap.PrefsStore.IsTableMaster = true;
		}
	}


	/// <summary>
	/// Khi bat dau chia bài
	/// </summary>
	/// <param name="param">Parameter.</param>
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	void HandleChiaBai(params object[] param)
	{
		// param[0] holds the local player's card ids, sorted by rank here; param[1] is the name of
		// the player who moves first.
		isPlaying = true;
		SetActionButtons(false, false, false, false, false, false);
		int[] arrData = DeckPlayRules.SortByRank ((int[])param[0]);
		string current = (string)param[1];

		dealtCards.Clear();
		dealtCards.AddRange(arrData);
		eatenCards.Clear ();

		// Example: 4 seats gives 4*4-1 = 15 cards left to draw, the same as the field's initial
		// value.
		remainingCards = listPlayersView.Count * 4 - 1;
		SetRemainingCards(remainingCards);

		// Cancels a pending SetActiveCardHand from the previous round so it cannot reset the table
		// during this deal.
		CancelInvoke("SetActiveCardHand");
		for (int i = 0; i < listPlayersView.Count; i++)
		{
			// Only focused seats, meaning ready or master, are dealt to; their ready markers are
			// hidden.
			if (listPlayersView[i].IsFocused)
			{
				listPlayersView[i].SetReadyVisible(false);
                var isCurrentUser =
                     listPlayersView[i].GetPlayerName()
                         .Equals(GameBootstrap.PrefsStore.PlayerName);
                if (isCurrentUser)
				{
					// Turn setup runs in the local deal's completion callback, so the buttons
					// appear only after the local deal animation; the first player gets the Danh
					// button, and every player's hand is then sorted.
					listPlayersView[i].cardTaLaManager.BeginDeal(arrData, true, () => {
						FindPlayer(current).SetTurn(true, TurnTime);
						if (current.Equals(GameBootstrap.PrefsStore.PlayerName))
							SetActionButtons (false, false, true, false, false, false, true, false);
						else
							SetActionButtons (false, false, false, false, false, false, true, false);
						ClickXepBai ();
					});
				}
				else
				{
					listPlayersView[i].cardTaLaManager.BeginDeal(arrData, false, null);
				}
			}
		}
		if (current.Equals (GameBootstrap.PrefsStore.PlayerName)) {
			PopupAndLoadingScript.instance.ShowTurnToast ();
		}
	}

	/// <summary>
	/// Khi nguoi choi được đánh
	/// </summary>
	/// <param name="param">Parameter.</param>
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	void HandleDanhBai(params object[] param)
	{
		// Every step sits in a try block, so a bad cast or missing seat is logged and the rest of
		// the handler is skipped.
		try
		{
			// param[0] is the discarder, param[1] the next player, param[2] the discarded card id
			// and param[3] a flag where 1 offers the AnBai button.
			lastDiscarderId = (string)param[0];
			string current = (string)param[1];
			int sttDanh = (int)param[2];
			int tthaibai = (int)param[3];
			lastDiscardedCard = sttDanh;

			PlayerViewTaLa _playerCurrent = FindPlayer(lastDiscarderId);
			if (_playerCurrent != null)
			{
				_playerCurrent.SetTurn(false, 20);
				if (lastDiscarderId.Equals(GameBootstrap.PrefsStore.PlayerName))
				{
					// Only the local discard plays the sound; both cases move the card to that
					// seat's discard area.
					_playerCurrent.cardTaLaManager.PlayCardToFire(sttDanh, true);
					SoundControl.instance.PlaySound("danhbai", false);
				}
				else
					_playerCurrent.cardTaLaManager.PlayCardToFire(sttDanh, false);
			}
			if (isPlaying)
			{
				PlayerViewTaLa _playerRun = FindPlayer(current);
				if (_playerRun != null)
				{
					_playerRun.SetTurn(true, 40);
					// With no cards left to draw the local player gets no buttons here.
					if (current.Equals(GameBootstrap.PrefsStore.PlayerName) && remainingCards > 0)
					{
						SetActionButtons(false, false, false, true, tthaibai == 1, false, true, false);
						if (tthaibai == 1)
						{
							// Cards that can combine with the discard are highlighted in the local
							// hand, leaving out ids already in eatenCards.
							int[] arrCardFilter = MeldFinder.FindCombinableCards(_playerRun.cardTaLaManager.GetSelectedHandIds(), sttDanh, eatenCards.ToArray());
							if (arrCardFilter != null)
							{
								_playerRun.cardTaLaManager.ArrayCardHand.HighlightCards(arrCardFilter);
							}
						}
						PopupAndLoadingScript.instance.ShowTurnToast();
					}
				}
				// A local discarder is left with only the XepBai button.
				if (lastDiscarderId.Equals(GameBootstrap.PrefsStore.PlayerName))
					SetActionButtons(false, false, false, false, false, false, true, false);
			}
		}
		catch(Exception ex) {
			Logger.LogException(ex, null);
		}
	}


	/// <summary>
	/// Handles the boc bai.
	/// </summary>
	/// <param name="param">Parameter.</param>
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	void HandleBocBai(params object[] param)
	{

		// param[0] is the drawing player and param[1] the drawn card id; every draw event lowers
		// remainingCards by one, whoever draws.
		string sitBoc = (string)param[0];
		int cardId = (int)param[1];
		remainingCards--;
		PlayerViewTaLa _playerView = FindPlayer(sitBoc);
		if (_playerView != null)
		{
			_playerView.cardTaLaManager.DrawCardToHand(cardId, sitBoc.Equals (GameBootstrap.PrefsStore.PlayerName), ()=>{
				if (sitBoc.Equals(GameBootstrap.PrefsStore.PlayerName))
				{
					// With at least 3 discard selections, the meld cards in hand decide the
					// buttons: with none the player gets Danh and GuiBai; with some, the popup
					// opens with only HaBai and the auto routine starts.
					if (_playerView.cardTaLaManager.CountFireSelections() >= 3)
					{
						int [] cardEat = MeldFinder.GetMeldCards (_playerView.cardTaLaManager.GetSelectedHandIds());
						if (cardEat.Length <= 0) {
							SetActionButtons (false, false, true, false, false, false, false, true);
						} else {
							popup_habai.ShowDialog();
							SetActionButtons(false, false, false, false, false, true, false, false);
						    autoHaBaiCoroutine = StartCoroutine(AutoHaBaiRoutine());
						}
					}
					else 
						SetActionButtons (false, false, true, false, false, false, true, false);
				}
			});
		}
		// The counter updates right away, without waiting for the draw animation; at zero
		// SetRemainingCards hides the counter and objBocBai.
		SetRemainingCards (remainingCards);
	}

	/// <summary>
	/// After ten seconds with no HaBai event, the popup closes and the toggle is forced on, so
	/// ClickHaBaiTuDong sends SendHaBai with 1.
	/// </summary>
	IEnumerator AutoHaBaiRoutine()
	{
		yield return new WaitForSeconds(10);
		popup_habai.HideDialog(()=>{
			tg_ha_bai_td.isOn = true;
			ClickHaBaiTuDong();
		});
	}

	/// <summary>
	/// Khi nguoi choi tra bai an bai
	/// </summary>
	/// <param name="param">Parameter.</param>
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	void HandleAnBai(params object[] param)
	{

		// param[0] is the taking player and param[1] the card id; the Card object is looked up in
		// each seat's discard array, and the first match is used.
		string sitAn = (string)param[0];
		int cardId = (int)param[1];
		Card boCard = null;
		for (int i = 0; i < listPlayersView.Count; i++)
		{
			boCard = listPlayersView[i].cardTaLaManager.ArrayCardFire.FindCardById(cardId);
			if (boCard != null)
				break;
		}
		long wTienthang = 0;
		PlayerViewTaLa _playerView = FindPlayer(sitAn);
		if (_playerView != null)
		{
			int heSo = _playerView.cardTaLaManager.GetNextStage();
			Logger.LogMessage("---------------====Score:    " + heSo, null);
			// A result of 4 from GetNextStage also shows the ready pulse on that seat.
			if (heSo == 4)
			{
				_playerView.ShowReadyPulse();
			}
			
			_playerView.cardTaLaManager.MeldCard(cardId, sitAn.Equals(GameBootstrap.PrefsStore.PlayerName), boCard, ()=>{
				if (sitAn.Equals(GameBootstrap.PrefsStore.PlayerName))
				{
					myPlayerView.cardTaLaManager.ArrayCardHand.SetCardsInteractable(true, false);
					// The taken id is recorded so ClickDanh refuses to play it and later sorts and
					// meld searches know about it.
					eatenCards.Add(cardId);
					if (myPlayerView.cardTaLaManager.CountFireSelections() >= 3)
					{
						SetActionButtons(false, false, false, false, false, true);
					}
					else
						SetActionButtons(false, false, true, false, false, false  , true);
				}
			});
			// Example: with tableBet 1000 and heSo 2, the taker shows +2000 and the last discarder
			// -2000; if the taker is not found, the discarder shows -0.
			wTienthang = GameConfig.tableBet*heSo;
			_playerView.ShowMoneyEffect(wTienthang);
		}
		PlayerViewTaLa _playerView2 = FindPlayer(lastDiscarderId);
		if (_playerView2 != null)
		{
			_playerView2.ShowMoneyEffect(-wTienthang);
		}
	}
	/// <summary>
	/// Handles the chuyen bai.
	/// </summary>
	/// <param name="param">Parameter.</param>
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	void HandleChuyenBai(params object[] param)
	{
		// param[0] is the seat losing the card, param[1] the seat receiving it and param[2] the
		// card id.
		string sitCu = (string)param[0];
		string sitMoi = (string)param[1];
		int cardId = (int)param[2];
		PlayerViewTaLa _playerViewCu = FindPlayer(sitCu);
		PlayerViewTaLa _playerViewMoi = FindPlayer(sitMoi);

		if (_playerViewCu != null && _playerViewMoi != null)
		{
			_playerViewMoi.cardTaLaManager.TakeFireCard(cardId, _playerViewCu, () => {
				
				// Buttons change only when the losing seat is local and its turn is active, using
				// the same 3-selection rule as HandleAnBai.
				if (sitCu.Equals (GameBootstrap.PrefsStore.PlayerName) && myPlayerView.IsTurnActive)
				{
					if (myPlayerView.cardTaLaManager.CountFireSelections() >= 3)
					{
						SetActionButtons(false, false, false, false, false, true);
					}
					else
						SetActionButtons(false, false, true, false, false, false ,true);
				}
			});
		}
	}

	/// <summary>
	/// Khi nguoi choi ha bai
	/// </summary>
	/// <param name="param">Parameter.</param>
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	void HandleHaBai(params object[] param)
	{
		// param[0] is the player laying down cards and param[1] their ids; eatenCards is passed
		// along for the local seat.
		string sitHa = (string)param[0];
		int[] haCards = (int[])param[1];
		PlayerViewTaLa _playerView = FindPlayer(sitHa);
		if (_playerView != null)
			_playerView.cardTaLaManager.DistributePhomCards(haCards, sitHa.Equals (GameBootstrap.PrefsStore.PlayerName), eatenCards);
		if (sitHa.Equals(GameBootstrap.PrefsStore.PlayerName)) {
			int []rest = MeldFinder.GetMeldCards (_playerView.cardTaLaManager.GetSelectedHandIds ());
			// Meld cards still found in the local hand decide whether HaBai stays; Danh and GuiBai
			// are shown in both cases.
			if (rest.Length <= 0) {
				SetActionButtons(false, false, true, false, false, false ,false ,true);
			}
			else 
				SetActionButtons(false, false, true, false, false, true ,false ,true);

			// The lay-down has happened, so the ten-second auto routine and its popup are
			// cancelled.
			if (autoHaBaiCoroutine != null)
				StopCoroutine (autoHaBaiCoroutine);
			popup_habai.HideDialog ();
		}
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	void HandleGuiBai(params object[] param)
	{
		// param[0] is the giving seat, param[1] the receiving seat and param[2] the card ids
		// applied to the receiver's melds.
		string sitCu = (string)param[0];
		string sitMoi = (string)param[1];
		int[] cardIds = (int[])param[2];

		PlayerViewTaLa _playerViewCu = FindPlayer(sitCu);
		PlayerViewTaLa _playerViewMoi = FindPlayer(sitMoi);
		if (_playerViewCu != null && _playerViewMoi != null)
		{
			_playerViewMoi.cardTaLaManager.ApplyOpponentMelds(cardIds, _playerViewCu , sitCu.Equals (GameBootstrap.PrefsStore.PlayerName));
		}
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	void HandleChatTrongGame(params object[] param)
	{
		// param[0] is the sender, param[1] the target, param[2] the chat text and param[3] an
		// action code; text takes priority over the code.
		string sitSource = (string)param[0];
		string sitTarget = (string)param[1];
		string chatStr = (string)param[2];
		string chatAction = (string)param[3];
		PlayerViewTaLa _playerViewSource = FindPlayer(sitSource);
		if (_playerViewSource != null)
		{
			if (!string.IsNullOrEmpty (chatStr)) {
				_playerViewSource.ReceiveFromOtherUsers (chatStr);
				GameControl.instance.AddChatHistory (sitSource, chatStr, string.Empty, 0, null);
			} else if (chatAction.Equals ("*f1") || chatAction.Equals ("*f2") || chatAction.Equals ("*f3") || chatAction.Equals ("*f4") || chatAction.Equals ("*f5") || chatAction.Equals ("*f6") || chatAction.Equals ("*f7")) {
				PlayerViewTaLa _playerViewTarget = FindPlayer (sitTarget);
				if (_playerViewTarget != null) {
					GameControl.instance.SpawnEmojiEffect (_playerViewSource.transform, _playerViewTarget.transform, chatAction, objItemChatAction);
				}
			}
			else {
				_playerViewSource.ShowEmotion (chatAction);
				
				GameControl.instance.AddChatHistory (sitSource, string.Empty, chatAction, 0, null);
			}
			// Published for every handled chat with a known sender, whichever branch ran.
			EventExtensions.Publish (this, ChatEventType.ON_CHAT);
		}
	}

	public void RefreshAllPlayers()
	{
		for (int i = 0; i < listPlayersView.Count; i++)
		{
			listPlayersView[i].HideChatAction();
		}
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	void HandleInvite(params object[] param)
	{
		// An empty list closes the invite view and shows a busy message; otherwise the invite
		// scene loads and then receives the list.
		UserSummary[] archiveEntitys = (UserSummary[])param[0];
		if (archiveEntitys.Length <= 0)
		{
			PopupAndLoadingScript.instance.HideLoading();
			if (InviteFriendViewScript.instance != null)
				InviteFriendViewScript.instance.OnHide();
			PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("invite_friend_busy"));
			return;
		}
		LoadAssetBundle.LoadScene("invite_friend", "invite_friend", () =>
		{
			InviteFriendViewScript.instance.SetInviteFriends(archiveEntitys);
		}, 0.01f);
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	void KetThucGameRoiGameMoiThoi(params object[] param)
	{
		// param[0] holds the round results and param[1] the flag passed on to UpdateReadyState.
		List<TableStateData> playerInfos = (List<TableStateData>)param[0];
		bool isMoiThoi = (bool)param[1];
			
		// Starting and the Back block are both released at once; starting is allowed again only in
		// SetActiveCardHand.
		canStart = false;
		isPlaying = false;
		for (int i = 0; i < playerInfos.Count; i++)
		{
			PlayerViewTaLa _playerView = FindPlayer(playerInfos[i].Name);
			if (_playerView != null)
			{
				_playerView.SetTurn(false, 20);
			}
		}
		card_show_mb.SetActive(false);
		if (autoHaBaiCoroutine != null)
			StopCoroutine(autoHaBaiCoroutine);
		popup_habai.HideDialog();
		// Results are shown after a 1.4 second delay in EndRoundRoutine.
		StartCoroutine(EndRoundRoutine(playerInfos, isMoiThoi));
	}


	IEnumerator EndRoundRoutine(List<TableStateData> players, bool isNewRound)
	{
		yield return new WaitForSeconds(1.4f);
		SetActionButtons(false, false, false, false, false, false);
		var countPlayerInfo = players.Count;
		for (int i = 0; i < countPlayerInfo; i++)
		{
			PlayerViewTaLa _playerView = FindPlayer(players[i].Name);
			if (_playerView != null)
			{
				// Each seat shows its MoneyChange and new balance; the local balance is also
				// stored in ChipBalance.
				_playerView.ShowWinEffect(players[i].MoneyChange);
				_playerView.SetMoney(players[i].Money);
				_playerView.Money = players[i].Money;
				if(_playerView.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
				{
					GameBootstrap.PrefsStore.ChipBalance = players[i].Money;
				}
				_playerView.cardTaLaManager.ArrangeHandCards(players[i].Cards);
				// Priority and the seat count go to UpdateReadyState with the new-round flag.
				_playerView.UpdateReadyState(players[i].Priority, countPlayerInfo, isNewRound);
			}
		}
		// Cancelling first keeps at most one SetActiveCardHand pending; it runs 4 seconds later,
		// about 5.4 seconds after the end event.
		CancelInvoke("SetActiveCardHand");
		Invoke("SetActiveCardHand", 4);
	}


	/// <summary>
	/// Activas the card hand.
	/// </summary>
	void SetActiveCardHand()
	{
		// The games-played counter only moves while Vip is zero or less; from the second
		// such game on, a VIP upgrade request is sent.
		if (GameBootstrap.PrefsStore.Vip <= 0)
		{
            GameControl.instance.NumGamesXD = 0;
            GameControl.instance.NumGames++;
            if(GameControl.instance.NumGames >= 2)
            {
                Controller.OnHandleUIEvent("UpVipRequest");
            }
		}

        // Clears the result effects and hand state on every seat before the next round.
        for (int i = 0; i < listPlayersView.Count; i++)
		{
			listPlayersView[i].ShowWinEffect(0);
			listPlayersView[i].cardTaLaManager.SetActiveCardHand();
		}
		// The start or ready button returns only when at least two seats remain.
		if (listPlayersView.Count > 1 && myPlayerView != null)
		{
			if (myPlayerView.IsMaster)
				SetActionButtons(true, false, false, false, false, false);
			else
				SetActionButtons(false, true, false, false, false, false);
		}
		canStart = true;
		txt_num_card_loc.transform.parent.gameObject.SetActive(false);
		View.HighLightViewScript.Instance.SetShow(false);
	}
	/// <summary>
	/// Khi nguoi choi roi ban
	/// </summary>
	/// <param name="param">Parameter.</param>
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	void LeaveTable(params object[] param)
	{

		// param[0] is either a player name or the table id as text; either one for this client
		// makes it leave the table.
		string sitSource = (string)param[0];

		if (sitSource.Equals(GameBootstrap.PrefsStore.PlayerName) || sitSource.Equals(GameConfig.tableId.ToString()))
		{
			// Network listeners are detached and the controller stopped before the delayed scene
			// change, so no more table events reach this view.
			GameControl.instance.cubeia.SetSnapshotListener(null);
			GameControl.instance.cubeia.SetCreateTableListener(null);
			GameControl.instance.cubeia.SetTableListener(null);
			Controller.StopController();
			Invoke("DelayOutTable", 1.5f);
		}
		else
		{
			PlayerViewTaLa _playerView = FindPlayer(sitSource);
			if (_playerView != null)
			{
				StartCoroutine(GameControl.instance.FadeOutCoroutine(_playerView.gameObject, () => {
					GameControl.instance.ArrangeTaLaSeats(listPlayersView, tf_pos_player, true, null);//lam lai cho cac player con lai
				}));
				// The seat leaves the list at once so FindPlayer no longer finds it; the remaining
				// seats are rearranged after the fade finishes.
				listPlayersView.Remove(_playerView);
			}

			// With one seat or none left, no round can start, so all buttons are hidden.
			if (listPlayersView.Count <= 1)
			{
				SetActionButtons(false, false, false, false, false, false);
			}
		}
	}

	void DelayOutTable()
	{
		// isLeaving is never cleared in this class, so later calls do nothing.
		if (!isLeaving)
		{
			isLeaving = true;

			PopupAndLoadingScript.instance.messageSytem.HideAlert();
			PopupAndLoadingScript.instance.ShowLoading();

            LoadAssetBundle.LoadScene("room", "room", null, 0.01f);

			if (myPlayerView.IsMaster)
			{
				SetActionButtons(true, false, false, false, false, false);
				canStart = true;
			}
		}
	}
	#endregion
	/// <summary>
	/// Set view button phom
	/// </summary>
	public void SetActionButtons(bool showBatDau, bool showSanSang, bool showDanh, bool showBocBai, bool showAnBai, bool showHaBai, bool showXepBai = false, bool showGuiBai = false)
	{
		if (objBatdau != null)
			objBatdau.SetActive(showBatDau);
		if (objSanSang != null)
			objSanSang.SetActive(showSanSang);
		if (objDanh != null)
			objDanh.SetActive(showDanh);
		if (objBocBai != null)
			objBocBai.SetActive(remainingCards > 0 ? showBocBai:false);
		if (objAnBai != null)
			objAnBai.SetActive(showAnBai);
		if (objHaBai != null)
			objHaBai.SetActive(showHaBai);

		if (objXepBai != null)
			objXepBai.SetActive(showXepBai);
		if (objGuiBai != null)
			objGuiBai.SetActive(showGuiBai);

	}
	#region action
	public void Back()
	{
		// isPlaying is checked again inside the confirm callback, because a round may have started
		// while the dialog was open.
		if (!isPlaying)
			PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_quittable"), new PanelMessageSytem.MessageCallback(() =>
			{
				if (!isPlaying)
				{
					Controller.OnHandleUIEvent("LeaveTableRequest");
				}
				else
					PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_ban_dang_choi_ko_thoat"));

			}));
		else
			PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_ban_dang_choi_ko_thoat"));
	}

	public void ClickSetting()
	{
		LoadAssetBundle.LoadScene("setting", "setting", null, 0.01f);
	}

	public void ClickChat()
	{
		LoadAssetBundle.LoadScene("chat", "chat", null, 0.01f);
	}

	public void ClickSanSang()
	{
		Controller.OnHandleUIEvent("SanSangRequest");
        SoundControl.instance.PlaySound("click", false);
    }

	public void ClickBatDau()
	{
		// Every seat must be focused, which means master or ready; otherwise a message shows and
		// no request is sent. The click sound plays in all cases.
		if (canStart)
		{
			
			for (int i = 0; i < listPlayersView.Count; i++)
			{
				if (!listPlayersView[i].IsFocused)
				{
					PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_tat_ca_san_sang"));
					return;
				}
			}

			Controller.OnHandleUIEvent("BatDauRequest");
		}
        SoundControl.instance.PlaySound("click", false);
    }

	public void ClickBocBai()
	{
		Controller.OnHandleUIEvent("SendBocBai");
        SoundControl.instance.PlaySound("click", false);
    }

	public void ClickAnBai()
	{
		// Sends the id saved by the last HandleDanhBai.
		Controller.OnHandleUIEvent("AnBaiRequest", lastDiscardedCard);
        SoundControl.instance.PlaySound("click", false);
    }

	public void ClickDanh()
	{
		// Exactly one highlighted card is required, and it must not be in eatenCards.
		int[] arrIdSelect = myPlayerView.cardTaLaManager.GetHighlightedHandIds();
		if (arrIdSelect.Length <= 0)
		{
			PopupAndLoadingScript.instance.toast.ShowToast(GameBootstrap.Localization.Translate("phom_chua_chon_bai"));
			return;
		}
		if (arrIdSelect.Length > 1)
		{
			PopupAndLoadingScript.instance.toast.ShowToast(GameBootstrap.Localization.Translate("phom_chi_danh_1bai"));
			return;
		}
		for (int i = 0; i < arrIdSelect.Length; i++)
		{
			if(eatenCards.Contains(arrIdSelect[i]))
			{
				PopupAndLoadingScript.instance.toast.ShowToast(GameBootstrap.Localization.Translate("phom_ko_danh_bai_an"));
				return;
			}
		}
		Controller.OnHandleUIEvent("DanhBaiRequest", arrIdSelect[0]);
        SoundControl.instance.PlaySound("click", false);
    }

	public void ClickHaBaiTuDong()
	{
		// With the toggle off, melds found among the highlighted cards are sent with mode 0; with
		// it on, mode 1 is sent with no list.
		if (!tg_ha_bai_td.isOn)
		{
			int [] indexCardSelect = myPlayerView.cardTaLaManager.GetHighlightedHandIds();
			List<int[]> arrAuto = MeldFinder.FindMelds (indexCardSelect);
			if (indexCardSelect.Length <= 0)
			{
				PopupAndLoadingScript.instance.toast.ShowToast(GameBootstrap.Localization.Translate("ha_bai_chua_chon"));
			}
			
			Controller.OnHandleUIEvent("SendHaBai", 0, arrAuto);
		}
		else
		{
			Controller.OnHandleUIEvent("SendHaBai", 1);
		}
        SoundControl.instance.PlaySound("click", false);
    }

	public void ClickGuiBaiTuDong()
	{
		// The highlighted ids are logged by card name and then sent as they are.
		int [] lstCard = myPlayerView.cardTaLaManager.GetHighlightedHandIds();

		string g = "View:  ";
		for (int i = 0; i < lstCard.Length; i++)
		{
			g += MeldFinder.GetCardName(lstCard[i]) + ", ";
		}
		Logger.LogMessage(g, null);
		Controller.OnHandleUIEvent("SendGuiBaiTuDong", lstCard);
        SoundControl.instance.PlaySound("click", false);
    }

	public void ClickXepBai()
	{
		// eatenCards is passed so the sort can take taken cards into account; it also runs after
		// each local deal.
		myPlayerView.cardTaLaManager.SortHandCards(eatenCards);
		SoundControl.instance.PlaySound("xepbai", false);
	}

	public void ClickInvite()
	{
		Controller.OnHandleUIEvent("InviteRequest");
		SoundControl.instance.PlaySound("click", false);
	}

	public bool IsMyPlayerReady()
	{
		// Returns the IsMaster flag of the seat matching PrefsStore.PlayerName, and throws if no
		// such seat exists.
		return FindPlayer(GameBootstrap.PrefsStore.PlayerName).IsMaster;
	}

	public void HasDrop ()
	{
		
	}
	public void HasDrop(Card card1 ,Card card2)
	{
		// card1 is the dragged card and card2 the card it was dropped on; the hand list is
		// reordered and then laid out again.
		card_show_mb.SetActive (false);
		List<Card> allCardInHand = myPlayerView.cardTaLaManager.ArrayCardHand.listCardHand;
		int numOpenCard = allCardInHand.Count (x => x.isBatHayChua);
		int oldindex = allCardInHand.FindIndex (x => x.id_Card == card1.id_Card);
		int newIndex = allCardInHand.FindIndex (x => x.id_Card == card2.id_Card);
		// Example, moving right in [A,B,C,D,E] with B dropped on E: newIndex becomes 3, B is
		// inserted at 4 and the first B removed, giving [A,C,D,B,E], so B lands just before E.
		if (oldindex > newIndex) {
			newIndex = newIndex + 1;
		}else if (oldindex < newIndex) {
			newIndex = newIndex - 1;
		}
		Card crt = new Card ();
		 crt = card1;
		if (oldindex < newIndex) {
			// Moving right from at or past the last face-up card (numOpenCard-1) puts the card at
			// the end of the list instead.
			if (oldindex >= numOpenCard - 1) {
				allCardInHand.Remove (card1);
				allCardInHand.Add (crt);
			} else {
				allCardInHand.Insert (newIndex + 1, crt);
				allCardInHand.Remove (card1);
			}
		}
		else {
				allCardInHand.Remove (card1);
				allCardInHand.Insert (newIndex, crt);
			}

		myPlayerView.cardTaLaManager.ArrayCardHand.LayoutHand(true , 0.2f);
	}
	public void HasBeginDrag(int index)
	{
		// Shows the preview card and records each hand card's local position as a slot, so HasDrag
		// can shift cards between fixed slots.
		card_show_mb.SetActive (true);
		card_show_mb.SetCard (index);
		// The hand list is cached on the first drag and used by reference after that.
		if (handCards == null)
			handCards = myPlayerView.cardTaLaManager.ArrayCardHand.listCardHand;
	
		listCardEntity = new List<CardDragEntry> ();

		for (int i = 0; i < handCards.Count; i++) {
			CardDragEntry card = new CardDragEntry ();
			card.Index = i;
			card.Position = new Vector2 (handCards [i].transform.localPosition.x,handCards[i].transform.localPosition.y);
			card.PlacedCard = handCards[i];
			listCardEntity.Add (card);
		}
	}

	/// <summary>
	/// Slots recorded at drag start: a fixed Position plus the card currently placed in that slot.
	/// </summary>
	public List<CardDragEntry> listCardEntity;
	public void HasDrag (Vector3 index)
	{
		// The preview follows the given world position.
		card_show_mb.transform.position = index;
	}

	public void HasDrag (Card card1 ,Card card2)
	{
		// card1 is the dragged card and card2 the hovered card. The cards between them slide one
		// slot toward the dragged card's slot over 0.3 seconds, and only x is taken from the slot,
		// so y moves to 0.
		int oldindex = listCardEntity.FindIndex (x => x.PlacedCard.id_Card == card2.id_Card);
		int indexFound  = -1;
		indexFound = listCardEntity.FindIndex (x => x.PlacedCard.id_Card == card1.id_Card);
		Card crt = new Card ();
		crt = listCardEntity [indexFound].PlacedCard;
		// Example: dragged from slot 4 over slot 1, oldindex becomes 2; the cards in slots 3 and 2
		// move to slots 4 and 3, and slot 2 gets the dragged card.
		if (oldindex < indexFound) {
			oldindex = oldindex + 1;
			for (int i = indexFound; i >= oldindex; i--) {
				Vector3 tmp2 = Vector3.zero;
				if (i != indexFound) {
					tmp2.x = listCardEntity [i + 1].Position.x;
					Card card = new Card ();
					card = listCardEntity [i].PlacedCard;
					card.transform.DOLocalMove (tmp2, 0.3f);
					listCardEntity [i + 1].PlacedCard = listCardEntity [i].PlacedCard;
				}
			}
			listCardEntity [oldindex].PlacedCard = crt;
		} else if (oldindex > indexFound) {
			oldindex = oldindex - 1;
			for (int i = indexFound; i <= oldindex; i++) {
				Vector3 tmp2 = Vector3.zero;
				if (i != indexFound) {
					tmp2.x = listCardEntity [i - 1].Position.x;
					Card card = new Card ();
					card = listCardEntity [i].PlacedCard;
					card.transform.DOLocalMove (tmp2, 0.3f);
					listCardEntity [i - 1].PlacedCard = listCardEntity [i].PlacedCard;
				}
			}
		} else {
			// Hovering its own slot changes nothing.
			return;
		}
		listCardEntity [oldindex].PlacedCard = crt;
	}
	public void HasEndDrag ()
	{
		card_show_mb.SetActive (false);
	}
	public void SetRemainingCards(int index)
	{
		// At zero or less the draw button and counter are hidden and the method returns before
		// storing, so remainingCards keeps its current value.
		if (index <= 0) {
			objBocBai.SetActive (false);
			txt_num_card_loc.transform.parent.gameObject.SetActive (false);
			return;
		} else {
			txt_num_card_loc.transform.parent.gameObject.SetActive (true);
		}
		remainingCards = index;
		txt_num_card_loc.text = string.Empty + index;
	}
	#endregion

	// _____________vip click up vip_______________
	#region vip_click_up_vip
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	void ShowUpVip (params object[] param)
	{
		// Sets the local seat's VIP display to level 1 and shows the upgrade message.
		myPlayerView.SetVipLevel(1);
        PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_msg_up_vip"));
    }

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	void ChangeBetTable(params object[] param)
	{
		// param[0] is the new bet as a boxed long; it is shown with the current table id.
		long betChange = (long)param[0];
		SetInfoTable(GameConfig.tableId, betChange);
		// Only the master stays focused and ready markers are hidden, so each player must be ready
		// again before ClickBatDau passes.
		for (int i = 0; i < listPlayersView.Count; i++) {
			listPlayersView [i].SetFocused (listPlayersView [i].IsMaster);
			listPlayersView [i].SetReadyVisible (false);
		}
		PopupAndLoadingScript.instance.toast.ShowToast (string.Format (GameBootstrap.Localization.Translate("change_bet_table"),betChange));
		GameControl.instance.UnloadSceneIfLoaded ("change_bet");
	}
	#endregion

	public void TestDealCards()
	{

		// Fixed ids dealt to the local seat as a face-up hand with no completion callback.
		int[] arrCard1 = {1, 2, 4, 6, 7, 8, 33, 44, 34};

		myPlayerView.cardTaLaManager.BeginDeal(arrCard1, true, null);
		objXepBai.SetActive(true);
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	void WaitConnectToLeaveTable(params object[] param)
	{
		// Once connected, the leave request is sent and the try count resets.
		if (GameControl.instance.cubeia.IsConnected())
		{
			Controller.OnHandleUIEvent("LeaveTableRequest");
			reconnectAttempts = 0;
		}
		else
		{
			// Tries 0 to 3 each reconnect and check again a second later, so four connects are
			// made before giving up.
			if (reconnectAttempts < 4)//joint lại k quá 4 lần
			{
				GameControl.instance.cubeia.Connect(GameConfig.serverIp, GameConfig.ConnectionPortPrimary);//nhap lai board
				reconnectAttempts++;
				StartCoroutine(RetryLeaveRoutine());
			}
			else {
				// After the fourth failed try, loading is hidden and a retry message appears; its
				// callback starts the one-second cycle again with the count reset.
				StopCoroutine(RetryLeaveRoutine());
				reconnectAttempts = 0;
				PopupAndLoadingScript.instance.HideLoading ();

				if (PopupAndLoadingScript.instance.messageSytem != null)
				{
					PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("reconect_retry"), new PanelMessageSytem.MessageCallback(() => {
						StartCoroutine (RetryLeaveRoutine ());									
					}));
				}
				return;
			}

		}
	}

	IEnumerator RetryLeaveRoutine()
	{
		// Waits one second, then runs the check again with empty params.
		yield return new WaitForSeconds(1);
		WaitConnectToLeaveTable();
	}
	/// <summary>
	/// Handles the nhan tien tu sv.
	/// </summary>
	/// <param name="param">Parameter.</param>
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	void NhanTienTuSV(params object[] param)
	{
		// param[0] is the player name and param[1] the amount as a boxed long; it is added to the
		// seat's Money. Example: 500 on a 2000 balance shows 2500.
		string uid = (string)param[0];
		PlayerViewTaLa _pl = FindPlayer (uid);
		long thang = (long)param[1];
		Logger.LogMessage (uid +"  Nhan tien "+thang, null);
		if (_pl != null) {
			_pl.ShowMoneyEffect (thang);
			thang = thang + _pl.Money;
			_pl.Money = thang;
			_pl.SetMoney (thang);
		}
	}

	public void ResetTableState()
	{
	}

	public void ResetRoundState()
	{
	}

	public override void UpdateMoney()
	{
		// Shows the stored ChipBalance on the local seat once that seat exists.
		if (myPlayerView != null) 
		{
			myPlayerView.SetMoney(GameBootstrap.PrefsStore.ChipBalance);
		}
	}
}
