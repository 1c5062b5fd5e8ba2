/*
 * Runs a betting-table screen in Unity. Server events reach the methods tagged HandleUpdateEvent,
 * which update the seated PlayersViewScript list, the chip objects and the local player's totals
 * per door. Button handlers send requests back through Controller.OnHandleUIEvent. A round starts
 * in HandleBatDauChoi, which plays the shake animation, starts a 15-second countdown and opens
 * betting. Bets are then echoed through HandleDatCuaCuoc and HandleHuyCuoc. The round ends in
 * HandleKetThucGame, which chains a skeleton animation, RevealDice, OpenBat, UpdateHistory and
 * ApplyResults. Flags such as isBettingOpen, isBetRequestSent and isDealer gate the buttons, and
 * leaves announced during a round are queued in leavingPlayers until the bowl closes again.
 */
using System.Collections;
using System.Collections.Generic;
using Us.Mobile.CoreBase;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using Spine.Unity;

public class XocDiaView : BaseAppScript
{

	/// <summary>
	/// Set in InitGameScriptInAwake, so each newly awakened view overwrites it.
	/// </summary>
	public static XocDiaView instance;

	[SerializeField]
	private GameObject bg_change_scene;

	[SerializeField]
	private Text idTableTxt;

	[SerializeField]
	private Text muccuocTxt;

	/// <summary>
	/// Seated players, passed to ArrangePlayersSeats for layout. FindPlayer searches this list by
	/// exact name, and HandleVaoBanBinhThuong replaces it with a fresh list.
	/// </summary>
	public List<PlayersViewScript> listPlayersView;

	[SerializeField]
	private Transform objPanelPlayers;

	/// <summary>
	/// Seat anchors handed to GameControl.ArrangePlayersSeats together with listPlayersView.
	/// </summary>
	[SerializeField]
	private Transform[] tf_pos_player;

	/// <summary>
	/// Stays null until the asset load at the end of InitTable calls back. HandleDatCuaCuoc clones
	/// it for every bet chip.
	/// </summary>
	private GameObject chipPrefab;

	/// <summary>
	/// Chip selector buttons. HandleSetMucCuoc fills them in ascending order of value.
	/// </summary>
	[SerializeField]
	private GameObject[] objMucCuocs;

	/// <summary>
	/// Bet areas. InitTable renames each one to its index plus one, and PlaceBet parses that name
	/// as the door number to send. Child 0 is the win highlight that ShowWinningDoors turns on and
	/// ClearBetAmounts turns off. Child 2 holds the chip objects.
	/// </summary>
	[SerializeField]
	private GameObject[] objCuaCuoc;

	[SerializeField]
	private GameObject objCuaCuocTatCa;

	/// <summary>
	/// True from the end of the shake animation, or from a table join in state 1, until
	/// HandleKetThucGame. PlaceBet and the rebet buttons refuse while it is false.
	/// </summary>
	private bool isBettingOpen;
	/// <summary>
	/// While true, leaves are deferred. OnClickBack only records isLeaveRequested, and LeaveTable
	/// keeps players queued.
	/// </summary>
	private bool isGameRunning;
	/// <summary>
	/// Set when the user confirms leaving during a round. CloseBat sends the leave request after
	/// the bowl has closed.
	/// </summary>
	private bool isLeaveRequested;
	/// <summary>
	/// The local player's accepted bets this round, one entry per chip in server order and
	/// index-matched with betAmounts. ApplyResults moves both lists into lastBet*, and
	/// HandleHuyCuoc clears them.
	/// </summary>
	private List<int> betDoors = new List<int> ();
	private List<long> betAmounts = new List<long> ();
	/// <summary>
	/// Previous round's bets, replayed by OnClickDatLai. ApplyResults overwrites them even when the
	/// local player bet nothing, so a round without bets disables rebetting in the next one.
	/// </summary>
	private List<int> lastBetDoors = new List<int> ();
	private List<long> lastBetAmounts = new List<long> ();
	/// <summary>
	/// Every chip object created this round, both bet chips and payout chips. HandleBatDauChoi and
	/// ClearChips destroy them all.
	/// </summary>
	private List<GameObject> chipsOnTable = new List<GameObject> ();
	/// <summary>
	/// The local player's running total per door, indexed directly by the door number the server
	/// echoes. Example: two 100 chips echoed on door 2 make doorBetTotals[2] equal 200, which is
	/// formatted into txt_money_dat_cuoc[2].
	/// </summary>
	private long[] doorBetTotals = new long[6];

	[SerializeField]
	private Text[] txt_money_dat_cuoc;

	[SerializeField]
	private Transform diaTf;

	[SerializeField]
	private Transform batTf;

	[SerializeField]
	private TimeCountDown timeCountDown;

	/// <summary>
	/// Index 0 plays at round start, index 1 before the countdown, and index 2 at round end.
	/// InitTable hides them all, and PlaySkeletonAnimation shows each one only while it plays.
	/// </summary>
	[SerializeField]
	private SkeletonGraphic[] skeletonAnimations;

	private List<GameObject> playerObjects = new List<GameObject>();

	/// <summary>
	/// Parity markers for past results. UpdateHistory keeps at most 24 and then shifts them as a
	/// rolling window.
	/// </summary>
	private List<Image> historyImages = new List<Image> ();

	/// <summary>
	/// Dice images. ShowDice colours the first whiteCount of them white and the rest orange.
	/// </summary>
	[SerializeField]
	private Image[] chanleImgs;

	[SerializeField]
	private Animator animXocDia;

	/// <summary>
	/// Parsed from the server's string at round end. RevealDice and UpdateHistory only handle the
	/// values 1 to 6.
	/// </summary>
	private int diceResult;
	private int evenCount;
	private int oddCount;

	[SerializeField]
	private Text chanTextHis;

	[SerializeField]
	private Text leTextHis;

	/// <summary>
	/// True only while the local player is the one named in HandleSetDuaLamCai. Every betting
	/// button shows a toast instead of acting while it is set.
	/// </summary>
	private bool isDealer;
	/// <summary>
	/// True from sending a bet until the echoed chip finishes its tween. OnClickHuyCuoc refuses to
	/// cancel while it is set.
	/// </summary>
	private bool isBetPending;
	/// <summary>
	/// Allows one bet request in flight at a time. HandleDatCuaCuoc clears it when the server
	/// echoes the bet.
	/// </summary>
	private bool isBetRequestSent;

	[SerializeField]
	private Image huycuocImg;

	[SerializeField]
	private GameObject objHuyCuoc;

	[SerializeField]
	private GameObject objDatLai;

	[SerializeField]
	private GameObject objDatX2;
	/// <summary>
	/// Counts bet events echoed for the local player this round, not chips. PlaceBet, OnClickDatLai
	/// and OnClickDatX2 stop at 10.
	/// </summary>
	private int betCount;

	[SerializeField]
	private Transform tf_parent_ls_image;

	[SerializeField]
	private Transform tf_parent_ls_item;

