/*
 * Drives an on-screen card table with up to four seats. Incoming table events reach the methods
 * tagged HandleUpdateEvent. These create, update or remove PlayersViewScriptMauBinh seat views in
 * listPlayersView and pass them to GameControl.ArrangeMauBinhSeats, while button clicks go back
 * out as named requests through Controller.OnHandleUIEvent. The flag isCountEnteredTable is set
 * when cards are dealt or a reconnect restores a round; while it holds, joins are parked in
 * objPlayersViewTemps and leaves in tempPlayersLeave. After a round ends, SetActiveCardHand waits
 * three seconds, then ControlViewPlayerLeaveTable applies the parked joins and leaves and clears
 * the flag. ShowCardTypes labels the local player's cards as a 3-5-5 split, and a separate group
 * of handlers keeps the jackpot amount and its lights in step.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Spine.Unity;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System;
using Us.Mobile.CoreBase;
using Interface;
using DG.Tweening;

public class MauBinhViewScript : BaseAppScript, IHasChanged
{
    /// <summary>
    /// Set in InitGameScriptInAwake, so the view can be reached as a static. If another instance
    /// wakes later, it overwrites this reference.
    /// </summary>
    public static MauBinhViewScript instance;//dinh nghia instance
    /// <summary>
    /// The seat view whose name equals PrefsStore.PlayerName, assigned by the three table-entry
    /// handlers. It stays null until one of them meets the local name, so the button handlers check
    /// it before use.
    /// </summary>
    private PlayersViewScriptMauBinh playerMe;
    [SerializeField]
    private Text idTableTxt, muccuocTxt, txt_game_name;
    [SerializeField]
    private GameObject objBatDau, objSanSang, objSoBai, objDoiChi, objXepBai,objXepLai , objPanelPlayers;
    [SerializeField]
    private GameObject bg_change_scene;
    [SerializeField]
    private Transform[] tf_pos_player;

    /// <summary>
    /// Seated views, searched by exact name through GetPlayersViewScript and capped at
    /// MAX_NGUOI_CHOI. Views for players who join during a round are held apart in
    /// objPlayersViewTemps until the round closes.
    /// </summary>
    public List<PlayersViewScriptMauBinh> listPlayersView = new List<PlayersViewScriptMauBinh>();

    /// <summary>
    /// Seat cap checked before each add. A view built while four views are already seated is
    /// destroyed instead of added.
    /// </summary>
    private int MAX_NGUOI_CHOI = 4;

    [SerializeField]
    private TimeCountDown timeCountDown;



    /// <summary>
    /// Each object created by the table-entry handlers is appended here. The list is then given to
    /// PulseScaleListCoroutine once ArrangeMauBinhSeats calls back, so the newly built views, which
    /// start at zero scale, are animated in.
    /// </summary>
    private List<GameObject> listDestroys = new List<GameObject>();
    private bool ischiabai = true;
    /// <summary>
    /// True from a deal or a reconnect until ControlViewPlayerLeaveTable finishes after the round.
    /// While it is true, arrivals are parked, leaves are queued, Back refuses to quit, and a change
    /// of table owner does not show the start button.
    /// </summary>
    private bool isCountEnteredTable;
    private bool isCountViewPlayerLeave;

    /// <summary>
    /// Views for players who arrive mid-round. GetPlayersViewScript does not search this list, so
    /// ready and owner events update these entries through their own loops.
    /// </summary>
    private List<PlayersViewScriptMauBinh> objPlayersViewTemps = new List<PlayersViewScriptMauBinh>();
    private List<TableStateData> listEndGame = new List<TableStateData>();
    /// <summary>
    /// Names of players who left mid-round, which can include the local player. The list is drained
    /// in order by ControlViewPlayerLeaveTable.
    /// </summary>
    private List<string> tempPlayersLeave = new List<string>();
    [SerializeField]
    private Image objItemChatAction;
    [SerializeField]
    private Text Txt_Jackpot;
    /// <summary>
    /// Holds the amount last received by UpdateMoneyJackpot. JackpotG adds to it locally, and the
    /// next server update overwrites that local total.
    /// </summary>
    private long value_jackpot = 0;

    protected override void InitGameScriptInAwake()
    {
        base.InitGameScriptInAwake();
        instance = this;//dinh nghia instance
    }

    /// <summary>
    /// The GameTableController is built with this view; every request below goes out through
    /// Controller.OnHandleUIEvent.
    /// </summary>
    protected override Interface.IController CreateController()
    {
        return new GameTableController(this);
    }

    protected override void InitGameScriptInStart()
    {
        // Two timed steps follow. DelayChiaBai sets up the table at the end of this frame, and
        // PlayNearToShot lays out the seats two seconds later. Chat history is emptied each time
        // the table opens.
        base.InitGameScriptInStart();
        
        StartCoroutine(DelayChiaBai());

        StartCoroutine(PlayNearToShot());
        GameControl.instance.historyChat.Clear();
    }
    [SerializeField]
    private Card card_show_mb;
    [SerializeField]
    private Text[] txt_typecards;
    [SerializeField]
    private Text[] txt_score_chi;
    [SerializeField]
    private GameObject obj_sap_ham, obj_sap_lang;
    /// <summary>
    /// Effect progress marker. Round end sets it to 0, the first effect started then moves it to 1,
    /// and a finished effect animation or DelayEffect's four seconds set it to 2.
    /// </summary>
    private int tableState;
    public int TableState
    {
        get
        {
            return tableState;
        }

        set
        {
            tableState = value;
        }
    }
    void Update()
    {
        base.Update();
        // Auto-submits the local arrangement once the countdown shows under 2 seconds, but only
        // once per deal: HandleChiaBai sets ischiabai and isCountEnteredTable, and clearing
        // ischiabai here stops a repeat submit on later frames, as the round's end clearing it
        // stops a submit when it sets the countdown to 0.
        if (timeCountDown.DisplayedSeconds < 2.0f && ischiabai && isCountEnteredTable)
        {
            ClickSoBai();

            ischiabai = false;
        }
    }

    /// <summary>
    /// Waits until the end of the first frame, then closes the login, room and lobby scenes and
    /// starts the table.
    /// </summary>
    IEnumerator DelayChiaBai()
    {
        yield return new WaitForEndOfFrame();

        {
            Card.SetTypeGame(99);
            GameControl.instance.UnloadSceneIfLoaded("login");
            GameControl.instance.UnloadSceneIfLoaded("room");

            GameControl.instance.UnloadLobbyScenes();

            // The cover is shown, and the loading overlay is given a 10 second limit, before the
            // controller starts, so the table stays hidden while its first state arrives.
            if (!bg_change_scene.activeSelf)
            {
                bg_change_scene.SetActive(true);
            }
            PopupAndLoadingScript.instance.ShowLoading(10f);
            Controller.StartController();
            // Reparented onto the players panel because SpawnEmojiEffect uses it to fly emoji
            // between seat views that live on that panel.
            objItemChatAction.transform.SetParent(objPanelPlayers.transform);
            SetJackpot();

            // Two endless loops in opposite phase: light 1 fades out then in, light 2 fades in
            // then out, each step taking 0.2 seconds, so the pair blink in turn.
            DOTween.Sequence().Append(obj_light_1.DOFade(0, 0.2f)).Append(obj_light_1.DOFade(1, 0.2f)).SetLoops(-1).Play();
            DOTween.Sequence().Append(obj_light_2.DOFade(1, 0.2f)).Append(obj_light_2.DOFade(0, 0.2f)).SetLoops(-1).Play();
            // The jackpot visuals start in the off state; JackpotOnOff later switches them on or
            // off.
            EffectJackPot(false);
            obj_chip.SetActive(false);
        }
    }

    /// <summary>
    /// Lays out whatever seat views exist two seconds after start, with no entry animation, in case
    /// the entry handlers have not done so.
    /// </summary>
    IEnumerator PlayNearToShot()
    {
        yield return new WaitForSeconds(2.0f);
        GameControl.instance.ArrangeMauBinhSeats(listPlayersView, tf_pos_player, false, null);
    }

    #region CALL EVENT MESSAGE FROM SERVER
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]//lắng nghe event SetInfoTable
    void SetInfoTable(params object[] vars)
    {
        GameConfig.tableId = (int)vars[0];
        GameConfig.tableBet = (long)vars[1];
        idTableTxt.text = "ID " + GameConfig.tableId;
        muccuocTxt.text = "Mức cược " + GameConfig.tableBet;

        //ẩn đi nếu đang đánh mới vào bàn
        if (card_show_mb != null)
        {
            card_show_mb.SetActive(false);
        }
        string stringtemps;
        // The game name comes from nameMap by the current game id. When there is no entry, or the
        // entry is empty, the label keeps its previous text.
        GameConfig.nameMap.TryGetValue(GameBootstrap.PrefsStore.CurrentGameId, out stringtemps);
        if (!string.IsNullOrEmpty(stringtemps))
        {
            txt_game_name.text = stringtemps;
        }

    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void ShowMessage(params object[] vars)
    {
        string msg = (string)vars[0];
        PopupAndLoadingScript.instance.toast.ShowToast(msg);
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]//lắng nghe event HandleVaoBanBinhThuong
    void HandleVaoBanBinhThuong(params object[] vars)
    {
        GameControl.instance.IsView = false;
        List<TableStateData> users = (List<TableStateData>)vars[0];

        //khoi tao tat ca cac object vao store
        for (int i = 0; i < users.Count; i++)
        {
            PlayersViewScriptMauBinh tmpView = GetPlayersViewScript(users[i].Name);

            // A new view is only built for a name that is not already seated.
            if (tmpView == null)//neu khong ton tai thi tao moi
            {
                GameObject tmpObj = Instantiate(PopupAndLoadingScript.instance.objPlayerMauBinh);
                tmpObj.transform.SetParent(objPanelPlayers.transform);
                tmpObj.transform.localPosition = Vector3.zero;
                tmpObj.transform.localScale = Vector3.zero;
                listDestroys.Add(tmpObj);
                tmpView = tmpObj.GetComponent<PlayersViewScriptMauBinh>();
                tmpView.InitPlayer(users[i].Name, users[i].Money.ToString(), users[i].Vip, users[i].Avatar, users[i].FacebookId);
                tmpView.SetMaster(users[i].IsMaster);
                if (users[i].IsMaster)
                {
                    tmpView.SetActiveTurn(true);
                }
                else
                {
                    tmpView.SetReady(users[i].IsReady);
                    tmpView.SetActiveTurn(users[i].IsReady);
                }
                tmpView.cardMauBinh.InitializeHands();
                tmpView.cardMauBinh.ResetHandLayout(false);
                tmpView.gameObject.SetActive(false);


                if (tmpView.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
                {
                    playerMe = tmpView;
                    // A non-owner gets only the ready button. When the local player owns the
                    // table, this is replaced below: the start button appears only if at least one
                    // other user is listed.
                    SetActionButtons(false, true, false, false, false, false);
                    tmpView.cardMauBinh.SetHandsActive(true);
                    if (tmpView.IsMaster)
                    {
                        if (users.Count > 1)
                        {
                            SetActionButtons(true, false, false, false, false, false);
                        }
                        else
                        {
                            SetActionButtons(false, false, false, false, false, false);
                        }
                    }
                }
                else
                {
                    tmpView.cardMauBinh.SetHandsActive(false);
                }
                // A view that cannot be seated because of the cap or a duplicate is destroyed,
                // though it stays in listDestroys.
                if (!listPlayersView.Contains(tmpView))
                {
                    if (listPlayersView.Count < MAX_NGUOI_CHOI)
                    {
                        listPlayersView.Add(tmpView);
                    }
                    else
                    {
                        Destroy(tmpView.gameObject);
                    }
                }
                else
                {
                    Destroy(tmpView.gameObject);
                }
            }
            else
            {
                tmpView.InitPlayer(users[i].Name, users[i].Money.ToString(), users[i].Vip, users[i].Avatar, users[i].FacebookId);
                //update trang thái sẵn sáng
                tmpView.SetMaster(users[i].IsMaster);
                if (users[i].IsMaster)
                {
                    tmpView.SetActiveTurn(true);
                }
                else
                {
                    tmpView.SetReady(users[i].IsReady);
                    tmpView.SetActiveTurn(users[i].IsReady);
                }

                if (tmpView.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
                {
                    playerMe = tmpView;
                    tmpView.cardMauBinh.SetHandsActive(true);
                    if (tmpView.IsMaster)
                    {
                        // Unlike the new-view branch, a seated owner gets the start button here
                        // whatever the number of users.
                        SetActionButtons(true, false, false, false, false, false);
                    }
                    else
                    {
                        SetActionButtons(false, true, false, false, false, false);
                    }

                }
                else
                {
                    tmpView.cardMauBinh.SetHandsActive(false);
                }

            }
        }
        // Seats are arranged first, and the pulse animation of every created view runs from the
        // arrangement's callback.
        GameControl.instance.ArrangeMauBinhSeats(listPlayersView, tf_pos_player, false, delegate
          {
              StartCoroutine(GameControl.instance.PulseScaleListCoroutine(listDestroys));
          });
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleVaoBanDangDanh(params object[] vars)
    {
        GameControl.instance.IsView = false;
        SetActionButtons(false, false, false, false, false, false);
        List<TableStateData> users = (List<TableStateData>)vars[0];

        // Old views are destroyed before the rebuild, so a repeat of this event never leaves two
        // views under one name.
        if (listPlayersView.Count > 0)
        {
            for (int i = 0; i < listPlayersView.Count; i++)
            {
                GameObject tscr = listPlayersView[i].gameObject;
                Destroy(tscr);
            }
            listPlayersView.Clear();
        }
        //khoi tao tat ca cac object vao store
        for (int i = 0; i < users.Count; i++)
        {

            GameObject tmpObj = Instantiate(PopupAndLoadingScript.instance.objPlayerMauBinh);
            tmpObj.transform.SetParent(objPanelPlayers.transform);
            tmpObj.transform.localPosition = Vector3.zero;
            tmpObj.transform.localScale = Vector3.zero;
            listDestroys.Add(tmpObj);

            PlayersViewScriptMauBinh tscr = tmpObj.GetComponent<PlayersViewScriptMauBinh>();
            if (tscr != null)
            {
                tscr.InitPlayer(users[i].Name, users[i].Money.ToString(), users[i].Vip, users[i].Avatar, users[i].FacebookId);
                tscr.SetMaster(users[i].IsMaster);
                if (tscr.IsMaster)
                {
                    tscr.SetActiveTurn(true);
                }

                tscr.gameObject.SetActive(false);
                tscr.cardMauBinh.InitializeHands();
                if (tscr.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
                {
                    playerMe = tscr;
                }

                if (!listPlayersView.Contains(tscr))
                {
                    if (listPlayersView.Count < MAX_NGUOI_CHOI)
                    {
                        listPlayersView.Add(tscr);
                    }
                    else
                    {
                        Destroy(tscr.gameObject);
                    }

                }
                else
                {
                    Destroy(tscr.gameObject);
                }

            }

        }

        GameControl.instance.ArrangeMauBinhSeats(listPlayersView, tf_pos_player, false , delegate
        {
             StartCoroutine(GameControl.instance.PulseScaleListCoroutine(listDestroys));
        });
    }
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleVaoBanReconnect(params object[] vars)
    {
        List<TableStateData> users = (List<TableStateData>)vars[0];
        SetActionButtons(false, false, false, false, false, false);
        if (listPlayersView.Count <= 0)
        {
            //khoi tao tat ca cac object vao store
            for (int i = 0; i < users.Count; i++)
            {
                GameObject tmpObj = Instantiate(PopupAndLoadingScript.instance.objPlayerMauBinh);
                tmpObj.transform.SetParent(objPanelPlayers.transform);
                tmpObj.transform.localScale = Vector3.one;
                listDestroys.Add(tmpObj);
                PlayersViewScriptMauBinh tscr = tmpObj.GetComponent<PlayersViewScriptMauBinh>();
                if (tscr != null)
                {
                    tscr.InitPlayer(users[i].Name, users[i].Money.ToString(), users[i].Vip, users[i].Avatar, users[i].FacebookId);
                    tscr.SetMaster(users[i].IsMaster);
                    if (tscr.IsMaster)
                    {
                        tscr.SetActiveTurn(true);
                    }
                    else
                    {
                        tscr.SetActiveTurn(users[i].IsReady);
                    }
                    tscr.cardMauBinh.InitializeHands();
                    tmpObj.SetActive(false);
                    if (tscr.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
                    {
                        playerMe = tscr;
                        tscr.cardMauBinh.SetHandsActive(true);
                    }
                    else
                    {
                        tscr.cardMauBinh.SetHandsActive(false);
                    }

                    if (!listPlayersView.Contains(tscr))
                    {
                        if (listPlayersView.Count < MAX_NGUOI_CHOI)
                        {
                            listPlayersView.Add(tscr);
                        }
                        else
                        {
                            Destroy(tscr.gameObject);
                        }

                    }
                    else
                    {
                        Destroy(tscr.gameObject);
                    }
                }
            }
            GameControl.instance.ArrangeMauBinhSeats(listPlayersView, tf_pos_player, false, null);
        }
        else
        {
            for (int i = 0; i < users.Count; i++)
            {
                PlayersViewScriptMauBinh tmpView = GetPlayersViewScript(users[i].Name);
                if (tmpView != null)
                {
                    tmpView.InitPlayer(users[i].Name, users[i].Money.ToString(), users[i].Vip, users[i].Avatar, users[i].FacebookId);
                    tmpView.SetMaster(users[i].IsMaster);
                    if (tmpView.IsMaster)
                    {
                        tmpView.SetActiveTurn(true);
                    }
                    if (tmpView.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
                    {
                        playerMe = tmpView;
                    }
                }
            }
        }

        for (int i = 0; i < users.Count; i++)
        {
            PlayersViewScriptMauBinh tscrtemp = GetPlayersViewScript(users[i].Name);
            if (tscrtemp != null)
            {
                // The flag is copied into a local so the DealCards callback uses this
                // user's value.
                bool isSynced = users[i].IsSynced;
                if (users[i].Name.Equals(GameBootstrap.PrefsStore.PlayerName))
                {
                    tscrtemp.cardMauBinh.DealCards(users[i].Cards, true, () =>
                  {
                      // After the deal, the local player gets the submit, arrange and swap buttons
                      // (SoBai, XepBai, DoiChi).
                      SetActionButtons(false, false, true, true, false, true);
                  });
                    ShowCardTypes(users[i].Cards);
                }
                else
                {
                    tscrtemp.cardMauBinh.DealCards(users[i].Cards, false, () =>
                    {
                        // An opponent whose data is marked synced has their hands arranged once
                        // dealt; other opponents are left as dealt.
                        if (isSynced)
                        {
                            tscrtemp.cardMauBinh.ArrangeHands(false);
                        }
                    });
                }

            }
        }

        // Marks the round as running, so later joins and leaves are queued instead of applied at
        // once.
        isCountEnteredTable = true;
    }
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleNguoiChoiKhacVaoBan(params object[] vars)
    {
        TableStateData users = (TableStateData)vars[0];
        // With no seats built yet, the join is retried one second later through ChoTatCaVaoDa. The
        // retry repeats each second until some seat view exists.
        if (listPlayersView.Count <= 0)
        {
            StartCoroutine(ChoTatCaVaoDa(users));
            return;
        }
        StopCoroutine("ChoTatCaVaoDa");
        GameObject tmpObj = Instantiate(PopupAndLoadingScript.instance.objPlayerMauBinh);
        tmpObj.transform.SetParent(objPanelPlayers.transform);
        tmpObj.transform.localPosition = Vector3.zero;
        tmpObj.transform.localScale = Vector3.zero;
        PlayersViewScriptMauBinh tmpView = tmpObj.GetComponent<PlayersViewScriptMauBinh>();
        if (tmpView != null)
        {
            tmpView.InitPlayer(users.Name, users.Money.ToString(), users.Vip, users.Avatar, users.FacebookId);
            tmpView.SetMaster(users.IsMaster);
            tmpView.cardMauBinh.InitializeHands();
            tmpView.cardMauBinh.SetHandsActive(false);
            tmpView.gameObject.SetActive(false);

            if (!isCountEnteredTable)
            {
                if (GetPlayersViewScript(users.Name) == null)
                {
                    if (listPlayersView.Count < MAX_NGUOI_CHOI)
                    {
                        listPlayersView.Add(tmpView);
                        SoundControl.instance.PlaySound("knock", false);
                    }
                    else
                    {
                        Destroy(tmpView.gameObject);
                    }


                }
                else
                {
                    Destroy(tmpView.gameObject);
                }
            }
            else
            {
                objPlayersViewTemps.Add(tmpView);
            }


        }
        if (!isCountEnteredTable)
        {
            GameControl.instance.ArrangeMauBinhSeats(listPlayersView, tf_pos_player, false, delegate
            {
                StartCoroutine(GameControl.instance.PulseScaleCoroutine(tmpObj));
            });
            // The local owner gets the start button as soon as a second player is seated.
            if (listPlayersView.Count > 1)
            {
                if (playerMe != null && playerMe.IsMaster)
                {
                    SetActionButtons(true, false, false, false, false, false);
                }
            }
        }

    }

    IEnumerator ChoTatCaVaoDa(TableStateData upUser)
    {
        yield return new WaitForSeconds(1.0f);
        // The single argument becomes vars[0] through params, matching the shape the event
        // dispatch uses.
        HandleNguoiChoiKhacVaoBan(upUser);
    }
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleNguoiChoiSanSang(params object[] vars)
    {
        string accName = (string)vars[0];
        PlayersViewScriptMauBinh tmpView = GetPlayersViewScript(accName);
        if (tmpView != null)
        {
            if (!tmpView.IsMaster)
            {
                tmpView.SetReady(true);//hien thi ready
            }
            tmpView.SetActiveTurn(true);
        }
        for (int i = 0; i < objPlayersViewTemps.Count; i++)
        {

            if (accName.Equals(objPlayersViewTemps[i].GetPlayerName()))
            {

                if (!objPlayersViewTemps[i].IsMaster)
                {
                    objPlayersViewTemps[i].SetReady(true);//hien thi ready
                }
                objPlayersViewTemps[i].SetActiveTurn(true);
                break;
            }
        }
        if (accName.Equals(GameBootstrap.PrefsStore.PlayerName))
        {
            SetActionButtons(false, false, false, false, false, false);
        }
    }
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleChuyenChuBan(params object[] vars)
    {
        string accName = (string)vars[0];

        for (int i = 0; i < listPlayersView.Count; i++)
        {
            listPlayersView[i].SetMaster(false);
        }
        PlayersViewScriptMauBinh playerOwner = GetPlayersViewScript(accName);
        if (playerOwner != null)
        {
            playerOwner.SetMaster(true);
            playerOwner.SetActiveTurn(true);
            playerOwner.SetReady(false);
        }

        //xử lý trong bàn tạm thời

        for (int i = 0; i < objPlayersViewTemps.Count; i++)
        {
            if (accName.Equals(objPlayersViewTemps[i].GetPlayerName()))
            {

                objPlayersViewTemps[i].SetMaster(true);
                objPlayersViewTemps[i].SetReady(false);
                objPlayersViewTemps[i].SetActiveTurn(true);
                break;
            }
        }
        if (accName.Equals(GameBootstrap.PrefsStore.PlayerName) && !isCountEnteredTable)
        {
            SetActionButtons(true, false, false, false, false, false);
            isCountViewPlayerLeave = true;
        }
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleChiaBai(params object[] vars)
    {
        isCountEnteredTable = true;
        ischiabai = true;
        int[] c = (int[])vars[0];
        int idTimer = (int)vars[1];
        SetActionButtons(false, false, false, false, false, false);
        for (int i = 0; i < listPlayersView.Count; i++)
        {
            if (listPlayersView[i].IsActiveTurn)
            {
                listPlayersView[i].SetReady(false);

                if (listPlayersView[i].GetPlayerName().ToLower().Equals(GameBootstrap.PrefsStore.PlayerName.ToLower()))
                {
                    // The local hands are reset before the deal, so cards from an earlier round
                    // are cleared first.
                    listPlayersView[i].cardMauBinh.ResetHands();
                    listPlayersView[i].cardMauBinh.SetHandsActive(true);
                    listPlayersView[i].cardMauBinh.DealCards(c, true, delegate
                    {
                        SetActionButtons(false, false, true, true, false, true);


                    });
                }
                else
                {
                    listPlayersView[i].cardMauBinh.SetHandsActive(false);
                    listPlayersView[i].cardMauBinh.DealCards(c, false, null);
                }


            }

        }
        // The countdown runs five seconds short of the server limit: a limit of 60 starts the
        // display at 55, and Update auto-submits once it shows under 2, about 53 seconds after the
        // deal.
        timeCountDown.StartCountDown(idTimer - 5, true, null);
        ShowCardTypes(c);
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleXepXong(params object[] vars)
    {
        string accName = (string)vars[0];
        PlayersViewScriptMauBinh nguoinay = GetPlayersViewScript(accName);
        if (nguoinay != null)
        {
            nguoinay.ShowArrangedEffect();
            if (accName.Equals(GameBootstrap.PrefsStore.PlayerName))
            {
                SetActionButtons(false, false, false, false, true, false);
                nguoinay.cardMauBinh.SetHandsActive(false);
            }
        }
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleXepLai(params object[] vars)
    {
        string accName = (string)vars[0];
        PlayersViewScriptMauBinh nguoinay = GetPlayersViewScript(accName);
        if (nguoinay != null)
        {
            nguoinay.HideArrangedEffect();
            if (accName.Equals(GameBootstrap.PrefsStore.PlayerName))
            {
                SetActionButtons(false, false, true, true, false, true);
                nguoinay.cardMauBinh.SetHandsActive(true);
            }
        }
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleInvite(params object[] vars)
    {
        UserSummary[] users = (UserSummary[])vars[0];
        if (users.Length <= 0)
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
            //load thư viện nếu cần
            LoadAssetBundle.LoadScene("invite_friend", "invite_friend", delegate
            {
                InviteFriendViewScript.instance.SetInviteFriends(users);
            }, 0.01f);
        }

    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]//lắng nghe event HandleChat trong game
    void HandleChatTrongGame(params object[] vars)
    {
        string accName = (string)vars[0];
        string fromAcc = (string)vars[1];
        string text = (string)vars[2];
        string actionChat = (string)vars[3];
        PlayersViewScriptMauBinh tmpView = GetPlayersViewScript(accName);
        if (tmpView != null)
        {
            if (!string.IsNullOrEmpty(text))
            {
                tmpView.ShowChat(text);
                GameControl.instance.AddChatHistory(accName, text, "", 0,null);
            }
            else if (actionChat.Equals("*f1") || actionChat.Equals("*f2") || actionChat.Equals("*f3") || actionChat.Equals("*f4") || actionChat.Equals("*f5") || actionChat.Equals("*f6") || actionChat.Equals("*f7"))
            {
                PlayersViewScriptMauBinh fromAccView = GetPlayersViewScript(fromAcc);
                if (fromAccView != null)
                {
                    GameControl.instance.SpawnEmojiEffect(tmpView.transform, fromAccView.transform, actionChat, objItemChatAction);
                }
            }
            else
            {
                tmpView.ShowEmotion(actionChat);
                GameControl.instance.AddChatHistory(accName, "", actionChat, 0,null);
            }
            EventExtensions.Publish(this, ChatEventType.ON_CHAT);
        }
    }

    public void ResetAllPlayers()
    {
        for (int i = 0; i < listPlayersView.Count; i++)
        {
            listPlayersView[i].HideChatAction();
        }
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void KetThucGameRoiGameMoiThoi(params object[] vars)
    {
        // The jackpot amount is asked for again only when the tick is showing, which EffectJackPot
        // turns on with the jackpot.
        if (img_tick.activeSelf)
        {
            SetJackpot();
        }
        isCountViewPlayerLeave = false;
        // Set back to 0 so the next effect call marks the start of a new effect sequence.
        TableState = 0;
        listEndGame.Clear();
        listEndGame.AddRange((List<TableStateData>)vars[0]);
        bool check4v4 = (bool)vars[1];
        bool checkToTrang = (bool)vars[2];
        for (int i = 0; i < listEndGame.Count; i++)
        {
            PlayersViewScriptMauBinh tmpView = GetPlayersViewScript(listEndGame[i].Name);
            if (tmpView != null)
            {
                if (tmpView.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
                {
                    GameBootstrap.PrefsStore.ChipBalance = listEndGame[i].Money;
                    SetActionButtons(false, false, false, false, false, false);
                    tmpView.cardMauBinh.ShowResult(listEndGame[i], check4v4, checkToTrang);
                    tmpView.cardMauBinh.SetHandsActive(false);
                }
                else
                {
                    tmpView.cardMauBinh.ShowResult(listEndGame[i], check4v4, checkToTrang);
                }
                tmpView.ShowEffectText(string.Empty);
            }
        }
        // The loop indexes txt_score_chi with txt_typecards' length, so the score array must be at
        // least as long.
        for (int i = 0; i < txt_typecards.Length; i++)
        {
            txt_typecards[i].gameObject.SetActive(false);
            txt_score_chi[i].gameObject.SetActive(false);
        }
        // Cleared before the countdown is set to 0, so Update, seeing under two seconds, does not
        // send an arrangement after the round is over.
        ischiabai = false;
        timeCountDown.StartCountDown(0f, false, null);
    }

    public void SetActiveCardHand()
    {
        // Counts finished games only while Vip is 0 or less. From the second such game
        // onward, every call sends UpVipRequest again.
        if (GameBootstrap.PrefsStore.Vip <= 0)
        {
            GameControl.instance.NumGames++;
            GameControl.instance.NumGamesXD = 0;
            if (GameControl.instance.NumGames >= 2)
            {
                Controller.OnHandleUIEvent("UpVipRequest");
            }
        }

        // CancelInvoke then Invoke means repeated calls within three seconds restart the timer.
        // DelaySetActiveCardHand runs once, three seconds after the last call.
        CancelInvoke("DelaySetActiveCardHand");
        Invoke("DelaySetActiveCardHand", 3.0f);


    }

    void DelaySetActiveCardHand()
    {
        for (int i = 0; i < listPlayersView.Count; i++)
        {
            if (listPlayersView[i] != null)
            {
                listPlayersView[i].SetActiveCardHand();
            }
        }
        isCountViewPlayerLeave = true;
        StartCoroutine(ControlViewPlayerLeaveTable());


    }
    public void PlayEmoteOnPlayer(PlayersViewScriptMauBinh playercs, string toAcc, UnityAction actionStart)
    {
        try
        {
            if (TableState == 0)
            {
                TableState = 1;
            }
            PlayersViewScriptMauBinh playerTo = GetPlayersViewScript(toAcc);
            if (playerTo != null)
            {
                playercs.PlayTankEffect(playerTo.transform, delegate
                {
                    // The bullet prefab is loaded from the bundle on first use and cached in the
                    // serialized field, so later calls, or a prefab set in the inspector, skip the
                    // load.
                    if (obj_sap_ham == null)
                    {
                        Logger.LogMessage("Chuan bi tai bundle sap ham", null);
                        LoadAssetBundle.LoadPrefab("prefabs", "BulletTank", delegate (GameObject prefab)
                        {
                            Logger.LogMessage("Tai sap ham thanh cong", null);
                            obj_sap_ham = prefab;
                            // The cached prefab is deactivated so each clone starts inactive, and
                            // the clone is only shown after its position is set.
                            obj_sap_ham.SetActive(false);
                            {
                                GameObject bullet = Instantiate(obj_sap_ham);
                                bullet.transform.SetParent(objPanelPlayers.transform);
                                bullet.transform.SetAsLastSibling();
                                bullet.transform.localScale = Vector3.one;
                                // The bullet shares the players panel with the seat views, so
                                // copying the target's local position puts it over that seat.
                                bullet.transform.localPosition = playerTo.transform.localPosition;
                                bullet.SetActive(true);
                                bullet.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation", false).Complete += delegate
                                {
                                    Destroy(bullet);
                                    TableState = 2;
                                };
                            }


                        }, null);
                        // When the prefab must be loaded, TableState still reaches 2 after four
                        // seconds, whether or not the load has finished.
                        StartCoroutine(DelayEffect());
                    }
                    else
                    {
                        GameObject bullet = Instantiate(obj_sap_ham);
                        bullet.transform.SetParent(objPanelPlayers.transform);
                        bullet.transform.SetAsLastSibling();
                        bullet.transform.localScale = Vector3.one;
                        bullet.transform.localPosition = playerTo.transform.localPosition;
                        bullet.SetActive(true);
                        bullet.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation", false).Complete += delegate
                        {
                            Destroy(bullet);
                            TableState = 2;
                        };
                    }
                });
            }
            if (actionStart != null)
            {
                actionStart.Invoke();
            }
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, null);
        }
    }

    public void PlaySapLangEffect(PlayersViewScriptMauBinh playercs, UnityAction actionStart)
    {
        try
        {
            if (TableState == 0)
            {
                TableState = 1;
            }
            if (playercs != null)
            {
                if (obj_sap_lang == null)
                {
                    Logger.LogMessage("Chuan bi tai bundle sap lang", null);
                    LoadAssetBundle.LoadPrefab("prefabs", "Rocket", delegate (GameObject prefab)
                    {
                        Logger.LogMessage("Tai sap lang thanh cong", null);
                        obj_sap_lang = prefab;
                        obj_sap_lang.SetActive(false);

                        for (int i = 0; i < listPlayersView.Count; i++)
                        {
                            if (!playercs.GetPlayerName().Equals(listPlayersView[i].GetPlayerName()))
                            {
                                GameObject bullet = Instantiate(obj_sap_lang);
                                bullet.transform.SetParent(objPanelPlayers.transform);
                                bullet.transform.SetAsLastSibling();
                                bullet.transform.localScale = Vector3.one;
                                var tmpvt = listPlayersView[i].transform.localPosition;
                                tmpvt.y -= 140.0f;
                                bullet.transform.localPosition = tmpvt;
                                bullet.SetActive(true);
                                bullet.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation", false).Complete += delegate
                                {
                                    Destroy(bullet);
                                    TableState = 2;
                                };


                            }
                        }
                    }, null);
                    StartCoroutine(DelayEffect());
                }
                else
                {
                    for (int i = 0; i < listPlayersView.Count; i++)
                    {
                        if (!playercs.GetPlayerName().Equals(listPlayersView[i].GetPlayerName()))
                        {
                            GameObject bullet = Instantiate(obj_sap_lang);
                            bullet.transform.SetParent(objPanelPlayers.transform);
                            bullet.transform.SetAsLastSibling();
                            bullet.transform.localScale = Vector3.one;
                            var tmpvt = listPlayersView[i].transform.localPosition;
                            tmpvt.y -= 140.0f;
                            bullet.transform.localPosition = tmpvt;
                            bullet.SetActive(true);
                            bullet.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "animation", false).Complete += delegate
                            {
                                Destroy(bullet);
                                TableState = 2;
                            };
                        }
                    }
                }
            }

            if (actionStart != null)
            {
                actionStart.Invoke();
            }
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, null);
        }
    }

    /// <summary>
    /// Sets TableState to 2 four seconds after a prefab load begins, so the state advances without
    /// waiting for the bundle.
    /// </summary>
    IEnumerator DelayEffect()
    {
        yield return new WaitForSeconds(4.0f);
        TableState = 2;
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void LeaveTable(params object[] vars)
    {
        string accName = (string)vars[0];
        if (accName.Equals(GameBootstrap.PrefsStore.PlayerName) || accName.Equals(GameConfig.tableId.ToString()))
        {
            if (!isCountEnteredTable)
            {
                GameControl.instance.cubeia.SetSnapshotListener(null);
                GameControl.instance.cubeia.SetCreateTableListener(null);
                GameControl.instance.cubeia.SetTableListener(null);
                Controller.StopController();
                Invoke("DelayOutTable", 1.5f);
                return;
            }
        }

        if (isCountEnteredTable)
        {
            tempPlayersLeave.Add(accName);
        }
        else
        {
            PlayersViewScriptMauBinh players = GetPlayersViewScript(accName);

            if (players != null)
            {
                // The view is removed from the list at once, while the fade runs. When the fade's
                // callback re-seats the players, the departed view is already excluded.
                StartCoroutine(GameControl.instance.FadeOutCoroutine(players.gameObject, delegate
                {
                    GameControl.instance.ArrangeMauBinhSeats(listPlayersView, tf_pos_player, true, null);
                }));
                listPlayersView.Remove(players);
            }
            // With one player or none left, no round can start, so all buttons are hidden.
            if (listPlayersView.Count <= 1)
            {
                SetActionButtons(false, false, false, false, false, false);
            }
        }


    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void NhanTienTuSV(params object[] vars)
    {
        PlayersViewScriptMauBinh playerReceive = GetPlayersViewScript((string)vars[0]);
        long getPlayerReceiveFromSV = (long)vars[1];
        if (playerReceive != null)
        {
            getPlayerReceiveFromSV = getPlayerReceiveFromSV + playerReceive.Money;
            playerReceive.Money = getPlayerReceiveFromSV;
            playerReceive.SetMoney(getPlayerReceiveFromSV);
        }
    }
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void ShowUpVip(params object[] vars)
    {

        playerMe.SetVipLevel(1);
        PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_msg_up_vip"));
    }
    private int countReconnect;
    /// <summary>
    /// A leave asked for while disconnected: once connected again the leave is sent; until then
    /// the connection is retried up to 4 times, one second apart, before the user is asked to
    /// retry.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void WaitConnectToLeaveTable(params object[] vars)
    {
        if (GameControl.instance.cubeia.IsConnected())
        {
            Controller.OnHandleUIEvent("LeaveTableRequest");
            countReconnect = 0;
        }
        else if (countReconnect < 4)
        {
            GameControl.instance.cubeia.Connect(GameConfig.serverIp, GameConfig.ConnectionPortPrimary);
            countReconnect++;
            StartCoroutine(DelayWaitConnectToLeaveTable());
        }
        else
        {
            // After four failed connects the counter resets and the retry message appears.
            // Confirming it starts a new cycle of up to four attempts, one second apart.
            countReconnect = 0;
            PopupAndLoadingScript.instance.HideLoading();
            if (PopupAndLoadingScript.instance.messageSytem != null)
            {
                PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("reconect_retry"), delegate
                {
                    StartCoroutine(DelayWaitConnectToLeaveTable());
                });
            }
        }
    }

    IEnumerator DelayWaitConnectToLeaveTable()
    {
        yield return new WaitForSeconds(1.0f);
        WaitConnectToLeaveTable();
    }

    /// <summary>
    /// DelayOutTable can be invoked from LeaveTable and from ControlViewPlayerLeaveTable. The flag
    /// limits the room scene load to once per instance.
    /// </summary>
    bool isDismissPlay = false;
    void DelayOutTable()
    {
        if (!isDismissPlay)
        {
            isDismissPlay = true;
            PopupAndLoadingScript.instance.messageSytem.HideAlert();
            PopupAndLoadingScript.instance.ClearAllPopups();
            LoadAssetBundle.LoadScene("room", "room", null, 0.01f);
        }
    }

    IEnumerator ControlViewPlayerLeaveTable()
    {
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < tempPlayersLeave.Count; i++)
        {
            if (tempPlayersLeave[i].Equals(GameBootstrap.PrefsStore.PlayerName))
            {
                GameControl.instance.cubeia.SetSnapshotListener(null);
                GameControl.instance.cubeia.SetCreateTableListener(null);
                GameControl.instance.cubeia.SetTableListener(null);
                Controller.StopController();
                Invoke("DelayOutTable", 1.5f);
                yield break;
            }
            else
            {
                PlayersViewScriptMauBinh objPlayersView = GetPlayersViewScript(tempPlayersLeave[i]);
                for (int j = 0; j < objPlayersViewTemps.Count; j++)
                {
                    PlayersViewScriptMauBinh views = objPlayersViewTemps[j];

                    if (tempPlayersLeave[i].Equals(views.GetPlayerName()))
                    {
                        Destroy(views.gameObject);
                        objPlayersViewTemps.RemoveAt(j);
                        break;
                    }
                }

                if (objPlayersView != null)
                {
                    Destroy(objPlayersView.gameObject);
                    listPlayersView.Remove(objPlayersView);
                }

            }
        }
        tempPlayersLeave.Clear();
        // Parked arrivals are seated only if their name is not already seated and a seat is free.
        // The parked list is cleared afterwards either way.
        for (int i = 0; i < objPlayersViewTemps.Count; i++)
        {
            if (GetPlayersViewScript(objPlayersViewTemps[i].GetPlayerName()) == null)
            {
                if (listPlayersView.Count < MAX_NGUOI_CHOI)
                {
                    listPlayersView.Add(objPlayersViewTemps[i]);
                    SoundControl.instance.PlaySound("knock", false);
                }
            }
        }
        // Object references are copied into a new list first, because objPlayersViewTemps is
        // cleared before the pulse callback runs.
        List<GameObject> tmpgameobjects2 = new List<GameObject>();
        for (int j = 0; j < objPlayersViewTemps.Count; j++)
        {
            tmpgameobjects2.Add(objPlayersViewTemps[j].gameObject);
        }
        GameControl.instance.ArrangeMauBinhSeats(listPlayersView, tf_pos_player, true, delegate
        {
            StartCoroutine(GameControl.instance.PulseScaleListCoroutine(tmpgameobjects2));
        });
        objPlayersViewTemps.Clear();
        // Buttons return to the pre-round state: the start button for the owner, the ready button
        // for others.
        if (playerMe != null)
        {
            if (playerMe.IsMaster)
            {
                SetActionButtons(true, false, false, false, false, false);
            }
            else
            {
                SetActionButtons(false, true, false, false, false, false);
            }
        }
        // Ends round mode, so new joins and leaves apply at once again. With one seat or none, the
        // buttons are hidden.
        isCountEnteredTable = false;
        if (listPlayersView.Count <= 1)
        {
            SetActionButtons(false, false, false, false, false, false);
        }
    }
    #endregion

    #region GET COMPONENT

    PlayersViewScriptMauBinh GetPlayersViewScript(string toAcc)
    {
        for (int i = 0; i < listPlayersView.Count; i++)
        {
            if (toAcc.Equals(listPlayersView[i].GetPlayerName()))
            {
                return listPlayersView[i];
            }
        }
        return null;
    }

    #endregion

    #region CLICK SOUND CLICK BUTTON
    public void Back()
    {

        if (!isCountEnteredTable)
        {
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_quittable"), delegate
            {
                if (!isCountEnteredTable)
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

    public void ClickInvite()
    {
        //Hien thi invite list
        Controller.OnHandleUIEvent("InviteRequest");
    }
    public void ClickHu()
    {
        Controller.OnHandleUIEvent("JackpotRequest");
    }
    public void Click_Rule_Help()
    {
        LoadAssetBundle.LoadScene("rule_help", "rule_help", null, 0.01f);
    }

    public void Click_HU_Help()
    {
        LoadAssetBundle.LoadScene("hu_help", "hu_help", null, 0.01f);
    }
    #endregion

    #region CALL CLICK BUTTON
    public void ClickBatDau()
    {
        for (int i = 0; i < listPlayersView.Count; i++)
        {
            if (!listPlayersView[i].IsActiveTurn)
            {
                PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_tat_ca_san_sang"));
                return;
            }
        }
        Controller.OnHandleUIEvent("BatDauRequest");
        SoundControl.instance.PlaySound("click", false);

    }

    public void ClickSanSang()
    {
        Controller.OnHandleUIEvent("SanSangRequest");
        SoundControl.instance.PlaySound("click", false);
    }
    public void ClickXepLai()
    {
        Controller.OnHandleUIEvent("XepLaiRequest");
        SoundControl.instance.PlaySound("click", false);
    }
    public void ClickSoBai()
    {
        if (playerMe != null)
        {
            Controller.OnHandleUIEvent("SoBaiRequest", new object[] { playerMe.cardMauBinh.GetAllCardIds() });
        }
        SoundControl.instance.PlaySound("click", false);
    }

    public void ClickDoiChi()
    {
        if (playerMe != null)
        {
            playerMe.cardMauBinh.SwapMiddleAndBackHands();
        }
        ShowCardTypes(playerMe.cardMauBinh.GetAllCardIds());
        SoundControl.instance.PlaySound("click", false);
    }

    public void ClickXepBai()
    {
        if (playerMe != null)
        {
            playerMe.cardMauBinh.RotateHandCards();
        }
        ShowCardTypes(playerMe.cardMauBinh.GetAllCardIds());
        SoundControl.instance.PlaySound("xepbai", false);
    }

    public bool IsLocalPlayerOwner()
    {
        return playerMe.IsMaster;
    }
    public void SetActionButtons(bool showBatDau, bool showSanSang, bool showSoBai, bool showXepBai, bool showXepLai, bool showDoiChi)
    {
        if (objBatDau != null)
        {
            objBatDau.SetActive(showBatDau);
        }
        if (objSanSang != null)
        {
            objSanSang.SetActive(showSanSang);
        }
    
        if (objSoBai != null)
        {
            objSoBai.SetActive(showSoBai);
        }
    
        if (objXepBai != null)
        {
            objXepBai.SetActive(showXepBai);
        }

        if (objXepLai != null)
        {
            objXepLai.SetActive(showXepLai);
        }
        if (objDoiChi != null)
        {
            objDoiChi.SetActive(showDoiChi);
        }
    }
    void ShowCardTypes(int[] cards)
    {
        int[] c1 = new int[3];
        int[] c2 = new int[5];
        int[] c3 = new int[5];
        for (int i = 0; i < cards.Length; i++)
        {
            if (i < 3)
            {
                c1[i] = cards[i];
            }
            else if (i < 8)
            {
                c2[i - 3] = cards[i];
            }
            else
            {
                c3[i - 8] = cards[i];
            }
        }
        // A special hand replaces the three labels with one label in the middle slot and skips the
        // per-hand evaluation. Types 0 to 5 add bonuses of 8, 10, 12, 25, 30 and 50; type 2 shows
        // the name followed by a yellow (+12). Any other type shows the name alone.
        int type = CardHandEvaluator.EvaluateSpecialHand(cards);
        if (type != -1)
        {
            int plustemp = 0;

            if (type == 0)
            {
                plustemp = 8;
            }
            else if (type == 1)
            {
                plustemp = 10;
            }
            else if (type == 2)
            {
                plustemp = 12;
            }
            else if (type == 3)
            {
                plustemp = 25;
            }
            else if (type == 4)
            {
                plustemp = 30;
            }
            else if (type == 5)
            {
                plustemp = 50;
            }
            for (int i = 0; i < txt_typecards.Length; i++)
            {
                txt_typecards[i].gameObject.SetActive(false);
            }
            txt_typecards[1].gameObject.SetActive(true);
            txt_typecards[1].text = GameConfig.SpecialHandNames[type] + (plustemp > 0 ? " <color=yellow>(+" + plustemp + ")</color>" : string.Empty);
            return;

        }

        int c1Type = (int)CardHandEvaluator.EvaluateHand(c1);
        int c2Type = (int)CardHandEvaluator.EvaluateHand(c2);
        int c3Type = (int)CardHandEvaluator.EvaluateHand(c3);
        SetTxtTypeCard(0, c1Type);
        SetTxtTypeCard(1, c2Type);
        SetTxtTypeCard(2, c3Type);





        // An invalid split is checked after the three labels are set, and it replaces them with a
        // single middle label carrying -5.
        if (CardHandEvaluator.IsInvalidSplit(cards))
        {
            for (int i = 0; i < txt_typecards.Length; i++)
            {
                txt_typecards[i].gameObject.SetActive(false);


            }
            txt_typecards[1].gameObject.SetActive(true);
            txt_typecards[1].text = "Binh Lủng (-5)";
        }



    }
    public void ShowChiScore(int displayScore, int plusTo, int index, bool isEnd = false)
    {

        if (isEnd)
        {
            for (int i = 0; i < txt_typecards.Length; i++)
            {
                txt_typecards[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < txt_score_chi.Length; i++)
            {
                txt_score_chi[i].gameObject.SetActive(false);
            }

        }
        else
        {
            txt_score_chi[index].color = Color.white;
            txt_score_chi[index].gameObject.SetActive(true);
            txt_score_chi[index].text = (displayScore > 0 ? "<color=yellow>" + "+" + displayScore + "</color>" : string.Empty + displayScore)
                + (plusTo > 0 ? " <color=yellow>(+" + plusTo + ")</color>" : string.Empty);
            txt_score_chi[index].transform.DOScale(1.2f, 0.2f).OnComplete(delegate
            {
                txt_score_chi[index].transform.DOScale(1.0f, 0.1f);
            });
        }

    }

    void SetTxtTypeCard(int index, int typeCard)
    {
        int plusC1 = 0;

        switch (index)
        {
            case 0:
                if (typeCard == 3)
                {
                    plusC1 = 2;
                }
                break;
            case 1:
                switch (typeCard)
                {
                    case 6:
                        plusC1 = 1;
                        break;
                    case 7:
                        plusC1 = 6;
                        break;
                    case 8:
                        plusC1 = 8;
                        break;
                }
                break;
            case 2:
                switch (typeCard)
                {
                    case 7:
                        plusC1 = 3;
                        break;
                    case 8:
                        plusC1 = 4;
                        break;
                }
                break;
        }
        txt_typecards[index].gameObject.SetActive(true);
        txt_typecards[index].text = (1 + index) + ". " + GameConfig.HandRankNames[typeCard] + (plusC1 > 0 ? " <color=yellow>(+" + plusC1 + ")</color>" : string.Empty);
    }
    public void HasDrop()
    {
        if (playerMe != null)
        {
            ShowCardTypes(playerMe.cardMauBinh.GetAllCardIds());
        }
        card_show_mb.SetActive(false);
    }
    public void HasDrop(Card A, Card B)
    {


    }
    public void HasBeginDrag(int index)
    {
        card_show_mb.SetActive(true);
        card_show_mb.SetCard(index);
    }
    public void HasDrag(Vector3 pos)
    {
        card_show_mb.transform.position = pos;
    }

    public void HasDrag(Card A, Card B)
    {


    }


    public void HasEndDrag()
    {
        card_show_mb.SetActive(false);
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void ChangeBetTable(params object[] vars)
    {
        long newMoneyBet = (long)vars[0];
        SetInfoTable(GameConfig.tableId, newMoneyBet);

        for (int i = 0; i < listPlayersView.Count; i++)
        {
            listPlayersView[i].SetActiveTurn(listPlayersView[i].IsMaster);
            listPlayersView[i].SetReady(false);
        }

        PopupAndLoadingScript.instance.toast.ShowToast(string.Format(GameBootstrap.Localization.Translate("change_bet_table"), newMoneyBet));
        GameControl.instance.UnloadSceneIfLoaded("change_bet");
    }

    void SetJackpot()
    {
        // Asks for the current jackpot; the answer arrives through UpdateMoneyJackpot.
        Controller.OnHandleUIEvent("JackpotMoneyRequest");
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void UpdateMoneyJackpot(params object[] vars)
    {
        long value = (long)vars[0];
        value_jackpot = value;
        // The text changes when the grow-to-1.1 step completes after 0.3 seconds, so the new
        // amount appears while the label shrinks back.
        Txt_Jackpot.transform.DOScale(1.1f, 0.3f).OnComplete(delegate
        {
            Txt_Jackpot.transform.DOScale(1.0f, 0.2f).SetDelay(0.1f);
            Txt_Jackpot.text = MoneyFormatter.FormatInteger(value_jackpot);
        });
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void JackpotOnOff(params object[] vars)
    {
        // Turning the jackpot on also asks for its current amount. Turning it off only changes the
        // visuals.
        bool value = (bool)vars[0];
        if (value)
        {
            SetJackpot();
        }
        EffectJackPot(value);
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void JackpotG(params object[] vars)
    {
        long value = (long)vars[0];
        playerMe.ShowMoneyChange(-value);
        obj_chip.transform.position = playerMe.transform.position;
        value_jackpot += value;
        obj_chip.SetActive(true);
        obj_chip.transform.DOMove(img_hu.transform.position, 2.0f).OnComplete(delegate
        {
            obj_chip.SetActive(false);
            Txt_Jackpot.transform.DOScale(1.1f, 0.3f).OnComplete(delegate
            {
                Txt_Jackpot.transform.DOScale(1.0f, 0.2f).SetDelay(0.1f);
                Txt_Jackpot.text = MoneyFormatter.FormatInteger(value_jackpot);
            });
        });
    }

    /// <summary>
    /// Someone hit the jackpot: the prize rises over the winner's seat, and the jackpot amount,
    /// paid out, is asked for again.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void JackpotWin(params object[] vars)
    {
        string accName = (string)vars[0];
        long value = (long)vars[1];
        PlayersViewScriptMauBinh playerWin = GetPlayersViewScript(accName);
        if (playerWin != null)
        {
            playerWin.ShowMoneyChange(value);
        }
        SetJackpot();
    }

    [SerializeField]
    private Image img_hu;
    [SerializeField]
    private Image obj_light_1, obj_light_2;
    [SerializeField]
    private GameObject img_tick;
    void EffectJackPot(bool value)
    {
        LoadAssetBundle.LoadSpriteToImage(img_hu, "ui", value ? "bkg_hu_on" : "bkg_hu_off", null, null);
        obj_light_1.gameObject.SetActive(value);
        obj_light_2.gameObject.SetActive(value);
        img_tick.SetActive(value);
    }
    [SerializeField]
    private GameObject obj_chip;

    public override void UpdateMoney()
    {
        if (playerMe != null)
        {
            playerMe.SetMoney(GameBootstrap.PrefsStore.ChipBalance);
        }
    }
    #endregion

}
