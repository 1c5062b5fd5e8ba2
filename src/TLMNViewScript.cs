/*
 * Runs the table screen of a turn-based card game. Server events reach the methods marked
 * HandleUpdateEvent, which create, update and remove player seat views, deal and show cards, and
 * switch four action buttons on and off. Button handlers send named requests back through the
 * Controller that CreateController builds. listPlayersView is the shared seat list, capped at
 * numberCount, which handlers search by name through FindPlayerViewInList, and trPlayerVS points
 * at the local player's seat once a join or reconnect event names it. Round state lives in
 * isBegin, nameChuban, listIdxCardHand and DeckPlayRules.tableCards, and HandleDanhBai and
 * HandleBoLuot use it to ask DeckPlayRules for a suggested answer. The end of a game chains timed
 * Invokes: ClearCardTable, then SetActiveCardHand, and HandleChiaBai cancels both if a new deal
 * comes first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Us.Mobile.CoreBase;
using DG.Tweening;

public class TLMNViewScript : BaseAppScript
{
    /// <summary>
    /// Set in InitGameScriptInAwake, so it stays null until this component's Awake has run.
    /// </summary>
    public static TLMNViewScript instance;

    [SerializeField] Text idTableTxt;
    [SerializeField] Text muccuocTxt;
    [SerializeField] Text txt_game_name;
    /// <summary>
    /// Shown through the second flag of SetButtonsVisible, named start.
    /// </summary>
    [SerializeField] GameObject objSanSang;
    /// <summary>
    /// Shown through the first flag of SetButtonsVisible, named ready, which is the one turned on
    /// for the table master.
    /// </summary>
    [SerializeField] GameObject objBatdau;
    [SerializeField] GameObject objDanh;
    [SerializeField] GameObject objBoLuot;
    [SerializeField] GameObject objCardTable;
    

    /// <summary>
    /// Seats in the order they are handed to ArrangePlayersSeats. The add paths keep it at no more
    /// than numberCount entries and add a name only once; surplus or duplicate views are destroyed
    /// instead.
    /// </summary>
    public List<PlayersViewScript> listPlayersView = new List<PlayersViewScript>();
    [SerializeField] GameObject objPanelPlayers;
    /// <summary>
    /// Every player object made by the join handlers is added here. Its contents are pulse-scaled
    /// after seats are arranged; this class only ever adds to it.
    /// </summary>
    private List<GameObject> listObjPlayer = new List<GameObject>();
    private List<Card> listCardHand = new List<Card>();
    /// <summary>
    /// Card ids of the local hand. It is filled on deal and reconnect, and ids are removed when the
    /// local player's own play is confirmed. ComputeResponse reads it to suggest an answer to the
    /// cards on the table.
    /// </summary>
    private List<int> listIdxCardHand = new List<int>();
    [SerializeField] CardTableManager cardTableManager;
    /// <summary>
    /// Cap on listPlayersView; a fifth seat is destroyed rather than added.
    /// </summary>
    int numberCount = 4;
    /// <summary>
    /// Name of the last player whose play was reported. HandleBoLuot compares it with the next
    /// player to tell when the turn has come back to whoever played last.
    /// </summary>
    private string nameChuban = string.Empty;
    /// <summary>
    /// Parallel to nameBodanh: entry i holds the cards of the play that entry i of nameBodanh made
    /// in the chain tracked by PhatEffectDanhBai.
    /// </summary>
    private List<int[]> vitriBodanh = new List<int[]>();
    private List<string> nameBodanh = new List<string>();
    /// <summary>
    /// Multiplier of the table bet used when a later cut lands on a chain that does not start with
    /// a rank-15 card; PhatEffectDanhBai sets it.
    /// </summary>
    private int nhanDoi = 1;
    /// <summary>
    /// Local player's seat. It is set by the join and reconnect handlers, and SetActiveCardHand and
    /// ShowUpVip read it without a null check.
    /// </summary>
    PlayersViewScript trPlayerVS;
    /// <summary>
    /// True from the deal or reconnect until the game ends. While it is set, Back refuses to leave,
    /// and HandleDanhBai only advances the turn when it is set.
    /// </summary>
    bool isBegin;
    /// <summary>
    /// Gates ClickBatDau. The end of a game clears it, and SetActiveCardHand or a master change
    /// sets it again.
    /// </summary>
    bool isYourTurn = true;
    /// <summary>
    /// Makes DelayOutTable load the room scene only once, however many leave events schedule it.
    /// </summary>
    bool isOut;
    /// <summary>
    /// Number of reconnect attempts made by WaitConnectToLeaveTable, from 0 up to 4.
    /// </summary>
    int idx_reconnect;
    [SerializeField] GameObject bg_change_scene;
    [SerializeField] Transform[] tf_pos_player;

    [SerializeField] Text typeCardTxt;
    /// <summary>
    /// Template for emoji effects. DelayStart moves it under the players panel and hides it.
    /// </summary>
    [SerializeField] Image objItemChatAction;
    [SerializeField] Toggle tg_auto_choose_card;

    #region Base
    protected override void InitGameScriptInAwake()
    {
        base.InitGameScriptInAwake();
        instance = this;
    }
    /// <summary>
    /// The controller built here is what Controller returns, and every request this view sends goes
    /// through it.
    /// </summary>
    protected override Interface.IController CreateController()
    {
        return new TableController2(this);
    }

    /// <summary>
    /// Both coroutines start in the same frame; chat history is emptied so the new table starts
    /// with none.
    /// </summary>
    protected override void InitGameScriptInStart()
    {
        // bat dau game
        base.InitGameScriptInStart();
        StartCoroutine(DelayStart());
        StartCoroutine(ClickChanHomePannel());
        GameControl.instance.historyChat.Clear();
    }
    /// <summary>
    /// Waits for the end of the first frame, then removes the login, room and lobby scenes.
    /// Controller.StartController runs only after the loading overlay (up to 10 seconds) is shown.
    /// </summary>
    IEnumerator DelayStart()
    {
        yield return new WaitForEndOfFrame();
        GameControl.instance.UnloadSceneIfLoaded("login");
        GameControl.instance.UnloadSceneIfLoaded("room");
        GameControl.instance.UnloadLobbyScenes();

        if (!bg_change_scene.activeSelf)
        {
            bg_change_scene.SetActive(true);
        }
        PopupAndLoadingScript.instance.ShowLoading(10f);
        Controller.StartController();

        tg_auto_choose_card.gameObject.SetActive(false);
        objItemChatAction.transform.SetParent(objPanelPlayers.transform);
        objItemChatAction.gameObject.SetActive(false);
    }

    /// <summary>
    /// Unity calls this each frame; it only forwards to the base class.
    /// </summary>
    private void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Turns the local hand on or off by the flag; it does nothing before trPlayerVS is set.
    /// </summary>
    void CheckAutoPower(bool isAuto)
    {
        if (trPlayerVS != null)
        {
            trPlayerVS.SetCardHandEnabled(isAuto);
        }
    }

    #endregion

    #region Delegate update UI


    /// <summary>
    /// After 2 seconds, lays out whatever seats exist, with no animation callback.
    /// </summary>
    IEnumerator ClickChanHomePannel()
    {
        yield return new WaitForSeconds(2f);

        GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, false, null);
    }


    /// <summary>
    /// arrObjs[0] must be a boxed int and arrObjs[1] a boxed long, because unboxing casts need the
    /// exact type. ChangeBetTable calls this directly with (tableId, bet).
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void SetInfoTable(params object[] arrObjs)
    {
        GameConfig.tableId = (int)arrObjs[0];
        GameConfig.tableBet = (long)arrObjs[1];

        idTableTxt.text = "ID " + GameConfig.tableId;
        muccuocTxt.text = "Mức cược " + GameConfig.tableBet;

        string gameName;
        // When CurrentGameId has no entry in nameMap, gameName stays null and the title text is
        // left unchanged.
        GameConfig.nameMap.TryGetValue(GameBootstrap.PrefsStore.CurrentGameId, out gameName);
        if (!string.IsNullOrEmpty(gameName))
        {
            txt_game_name.text = gameName;
        }
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void ShowMessage(params object[] arrObjs)
    {
        string message = (string)arrObjs[0];
        PopupAndLoadingScript.instance.toast.ShowToast(message);
    }

    /// <summary>
    /// Join while no game is running. Each user in the server list reuses the seat with the same
    /// name, or gets a new view that starts inactive at zero scale. After the loop,
    /// ArrangePlayersSeats places the seats and its callback pulse-scales listObjPlayer.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void HandleVaoBanBinhThuong(params object[] arrObjs)
    {
        // Sitting in a table that is not yet playing, so the local player is not a spectator.
        GameControl.instance.IsView = false;
        List<TableStateData> lstGameUsers = (List<TableStateData>)arrObjs[0];
        for (int i = 0; i < lstGameUsers.Count; i++)
        {
            PlayersViewScript playersViewScript = FindPlayerViewInList(lstGameUsers[i].Name);
            if (playersViewScript == null)
            {
                GameObject objPlayerViewTL = Instantiate(PopupAndLoadingScript.instance.objPlayer);
                objPlayerViewTL.transform.SetParent(objPanelPlayers.transform);
                objPlayerViewTL.transform.localPosition = Vector3.zero;
                objPlayerViewTL.transform.localScale = Vector3.zero;

                // add player to quene
                listObjPlayer.Add(objPlayerViewTL);

                playersViewScript = objPlayerViewTL.GetComponent<PlayersViewScript>();
                if (playersViewScript != null)
                {
                    playersViewScript.SetPlayerInfo(lstGameUsers[i].Name, lstGameUsers[i].Money.ToString(), lstGameUsers[i].Vip, lstGameUsers[i].Avatar, lstGameUsers[i].FacebookId);
                    playersViewScript.SetMaster(lstGameUsers[i].IsMaster);
                    playersViewScript.CardHand.CreateHandHidden();
                    playersViewScript.CardHand.SetStatus(false);
                    playersViewScript.gameObject.SetActive(false);

                    // The master counts as passed at once, while other players count as passed
                    // only when ready. ClickBatDau needs every seat passed before it sends the
                    // start request.
                    if (lstGameUsers[i].IsMaster)
                    {
                        playersViewScript.SetPassed(true);
                    }
                    else
                    {
                        playersViewScript.SetReady(lstGameUsers[i].IsReady);
                        playersViewScript.SetPassed(lstGameUsers[i].IsReady);
                    }

                    if (playersViewScript.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
                    {
                        GameBootstrap.PrefsStore.IsTableMaster = playersViewScript.IsMaster;
                        trPlayerVS = playersViewScript;
                        // Local non-master: only the objSanSang button is shown.
                        SetButtonsVisible(false, true, false, false);
                        playersViewScript.CardHand.SetStatus(true);
                        if (playersViewScript.IsMaster)
                        {
                            // lstGameUsers.Count counts every user in the event, including ones
                            // not processed yet. For example, a local master with 2 users gets the
                            // objBatdau button, and a local master alone gets no buttons.
                            if (lstGameUsers.Count > 1)
                            {
                                SetButtonsVisible(true, false, false, false);
                            }
                            else
                            {
                                SetButtonsVisible(false, false, false, false);
                            }
                        }
                    }
                    else
                    {
                        // Opponent hands are drawn narrower than the local hand.
                        playersViewScript.CardHand.MaxWidth = 390f;
                    }

                    // A view whose name is already seated, or one that would be a fifth seat, is
                    // destroyed here.
                    if (!listPlayersView.Contains(playersViewScript) && listPlayersView.Count < numberCount)
                    {
                        listPlayersView.Add(playersViewScript);
                    }
                    else
                    {
                        Destroy(playersViewScript.gameObject);
                    }
                }
            }
            else
            {
                playersViewScript.SetPlayerInfo(lstGameUsers[i].Name, lstGameUsers[i].Money.ToString(), lstGameUsers[i].Vip, lstGameUsers[i].Avatar, lstGameUsers[i].FacebookId);
                playersViewScript.SetMaster(lstGameUsers[i].IsMaster);
                if (lstGameUsers[i].IsMaster)
                {
                    playersViewScript.SetPassed(true);

                }
                else
                {
                    playersViewScript.SetReady(lstGameUsers[i].IsReady);
                    playersViewScript.SetPassed(lstGameUsers[i].IsReady);
                }

                if (playersViewScript.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
                {
                    GameBootstrap.PrefsStore.IsTableMaster = playersViewScript.IsMaster;
                    trPlayerVS = playersViewScript;
                    playersViewScript.CardHand.SetStatus(true);
                    if (playersViewScript.IsMaster)
                    {
                        SetButtonsVisible(true, false, false, false);
                    }
                    else
                    {
                        SetButtonsVisible(false, true, false, false);
                    }
                }
                else
                {
                    playersViewScript.CardHand.MaxWidth = 390f;
                }
            }
        }

        GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, false, ()=> {
            StartCoroutine(GameControl.instance.PulseScaleListCoroutine(listObjPlayer));
        });
    }

    /// <summary>
    /// Join while a game is running, as a spectator. Every existing seat is destroyed and rebuilt
    /// from the server list, and all buttons are hidden.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void HandleVaoBanDangDanh(params object[] arrObjs)
    {
        GameControl.instance.IsView = true;
        SetButtonsVisible(false, false, false, false);
        List<TableStateData> lstGameUsers = (List<TableStateData>)arrObjs[0];


        if (listPlayersView.Count > 0)
        {
            for (int i = 0; i < listPlayersView.Count; i++)
            {
                GameObject objPlayer = listPlayersView[i].gameObject;
                Destroy(objPlayer);
            }
            listPlayersView.Clear();
        }

        // A spectator is never table master, whatever the user entries say.
        GameBootstrap.PrefsStore.IsTableMaster = false;
        for (int i = 0; i < lstGameUsers.Count; i++)
        {
            // Tao object player tunglam va set vi tri theo thu tu dau tien 
            GameObject objPlayerViewTL = Instantiate(PopupAndLoadingScript.instance.objPlayer);
            objPlayerViewTL.transform.SetParent(objPanelPlayers.transform);
            objPlayerViewTL.transform.localPosition = Vector3.zero;
            objPlayerViewTL.transform.localScale = Vector3.zero;

            // add player to quene
            listObjPlayer.Add(objPlayerViewTL);

            PlayersViewScript playerInfo = objPlayerViewTL.GetComponent<PlayersViewScript>();
            if (playerInfo != null)
            {
                playerInfo.SetPlayerInfo(lstGameUsers[i].Name, lstGameUsers[i].Money.ToString(), lstGameUsers[i].Vip, lstGameUsers[i].Avatar, lstGameUsers[i].FacebookId);
                playerInfo.SetMaster(lstGameUsers[i].IsMaster);
                // Only the master is marked passed here; ready marks are not restored for a game
                // already under way.
                if (playerInfo.IsMaster)
                {
                    playerInfo.SetPassed(true);
                }

                // Each seat is drawn with a full 13-card hand. The local view's hand is hidden,
                // and opponents get small, untouchable hands that are shown.
                playerInfo.CardHand.CardCount = 13;
                if (playerInfo.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
                {
                    playerInfo.CardHand.CreateHandHidden();
                    trPlayerVS = playerInfo;
                }
                else
                {
                    playerInfo.CardHand.MaxWidth = 390f;
                    playerInfo.CardHand.isSmall = true;
                    playerInfo.CardHand.isTouched = false;
                    playerInfo.CardHand.CreateHandVisible();
                }

                objPlayerViewTL.gameObject.SetActive(false);

                if (!listPlayersView.Contains(playerInfo) && listPlayersView.Count < numberCount)
                {
                    listPlayersView.Add(playerInfo);
                }
                else
                {
                    Destroy(objPlayerViewTL);
                }
            }
        }

        GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, false, () => {
            StartCoroutine(GameControl.instance.PulseScaleListCoroutine(listObjPlayer));
        });
    }

    /// <summary>
    /// Rejoin after a lost connection. arrObjs[0] is the user list, arrObjs[1] the name of the
    /// player whose turn it is, and arrObjs[2] the cards on the table. Seats are built if none
    /// exist, or refreshed by name otherwise; then hands, the turn timer and the table cards are
    /// restored.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void HandleVaoBanReconnect(params object[] arrObjs)
    {
        List<TableStateData> lstGameUsers = (List<TableStateData>)arrObjs[0];
        string nameChuBan = (string)arrObjs[1];
        // Table cards are sorted by rank before they are stored in tableCards and laid out.
        int[] cardBaiChuBan = DeckPlayRules.SortByRank((int[])arrObjs[2]);
        SetButtonsVisible(false, false, false, false);
        if (listPlayersView.Count <= 0)
        {
            // With no seats yet, views are built as in a fresh join, hidden and inactive until
            // ArrangePlayersSeats runs.
            for (int i = 0; i < lstGameUsers.Count; i++)
            {
                // Tao object player tunglam va set vi tri theo thu tu dau tien 
                GameObject objPlayerViewTL = Instantiate(PopupAndLoadingScript.instance.objPlayer);
                objPlayerViewTL.transform.SetParent(objPanelPlayers.transform);
                objPlayerViewTL.transform.localScale = Vector3.zero;

                // add player to quene
                listObjPlayer.Add(objPlayerViewTL);

                PlayersViewScript playerInfo = objPlayerViewTL.GetComponent<PlayersViewScript>();
                if (playerInfo != null)
                {
                    playerInfo.SetPlayerInfo(lstGameUsers[i].Name, lstGameUsers[i].Money.ToString(), lstGameUsers[i].Vip, lstGameUsers[i].Avatar, lstGameUsers[i].FacebookId);
                    playerInfo.SetMaster(lstGameUsers[i].IsMaster);
                    if (playerInfo.IsMaster)
                    {
                        playerInfo.SetPassed(true);
                    }

                    playerInfo.CardHand.CreateHandHidden();
                    playerInfo.CardHand.SetStatus(false);
                    playerInfo.gameObject.SetActive(false);

                    if (playerInfo.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
                    {
                        GameBootstrap.PrefsStore.IsTableMaster = playerInfo.IsMaster;
                    }

                    if (!listPlayersView.Contains(playerInfo) && listPlayersView.Count < numberCount)
                    {
                        listPlayersView.Add(playerInfo);
                    }
                    else
                    {
                        Destroy(playerInfo.gameObject);
                    }
                }
            }
            GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, false, () =>
            {
                StartCoroutine(GameControl.instance.PulseScaleListCoroutine(listObjPlayer));
            });
        }
        else
        {
            // With seats already present, a user with no seat of the same name is skipped; this
            // path does not add seats.
            for (int i = 0; i < lstGameUsers.Count; i++)
            {
                //// update state player
                PlayersViewScript playersView = FindPlayerViewInList(lstGameUsers[i].Name);
                if (playersView != null)
                {
                    playersView.SetPlayerInfo(lstGameUsers[i].Name, lstGameUsers[i].Money.ToString(), lstGameUsers[i].Vip, lstGameUsers[i].Avatar, lstGameUsers[i].FacebookId);
                    playersView.SetMaster(lstGameUsers[i].IsMaster);
                    if (playersView.IsMaster)
                    {
                        playersView.SetPassed(true);
                    }
                    playersView.CardHand.SetStatus(false);
                }
            }
        }

        // Each seated view takes the server entry bearing its name; a view with none is left as
        // it is.
        for (int i = 0; i < listPlayersView.Count; i++)
        {
            int k = lstGameUsers.FindIndex(p => p.Name.Equals(listPlayersView[i].GetPlayerName()));
            if (k < 0) continue;
            if (lstGameUsers[k].Name.Equals(GameBootstrap.PrefsStore.PlayerName))
            {
                // The hand's marks are cleared first, then the sorted cards are shown face up,
                // then the hand is made touchable.
                listPlayersView[i].CardHand.SetCardsInteractable(true, false);
                listPlayersView[i].CardHand.ApplyCardIds(DeckPlayRules.SortByRank(lstGameUsers[k].Cards), true);
                listPlayersView[i].CardHand.SetStatus(true);

                // The local hand ids are taken in the server's order, not the sorted order used
                // for display.
                this.listIdxCardHand.Clear();
				this.listIdxCardHand.AddRange(lstGameUsers[k].Cards);
                this.trPlayerVS = listPlayersView[i];
            }
            else
            {
                listPlayersView[i].CardHand.MaxWidth = 390f;
				listPlayersView[i].CardHand.ApplyCardIds(lstGameUsers[k].Cards, false);
            }
        }

        // The timer runs for whoever holds the turn, with a 20-second limit.
        PlayersViewScript playerChuBan = FindPlayerViewInList(nameChuBan);
        if (playerChuBan != null)
        {
            playerChuBan.StartTurn(true, 20f);
        }

        // The cards to beat are replaced by the table cards from the reconnect event, so the
        // suggestion below compares against them.
        DeckPlayRules.tableCards.Clear();
        DeckPlayRules.tableCards.AddRange(cardBaiChuBan);
        cardTableManager.DealCardsInRow(cardBaiChuBan);

        // Local player holds the turn: both objDanh and objBoLuot are shown. When cards lie on the
        // table, the suggested cards are marked in the hand, which here is playerChuBan's hand.
        if (nameChuBan.Equals(GameBootstrap.PrefsStore.PlayerName))
        {
            SetButtonsVisible(false, false, true, true);

            if (DeckPlayRules.tableCards.Count > 0)
            {
                int[] arrCardSuggest = DeckPlayRules.ComputeResponse(this.listIdxCardHand.ToArray());
                if (playerChuBan != null)
                {
                    playerChuBan.CardHand.HighlightCards(arrCardSuggest);

                }
            }
        }

        isBegin = true;
    }

    /// <summary>
    /// Another player joins. arrObjs[0] is a single TableStateData. If the local seat list is still
    /// empty, the same user is retried every second through KhiVaoBanDangDanh until seats exist.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void HandleNguoiChoiKhacVaoBan(params object[] arrObjs)
    {
        TableStateData objUser = (TableStateData)arrObjs[0];
        if (listPlayersView.Count <= 0)
        {
            StartCoroutine(KhiVaoBanDangDanh(objUser));
            return;
        }

        StopCoroutine("ChoTatCaVaoDa");
        GameObject objPlayerView = Instantiate(PopupAndLoadingScript.instance.objPlayer);
        objPlayerView.transform.SetParent(objPanelPlayers.transform);
        objPlayerView.transform.localPosition = Vector3.zero;
        // This view starts at full scale, unlike the join handlers' zero scale; only this object
        // is pulsed after seating.
        objPlayerView.transform.localScale = Vector3.one;

        PlayersViewScript playerInfo = objPlayerView.GetComponent<PlayersViewScript>();
        if (playerInfo != null)
        {
            playerInfo.SetPlayerInfo(objUser.Name, objUser.Money.ToString(), objUser.Vip, objUser.Avatar, objUser.FacebookId);
            playerInfo.SetMaster(objUser.IsMaster);
            playerInfo.CardHand.CreateHandHidden();
            playerInfo.CardHand.SetStatus(false);
            playerInfo.CardHand.MaxWidth = 390f;
            playerInfo.gameObject.SetActive(false);

            // Added only when no seat has the name and fewer than numberCount seats exist;
            // otherwise the new view is destroyed.
            if (FindPlayerViewInList(objUser.Name) == null && listPlayersView.Count < numberCount)
            {
                listPlayersView.Add(playerInfo);
            }
            else
            {
                Destroy(playerInfo.gameObject);
            }
        }

        GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, false, () =>
        {
            StartCoroutine(GameControl.instance.PulseScaleCoroutine(objPlayerView));
        });

        // A local master who now has company gets the objBatdau button.
        if (listPlayersView.Count > 1 && trPlayerVS != null && trPlayerVS.IsMaster)
        {
            SetButtonsVisible(true, false, false, false);
        }
        SoundControl.instance.PlaySound("knock", false);
    }

    /// <summary>
    /// Waits a second and calls the handler again with objUser as its only argument.
    /// </summary>
    IEnumerator KhiVaoBanDangDanh(TableStateData objUser)
    {
        yield return new WaitForSeconds(1f);
        HandleNguoiChoiKhacVaoBan(objUser);
    }

    /// <summary>
    /// arrObjs[0] is the name of the player who is now ready.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void HandleNguoiChoiSanSang(params object[] arrObjs)
    {
        string name = (string)arrObjs[0];

        PlayersViewScript pl = FindPlayerViewInList(name);

        if (pl != null)
        {
            // A master gets no ready mark but is still marked passed, which ClickBatDau checks on
            // every seat.
            if (!pl.IsMaster)
            {
                pl.SetReady(true);
            }

            pl.SetPassed(true);
        }

        // Once the local player is ready, all of their buttons are hidden.
        if (name.Equals(GameBootstrap.PrefsStore.PlayerName))
        {
            SetButtonsVisible(false, false, false, false);
        }
    }

    /// <summary>
    /// Master role moves to the player named in arrObjs[0]. Every seat loses the master mark first,
    /// so only the named seat keeps it.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void HandleChuyenChuBan(params object[] arrObjs)
    {
        string nameTurnBoard = (string)arrObjs[0];

        for (int i = 0; i < listPlayersView.Count; i++)
        {
            listPlayersView[i].SetMaster(false);
        }
        PlayersViewScript pl = FindPlayerViewInList(nameTurnBoard);

        if (pl != null)
        {
            pl.SetMaster(true);
            pl.SetPassed(true);
            pl.SetReady(false);
            
        }
        // Reset for everyone, then set true only when the local player is the new master. For
        // example, if master moves from the local player to another, IsTableMaster ends false and
        // the buttons are left as they were.
        GameBootstrap.PrefsStore.IsTableMaster = false;

        if (nameTurnBoard.Equals(GameBootstrap.PrefsStore.PlayerName))
        {
            SetButtonsVisible(true, false, false, false);
            isYourTurn = true;
            GameBootstrap.PrefsStore.IsTableMaster = true;
        }
    }

    /// <summary>
    /// New deal. arrObjs[0] holds the local player's card ids and arrObjs[1] the name of the player
    /// who leads.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void HandleChiaBai(params object[] arrObjs)
    {
        isBegin = true;
        typeCardTxt.text = string.Empty;
        typeCardTxt.gameObject.SetActive(false);
        SetButtonsVisible(false, false, false, false);
        // Sorted once, so listIdxCardHand and the dealt hand share the same order.
        int[] cards = DeckPlayRules.SortByRank((int[])arrObjs[0]);
        listIdxCardHand.Clear();
        listIdxCardHand.AddRange(cards.ToList());

        // An empty table means the first lead has nothing to beat.
        DeckPlayRules.tableCards.Clear();

        // Called directly with no arguments to remove any cards left on the table.
        HandleXoaBaiTrenBan();

        string nameChubanRev = (string)arrObjs[1];
        // Cleared so a skip in the new round cannot match the last player of the previous round.
        nameChuban = string.Empty;

        // Pending end-of-game steps and a pending auto-skip are cancelled, so none of them fires
        // into the new round.
        CancelInvoke("ClearCardTable");
        CancelInvoke("SetActiveCardHand");
        CancelInvoke("KhongDanhDuocThiBo");

        for (int i = 0; i < listPlayersView.Count; i++)
        {
            // Only seats with IsPassed set take part in the deal.
            if (listPlayersView[i].IsPassed)
            {
                listPlayersView[i].HideWinEffect();
                listPlayersView[i].SetReady(false);

                // Names are compared ignoring case here by lowering both sides.
                if (listPlayersView[i].GetPlayerName().ToLower().Equals(GameBootstrap.PrefsStore.PlayerName.ToLower()))
                {
                    listPlayersView[i].CardHand.SetCardsInteractable(true, false);
                    listPlayersView[i].CardHand.DealCards(cards, true, null);
                    listPlayersView[i].CardHand.SetStatus(true);
                }
                else
                {
                    // The turn timer for the first player starts from each opponent's deal, as
                    // soon as its cards are sent out. This throws if nameChubanRev is not seated.
                    listPlayersView[i].CardHand.DealCards(cards, false, () => {
                        FindPlayerViewInList(nameChubanRev).StartTurn(true, 20f);
                    });
                }
            }
        }

        // The local leader gets only objDanh, with no skip button, since there is nothing to beat
        // yet.
        if (nameChubanRev.Equals(GameBootstrap.PrefsStore.PlayerName))
        {
            SetButtonsVisible(false, false, true, false);
            PopupAndLoadingScript.instance.ShowTurnToast();
            
        }
    }



    /// <summary>
    /// A play was made. arrObjs[0] is the player, arrObjs[1] the next player and arrObjs[2] the
    /// cards. Any exception is logged and ends the handler at that point.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void HandleDanhBai(params object[] arrObjs)
    {
        try {
            string name = (string)arrObjs[0];
            if (!name.Equals(nameChuban))
            {
                nameChuban = name;
            }

            string namePlayOnTurn = (string)arrObjs[1];
            int[] cardsplay = DeckPlayRules.SortByRank((int[])arrObjs[2]);

            // Runs before tableCards is replaced, while the chain state in nameBodanh and
            // vitriBodanh still describes the earlier plays.
            PhatEffectDanhBai(name, cardsplay);

            DeckPlayRules.tableCards.Clear();
            DeckPlayRules.tableCards.AddRange(cardsplay);
            PlayersViewScript playerOnTable = FindPlayerViewInList(name);
            if (playerOnTable != null)
            {
                // The player who just played has their timer stopped, and every button is hidden
                // until the next turn is known.
                playerOnTable.StartTurn(false, 20f);
                SetButtonsVisible(false, false, false, false);
                if (name.ToLower().Equals(GameBootstrap.PrefsStore.PlayerName.ToLower()))
                {
                    // Played ids leave the local hand list, so later suggestions only use cards
                    // still held.
                    for (int j = 0; j < cardsplay.Length; j++)
                    {
                        listIdxCardHand.Remove(cardsplay[j]);
                    }

                    // Cards move from the local hand to the table; when that ends, selection marks
                    // are cleared and the hand animates back in.
                    cardTableManager.DealCardsToHand(cardsplay, playerOnTable.CardHand, () =>
                    {
                        playerOnTable.CardHand.SetCardsInteractable(true, false);
                        playerOnTable.AnimateCardHandIn();
                    });
                    SoundControl.instance.PlaySound("danhbai", false);
                }
                else
                {
                    // For opponents, cards fly out from the position of their hand.
                    cardTableManager.DealCardsFromSource(cardsplay, playerOnTable.CardHand.transform);
                }
            }

            // The turn only moves on during a game, which HandleChiaBai, HandleVaoBanReconnect and
            // the end of the game switch on and off.
            if (isBegin)
            {
                PlayersViewScript playerPlayNewTurn = FindPlayerViewInList(namePlayOnTurn);
                if (playerPlayNewTurn != null)
                {
                    playerPlayNewTurn.StartTurn(true, 20f);
                    // Any auto-skip left from an earlier turn is cancelled before a new one may be
                    // set.
                    CancelInvoke("KhongDanhDuocThiBo");
                    if (namePlayOnTurn.ToLower().Equals(GameBootstrap.PrefsStore.PlayerName.ToLower()))
                    {
                        SetButtonsVisible(false, false, true, true);
                        if (DeckPlayRules.tableCards.Count > 0)
                        {
                            int[] arrCardSuggest = DeckPlayRules.ComputeResponse(listIdxCardHand.ToArray());
                            playerPlayNewTurn.CardHand.HighlightCards(arrCardSuggest);
                            // A null or empty suggestion means no answer is found. The timer
                            // shortens to 5 seconds, only objBoLuot is shown, and
                            // KhongDanhDuocThiBo skips by itself after 5 seconds unless a new turn
                            // cancels it.
                            if(arrCardSuggest == null)
                            {
                                playerPlayNewTurn.StartTurn(true, 5f);
                                SetButtonsVisible(false, false, false, true);
                                Invoke("KhongDanhDuocThiBo", 5f);
                            }
                            else if(arrCardSuggest.Length <= 0)
                            {
                                playerPlayNewTurn.StartTurn(true, 5f);
                                SetButtonsVisible(false, false, false, true);
                                Invoke("KhongDanhDuocThiBo", 5f);
                            }
                        }
                        PopupAndLoadingScript.instance.ShowTurnToast();
                    }
                }
            }

            SoundControl.instance.PlaySound("danhbai", false);
        } catch(Exception e) {
            Logger.LogException(e, null);
        }
    }

    /// <summary>
    /// Called by name through Invoke and cancelled by name through CancelInvoke, so those strings
    /// must match this method's name.
    /// </summary>
    void KhongDanhDuocThiBo()
    {
        ClickBoLuot();
    }

    /// <summary>
    /// A player skipped. arrObjs[0] is who skipped and arrObjs[1] is the next player.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void HandleBoLuot(params object[] arrObjs)
    {
        try{
            SetButtonsVisible(false, false, false, false);
            string nameOut = (string)arrObjs[0];
            string namePlayOnTurn = (string)arrObjs[1];

            // The turn has come back to the last player who played. For example, A plays, then B
            // and C skip, so the next player is A, which equals nameChuban. The table and the
            // chain are cleared so A leads freely.
            if (nameChuban.Equals(namePlayOnTurn))
            {
                cardTableManager.ResetAllCards();

                DeckPlayRules.tableCards.Clear();
                vitriBodanh.Clear();
                nameBodanh.Clear();
            }

            PlayersViewScript playerOut = FindPlayerViewInList(nameOut);

            if (playerOut != null)
            {
                playerOut.StartTurn(false, 20f);
                playerOut.ShowSkipEffect();

                // Only the local player's hand has its selection marks cleared.
                if (nameOut.ToLower().Equals(GameBootstrap.PrefsStore.PlayerName.ToLower()))
                {
                    playerOut.CardHand.SetCardsInteractable (true, false);
                }
            }
            PlayersViewScript playerPlayNewTurn = FindPlayerViewInList(namePlayOnTurn);
            if (playerPlayNewTurn != null)
            {
                
                playerPlayNewTurn.StartTurn(true, 20f);
                CancelInvoke("KhongDanhDuocThiBo");

                if (namePlayOnTurn.ToLower().Equals(GameBootstrap.PrefsStore.PlayerName.ToLower()))
                {
                    SetButtonsVisible(false, false, true, true);
                    // Suggestions are only asked for when there are cards to beat and the local
                    // player did not play them. In the other cases tableCards is emptied here as
                    // well, so a free lead compares against nothing.
                    if (DeckPlayRules.tableCards.Count > 0)
                    {
                        if(!nameChuban.ToLower().Equals(GameBootstrap.PrefsStore.PlayerName.ToLower()))
                        {
                            int[] arrCardSuggest = DeckPlayRules.ComputeResponse(listIdxCardHand.ToArray());
                            playerPlayNewTurn.CardHand.HighlightCards(arrCardSuggest);
                            // A null or empty suggestion leads to the same 5-second auto-skip as
                            // in HandleDanhBai.
                            if(arrCardSuggest == null)
                            {
                                SetButtonsVisible(false, false, false, true);
                                Invoke("KhongDanhDuocThiBo", 5f);
                                playerPlayNewTurn.StartTurn(true, 5f);
                            }
                            else if(arrCardSuggest.Length <= 0)
                            {
                                SetButtonsVisible(false, false, false, true);
                                Invoke("KhongDanhDuocThiBo", 5f);
                                playerPlayNewTurn.StartTurn(true, 5f);
                            }
                        }
                        else
                        {
                            DeckPlayRules.tableCards.Clear();
                        }
                    }
                    else
                    {
                        DeckPlayRules.tableCards.Clear();
                    }
                    PopupAndLoadingScript.instance.ShowTurnToast();
                }
            }
        }
        catch(Exception e){

			Logger.LogErrorMessage(e, null);
    }

    }

    /// <summary>
    /// Also called directly with no arguments from HandleChiaBai.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void HandleXoaBaiTrenBan(params object[] arrObjs)
    {
        cardTableManager.DeactivateAllCards();
    }

    /// <summary>
    /// arrObjs holds the sender, the receiver, the chat text and a phrase code. Nothing happens
    /// when the sender has no seat.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void HandleChatTrongGame(params object[] arrObjs)
    {
        string namePlayerSender = (string)arrObjs[0];
        string nameReceiver = (string)arrObjs[1];
        string messageChat = (string)arrObjs[2];
        string pharse = (string)arrObjs[3];

        PlayersViewScript playerSender = FindPlayerViewInList(namePlayerSender);

        if (playerSender != null)
        {
            // Text wins over the phrase code; only text and plain emotions are written to chat
            // history.
            if (!string.IsNullOrEmpty(messageChat))
            {
                playerSender.SetMessageChat(messageChat);
                GameControl.instance.AddChatHistory(namePlayerSender, messageChat, string.Empty, 0, null);
            }
            else if (pharse.Equals("*f1") || pharse.Equals("*f2") || pharse.Equals("*f3") || pharse.Equals("*f4") || pharse.Equals("*f5") || pharse.Equals("*f6") || pharse.Equals("*f7"))
            {
                PlayersViewScript playerReceiver = FindPlayerViewInList(nameReceiver);
                if (playerReceiver != null)
                {
                    GameControl.instance.SpawnEmojiEffect(playerSender.transform, playerReceiver.transform, pharse, objItemChatAction);
                }

            }
            else
            {
                playerSender.PlayEmotion(pharse);
                GameControl.instance.AddChatHistory(namePlayerSender, string.Empty, pharse, 0, null);
            }
            // Published for every handled message from a seated sender, whichever branch ran.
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
    /// Game over. arrObjs[0] holds each player's final money, money change and cards. isBegin is
    /// cleared so leaving is allowed again, and isYourTurn is cleared so start stays blocked until
    /// SetActiveCardHand.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void KetThucGameRoiGameMoiThoi(params object[] arrObjs)
    {
        isYourTurn = false;
        isBegin = false;
        View.HighLightViewScript.Instance.SetShow(false);

        List<TableStateData> lstGameUsers = (List<TableStateData>)arrObjs[0];
        for (int i = 0; i < lstGameUsers.Count; i++)
        {
            PlayersViewScript pl = FindPlayerViewInList(lstGameUsers[i].Name);
            if (pl != null)
            {
                pl.ShowWinEffect(lstGameUsers[i].MoneyChange);
                pl.SetMoney(lstGameUsers[i].Money);
                pl.StartTurn(false, 20f);

                if (pl.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
                {
                    // The local player's stored balance follows the result, and their hand is
                    // locked with its marks cleared.
                    GameBootstrap.PrefsStore.ChipBalance = lstGameUsers[i].Money;
                    pl.CardHand.SetStatus(false);
                    pl.CardHand.SetCardsInteractable(true, false);
                }

                // Every player's cards are revealed with a step of 0.1 seconds.
                pl.CardHand.RevealCardsTweened(lstGameUsers[i].Cards, 0.1f);
                // Instant-win checks only apply to a full 13-card hand. The first match ends this
                // player's checks.
                if (lstGameUsers[i].Cards.Length == 13)
                {
					// Checks run in the order six groups, five groups, then StartsWithTwo.
					// typeCardTxt is shared, so when several players match, the label of the last
					// matching one stays.
					bool result = DeckPlayRules.HasSixGroups(lstGameUsers[i].Cards);
                    if (result)
                    {
                        typeCardTxt.gameObject.SetActive(true);
                        typeCardTxt.text = GameBootstrap.Localization.Translate("ingame_win_6doi");
                        continue;
                    }

                    result = DeckPlayRules.HasFiveGroups(lstGameUsers[i].Cards);
                    if (result)
                    {
                        typeCardTxt.gameObject.SetActive(true);
                        typeCardTxt.text = GameBootstrap.Localization.Translate("ingame_win_5doithong");
                        continue;
                    }

                    result = DeckPlayRules.StartsWithTwo(lstGameUsers[i].Cards);
                    if (result)
                    {
                        typeCardTxt.gameObject.SetActive(true);
                        typeCardTxt.text = GameBootstrap.Localization.Translate("ingame_win_tuquy_2");
                        continue;
                    }
                }
            }
        }

        // Restarts the 2-second delay, so repeated end events clear the table only once after the
        // last one.
        CancelInvoke("ClearCardTable");
        Invoke("ClearCardTable", 2f);
    }

    /// <summary>
    /// Second step after the game ends. It removes the table cards and schedules SetActiveCardHand
    /// one second later.
    /// </summary>
    void ClearCardTable()
    {
        // The game count only grows when Vip is zero or less. From the second such game on,
        // each game sends a VIP upgrade request.
        if(GameBootstrap.PrefsStore.Vip <= 0)
        {
            // Worked case with Vip 0: the first game makes NumGames 1 and sends nothing; the
            // second makes it 2 and sends UpVipRequest; the third makes it 3 and sends it again.
            // NumGamesXD goes back to 0 each time.
            GameControl.instance.NumGames += 1; 
            GameControl.instance.NumGamesXD = 0;
            if(GameControl.instance.NumGames >= 2)
            {
                Controller.OnHandleUIEvent("UpVipRequest");
            }
        }
           

        cardTableManager.DeactivateAllCards();
        Invoke("SetActiveCardHand", 1f);
    }

    /// <summary>
    /// Last end-of-game step. It resets every seat's hand, clears the win label and allows start
    /// again. trPlayerVS must be set by then.
    /// </summary>
    void SetActiveCardHand()
    {
        for (int i = 0; i < listPlayersView.Count; i++)
        {
            listPlayersView[i].SetActiveCardHand();
        }
        typeCardTxt.text = string.Empty;
        typeCardTxt.gameObject.SetActive(false);

        isYourTurn = true;
        // The master gets objBatdau and everyone else gets objSanSang.
        if (trPlayerVS.IsMaster)
        {
            SetButtonsVisible(true, false, false, false);
        }
        else
        {
            SetButtonsVisible(false, true, false, false);
        }
    }

    /// <summary>
    /// arrObjs[0] is a player name, or the table id as text.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void LeaveTable(params object[] arrObjs)
    {
        string name = (string)arrObjs[0];

        // When the local player or the whole table leaves, the server listeners are detached and
        // the controller stops. The room scene loads 1.5 seconds later through DelayOutTable.
        if (name.Equals(GameBootstrap.PrefsStore.PlayerName) || name.Equals(GameConfig.tableId.ToString()))
        {
            GameControl.instance.cubeia.SetSnapshotListener(null);
            GameControl.instance.cubeia.SetCreateTableListener(null);
            GameControl.instance.cubeia.SetTableListener(null);
            Controller.StopController();
            Invoke("DelayOutTable", 1.5f);
        }
        else
        {
            PlayersViewScript pl = FindPlayerViewInList(name);
            if (pl != null)
            {
                // The seat fades out and the rest are re-arranged in the callback. It is removed
                // from listPlayersView at once, so the arrangement no longer includes it.
                StartCoroutine(GameControl.instance.FadeOutCoroutine(pl.gameObject, () =>
                {
                    GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, true, null);
                }));
                listPlayersView.Remove(pl);
            }

            // With one seat or none left, nobody can start, so all buttons are hidden.
            if (listPlayersView.Count <= 1)
            {
                SetButtonsVisible(false, false, false, false);
            }
        }
    }

    /// <summary>
    /// Runs at most once; isOut keeps later calls from loading the room scene again.
    /// </summary>
    void DelayOutTable()
    {
        if(!isOut)
        {
            isOut = true;
            PopupAndLoadingScript.instance.messageSytem.HideAlert();
            PopupAndLoadingScript.instance.HideLoading();
            LoadAssetBundle.LoadScene("room", "room", null, 0.01f);
        }
    }

    /// <summary>
    /// Linear search that returns the first seat whose name matches exactly, case included, or null
    /// when none does. namePlayer must not be null.
    /// </summary>
    private PlayersViewScript FindPlayerViewInList(string namePlayer)
    {
        for (int i = 0; i < listPlayersView.Count; i++)
        {
            if (namePlayer.Equals(listPlayersView[i].GetPlayerName()))
            {
                return listPlayersView[i];
            }
        }
        return null;
    }
    #endregion

    #region Delegate click buttons
    /// <summary>
    /// Click back
    /// </summary>
    public void Back()
    {
        // isBegin is checked again when the dialog is confirmed, because a game can start while
        // the dialog is open.
        if (!isBegin)
        {
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_quittable"), () =>
            {
                if (!isBegin)
                {
                    Controller.OnHandleUIEvent("LeaveTableRequest");
                }
                else
                {
                    PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_ban_dang_choi_ko_thoat"));
                }
            });
        }
        else
        {
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_ban_dang_choi_ko_thoat"));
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

    public void ClickSanSang()
    {
        Controller.OnHandleUIEvent("SanSangRequest");
        SoundControl.instance.PlaySound("click", false);
    }
    /// <summary>
    /// Only when isYourTurn is set, and only when every seat has IsPassed. For example, with 3
    /// seats and one player not ready, a popup is shown, no request is sent, and the return skips
    /// the click sound.
    /// </summary>
    public void ClickBatDau()
    {
        if (isYourTurn)
        {
            for (int i = 0; i < listPlayersView.Count; i++)
            {
                if(!listPlayersView[i].IsPassed)
                {
                    PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_tat_ca_san_sang"));
                    return;
                }
            }
            Controller.OnHandleUIEvent("BatDauRequest");
        }
        SoundControl.instance.PlaySound("click", false);
    }
    /// <summary>
    /// Also reached from the auto-skip in KhongDanhDuocThiBo.
    /// </summary>
    public void ClickBoLuot()
    {
        Controller.OnHandleUIEvent("BoLuotRequest");
        SoundControl.instance.PlaySound("click", false);
    }

    /// <summary>
    /// Collects ids of cards that have both isSelectCard and isBatHayChua set. With no such card, a
    /// toast is shown and no request is sent.
    /// </summary>
    public void ClickDanh()
    {
        List<int> cardIdxChoose = new List<int>();
        PlayersViewScript pl = FindPlayerViewInList(GameBootstrap.PrefsStore.PlayerName);

        if (pl != null)
        {
            for (int j = 0; j < pl.CardHand.GetCardCount(); j++)
            {
                Card card = pl.CardHand.GetCardAtIndex(j);
                if (card.isSelectCard && card.isBatHayChua)
                {
                    cardIdxChoose.Add(card.id_Card);
                }
            }
        }

        if (cardIdxChoose.Count <= 0)
        {
            PopupAndLoadingScript.instance.toast.ShowToast("Chưa chọn bài");
            return;
        }


        Controller.OnHandleUIEvent("DanhBaiRequest", cardIdxChoose);
        SoundControl.instance.PlaySound("click", false);
    }

    public void ClickInvite()
    {
        Controller.OnHandleUIEvent("InviteRequest");
    }

    /// <summary>
    /// The ready flag drives objBatdau and the start flag drives objSanSang. For example, (false,
    /// false, true, true) shows only objDanh and objBoLuot. Any field left unassigned is skipped.
    /// </summary>
    public void SetButtonsVisible(bool ready, bool start, bool danh, bool bolot)
    {
        if (objBatdau != null)
        {
            objBatdau.SetActive(ready);
        }

        if (objSanSang != null)
        {
            objSanSang.SetActive(start);
        }

        if (objDanh != null)
        {
            objDanh.SetActive(danh);
        }

        if (objBoLuot != null)
        {
            objBoLuot.SetActive(bolot);
        }
    }

    /// <summary>
    /// Tracks a chain of plays that starts with a rank-15 card and moves displayed money when a cut
    /// lands on it. The last chain entry is the seat that pays and the current player is the seat
    /// that is paid. An empty play throws at arr[0] and the catch logs it.
    /// </summary>
    void PhatEffectDanhBai(string name, int[] arr)
    {
        try
        {
            HandKind handKind = DeckPlayRules.ClassifyHand(arr);

			// Any play of two or more cards picks one of four voice clips; Random.Range with int
			// bounds never returns 4.
			if (arr.Length >= 2) {
				switch (UnityEngine.Random.Range (0,4)) {
				case 0:
					SoundControl.instance.PlaySound ("chetmayne", false);
					break;
				case 1:
					SoundControl.instance.PlaySound ("dodi", false);
					break;
				case 2:
					SoundControl.instance.PlaySound ("mayhabuoi", false);
					break;
				case 3:
					SoundControl.instance.PlaySound ("thuadicung", false);
					break;
				}

			}

			// With no chain open, a chain starts only when the first card of the play has rank 15.
			// Either way the method returns with no money moved.
			if (vitriBodanh.Count <= 0) {
				if (DeckPlayRules.GetRank (arr [0]) == 15) {
					nameBodanh.Clear ();
					vitriBodanh.Clear ();
					nameBodanh.Add (name);
					vitriBodanh.Add (arr);
					nhanDoi = 1;

					if (arr.Length <= 1) {
						SoundControl.instance.PlaySound ("haine", false);
					}
				}

				return;
			}

            string namelast = nameBodanh[nameBodanh.Count - 1];
            int[] arrLast = vitriBodanh[vitriBodanh.Count - 1];

            PlayersViewScript plBanDau = FindPlayerViewInList(namelast);
            PlayersViewScript plConTrau = FindPlayerViewInList(name);

            // Both seats must be found; otherwise the chain is left unchanged.
            if (plBanDau == null || plConTrau == null)
            {
                return;
            }

            switch (handKind)
            {
                // A single or a pair ends the chain. A new chain starts at once if this play
                // begins with rank 15.
                case HandKind.Le:

                    nameBodanh.Clear ();
					vitriBodanh.Clear ();
					nhanDoi = 1;

                    if (DeckPlayRules.GetRank(arr[0]) == 15)
                    {
                        nameBodanh.Add(name);
						vitriBodanh.Add(arr);

						if (arr.Length <= 1) {
							SoundControl.instance.PlaySound ("haine", false);
						}
                    }
                    break;

                case HandKind.Doi:
                    nameBodanh.Clear();
                    vitriBodanh.Clear();
                    nhanDoi = 1;

                    if (DeckPlayRules.GetRank(arr[0]) == 15)
                    {
                        nameBodanh.Add(name);
                        vitriBodanh.Add(arr);
						if (arr.Length <= 1) {
							SoundControl.instance.PlaySound ("haine", false);
						}
                    }
                    break;

                case HandKind.BaDoiThong:
                case HandKind.TuQuy:
                case HandKind.BonDoiThong:

                    long taitrong = 0;
                    // Cutting a rank-15 play: each of its first two cards adds 2 when its suit is
                    // 2 or less, and 5 otherwise. For example, suits 1 and 4 give 2 + 5 = 7, so
                    // nhanDoi becomes 14 and, with a bet of 100, 700 moves from plBanDau to
                    // plConTrau.
                    if (DeckPlayRules.GetRank(arrLast[0]) == 15)
                    {
                        int tien = 0;
                        if (DeckPlayRules.GetSuit(arrLast[0]) <= 2)
                        {
                            tien += 2;
                        }
                        else
                        {
                            tien += 5;
                        }

                        if (vitriBodanh[vitriBodanh.Count - 1].Length > 1)
                        {
                            int idxCardBa = vitriBodanh[vitriBodanh.Count - 1][1];

                            if (DeckPlayRules.GetSuit(idxCardBa) <= 2)
                            {
                                tien += 2;
                            }
                            else
                            {
                                tien += 5;
                            }
                        }

                        nhanDoi = tien * 2;
                        taitrong = tien * GameConfig.tableBet;
                        nameBodanh.Add(name);
                        vitriBodanh.Add(arr);

                        plBanDau.ShowMoneyDelta(-taitrong);
                        plConTrau.ShowMoneyDelta(taitrong);
                        long tienm = plBanDau.Money;
                        long tientp = plConTrau.Money;

                        tienm -= taitrong;
                        tientp += taitrong;

                        plBanDau.SetMoney(tienm);
                        plConTrau.SetMoney(tientp);
                    }
                    else
                    {
                        // Cutting a cut: the amount is nhanDoi times the bet, for example 14 × 100
                        // = 1400. nhanDoi itself is left as it is.
                        taitrong = nhanDoi * GameConfig.tableBet;
                        nameBodanh.Add(name);
                        vitriBodanh.Add(arr);

                        plBanDau.ShowMoneyDelta(-taitrong);
                        plConTrau.ShowMoneyDelta(taitrong);
                        long tienm = plBanDau.Money;
                        long tientp = plConTrau.Money;

                        tienm -= taitrong;
                        tientp += taitrong;

                        plBanDau.SetMoney(tienm);
                        plConTrau.SetMoney(tientp);
                    }
                    break;

                // Other hand kinds leave the chain untouched.
                default:
                    break;
            }
        }
        catch(Exception e){

			Logger.LogException(e, null);
    }

    }

    /// <summary>
    /// Returns the IsMaster flag of the local seat; the local player must be seated.
    /// </summary>
    public bool IsLocalPlayerReady()
    {
        PlayersViewScript pl = FindPlayerViewInList(GameBootstrap.PrefsStore.PlayerName);
        return pl.IsMaster;
    }

    /// <summary>
    /// Sends the leave request once connected. Otherwise it makes up to four connect attempts, each
    /// re-checked after one second. For example, once the counter reaches 4, the next check resets
    /// it, hides loading and shows a retry dialog whose confirm starts the cycle again.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void WaitConnectToLeaveTable(params object[] arrObjs)
    {
        if (GameControl.instance.cubeia.IsConnected())
        {
            Controller.OnHandleUIEvent("LeaveTableRequest");
            idx_reconnect = 0;
        }
        else
        {
            if (idx_reconnect < 4)
            {
                GameControl.instance.cubeia.Connect(GameConfig.serverIp, GameConfig.ConnectionPortPrimary);
                idx_reconnect += 1;
                StartCoroutine(WaitReconnectToLeaveTable());
            }
            else
            {
                StopCoroutine(WaitReconnectToLeaveTable());
                idx_reconnect = 0;
                PopupAndLoadingScript.instance.HideLoading();
                if (PopupAndLoadingScript.instance.messageSytem != null)
                {
                    PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("reconect_retry"), () =>
                    {
                        StartCoroutine(WaitReconnectToLeaveTable());
                    });
                }
            }
        }
    }
    /// <summary>
    /// Called again with no arguments after a one-second pause.
    /// </summary>
    IEnumerator WaitReconnectToLeaveTable()
    {
        yield return new WaitForSeconds(1f);
        WaitConnectToLeaveTable();
    }
    #endregion

    /// <summary>
    /// arrObjs[0] is a name and arrObjs[1] a long that is added to that seat's shown money. For
    /// example, 5000 plus 200 gives 5200; a negative amount lowers it.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void NhanTienTuSV(params object[] arrObjs)
    {
        PlayersViewScript player = FindPlayerViewInList((string)arrObjs[0]);

        long money = (long)arrObjs[1];

        if (player != null)
        {
            money += player.Money;
            player.Money = money;
            player.SetMoney(money);
        }
    }
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void HandleInvite(params object[] arrObjs)
    {
        UserSummary[] responseUserGames = (UserSummary[])arrObjs[0];

        // An empty list closes any open invite view and shows a message. Otherwise the invite
        // scene is loaded and filled with the users in its load callback.
        if (responseUserGames.Length <= 0)
        {
            PopupAndLoadingScript.instance.HideLoading();
            if (InviteFriendViewScript.instance != null)
            {
                InviteFriendViewScript.instance.OnHide();
            }
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("invite_friend_busy"));
        }
        else
        {
            LoadAssetBundle.LoadScene("invite_friend", "invite_friend", () =>
            {
                InviteFriendViewScript.instance.SetInviteFriends(responseUserGames);
            }, 0.01f);
        }
    }


    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void ShowUpVip(params object[] arrObjs)
    {
        // Sets the local seat to VIP level 1; trPlayerVS must be set.
        trPlayerVS.SetVipLevel(1);
        PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_msg_up_vip"));
    }

    /// <summary>
    /// arrObjs[0] is the new bet as a long. The table header is refreshed with the current id, and
    /// every seat goes back to not ready, with only the master still passed, so all players must
    /// ready again before start.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void ChangeBetTable(params object[] arrObjs)
    {
        long bet = (long)arrObjs[0];
        
        SetInfoTable(GameConfig.tableId, bet);

        for (int i = 0; i < listPlayersView.Count; i++)
        {
            listPlayersView[i].SetPassed(listPlayersView[i].IsMaster);
            listPlayersView[i].SetReady(false);
        }
        PopupAndLoadingScript.instance.toast.ShowToast(string.Format(GameBootstrap.Localization.Translate("change_bet_table"), bet));

        GameControl.instance.UnloadSceneIfLoaded("change_bet");
    }

    /// <summary>
    /// Shows the stored ChipBalance on the local seat once that seat is known.
    /// </summary>
    public override void UpdateMoney()
    {
        if (trPlayerVS != null)
        {
            trPlayerVS.SetMoney(GameBootstrap.PrefsStore.ChipBalance);
        }
    }
}