	/// <summary>
	/// At most 9 entries. The newest entry sits first among the siblings and alone shows the arrow.
	/// </summary>
	private List<ItemHistoryXocDia> historyItems = new List<ItemHistoryXocDia> ();
	/// <summary>
	/// The list's collapsed y position, recorded each time the list expands so that collapsing can
	/// tween back to it.
	/// </summary>
	private float historyListY = -140f;
	/// <summary>
	/// Debounce flag: cleared when a history tween starts and set again in its OnComplete, so
	/// clicks during the 0.6 s move are ignored.
	/// </summary>
	private bool canToggleHistory = true;
	private bool isHistoryExpanded;
	private bool isLeavingTable;
	private bool isResultShown;

	/// <summary>
	/// The chip whose ChipId is the amount PlaceBet sends. It is drawn at 117 px and the deselected
	/// chip shrinks back to 90 px.
	/// </summary>
	private IconChip selectedChip;

	/// <summary>
	/// Names announced as leaving during a round. WaitShakeAnimation removes their seats after the
	/// bowl closes.
	/// </summary>
	private List<string> leavingPlayers = new List<string>();

	/// <summary>
	/// Allows one OnClickDatLai per round. HandleBatDauChoi, HandleHuyCuoc and SetInfoTable in
	/// state 1 set it again.
	/// </summary>
	private bool canRebet = true;

	protected override void InitGameScriptInAwake ()
	{
		base.InitGameScriptInAwake ();
		instance = this;
	}

	protected override Interface.IController CreateController ()
	{
		// The controller built here is what every Controller.OnHandleUIEvent call in this class
		// goes through.
		return new GameTableController2 (this);
	}

	protected override void InitGameScriptInStart ()
	{
		base.InitGameScriptInStart ();
		// Table setup runs as a coroutine so it can wait for the end of a frame before it starts
		// the controller.
		StartCoroutine (InitTable());
		GameControl.instance.historyChat.Clear ();
	}

