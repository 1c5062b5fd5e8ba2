/*
 * Runs one betting table. StartController hooks three packet callbacks on the shared cubeia
 * connection and sends the allowed bet levels to the view. View events become JSON game packets
 * for bet, unbet and leave. Incoming game packets are decoded from UTF-8 JSON and dispatched on
 * their "evt" field. Each handler parses its fields into TableStateData lists or plain values.
 * Every result reaches the UI only through View.OnUpdateView, as a string key and its arguments,
 * so each key must match a handler the view recognises.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Interface;
using Newtonsoft.Json.Linq;
using Styx;
using UnityEngine;
using Us.Mobile.CoreBase.Controller;
using com.cubeia.firebase.io.protocol;
using com.cubeia.firebase.io.protocol.Enums;
using Us.Mobile.CoreBase;

public class BetTableController : BaseAppController
{

    private static Dictionary<string, int> ask;
    public BetTableController(IView v) : base(v)
    {
    }

    public override void StartController()
    {
        base.StartController();
        // Hooks are not paired by name: the snapshot hook gets the service-packet handler, the
        // create-table hook gets the game-packet handler that serves every game event, and the
        // table hook gets the leave-response handler.
        Listener.DataListener firstPacketListener = new Listener.DataListener(OnServiceTransport);
        GameControl.instance.cubeia.SetSnapshotListener(firstPacketListener);

        Listener.DataListener dataPacketListener = new Listener.DataListener(OnGameTransport);
        GameControl.instance.cubeia.SetCreateTableListener(dataPacketListener);
        Listener.DataListener leavePacketListener = new Listener.DataListener(OnLeaveResponse);
        GameControl.instance.cubeia.SetTableListener(leavePacketListener);
        // Runs after the listeners are in place, so the levels are rebuilt and sent to the view on
        // each start.
        InitBetLevels();
    }


    /// <summary>
    /// Levels must stay ascending, since GetBetLevels stops at the first one reaching the balance.
    /// The list is shared and kept between tables, so it is filled afresh.
    /// </summary>
    private void InitBetLevels()
    {
        GameConfig.betLevels.Clear();
        GameConfig.betLevels.Add(100L);
        GameConfig.betLevels.Add(500L);
        GameConfig.betLevels.Add(1000L);
        GameConfig.betLevels.Add(5000L);
        GameConfig.betLevels.Add(10000L);
        GameConfig.betLevels.Add(50000L);
        GameConfig.betLevels.Add(100000L);
        GameConfig.betLevels.Add(500000L);
        GameConfig.betLevels.Add(1000000L);
        GameConfig.betLevels.Add(5000000L);
        GameConfig.betLevels.Add(10000000L);
        GameConfig.betLevels.Add(50000000L);
        GameConfig.betLevels.Add(100000000L);
        GameConfig.betLevels.Add(500000000L);
        List<long> list = GetBetLevels();
        View.OnUpdateView("HandleSetMucCuoc", list);
    }
    private List<long> GetBetLevels()
    {
        // The balance is read fresh on each call, so the choice follows the current chips.
        long balance = GameBootstrap.PrefsStore.ChipBalance;
        List<long> list = new List<long>();
        for (int i = 0; i < GameConfig.betLevels.Count; i++)
        {
            if (GameConfig.betLevels[i] >= balance)
            {
                // From the fifth level on, the four levels just below the match are taken in
                // descending order: balance 7000 first meets 10000 at i = 4, giving 5000, 1000,
                // 500, 100.
                if (i >= 4)
                {
                    list.Add(GameConfig.betLevels[i - 1]);
                    list.Add(GameConfig.betLevels[i - 2]);
                    list.Add(GameConfig.betLevels[i - 3]);
                    list.Add(GameConfig.betLevels[i - 4]);
                    break;
                }
                // When the match is among the first four levels, the four lowest are given in
                // ascending order instead: balance 300 meets 500 at i = 1 and yields 100, 500,
                // 1000, 5000.
                for (int j = 0; j < 4; j++)
                {
                    list.Add(GameConfig.betLevels[j]);
                }
                break;
            }
        }
        // A balance above the top level matches nothing, and the list comes back empty.
        return list;
    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void LeaveTableRequest(params object[] objs)
    {
        LeaveRequestPacket data = new LeaveRequestPacket();
        // Uses the shared current table id; the answer arrives through OnLeaveResponse.
        data.tableid = GameConfig.tableId;
        GameControl.instance.cubeia.SendPacket(data);
    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void DatCuaCuocRequest(params object[] objs)
    {

        // objs must hold a boxed long and then a boxed int, because unboxing any other type throws
        // InvalidCastException.
        long amount = (long)objs[0];
        int door = (int)objs[1];

        JObject jObject = new JObject();
        // A bet above the balance is dropped without sending anything or telling the view.
        if (amount <= GameBootstrap.PrefsStore.ChipBalance)
        {
            jObject["evt"] = "bet";
            jObject["M"] = amount;
            jObject["N"] = door;
            GameControl.instance.cubeia.SendGameTransport(jObject);
        }
    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void HuyCuocRequest(params object[] objs)
    {
        JObject jObject = new JObject();
        jObject["evt"] = "unbet";
        // Unlike a single bet, no amount is sent, and N is fixed at 0.
        jObject["N"] = 0;
        GameControl.instance.cubeia.SendGameTransport(jObject);

    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void DatCuocX2VaLaiRequest(params object[] objs)
    {
        // Doors count from 0 and pair with amounts by index, so list2 must be at least as long as
        // list.
        List<int> list = (List<int>)objs[0];
        List<long> list2 = (List<long>)objs[1];
        string text = string.Empty;
        string text2 = string.Empty;
        for (int i = 0; i < list.Count; i++)
        {
            // list[i] + 1 is summed as an int before it is appended, so doors [0, 6] with amounts
            // [100, 500] give N "1;7" and M "100;500".
            text2 += list[i] + 1;
            text += list2[i];

            if (i != list.Count - 1)
            {
                text2 += ";";
                text += ";";
            }
        }
        // Unlike DatCuaCuocRequest, M and N go out as ";"-joined strings with no balance check;
        // empty lists send two empty strings.
        JObject jObject = new JObject();
        jObject["evt"] = "bet";
        jObject["M"] = text;
        jObject["N"] = text2;
        GameControl.instance.cubeia.SendGameTransport(jObject);
    }

    private IEnumerator OnGameTransport(ProtocolObject packet)
    {
        GameTransportPacket gameTransportPacket = (GameTransportPacket)packet;
        // Decoding and parsing run on the coroutine's first step, and invalid JSON throws here
        // without being caught.
        string gameDataText = Encoding.UTF8.GetString(gameTransportPacket.gamedata);
        JObject gameMessage = JObject.Parse(gameDataText);
        HandleGameEvent(gameMessage);
        yield return null;
    }

    private IEnumerator OnServiceTransport(ProtocolObject packet)
    {
        ServiceTransportPacket servicePacket = (ServiceTransportPacket)packet;
        string serviceDataText = Encoding.UTF8.GetString(servicePacket.servicedata);
        yield return null;
    }

    private IEnumerator OnLeaveResponse(ProtocolObject packet)
    {
        LeaveResponsePacket leavePacket = (LeaveResponsePacket)packet;
        string tableId = leavePacket.tableid.ToString();
        // Any other status is ignored, so the view keeps the table open.
        if (leavePacket.status == ResponseStatus.OK)
        {
            View.OnUpdateView("LeaveTable", tableId);
        }
        yield return null;
    }
    private void HandleGameEvent(JObject message)
    {
        // A message without "evt" throws NullReferenceException, and "0" is ignored. Names not
        // listed here fall through to the second switch in HandleGameplayEvent.
        switch (message["evt"].ToString())
        {
            case "0":
                break;
            case "ctable":
            case "stable":
                HandleCreateTable(message);
                break;
            case "vtable":
                HandleViewTable(message);
                break;
            case "ltable":
                HandleLeaveTable(message);
                break;
            case "jtable":
                HandlePlayerJoin(message);
                break;
            case "chattable":
                HandleChat(message);
                break;
            case "am":
                HandleMoneyReceived(message);
                break;
            case "setting":
                HandleSetting(message);
                break;
            default:
                HandleGameplayEvent(message);
                break;
        }
    }

    private void HandleCreateTable(JObject message)
    {

        // Parsing "data" sits outside the try, so malformed data reaches the caller. Inside the
        // try, any missing or unparsable field is logged, and neither view update is sent.
        JObject jObject = JObject.Parse(message["data"].ToString());
        try
        {
            long betAmount = long.Parse(jObject["M"].ToString());
            int tableId = int.Parse(jObject["Id"].ToString());
            int state = int.Parse(jObject["S"].ToString());
            int time = int.Parse(jObject["T"].ToString());
            JArray jArray = JArray.Parse(jObject["ArrP"].ToString());
            List<TableStateData> list = new List<TableStateData>();
            for (int i = 0; i < jArray.Count; i++)
            {
                TableStateData playerData = new TableStateData();
                playerData.Name = jArray[i]["N"].ToString();
                playerData.Avatar = jArray[i]["Av"].ToString();
                playerData.FacebookId = jArray[i]["FId"].ToString();
                playerData.Money = long.Parse(jArray[i]["AG"].ToString());
                playerData.Vip = int.Parse(jArray[i]["VIP"].ToString());
                // A JSON true prints as "True", which bool.Parse accepts regardless of case.
                playerData.IsReady = bool.Parse(jArray[i]["isStart"].ToString());
                list.Add(playerData);
            }

            // The table info goes to the view before the player list.
            View.OnUpdateView("SetInfoTable", tableId, betAmount, state, time);
            View.OnUpdateView("HandleVaoBanBinhThuong", list);
        }
        catch (Exception e)
        {
            Logger.LogException(e);
        }
    }

    private void HandleLeaveTable(JObject message)
    {
        // Here the view gets a player name, while OnLeaveResponse sends a table id under the same
        // key.
        string text = message["Name"].ToString();
        View.OnUpdateView("LeaveTable", text);
    }

    private void HandleViewTable(JObject message)
    {
        // The view-table path sends state 0 with no timer and leaves each player's FacebookId unset,
        // unlike the create path.
        JObject jObject = JObject.Parse(message["data"].ToString());

        try
        {
            long betAmount = long.Parse(jObject["M"].ToString());
            int tableId = int.Parse(jObject["Id"].ToString());
            JArray jArray = JArray.Parse(jObject["ArrP"].ToString());
            List<TableStateData> list = new List<TableStateData>();
            for (int i = 0; i < jArray.Count; i++)
            {
                TableStateData playerData = new TableStateData();
                playerData.Name = jArray[i]["N"].ToString();
                playerData.Avatar = jArray[i]["Av"].ToString();
                playerData.Money = long.Parse(jArray[i]["AG"].ToString());
                playerData.Vip = int.Parse(jArray[i]["VIP"].ToString());
                playerData.IsReady = bool.Parse(jArray[i]["isStart"].ToString());
                list.Add(playerData);
            }
            View.OnUpdateView("SetInfoTable", tableId, betAmount, 0, 0);
            View.OnUpdateView("HandleVaoBanBinhThuong", list);
        }
        catch (Exception e)
        {
            Logger.LogException(e);
        }
    }

    private void HandlePlayerJoin(JObject message)
    {
        // Nothing is caught here, so a bad join message throws to the caller. IsMaster is always
        // false for a joining player.
        JObject jObject = JObject.Parse(message["data"].ToString());
        TableStateData playerData = new TableStateData();
        playerData.Name = jObject["N"].ToString();
        playerData.Avatar = jObject["Av"].ToString();
        playerData.FacebookId = jObject["FId"].ToString();
        playerData.Money = long.Parse(jObject["AG"].ToString());
        playerData.Vip = int.Parse(jObject["VIP"].ToString());
        playerData.IsReady = bool.Parse(jObject["isStart"].ToString());
        playerData.IsMaster = false;
        View.OnUpdateView("HandleNguoiChoiKhacVaoBan", playerData);
    }
    private void HandleGameplayEvent(JObject message)
    {
        switch (message["evt"].ToString())
        {
            case "startgame":
                HandleStartGame();
                break;
            case "dealer":
                HandleDealer(message);
                break;
            case "bet":
                HandleBet(message);
                break;
            case "unbet":
                HandleUnbet(message);
                break;
            case "finish":
                HandleFinish(message);
                break;
            default:
                // Events that no switch knows are only logged as whole messages.
                Logger.LogMessage("Case chua su dung " + message.ToString());
                break;
        }
    }

    private void HandleStartGame()
    {
        View.OnUpdateView("HandleBatDauChoi");
    }

    private void HandleDealer(JObject message)
    {
        string text = message["data"].ToString();
        // The data string is passed to the view unparsed.
        View.OnUpdateView("HandleSetDuaLamCai", text);
    }

    /// <summary>
    /// A bet the server took: N is the player, M and Num the amounts and the doors joined by ";"
    /// ("100;500", "1;7"); the view gets the doors counted from 0.
    /// </summary>
    private void HandleBet(JObject message)
    {
        string playerName = message["N"].ToString();
        string[] amountTexts = message["M"].ToString().Split(';');
        List<long> amounts = new List<long>();
        for (int i = 0; i < amountTexts.Length; i++)
        {
            // Empty pieces are skipped, so a trailing ";" or an empty M adds no entry.
            if (!string.IsNullOrEmpty(amountTexts[i]))
            {
                amounts.Add(long.Parse(amountTexts[i]));
            }
        }
        string[] doorTexts = message["Num"].ToString().Split(';');
        List<int> doors = new List<int>();
        for (int i = 0; i < doorTexts.Length; i++)
        {
            if (!string.IsNullOrEmpty(doorTexts[i]))
            {
                doors.Add(int.Parse(doorTexts[i]) - 1);
            }
        }
        View.OnUpdateView("HandleDatCuaCuoc", amounts.ToArray(), playerName, doors.ToArray());
    }

    private void HandleUnbet(JObject message)
    {
        string playerName = message["N"].ToString();
        View.OnUpdateView("HandleHuyCuoc", playerName);
    }

    /// <summary>
    /// The round's end: each row of data gives a player's win or loss (M) and new balance (AG), and
    /// result the three dice joined by ";" ("3;5;6").
    /// </summary>
    private void HandleFinish(JObject message)
    {
        // Here "data" is an array of players, whereas the other handlers read an object.
        JArray jArray = JArray.Parse(message["data"].ToString());
        List<TableStateData> list = new List<TableStateData>();
        for (int i = 0; i < jArray.Count; i++)
        {
            TableStateData playerData = new TableStateData();
            playerData.Name = jArray[i]["N"].ToString();
            playerData.Money = long.Parse(jArray[i]["AG"].ToString());
            playerData.MoneyChange = long.Parse(jArray[i]["M"].ToString());
            list.Add(playerData);
        }
        // A result with fewer than three pieces throws IndexOutOfRangeException. The dice reach
        // the view as unparsed strings.
        string[] dice = message["result"].ToString().Split(';');
        View.OnUpdateView("HandleKetThucGame", list, dice[0], dice[1], dice[2]);
    }

    private void HandleChat(JObject message)
    {
        Logger.LogMessage(message.ToString());
        try
        {
            // A missing key throws NullReferenceException into the empty catch, so the chat is
            // dropped with only the log above.
            string text = (string.IsNullOrEmpty(message["Name"].ToString()) ? string.Empty : message["Name"].ToString());
            string text2 = (string.IsNullOrEmpty(message["NName"].ToString()) ?
                string.Empty : message["NName"].ToString());
            string txt_content = (string.IsNullOrEmpty(message["Data"].ToString()) ? string.Empty : message["Data"].ToString());
            string text3 = (string.IsNullOrEmpty(message["T"].ToString()) ? string.Empty : message["T"].ToString());
            View.OnUpdateView("HandleChatTrongGame", text, text2, txt_content, text3);
        }
        catch (Exception)
        {
        }
    }

    private void HandleMoneyReceived(JObject message)
    {
        try
        {
            string text = message["N"].ToString();
            // A bad amount is logged, and no view update is sent.
            long amount = long.Parse(message["M"].ToString());
            View.OnUpdateView("NhanTienTuSV", text, amount);
        }
        catch (Exception e)
        {
            Logger.LogException(e);
        }
    }

    private void HandleSetting(JObject message)
    {
        // Nothing is caught here, and only M reaches the view.
        JObject jObject = JObject.Parse(message["data"].ToString());

        long num = long.Parse(jObject["M"].ToString());
        long balance = long.Parse(jObject["AG"].ToString());
        View.OnUpdateView("ChangeBetTable", num);
    }
}
