/*
 * Runs the table screen of a three-dice betting game, driven by server updates that arrive as
 * calls to the methods marked HandleUpdateEvent. StartupRoutine unloads the other scenes, starts
 * the controller, wires the chip and door buttons and loads the chip prefab. Player clicks become
 * requests through Controller.OnHandleUIEvent, and their outcomes come back as handler calls. A
 * round runs HandleBatDauChoi (clear the table, animate, open betting), then HandleDatCuaCuoc per
 * bet, then HandleKetThucGame, which closes betting, rolls, settles money, lights winning doors,
 * moves chips and appends history. The handlers share listPlayersView (searched by FindPlayer),
 * tableChips and the local player's bet lists, which are copied for the next round's rebet.
 */
using UnityEngine;
using Us.Mobile.CoreBase;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using System;
using System.Collections;
using Spine.Unity;
using Spine;

public class MiniDiceViewScript : BaseAppScript
{
    /// <summary>
    /// Set in InitGameScriptInAwake, so it points at the screen that woke most recently.
    /// </summary>
    public static MiniDiceViewScript instance;
    /// <summary>
    /// Rebuilt by HandleVaoBanBinhThuong and searched by name through FindPlayer.
    /// UpdatePlayerMoney, HandleSetDuaLamCai and HandleHuyCuoc use the found view without a null
    /// check, so the named player must already be in this list.
    /// </summary>
    public List<PlayersViewScript> listPlayersView;

    [SerializeField]
    private Text idTableTxt;

    [SerializeField]
    private Text muccuocTxt;

    /// <summary>
    /// One label per door, indexed by the same door index as doorBetTotals. The label's parent
    /// object is shown when the local player has money on that door and hidden when the totals are
    /// cleared.
    /// </summary>
    [SerializeField]
    private Text[] txt_money_dat_cuoc;

    [SerializeField]
    private Transform[] tf_pos_player;

    [SerializeField]
    private Transform objPanelPlayers;

    [SerializeField]
    private TimeCountDown timeCountDown;

    /// <summary>
    /// Chip value buttons, each with an IconChip. HandleSetMucCuoc fills them in ascending order of
    /// value.
    /// </summary>
    [SerializeField]
    private GameObject[] objMucCuocs;

    /// <summary>
    /// Door buttons. Child 0 is the win highlight and child 2 is the container that chips are
    /// parented to. Indices 6 and 7 are the two doors lit by ShowDiceResult for a total of at most
    /// 10 and above 10.
    /// </summary>
    [SerializeField]
    private GameObject[] objCuaCuoc;

    [SerializeField]
    private DiceGameController xocAoLoi;

    /// <summary>
    /// Filled asynchronously by the LoadPrefab callback in StartupRoutine and kept inactive as a
    /// template. It stays null until that callback runs.
    /// </summary>
    private GameObject chipPrefab;

    /// <summary>
    /// betDoors and betAmounts are parallel lists of the local player's bets in the current round.
    /// OnClickDatX2 sends these list objects themselves.
    /// </summary>
    private List<int> betDoors = new List<int>();
    private List<long> betAmounts = new List<long>();
    /// <summary>
    /// The previous round's bets, copied from betDoors and betAmounts in ApplyGameResult and sent
    /// again by OnClickDatLai.
    /// </summary>
    private List<int> lastBetDoors = new List<int>();
    private List<long> lastBetAmounts = new List<long>();
    /// <summary>
    /// canBet gates every bet button. isPlaying is true from round start until HandleKetThucGame.
    /// leaveRequested defers a leave until the round is settled.
    /// </summary>
    private bool canBet, leaveRequested, isPlaying;

    private List<GameObject> newPlayerObjects = new List<GameObject>();

    [SerializeField]
    private SkeletonGraphic[] skeletonAnimations;

    [SerializeField]
    private GameObject bg_change_scene;

    /// <summary>
    /// Allows one rebet per round. It is reset at round start, on the local player's cancel, and
    /// when SetInfoTable reports a running round.
    /// </summary>
    private bool canRebet = true;

    /// <summary>
    /// Up to 24 text totals and the dice-image items. AddHistory shifts both lists once they are
    /// full.
    /// </summary>
    private List<Text> historyTexts = new List<Text>();
    private List<ItemHistoryMiniDice> historyItems = new List<ItemHistoryMiniDice>();

    [SerializeField]
    private Transform tf_parent_ls_text, tf_parent_ls_item;
    private bool isHistoryShown = false;
    /// <summary>
    /// Y position the item panel returns to when closed. It is replaced by the panel's current Y
    /// every time the panel opens.
    /// </summary>
    private float historyStartY = -140f;

    /// <summary>
    /// The chip whose ChipId is sent as the bet amount. It is drawn at 117 units, and the other
    /// chips are reset to 90.
    /// </summary>
    private IconChip selectedChip;
    private bool isSelfLeaving;