    private IEnumerator InitTable()
    {
        // Unloads the login, room and lobby scenes and shows the transition cover before the
        // controller starts delivering table events.
        GameControl.instance.UnloadSceneIfLoaded("login");
        GameControl.instance.UnloadSceneIfLoaded("room");
        GameControl.instance.UnloadLobbyScenes();
        if (!bg_change_scene.activeSelf)
        {
            bg_change_scene.SetActive(true);
        }
        yield return new WaitForEndOfFrame();
        PopupAndLoadingScript.instance.ShowLoading(10f);
        Controller.StartController();
        for (int i = 0; i < skeletonAnimations.Length; i++)
        {
            skeletonAnimations[i].gameObject.SetActive(false);
        }
        // Binds each chip button so a click only changes the selected chip.
        for (int i = 0; i < objMucCuocs.Length; i++)
        {
            // Copied into a local so each lambda captures its own button. A lambda capturing i
            // would see the loop's final value, because a C# for-loop variable is shared across
            // iterations.
            GameObject chipButton = objMucCuocs[i];
            chipButton.GetComponent<UIButton>()._onClick.AddListener(() =>
            {
                SelectChip(chipButton);
            });
        }
        for (int i = 0; i < objCuaCuoc.Length; i++)
        {
            GameObject betArea = objCuaCuoc[i];
            // Example: the third area becomes "3", which PlaceBet later parses back into the door
            // number 3.
            betArea.name = (i + 1) + "";
            betArea.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
            {
                PlaceBet(betArea);
            });
        }
        // Loaded asynchronously and deactivated, so clones start hidden until HandleDatCuaCuoc
        // activates them.
        LoadAssetBundle.LoadPrefab("prefabs", "Chip", (prefab) =>
        {
            chipPrefab = prefab;
            chipPrefab.SetActive(false);
        });
    }

	private void Update ()
	{
		base.Update ();
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void SetInfoTable (params object[] args)
	{
		// Args are the table id and bet level, optionally followed by a state and the remaining
		// seconds. ChangeBetTable passes only two, so state defaults to 0 and only the labels
		// change.
		GameConfig.tableId = (int)args [0];
		GameConfig.tableBet = (long)args [1];
		int state = args.Length > 2 ? (int)args [2] : 0;
		int remainingSeconds = args.Length > 3 ? (int)args [3] : 0;
		if (idTableTxt != null) {
			idTableTxt.text = "ID " + GameConfig.tableId;
		}
		if (muccuocTxt != null) {
			muccuocTxt.text = "Mức cược " + GameConfig.tableBet;
		}
		// State 1 means a round is already in betting, so betting reopens and the countdown
		// resumes from the server's remaining seconds.
		if (state == 1) {
			isGameRunning = true;
			isBettingOpen = true;
			canRebet = true;
			timeCountDown.StartCountDown (remainingSeconds, false,null);
		}
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleSetMucCuoc (params object[] args)
	{
		// Sorts the caller's list in place, so objMucCuocs receive values in ascending order.
		// Example: [500, 100, 1000] fills the buttons with 100, 500, 1000.
		List<long> betLevels = (List<long>)args [0];
		betLevels.Sort ();
		// With an empty list nothing is assigned and selectedChip stays null, which leaves
		// SelectChip and ClickTatTay inert.
		if (betLevels.Count > 0) {
			for (int i = 0; i < betLevels.Count; i++) {
				objMucCuocs [i].GetComponent<IconChip> ().SetChip (betLevels [i], null, -1L);
			}
			// The smallest value becomes the default selection and is enlarged.
			selectedChip = objMucCuocs [0].GetComponent <IconChip> ();
			selectedChip.SetChipSize (117f, 117f);
		}
	}

	public void OnClickShowHistory ()
	{
		if (!canToggleHistory) {
			return;
		}
		canToggleHistory = false;
		// Collapsing tweens back to the y recorded when the list was last expanded.
		if (isHistoryExpanded) {
			DG.Tweening.ShortcutExtensions.DOLocalMoveY (tf_parent_ls_item, historyListY, 0.6f, false).OnComplete (() => {
				canToggleHistory = true;
			});
		} else {
			// Expanding records the current y, then raises the list 40 units for each item beyond
			// the first. Example: 5 items move it up by 160.
			Vector3 position = tf_parent_ls_item.localPosition;
			historyListY = position.y;
			int itemCount = tf_parent_ls_item.childCount;
			position.y += ((itemCount - 1) * 40);
			DG.Tweening.ShortcutExtensions.DOLocalMoveY (tf_parent_ls_item, position.y, 0.6f, false).OnComplete (() => {
				canToggleHistory = true;
			});
		}
		// The arrow on the last list entry receives the state from before the toggle.
		if (historyItems.Count > 0) {
			historyItems [historyItems.Count - 1].SetArrowDirection (isHistoryExpanded);
		}
		isHistoryExpanded = !isHistoryExpanded;
	}

	private void UpdateHistory ()
	{
		// Maps the result to a kind whose parity chooses the marker colour and the counter. This
		// switch maps the same way as RevealDice's white count: 1→2, 2→3, 3→0, 4→3, 5→1, 6→4.
		// Example: result 5 gives kind 1, which is odd, so the marker is orange and oddCount
		// grows. Values outside 1 to 6 keep kind 0 and count as even.
		int historyKind = 0;
		switch (diceResult) {
		case 1:
			historyKind = 2;
			break;
		case 2:
			historyKind = 3;
			break;
		case 3:
			historyKind = 0;
			break;
		case 4:
			historyKind = 3;
			break;
		case 5:
			historyKind = 1;
			break;
		case 6:
			historyKind = 4;
			break;
		}
		// Below 24 markers, a new image is loaded and appended asynchronously, and the counter
		// updates in that callback.
		if (historyImages.Count < 24) {
			LoadAssetBundle.LoadPrefab ("prefabs", "Image_LichSu_XocDia", (prefab) => {
				Image image = prefab.GetComponent <Image> ();
				image.transform.SetParent (tf_parent_ls_image);
				image.transform.localScale = Vector3.one;
				LoadAssetBundle.LoadSpriteToImage (image, "ui", (historyKind % 2 != 0) ? EmoteNames.orangeTheme : EmoteNames.whiteTheme);
				historyImages.Add (image);
				if (historyKind % 2 != 0) {
					oddCount++;
					leTextHis.text = "Lẻ \n" + oddCount;
				} else {
					evenCount++;
					chanTextHis.text = "Chẵn \n" + evenCount;
				}
			});
		} else {
			// At 24 markers, each image takes its right neighbour's sprite and the last one loads
			// the new result, so the oldest marker drops out.
			for (int i = 0; i < historyImages.Count; i++) {
				Image image = historyImages [i];
				if (i < historyImages.Count - 1) {
					image.sprite = historyImages [i + 1].sprite;
				} else {
					LoadAssetBundle.LoadSpriteToImage (image, "ui", historyKind % 2 != 0 ? EmoteNames.orangeTheme : EmoteNames.whiteTheme);
					if (historyKind % 2 != 0) {
						oddCount++;
						leTextHis.text = "Lẻ \n" + oddCount;
					} else {
						evenCount++;
						chanTextHis.text = "Chẵn \n" + evenCount;
					}
				}
			}
		}
		// Below 9 entries a new item is loaded. All existing arrows are hidden first, so only the
		// new item shows one.
		if (historyItems.Count < 9) {
			LoadAssetBundle.LoadPrefab ("prefabs", "Item_Lich_Su_XD", (prefab) => {
				for (int i = 0; i < historyItems.Count; i++) {
					historyItems [i].SetArrowVisible (false);
				}
				ItemHistoryXocDia item = prefab.GetComponent <ItemHistoryXocDia> ();
				item.transform.SetParent (tf_parent_ls_item);
				item.transform.SetAsFirstSibling ();
				item.transform.localScale = Vector3.one;
				item.ShowDiceResult (diceResult);
				item.SetArrowVisible (true);
				historyItems.Add (item);
			});
		} else {
			// At 9 entries, each item copies the next one's DiceResult and the last item shows the
			// new result, shifting the window by one.
			for (int i = 0; i < historyItems.Count; i++) {
				ItemHistoryXocDia item = historyItems [i];
				if (i < historyItems.Count - 1) {
					item.ShowDiceResult (historyItems [i + 1].DiceResult);
				} else {
					item.ShowDiceResult (diceResult);
				}
			}
		}
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleVaoBanBinhThuong (params object[] args)
	{
		// Rebuilds the seat list from scratch. FindPlayer therefore only catches a name repeated
		// within this same payload, and the repeat is skipped.
		listPlayersView = new List<PlayersViewScript> ();
		List<TableStateData> players = (List<TableStateData>)args [0];
		for (int i = 0; i < players.Count; i++) {
			PlayersViewScript playerView = FindPlayer (players [i].Name);
			if (playerView != null) {
				continue;
			}
			// New seats start at scale zero and at the panel origin. ArrangePlayersSeats places
			// them, and its callback pulses every object in playerObjects.
			GameObject playerObject = Instantiate (PopupAndLoadingScript.instance.objPlayer);
			playerObject.transform.SetParent (objPanelPlayers);
			playerObject.transform.localPosition = Vector3.zero;
			playerObject.transform.localScale = Vector3.zero;
			playerObjects.Add (playerObject);
			playerView = playerObject.GetComponent<PlayersViewScript> ();
			if (playerView != null) {
				playerView.SetPlayerInfo (players [i].Name, players [i].Money.ToString(), players [i].Vip, players [i].Avatar, players [i].FacebookId);
				playerView.SetPassed (players [i].IsReady);
				listPlayersView.Add (playerView);
			}
		}
		GameControl.instance.ArrangePlayersSeats (listPlayersView, tf_pos_player, false, () => {
			StartCoroutine (GameControl.instance.PulseScaleListCoroutine(playerObjects));
		});
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void LeaveTable (params object[] args)
	{
		// Every announced name is queued first. Names that are handled immediately are removed
		// again below.
		string playerName = (string)args [0];
		leavingPlayers.Add (playerName);
		// The local player matches either by name or by the current tableId text.
		if (playerName.Equals (GameBootstrap.PrefsStore.PlayerName) || playerName.Equals (GameConfig.tableId.ToString ())) {
			// The local player is leaving. Outside a round, the table, snapshot and create-table
			// listeners are detached, the controller stops, and the room scene loads after 1.5 s.
			// During a round the exit waits for WaitShakeAnimation or CloseBat.
			isLeavingTable = true;
			if (!isGameRunning) {
				GameControl.instance.cubeia.SetTableListener (null);
				GameControl.instance.cubeia.SetSnapshotListener (null);
				GameControl.instance.cubeia.SetCreateTableListener (null);
				Controller.StopController ();
				StartCoroutine (DelayOutTable (1.5f));
				return;
			}
		}
		// Outside a round another player's seat fades out at once and its name leaves the queue.
		// During a round the name stays queued until WaitShakeAnimation.
		if (!isGameRunning) {
			PlayersViewScript player = FindPlayer (playerName);
			if (player != null) {
				StartCoroutine (GameControl.instance.FadeOutCoroutine (player.gameObject, null));
				listPlayersView.Remove (player);
				leavingPlayers.Remove (playerName);
			}
		}
		// When one seat or fewer remains, a SendHuyCai request goes out.
		if (listPlayersView.Count <= 1) {
			ClickHuyCai ();
		}
	}

	private IEnumerator DelayOutTable (float delay)
	{
		// Waits before hiding the alert and loading the room scene, so the exit happens after the
		// delay passed by the caller.
		yield return new WaitForSeconds (delay);
		PopupAndLoadingScript.instance.messageSytem.HideAlert ();
		LoadAssetBundle.LoadScene ("room", "room");
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleNguoiChoiKhacVaoBan (params object[] args)
	{
		// Unlike HandleVaoBanBinhThuong, this adds the newcomer without a duplicate check and
		// pulses only the new object after the seats are arranged.
		TableStateData data = (TableStateData)args [0];
		GameObject newPlayerObject = Instantiate (PopupAndLoadingScript.instance.objPlayer);
		newPlayerObject.transform.SetParent (objPanelPlayers.transform);
		newPlayerObject.transform.localPosition = Vector3.zero;
		newPlayerObject.transform.localScale = Vector3.zero;
		PlayersViewScript playerView = newPlayerObject.GetComponent<PlayersViewScript> ();
		if (playerView != null) {
			playerView.SetPlayerInfo (data.Name, data.Money.ToString(), data.Vip, data.Avatar, data.FacebookId);
			playerView.SetMaster (data.IsMaster);
			listPlayersView.Add (playerView);
		}
		GameControl.instance.ArrangePlayersSeats (listPlayersView, tf_pos_player, false, () => {
			StartCoroutine (GameControl.instance.PulseScaleCoroutine (newPlayerObject));
		});
		SoundControl.instance.PlaySound ("knock");
	}

	/// <summary>
	/// Linear scan that returns the first seat whose name matches exactly and case-sensitively, or
	/// null when none does.
	/// </summary>
	private PlayersViewScript FindPlayer (string playerName)
	{
		for (int i = 0; i < listPlayersView.Count; i++) {
			if (playerName.Equals (listPlayersView [i].GetPlayerName ())) {
				return listPlayersView [i];
			}
		}
		return null;
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleSetDuaLamCai (params object[] args)
	{
		string playerName = (string)args [0];
		// An empty name, or a name with no seat, changes nothing.
		if (!string.IsNullOrEmpty (playerName)) {
			PlayersViewScript player = FindPlayer (playerName);
			if (player != null) {
				player.IsMaster = true;
				player.SetMaster (true);
				// Resets to the non-dealer layout first, then hides every betting control only
				// when the named player is the local one.
				isDealer = false;
				objHuyCuoc.SetActive (true);
				objDatLai.SetActive (true);
				objDatX2.SetActive (true);
				if (playerName.Equals (GameBootstrap.PrefsStore.PlayerName)) {
					isDealer = true;
					objHuyCuoc.SetActive (false);
					objDatLai.SetActive (false);
					objDatX2.SetActive (false);
					for (int i = 0; i < objMucCuocs.Length; i++) {
						objMucCuocs [i].SetActive (false);
					}
					objCuaCuocTatCa.SetActive (false);
					for (int i = 0; i < objCuaCuoc.Length; i++) {
						objCuaCuoc [i].SetActive (false);
					}
					PopupAndLoadingScript.instance.toast.ShowToast ("Bạn đang làm cái");
				} else {
					PopupAndLoadingScript.instance.toast.ShowToast ("Người chơi " + playerName + " đang làm cái.");
					for (int i = 0; i < objMucCuocs.Length; i++) {
						objMucCuocs [i].SetActive (true);
					}
					objCuaCuocTatCa.SetActive (true);
					for (int i = 0; i < objCuaCuoc.Length; i++) {
						objCuaCuoc [i].SetActive (true);
					}
				}
			}
		}
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleHuyLamCai (params object[] args)
	{
		// Restores every betting control and clears the local dealer flag.
		isDealer = false;
		objHuyCuoc.SetActive (true);
		objDatLai.SetActive (true);
		objDatX2.SetActive (true);
		for (int i = 0; i < objCuaCuoc.Length; i++) {
			objCuaCuoc [i].SetActive (true);
		}
		for (int i = 0; i < objMucCuocs.Length; i++) {
			objMucCuocs [i].SetActive (true);
		}
		objCuaCuocTatCa.SetActive (true);
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleBatDauChoi (params object[] args)
	{
		// Clears the door highlights and totals and destroys the previous round's chips before the
		// new round starts.
		StartCoroutine (ClearBetAmounts(0f));
		isGameRunning = true;
		isResultShown = false;
		betCount = 0;
		if (chipsOnTable.Count > 0) {
			for (int i = 0; i < chipsOnTable.Count; i++) {
				Destroy (chipsOnTable [i]);
			}
			chipsOnTable.Clear ();
		}
		// An all-in chip is refreshed to the current balance, because its amount was fixed when it
		// was chosen.
		if (selectedChip != null && selectedChip.tattay) {
			selectedChip.ChipId = GameBootstrap.PrefsStore.ChipBalance;
		}
		animXocDia.Play ("normal");
		canRebet = true;
		// Betting opens only in the shake animation's callback. The countdown starts later still,
		// after skeleton 1 finishes in StartBetCountdown.
		PlaySkeletonAnimation (skeletonAnimations [0], null);
		PlayShakeAnimation (() => {
			StartBetCountdown ();
			isBettingOpen = true;
			isBetPending = false;
			isBetRequestSent = false;
			if (!isDealer) {
				for (int i = 0; i < objCuaCuoc.Length; i++) {
					objCuaCuoc [i].SetActive (true);
				}
			}
			SoundControl.instance.StopSound ();
		});
		SoundControl.instance.PlaySound ("shaking");
	}

	private void StartBetCountdown ()
	{
		// The 15 s countdown begins only when skeleton 1's Complete event fires.
		PlaySkeletonAnimation (skeletonAnimations [1], () => {
			timeCountDown.StartCountDown (15f, false,null);
		});
	}

	/// <summary>
	/// Shows the skeleton and plays its "animation" once on track 0. On Complete it hides the
	/// skeleton and then runs the callback. Each call attaches a handler to the new track entry it
	/// creates.
	/// </summary>
	private void PlaySkeletonAnimation (SkeletonGraphic skeleton, UnityEngine.Events.UnityAction onComplete)
	{
		skeleton.gameObject.SetActive (true);
		skeleton.AnimationState.SetAnimation (0, "animation", false).Complete += (entry) => {
			skeleton.gameObject.SetActive (false);
			if (onComplete != null) {
				onComplete ();
			}
		};
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleDatCuaCuoc (params object[] args)
	{
		// Args are index-matched arrays of amounts and doors, plus the bettor's name and a rebet
		// flag.
		long[] amounts = (long[])args [0];
		string playerName = (string)args [1];
		int[] doors = (int[])args [2];
		bool isRebet = (bool)args [3];
		long totalBet = 0L;
		bool isAllIn = false;
		PlayersViewScript player = FindPlayer (playerName);
		// All-in when the first amount is nonzero and at least the bettor's money. Example: money
		// 500 and a first amount of 500 mark every chip of this event with tattay.
		if (player != null && amounts [0] >= player.Money && amounts [0] != 0) {
			isAllIn = true;
		}
		if (player != null) {
			long moneyBefore = player.Money;
			if (playerName.Equals (GameBootstrap.PrefsStore.PlayerName)) {
				// Counts one per event, not per chip. A rebet of three chips adds 1.
				betCount++;
			}
			for (int i = 0; i < amounts.Length; i++) {
				// Money drops by each amount, with a floor of 0. Bet accumulates the same amounts
				// so HandleHuyCuoc can refund them.
				player.Money -= amounts [i];
				if (player.Money < 0) {
					player.Money = 0;
				}
				if (player.GetPlayerName ().Equals (GameBootstrap.PrefsStore.PlayerName)) {
					GameBootstrap.PrefsStore.ChipBalance = player.Money;
				}
				player.Bet += amounts [i];
				totalBet += amounts [i];
				// Only the local player's bets feed the door totals and the rebet lists. Example:
				// [100, 200] on doors [1, 1] add 300 to doorBetTotals[1].
				if (playerName.Equals (GameBootstrap.PrefsStore.PlayerName)) {
					betDoors.Add (doors [i]);
					betAmounts.Add (amounts [i]);
					doorBetTotals [doors [i]] += amounts [i];
					txt_money_dat_cuoc [doors [i]].transform.parent.gameObject.SetActive (true);
					txt_money_dat_cuoc [doors [i]].text = MoneyFormatter.FormatInteger (doorBetTotals [doors [i]]);
					SoundControl.instance.PlaySound ("nemxu");
				}
			}
			UpdatePlayerMoney (playerName, player.Money);
			// The server's echo frees the local player to send the next bet.
			isBetRequestSent = false;
			for (int i = 0; i < doors.Length; i++) {
				// Each chip starts at the bettor's seat, converted into the door container's local
				// space, and tweens to a random spot within about ±50 by ±40.
				Vector3 startPosition = objCuaCuoc [doors [i]].transform.GetChild (2).transform.InverseTransformPoint (player.transform.position);
				GameObject chip = Instantiate (chipPrefab);
				chip.SetActive (true);
				chip.transform.SetParent (objCuaCuoc [doors [i]].transform.GetChild (2).transform);
				chip.transform.localScale = Vector3.one;
				chip.transform.localPosition = startPosition;
				IconChip iconChip = chip.GetComponent<IconChip> ();
				iconChip.tattay = isAllIn;
				iconChip.SetChip (amounts [i], player, moneyBefore);
				chip.transform.DOLocalMove(new Vector3(UnityEngine.Random.Range(-50, 50), UnityEngine.Random.Range(-40, 40), 0), 0.4f).OnComplete (() => {
					// The chip's landing clears the pending flag and restores the cancel button,
					// which PlaceBet had greyed.
					isBetPending = false;
					huycuocImg.color = new Color32 (255, 255, 255, 255);
				});
				chipsOnTable.Add (chip);
				player.listChip.Add (chip);
			}
		}
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleHuyCuoc (params object[] args)
	{
		string playerName = (string)args [0];
		PlayersViewScript player = FindPlayer (playerName);
		if (player != null) {
			// Each chip is reparented to the bettor, starting from its door container's position.
			// It tweens to the seat and is destroyed and removed from both lists when the tween
			// completes.
			for (int i = 0; i < player.listChip.Count; i++) {
				GameObject chip = player.listChip [i];
				Vector3 position = player.transform.InverseTransformPoint (player.listChip [i].transform.parent.transform.position);
				player.listChip [i].transform.SetParent (player.transform);
				player.listChip [i].transform.localPosition = position;
				player.listChip [i].transform.DOLocalMove(Vector3.zero, 0.4f).OnComplete (() => {
					Destroy (chip);
					chipsOnTable.Remove (chip);
					player.listChip.Remove(chip);
				});
			}
		}
		betCount = 0;
		if (player == null) {
			return;
		}
		// Refunds the whole accumulated Bet and shows it as a gain.
		player.ShowMoneyDelta (player.Bet);
		player.Money += player.Bet;
		// For the local player, the door labels, totals and bet lists are cleared and rebetting is
		// allowed again.
		if (player.GetPlayerName ().Equals (GameBootstrap.PrefsStore.PlayerName)) {
			for (int i = 0; i < txt_money_dat_cuoc.Length; i++) {
				doorBetTotals [i] = 0;
				txt_money_dat_cuoc [i].transform.parent.gameObject.SetActive (false);
			}
			GameBootstrap.PrefsStore.ChipBalance = player.Money;
			betDoors.Clear ();
			betAmounts.Clear ();
			canRebet = true;
		}
		player.Bet = 0;
		UpdatePlayerMoney (playerName, player.Money);
		player.listChip.Clear ();
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleKetThucGame (params object[] args)
	{
		List<TableStateData> results = (List<TableStateData>)args [0];
		// The result arrives as a string and must parse as an int. Betting closes immediately,
		// before any animation plays.
		diceResult = int.Parse ((string)args [1]);
		isBettingOpen = false;
		// Order matters: skeleton 2 plays first, then the dice reveal, then the bowl lifts, and
		// only after that do the history and balances update.
		PlaySkeletonAnimation (skeletonAnimations [2], () => {
			RevealDice (() => {
				OpenBat ();
				UpdateHistory ();
				ApplyResults (results);
			});
		});
	}

	private void ApplyResults (List<TableStateData> results)
	{
		// Snapshots this round's bets for OnClickDatLai before the live lists are emptied for the
		// next round.
		lastBetDoors.Clear ();
		lastBetAmounts.Clear ();
		lastBetDoors.AddRange (betDoors);
		lastBetAmounts.AddRange (betAmounts);
		betDoors.Clear ();
		betAmounts.Clear ();
		for (int i = 0; i < results.Count; i++) {
			TableStateData result = results [i];
			// MoneyChange carries the round's win or loss shown as a delta, and Money is the
			// authoritative new balance.
			long moneyChange = result.MoneyChange;
			// The server's Money replaces the local tally, and MoneyChange is shown as the delta.
			// The local player hears "win" only for a positive change.
			PlayersViewScript player = FindPlayer (result.Name);
			if (player != null) {
				player.Bet = 0;
				player.Money = result.Money;
				player.ShowMoneyDelta (moneyChange);
				if (result.Name.Equals (GameBootstrap.PrefsStore.PlayerName)) {
					if (moneyChange > 0) {
						SoundControl.instance.PlaySound ("win");
					} else {
						SoundControl.instance.PlaySound ("bet");
					}
				}
				player.SetMoney (result.Money);
				player.listChip.Clear ();
			}
			if (result.Name.Equals (GameBootstrap.PrefsStore.PlayerName)) {
				GameBootstrap.PrefsStore.ChipBalance = result.Money;
			}
		}
		isGameRunning = false;
		// ResetBat runs 5 s later to lower the bowl and reset the dice images.
		Invoke ("ResetBat", 5f);
		// Counts finished games toward the VIP request only while Vip is zero or less. The
		// request fires from the fifth game on.
		if (GameBootstrap.PrefsStore.Vip <= 0) {
			// Example: with NumGames at 4, NumGamesXD becomes 4, NumGames becomes 0, and the
			// increment makes NumGamesXD 5, which sends UpVipRequest.
			GameControl.instance.NumGamesXD = GameControl.instance.NumGames;
			GameControl.instance.NumGames = 0;
			GameControl.instance.NumGamesXD++;
			if (GameControl.instance.NumGamesXD >= 5) {
				Controller.OnHandleUIEvent ("UpVipRequest");
			}
		}
	}

	private void ResetBat ()
	{
		// Lowers the bowl, then resets every dice image to the "white" sprite at x = -50. ShowDice
		// jitters from the current position, so without this reset the dice would drift further
		// each round.
		batTf.DOLocalMoveY (0f, 0.4f).OnComplete (() => {
			for (int i = 0; i < chanleImgs.Length; i++) {
				LoadAssetBundle.LoadSpriteToImage (chanleImgs [i], "ui", "white");
				chanleImgs [i].transform.localPosition = new Vector3 (-50,0,0);
			}
		});
	}

	private void ShowWinningDoors (int whiteCount)
	{
		// The door at index diceResult - 1 lights up. An odd white count also lights index 1, and
		// an even count lights index 0. Example: result 3 has 0 white dice and lights indexes 2
		// and 0.
		objCuaCuoc [diceResult - 1].transform.GetChild (0).gameObject.SetActive (true);
		if (whiteCount % 2 != 0) {
			objCuaCuoc [1].transform.GetChild (0).gameObject.SetActive (true);
		} else {
			objCuaCuoc [0].transform.GetChild (0).gameObject.SetActive (true);
		}
		LoadAssetBundle.LoadPrefab ("prefabs", "Chip", (GameObject prefab) => {
			for (int i = 0; i < objCuaCuoc.Length; i++) {
				int chipCount = objCuaCuoc [i].transform.GetChild (2).transform.childCount;
				GameObject chipParent = objCuaCuoc [i].transform.GetChild (2).gameObject;
				// Chips on any door other than diceResult - 1 fly to the dealer. Only that door
				// pays out chips here.
				if (i != diceResult - 1) {
					if (chipCount > 0) {
						StartCoroutine (MoveChipsToDealer (chipParent, chipCount));
					}
				} else {
					List<GameObject> chips = new List<GameObject> ();
					for (int j = 0; j < chipCount; j++) {
						GameObject chip = chipParent.transform.GetChild (j).gameObject;
						PlayersViewScript owner = chip.GetComponent<IconChip> ().player;
						GameObject payoutChip = Instantiate (prefab);
						payoutChip.transform.SetParent (chipParent.transform);
						payoutChip.transform.localScale = Vector3.one;
						// Each winning chip gets a payout chip for the amount parsed from its
						// object name and owned by the same player. Both chips are collected so
						// they can be sent home together.
						payoutChip.GetComponent<IconChip> ().SetChip (long.Parse (chip.name), owner, -1L);
						payoutChip.transform.DOLocalMove(new Vector3(UnityEngine.Random.Range(-10, 10), UnityEngine.Random.Range(-10, 10), 0), 0.4f);
						chips.Add (chip);
						chips.Add (payoutChip);
						chipsOnTable.Add (payoutChip);
						// After the last chip on the winning door, the collected chips return to
						// their owners 1 s later.
						if (j == chipCount - 1) {
							StartCoroutine (ReturnChips (chips,1f));
						}
					}
				}
			}
			// The prefab is destroyed after cloning.
			Destroy (prefab);
		});
		// Door highlights and totals stay visible for 4 s.
		StartCoroutine (ClearBetAmounts(4f));
	}

	private IEnumerator MoveChipsToDealer (GameObject chipParent, int chipCount)
	{
		// Waits for the end of the frame before reading positions. Chips are hidden at the dish,
		// minus 50 in x, rather than destroyed, and the next ClearChips or round start destroys
		// them.
		yield return new WaitForEndOfFrame ();
		Vector3 targetPosition = chipParent.transform.InverseTransformPoint (diaTf.position);
		targetPosition.x -= 50;
		for (int i = 0; i < chipCount; i++) {
			GameObject chip = chipParent.transform.GetChild (i).gameObject;
			chip.transform.DOLocalMove(targetPosition, 0.4f).OnComplete(() => {
				chip.SetActive (false);
			});
		}
	}

	private IEnumerator ReturnChips (List<GameObject> chips, float delay)
	{
		yield return new WaitForSeconds (delay);
		// Iterates over a copy of the passed list. Each chip is reparented to its IconChip.parent
		// and tweened to that parent's origin.
		List<GameObject> chipsCopy = new List<GameObject> ();
		chipsCopy.AddRange (chips);
		for (int i = 0; i < chipsCopy.Count; i++) {
			Transform parent = chipsCopy [i].GetComponent<IconChip> ().parent;
			chipsCopy [i].transform.SetParent (parent);
			chipsCopy [i].transform.DOLocalMove (Vector3.zero, 0.4f);
			// After the last chip starts moving, every chip in chipsOnTable is destroyed 2 s
			// later.
			if (i == chipsCopy.Count - 1) {
				StartCoroutine (ClearChips(2f));
			}
		}
	}

	private void SelectChip (GameObject chipButton)
	{
		// Does nothing until HandleSetMucCuoc has made a first selection.
		if (selectedChip != null) {
			selectedChip.SetChipSize (90f, 90f);
			selectedChip = chipButton.GetComponent <IconChip> ();
			selectedChip.SetChipSize (117f, 117f);
		}
	}

	private void PlaceBet (GameObject betArea)
	{
		// Checks run in order: the 10-event limit, the dealer role, open betting, no request in
		// flight, and a chip value within the balance. Failing the last two checks does nothing
		// silently.
		if (betCount >= 10) {
			PopupAndLoadingScript.instance.toast.ShowToast (GameBootstrap.Localization.Translate ("ingame_xd_dat_10_lan"));
			return;
		}
		if (!isDealer) {
			if (isBettingOpen) {
				if (!isBetRequestSent && selectedChip.ChipId <= GameBootstrap.PrefsStore.ChipBalance) {
					isBetRequestSent = true;
					isBetPending = true;
					// The cancel button stays grey until the echoed chip lands in
					// HandleDatCuaCuoc.
					huycuocImg.color = new Color32 (98, 98, 98, 255);
					long chipValue = selectedChip.ChipId;
					int door = int.Parse (betArea.name);
					Controller.OnHandleUIEvent ("DatCuaCuocRequest", chipValue, door);
				}
			} else {
				PopupAndLoadingScript.instance.toast.ShowToast (GameBootstrap.Localization.Translate ("ingame_xd_chua_bd"));
			}
		} else {
			PopupAndLoadingScript.instance.toast.ShowToast (GameBootstrap.Localization.Translate ("ingame_xd_dang_lc_ko_dc"));
		}
	}

	public void OnClickBack ()
	{
		// During a round, confirming only records isLeaveRequested, and CloseBat sends the leave
		// request after the bowl closes.
		PopupAndLoadingScript.instance.messageSytem.ShowMessage (GameBootstrap.Localization.Translate ("popup_quittable"), () => {
			if (isGameRunning) {
				PopupAndLoadingScript.instance.messageSytem.ShowMessage (GameBootstrap.Localization.Translate ("leave_table"));
				isLeaveRequested = true;
				return;
			}
			Controller.OnHandleUIEvent("LeaveTableRequest");
		});
	}

	public void OnClickSetting ()
	{
		LoadAssetBundle.LoadScene ("setting", "setting", null,0.01f);
	}

	public void OnClickDatLai ()
	{
		if (betCount >= 10) {
			PopupAndLoadingScript.instance.toast.ShowToast (GameBootstrap.Localization.Translate ("ingame_xd_dat_10_lan"));
			return;
		}
		if (!isDealer) {
			if (isBettingOpen) {
				// Needs one unused rebet this round, countdown time left, and a previous round's
				// bets. The balance must cover their sum: last bets of [100, 200] need 300.
				if (canRebet && !isBetRequestSent && timeCountDown.DisplayedSeconds > 0 && lastBetDoors.Count > 0 && lastBetAmounts.Count > 0) {
					long total = SumBets (lastBetAmounts);
					if (GameBootstrap.PrefsStore.ChipBalance >= total) {
						isBetRequestSent = true;
						isBetPending = true;
						huycuocImg.color = new Color32 (98, 98, 98, 255);
						Controller.OnHandleUIEvent ("DatCuocX2VaLaiRequest", lastBetDoors, lastBetAmounts);
						// Stays false for the rest of the round unless HandleHuyCuoc or the next
						// round resets it.
						canRebet = false;
					} else {
						PopupAndLoadingScript.instance.toast.ShowToast (GameBootstrap.Localization.Translate("not_enought_gold_dat_lai"));
					}
				}
			} else {
				PopupAndLoadingScript.instance.toast.ShowToast (GameBootstrap.Localization.Translate ("ingame_xd_chua_bd"));
			}
		} else {
			PopupAndLoadingScript.instance.toast.ShowToast (GameBootstrap.Localization.Translate ("ingame_xd_dang_lc_ko_dc"));
		}
	}

	private long SumBets (List<long> amounts)
	{
		// Sum as a long. An empty list gives 0.
		long total = 0;
		for (int i = 0; i < amounts.Count; i++) {
			total += amounts [i];
		}
		return total;
	}

	public void OnClickDatX2 ()
	{
		if (betCount >= 10) {
			PopupAndLoadingScript.instance.toast.ShowToast (GameBootstrap.Localization.Translate ("ingame_xd_dat_10_lan"));
			return;
		}
		if (!isDealer) {
			if (isBettingOpen) {
				// Resends the current round's bets on the same doors. Once echoed,
				// HandleDatCuaCuoc appends them again, so a door total of 300 becomes 600. A
				// balance below the current sum does nothing silently.
				if (!isBetRequestSent && timeCountDown.DisplayedSeconds > 0 && betDoors.Count > 0 && betAmounts.Count > 0) {
					long total = SumBets (betAmounts);
					if (GameBootstrap.PrefsStore.ChipBalance >= total) {
						isBetRequestSent = true;
						isBetPending = true;
						huycuocImg.color = new Color32 (98, 98, 98, 255);
						Controller.OnHandleUIEvent ("DatCuocX2VaLaiRequest", betDoors, betAmounts);
					}
				}
			} else {
				PopupAndLoadingScript.instance.toast.ShowToast (GameBootstrap.Localization.Translate ("ingame_xd_chua_bd"));
			}
		} else {
			PopupAndLoadingScript.instance.toast.ShowToast (GameBootstrap.Localization.Translate ("ingame_xd_dang_lc_ko_dc"));
		}
	}

	public void OnClickHuyCuoc ()
	{
		if (!isDealer) {
			if (isBettingOpen) {
				// Cancelling is refused while a bet is still pending or when the local player has
				// no bets this round.
				if (!isBetPending && betDoors.Count > 0 && betAmounts.Count > 0) {
					Controller.OnHandleUIEvent ("HuyCuocRequest");
				}
			} else {
				PopupAndLoadingScript.instance.toast.ShowToast (GameBootstrap.Localization.Translate ("ingame_xd_chua_bd"));
			}
		} else {
			PopupAndLoadingScript.instance.toast.ShowToast (GameBootstrap.Localization.Translate ("ingame_xd_dang_lc_ko_dc"));
		}
	}

	public void ClickTatTay (GameObject chipButton)
	{
		// Selects the chip and sets its amount to the whole current balance. HandleBatDauChoi
		// refreshes that amount each round while tattay stays true.
		if (selectedChip != null) {
			selectedChip.SetChipSize (90f, 90f);
			selectedChip = chipButton.GetComponent <IconChip> ();
			selectedChip.SetChipSize (117f, 117f);
			selectedChip.ChipId = GameBootstrap.PrefsStore.ChipBalance;
			selectedChip.tattay = true;
		}
	}

	public void ClickLamCai ()
	{
		Controller.OnHandleUIEvent ("SendLamCai");
	}

	public void ClickHuyCai ()
	{
		Controller.OnHandleUIEvent ("SendHuyCai");
	}

	public void ClickChat ()
	{
		LoadAssetBundle.LoadScene ("chat", "chat");
	}

	private void UpdatePlayerMoney (string playerName, long money)
	{
		// The seat is used without a null check. Callers here pass a name whose seat was just
		// found.
		FindPlayer (playerName).SetMoney (money);
	}

	private IEnumerator ClearBetAmounts (float delay)
	{
		yield return new WaitForSeconds (delay);
		// Hides every win highlight and zeroes and hides every door total after the delay.
		for (int i = 0; i < objCuaCuoc.Length; i++) {
			objCuaCuoc [i].transform.GetChild (0).gameObject.SetActive (false);
		}
		for (int i = 0; i < txt_money_dat_cuoc.Length; i++) {
			doorBetTotals [i] = 0;
			txt_money_dat_cuoc [i].transform.parent.gameObject.SetActive (false);
		}
	}

	private IEnumerator ClearChips (float delay)
	{
		yield return new WaitForSeconds (delay);
		if (chipsOnTable.Count > 0) {
			for (int i = 0; i < chipsOnTable.Count; i++) {
				Destroy (chipsOnTable [i]);
			}
			chipsOnTable.Clear ();
		}
	}

	private void PlayShakeAnimation (UnityEngine.Events.UnityAction onComplete)
	{
		// The bowl is hidden while the animator plays "Xoc". WaitShakeAnimation shows it again
		// afterwards.
		batTf.gameObject.SetActive (false);
		animXocDia.Play ("Xoc");
		StartCoroutine (WaitShakeAnimation(onComplete));
	}

	private void OpenBat ()
	{
		batTf.gameObject.SetActive (true);
		// Lifts the bowl to y 600, and CloseBat lowers it again 5 s later.
		batTf.DOLocalMoveY (600f, 0.4f);
		StartCoroutine (CloseBat());
	}

	private IEnumerator WaitShakeAnimation (UnityEngine.Events.UnityAction onComplete = null)
	{
		// Waits for the end of the frame so the animator has entered the new state before its
		// length is read.
		yield return new WaitForEndOfFrame ();
		float animationLength = animXocDia.GetCurrentAnimatorStateInfo (0).length;
		yield return new WaitForSeconds (animationLength);
		if (onComplete != null) {
			onComplete ();
		}
		// Runs after the callback: the animator returns to "normal", the bowl shows, and the dice
		// images are hidden.
		animXocDia.Play ("normal");
		batTf.gameObject.SetActive (true);
		for (int i = 0; i < chanleImgs.Length; i++) {
			chanleImgs [i].gameObject.SetActive (false);
		}
		// Settles queued leaves. A local name stops the controller and leaves after 1.5 s. Another
		// player's seat is destroyed and its name dequeued.
		for (int i = 0; i < leavingPlayers.Count; i++) {
			string leavingName = leavingPlayers [i];
			if (leavingName.Equals (GameBootstrap.PrefsStore.PlayerName) || leavingName.Equals (GameConfig.tableId.ToString ())) {
				GameControl.instance.cubeia.SetTableListener (null);
				GameControl.instance.cubeia.SetSnapshotListener (null);
				Controller.StopController ();
				StartCoroutine (DelayOutTable(1.5f));
				break;
			} else {
				PlayersViewScript leavingPlayer = FindPlayer (leavingName);
				if (leavingPlayer != null) {
					Destroy (leavingPlayer.gameObject);
					listPlayersView.Remove (leavingPlayer);
					leavingPlayers.Remove (leavingName);
				}
			}
		}
	}

	private IEnumerator CloseBat ()
	{
		// Waits 5 s after the lift, then lowers the bowl. Its completion hides the dice, settles
		// queued leaves, and sends a deferred leave request if one was flagged.
		yield return new WaitForSeconds (5f);
		batTf.gameObject.SetActive (true);
		batTf.DOLocalMoveY (0f, 0.4f).OnComplete(() => {
			StartCoroutine (WaitShakeAnimation());
			if (isLeaveRequested || isLeavingTable) {
				Controller.OnHandleUIEvent("LeaveTableRequest");
			}
		});

	}

	private void RevealDice (UnityEngine.Events.UnityAction onComplete)
	{
		// Maps the result to the number of white dice. For results outside 1 to 6 no case runs, so
		// onComplete never fires and the bowl, history and balances are not updated.
		switch (diceResult) {
		case 1:
			ShowDice (2, onComplete);
			break;
		case 2:
			ShowDice (3, onComplete);
			break;
		case 3:
			ShowDice (0, onComplete);
			break;
		case 4:
			ShowDice (3, onComplete);
			break;
		case 5:
			ShowDice (1, onComplete);
			break;
		case 6:
			ShowDice (4, onComplete);
			break;
		}
	}

	private void ShowDice (int whiteCount, UnityEngine.Events.UnityAction onComplete)
	{
		// Each image loads its sprite, takes its native size and is moved randomly within 30 + i*4
		// units of its current spot in each axis.
		for (int i = 0; i < whiteCount; i++) {
			Image dice = chanleImgs [i];
			LoadAssetBundle.LoadSpriteToImage (dice, "ui", EmoteNames.whiteTheme, () => {
				dice.SetNativeSize ();
				float x = dice.transform.localPosition.x;
				float y = dice.transform.localPosition.y;
				dice.transform.localPosition = new Vector3 (UnityEngine.Random.Range (x - (30 + i * 4), x + (30 + i * 4)), UnityEngine.Random.Range (y - (30 + i * 4), y + (30 + i * 4)), 0f);
				dice.gameObject.SetActive (true);
			});
		}
		for (int i = whiteCount; i < chanleImgs.Length; i++) {
			Image dice = chanleImgs [i];
			LoadAssetBundle.LoadSpriteToImage (dice, "ui", EmoteNames.orangeTheme, () => {
				dice.SetNativeSize ();
				float x = dice.transform.localPosition.x;
				float y = dice.transform.localPosition.y;
				dice.transform.localPosition = new Vector3 (UnityEngine.Random.Range (x - (30 + i * 4), x + (30 + i * 4)), UnityEngine.Random.Range (y - (30 + i * 4), y + (30 + i * 4)), 0f);
				dice.gameObject.SetActive (true);
			});
		}
		// The door highlight and the callback run right away, without waiting for the sprite loads
		// started above.
		ShowWinningDoors (whiteCount);
		if (onComplete != null) {
			onComplete ();
		}
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void NhanTienTuSV (params object[] args)
	{
		PlayersViewScript player = FindPlayer ((string)args [0]);
		long money = (long)args [1];
		// Adds the server's amount to the player's current money, for example 300 plus 1000 gives
		// 1300. An unknown name is ignored.
		if (player != null) {
			money += player.Money;
			player.Money = money;
			player.SetMoney (money);
		}
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleChatTrongGame (params object[] args)
	{
		string playerName = (string)args [0];
		string chatId = (string)args [1];
		string message = (string)args [2];
		string emotion = (string)args [3];
		PlayersViewScript player = FindPlayer (playerName);
		if (player != null) {
			// A text message takes priority. An empty message plays the emotion instead. Either
			// kind is added to the shared chat history and then ON_CHAT is published.
			if (!string.IsNullOrEmpty (message)) {
				player.SetMessageChat (message);
				GameControl.instance.AddChatHistory (playerName, message, string.Empty, 0, null);
			} else {
				player.PlayEmotion (emotion);
				GameControl.instance.AddChatHistory (playerName, string.Empty, emotion, 0, null);
			}
			EventExtensions.Publish (this, ChatEventType.ON_CHAT);
		}
	}

	/// <summary>
	/// Opens the invite list with the players the server offers; an empty list closes it and says
	/// they are busy.
	/// </summary>
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void HandleInvite (params object[] args)
	{
		UserSummary[] players = (UserSummary[])args [0];
		if (players.Length <= 0) {
			PopupAndLoadingScript.instance.HideLoading ();
			if (InviteFriendViewScript.instance != null) {
				InviteFriendViewScript.instance.OnHide ();
			}
			PopupAndLoadingScript.instance.messageSytem.ShowMessage (GameBootstrap.Localization.Translate ("invite_friend_busy"));
			return;
		}
		// The invite scene loads first, and its callback then fills the scene's list with the
		// offered players.
		LoadAssetBundle.LoadScene ("invite_friend", "invite_friend", () => {
			InviteFriendViewScript.instance.SetInviteFriends (players);
		}, 0.01f);
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void ShowUpVip (params object[] args)
	{
		// Marks the local player's seat as VIP level 1 and shows the notice.
		FindPlayer (GameBootstrap.PrefsStore.PlayerName).SetVipLevel (1);
		PopupAndLoadingScript.instance.messageSytem.ShowMessage (GameBootstrap.Localization.Translate ("popup_msg_up_vip"));
	}

	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	private void ChangeBetTable (params object[] args)
	{
		long betLevel = (long)args [0];
		// Called with two arguments, so the state defaults to 0 and only the labels change.
		SetInfoTable (GameConfig.tableId, betLevel);
		for (int i = 0; i < listPlayersView.Count; i++) {
			// After the bet change, each seat shows as passed only if it is the master, and every
			// ready mark clears.
			listPlayersView [i].SetPassed (listPlayersView [i].IsMaster);
			listPlayersView [i].SetReady (false);
		}
		PopupAndLoadingScript.instance.toast.ShowToast (string.Format (GameBootstrap.Localization.Translate ("change_bet_table"), betLevel));
		GameControl.instance.UnloadSceneIfLoaded ("change_bet");
	}

	public override void UpdateMoney ()
	{
		// Shows the stored ChipBalance on the local player's seat. Without a seat, nothing
		// changes.
		PlayersViewScript player = FindPlayer (GameBootstrap.PrefsStore.PlayerName);
		if (player != null) {
			player.SetMoney (GameBootstrap.PrefsStore.ChipBalance);
		}
	}

}
