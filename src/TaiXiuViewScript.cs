/*
 * Shows the Tai Xiu round on a panel whose controller pushes updates by name. Realtime and full
 * snapshots fill the two sides' totals, player counts, countdown and history. A bet update also
 * refreshes the player's own stakes and balance. A stop shows the dice and the side they fall on,
 * and a start clears the result and the stakes. Bets go out through the controller, with the stake
 * picked by index from GameControl's list. Wins and bet replies write the new balance to
 * PrefsStore and have the lobby, room and current table redraw it, for whichever of them exist.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Us.Mobile.CoreBase;

/// <summary>
/// The Tai Xiu (high-low) panel: the two sides' totals, the countdown, the player's own stakes, the
/// dice result, the rank list and the history. It stays loaded over the other screens.
/// </summary>
public class TaiXiuViewScript : BaseAppScript
{
    /// <summary>
    /// Set in InitGameScriptInAwake, so the last panel to wake replaces any earlier one.
    /// </summary>
    public static TaiXiuViewScript instance;

    /// <summary>
    /// The player's stakes on each side in the current round.
    /// </summary>
    public long money_me_tai;
    public long money_me_xiu;

    [SerializeField] private GameObject panel;
    [SerializeField] private Text txt_tai;
    [SerializeField] private Text txt_xiu;
    [SerializeField] private Text txt_player_tai;
    [SerializeField] private Text txt_player_xiu;
    [SerializeField] private Text txt_me_tai;
    [SerializeField] private Text txt_me_xiu;
    [SerializeField] private Text txt_time;
    [SerializeField] private Text txt_result;
    [SerializeField] private Text txt_history;
    [SerializeField] private Transform tf_rank;
    [SerializeField] private HistoryGroupTaiXiu historyGroup;
    /// <summary>
    /// Index into GameControl.instance.ListBetTaiXiu; it starts at 0, the first stake. It is used
    /// as given, so it must lie within the list.
    /// </summary>
    private int selectedBet;

    protected override void InitGameScriptInAwake()
    {
        base.InitGameScriptInAwake();
        instance = this;
    }

    protected override Interface.IController CreateController()
    {
        return new TaiXiuController(this);
    }

    public void Show()
    {
        panel.SetActive(true);
    }

    public void Hide()
    {
        panel.SetActive(false);
    }

    /// <summary>
    /// True while the panel covers the screen, so a table reminds the player of their turn.
    /// </summary>
    public bool myTurn()
    {
        // Reads only the panel's own active flag, not whether its parents are active.
        return panel.activeSelf;
    }

    /// <summary>
    /// Picks the stake of the next bet from the config's list.
    /// </summary>
    public void OnClickSelectBet(int index)
    {
        selectedBet = index;
    }

    /// <summary>
    /// Bets the selected stake on a side: 1 for Tai, 0 for Xiu.
    /// </summary>
    public void OnClickBet(int side)
    {
        // The controller gets the stake value itself, not its index; side is passed on unchanged.
        Controller.OnHandleUIEvent("SendBetRequest", GameControl.instance.ListBetTaiXiu[selectedBet], side);
    }

    public void OnClickRank()
    {
        Controller.OnHandleUIEvent("SendRankRequest", 0);
    }

    public void OnClickHistory()
    {
        PopupAndLoadingScript.instance.ShowLoading();
        Controller.OnHandleUIEvent("SendHistoryRequest");
    }

    private void ShowTotals(long tai, long xiu, long playersTai, long playersXiu)
    {
        txt_tai.text = MoneyFormatter.FormatInteger(tai);
        txt_xiu.text = MoneyFormatter.FormatInteger(xiu);
        txt_player_tai.text = playersTai.ToString();
        txt_player_xiu.text = playersXiu.ToString();
    }

    private void ShowMine(long tai, long xiu)
    {
        money_me_tai = tai;
        money_me_xiu = xiu;
        txt_me_tai.text = MoneyFormatter.FormatInteger(tai);
        txt_me_xiu.text = MoneyFormatter.FormatInteger(xiu);
    }

    private void ShowHistoryTotals(List<int> totals)
    {
        // For example, history sums 3, 11 and 17 show as "3 11 17".
        txt_history.text = string.Join(" ", totals);
    }

    private void SetMoney(long money)
    {
        // The balance is stored first; then each screen that is loaded is told to redraw it, and
        // the null checks skip the others.
        GameBootstrap.PrefsStore.ChipBalance = money;
        if (LobbyViewScript.instance != null)
        {
            LobbyViewScript.instance.UpdateMoney();
        }
        if (RoomViewScripts.instance != null)
        {
            RoomViewScripts.instance.UpdateMoney();
        }
        if (GameControl.instance.CurrentCasino != null)
        {
            GameControl.instance.CurrentCasino.UpdateMoney();
        }
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void HighLowRealtime(params object[] args)
    {
        // Layout: 0 to 3 are the Tai total, Xiu total, Tai players and Xiu players; 4 is the
        // countdown, shown with ToString; 5 is the history sums. The casts unbox, so each money
        // value must arrive as a boxed long; a boxed int throws InvalidCastException.
        ShowTotals((long)args[0], (long)args[1], (long)args[2], (long)args[3]);
        txt_time.text = args[4].ToString();
        ShowHistoryTotals((List<int>)args[5]);
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void HighLow(params object[] args)
    {
        ShowTotals((long)args[0], (long)args[1], (long)args[2], (long)args[3]);
        // Same as the realtime layout, except that the player's own stakes sit at 4 and 5, which
        // moves the countdown to 6 and the history to 7.
        ShowMine((long)args[4], (long)args[5]);
        txt_time.text = args[6].ToString();
        ShowHistoryTotals((List<int>)args[7]);
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void HighLowStop(params object[] args)
    {
        // args[0] is not read here. For dice 4, 5 and 6 the total is 15, above 10, so the text is
        // "4-5-6 = 15" plus the Tai text. A total of exactly 10 counts as Xiu.
        int[] dice = (int[])args[1];
        int total = 0;
        foreach (int d in dice)
        {
            total += d;
        }
        txt_result.text = string.Join("-", dice) + " = " + total + " "
            + GameBootstrap.Localization.Translate(total > 10 ? "tai_xiu_tai" : "tai_xiu_xiu");
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void HighLowStart(params object[] args)
    {
        txt_result.text = string.Empty;
        // Clears both the stake fields and their texts for the new round.
        ShowMine(0, 0);
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void BetHighLow(params object[] args)
    {
        ShowTotals((long)args[0], (long)args[1], (long)args[2], (long)args[3]);
        ShowMine((long)args[4], (long)args[5]);
        // args[6] is the player's balance after the bet.
        SetMoney((long)args[6]);
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void HighLowWait(params object[] args)
    {
        txt_time.text = args[0].ToString();
        ShowHistoryTotals((List<int>)args[1]);
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void HighLowWin(params object[] args)
    {
        // args[0] is the win, shown with a plus sign, and args[2] is the new balance; args[1] is
        // not read.
        PopupAndLoadingScript.instance.toast.ShowToast("+" + MoneyFormatter.FormatInteger((long)args[0]));
        SetMoney((long)args[2]);
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void HighLowRefund(params object[] args)
    {
        // The refund is shown without a sign, and the balance is left as it is.
        PopupAndLoadingScript.instance.toast.ShowToast(MoneyFormatter.FormatInteger((long)args[0]));
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void HighLowRank(params object[] args)
    {
        List<SummaryRecord> ranks = (List<SummaryRecord>)args[0];
        foreach (Transform child in tf_rank)
        {
            // Destroy takes effect at the end of the frame. The template arrives a frame later, so
            // the old rows are gone before the new ones are added.
            Destroy(child.gameObject);
        }
        LoadAssetBundle.LoadPrefab("prefabs", "ItemRankTX", prefab =>
        {
            foreach (SummaryRecord rank in ranks)
            {
                Instantiate(prefab, tf_rank).GetComponent<ItemRankTXUI>().ShowRank(rank);
            }
            // LoadPrefab hands over a new object, which is destroyed once it has been copied for
            // each record.
            Destroy(prefab);
        });
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void HighLowHistory(params object[] args)
    {
        historyGroup.ShowHistory((List<TimestampedEntry>)args[0]);
    }
}