    /// <summary>
    /// Every chip spawned on the table, both bet chips and payout chips. They are destroyed at the
    /// next round start or by ResetChipsRoutine.
    /// </summary>
    private List<GameObject> tableChips = new List<GameObject>();
    /// <summary>
    /// Running total of the local player's money per door, eight doors in all. It is shown
    /// formatted in txt_money_dat_cuoc.
    /// </summary>
    private long[] doorBetTotals = new long[8];

    protected override void InitGameScriptInAwake()
    {
        base.InitGameScriptInAwake();
        instance = this;
    }

    protected override Interface.IController CreateController()
    {
        return new BetTableController(this);
    }

    protected override void InitGameScriptInStart()
    {
        base.InitGameScriptInStart();
        StartCoroutine(StartupRoutine());
        // Chat history is cleared on entering the table, so old messages do not carry over.
        GameControl.instance.historyChat.Clear();
    }

    private void Update()
    {
        base.Update();
    }

    private IEnumerator StartupRoutine()
    {
        // Scenes left from earlier screens are unloaded before the table starts handling events.
        GameControl.instance.UnloadSceneIfLoaded("login");
        GameControl.instance.UnloadSceneIfLoaded("room");
        GameControl.instance.UnloadLobbyScenes();

        if (!bg_change_scene.activeSelf)
        {
            bg_change_scene.SetActive(true);
        }

        // The controller starts one frame later, after the background object has been activated.
        yield return new WaitForEndOfFrame();
        Controller.StartController();

        // All skeleton overlays start hidden. PlaySkeletonAnimation shows each one only while it
        // plays.
        for (int i = 0; i < skeletonAnimations.Length; i++)
        {
            skeletonAnimations[i].gameObject.SetActive(false);
        }

        // Control dat muc cuoc
        for (int i = 0; i < objMucCuocs.Length; i++)
        {
            // Copying the array item into a local gives each lambda its own button. Capturing i
            // would make every listener see the loop's final value.
            GameObject chipButton = objMucCuocs[i];
            chipButton.GetComponent<UIButton>()._onClick.AddListener(() =>
            {
                OnChipClicked(chipButton);
            });
        }

        // Control dat cua cuoc
        for (int j = 0; j < objCuaCuoc.Length; j++)
        {
            GameObject doorButton = objCuaCuoc[j];
            // Names become "1", "2", … (j = 0 gives "1"), and OnBetDoorClicked parses the name
            // back into the door number it sends.
            doorButton.name = (j + 1) + string.Empty;
            doorButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                OnBetDoorClicked(doorButton);
            });
        }

        // The loaded object is kept inactive as a template. HandleDatCuaCuoc instantiates and
        // activates copies of it.
        LoadAssetBundle.LoadPrefab("prefabs", "Chip", (loadedObject) =>
        {
            chipPrefab = loadedObject;
            chipPrefab.SetActive(false);
        }, null);
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleSetMucCuoc(params object[] args)
    {
        // Sorts the caller's list in place, so slot i gets the i-th smallest value. The list must
        // not hold more values than objMucCuocs has slots. An empty list leaves the chips
        // unchanged and nothing selected.
        List<long> chipValues = (List<long>)args[0];
        chipValues.Sort();

        if (chipValues.Count > 0)
        {
            for (int i = 0; i < chipValues.Count; i++)
            {
                objMucCuocs[i].GetComponent<IconChip>().SetChip(chipValues[i], null, -1);
            }

            // The smallest chip is selected and enlarged by default. Until this runs, selectedChip
            // is null and chip clicks do nothing.
            selectedChip = objMucCuocs[0].GetComponent<IconChip>();
            selectedChip.SetChipSize(117f, 117f);
        }
    }

    public void OnClickBack()
    {
        PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_quittable"), new PanelMessageSytem.MessageCallback(() =>
        {
            // During a round, only a notice is shown and the flag is set. ApplyGameResult sends
            // LeaveTableRequest once the round is settled.
            if (isPlaying)
            {
                PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("leave_table"));
                leaveRequested = true;
            }
            else
            {
                Controller.OnHandleUIEvent("LeaveTableRequest");
            }
        }));
    }

    public void OnClickSetting()
    {
        LoadAssetBundle.LoadScene("setting", "setting", null, 0.01f);
    }

    public void ClickChat()
    {
        LoadAssetBundle.LoadScene("chat", "chat", null, 0.01f);
    }

    void OnChipClicked(GameObject chipButton)
    {
        // The null check means no chip can be selected before HandleSetMucCuoc has chosen a
        // default.
        if (selectedChip != null)
        {
            selectedChip.SetChipSize(90, 90);

            selectedChip = chipButton.GetComponent<IconChip>();
            selectedChip.SetChipSize(117f, 117f);
        }
    }

    public void SelectBetChip(GameObject chipButton)
    {
        if (selectedChip != null)
        {
            selectedChip.SetChipSize(90, 90);

            selectedChip = chipButton.GetComponent<IconChip>();
            selectedChip.SetChipSize(117f, 117f);
            // Unlike OnChipClicked, this sets the chip's amount to the local player's whole stored
            // balance and marks it with tattay.
            selectedChip.ChipId = GameBootstrap.PrefsStore.ChipBalance;
            selectedChip.tattay = true;
        }
    }

    private void UpdatePlayerMoney(string playerName, long money)
    {
        PlayersViewScript player = FindPlayer(playerName);
        player.SetMoney(money);
    }

    void OnBetDoorClicked(GameObject doorButton)
    {
        if (canBet)
        {
            // The amount is the selected chip's ChipId and the door is the 1-based number stored
            // in the button name. Money and chips change only when HandleDatCuaCuoc arrives.
            long muccuoc = selectedChip.ChipId;
            int doorIndex = int.Parse(doorButton.name);
            Controller.OnHandleUIEvent("DatCuaCuocRequest", muccuoc, doorIndex);
        }

    }

    public void OnClickHuyCuoc()
    {
        if (canBet)
            Controller.OnHandleUIEvent("HuyCuocRequest");
    }

    public void OnClickDatX2()
    {
        if (canBet)
        {
            // Sends the current round's door and amount lists as they are.
            Controller.OnHandleUIEvent("DatCuocX2VaLaiRequest", betDoors, betAmounts);
        }
    }

    public void OnClickDatLai()
    {
        if (canRebet == true && canBet)
        {
            // Resends the previous round's bets. canRebet then blocks a second rebet until it is
            // reset.
            Controller.OnHandleUIEvent("DatCuocX2VaLaiRequest", lastBetDoors, lastBetAmounts);
            canRebet = false;
        }
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void SetInfoTable(params object[] args)
    {
        // Expected args: table id (int), table bet (long), table state (int), remaining seconds
        // (int).
        GameConfig.tableId = (int)args[0];
        GameConfig.tableBet = (long)args[1];
        int tableState = (int)args[2];
        int remainingTime = (int)args[3];
        idTableTxt.text = "ID " + GameConfig.tableId;
        muccuocTxt.text = "Mức cược " + GameConfig.tableBet;

        // A non-zero state means a round is running, so betting opens and the countdown starts
        // from the remaining time. State 0 leaves the flags and the timer untouched, which
        // ChangeBetTable relies on.
        if (tableState != 0)
        {

            isPlaying = true;
            canBet = true;
            canRebet = true;

            timeCountDown.StartCountDown(remainingTime, false, null);
        }

    }

    // Show lich su xuc xac
    public void OnClickShowHistory()
    {

        // Closing slides the panel back to the stored Y. Opening stores the current Y and raises
        // it by 40 per item beyond the first: 5 items gives a rise of 160.
        if (isHistoryShown)
        {
            tf_parent_ls_item.DOLocalMoveY(historyStartY, .6f);
        }
        else
        {
            Vector3 position = tf_parent_ls_item.localPosition;
            historyStartY = position.y;
            int itemCount = tf_parent_ls_item.childCount;
            position.y += (itemCount - 1) * 40;
            tf_parent_ls_item.DOLocalMoveY(position.y, .6f);
        }

        isHistoryShown = !isHistoryShown;
    }

    void AddHistory(int[] diceResults)
    {

        // Below 24 entries, a new text is loaded and its colour is set from the dice total. For
        // example, dice 3, 4 and 5 total 12, which is above 10, so the text turns yellow. The list
        // grows only when the load callback runs.
        if (historyTexts.Count < 24)
        {
            LoadAssetBundle.LoadPrefab("prefabs", "Text_LichSu_MiniDice", (loadedObject) =>
            {
                GameObject textObject = loadedObject;
                textObject.transform.SetParent(tf_parent_ls_text);
                textObject.transform.localScale = Vector3.one;

                int total = 0;

                for (int k = 0; k < diceResults.Length; k++)
                {
                    total += diceResults[k];
                }

                textObject.GetComponent<Text>().text = total + string.Empty;

                if (total > 10)
                {
                    textObject.GetComponent<Text>().color = Color.yellow;
                }

                historyTexts.Add(textObject.GetComponent<Text>());
            }, null);

        }
        else
        {
            // When full, each text takes the value of the next one and the last gets the new
            // total. This drops the oldest entry and keeps the order oldest to newest.
            int total = 0;

            for (int j = 0; j < diceResults.Length; j++)
            {
                total += diceResults[j];
            }

            for (int i = 0; i < historyTexts.Count; i++)
            {
                Text historyText = historyTexts[i];
                if (i < historyTexts.Count - 1)
                {
                    historyText.text = historyTexts[i + 1].text;
                    historyText.color = Color.white;
                    // Colour is recomputed from the shifted text, so the yellow rule for totals
                    // above 10 follows each value.
                    if (int.Parse(historyText.text) > 10)
                    {
                        historyText.color = Color.yellow;
                    }
                }
                else
                {
                    historyText.text = total + string.Empty;
                    historyText.color = Color.white;
                    if (total > 10)
                    {
                        historyText.color = Color.yellow;
                    }
                }
            }
        }

        // The limit of 9 is checked against historyTexts.Count, not historyItems.Count. New items
        // are placed as the first sibling.
        if (historyTexts.Count < 9)
        {
            LoadAssetBundle.LoadPrefab("prefabs", "Img_Lich_Su", (loadedObject) =>
                {
                    GameObject itemObject = loadedObject;
                    itemObject.transform.SetParent(tf_parent_ls_item);
                    itemObject.transform.SetAsFirstSibling();
                    itemObject.transform.localScale = Vector3.one;
                    itemObject.GetComponent<ItemHistoryMiniDice>().SetDiceValues(diceResults);
                    historyItems.Add(itemObject.GetComponent<ItemHistoryMiniDice>());
                }, null);
        }
        else
        {
            // Shifts dice values like the text list: each item takes the next item's dice and the
            // last takes the new roll.
            for (int i = 0; i < historyItems.Count; i++)
            {
                ItemHistoryMiniDice historyItem = historyItems[i];

                if (i < historyItems.Count - 1)
                {
                    historyItem.SetDiceValues(historyItems[i + 1].GetDiceValues());
                }
                else
                {
                    historyItem.SetDiceValues(diceResults);
                }
            }
        }

    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleVaoBanBinhThuong(params object[] args)
    {
        // The list is replaced, so the FindPlayer check in the loop only skips names repeated
        // within this same args list.
        listPlayersView = new List<PlayersViewScript>();

        List<TableStateData> players = (List<TableStateData>)args[0];

        for (int i = 0; i < players.Count; i++)
        {
            PlayersViewScript player = FindPlayer(players[i].Name);
            if (player != null)
            {
                continue;
            }

            // Spawned at zero scale. PulseScaleListCoroutine scales the new views up after
            // ArrangePlayersSeats finishes.
            GameObject playerObject = Instantiate(PopupAndLoadingScript.instance.objPlayer);
            playerObject.transform.SetParent(objPanelPlayers);
            playerObject.transform.localPosition = Vector3.zero;
            playerObject.transform.localScale = Vector3.zero;
            newPlayerObjects.Add(playerObject);
            player = playerObject.GetComponent<PlayersViewScript>();
            player.SetPlayerInfo(players[i].Name, players[i].Money.ToString(), players[i].Vip, players[i].Avatar, players[i].FacebookId);
            player.SetPassed(players[i].IsReady);
            listPlayersView.Add(player);
        }

        GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, false, () =>
        {
            StartCoroutine(GameControl.instance.PulseScaleListCoroutine(newPlayerObjects));
        });
    }

    // NGUOI CHOI ROI BAN
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void LeaveTable(params object[] args)
    {

        string playerName = (string)args[0];
        // A name equal to the local player's name or to the table id as text counts as the local
        // player leaving. Outside a round, listeners are detached, the controller is stopped and
        // the room loads after 1.5 s. During a round, execution falls through and isSelfLeaving
        // makes ApplyGameResult send the leave request.
        if (playerName.Equals(GameBootstrap.PrefsStore.PlayerName) || playerName.Equals(GameConfig.tableId.ToString()))
        {

            isSelfLeaving = true;

            if (!isPlaying)
            {
                GameControl.instance.cubeia.SetGameListener(null);
                GameControl.instance.cubeia.SetTableListener(null);
                Controller.StopController();
                StartCoroutine(DelayOutTable(1.5f));
                return;
            }
        }

        PlayersViewScript player = FindPlayer(playerName);
        if (player != null)
        {
            // The view fades out and is dropped from the list, so later FindPlayer calls for this
            // name return null.
            StartCoroutine(GameControl.instance.FadeOutCoroutine(player.gameObject, null));
            listPlayersView.Remove(player);
        }

    }

    IEnumerator DelayOutTable(float delay)
    {
        yield return new WaitForSeconds(delay);
        PopupAndLoadingScript.instance.messageSytem.HideAlert();
        LoadAssetBundle.LoadScene("room", "room", null, 0.01f);
    }

    /// <summary>
    /// Linear, case-sensitive search. It returns the first view whose name matches, or null when
    /// none does.
    /// </summary>
    PlayersViewScript FindPlayer(string playerName)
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

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleNguoiChoiKhacVaoBan(params object[] args)
    {

        // Unlike HandleVaoBanBinhThuong, this adds the view without checking whether the name is
        // already seated, and it sets the master flag from the data.
        TableStateData playerData = (TableStateData)args[0];
        GameObject newPlayerObject = Instantiate(PopupAndLoadingScript.instance.objPlayer);
        newPlayerObject.transform.SetParent(objPanelPlayers.transform);

        newPlayerObject.transform.localPosition = Vector3.zero;
        newPlayerObject.transform.localScale = Vector3.zero;
        PlayersViewScript newPlayer = newPlayerObject.GetComponent<PlayersViewScript>();
        newPlayer.SetPlayerInfo(playerData.Name, playerData.Money.ToString(), playerData.Vip, playerData.Avatar, playerData.FacebookId);
        newPlayer.SetMaster(playerData.IsMaster);
        listPlayersView.Add(newPlayer);

        GameControl.instance.ArrangePlayersSeats(listPlayersView, tf_pos_player, false, () =>
        {
            StartCoroutine(GameControl.instance.PulseScaleCoroutine(newPlayerObject));
        });
        SoundControl.instance.PlaySound("knock", false);
    }

    // Handle bat dau choi turn mới
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleBatDauChoi(params object[] args)
    {
        // A zero delay still makes the coroutine resume on a later frame, so the highlights and
        // totals clear just after this handler returns.
        StartCoroutine(ClearBetsRoutine(0f));
        isPlaying = true;

        // Chips left from the previous round are destroyed before the new round's animation
        // starts.
        if (tableChips.Count > 0)
        {
            for (int i = 0; i < tableChips.Count; i++)
            {
                Destroy(tableChips[i]);
            }
            tableChips.Clear();
        }

        canRebet = true;
        // Sequence: skeleton 0, then the shaking sound and PlayXocDia, then StartBetting. canBet
        // turns true right after StartBetting starts skeleton 1, so betting opens while that
        // skeleton plays and before the 15 s countdown begins.
        PlaySkeletonAnimation(skeletonAnimations[0], () =>
        {
            SoundControl.instance.PlaySound("shaking", false);
            xocAoLoi.PlayXocDia(() =>
            {
                StartBetting();
                canBet = true;
            });
        });
    }

    void StartBetting()
    {
        PlaySkeletonAnimation(skeletonAnimations[1], () =>
        {
            timeCountDown.StartCountDown(15, false, null);
        });
    }

    /// <summary>
    /// Hides every door highlight and each door's total label, and zeroes doorBetTotals.
    /// txt_money_dat_cuoc must not have more entries than doorBetTotals' eight slots.
    /// </summary>
    IEnumerator ClearBetsRoutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        for (int i = 0; i < objCuaCuoc.Length; i++)
        {
            objCuaCuoc[i].transform.GetChild(0).gameObject.SetActive(false);
        }

        for (int i = 0; i < txt_money_dat_cuoc.Length; i++)
        {
            doorBetTotals[i] = 0;
            txt_money_dat_cuoc[i].transform.parent.gameObject.SetActive(false);
        }
    }

    // Handle nguoi choi set choi lam cai
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleSetDuaLamCai(params object[] args)
    {
        string playerName = (string)args[0];

        if (!string.IsNullOrEmpty(playerName))
        {
            PlayersViewScript player = FindPlayer(playerName);
            // Both the IsMaster flag and the master display are set. An empty name is ignored.
            player.IsMaster = true;
            player.SetMaster(true);
        }
    }

    // Handle nguoi choi dat cua cuoc
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleDatCuaCuoc(params object[] args)
    {
        // Expected args: parallel arrays of amounts and door indices of equal length, plus the
        // betting player's name. Door indices here index objCuaCuoc, doorBetTotals and the labels
        // directly.
        long[] amounts = (long[])args[0];
        string playerName = (string)args[1];
        int[] doors = (int[])args[2];
        PlayersViewScript player = FindPlayer(playerName);
        if (player != null)
        {
            // Balance before any deduction. It is passed to every chip spawned for this update.
            long moneyBeforeBet = player.Money;
            for (int j = 0; j < amounts.Length; j++)
            {
                // Each amount is deducted and the result clamped at zero, while Bet still grows by
                // the full amount. For example, money 100 with amounts 60 and 60 gives 40 and then
                // 0, with Bet 120.
                player.Money -= amounts[j];

                if (player.Money < 0)
                {
                    player.Money = 0;
                }

                if (player.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
                {
                    GameBootstrap.PrefsStore.ChipBalance = player.Money;
                }

                player.Bet += amounts[j];

                // Only the local player's bets are recorded for double and rebet and added to the
                // per-door totals shown on the table.
                if (playerName.Equals(GameBootstrap.PrefsStore.PlayerName))
                {
                    betDoors.Add(doors[j]);
                    betAmounts.Add(amounts[j]);

                    doorBetTotals[doors[j]] += amounts[j];
                    txt_money_dat_cuoc[doors[j]].transform.parent.gameObject.SetActive(true);
                    txt_money_dat_cuoc[doors[j]].text = MoneyFormatter.FormatInteger(doorBetTotals[doors[j]]);
                    SoundControl.instance.PlaySound("nemxu", false);
                }
            }

            UpdatePlayerMoney(playerName, player.Money);

            for (int j = 0; j < doors.Length; j++)
            {
                // The player's world position is converted into the door's chip container space.
                // The chip therefore starts over the player's seat and slides to a random spot
                // within ±50 by ±40 of the container.
                Vector3 startPosition = objCuaCuoc[doors[j]].transform.GetChild(2).transform.InverseTransformPoint(player.transform.position);

                GameObject chip = Instantiate(chipPrefab);
                chip.SetActive(true);

                chip.transform.SetParent(objCuaCuoc[doors[j]].transform.GetChild(2).transform);
                chip.transform.localScale = Vector3.one;

                chip.transform.localPosition = startPosition;

                chip.transform.DOLocalMove(new Vector3(UnityEngine.Random.Range(-50, 50), UnityEngine.Random.Range(-40, 40), 0), .6f);

                // The chip remembers its owner and pre-bet balance. It is tracked in both
                // tableChips and the player's listChip so it can be cancelled or cleared later.
                chip.GetComponent<IconChip>().SetChip(amounts[j], player, moneyBeforeBet);
                tableChips.Add(chip);
                player.listChip.Add(chip);
            }


        }

    }

    // Handle nguoi chơi huy cuoc
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleHuyCuoc(params object[] args)
    {
        // Every chip in the player's listChip is reparented to the player and slides to the seat's
        // centre. Each callback destroys its own captured chip and removes it from tableChips.
        string playerName = (string)args[0];
        PlayersViewScript player = FindPlayer(playerName);

        for (int i = 0; i < player.listChip.Count; i++)
        {
            player.listChip[i].transform.SetParent(player.transform);
            GameObject chipObject = player.listChip[i];
            chipObject.transform.DOLocalMove(Vector3.zero, .6f).OnComplete(() =>
            {
                Destroy(chipObject);
                tableChips.Remove(chipObject);
                player.listChip.Remove(chipObject);
            });
        }

        // Only the local player's door totals and labels are cleared.
        if (playerName.Equals(GameBootstrap.PrefsStore.PlayerName))
        {
            for (int i = 0; i < txt_money_dat_cuoc.Length; i++)
            {
                doorBetTotals[i] = 0;
                txt_money_dat_cuoc[i].transform.parent.gameObject.SetActive(false);
            }
        }

        // The whole round bet is refunded and shown as a floating gain. For example, Bet 120 on
        // Money 0 gives Money 120 and Bet 0.
        player.ShowMoneyDelta(player.Bet);
        player.Money += player.Bet;

        if (player.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
        {
            GameBootstrap.PrefsStore.ChipBalance = player.Money;
        }

        player.Bet = 0;
        UpdatePlayerMoney(playerName, player.Money);

        // The local player's bet lists are emptied and another rebet is allowed.
        if (playerName.Equals(GameBootstrap.PrefsStore.PlayerName))
        {
            betDoors.Clear();
            betAmounts.Clear();
            canRebet = true;
        }
        // Cleared right away, so the pending tween callbacks have nothing left to remove from
        // listChip.
        player.listChip.Clear();
    }

    // Handle nguoi choi thắng cua cuoc
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleKetThucGame(params object[] args)
    {
        isPlaying = false;
        // Expected args: the per-player results list, then the three dice as numeric strings.
        List<TableStateData> results = (List<TableStateData>)args[0];
        string firstDice = (string)args[1];
        string secondDice = (string)args[2];
        string thirdDice = (string)args[3];

        int[] diceResults = new int[3];
        diceResults[0] = int.Parse(firstDice);
        diceResults[1] = int.Parse(secondDice);
        diceResults[2] = int.Parse(thirdDice);

        // Betting closes at once. Money, door highlights and history are applied only after
        // skeleton 2 and PlayMobatRoll finish.
        canBet = false;
        PlaySkeletonAnimation(skeletonAnimations[2], () =>
        {
            xocAoLoi.PlayMobatRoll(() =>
            {
                ApplyGameResult(results);
                ShowDiceResult(firstDice, secondDice, thirdDice);
                AddHistory(diceResults);
            }, firstDice, secondDice, thirdDice);
        });

    }

    /// <summary>
    /// A die value v lights door v-1, so faces 1 to 6 map to doors 0 to 5. A total of at most 10
    /// lights door 6, otherwise door 7. For example, 2, 3 and 4 light doors 1, 2 and 3, and total 9
    /// lights door 6. Repeated faces light the same door once.
    /// </summary>
    void ShowDiceResult(string firstDice, string secondDice, string thirdDice)
    {
        int firstValue = int.Parse(firstDice);
        int secondValue = int.Parse(secondDice);
        int thirdValue = int.Parse(thirdDice);

        objCuaCuoc[firstValue - 1].transform.GetChild(0).gameObject.SetActive(true);
        objCuaCuoc[secondValue - 1].transform.GetChild(0).gameObject.SetActive(true);
        objCuaCuoc[thirdValue - 1].transform.GetChild(0).gameObject.SetActive(true);
        int total = firstValue + secondValue + thirdValue;
        if (total <= 10)
        {
            objCuaCuoc[6].transform.GetChild(0).gameObject.SetActive(true);
        }
        else
        {
            objCuaCuoc[7].transform.GetChild(0).gameObject.SetActive(true);
        }

        // Tra tien gia su thang
        LoadAssetBundle.LoadPrefab("prefabs", "Chip", (chipTemplate) =>
        {
            for (int i = 0; i < objCuaCuoc.Length; i++)
            {
                int chipCount = objCuaCuoc[i].transform.GetChild(2).transform.childCount;
                GameObject chipContainer = objCuaCuoc[i].transform.GetChild(2).gameObject;
                Vector3 dealerPosition = chipContainer.transform.InverseTransformPoint(xocAoLoi.transform.position);
                // Only the three face doors are treated as winning. For each chip there, a payout
                // chip of the same amount, read from the bet chip's name, flies in from the dice
                // controller's position.
                if (i == firstValue - 1 || i == secondValue - 1 || i == thirdValue - 1)
                {
                    List<GameObject> chipsToReturn = new List<GameObject>();
                    for (int j = 0; j < chipCount; j++)
                    {
                        GameObject betChip = objCuaCuoc[i].transform.GetChild(2).transform.GetChild(j).gameObject;
                        PlayersViewScript player = betChip.GetComponent<IconChip>().player;
                        GameObject winChip = Instantiate(chipTemplate);
                        winChip.transform.SetParent(chipContainer.transform);
                        winChip.transform.localPosition = dealerPosition;
                        winChip.transform.localScale = Vector3.one;
                        winChip.GetComponent<IconChip>().SetChip(long.Parse(betChip.name), player, -1);
                        winChip.transform.DOLocalMove(new Vector3(UnityEngine.Random.Range(-10, 10), UnityEngine.Random.Range(-10, 10), 0), .4f);
                        chipsToReturn.Add(betChip);
                        chipsToReturn.Add(winChip);
                        tableChips.Add(winChip);

                        // After the last chip of a winning door, its bet and payout chips return
                        // to their owners 1 s later. A winning door with no chips starts no
                        // return.
                        if (j == chipCount - 1)
                        {
                            StartCoroutine(ChipReturnRoutine(chipsToReturn, 1));
                        }
                    }
                }
                else
                {
                    // Chips on every other door, including doors 6 and 7, are gathered toward the
                    // dice controller and hidden.
                    if (chipCount > 0)
                    {
                        StartCoroutine(ChipMoveRoutine(chipContainer, chipCount));
                    }
                }
            }

            Destroy(chipTemplate);
        }, null);
    }

    IEnumerator ChipMoveRoutine(GameObject chipContainer, int chipCount)
    {
        yield return new WaitForEndOfFrame();
        // The target is the dice controller's position in container space, raised by 50.
        Vector3 dealerPosition = chipContainer.transform.InverseTransformPoint(xocAoLoi.transform.position);
        dealerPosition.y += 50;
        for (int i = 0; i < chipCount; i++)
        {
            GameObject chipObject = chipContainer.transform.GetChild(i).gameObject;
            chipObject.transform.DOLocalMove(dealerPosition, .4f).OnComplete(() =>
            {
                chipObject.SetActive(false);
            });
        }
    }

    /// <summary>
    /// After the delay, each chip is reparented to its IconChip's parent transform and slides to
    /// its origin. After the last chip, the table reset follows 2 s later, once for each winning
    /// door that started this routine.
    /// </summary>
    IEnumerator ChipReturnRoutine(List<GameObject> chips, float delay)
    {
        yield return new WaitForSeconds(delay);
        List<GameObject> chipsToReturn = new List<GameObject>();
        chipsToReturn.AddRange(chips);
        for (int i = 0; i < chipsToReturn.Count; i++)
        {
            Transform ownerTransform = chipsToReturn[i].GetComponent<IconChip>().parent;
            chipsToReturn[i].transform.SetParent(ownerTransform);
            chipsToReturn[i].transform.DOLocalMove(Vector3.zero, .4f);

            if (i == chipsToReturn.Count - 1)
            {
                StartCoroutine(ResetChipsRoutine(2f));
            }
        }
    }

    /// <summary>
    /// Each result sets the final balance as-is. Unknown names still update the stored balance when
    /// they match the local player.
    /// </summary>
    void ApplyGameResult(List<TableStateData> results)
    {
        for (int i = 0; i < results.Count; i++)
        {
            TableStateData result = results[i];
            // MoneyChange holds the round's money change, used only for the floating delta; Money
            // is the final balance set as-is.
            long moneyChange = result.MoneyChange;
            PlayersViewScript player = FindPlayer(result.Name);
            if (player != null)
            {
                player.Bet = 0;
                player.Money = result.Money;
                player.ShowMoneyDelta(moneyChange);
                player.SetMoney(result.Money);
                player.listChip.Clear();
            }

            if (result.Name.Equals(GameBootstrap.PrefsStore.PlayerName))
            {
                GameBootstrap.PrefsStore.ChipBalance = result.Money;
            }
        }

        // The finished round's bets become the rebet source, and the current lists start empty for
        // the next round.
        lastBetDoors.Clear();
        lastBetAmounts.Clear();
        lastBetDoors.AddRange(betDoors);
        lastBetAmounts.AddRange(betAmounts);

        betDoors.Clear();
        betAmounts.Clear();

        // A leave deferred by OnClickBack or LeaveTable is sent only after settlement, which runs
        // inside the roll animation's callback.
        if (leaveRequested || isSelfLeaving)
        {
            Controller.OnHandleUIEvent("LeaveTableRequest");
        }
    }

    /// <summary>
    /// Destroys every tracked chip and then hides the highlights and totals, ready for the next
    /// round.
    /// </summary>
    IEnumerator ResetChipsRoutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (tableChips.Count > 0)
        {
            for (int i = 0; i < tableChips.Count; i++)
            {
                Destroy(tableChips[i]);
            }
            tableChips.Clear();
        }

        StartCoroutine(ClearBetsRoutine(0f));
    }

    void PlaySkeletonAnimation(SkeletonGraphic skeleton, UnityAction onComplete)
    {
        skeleton.gameObject.SetActive(true);
        // Plays the single "animation" clip once on track 0. The handler is attached to this track
        // entry, so it hides the skeleton and runs onComplete when this play ends.
        skeleton.AnimationState.SetAnimation(0, "animation", false).Complete += (trackEntry) =>
        {
            skeleton.gameObject.SetActive(false);
            if (onComplete != null)
            {
                onComplete.Invoke();
            }
        };
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleChatTrongGame(params object[] args)
    {
        // Expected args: player name at 0, text at 2 and emotion at 3. Index 1 is not read. A
        // non-empty text takes priority over the emotion.
        string playerName = (string)args[0];
        string chatMessage = (string)args[2];
        string emotion = (string)args[3];

        PlayersViewScript player = FindPlayer(playerName);
        if (player != null)
        {
            if (!string.IsNullOrEmpty(chatMessage))
            {
                player.SetMessageChat(chatMessage);
                GameControl.instance.AddChatHistory(playerName, chatMessage, string.Empty, 0, null);
            }
            else
            {
                player.PlayEmotion(emotion);
                GameControl.instance.AddChatHistory(playerName, string.Empty, emotion, 0, null);
            }

            // Published only when the sender is seated, after the history entry is added.
            EventExtensions.Publish(this, ChatEventType.ON_CHAT);
        }
    }

    // Nhan tien tu nguoi chơi khác cho
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void NhanTienTuSV(params object[] args)
    {
        PlayersViewScript player = FindPlayer((string)args[0]);
        long amount = (long)args[1];
        if (player != null)
        {
            // Money is raised by the received amount and the shown money follows it.
            player.Money += amount;
            player.SetMoney(player.Money);
        }
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void ChangeBetTable(params object[] args)
    {
        long betLevel = (long)args[0];
        // Reuses SetInfoTable with state 0, so only the labels change and the round flags and
        // countdown are left as they are.
        SetInfoTable(GameConfig.tableId, betLevel, 0, 0);
        for (int i = 0; i < listPlayersView.Count; i++)
        {
            // Each view's passed state is reset to its master flag and its ready state is cleared.
            listPlayersView[i].SetPassed(listPlayersView[i].IsMaster);
            listPlayersView[i].SetReady(false);
        }
        PopupAndLoadingScript.instance.toast.ShowToast(string.Format(GameBootstrap.Localization.Translate("change_bet_table"), betLevel));

        // The bet-change scene is unloaded once the new level is applied.
        GameControl.instance.UnloadSceneIfLoaded("change_bet");
    }

    public override void UpdateMoney()
    {
        // Refreshes only the local player's shown money from the stored chip balance. Nothing
        // happens when the player is not seated.
        PlayersViewScript player = FindPlayer(GameBootstrap.PrefsStore.PlayerName);
        if (player != null)
        {
            player.SetMoney(GameBootstrap.PrefsStore.ChipBalance);
        }
    }
}
