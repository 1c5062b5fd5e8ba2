/*
 * Renders a card table screen and keeps it in step with the server. Methods marked
 * HandleUpdateEvent receive table events through the controller from CreateController; they update
 * the seat views in listPlayersView, the shared table cards and the action buttons. The Click
 * methods send the player's actions back to that controller as named requests. Seats are found by
 * player name, so an event for a name with no seat is mostly ignored; the seat-building join
 * handlers must run before per-player events can take effect. A round moves through dealing,
 * declaring, the start of play, plays and passes, and the end event. Two timed Invokes
 * (ClearCardTable, then SetActiveCardHand) then reset the table. Across these steps, SamLog tracks
 * a chain of plays to show money changes between players.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Us.Mobile.CoreBase;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SamView : BaseAppScript
{
    /// <summary>
    /// Assigned in InitGameScriptInAwake, so it refers to the most recently awakened table view.
    /// </summary>
    public static SamView instance;
    [SerializeField]
    private GameObject bg_change_scene;
    [SerializeField]
    private Toggle tg_auto_choose_card;
    [SerializeField]
    private GameObject objSanSang, objBatdau, objDanh, objBoLuot;
    [SerializeField]
    private GameObject objBaoSam, objKhongSam;
    [SerializeField]
    private GameObject objCardTable, objPanelPlayers;
    [SerializeField]
    private Image objItemChatAction;
    [SerializeField]
    private Text idTableTxt, muccuocTxt;
    [SerializeField]
    private Text txt_game_name;
    [SerializeField]
    private CardTableManager cardTableManager;
    /// <summary>
    /// Seat anchors handed to ArrangePlayersSeats every time the seat list changes.
    /// </summary>
    [SerializeField]
    private Transform[] tf_pos_player;
    [SerializeField]
    private Text typeCardTxt;

    /// <summary>
    /// Seated views, at most maxNumPlayers of them. Names are kept unique by checkPlayerExist
    /// before each Add. Every name lookup goes through GetPlayerView.
    /// </summary>
    public List<PlayersViewScript> listPlayersView = new List<PlayersViewScript>();
    /// <summary>
    /// Seat objects collected so PulseScaleListCoroutine can animate them in after seating; only
    /// the normal-join and fresh-reconnect paths add to it.
    /// </summary>
    private List<GameObject> objPlayers = new List<GameObject>();
    /// <summary>
    /// Set by dealing or reconnecting and cleared by the end-of-game event. Back refuses to leave
    /// while it is true, and HandleDanhBai advances the turn only when it is true.
    /// </summary>
    private bool isPlayed = false;
    /// <summary>
    /// Makes DelayOutTable load the room scene at most once, however many leave events arrive.
    /// </summary>
    private bool isQuitTable = false;
    /// <summary>
    /// Counts reconnect attempts in WaitConnectToLeaveTable; it is reset to zero on success or
    /// after the fourth attempt.
    /// </summary>
    private int numReconect = 0;
    private List<Card> current_cards = new List<Card>();
    /// <summary>
    /// The local player's card ids. Replaced on a deal or reconnect, reduced when the server
    /// confirms the local player's own play, and passed to GetSuggestedResponse for hints.
    /// </summary>
    private List<int> cardHands = new List<int>();
    /// <summary>
    /// Multiplier SamLog uses for a chained response. It is reset to 1 when a chain restarts and
    /// set to twice the computed pow after an answer to a rank-15 play.
    /// </summary>
    int power = 1;
    /// <summary>
    /// Plays in the current SamLog chain. It runs parallel to player_winning_order, so the same
    /// index holds the cards and the name of one play.
    /// </summary>
    List<int[]> game_log = new List<int[]>();
    List<string> player_winning_order = new List<string>();
    /// <summary>
    /// Name from the latest HandleDanhBai. HandleBoLuot compares it with the next player to detect
    /// that a round came back to the last player who played.
    /// </summary>
    String lastUser = string.Empty;
    int maxNumPlayers = 5;
    /// <summary>
    /// Gates ClickBatDau. It is false while end-of-game results are shown, and set true again by
    /// SetActiveCardHand or when the local player becomes host.
    /// </summary>
    bool isReady = true;

    protected override void InitGameScriptInAwake()
    {
        base.InitGameScriptInAwake();
        instance = this;
    }

    /// <summary>
    /// The controller built here is started in HandleGameStart and receives every request string
    /// sent by the Click methods.
    /// </summary>
    protected override Interface.IController CreateController()
    {
        return new TableController4(this);
    }

    protected override void InitGameScriptInStart()
    {
        // The two coroutines run side by side: one sets up the scene and starts the controller,
        // the other re-arranges seats after a fixed delay. Chat history is cleared so messages
        // from an earlier table do not carry over.
        base.InitGameScriptInStart();
        StartCoroutine(HandleGameStart());
        StartCoroutine(Call());
        GameControl.instance.historyChat.Clear();
    }

    IEnumerator HandleGameStart()
    {
        // Waiting for the end of the first frame puts the unloading of the previous scenes after
        // this scene has drawn once.
        yield return new WaitForEndOfFrame();
        GameControl.instance.UnloadSceneIfLoaded("login");
        GameControl.instance.UnloadSceneIfLoaded("room");
        GameControl.instance.UnloadLobbyScenes();

        if (!bg_change_scene.activeSelf)
        {
            bg_change_scene.SetActive(true);
        }
        PopupAndLoadingScript.instance.ShowLoading(10f);

        // From here on the controller may deliver events to the handlers below, so the setup steps
        // that follow can run after the first events arrive.
        Controller.StartController();

        tg_auto_choose_card.gameObject.SetActive(false);

        // The chat action image is moved under the players panel and kept hidden;
        // HandleChatTrongGame passes it to SpawnEmojiEffect as the template for thrown icons.
        objItemChatAction.transform.SetParent(objPanelPlayers.transform);
        objItemChatAction.gameObject.SetActive(false);
    }

    /// <summary>
    /// Re-arranges seats two seconds after start, whether or not any join event has arrived by
    /// then.
    /// </summary>
    IEnumerator Call()
    {
        yield return new WaitForSeconds(2f);
        GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, false, null);
    }

    void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Turns the local player's hand on or off; it does nothing when the local player has no seat.
    /// </summary>
    void SetWinning(bool show)
    {
        PlayersViewScript player = GetPlayerView(GameBootstrap.PrefsStore.PlayerName);
        if (player != null)
        {
            player.SetCardHandEnabled(show);
        }
    }

    /// <summary>
    /// Linear, case-sensitive search by exact name. It returns null when the name is not seated.
    /// The argument must be non-null because Equals is called on it.
    /// </summary>
    PlayersViewScript GetPlayerView(string name)
    {
        for (int i = 0; i < listPlayersView.Count; i++)
        {
            if (name.Equals(listPlayersView[i].GetPlayerName()))
            {
                return listPlayersView[i];
            }
        }
        return null;
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void SetInfoTable(params object[] args)
    {
        GameConfig.tableId = (int)args[0];
        GameConfig.tableBet = (long)args[1];
        idTableTxt.text = "ID " + GameConfig.tableId;
        muccuocTxt.text = "Mức cược " + GameConfig.tableBet;

        string gameName;
        GameConfig.nameMap.TryGetValue(GameBootstrap.PrefsStore.CurrentGameId, out gameName);
        if (!string.IsNullOrEmpty(gameName))
        {
            this.txt_game_name.text = gameName;
        }
    }
    
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void ShowMessage(params object[] args)
    {
        string _txtMsg = (string)args[0];
        PopupAndLoadingScript.instance.toast.ShowToast(_txtMsg);
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleVaoBanBinhThuong(params object[] args)
    {
        GameControl.instance.IsView = false;

        List<TableStateData> pListPlayer = (List<TableStateData>)args[0];
        for (int i = 0; i < pListPlayer.Count; i++)
        {
            PlayersViewScript _player = GetPlayerView(pListPlayer[i].Name);
            if (_player == null)
            {
                //create player controll
                GameObject player = Instantiate(PopupAndLoadingScript.instance.objPlayer);
                // Zero scale keeps the seat invisible until PulseScaleListCoroutine scales the
                // objPlayers entries up after seating.
                player.transform.SetParent(objPanelPlayers.transform);
                player.transform.localPosition = Vector3.zero;
                player.transform.localScale = Vector3.zero;
                objPlayers.Add(player);
                _player = player.GetComponent<PlayersViewScript>();
                _player.SetPlayerInfo(pListPlayer[i].Name, pListPlayer[i].Money.ToString(), pListPlayer[i].Vip, pListPlayer[i].Avatar, pListPlayer[i].FacebookId);
                _player.SetMaster(pListPlayer[i].IsMaster);
                // Every seat starts with a hidden 10-card placeholder hand, which only the local
                // player can touch.
                _player.CardHand.CardCount = 10;
                _player.CardHand.CreateHandHidden();
                _player.CardHand.SetStatus(false);
                _player.gameObject.SetActive(false);
                // IsMaster is passed to SetMaster, so it marks the table host. The host is always
                // shown as ready-passed, because only non-hosts toggle readiness.
                if (pListPlayer[i].IsMaster)
                {
                    _player.SetPassed(true);
                }
                else
                {
                    _player.SetReady(pListPlayer[i].IsReady);
                    _player.SetPassed(pListPlayer[i].IsReady);
                }
                if (_player.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
                {
                    // The local player defaults to the SanSang button; a host overrides that just
                    // below.
                    SetActionButtons(false, true, false, false);
                    _player.CardHand.SetStatus(true);
                    if (_player.IsMaster)
                    {
                        // A host can start only when this event lists at least one other player.
                        // For example, a host alone in a one-entry list gets no buttons, while
                        // with two entries the host gets BatDau.
                        if (pListPlayer.Count > 1)
                        {
                            SetActionButtons(true, false, false, false);
                        }
                        else
                        {
                            SetActionButtons(false, false, false, false);
                        }
                    }
                    // The stored host flag follows the local seat's server state on every join.
                    GameBootstrap.PrefsStore.IsTableMaster = _player.IsMaster;

                }
                else
                {
                    // Other players' hands are drawn narrower than the local hand.
                    _player.CardHand.MaxWidth = 300;
                }
                // A duplicate name, or a list already at five seats, gets the fully configured
                // view destroyed rather than seated.
                if (!checkPlayerExist(_player) && listPlayersView.Count < maxNumPlayers)
                {
                    listPlayersView.Add(_player);
                }
                else
                {
                    Destroy(_player.gameObject);
                }
            }
            else
            {
                // Refresh path for a name already seated. Unlike the creation branch, the host
                // gets BatDau here without a check on the player count.
                _player.SetPlayerInfo(pListPlayer[i].Name, pListPlayer[i].Money.ToString(), pListPlayer[i].Vip, pListPlayer[i].Avatar, pListPlayer[i].FacebookId);
                _player.SetMaster(pListPlayer[i].IsMaster);
                if (pListPlayer[i].IsMaster)
                {
                    _player.SetPassed(true);
                }
                else
                {
                    _player.SetReady(pListPlayer[i].IsReady);
                    _player.SetPassed(pListPlayer[i].IsReady);
                }
                if (_player.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
                {

                    _player.CardHand.SetStatus(true);
                    if (_player.IsMaster)
                    {
                        SetActionButtons(true, false, false, false);
                    }
                    else
                    {
                        SetActionButtons(false, true, false, false);
                    }
                    GameBootstrap.PrefsStore.IsTableMaster = _player.IsMaster;
                }
                else
                {
                    _player.CardHand.MaxWidth = 300;
                }
            }
        }

        // The pulse runs only after seats are placed, so players grow in at their final positions.
        GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, false, delegate
        {
            StartCoroutine(GameControl.instance.PulseScaleListCoroutine(objPlayers));
        });
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleVaoBanDangDanh(params object[] args)
    {
        GameControl.instance.IsView = true;

        SetActionButtons(false, false, false, false);
        List<TableStateData> pListPlayer = (List<TableStateData>)args[0];
        if (listPlayersView.Count > 0)
        {
            for (int i = 0; i < listPlayersView.Count; i++)
            {
                GameObject obj = listPlayersView[i].gameObject;
                Destroy(obj);
            }
            // Clearing the list right away matters because Destroy is deferred; checkPlayerExist
            // must not match the old views while the new ones are added.
            listPlayersView.Clear();
        }
        // IsTableMaster is set wherever the host is decided, and follows whether the local player
        // is host; a spectator is never host.
        GameBootstrap.PrefsStore.IsTableMaster = false;
        for (int i = 0; i < pListPlayer.Count; i++)
        {
            //create player controll
            GameObject player = Instantiate(PopupAndLoadingScript.instance.objPlayer);
            player.transform.SetParent(objPanelPlayers.transform);
            player.transform.localPosition = Vector3.zero;
            player.transform.localScale = Vector3.one;
            PlayersViewScript _player = player.GetComponent<PlayersViewScript>();
            if (_player != null)
            {
                _player.SetPlayerInfo(pListPlayer[i].Name, pListPlayer[i].Money.ToString(), pListPlayer[i].Vip, pListPlayer[i].Avatar, pListPlayer[i].FacebookId);
                _player.gameObject.SetActive(false);
                _player.SetMaster(pListPlayer[i].IsMaster);
                if (_player.IsMaster)
                {
                    _player.SetPassed(true);
                }
                _player.CardHand.CardCount = 10;
                if (_player.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
                {
                    _player.CardHand.CreateHandHidden();
                }
                else
                {
                    _player.CardHand.MaxWidth = 300;
                    _player.CardHand.isSmall = true;
                    _player.CardHand.isTouched = false;
                    _player.CardHand.CreateHandVisible();
                }
                if (!checkPlayerExist(_player) && listPlayersView.Count < maxNumPlayers)
                {
                    listPlayersView.Add(_player);
                }
                else
                {
                    Destroy(_player.gameObject);
                }
            }
        }
        GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, false, null);
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleVaoBanReconnect(params object[] args)
    {
        List<TableStateData> players = (List<TableStateData>)args[0];
        string nameCurentUser = (string)args[1];
        int[] currCards = CardHintEngine.SortByRank((int[])args[2]);

        SetActionButtons(false, false, false, false);

        if (listPlayersView.Count <= 0)
        {
            for (int i = 0; i < players.Count; i++)
            {
                //create player controll
                GameObject player = Instantiate(PopupAndLoadingScript.instance.objPlayer);
                player.transform.SetParent(objPanelPlayers.transform);
                player.transform.localScale = Vector3.zero;
                objPlayers.Add(player);
                PlayersViewScript _player = player.GetComponent<PlayersViewScript>();
                if (_player != null)
                {
                    _player.SetPlayerInfo(players[i].Name, players[i].Money.ToString(), players[i].Vip, players[i].Avatar, players[i].FacebookId);
                    _player.SetMaster(players[i].IsMaster);
                    if (_player.IsMaster)
                    {
                        _player.SetPassed(true);
                    }
                    _player.CardHand.CardCount = 10;
                    _player.CardHand.CreateHandHidden();
                    _player.CardHand.SetStatus(false);
                    _player.gameObject.SetActive(false);
                    if (!checkPlayerExist(_player) && listPlayersView.Count < maxNumPlayers)
                    {
                        listPlayersView.Add(_player);
                    }
                    else
                    {
                        Destroy(_player.gameObject);
                    }
                }

            }
            GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, false, delegate
            {
                StartCoroutine(GameControl.instance.PulseScaleListCoroutine(objPlayers));
            });
        }
        else
        {
            for (int i = 0; i < players.Count; i++)
            {
                PlayersViewScript _player = GetPlayerView(players[i].Name);
                if (_player != null)
                {
                    _player.SetPlayerInfo(players[i].Name, players[i].Money.ToString(), players[i].Vip, players[i].Avatar, players[i].FacebookId);
                    _player.SetMaster(players[i].IsMaster);
                    if (_player.IsMaster)
                    {
                        _player.SetPassed(true);
                    }
                }
            }
        }

        // Each seated view takes the server entry bearing its name; a view with none is left as
        // it is.
        for (int i = 0; i < listPlayersView.Count; i++)
        {
            // The lambda reads i while FindIndex runs synchronously inside the loop, so it sees
            // the current index.
            int k = players.FindIndex(p => p.Name.Equals(listPlayersView[i].GetPlayerName()));
            if (k < 0) continue;
            if (players[k].Name.Equals(GameBootstrap.PrefsStore.PlayerName))
            {
                // The local hand is rebuilt from the server's ids, sorted by rank, and cardHands
                // is replaced with the same ids so later hints match the hand on screen.
                listPlayersView[i].CardHand.SetCardsInteractable(true, false);
                // For the reconnect path, Cards carries each player's card ids, so their length
                // is the cards left.
                listPlayersView[i].CardHand.ApplyCardIds(CardHintEngine.SortByRank(players[k].Cards), true);
                listPlayersView[i].CardHand.SetStatus(true);
                cardHands.Clear();
                cardHands.AddRange(players[k].Cards);
                GameBootstrap.PrefsStore.IsTableMaster = players[k].IsMaster;
            }
            else
            {
                listPlayersView[i].CardHand.SetStatus(false);
                listPlayersView[i].CardHand.MaxWidth = 300;
                listPlayersView[i].CardHand.ApplyCardIds(players[k].Cards, false);
            }
            // The displayed card count comes from the length of the server's id array. For
            // example, an array of 6 ids shows 6 cards left.
            listPlayersView[i].CardCount = players[k].Cards.Length;
        }

        PlayersViewScript player_next = GetPlayerView(nameCurentUser);
        if (player_next != null)
        {
            // Only the player whose turn it is gets a running 20-second timer; the others keep
            // whatever state the seat build left them in.
            player_next.StartTurn(true, 20f);
        }

        CardHintEngine.TablePlayedValues.Clear();
        // TablePlayedValues is reset to exactly the table cards, so the hint engine compares
        // against what is actually shown.
        CardHintEngine.TablePlayedValues.AddRange(currCards);
        cardTableManager.DealCardsInRow(currCards);
        //neu la luot chon
        if (nameCurentUser.Equals(GameBootstrap.PrefsStore.PlayerName))
        {
            SetActionButtons(false, false, true, true);
            // A hint is computed only when there are cards on the table to answer.
            if (CardHintEngine.TablePlayedValues.Count > 0)
            {
                int[] cardcheck = CardHintEngine.GetSuggestedResponse(cardHands.ToArray());
                if (player_next != null)
                    player_next.CardHand.HighlightCards(cardcheck);
            }
        }
        // Marks the game as in progress, which blocks Back and lets HandleDanhBai advance turns.
        isPlayed = true;
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleNguoiChoiKhacVaoBan(params object[] args)
    {
        TableStateData playerInfo = (TableStateData)args[0];
        //Dua player vao ban o view
        if (listPlayersView.Count <= 0)
        {
            StartCoroutine(WaitConnectSuccess(playerInfo));
            return;
        }
        else
        {
            StopCoroutine("ChoTatCaVaoDa");
        }
        GameObject player = Instantiate(PopupAndLoadingScript.instance.objPlayer);
        player.transform.SetParent(objPanelPlayers.transform);
        player.transform.localPosition = Vector3.zero;
        player.transform.localScale = Vector3.zero;
        PlayersViewScript _player = player.GetComponent<PlayersViewScript>();
        if (_player != null)
        {
            _player.SetPlayerInfo(playerInfo.Name, playerInfo.Money.ToString(), playerInfo.Vip, playerInfo.Avatar, playerInfo.FacebookId);
            _player.SetMaster(playerInfo.IsMaster);
            _player.CardHand.CardCount = 10;
            _player.CardHand.CreateHandHidden();
            _player.CardHand.SetStatus(false);
            // A newcomer from this event is another player, so their hand gets the narrow width.
            _player.CardHand.MaxWidth = 300;
            _player.gameObject.SetActive(false);
            if (!checkPlayerExist(_player) && listPlayersView.Count < maxNumPlayers)
            {
                listPlayersView.Add(_player);
            }
            else
            {
                Destroy(_player.gameObject);
            }
        }

        GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, false, delegate
        {
            StartCoroutine(GameControl.instance.PulseScaleCoroutine(player));
        });

        // The host's start button appears once a second player is seated.
        if (listPlayersView.Count > 1)
        {
            PlayersViewScript _player1 = GetPlayerView(GameBootstrap.PrefsStore.PlayerName);
            if (_player1 != null && _player1.IsMaster)
            {
                SetActionButtons(true, false, false, false);
            }
        }
        SoundControl.instance.PlaySound("knock", false);
    }

    IEnumerator WaitConnectSuccess(TableStateData info)
    {
        yield return new WaitForSeconds(1);
        HandleNguoiChoiKhacVaoBan(info);
    }
 
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleNguoiChoiSanSang(params object[] args)
    {
        string _nameUserReady = (string)args[0];

        PlayersViewScript p = GetPlayerView(_nameUserReady);
        if (p != null)
        {
            if (!p.IsMaster)
            {
                p.SetReady(true);
            }

            p.SetPassed(true);
        }
        // Once the local player is ready, every action button is hidden until the host starts or
        // readiness is reset.
        if (_nameUserReady.Equals(GameBootstrap.PrefsStore.PlayerName))
        {
            SetActionButtons(false, false, false, false);
        }
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleNguoiChoiBoSanSang(params object[] args)
    {
        string nameUserNotReady = (string)args[0];
        for (int i = 0; i < listPlayersView.Count; i++)
        {
            if (nameUserNotReady.Equals(listPlayersView[i].GetPlayerName()))
            {
                listPlayersView[i].SetReady(false);
                listPlayersView[i].SetPassed(false);
                return;
            }
        }
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleChuyenChuBan(params object[] args)
    {
        string _nameMaster = (string)args[0];

        for (int i = 0; i < listPlayersView.Count; i++)
        {
            listPlayersView[i].SetMaster(false);
        }

        PlayersViewScript _player = GetPlayerView(_nameMaster);
        if (_player != null)
        {
            _player.SetMaster(true);
            _player.SetPassed(true);
            _player.SetReady(false);
        }

        GameBootstrap.PrefsStore.IsTableMaster = false;

        if (_nameMaster.Equals(GameBootstrap.PrefsStore.PlayerName))
        {
            SetActionButtons(true, false, false, false);
            isReady = true;
            GameBootstrap.PrefsStore.IsTableMaster = true;
        }
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleChiaBai(params object[] args)
    {
        isPlayed = true;
        SetActionButtons(false, false, false, false);
        // The dealt ids are sorted before being stored and displayed, so cardHands and the local
        // hand share one order.
        int[] cards = CardHintEngine.SortByRank((int[])args[0]);

        cardHands.Clear();
        cardHands.AddRange(cards.ToList<int>());

        CardHintEngine.TablePlayedValues.Clear();
        HandleXoaBaiTrenBan();

        CancelInvoke("ClearCardTable");
        CancelInvoke("SetActiveCardHand");
        CancelInvoke("KhongDanhDuocThiBo");
        for (int i = 0; i < listPlayersView.Count; i++)
        {
            // Only seats flagged passed take part. A player who was not ready gets no cards and no
            // timer.
            if (listPlayersView[i].IsPassed)
            {
                listPlayersView[i].HideWinEffect();
                listPlayersView[i].SetReady(false);

                // Name match here ignores case, unlike GetPlayerView.
                if (listPlayersView[i].GetPlayerName().ToLower().Equals(GameBootstrap.PrefsStore.PlayerName.ToLower()))
                {
                    // Each dealt seat receives the same local id array; only the boolean flag
                    // differs between the local seat and the others.
                    listPlayersView[i].CardHand.DealCards(cards, true, null);
                }
                else
                {
                    listPlayersView[i].CardHand.DealCards(cards, false, null);
                }
                // Every dealt seat starts a 20-second timer at once, and the declare buttons are
                // shown below.
                listPlayersView[i].StartTurn(true, 20f);
                listPlayersView[i].CardCount = 10;
            }
        }

        objBaoSam.SetActive(true);
        objKhongSam.SetActive(true);
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleBaoSam(params object[] args)
    {
        string nameUserReady = (string)args[0];
        int impact = (int)args[1];
        PlayersViewScript player = GetPlayerView(nameUserReady);
        if (player != null)
        {
            player.StartTurn(false, 20f);
            player.ShowSamAction(impact == 2);
        }

        if (nameUserReady.Equals(GameBootstrap.PrefsStore.PlayerName))
        {
            objBaoSam.SetActive(false);
            objKhongSam.SetActive(false);
        }
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleBatDauDanh(params object[] args)
    {
        string nameUserReady = (string)args[0];
        int impact = (int)args[1];

        for (int i = 0; i < listPlayersView.Count; i++)
        {
            listPlayersView[i].StartTurn(false, 20f);
            listPlayersView[i].HideActionSam();
        }

        if (nameUserReady.Equals(GameBootstrap.PrefsStore.PlayerName))
        {
            // The local first player gets the play button only, without the pass button.
            SetActionButtons(false, false, true, false);
            PopupAndLoadingScript.instance.ShowTurnToast();
        }

        objBaoSam.SetActive(false);
        objKhongSam.SetActive(false);

        PlayersViewScript _player = GetPlayerView(nameUserReady);
        if (_player != null)
        {
            _player.StartTurn(true, 20f);

            Logger.LogMessage(nameUserReady + " Bao = " + impact, null);

            if (impact == 1)// bao dong
            {
                _player.ShowSamAction(true);
            }
        }
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleDanhBai(params object[] args)
    {
        try
        {
            string nameUserReady = (string)args[0];
            if(nameUserReady != lastUser)
            {
                lastUser = nameUserReady;
            }
            int[] cards = CardHintEngine.SortByRank((int[])args[2]);
            // SamLog runs on the sorted cards before the table state changes, using its own chain
            // log rather than TablePlayedValues.
            SamLog(nameUserReady, cards);

            CardHintEngine.TablePlayedValues.Clear();
            // After this, TablePlayedValues holds the combination the next player must answer.
            CardHintEngine.TablePlayedValues.AddRange(cards);
            PlayersViewScript playerDanh = GetPlayerView(nameUserReady);
            if (playerDanh != null)
            {
                playerDanh.StartTurn(false, 20f);

                SetActionButtons(false, false, false, false);

                if (nameUserReady.ToLower().Equals(GameBootstrap.PrefsStore.PlayerName.ToLower()))
                {
                    for (int i = 0; i < cards.Length; i++)
                    {
                        // List.Remove drops the first matching id and ignores ids that are not
                        // held, so a repeated or unknown id does not throw.
                        cardHands.Remove(cards[i]);
                    }

                    // The count is reduced inside the animation callback for the local player, but
                    // immediately for other players. For example, 10 cards and a three-card play
                    // leave 7.
                    cardTableManager.DealCardsToHand(cards, playerDanh.CardHand, delegate {
                        playerDanh.CardHand.SetCardsInteractable(true, false);
                        playerDanh.AnimateCardHandIn();
                        if (playerDanh.CardCount > 0)
                        {
                            playerDanh.CardCount = playerDanh.CardCount - cards.Length;
                        }
                    });

                    SoundControl.instance.PlaySound("danhbai", false);
                }
                else
                {
                    cardTableManager.DealCardsFromSource(cards, playerDanh.CardHand.transform);
                    if (playerDanh.CardCount > 0)
                    {
                        playerDanh.CardCount = playerDanh.CardCount - cards.Length;
                    }
                }
            }

            if (isPlayed)
            {
                string name_user_next = (string)args[1];
                PlayersViewScript player_next = GetPlayerView(name_user_next);
                if (player_next != null)
                {
                    player_next.StartTurn(true, 20f);
                    // Any earlier scheduled auto-pass is cancelled before the next turn may
                    // schedule a new one, so at most one is pending.
                    CancelInvoke("KhongDanhDuocThiBo");
                    if (name_user_next.ToLower().Equals(GameBootstrap.PrefsStore.PlayerName.ToLower()))
                    {
                        SetActionButtons(false, false, true, true);
                        //tu dong chac ko danh dc thi bo luot
                        if (CardHintEngine.TablePlayedValues.Count > 0)
                        {
                            // A null or empty hint means nothing in the hand can answer the table.
                            // The local player then gets a 5-second timer with only the pass
                            // button, and KhongDanhDuocThiBo sends the pass when the timer ends.
                            int[] cardcheck = CardHintEngine.GetSuggestedResponse(cardHands.ToArray());
                            player_next.CardHand.HighlightCards(cardcheck);

                            if (cardcheck == null)
                            {
                                player_next.StartTurn(true, 5f);
                                SetActionButtons(false, false, false, true);
                                Invoke("KhongDanhDuocThiBo", 5);
                            }
                            else if (cardcheck.Length <= 0)
                            {
                                player_next.StartTurn(true, 5f);
                                SetActionButtons(false, false, false, true);
                                Invoke("KhongDanhDuocThiBo", 5);
                            }
                        }
                        PopupAndLoadingScript.instance.ShowTurnToast();
                    }
                }
            }
        }
        catch (Exception ex)
        {
             Logger.LogException(ex, null);
        }
    }

    /// <summary>
    /// Called only by name through Invoke and CancelInvoke, so renaming it silently breaks the
    /// auto-pass.
    /// </summary>
    void KhongDanhDuocThiBo()
    {
        ClickBoLuot();
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleBoLuot(params object[] args)
    {
        try
        {
            SetActionButtons(false, false, false, false);
            string namePlayerRemove = (string)args[0];
            string nextPlayer = (string)args[1];
            if (lastUser.Equals(nextPlayer))
            {
                cardTableManager.ResetAllCards();
                CardHintEngine.TablePlayedValues.Clear();
                game_log.Clear();
                player_winning_order.Clear();
            }
            PlayersViewScript player = GetPlayerView(namePlayerRemove);
            if (player != null)
            {
                player.StartTurn(false, 20f);
                player.ShowSkipEffect();
                if (namePlayerRemove.ToLower().Equals(GameBootstrap.PrefsStore.PlayerName.ToLower()))
                {
                    // The local passer's hand is made interactable again for the next turn.
                    player.CardHand.SetCardsInteractable(true, false);
                }
            }


            PlayersViewScript player_next = GetPlayerView(nextPlayer);
            if (player_next != null)
            {
                player_next.StartTurn(true, 20f);
                CancelInvoke("KhongDanhDuocThiBo");
                if (nextPlayer.ToLower().Equals(GameBootstrap.PrefsStore.PlayerName.ToLower()))
                {
                    SetActionButtons(false, false, true, true);
                    if (CardHintEngine.TablePlayedValues.Count > 0)
                    {
                        // A hint is computed only when the table combination came from someone
                        // else. Otherwise the stored combination is dropped, so no hint is
                        // computed against the local player's own cards.
                        if (!lastUser.ToLower().Equals(GameBootstrap.PrefsStore.PlayerName.ToLower()))
                        {
                            int[] cardcheck = CardHintEngine.GetSuggestedResponse(cardHands.ToArray());
                            player_next.CardHand.HighlightCards(cardcheck);
                            if(cardcheck == null)
                            {
                                SetActionButtons(false, false, false, true);
                                Invoke("KhongDanhDuocThiBo", 5);
                                player_next.StartTurn(true, 5f);
                            }
                            else if(cardcheck.Length <= 0)
                            {
                                SetActionButtons(false, false, false, true);
                                Invoke("KhongDanhDuocThiBo", 5);
                                player_next.StartTurn(true, 5f);
                            }
                        }
                        else
                        {
                            CardHintEngine.TablePlayedValues.Clear();
                        }
                    }
                    else
                    {
                        CardHintEngine.TablePlayedValues.Clear();
                    }
                    PopupAndLoadingScript.instance.ShowTurnToast();
                }
            }
        }
        catch(Exception e)
        {
            Logger.LogMessage(e, null);
        }
    }
    
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void KetThucGameRoiGameMoiThoi(params object[] args)
    {
        //dissable controller
        SetActionButtons(false, false, false, false);
        //ko cho start game trong luc hien thi ket qua
        isReady = false;
        //ko cho user out
        isPlayed = false;

        View.HighLightViewScript.Instance.SetShow(false);

        List<TableStateData> allPlayers = (List<TableStateData>)args[0];
        for (int i = 0; i < allPlayers.Count; i++)
        {
            PlayersViewScript _player = GetPlayerView(allPlayers[i].Name);
            if (_player != null)
            {
                _player.ShowWinEffect(allPlayers[i].MoneyChange);
                _player.SetMoney(allPlayers[i].Money);
                
                _player.StartTurn(false, 20f);
                _player.HideActionSam();
                _player.CardCount = 0;
                if (_player.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
                {
                    // The local balance is taken from the server's total rather than summed from
                    // the shown changes.
                    GameBootstrap.PrefsStore.ChipBalance = allPlayers[i].Money;
                    _player.CardHand.SetStatus(false);
                    _player.CardHand.SetCardsInteractable(true, false);
                }
                // Each listed player's remaining cards are revealed, including the local player's.
                _player.CardHand.RevealCardsTweened(allPlayers[i].Cards, 0.1f);
                // Only a full 13-card hand can be an instant-win pattern. The checks run in
                // priority order, and the first match ends this player's checks.
                if (allPlayers[i].Cards.Length == 13)
                {
                    bool isGetPoint = DeckPlayRules.HasFiveGroups(allPlayers[i].Cards);
                    if (isGetPoint)
                    {
                        typeCardTxt.gameObject.SetActive(true);
                        typeCardTxt.text = GameBootstrap.Localization.Translate("ingame_win_5doi");
                        // continue ends only this player's pattern checks; the loop goes on.
                        // Because typeCardTxt is one shared label, a later player's match
                        // overwrites an earlier one.
                        continue;
                    }

                    isGetPoint = DeckPlayRules.StartsWithTwo(allPlayers[i].Cards);
                    if (isGetPoint)
                    {
                        typeCardTxt.gameObject.SetActive(true);
                        typeCardTxt.text = GameBootstrap.Localization.Translate("ingame_win_tuquy_2");
                        continue;
                    }

                    isGetPoint = DeckPlayRules.HasThreeLongGroups(allPlayers[i].Cards);
                    if (isGetPoint)
                    {
                        typeCardTxt.gameObject.SetActive(true);
                        typeCardTxt.text = GameBootstrap.Localization.Translate("ingame_win_3xam");
                        continue;
                    }
                }
            }
        }
        objBaoSam.SetActive(false);
        objKhongSam.SetActive(false);
        // If the next deal arrives within two seconds, HandleChiaBai cancels this.
        Invoke("ClearCardTable", 2f);
    }

    /// <summary>
    /// Vip at or below zero counts this as a completed game. From the second game on, a VIP
    /// upgrade request is sent each round.
    /// </summary>
    void ClearCardTable()
    {
        if (GameBootstrap.PrefsStore.Vip <= 0)
        {
            GameControl.instance.NumGames++;
            GameControl.instance.NumGamesXD = 0;
            if (GameControl.instance.NumGames >= 2)
            {
                Controller.OnHandleUIEvent("UpVipRequest");
            }
        }

        //xoa the bai
        cardTableManager.DeactivateAllCards();
        // The second reset step follows one second later, so buttons and isReady return about
        // three seconds after the end event.
        Invoke("SetActiveCardHand", 1f);
    }

    void SetActiveCardHand()
    {
        for (int i = 0; i < listPlayersView.Count; i++)
        {
            listPlayersView[i].SetActiveCardHand();
            if (listPlayersView[i].GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
            {
                if (listPlayersView[i].IsMaster)
                {
                    SetActionButtons(true, false, false, false);
                }
                else
                {
                    SetActionButtons(false, true, false, false);
                }
            }
        }

        typeCardTxt.text = string.Empty;
        typeCardTxt.gameObject.SetActive(false);
        isReady = true;
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleChatTrongGame(params object[] args)
    {
        string _playerName = (string)args[0];
        string sender = (string)args[1];
        string txt_msg = (string)args[2];
        string id_icon = (string)args[3];

        PlayersViewScript _player = GetPlayerView(_playerName);
        if (_player != null)
        {
            if (!string.IsNullOrEmpty(txt_msg))
            {
                _player.SetMessageChat(txt_msg);
                GameControl.instance.AddChatHistory(_playerName, txt_msg, string.Empty, 0, null);
            }
            else
            {
                if (id_icon.Equals("*f1") || id_icon.Equals("*f2") || id_icon.Equals("*f3") || id_icon.Equals("*f4")
                    || id_icon.Equals("*f5") || id_icon.Equals("*f6") || id_icon.Equals("*f7"))
                {
                    PlayersViewScript _player1 = GetPlayerView(sender);
                    if (_player1 != null)
                    {
                        GameControl.instance.SpawnEmojiEffect(_player.transform, _player1.transform, id_icon, objItemChatAction);
                    }
                }
                else
                {
                    _player.PlayEmotion(id_icon);
                    GameControl.instance.AddChatHistory(_playerName, string.Empty, id_icon, 0, null);
                }
            }

            EventExtensions.Publish(this, ChatEventType.ON_CHAT);
        }
    }

    /// <summary>
    /// Hides the chat bubble on every seat.
    /// </summary>
    public void ResetPlayersUi()
    {
        for (int i = 0; i < listPlayersView.Count; i++)
        {
            listPlayersView[i].HideChatAction();
        }
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void LeaveTable(params object[] args)
    {
        string _nameLeaveTable = (string)args[0];
        if (_nameLeaveTable.Equals(GameBootstrap.PrefsStore.PlayerName) || _nameLeaveTable.Equals(GameConfig.tableId.ToString()))
        {
            GameControl.instance.cubeia.SetSnapshotListener(null);
            GameControl.instance.cubeia.SetCreateTableListener(null);
            GameControl.instance.cubeia.SetTableListener(null);
            Controller.StopController();
            Invoke("DelayOutTable", 1.5f);
        }
        else
        {
            PlayersViewScript objLeave = GetPlayerView(_nameLeaveTable);
            if (objLeave != null)
            {
                // The seat is removed from the list right away, but the re-arrange runs after the
                // fade ends, so it lays out the remaining seats without the one that left.
                StartCoroutine(GameControl.instance.FadeOutCoroutine(objLeave.gameObject, delegate
                {
                    GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, true, null);
                }));
                listPlayersView.Remove(objLeave);
            }
            // With one seat or none left, no action button applies, not even the host's start.
            if (listPlayersView.Count <= 1)
            {
                SetActionButtons(false, false, false, false);
            }
        }
    }

    void DelayOutTable()
    {
        if (!isQuitTable)
        {
            isQuitTable = true;
            PopupAndLoadingScript.instance.messageSytem.HideAlert();
            PopupAndLoadingScript.instance.ShowLoading();
            LoadAssetBundle.LoadScene("room", "room", null, 0.01f);
        }
    }

    /// <summary>
    /// Leaving is allowed only when no game is in progress. The flag is checked again inside the
    /// confirm callback, because a deal may arrive while the dialog is open.
    /// </summary>
    public void Back()
    {
        if (!isPlayed)
        {
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_quittable"), delegate
            {
                if (!isPlayed)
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
    /// Starting needs isReady and every seat flagged passed; a single unready seat shows a message
    /// and no request is sent. The click sound plays even when the start is blocked.
    /// </summary>
    public void ClickBatDau()
    {
        if (isReady)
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
        SoundControl.instance.PlaySound("click", false);
    }

    public void ClickBoLuot()
    {
        Controller.OnHandleUIEvent("BoLuotRequest");
        SoundControl.instance.PlaySound("click", false);
    }

    /// <summary>
    /// Collects, in hand order, the ids of cards that are selected and also have isBatHayChua set.
    /// With none, a toast is shown and nothing is sent. Cards leave the hand only when the server
    /// echoes the play through HandleDanhBai.
    /// </summary>
    public void ClickDanh()
    {
        List<int> cardDanh = new List<int>();
        PlayersViewScript _player = GetPlayerView(GameBootstrap.PrefsStore.PlayerName);
        if (_player != null)
        {
            for (int i = 0; i < _player.CardHand.GetCardCount(); i++)
            {
                Card card = _player.CardHand.GetCardAtIndex(i);
                if (card.isSelectCard && card.isBatHayChua)
                {
                    cardDanh.Add(card.id_Card);
                }
            }
        }
        if(cardDanh.Count <= 0)
        {
            PopupAndLoadingScript.instance.toast.ShowToast(GameBootstrap.Localization.Translate("phom_chua_chon_bai"));
            return;
        }
        Controller.OnHandleUIEvent("DanhBaiRequest", cardDanh);
        SoundControl.instance.PlaySound("click", false);
    }

    public void ClickBaoSam()
    {
        Controller.OnHandleUIEvent("BaoSamRequest");
        SoundControl.instance.PlaySound("click", false);
    }

    public void ClickKhongSam()
    {
        Controller.OnHandleUIEvent("KhongSamRequest");
        SoundControl.instance.PlaySound("click", false);
    }

    /// <summary>
    /// Each button is null-checked separately, so a missing reference leaves that button alone
    /// without stopping the others.
    /// </summary>
    public void SetActionButtons(bool bShowBatDau, bool bShowSanSang, bool bShowDanh, bool bShowBoLuot)
    {
        if (objBatdau != null)
            objBatdau.SetActive(bShowBatDau);
        if (objSanSang != null)
            objSanSang.SetActive(bShowSanSang);
        if (objDanh != null)
            objDanh.SetActive(bShowDanh);
        if (objBoLuot != null)
            objBoLuot.SetActive(bShowBoLuot);

    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleXoaBaiTrenBan(params object[] args)
    {
        cardTableManager.DeactivateAllCards();
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleInvite(params object[] args)
    {
        UserSummary[] inviteFormats = (UserSummary[])args[0];
        if(inviteFormats.Length <= 0)
        {
            PopupAndLoadingScript.instance.HideLoading();

            if(InviteFriendViewScript.instance != null)
            {
                InviteFriendViewScript.instance.OnHide();
            }
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("invite_friend_busy"));
            return;
        }
        LoadAssetBundle.LoadScene("invite_friend", "invite_friend", delegate
        {
            InviteFriendViewScript.instance.SetInviteFriends(inviteFormats);
        }, 0.01f);


    }

    /// <summary>
    /// Returns the host flag of the local seat.
    /// </summary>
    public bool IsLocalPlayerActive()
    {
        return GetPlayerView(GameBootstrap.PrefsStore.PlayerName).IsMaster;
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void WaitConnectToLeaveTable(params object[] args)
    {
        if (GameControl.instance.cubeia.IsConnected())
        {
            Controller.OnHandleUIEvent("LeaveTableRequest");
            numReconect = 0;
        }
        else if (numReconect < 4)
        {
            GameControl.instance.cubeia.Connect(GameConfig.serverIp, GameConfig.ConnectionPortPrimary);
            numReconect++;
            StartCoroutine(WaitConnectToLeave());
        }
        else
        {
            StopCoroutine(WaitConnectToLeave());
            numReconect = 0;
            PopupAndLoadingScript.instance.HideLoading();
            if (PopupAndLoadingScript.instance.messageSytem != null)
            {
                PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("reconect_retry"), delegate
                {
                    StartCoroutine(WaitConnectToLeave());
                });
            }
            return;
        }
    }

    IEnumerator WaitConnectToLeave()
    {
        yield return new WaitForSeconds(1);
        WaitConnectToLeaveTable();
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void NhanTienTuSV(params object[] args)
    {
        string _userReceived = (string)args[0];
        PlayersViewScript _player = GetPlayerView(_userReceived);
        long _money = (long)args[1];
        if (_player != null)
        {
            _money += _player.Money;
            _player.Money = _money;
            _player.SetMoney(_money);
        }

    }
    void SamLog(string _userName, int[] Cards)
    {
        try
        {
            HandKind type = DeckPlayRules.ClassifyHand(Cards);
            bool isMe = _userName.Equals(GameBootstrap.PrefsStore.PlayerName);
            if (Cards.Length >= 2)
            {
                switch (UnityEngine.Random.Range(0, 4))
                {
                    case 0:
                        SoundControl.instance.PlaySound("chetmayne", false);
                        break;
                    case 1:
                        SoundControl.instance.PlaySound("dodi", false);
                        break;
                    case 2:
                        SoundControl.instance.PlaySound("mayhabuoi", false);
                        break;
                    case 3:
                        SoundControl.instance.PlaySound("thuadicung", false);
                        break;
                    default:
                        break;
                }
            }

            // With no chain yet, only a play whose first card has rank 15 opens one; any other
            // play is ignored.
            if (game_log.Count <= 0)
            {
                if (DeckPlayRules.GetRank(Cards[0]) == 15)
                {
                    player_winning_order.Clear();
                    game_log.Clear();
                    player_winning_order.Add(_userName);
                    game_log.Add(Cards);
                    power = 1;
                    if (Cards.Length <= 1)
                    {
                        SoundControl.instance.PlaySound("haine", false);
                    }
                }
                return;
            }
            // The last chain entry is the play being answered; its player is the one who loses
            // money if this play is a response combination.
            string _userName_up = player_winning_order[player_winning_order.Count - 1];
            int[] Card_up = game_log[game_log.Count - 1];
            PlayersViewScript player_up = GetPlayerView(_userName_up);
            PlayersViewScript player_down = GetPlayerView(_userName);
            // If either player has no seat, the chain is left as it is and no money is shown.
            if (player_up == null || player_down == null)
            {
                return;
            }

            switch (type)
            {
                // A single or a pair resets the chain and the power, and reopens it only when its
                // first card has rank 15.
                case HandKind.Le:
                    player_winning_order.Clear();
                    game_log.Clear();
                    power = 1;
                    if(DeckPlayRules.GetRank(Cards[0]) == 15)
                    {
                        player_winning_order.Add(_userName);
                        game_log.Add(Cards);
                        if (Cards.Length <= 1)
                        {
                            SoundControl.instance.PlaySound("haine", false);
                        }
                    }
                    break;
                case HandKind.Doi:
                    player_winning_order.Clear();
                    game_log.Clear();
                    power = 1;
                    if (DeckPlayRules.GetRank(Cards[0]) == 15)
                    {
                        player_winning_order.Add(_userName);
                        game_log.Add(Cards);
                        if (Cards.Length <= 1)
                        {
                            SoundControl.instance.PlaySound("haine", false);
                        }
                    }
                    break;
                case HandKind.BaDoiThong:
                case HandKind.TuQuy:
                case HandKind.BonDoiThong:
                    // These three kinds move money from the previous player to this one, and the
                    // play is appended to the chain.
                    long bes = 0;
                    if (DeckPlayRules.GetRank(Card_up[0]) == 15)
                    {
                        int pow = 0;
                        // pow adds 2 or 5 for the first card, and for the second card when the
                        // previous play has one, depending on suit. For example, suits 1 and 4
                        // give 2 + 5 = 7; a bet of 1000 then moves 7000, and power becomes 14.
                        if (DeckPlayRules.GetSuit(Card_up[0]) <= 2)
                        {
                            pow += 2;
                        }
                        else
                        {
                            pow += 5;
                        }

                        if (game_log[game_log.Count - 1].Length > 1)
                        {
                            int cardUp = game_log[game_log.Count - 1][1];
                            if (DeckPlayRules.GetSuit(cardUp) <= 2)
                            {
                                pow += 2;
                            }
                            else
                            {
                                pow += 5;
                            }
                        }
                        power = pow * 2;
                        // tableBet holds the table bet, as set in SetInfoTable. The product
                        // is a long, so large bets do not wrap at int range.
                        bes = pow * GameConfig.tableBet;

                        player_winning_order.Add(_userName);
                        game_log.Add(Cards);
                        player_up.ShowMoneyDelta(-bes);
                        player_down.ShowMoneyDelta(bes);
                        long mon_up = player_up.Money;
                        long mon_down = player_down.Money;
                        mon_up -= bes;
                        mon_down += bes;
                        player_up.SetMoney(mon_up);
                        player_down.SetMoney(mon_down);
                    }
                    else
                    {
                        // When the previous play is not rank 15, the stored power is reused. For
                        // example, power 14 with a bet of 1000 moves 14000.
                        bes = power * GameConfig.tableBet;
                        player_winning_order.Add(_userName);
                        game_log.Add(Cards);
                        player_up.ShowMoneyDelta(-bes);
                        player_down.ShowMoneyDelta(bes);

                        long mon_up = player_up.Money;
                        long mon_down = player_down.Money;
                        mon_up -= bes;
                        mon_down += bes;
                        player_up.SetMoney(mon_up);
                        player_down.SetMoney(mon_down);
                    }

                    break;
                default:
                    break;
            }
        }
        catch(Exception e)
        {
            Logger.LogException(e, null);
        }
    }

    /// <summary>
    /// Shows the stored chip balance on the local seat; it does nothing if the local player is not
    /// seated.
    /// </summary>
    public override void UpdateMoney()
    {
        PlayersViewScript _player = GetPlayerView(GameBootstrap.PrefsStore.PlayerName);
        if (_player != null)
            _player.SetMoney(GameBootstrap.PrefsStore.ChipBalance);
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void ShowUpVip(params object[] args)
    {
        PlayersViewScript _player = GetPlayerView(GameBootstrap.PrefsStore.PlayerName);
        _player.SetVipLevel(1);
        PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_msg_up_vip"));
    }

    /// <summary>
    /// A newly created view is not in the list yet, so this finds only another seat already holding
    /// the same name.
    /// </summary>
    bool checkPlayerExist(PlayersViewScript _player)
    {
        for (int i = 0; i < listPlayersView.Count; i++)
        {
            if (_player.GetPlayerName().Equals(listPlayersView[i].GetPlayerName()))
            {
                return true;
            }
        }
        return false;
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void ChangeBetTable(params object[] args)
    {
        long bet = (long)args[0];
        SetInfoTable(GameConfig.tableId, bet);
        for (int i = 0; i < listPlayersView.Count; i++)
        {
            listPlayersView[i].SetPassed(listPlayersView[i].IsMaster);
            listPlayersView[i].SetReady(false);
        }
        PopupAndLoadingScript.instance.toast.ShowToast(string.Format(GameBootstrap.Localization.Translate("change_bet_table"), bet));
        // The change_bet scene is unloaded once the new bet is applied.
        GameControl.instance.UnloadSceneIfLoaded("change_bet");
    }

}
