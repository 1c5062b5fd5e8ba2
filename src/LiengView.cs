/*
 * Drives the table screen of a Lieng card game from server update events. Each event arrives in a
 * handler tagged as an update-UI handler, with its arguments at fixed positions. Those handlers
 * build seat views from TableStateData lists, deal cards, track each bet against the current
 * highest bet, and settle the round with chip and money animations. Shared state ties them
 * together: listPlayersView holds the seated views, isInGame runs from the deal or a mid-hand join
 * until the end-of-round effects finish, and moneyAGB is the amount to match. Joins, leaves and
 * server money grants are held back until isInGame turns false, and button handlers send requests
 * through Controller.OnHandleUIEvent.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Us.Mobile.CoreBase;
using View;

public class LiengView : BaseAppScript
{
    /// <summary>
    /// Set in Awake, so it points at the most recently awakened view.
    /// </summary>
    public static LiengView instance;
    [SerializeField] private Text idTableTxt;
    [SerializeField] private Text muccuocTxt;
    [SerializeField] private GameObject objTheo;
    [SerializeField] private GameObject objTo;
    [SerializeField] private GameObject objBoLuot;
    [SerializeField] private GameObject objCardTable;
    [SerializeField] private GameObject objPanelPlayers;
    [SerializeField] private CardTableManager cardTableManager;
    [SerializeField] private GameObject bg_change_scene;
    /// <summary>
    /// Seat anchors that every ArrangePlayersSeats call in this class places the views onto.
    /// </summary>
    [SerializeField] private Transform[] tf_pos_player;

    public Transform[] tf_pos_arraychip;
    [SerializeField] private Text typeCardTxt;
    [SerializeField] private Text totalAGTxt;
    [SerializeField] private Transform centerTable;

    [SerializeField] private Text message;
    [SerializeField] private Text betSliderText;
    [SerializeField] private Text theoTxt;
    [SerializeField] private GameObject messagePanel;

    [SerializeField] private Slider betSlider;
    [SerializeField] private GameObject betPanel;
    /// <summary>
    /// Set true only in the arrangement callbacks, and HieuUngChiaBai waits on it before dealing,
    /// so cards are never dealt onto unplaced seats.
    /// </summary>
    bool isSeatsArranged;
    [SerializeField] private Text[] moneyBetTexts = null;
    [SerializeField] private Text currAgBetText = null;
    [SerializeField] private Text betHientaiText = null;
    [SerializeField] private Transform dealerPos;

    /// <summary>
    /// Round pot total taken from the bet event when its fourth argument is positive; it is handed
    /// to the chip gather at round end and then zeroed.
    /// </summary>
    private int tongDatCuaVongNay;
    /// <summary>
    /// Highest per-player bet of the current round; it starts at the table bet when cards are dealt
    /// and rises whenever a bet exceeds it. Call amounts are this minus a seat's currAg.
    /// </summary>
    private int moneyAGB;
    /// <summary>
    /// True after joining a table whose hand is already running and false after a normal join; Back
    /// and DelayOutTableWait let such a player leave without waiting for the round.
    /// </summary>
    private bool isPlaying;
    [SerializeField]
    private Image objItemChatAction;
    /// <summary>
    /// True from dealing, or from joining mid-hand, until the end-of-round coroutine finishes;
    /// several coroutines wait for it to become false.
    /// </summary>
    private bool isInGame;
    /// <summary>
    /// Makes sure the room scene is loaded at most once when leaving.
    /// </summary>
    private bool isOutRoom;
    /// <summary>
    /// Counts reconnect attempts made by WaitConnectToLeaveTable; the limit there is four.
    /// </summary>
    private int retryPhomCycle;
    public List<PlayersViewScript> listPlayersView = new List<PlayersViewScript>();
    private List<GameObject> objPokerPool = new List<GameObject>();
    /// <summary>
    /// Cards in this list are destroyed and the list is emptied in DisableBetPanelPlayer.
    /// </summary>
    private List<Card> objCardPoolPlay = new List<Card>();
    [SerializeField]
    private List<Card> cardTrenBan = new List<Card>();
    /// <summary>
    /// Players whose leave event arrived; IEThoatBan removes them once no round is running.
    /// </summary>
    private List<PlayersViewScript> listOlayerViewOutGame = new List<PlayersViewScript>();
    /// <summary>
    /// The local player's own hand card ids, filled when dealing or reconnecting and passed to
    /// ComputeResponse.
    /// </summary>
    private List<int> giabaimoi = new List<int>();
    /// <summary>
    /// Seat cap: a view is added to listPlayersView only while fewer than this many are seated,
    /// otherwise the new view is destroyed.
    /// </summary>
    private int soChoNgoiToiDa = 9;
    /// <summary>
    /// Name of the last player reported by a bet event; cleared when a new hand is dealt.
    /// </summary>
    private string tenNguoiDatTu = string.Empty;
    protected override void InitGameScriptInAwake()
    {
        base.InitGameScriptInAwake();
        // Assigned after base setup so other scripts can reach this view through the static field.
        instance = this;
    }
    protected override Interface.IController CreateController()
    {
        // The controller is bound to this view and later started in WaitInit.
        return new TableController5(this);
    }

    /// <summary>
    /// The message panel starts hidden and the chat history is cleared for the new table. Seat
    /// arrangement is scheduled separately from initialisation.
    /// </summary>
    protected override void InitGameScriptInStart()
    {
        base.InitGameScriptInStart();
        messagePanel.SetActive(false);
        message.text = string.Empty;
        StartCoroutine(WaitInit());
        StartCoroutine(ChoXepLaiCho());
        GameControl.instance.historyChat.Clear();
    }

    /// <summary>
    /// After the first frame ends, the login, room and lobby scenes are unloaded, the loading
    /// overlay is shown for up to 10 seconds, and only then is the controller started.
    /// </summary>
    IEnumerator WaitInit()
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
        // The shared chat-action image is moved under the player panel and hidden;
        // HandleChatTrongGame passes it to SpawnEmojiEffect.
        objItemChatAction.transform.SetParent(objPanelPlayers.transform);
        objItemChatAction.gameObject.SetActive(false);
    }
    private void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Re-arranges seats two seconds after start without a callback, so this pass never sets
    /// isSeatsArranged.
    /// </summary>
    IEnumerator ChoXepLaiCho()
    {
        yield return new WaitForSeconds(2f);
        GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, false, null);
    }

    /// <summary>
    /// args[0] must be a boxed int table id and args[1] a boxed long bet, since the casts unbox
    /// exact types; ChangeBetTable calls it with exactly those types.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleUpdateIDtable(params object[] args)
    {
        GameConfig.tableId = (int)args[0];
        GameConfig.tableBet = (long)args[1];
        idTableTxt.text = "ID " + GameConfig.tableId;
        muccuocTxt.text = "Mức cược " + GameConfig.tableBet;
    }
    /// <summary>
    /// An empty invite list closes any open invite popup and shows a busy message; otherwise the
    /// invite scene is loaded and filled once it is ready.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleInvite(params object[] args)
    {
        UserSummary[] listPlayerData = (UserSummary[])args[0];
        if (listPlayerData.Length <= 0)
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
            InviteFriendViewScript.instance.SetInviteFriends(listPlayerData);
        }, 0.01f);
    }
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void ShowMessage(params object[] args)
    {
        string msg = (string)args[0];
        PopupAndLoadingScript.instance.toast.ShowToast(msg);
    }
    /// <summary>
    /// Handles joining a table with no hand in progress. Players already seated are kept, and only
    /// names not yet on the table get a new view, which starts inactive with its info background
    /// scaled to zero.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleVaoBanBinhThuong(params object[] args)
    {
        isPlaying = false;
        List<TableStateData> pendingPlayer = (List<TableStateData>)args[0];
        for (int i = 0; i < pendingPlayer.Count; i++)
        {
            
            PlayersViewScript newPlayerView = GetPlayerViewByName(pendingPlayer[i].Name);

            if (newPlayerView != null) continue; //Nếu player đã có trên bàn thì ko add nữa

            //Nếu chưa có trên bàn thì tạo player mới và add
            GameObject obj = Instantiate(PopupAndLoadingScript.instance.objPlayerPoker);
            obj.transform.SetParent(objPanelPlayers.transform);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = new Vector3(1f, 1f, 1f);
            GameObject bg_Info_Player = obj.GetComponent<PlayerPokerDisplay>().bkgInfo;
            bg_Info_Player.transform.localScale = Vector3.zero;
            // Every new seat hides the call, raise and fold buttons, so the local player has no
            // actions until a hand is dealt.
            SetActionButtons(false, false, false);
            objPokerPool.Add(obj);
            newPlayerView = obj.GetComponent<PlayersViewScript>();
            PlayerPokerDisplay pokerDisplay = obj.GetComponent<PlayerPokerDisplay>();
            pokerDisplay.SetMoneyPanel(false);
            if (newPlayerView != null)
            {
                newPlayerView.SetPlayerInfo(pendingPlayer[i].Name, pendingPlayer[i].Money.ToString(), pendingPlayer[i].Vip, pendingPlayer[i].Avatar, pendingPlayer[i].FacebookId);
                newPlayerView.SetMaster(pendingPlayer[i].IsMaster);
                newPlayerView.CardHand.CreateHandHidden();
                newPlayerView.CardHand.SetStatus(false);
                newPlayerView.gameObject.SetActive(false);
                // The passed flag mirrors the server ready flag for everyone, but the ready mark
                // is shown only for non-hosts.
                newPlayerView.SetPassed(pendingPlayer[i].IsReady);
                if (!pendingPlayer[i].IsMaster) { newPlayerView.SetReady(pendingPlayer[i].IsReady); }
                // Only the local player's hand is shown; other hands are narrowed to a width of
                // 390.
                if (newPlayerView.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
                {
                    newPlayerView.CardHand.SetStatus(true);
                }
                else
                {// bài của người khác
                    newPlayerView.CardHand.MaxWidth = 390;
                }

                // A freshly instantiated view is never already in the list, so in practice only
                // the nine-seat cap decides; a tenth new player's view is destroyed.
                if (!listPlayersView.Contains(newPlayerView) && listPlayersView.Count < soChoNgoiToiDa)
                {
                    listPlayersView.Add(newPlayerView);
                }
                else
                {
                    Destroy(newPlayerView.gameObject);
                }
            }
        }

        // When placement finishes, the seats are highlighted and isSeatsArranged unblocks any
        // waiting deal.
        GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, false, () =>
        {
            StartCoroutine(GameControl.instance.PlayersHighlightCoroutine(listPlayersView));
            isSeatsArranged = true;
        });
    }
    /// <summary>
    /// Handles joining while a hand is running. All current seat views are destroyed and rebuilt
    /// from the server list, and the local player watches with every action button hidden.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleVaoBanDangDanh(params object[] args)
    {
        isPlaying = true;
        messagePanel.SetActive(true);
        message.text = GameBootstrap.Localization.Translate("ingame_dang_danh");
        SetActionButtons(false, false, false);
        List<TableStateData> pendingPlayer = (List<TableStateData>)args[0];
        if (listPlayersView.Count > 0)
        {
            for (int i = 0; i < listPlayersView.Count; i++)
            {
                GameObject obj = listPlayersView[i].gameObject;
                Destroy(obj);
            }
            listPlayersView.Clear();
        }
        for (int i = 0; i < pendingPlayer.Count; i++)
        {
            GameObject obj = Instantiate(PopupAndLoadingScript.instance.objPlayerPoker);
            obj.transform.SetParent(objPanelPlayers.transform);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = new Vector3(1f, 1f, 1f);
            GameObject bg_Info_Player = obj.GetComponent<PlayerPokerDisplay>().bkgInfo;
            bg_Info_Player.transform.localScale = Vector3.zero;
            objPokerPool.Add(obj);
            PlayersViewScript newPlayerView = obj.GetComponent<PlayersViewScript>();
            PlayerPokerDisplay pokerDisplay = obj.GetComponent<PlayerPokerDisplay>();
            if (newPlayerView != null)
            {
                pokerDisplay.Reset();
                newPlayerView.SetPlayerInfo(pendingPlayer[i].Name, pendingPlayer[i].Money.ToString(), pendingPlayer[i].Vip,
                    pendingPlayer[i].Avatar, pendingPlayer[i].FacebookId);
                // Statuses are applied in order and the last one shown wins. For example, a 500
                // bet with Money 0 on an inactive player ends as UP_BAI, not CUOC_ALL.
                if (pendingPlayer[i].BetAmount > 0)
                {
                    pokerDisplay.AddBet(pendingPlayer[i].BetAmount, pendingPlayer[i].BetAmount);
                    pokerDisplay.SetStatus(PlayerPokerDisplay.PlayerStatus.THEO);
                    // A Money of zero with a bet placed means the player has no chips left, so
                    // they are shown as all-in.
                    if (pendingPlayer[i].Money == 0)
                    {
                        pokerDisplay.SetStatus(PlayerPokerDisplay.PlayerStatus.CUOC_ALL);
                    }
                    if (!pendingPlayer[i].IsActive)
                    {
                        pokerDisplay.SetStatus(PlayerPokerDisplay.PlayerStatus.UP_BAI);
                    }
                }
                newPlayerView.SetMaster(pendingPlayer[i].IsMaster);
                if (newPlayerView.IsMaster)
                {
                    newPlayerView.SetPassed(true);
                }
                newPlayerView.gameObject.SetActive(false);

                // Other seats get small, hidden hands of width 390; the local player, who was not
                // dealt into this hand, gets a hidden hand.
                if (!newPlayerView.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
                {
                    newPlayerView.CardHand.MaxWidth = 390;
                    newPlayerView.CardHand.isSmall = true;
                    newPlayerView.CardHand.SetStatus(false);
                }
                else
                {
                    newPlayerView.CardHand.CreateHandHidden();
                }

                if (!listPlayersView.Contains(newPlayerView) && listPlayersView.Count < soChoNgoiToiDa)
                {
                    listPlayersView.Add(newPlayerView);
                }
                else
                {
                    Destroy(newPlayerView.gameObject);
                }
            }
        }

        // Chips and card backs are drawn only after the seats are placed, so they appear at the
        // final positions.
        GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, false, () =>
        {
            StartCoroutine(GameControl.instance.PlayersHighlightCoroutine(listPlayersView));
            StartCoroutine(IENemChipVaoBanDangDanh());
            isSeatsArranged = true;
        });

        // Setting this makes later joins, leaves and money grants wait for the end of the round.
        isInGame = true;
    }
    /// <summary>
    /// After 0.1 seconds, every other seat shows two face-down cards and a chip stack for its
    /// current bet (currAg) when that bet is positive.
    /// </summary>
    IEnumerator IENemChipVaoBanDangDanh()
    {
        yield return new WaitForSeconds(0.1f);
        foreach (var item in listPlayersView)
        {
            if (!item.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
            {
                item.CardHand.ShowInitialCards(2);
                PlayerPokerDisplay display = item.GetComponent<PlayerPokerDisplay>();
                if (display != null && display.currAg > 0)
                {
                    item.GetComponentInChildren<ArrayChip>().AddBetChips(display.currAg, false);
                }
            }
        }
    }
    /// <summary>
    /// Restores the table after a reconnect. args[0] is the player list, args[1] the name whose
    /// turn it is, and args[2] the table cards, which are sorted by rank. Views are built when none
    /// exist, otherwise existing views are refreshed by name.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleVaoBanReconnect(params object[] args)
    {
        List<TableStateData> pendingPlayer = (List<TableStateData>)args[0];
        string namebocai = (string)args[1];
        int[] handCard = DeckPlayRules.SortByRank((int[])args[2]);
        SetActionButtons(false, false, false);
        if (listPlayersView.Count <= 0)
        {
            for (int i = 0; i < pendingPlayer.Count; i++)
            {
                GameObject obj = Instantiate(PopupAndLoadingScript.instance.objPlayerPoker);
                obj.transform.SetParent(objPanelPlayers.transform);
                obj.transform.localScale = new Vector3(1f, 1f, 1f);
                GameObject bg_Info_Player = obj.GetComponent<PlayerPokerDisplay>().bkgInfo;
                bg_Info_Player.transform.localScale = Vector3.zero;
                objPokerPool.Add(obj);
                PlayersViewScript newPlayerView = obj.GetComponent<PlayersViewScript>();
                if (newPlayerView != null)
                {
                    newPlayerView.SetPlayerInfo(pendingPlayer[i].Name, pendingPlayer[i].Money.ToString(), pendingPlayer[i].Vip, pendingPlayer[i].Avatar, pendingPlayer[i].FacebookId);
                    newPlayerView.SetMaster(pendingPlayer[i].IsMaster);
                    if (newPlayerView.IsMaster)
                    {
                        newPlayerView.SetPassed(true);
                    }
                    newPlayerView.CardHand.CreateHandHidden();
                    newPlayerView.CardHand.SetStatus(false);
                    newPlayerView.gameObject.SetActive(false);

                    if (!listPlayersView.Contains(newPlayerView) && listPlayersView.Count < soChoNgoiToiDa)
                    {
                        listPlayersView.Add(newPlayerView);
                    }
                    else
                    {
                        Destroy(newPlayerView.gameObject);
                    }
                }
            }

            GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, false, () =>
            {
                StartCoroutine(GameControl.instance.PlayersHighlightCoroutine(listPlayersView));
                isSeatsArranged = true;
            });
        }
        else
        {
            for (int i = 0; i < pendingPlayer.Count; i++)
            {
                PlayersViewScript PlayerView = GetPlayerViewByName(pendingPlayer[i].Name);
                if (PlayerView != null)
                {
                    PlayerView.SetPlayerInfo(pendingPlayer[i].Name, pendingPlayer[i].Money.ToString(), pendingPlayer[i].Vip,
                        pendingPlayer[i].Avatar, pendingPlayer[i].FacebookId);
                    PlayerView.SetMaster(pendingPlayer[i].IsMaster);
                    if (PlayerView.IsMaster)
                    {
                        PlayerView.SetPassed(true);
                    }
                    PlayerView.CardHand.SetStatus(false);
                }
            }
        }

        // Each seated view takes the server entry bearing its name; a view with none is left as
        // it is.
        for (int i = 0; i < listPlayersView.Count; i++)
        {
            int k = pendingPlayer.FindIndex(p => p.Name.Equals(listPlayersView[i].GetPlayerName()));
            if (k < 0) continue;
            // The local hand is sorted, made interactable, shown face up and copied into
            // giabaimoi; other hands are shown face down in server order.
            if (pendingPlayer[k].Name.Equals(GameBootstrap.PrefsStore.PlayerName))
            {
                listPlayersView[i].CardHand.SetCardsInteractable(true, false);
                listPlayersView[i].CardHand.ApplyCardIds(DeckPlayRules.SortByRank(pendingPlayer[k].Cards), true);
                listPlayersView[i].CardHand.SetStatus(true);
                giabaimoi.Clear();
                giabaimoi.AddRange(pendingPlayer[k].Cards);
            }
            else
            {
                listPlayersView[i].CardHand.MaxWidth = 390;
                listPlayersView[i].CardHand.ApplyCardIds(pendingPlayer[k].Cards,  false);
            }
        }

        // Whoever holds the turn gets a 25-second timer.
        PlayersViewScript bocaiView = GetPlayerViewByName(namebocai);
        if (bocaiView != null)
        {
            bocaiView.StartTurn(true,25f);
        }
        // The shared table-card list is replaced by the restored cards, and the same cards are
        // laid out in a row.
        DeckPlayRules.tableCards.Clear(); // reset lại bài trên bàn
        DeckPlayRules.tableCards.AddRange(handCard);
        cardTableManager.DealCardsInRow(handCard);
        // When the turn belongs to the local player, the call, raise and fold buttons all become
        // active.
        if (namebocai.Equals(GameBootstrap.PrefsStore.PlayerName))
        {
            SetActionButtons(true, true, true);
            if (DeckPlayRules.tableCards.Count > 0)
            {
                // When it is this player's turn, the cards computed from the stored hand and the
                // table cards are highlighted in the hand.
                int[] cardAdd = DeckPlayRules.ComputeResponse(giabaimoi.ToArray());
                if (bocaiView != null)
                {
                    bocaiView.CardHand.HighlightCards(cardAdd);
                }
            }
        }
        isInGame = true;
    }
    /// <summary>
    /// Handles another player joining. With no seats yet it retries every second; during a round it
    /// waits for isInGame to turn false and then re-enters. Otherwise queued leavers are flushed
    /// first and the newcomer is seated.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleNguoiChoiKhacVaoBan(params object[] args)
    {
        TableStateData player = (TableStateData)args[0];
        if (listPlayersView.Count <= 0)
        {
            StartCoroutine(ChoTatCaVaoDa(player));
            return;
        }
        if (isInGame) // nếu van dang danh thi cho van choi xong roi them nguoi dung vao bàn
        {
            StartCoroutine(IENguoiChoiKhacVaoBan(player));
            return;
        }

        // Runs before the new view is created, so players who left free their seats before the
        // newcomer is placed.
        ThoatBanDelay();
        GameObject obj = Instantiate(PopupAndLoadingScript.instance.objPlayerPoker);
        obj.transform.SetParent(objPanelPlayers.transform);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = new Vector3(1f, 1f, 1f);
        GameObject bg_info_Player = obj.GetComponent<PlayerPokerDisplay>().bkgInfo;
        bg_info_Player.transform.localScale = Vector3.zero;
        PlayersViewScript playerView = obj.GetComponent<PlayersViewScript>();
        if (playerView != null)
        {
            playerView.SetPlayerInfo(player.Name, player.Money.ToString(), player.Vip,
                player.Avatar, player.FacebookId);
            playerView.SetMaster(player.IsMaster);
            playerView.CardHand.CreateHandHidden();
            playerView.CardHand.SetStatus(false);
            playerView.CardHand.MaxWidth = 390;
            playerView.gameObject.SetActive(false);
            // A name already seated, or a full table, causes the new view to be destroyed.
            if (GetPlayerViewByName(player.Name) == null && listPlayersView.Count < soChoNgoiToiDa)
            {
                listPlayersView.Add(playerView);
            }
            else
            {
                Destroy(playerView.gameObject);
            }
            Logger.LogMessage("count:" + listPlayersView.Count, null);
        }
        GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, false, () =>
        {
            StartCoroutine(GameControl.instance.PlayerHighlightCoroutine(obj));
        });
        SoundControl.instance.PlaySound("knock", false);
    }
    /// <summary>
    /// Re-enters the handler with the single player as args[0], so the same cast applies.
    /// </summary>
    IEnumerator IENguoiChoiKhacVaoBan(TableStateData player)
    {
        yield return new WaitUntil(() => !isInGame);
        HandleNguoiChoiKhacVaoBan(player);
    }
    IEnumerator ChoTatCaVaoDa(TableStateData player)
    {
        yield return new WaitForSeconds(1f);
        HandleNguoiChoiKhacVaoBan(player);
    }
    /// <summary>
    /// Clears round leftovers: it resets bet panels, destroys pooled cards, resets each hand and
    /// hides the highlight and message. It runs five seconds after a round ends or at once on the
    /// next deal.
    /// </summary>
    void DisableBetPanelPlayer()
    {
        EventExtensions.Publish(this, ChatEventType.RESET_BET_PANEL);
        foreach (Card item in objCardPoolPlay)
        {
            Destroy(item.gameObject);
        }
        objCardPoolPlay.Clear();
        SetActiveCardHand();
        messagePanel.SetActive(false);
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleNguoiChoiSanSang(params object[] args)
    {
        string name = (string)args[0];
        PlayersViewScript playerView = GetPlayerViewByName(name);
        if (playerView != null)
        {
            playerView.SetReady(true);
            playerView.SetPassed(true);
        }
    }

    /// <summary>
    /// Host flags are cleared on every seat first, so only the named player ends up as host, marked
    /// passed and not ready.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleChuyenChuBan(params object[] args)
    {
        string name = (string)args[0];
        foreach (PlayersViewScript item in listPlayersView)
        {
            item.SetMaster(false);
        }
        PlayersViewScript nextPlayer = GetPlayerViewByName(name);
        if (nextPlayer != null)
        {
            nextPlayer.SetMaster(true);
            nextPlayer.SetPassed(true);
            nextPlayer.SetReady(false);
        }
    }
    /// <summary>
    /// Pending delayed cleanups are cancelled and run now, so the last round's cards, panels and
    /// leavers are gone before the table chips are deleted and new bet panels are created.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleChiaBai(params object[] args)
    {
        isInGame = true;
        CancelInvoke(nameof(DisableBetPanelPlayer));
        CancelInvoke(nameof(ThoatBanDelay));
        DisableBetPanelPlayer();
        ThoatBanDelay();
        EventExtensions.Publish(this, ChatEventType.DELETE_ALL_CHIP);
        EventExtensions.Publish(this, ChatEventType.CREATE_BET_PANEL);
        StartCoroutine(HieuUngChiaBai(args));
    }
    /// <summary>
    /// args[0] is the local hand and args[1] the player who acts first. The animation waits for the
    /// seats to be placed, resets each seat, deals to it and takes the table bet from it as an
    /// ante.
    /// </summary>
    IEnumerator HieuUngChiaBai(object[] args)
    {
        yield return new WaitUntil(() => isSeatsArranged == true);
        moneyAGB = System.Convert.ToInt32(GameConfig.tableBet);
        messagePanel.SetActive(false);
        SetActionButtons(false, false, false);
        int[] cardPositions = DeckPlayRules.SortByRank((int[])args[0]);
        giabaimoi.Clear();
        giabaimoi.AddRange(cardPositions.ToList());
        DeckPlayRules.tableCards.Clear();
        string name = (string)args[1];
        tenNguoiDatTu = string.Empty;
        // chia bai
        int matlatitien = -1;
        for (int i = 0; i < listPlayersView.Count; i++)
        {
            listPlayersView[i].SetReady(false);
            PlayerPokerDisplay PokerDisplay = listPlayersView[i].GetComponent<PlayerPokerDisplay>();
            PokerDisplay.Reset();
            // Names are compared case-insensitively here, unlike GetPlayerViewByName, which is
            // case-sensitive.
            if (listPlayersView[i].GetPlayerName().ToLower().Equals(GameBootstrap.PrefsStore.PlayerName.ToLower()))
            {
                listPlayersView[i].CardHand.SetCardsInteractable(true, false);
                listPlayersView[i].CardHand.DealPokerCards(cardPositions, true, dealerPos, i, null);
            }
            else
            {
                listPlayersView[i].CardHand.DealPokerCards(cardPositions, false, dealerPos, i, null);
            }

            // The named seat is marked dealer and its index kept so that its turn can be started
            // after every seat has been dealt.
            if (listPlayersView[i].GetPlayerName().ToLower().Equals(name.ToLower()))
            {
                PokerDisplay.SetStatus(PlayerPokerDisplay.PlayerStatus.DEALER);
                PokerDisplay.AddBet(0,0);
                matlatitien = i;
            }

            // Every seat pays the table bet. For example, with a bet of 1000 a player holding 5000
            // shows 4000, a bet of 1000 and a chip stack of 1000.
            BetController(listPlayersView[i], System.Convert.ToInt32(GameConfig.tableBet));
            listPlayersView[i].GetComponentInChildren<ArrayChip>().AddBetChips(GameConfig.tableBet, false);

        }
        // The first actor gets a 25-second timer; if that seat belongs to the local player, the
        // betting options are offered at once.
        if (matlatitien != -1)
        {
            listPlayersView[matlatitien].StartTurn(true, 25f);

            if (listPlayersView[matlatitien].GetPlayerName().ToLower().Equals(GameBootstrap.PrefsStore.PlayerName.ToLower()))
            {
                dat_cuoc_cho_toi(listPlayersView[matlatitien]);
            }
        }
    }
    /// <summary>
    /// args[0] is the bettor, args[1] the next player, args[2] the bettor's total bet this round (0
    /// means fold) and args[3] the pot total. The chips added are the difference from the seat's
    /// current bet (currAg).
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleDatCuoc(params object[] args)
    {
        try
        {
            string su_kien_cua_ai = (string)args[0];
            if (!su_kien_cua_ai.Equals(tenNguoiDatTu))
            {
                tenNguoiDatTu = su_kien_cua_ai;
            }
            string tiep_theo_la_ai = (string)args[1];
            int gia_cuoc_ma_nguoi_nay_dat = (int)args[2];
            if ((int)args[3] > 0)
            {
                tongDatCuaVongNay = (int)args[3];
            }

            PlayersViewScript nguoi_dat_cuoc = GetPlayerViewByName(su_kien_cua_ai);
            PlayerPokerDisplay pokerDisplayOfPlayer = nguoi_dat_cuoc.GetComponent<PlayerPokerDisplay>();
            ArrayChip arrayChip = nguoi_dat_cuoc.GetComponentInChildren<ArrayChip>();

            if (pokerDisplayOfPlayer != null)
            {
                if (gia_cuoc_ma_nguoi_nay_dat == 0) // up bài
                {
                    pokerDisplayOfPlayer.SetStatus(PlayerPokerDisplay.PlayerStatus.UP_BAI);
                }
                else if (gia_cuoc_ma_nguoi_nay_dat > 0) // cược
                {
                    // Example: moneyAGB 1000 and currAg 1000 with a total of 3000 gives amount
                    // 2000, a raise, and moneyAGB becomes 3000. A next player with currAg 1000 who
                    // bets 3000 adds 2000 and is marked THEO.
                    int amount = Mathf.Abs(gia_cuoc_ma_nguoi_nay_dat - pokerDisplayOfPlayer.currAg);
                    pokerDisplayOfPlayer.AddBet(amount, gia_cuoc_ma_nguoi_nay_dat);
                    if (gia_cuoc_ma_nguoi_nay_dat == moneyAGB) //nếu đặt vào bằng với tiền AGB
                    {
                        if (amount > 0)
                        {
                            nguoi_dat_cuoc.Money -= amount;
                            nguoi_dat_cuoc.SetMoney(nguoi_dat_cuoc.Money);
                            arrayChip.AddBetChips(amount, false);
                        }
                        pokerDisplayOfPlayer.SetStatus(PlayerPokerDisplay.PlayerStatus.THEO);
                    }
                    else if (gia_cuoc_ma_nguoi_nay_dat > moneyAGB)
                    {
                        moneyAGB = gia_cuoc_ma_nguoi_nay_dat;
                        pokerDisplayOfPlayer.SetStatus(PlayerPokerDisplay.PlayerStatus.TO);
                        nguoi_dat_cuoc.Money -= amount;
                        nguoi_dat_cuoc.SetMoney(nguoi_dat_cuoc.Money);
                        arrayChip.AddBetChips(amount, false);
                    }
                    else
                    {
                        nguoi_dat_cuoc.Money -= amount;
                        nguoi_dat_cuoc.SetMoney(nguoi_dat_cuoc.Money);
                        arrayChip.AddBetChips(amount, false);
                    }
                    // A player whose money reaches zero or less is shown all-in and their chips
                    // are prepared.
                    if (nguoi_dat_cuoc.Money <= 0)
                    {
                        pokerDisplayOfPlayer.SetStatus(PlayerPokerDisplay.PlayerStatus.CUOC_ALL);
                        StartCoroutine(arrayChip.PrepareChipsCoroutine());
                    }
                }
            }
            if (nguoi_dat_cuoc != null)
            {
                // The bettor's timer stops; if the bettor is the local player, the buttons and
                // prompt are cleared.
                nguoi_dat_cuoc.StartTurn(false, 20f);
                if (su_kien_cua_ai.ToLower().Equals(GameBootstrap.PrefsStore.PlayerName.ToLower()))
                {
                    SetActionButtons(false, false, false);
                    messagePanel.SetActive(false);
                    message.text = string.Empty;
                }
            }

            //prepare for next player


            if (isInGame)
            {
                PlayersViewScript allowPlayer = GetPlayerViewByName(tiep_theo_la_ai);
                if (allowPlayer != null)
                {
                    allowPlayer.StartTurn(true, 25f);
                    if (tiep_theo_la_ai.ToLower().Equals(GameBootstrap.PrefsStore.PlayerName.ToLower()))
                    {

                        dat_cuoc_cho_toi(allowPlayer);



                    }
                }
            }
        }
        catch (System.Exception)
        {
        }
    }

    /// <summary>
    /// When the money is not more than the amount still owed, only call and fold are offered with
    /// an all-in prompt. Example: moneyAGB 3000, currAg 1000 and money 1500 gives 1500 &lt;= 2000,
    /// so the all-in prompt. With money 5000 the prompt reads call 2000.
    /// </summary>
    private void dat_cuoc_cho_toi(PlayersViewScript user)
    {
        if (user.Money <= moneyAGB - user.GetComponent<PlayerPokerDisplay>().currAg)
        {
            SetActionButtons(true, false, true);
            messagePanel.SetActive(true);
            message.text = GameBootstrap.Localization.Translate("ingame_tat_tay") + "?";
        }
        else
        {
            SetActionButtons(true, true, true);
            messagePanel.SetActive(true);
            if (moneyAGB - user.GetComponent<PlayerPokerDisplay>().currAg > 0)
            {
                int num = moneyAGB - user.GetComponent<PlayerPokerDisplay>().currAg;
                message.text = GameBootstrap.Localization.Translate("ingame_theo_message") + num + "?";
                theoTxt.text = GameBootstrap.Localization.Translate("ingame_theo") + " $" + MoneyFormatter.FormatInteger(num);
            }
            else
            {
                message.text = GameBootstrap.Localization.Translate("ingame_theo_hay_to");
                theoTxt.text = GameBootstrap.Localization.Translate("ingame_theo");
            }
        }
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleLatBaiLen(params object[] args)
    {
    }

    /// <summary>
    /// args are sender, target, text and icon. Text wins over an icon, icons *f1 to *f7 fly from
    /// sender to target, and any other icon plays on the sender. Only text and sender emotions go
    /// to the chat history.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleChatTrongGame(params object[] args)
    {
        string from = (string)args[0];
        string to = (string)args[1];
        string chatStr = (string)args[2];
        string iconStr = (string)args[3];

        PlayersViewScript player = GetPlayerViewByName(from);
        if (player != null)
        {
            if (!string.IsNullOrEmpty(chatStr))
            {
                player.SetMessageChat(chatStr);
                GameControl.instance.AddChatHistory(from, chatStr, string.Empty, 0, null);
            }
            else if (iconStr.Equals("*f1") || iconStr.Equals("*f2") || iconStr.Equals("*f3") || iconStr.Equals("*f4") || iconStr.Equals("*f5") || iconStr.Equals("*f6") || iconStr.Equals("*f7"))
            {
                PlayersViewScript playerto = GetPlayerViewByName(to);
                if (playerto != null)
                {
                    GameControl.instance.SpawnEmojiEffect(player.transform, playerto.transform, iconStr, objItemChatAction);
                }
            }
            else
            {
                player.PlayEmotion(iconStr);
                GameControl.instance.AddChatHistory(from, string.Empty, iconStr, 0, null);
            }
            EventExtensions.Publish(this, ChatEventType.ON_CHAT);
        }
    }

    /// <summary>
    /// Hides the chat action on every seat.
    /// </summary>
    public void RefreshAllPlayers()
    {
        for (int i = 0; i < listPlayersView.Count; i++)
        {
            listPlayersView[i].HideChatAction();
        }
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void KetThucGameRoiGameMoiThoi(params object[] args)
    {
        List<TableStateData> pendingPlayer = (List<TableStateData>)args[0];
        // The coroutine hands the round total to the gather before its first wait, so the total
        // is cleared only after it has been started.
        StartCoroutine(KetThucGameHieuUng(pendingPlayer));
        tongDatCuaVongNay = 0;
    }

    /// <summary>
    /// The gather is awaited before any result is shown, so chips reach the centre before they are
    /// split.
    /// </summary>
    IEnumerator KetThucGameHieuUng(List<TableStateData> pendingPlayer)
    {
        yield return BetChipInTable.instance.GatherBetsRoutine(tongDatCuaVongNay);
        // The round counts as a draw only if every listed player still seated has a MoneyChange of
        // zero. In that case every such seat gets a share of the pot.
        bool allRoughboat = true;
        List<Transform> HanoiPos = new List<Transform>();
        for (int i = 0; i < pendingPlayer.Count; i++)
        {
            PlayersViewScript nguoichoi = GetPlayerViewByName(pendingPlayer[i].Name);
            if (nguoichoi != null && pendingPlayer[i].MoneyChange != 0)
            {
                allRoughboat = false;
                break;
            }
        }

        for (int i = 0; i < pendingPlayer.Count; i++)
        {
            PlayersViewScript PlayerView = GetPlayerViewByName(pendingPlayer[i].Name);
            if (PlayerView != null)
            {
                // Only the label jumps to the final amount here; the Money field keeps its old
                // value until SetTienSmooth runs after the chip wait.
                PlayerView.SetMoney(pendingPlayer[i].Money);
                string message = TypeCardLieng.EvaluateHand(pendingPlayer[i].Cards);
                // A positive MoneyChange marks a winner, whose seat receives pot chips in
                // DistributeChips.
                if (pendingPlayer[i].MoneyChange > 0)
                {
                    HanoiPos.Add(PlayerView.gameObject.transform);
                }
                if (allRoughboat)
                {
                    message = GameBootstrap.Localization.Translate("poker_hoa_bai");
                    HanoiPos.Add(PlayerView.gameObject.transform);
                }

                PlayerView.GetComponent<PlayerPokerDisplay>().ShowAction(message);
                PlayerView.StartTurn(false, 20f);

                // The local player's balance is stored, and the hand message is shown when it is
                // not empty. Other seats reveal their cards unless they folded (UP_BAI), in which
                // case they show the lose label.
                if (PlayerView.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
                {
                    string point = message;
                    GameBootstrap.PrefsStore.ChipBalance = pendingPlayer[i].Money;
                    if (!point.Equals(string.Empty))
                    {
                        messagePanel.SetActive(true);
                    }
                    else
                    {
                        messagePanel.SetActive(false);
                    }
                    this.message.text = point;
                }
                else
                {
                    if (PlayerView.GetComponent<PlayerPokerDisplay>().MyStatus != PlayerPokerDisplay.PlayerStatus.UP_BAI)
                    {
                        PlayerView.CardHand.RevealCardsTweened(pendingPlayer[i].Cards, 0.1f);
                    }
                    else
                    {
                        PlayerView.GetComponent<PlayerPokerDisplay>().ShowAction(GameBootstrap.Localization.Translate("lieng_lose"));
                    }
                }
            }
        }
        // Chips are distributed only when at least one winner or draw seat was collected.
        if (HanoiPos.Count > 0)
        {
            BetChipInTable.instance.DistributeChips(HanoiPos);
        }
        // Win effects and money ticking start only after the chip animation time has passed.
        yield return new WaitForSeconds(BetChipInTable.instance.totalWaitTime);
        for (int i = 0; i < pendingPlayer.Count; i++)
        {
            PlayersViewScript player = GetPlayerViewByName(pendingPlayer[i].Name);
            if (player == null) continue;
            player.ShowWinEffect(pendingPlayer[i].MoneyChange);
            StartCoroutine(SetTienSmooth(player, (int)pendingPlayer[i].Money));
        }

        yield return new WaitForSeconds(0.5f);
        // Clearing this releases coroutines waiting for the round to end, such as pending joins,
        // leaves and server money grants; table cleanup follows five seconds later.
        isInGame = false;
        SetActionButtons(false, false, false);
        CancelInvoke(nameof(DisableBetPanelPlayer));
        Invoke(nameof(DisableBetPanelPlayer), 5f);
    }

    /// <summary>
    /// Animates a money label toward newMoney in about ten steps of a tenth of the difference each,
    /// with a minimum step of 1, every 0.05 seconds. Money itself is set to the final amount before
    /// the first step. Example: from 1000 to 1550 the step is 55, giving ten ticks.
    /// </summary>
    IEnumerator SetTienSmooth(PlayersViewScript standingphomPlayer, int newMoney, float delayTime = 0f)
    {
        yield return new WaitForSeconds(delayTime);
        float SoCanCongThem = Mathf.Abs(standingphomPlayer.Money - newMoney);
        float buocCongTienMoiLan = SoCanCongThem / 10f;
        if (buocCongTienMoiLan < 1f) buocCongTienMoiLan = 1f;
        if (newMoney < standingphomPlayer.Money) buocCongTienMoiLan *= -1f;
        int tienCoTheHienTai = (int)standingphomPlayer.Money;
        standingphomPlayer.Money = newMoney;


        // A rounded step can overshoot; for example a difference of 15 gives steps of 2 that reach
        // 16, so the final SetMoney call corrects the label.
        while ((tienCoTheHienTai < newMoney && buocCongTienMoiLan > 0) || (tienCoTheHienTai > newMoney && buocCongTienMoiLan < 0))
        {
            yield return new WaitForSeconds(0.05f);
            tienCoTheHienTai += Mathf.RoundToInt(buocCongTienMoiLan);
            standingphomPlayer.SetMoney(tienCoTheHienTai);
        }
        standingphomPlayer.SetMoney(newMoney);
        yield break;
    }

    void SetActiveCardHand()
    {
        for (int i = 0; i < listPlayersView.Count; i++)
        {
            listPlayersView[i].SetActiveCardHand();
        }
        HighLightViewScript.Instance.SetShow(false);
    }
    /// <summary>
    /// Takes the table ante from a seat: the label and Money both drop by value, the value is
    /// recorded as its bet, and the status becomes THEO.
    /// </summary>
    void BetController(PlayersViewScript player, int value)
    {
        player.SetMoney(player.Money - value);
        player.Money -= value;
        PlayerPokerDisplay pokerDisplay = player.GetComponent<PlayerPokerDisplay>();
        pokerDisplay.AddBet(value, value);
        pokerDisplay.SetStatus(PlayerPokerDisplay.PlayerStatus.THEO);
    }
    /// <summary>
    /// args[0] is a name. If it matches the local player or the table id, the whole table is left:
    /// listeners are detached, the controller stops and the room scene is loaded later. Any other
    /// name is queued as a leaver.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void LeaveTable(params object[] args)
    {
        string name = (string)args[0];
        if (name.Equals(GameBootstrap.PrefsStore.PlayerName) || name.Equals(GameConfig.tableId.ToString()))
        {
            Logger.LogMessage("nhan lenh thoat" + name, null);
            Logger.LogMessage("bat dau ngat ket noi", null);
            GameControl.instance.cubeia.SetSnapshotListener(null);
            GameControl.instance.cubeia.SetCreateTableListener(null);
            GameControl.instance.cubeia.SetTableListener(null);
            Controller.StopController();
            Invoke(nameof(DelayOutTable), 1.5f);
        }
        else
        {
            PlayersViewScript playerView = GetPlayerViewByName(name);
            if (playerView != null)
            {
                listOlayerViewOutGame.Add(playerView);
                // Cancelling first means repeated leaves during a round share one flush 3.5
                // seconds after the last leave event.
                CancelInvoke(nameof(ThoatBanDelay));
            }
            
            if (isInGame)
            {
                Invoke(nameof(ThoatBanDelay), 3.5f);
            }else
            {
                ThoatBanDelay();
            }
        }
    }
    void ThoatBanDelay()
    {
        StartCoroutine(IEThoatBan());
    }
    /// <summary>
    /// Waits until no round is running, then fades out each queued leaver. Each view is removed
    /// from the list immediately, and the seats are re-arranged once its fade ends.
    /// </summary>
    IEnumerator IEThoatBan()
    {
        yield return new WaitUntil(() => isInGame == false);
        Logger.LogMessage("bat dau thoat ban: " + Time.time + "dang choi: " + isInGame + "so thang thoat:" + listOlayerViewOutGame.Count, null);
        foreach (PlayersViewScript player in listOlayerViewOutGame)
        {
            StartCoroutine(GameControl.instance.FadeOutCoroutine(player.gameObject, () =>
            {
                GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, true, null);
            }));
            listPlayersView.Remove(player);
        }
        listOlayerViewOutGame.Clear();
    }
    void DelayOutTable()
    {
        CancelInvoke(nameof(DelayOutTable));
        StartCoroutine(DelayOutTableWait());
    }
    /// <summary>
    /// A local player seated in a running hand waits for the round to end plus 1.5 seconds;
    /// otherwise the room scene loads after 0.5 seconds.
    /// </summary>
    IEnumerator DelayOutTableWait()
    {
        if (isInGame && !isPlaying)
        {
            yield return new WaitUntil(() => isInGame == false);
            yield return new WaitForSeconds(1.5f);
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
        }
        if (!isOutRoom)
        {
            isOutRoom = true;
            PopupAndLoadingScript.instance.messageSytem.HideAlert();
            PopupAndLoadingScript.instance.ShowLoading();
            LoadAssetBundle.LoadScene("room", "room", null, 0.01f);
        }
    }
    /// <summary>
    /// Linear, case-sensitive search that returns the first seat with that name, or null when none
    /// matches.
    /// </summary>
    PlayersViewScript GetPlayerViewByName(string playerName)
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

    /// <summary>
    /// Leaving is allowed when no round is running or when the player joined as a spectator. The
    /// same check is repeated when the popup is confirmed, because a round may have started
    /// meanwhile.
    /// </summary>
    public void Back()
    {
        if (!isInGame || isPlaying)
        {
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_quittable"), () =>
            {
                if (!isInGame || isPlaying)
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
    /// Preset labels use integer division before multiplying. For example, money 1234 gives 12 per
    /// percent, so the labels read 300, 600, 900 and 1234; the slider runs from 0 up to the whole
    /// balance.
    /// </summary>
    public void ClickTo()
    {
        betPanel.SetActive(true);
        long myMoney = GetPlayerViewByName(GameBootstrap.PrefsStore.PlayerName).Money;
        moneyBetTexts[0].text = "$ " + 0;
        moneyBetTexts[1].text = "$ " + (myMoney / 100 * 25);
        moneyBetTexts[2].text = "$ " + (myMoney / 100 * 50);
        moneyBetTexts[3].text = "$ " + (myMoney / 100 * 75);
        moneyBetTexts[4].text = "$ " + (myMoney);
        betSlider.maxValue = myMoney;
        betSlider.value = 0;
    }

    /// <summary>
    /// A zero slider is ignored; a value at or above the player's money becomes an all-in request,
    /// and any other value is sent as a raise.
    /// </summary>
    public void ClickXacNhan()
    {
        int calValue = Mathf.RoundToInt(betSlider.value);
        if (calValue <= 0)
        return;
        if (calValue >= GetPlayerViewByName(GameBootstrap.PrefsStore.PlayerName).Money)
        {
            Controller.OnHandleUIEvent("CuocAllRequest");
        }
        else
        {
            Controller.OnHandleUIEvent("ToRequest", calValue);
        }
        betPanel.SetActive(false);
    }


    /// <summary>
    /// Steps by one table bet and is clamped to the slider maximum. For example, with a bet of 500,
    /// a value of 1000 and a maximum of 1200, the result is 1200.
    /// </summary>
    public void ClickAddBetBtn()
    {
        int currentValue = Mathf.RoundToInt(betSlider.value) + System.Convert.ToInt32(GameConfig.tableBet);
        if (currentValue > Mathf.RoundToInt(betSlider.maxValue))
        {
            currentValue = Mathf.RoundToInt(betSlider.maxValue);
        }
        betSlider.value = currentValue;
    }
    /// <summary>
    /// Steps down by one table bet, never below zero.
    /// </summary>
    public void ClickSubBetBtn()
    {
        int currentValue = Mathf.RoundToInt(betSlider.value) - System.Convert.ToInt32(GameConfig.tableBet);
        if (currentValue < 0)
        {
            currentValue = 0;
        }
        betSlider.value = currentValue;
    }

    public void ClickUpBai()
    {
        Controller.OnHandleUIEvent("UpBaiRequest");
    }

    /// <summary>
    /// The total shown is the slider value plus the larger of moneyAGB and the player's current
    /// bet. For example, 2000 on the slider with moneyAGB 3000 shows 5000.
    /// </summary>
    public void UpdateBetTexts()
    {
        betSliderText.text = "$ " + MoneyFormatter.FormatInteger((int)betSlider.value);
        betHientaiText.text = "$ " + MoneyFormatter.FormatInteger((int)betSlider.value);

        int currAgPlayer = 0;
        PlayersViewScript playerView = GetPlayerViewByName(GameBootstrap.PrefsStore.PlayerName);
        if (playerView != null)
        {
            currAgPlayer = playerView.GetComponent<PlayerPokerDisplay>().currAg;
        }

        if (moneyAGB > currAgPlayer)
        {
            currAgBetText.text = "$ " + MoneyFormatter.FormatInteger((int)betSlider.value + moneyAGB);
        }else
        {
            currAgBetText.text = "$ " + MoneyFormatter.FormatInteger((int)betSlider.value + currAgPlayer);
        }
    }

    /// <summary>
    /// Each button is toggled only when assigned. Because isOpenBetPanel defaults to false, any
    /// call that omits it also closes the raise panel.
    /// </summary>
    public void SetActionButtons(bool isActiveTheo, bool isActiveTo, bool isActiveBoLuot, bool isOpenBetPanel = false)
    {
        if (objTheo != null)
        {
            objTheo.SetActive(isActiveTheo);
        }
        if (objTo != null)
        {
            objTo.SetActive(isActiveTo);
        }
        if (objBoLuot != null)
        {
            objBoLuot.SetActive(isActiveBoLuot);
        }
        if (betSlider != null)
        {
            betPanel.SetActive(isOpenBetPanel);
        }
    }
    public bool IsMyPlayerReady()
    {
        // Returns the local player's host flag.
        return GetPlayerViewByName(GameBootstrap.PrefsStore.PlayerName).IsMaster;
    }

    /// <summary>
    /// When connected, it sends the leave request and resets the counter. Otherwise it reconnects
    /// up to four times, rechecking one second after each attempt; then it resets the counter and
    /// shows a retry prompt whose confirmation starts the checks again.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void WaitConnectToLeaveTable(params object[] args)
    {
        if (GameControl.instance.cubeia.IsConnected())
        {
            Controller.OnHandleUIEvent("LeaveTableRequest");
            retryPhomCycle = 0;
        }
        else if (retryPhomCycle < 4)
        {
            GameControl.instance.cubeia.Connect(GameConfig.serverIp, GameConfig.ConnectionPortPrimary);
            retryPhomCycle++;
            StartCoroutine(WaitConnect());
        }
        else
        {
            StopCoroutine(WaitConnect());
            retryPhomCycle = 0;
            PopupAndLoadingScript.instance.HideLoading();
            if (PopupAndLoadingScript.instance.messageSytem != null)
            {
                PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("reconect_retry"), () =>
                {
                    StartCoroutine(WaitConnect());
                });
            }
            return;
        }
    }

    IEnumerator WaitConnect()
    {
        yield return new WaitForSeconds(1f);
        WaitConnectToLeaveTable();
    }
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void NhanTienTuSV(params object[] args)
    {
        StartCoroutine(NhanTienTuSeverDelay(args));

    }
    /// <summary>
    /// Applied one second after the round ends, adding to the seat's money. For example, 2000 held
    /// plus 500 received gives 2000 + 500 = 2500.
    /// </summary>
    IEnumerator NhanTienTuSeverDelay(object[] args)
    {
        yield return new WaitUntil(() => isInGame == false);
        yield return new WaitForSeconds(1f);
        string name = (string)args[0];
        long moneyPlus = (long)args[1];
        PlayersViewScript PlayerView = GetPlayerViewByName(name);
        if (PlayerView != null)
        {
            moneyPlus = moneyPlus + PlayerView.Money;
            PlayerView.Money = moneyPlus;
            PlayerView.SetMoney(moneyPlus);
        }
    }
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void ShowUpVip(params object[] args)
    {
        // The local player's view is set to VIP level 1 before the notice is shown.
        GetPlayerViewByName(GameBootstrap.PrefsStore.PlayerName).SetVipLevel(1);
        PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_msg_up_vip"));
    }

    /// <summary>
    /// New table bet: the labels update, every non-host loses its passed and ready marks, while
    /// hosts stay passed but not ready, and the change-bet scene is unloaded.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void ChangeBetTable(params object[] args)
    {
        long gameBetNum = (long)args[0];
        HandleUpdateIDtable(GameConfig.tableId, gameBetNum);
        for (int i = 0; i < listPlayersView.Count; i++)
        {
            listPlayersView[i].SetPassed(listPlayersView[i].IsMaster);
            listPlayersView[i].SetReady(false);
        }
        PopupAndLoadingScript.instance.toast.ShowToast(string.Format(GameBootstrap.Localization.Translate("change_bet_table"), gameBetNum));
        GameControl.instance.UnloadSceneIfLoaded("change_bet");
    }

}
