/*
 * Connects a card-table view to the game server. Handlers marked as UI events build small JSON
 * objects keyed by "evt" and send them as service or game transport packets. StartController
 * registers three listeners, and each one turns incoming packet bytes back into JSON.
 * HandleLobbyResponse dispatches service replies such as the invite list and the VIP upgrade.
 * HandleGameResponse dispatches game replies, and HandleNormalGameResponse takes the in-hand
 * events. Each handler turns fields into strings, numbers, TableStateData or UserSummary records
 * and passes them to the view under a string key, with leftPlayerNames the only field the class
 * keeps between messages.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using com.cubeia.firebase.io.protocol;
using com.cubeia.firebase.io.protocol.Enums;
using Styx;
using Us.Mobile.CoreBase;
using Us.Mobile.CoreBase.Controller;
using Newtonsoft.Json.Linq;

public class TableController : BaseAppController
{
    /// <summary>
    /// Holds names reported by "ltable" events. The next HandleVaoBan or HandleVaoBanDangDanh
    /// removes those players from its snapshot and then empties this list, so each leave affects
    /// only one later snapshot.
    /// </summary>
    private         List<string> leftPlayerNames = new List<string>();

    public TableController(Interface.IView inputView) : base(inputView) { }

    public override void StartController()
    {
        base.StartController();
        // Each callback casts its packet to one type: OnServiceData to ServiceTransportPacket,
        // OnGameData to GameTransportPacket and OnLeaveResponse to LeaveResponsePacket. A packet
        // of any other type arriving through that listener throws InvalidCastException.
        Listener.DataListener dataListener1 = new Listener.DataListener(this.OnServiceData);
        GameControl.instance.cubeia.SetSnapshotListener(dataListener1);
        Listener.DataListener dataListener2 = new Listener.DataListener(this.OnGameData);
        GameControl.instance.cubeia.SetCreateTableListener(dataListener2);
        Listener.DataListener dataListener3 = new Listener.DataListener(this.OnLeaveResponse);
        GameControl.instance.cubeia.SetTableListener(dataListener3);
    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void InviteRequest(params object[] param)
    {
        // Requests the invite list from the service. The reply comes back through OnServiceData as
        // "ivp" and is handled by HandleInviteResponse. "T" is sent as the string "0", and "AG"
        // carries the current table bet.
        JObject data = new JObject();
        data["evt"] = "ivp";
        data["T"] = "0";
        data["AG"] = GameConfig.tableBet;
        GameControl.instance.cubeia.SendServiceTransport(data);
    }

    public void SendVipUpdate()
    {
        // Goes out as a service message, so the "uvip" reply reaches HandleUpVipResponse, which
        // adds the returned amount to the local chip balance.
        JObject data = new JObject();
        data["evt"] = "uvip";
        data["vip"] = 1;
        GameControl.instance.cubeia.SendServiceTransport(data);
        Logger.LogMessage("UP VIP: " + data);
    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void LeaveTableRequest(object[] param)
    {
        // Only the connected branch sends a leave packet. When disconnected, the method starts a
        // connection and tells the view to wait, and no leave request is sent on that path.
        if (GameControl.instance.cubeia.IsConnected())
        {
            LeaveRequestPacket request = new LeaveRequestPacket();
            // The table id sent is GameConfig.tableId, not an id read from the table snapshot.
            request.tableid = GameConfig.tableId;
            GameControl.instance.cubeia.SendPacket(request);
        }
        else
        {
            GameControl.instance.cubeia.Connect(GameConfig.serverIp, GameConfig.ConnectionPortPrimary);
            View.OnUpdateView("WaitConnectToLeaveTable");
        }
    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void ChonBaiRequest(object[] param)
    {
        JObject data = new JObject();
        data["evt"] = "fc";
        // param[0] must be a boxed int, because the (int) cast unboxes and throws
        // InvalidCastException for a long, string or null.
        data["C"] = (int)param[0];
        GameControl.instance.cubeia.SendGameTransport(data);
    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void CuocAllRequest(object[] param)
    {
        JObject data = new JObject();
        // Game actions use SendGameTransport, not SendServiceTransport, so the server's echoes
        // arrive through OnGameData.
        data["evt"] = "ba";
        GameControl.instance.cubeia.SendGameTransport(data);
    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void ToRequest(object[] param)
    {
        JObject data = new JObject();
        // Same unboxing rule as ChonBaiRequest. The server's "bm" echo is handled by
        // HandleDatCuoc, which shows the bet and the table total.
        int Money = (int) param[0];
        data["evt"] = "bm";
        data["M"] = Money;
        GameControl.instance.cubeia.SendGameTransport(data);
    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void UpBaiRequest(object[] param)
    {
        JObject data = new JObject();
        data["evt"] = "bd";
        GameControl.instance.cubeia.SendGameTransport(data);
    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void TheoRequest(object[] param)
    {
        JObject data = new JObject();
        data["evt"] = "bt";
        GameControl.instance.cubeia.SendGameTransport(data);
    }

    // Response

    IEnumerator OnServiceData(ProtocolObject protocolObject)
    {
        // Decodes the bytes as UTF-8 and parses them. JObject.Parse throws if the payload is not a
        // JSON object, for example a bare array. All work is done on the first step of the
        // enumerator, which then yields once.
        ServiceTransportPacket packet = (ServiceTransportPacket)protocolObject;
        string json = System.Text.Encoding.UTF8.GetString(packet.servicedata);
        JObject str = JObject.Parse(json);

        HandleLobbyResponse(str);

        yield return null;
    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void SanSangRequest(params object[] param)
    {
        JObject data = new JObject();
        data["evt"] = "rtable";
        GameControl.instance.cubeia.SendGameTransport(data);
    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void BatDauRequest(params object[] param)
    {
        JObject data = new JObject();
        data["evt"] = "sgame";
        GameControl.instance.cubeia.SendGameTransport(data);
    }

    private void HandleLobbyResponse(JObject str)
    {
        // A message without "evt" makes the indexer return null, and ToString then throws
        // NullReferenceException. Unknown service events are ignored.
        switch (str["evt"].ToString())
        {
            case "ivp":
                HandleInviteResponse(str);
                break;
            case "uvip":
                HandleUpVipResponse(str);
                break;
        }
    }

    IEnumerator OnGameData(ProtocolObject protocolObject)
    {
        GameTransportPacket packet = (GameTransportPacket)protocolObject;
        string json = System.Text.Encoding.UTF8.GetString(packet.gamedata);
        JObject str = JObject.Parse(json);

        HandleGameResponse(str);

        yield return null;
    }

    IEnumerator OnLeaveResponse(ProtocolObject protocolObject)
    {
        // Only an OK status reaches the view. The "LeaveTable" key is sent with a table id here,
        // while HandleRoiBan sends the same key with a player name.
        LeaveResponsePacket packet = (LeaveResponsePacket)protocolObject;
        string tableId = packet.tableid.ToString();
        if (packet.status == ResponseStatus.OK)
        {
            View.OnUpdateView("LeaveTable", tableId);
        }
        yield return null;
    }

    private void HandleGameResponse(JObject str)
    {
        // Every game message is logged in full before dispatch, including ignored ones.
        string evt = str["evt"].ToString();

        Logger.LogMessage("Evt " + str.ToString());

        switch (evt)
        {
            // "0" and "rjtable" are consumed with no view update.
            case "0":
                break;
            case "am":
                Logger.LogMessage("Nhan tien thoi");
                HandleNhanTienTuSV(str);
                break;
            // Both "ctable" and "stable" produce the normal-entry snapshot. "vtable" is the
            // separate mid-game snapshot.
            case "ctable":
            case "stable":
                HandleVaoBan(str);
                break;
            case "vtable":
                HandleVaoBanDangDanh(str);
                break;
            case "ltable":
                HandleRoiBan(str);
                break;
            case "jtable":
                HandleNguoiChoiKhacVaoBan(str);
                break;
            case "rtable":
                HandleNguoiChoiSanSang(str);
                break;
            case "cctable":
                HandleChuyenChuBan(str);
                break;
            case "finish":
                HandleKetThucGameRoiGameMoi(str);
                break;
            case "chattable":
                HandleChatTrongGame(str);
                break;
            case "setting":
                HandleDoiMucCuoc(str);
                break;
            case "rjtable":
                break;
            // Events not matched here go to HandleNormalGameResponse, which silently drops any it
            // does not know.
            default:
                HandleNormalGameResponse(str);
                break;
        }
    }

    private void HandleNormalGameResponse(JObject str)
    {
        switch (str["evt"].ToString())
        {
            case "lc": // chia bai
                HandleChiaBai(str);
                break;
            case "sbm": // King setup
                HandleSetDealer(str);
                break;
            case "fc": // Chon bai up
                HandleChonBai(str);
                break;
            case "bm": // nguoi dat cuoc
                HandleDatCuoc(str);
                break;
            case "bd": // nguoi up bai
                HandleDatCuoc2(str);
                break;
            case "dc": // lat bai
                HandleLatBaiLen(str);
                break;
            default:
                break;
        }
    }

    private void HandleSetDealer(JObject str)
    {

        // The dealer name comes from "Name", while the in-hand events below read the player from
        // "N".
        string dealerName = str["Name"].ToString();
        View.OnUpdateView("HandleSetDealer", dealerName);
    }

    private void HandleChonBai(JObject str)
    {
        string name = str["N"].ToString();
        // "C" must be integer text. int.Parse throws otherwise, and no handler in this chain
        // catches the exception.
        int card = int.Parse(str["C"].ToString());
        View.OnUpdateView("HandleChonBai", name, card);
    }

    private void HandleChiaBai(JObject str)
    {
        // The "data" value is turned back into text and parsed again as an array. For example
        // [3,17,42] becomes int[]{3,17,42}, and a non-integer element throws.
        JArray arr = JArray.Parse(str["data"].ToString());
        int[] data = new int[arr.Count];
        for (int i = 0; i < data.Length; i ++)
        {
            data[i] = int.Parse(arr[i].ToString());
        }

        View.OnUpdateView("HandleChiaBai", data);

    }

    private void HandleDatCuoc(JObject str)
    {
        string name = str["N"].ToString();
        string name2 = str["NN"].ToString();
        int money = int.Parse(str["AG"].ToString());
        // "TotalAG" is the table total shown next to the individual amount "AG". Both must fit in
        // int.
        int moneyTable = int.Parse(str["TotalAG"].ToString());

        View.OnUpdateView("HandleDatCuoc", name, name2, money, moneyTable);
    }

    /// <summary>
    /// Reads the same four fields and sends the same "HandleDatCuoc" key as HandleDatCuoc, so "bd"
    /// and "bm" look identical to the view.
    /// </summary>
    private void HandleDatCuoc2(JObject str)
    {
        string name = str["N"].ToString();
        string name2 = str["NN"].ToString();
        int money = int.Parse(str["AG"].ToString());
        int moneyTable = int.Parse(str["TotalAG"].ToString());

        View.OnUpdateView("HandleDatCuoc", name, name2, money, moneyTable);
    }

    private void HandleLatBaiLen(JObject str)
    {
        // Each entry {"N":name,"C":card} becomes object[]{string, int}, so the view receives a
        // list of pairs in server order.
        JArray arr = JArray.Parse(str["data"].ToString());
        List<object[]> result = new List<object[]>();
        foreach (JToken tok in arr)
        {
            string name = tok["N"].ToString();
            int card = int.Parse(tok["C"].ToString());
            result.Add(new object[] { name, card });
        }

        View.OnUpdateView("HandleLatBaiLen", result);
    }

    private void HandleKetThucGameRoiGameMoi(JObject str)
    {
        // There is no try/catch here, so a malformed entry throws out of OnGameData and the view
        // gets no result list. As an example, {"N":"a","M":"-500","AG":"1500","ArrCard":[1,2]}
        // becomes Name a, MoneyChange -500, Money 1500 and Cards {1,2}.
        JArray arrResults = JArray.Parse(str["data"].ToString());
        List<TableStateData> lstKetqua = new List<TableStateData>();

        for (int i = 0; i < arrResults.Count; i++)
        {
            string name = arrResults[i]["N"].ToString();
            string moneyChange = arrResults[i]["M"].ToString();
            string newMoney = arrResults[i]["AG"].ToString();
            JArray listPoker = JArray.Parse(arrResults[i]["ArrCard"].ToString());
            int[] cardList = new int[listPoker.Count];
            for (int j = 0; j < listPoker.Count; j++)
            {
                cardList[j] = int.Parse(listPoker[j].ToString());
            }
            TableStateData item = new TableStateData();
            item.Name = name;
            // The result fields are reused as carriers: MoneyChange holds the money change "M",
            // Money the new balance "AG", and Cards the final cards. Both values are parsed as
            // long, so a non-numeric value throws here and aborts the whole result list.
            item.MoneyChange = long.Parse(moneyChange);
            item.Money = long.Parse(newMoney);
            item.Cards = cardList;
            lstKetqua.Add(item);
        }

        View.OnUpdateView("KetThucGameRoiGameMoiThoi", lstKetqua);

        // Game counters advance only while PrefsStore.Vip is 0 or less. NumGamesXD is reset
        // to 0 on each counted game.
        if (GameBootstrap.PrefsStore.Vip <= 0)
        {
            GameControl.instance.NumGames++;
            GameControl.instance.NumGamesXD = 0;
            if (GameControl.instance.NumGames >= 2)
            {
            }
        }
    }

    private void HandleNguoiChoiSanSang(JObject str)
    {
        string name = str["Name"].ToString();
        View.OnUpdateView("HandleNguoiChoiSanSang", name);
    }

    private void HandleNhanTienTuSV(JObject str)
    {
        try
        {
            // A missing key or an unparsable amount is logged and swallowed, so the view gets no
            // update for that message.
            string name = str["N"].ToString();
            long amount = long.Parse(str["M"].ToString());
            View.OnUpdateView("NhanTienTuSV", name, amount);
        } catch (Exception e)
        {
            Logger.LogException(e);
        }
    }

    private void HandleChuyenChuBan(JObject str)
    {
        string nameKing = str["Name"].ToString();
        View.OnUpdateView("HandleChuyenChuBan", nameKing);
    }

    private void HandleChatTrongGame(JObject str)
    {
        try
        {
            // A missing key makes ToString throw NullReferenceException. The empty catch then
            // drops the whole chat message without logging, unlike HandleNhanTienTuSV.
            string name = string.IsNullOrEmpty(str["Name"].ToString()) ? string.Empty : str["Name"].ToString();
            string name2 = string.IsNullOrEmpty(str["NName"].ToString()) ? string.Empty : str["NName"].ToString();
            string msg = string.IsNullOrEmpty(str["Data"].ToString()) ? string.Empty : str["Data"].ToString();
            string type = string.IsNullOrEmpty(str["T"].ToString()) ? string.Empty : str["T"].ToString();
            View.OnUpdateView("HandleChatTrongGame", name, name2, msg, type);
        } catch (Exception)
        {

        }
    }

    private void HandleRoiBan(JObject str)
    {
        string name = str["Name"].ToString();
        // The name is recorded first, so a table snapshot arriving after this leave will not show
        // the departed player.
        leftPlayerNames.Add(name);
        View.OnUpdateView("LeaveTable", name);
    }

    private void HandleNguoiChoiKhacVaoBan(JObject str)
    {
        // Players joining mid-table are never marked master. Host changes reach the view only
        // through "cctable".
        JObject json = JObject.Parse(str["data"].ToString());

        TableStateData item = new TableStateData();
        item.Name = json["N"].ToString();
        item.Avatar = json["Av"].ToString();
        item.FacebookId = json["FId"].ToString();
        item.Money = long.Parse(json["AG"].ToString());
        item.Vip = int.Parse(json["VIP"].ToString());
        item.IsReady = bool.Parse(json["isStart"].ToString());
        item.IsMaster = false;
        View.OnUpdateView("HandleNguoiChoiKhacVaoBan", item);
    }

    /*
     * Chi dung khi vao ban binh thuong
     */
    private void HandleVaoBan(JObject str)
    {
        // This parse sits outside the try, so a malformed "data" escapes unlogged. Failures inside
        // the try are logged, and the view then receives neither SetInfoTable nor the player list.
        JObject json = JObject.Parse(str["data"].ToString());
        try
        {
            List<TableStateData> arrayData = new List<TableStateData>();
            long money = long.Parse(json["M"].ToString());
            int tableId = int.Parse(json["Id"].ToString());
            JArray arrayPlayer = JArray.Parse(json["ArrP"].ToString());

            for (int i = 0; i < arrayPlayer.Count; i++)
            {
                TableStateData playerInfo = new TableStateData();
                playerInfo.Name = arrayPlayer[i]["N"].ToString();
                playerInfo.Avatar = arrayPlayer[i]["Av"].ToString();
                playerInfo.FacebookId = arrayPlayer[i]["FId"].ToString();
                playerInfo.Money = long.Parse(arrayPlayer[i]["AG"].ToString());
                playerInfo.Vip = int.Parse(arrayPlayer[i]["VIP"].ToString());
                playerInfo.IsReady = bool.Parse(arrayPlayer[i]["isStart"].ToString());
                playerInfo.IsMaster = false;
                // Only the first player in "ArrP" is marked master, so master status depends
                // entirely on the server's order.
                if (i == 0)
                {
                    playerInfo.IsMaster = true;
                }

                arrayData.Add(playerInfo);
            }

            // Removes snapshot players whose names match a recorded leaver, using case-sensitive
            // ordinal comparison, then clears the list. For example, with leftPlayerNames ["b"]
            // and players a, b, c, the view gets a and c, and a later snapshot is no longer
            // filtered.
            if (leftPlayerNames.Count > 0)
            {
                for (int j = 0; j < leftPlayerNames.Count; j++)
                {
                    for (int k = 0; k < arrayData.Count; k++)
                    {
                        TableStateData tempItem = arrayData[k];
                        if (tempItem.Name.Equals(leftPlayerNames[j]))
                        {
                            arrayData.Remove(tempItem);
                        }
                    }
                }
                leftPlayerNames.Clear();
            }
            // The table id and money go to the view before the player list.
            View.OnUpdateView("SetInfoTable", tableId, money);
            View.OnUpdateView("HandleVaoBanBinhThuong", arrayData);
        } catch (Exception e)
        {
            Logger.LogException(e);
        }
    }

    /*
     * Chi dung khi vao ban dang danh
     */
    private void HandleVaoBanDangDanh(JObject str)
    {
        // Unlike HandleVaoBan, each player entry must also carry "AGC", "A" and "Arr". A missing
        // key throws and is logged by the catch.
        JObject json = JObject.Parse(str["data"].ToString());
        try
        {
            List<TableStateData> arrayData = new List<TableStateData>();
            long money = long.Parse(json["M"].ToString());
            int tableId = int.Parse(json["Id"].ToString());
            JArray arrayPlayer = JArray.Parse(json["ArrP"].ToString());

            for (int i = 0; i < arrayPlayer.Count; i++)
            {
                TableStateData playerInfo = new TableStateData();
                playerInfo.Name = arrayPlayer[i]["N"].ToString();
                playerInfo.Avatar = arrayPlayer[i]["Av"].ToString();
                playerInfo.Money = long.Parse(arrayPlayer[i]["AG"].ToString());
                playerInfo.Vip = int.Parse(arrayPlayer[i]["VIP"].ToString());
                playerInfo.IsReady = bool.Parse(arrayPlayer[i]["isStart"].ToString());
                playerInfo.BetAmount = int.Parse(arrayPlayer[i]["AGC"].ToString());
                playerInfo.FacebookId = arrayPlayer[i]["FId"].ToString();
                // Only the mid-game snapshot sets IsActive (from "A"), BetAmount (from "AGC") and
                // each player's current cards.
                playerInfo.IsActive = bool.Parse(arrayPlayer[i]["A"].ToString());
                JArray arrNDau = JArray.Parse(arrayPlayer[i]["Arr"].ToString());
                List<int> cards = new List<int>();
                foreach (JToken tok in arrNDau)
                {
                    cards.Add(int.Parse(tok.ToString()));
                }
                Logger.LogMessage("Count: " + cards.Count);
                playerInfo.Cards = cards.ToArray();
                playerInfo.IsMaster = false;
                if (i == 0)
                {
                    playerInfo.IsMaster = true;
                }
                arrayData.Add(playerInfo);
            }

            // With fewer than five players, one more entry is appended for the local player, built
            // from PrefsStore and marked neither ready nor master. Three server players give four
            // entries, and five or more give none. The leaver filter below runs afterwards, so it
            // can also remove this entry.
            if (arrayPlayer.Count < 5)
            {
                TableStateData emptyItem = new TableStateData();
                emptyItem.Name = GameBootstrap.PrefsStore.PlayerName;
                emptyItem.Avatar = GameBootstrap.PrefsStore.AvatarId;
                emptyItem.Money = GameBootstrap.PrefsStore.ChipBalance;
                emptyItem.Vip = GameBootstrap.PrefsStore.Vip;
                emptyItem.IsReady = false;
                emptyItem.IsMaster = false;
                arrayData.Add(emptyItem);
            }

            if (leftPlayerNames.Count > 0)
            {
                for (int j = 0; j < leftPlayerNames.Count; j++)
                {
                    for (int k = 0; k < arrayData.Count; k++)
                    {
                        TableStateData tempItem = arrayData[k];
                        if (tempItem.Name.Equals(leftPlayerNames[j]))
                        {
                            arrayData.Remove(tempItem);
                        }
                    }
                }
                leftPlayerNames.Clear();
            }

            View.OnUpdateView("SetInfoTable", tableId, money);
            View.OnUpdateView("HandleVaoBanDangDanh", arrayData);
        }
        catch (Exception e)
        {
            Logger.LogException(e);
        }
    }

    private void HandleInviteResponse(JObject str)
    {
        // Each element is turned back into text and parsed as an object. "Id" and "V" must fit in
        // int and "AG" in long, otherwise the exception escapes OnServiceData and the view gets no
        // invite list.
        JArray arr = JArray.Parse(str["data"].ToString());
        UserSummary[] data = new UserSummary[arr.Count];
        for (int i = 0; i < arr.Count; i++)
        {
            JObject obj = JObject.Parse(arr[i].ToString());
            data[i] = new UserSummary();
            data[i].Id = int.Parse(obj["Id"].ToString());
            data[i].Name = obj["N"].ToString();
            data[i].Balance = long.Parse(obj["AG"].ToString());
            data[i].Vip = int.Parse(obj["V"].ToString());
        }
        View.OnUpdateView("HandleInvite", new object[] { data });
    }

    private void HandleDoiMucCuoc(JObject str)
    {
        // Both "M" and "AG" must be integer text, since both are parsed before the view is given
        // the new minimum bet "M".
        long minBet = long.Parse(str["M"].ToString());
        long agWin = long.Parse(str["AG"].ToString());
        View.OnUpdateView("ChangeBetTable", minBet);
    }

    private void HandleUpVipResponse(JObject str)
    {
        // A bad "AG" throws before the balance changes. On success the amount is added to the
        // stored ChipBalance, then shown under the "NhanTienTuSV" key with the local player's
        // name, followed by "ShowUpVip".
        long addMoney = long.Parse(str["AG"].ToString());
        GameBootstrap.PrefsStore.ChipBalance += addMoney;
        View.OnUpdateView("NhanTienTuSV", GameBootstrap.PrefsStore.PlayerName, addMoney);
        View.OnUpdateView("ShowUpVip");
    }
}
