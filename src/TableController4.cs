/*
 * Runs the client side of a card table: it hooks three listeners onto the shared cubeia
 * connection, turns UI events into JSON requests, and turns incoming packets back into view
 * updates. Outgoing requests go out as service or game transport packets. Incoming packets are
 * decoded from UTF-8 JSON and routed by their "evt" field through SFhandle or GFhandle, and game
 * events that GFhandle does not match fall through to HandleInGame. Player lists are handed to the
 * view as TableStateData lists, with the first server entry marked as master. The leaveTable list
 * is shared state: RutKhoiBan records the names of players who left, and the next table snapshot
 * drops those names and then empties the list.
 */
using System.Collections;
using System.Collections.Generic;
using com.cubeia.firebase.io.protocol;
using Enums = com.cubeia.firebase.io.protocol.Enums;
using Newtonsoft.Json.Linq;
using Styx;
using Us.Mobile.CoreBase;
using Us.Mobile.CoreBase.Controller;
using Interface;
using Listener;

public class TableController4 : BaseAppController
{
    /// <summary>
    /// The view passed here is what every handler below updates through View.OnUpdateView.
    /// </summary>
    public TableController4(IView view) : base(view)
    {
    }

    public override void StartController()
    {
        // The base start runs first, then the listeners are installed, so StartController must run
        // before any packet is expected.
        base.StartController();
        // The snapshot listener feeds OnServiceData, the create-table listener feeds OnGameData
        // and the table listener feeds OnLeaveResponse. Each handler casts its packet to one
        // concrete type, so a packet of another type on that listener throws InvalidCastException.
        DataListener dataListener = new DataListener(new HandleResponse(OnServiceData));
        GameControl.instance.cubeia.SetSnapshotListener(dataListener);
        DataListener dataListener1 = new DataListener(new HandleResponse(OnGameData));
        GameControl.instance.cubeia.SetCreateTableListener(dataListener1);
        DataListener dataListener2 = new DataListener(new HandleResponse(OnLeaveResponse));
        GameControl.instance.cubeia.SetTableListener(dataListener2);
    }
    
    #region Up VIP
    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void UpVipRequest(params object[] objects)
    {
        // Sends "uvip" with vip fixed at 1 on the service channel, and ignores the objects
        // argument. The server's "uvip" reply comes back through SFhandle to UpVip.
        JObject obj = new JObject();
        obj["evt"] = "uvip";
        obj["vip"] = 1;
        GameControl.instance.cubeia.SendServiceTransport(obj);
        Logger.LogMessage("UP VIP: " + obj, null);
    }
    #endregion

    #region Mời Bạn Bè
    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void InviteRequest(params object[] objects)
    {
        // T goes as the string "0" and AG carries the current table bet. The "ivp" reply is routed
        // by SFhandle to HandleInVite.
        JObject obj = new JObject();
        obj["evt"] = "ivp";
        obj["T"] = "0";
        obj["AG"] = GameConfig.tableBet;
        GameControl.instance.cubeia.SendServiceTransport(obj);
    }
    #endregion

    #region Request Sẵn Sàng

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void SanSangRequest(params object[] objects)
    {
        // The server's "rtable" broadcast is handled by HandleSanSang, which passes the ready
        // player's Name to the view.
        JObject obj = new JObject();
        obj["evt"] = "rtable";
        GameControl.instance.cubeia.SendGameTransport(obj);
    }

    #endregion

    #region Request Bỏ Lượt

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void BoLuotRequest(params object[] objects)
    {
        JObject obj = new JObject();
        // The server's "cc" reply is not matched by GFhandle, so it reaches HandleInGame and then
        // HandleBoLuot.
        obj["evt"] = "cc";
        GameControl.instance.cubeia.SendGameTransport(obj);
    }

    #endregion

    #region Request Bắt Đầu

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void BatDauRequest(params object[] objects)
    {
        JObject obj = new JObject();
        obj["evt"] = "sgame";
        GameControl.instance.cubeia.SendGameTransport(obj);
    }

    #endregion

    #region Request Đánh Bài

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void DanhBaiRequest(params object[] objects)
    {
        // objects[0] must be a List<int>, or the cast throws. For example, the list [3, 17] is
        // sent as {"evt":"dc","Arr":[3,17]}, and an empty list sends an empty Arr.
        int[] danhbai = ((List<int>) objects[0]).ToArray();
        JObject obj = new JObject();
        obj["evt"] = "dc";
        JArray jArr = JArray.FromObject(danhbai);
        obj["Arr"] = jArr;
        GameControl.instance.cubeia.SendGameTransport(obj);
    }

    #endregion

    #region Request Báo Sâm

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void BaoSamRequest(params object[] objects)
    {
        JObject obj = new JObject();
        // This request and KhongSamRequest differ only in sam: 2 here and 1 there. HandleBaoSam
        // passes the echoed value on to the view unchanged.
        obj["evt"] = "asam";
        obj["sam"] = 2;
        GameControl.instance.cubeia.SendGameTransport(obj);
    }

    #endregion

    #region Request Không Báo Sâm

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void KhongSamRequest(params object[] objects)
    {
        JObject obj = new JObject();
        obj["evt"] = "asam";
        obj["sam"] = 1;
        GameControl.instance.cubeia.SendGameTransport(obj);
    }

    #endregion

    #region Thoat Ban

    /// <summary>
    /// When connected, leaves the table numbered by GameConfig.tableId. Otherwise it reconnects
    /// with the pending session key and tells the view to wait, so the leave can be retried after
    /// connecting.
    /// </summary>
    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void LeaveTableRequest(params object[] objects)
    {
        if (GameControl.instance.cubeia.IsConnected())
        {
            // The result comes back as a LeaveResponsePacket to OnLeaveResponse.
            LeaveRequestPacket packet = new LeaveRequestPacket();
            packet.tableid = GameConfig.tableId;
            GameControl.instance.cubeia.SendPacket(packet);
        }
        else
        {
            // ConnectionPortPrimary is passed to the reconnect call unchanged.
            GameControl.instance.cubeia.Connect(GameConfig.serverIp,GameConfig.ConnectionPortPrimary);
            // No leave packet is sent in this branch. The leave happens only if LeaveTableRequest
            // runs again once connected.
            this.View.OnUpdateView("WaitConnectToLeaveTable");
        }
        
    }

    #endregion

    /// <summary>
    /// The body runs only when the returned enumerator is advanced. Malformed JSON makes
    /// JObject.Parse throw before GFhandle is reached.
    /// </summary>
    private IEnumerator OnGameData(ProtocolObject transportPacket)
    {
        GameTransportPacket resp = (GameTransportPacket)transportPacket;
        string dataString = System.Text.Encoding.UTF8.GetString(resp.gamedata);
        JObject mainObject = JObject.Parse(dataString);
        GFhandle(mainObject);
        yield return null;
    }
    /// <summary>
    /// Same decoding as OnGameData, but over servicedata and routed to SFhandle.
    /// </summary>
    private IEnumerator OnServiceData(ProtocolObject transportPacket)
    {
        ServiceTransportPacket resp = (ServiceTransportPacket)transportPacket;
        string dataString = System.Text.Encoding.UTF8.GetString(resp.servicedata);
        JObject mainObject = JObject.Parse(dataString);
        SFhandle(mainObject);
        yield return null;
    }

    #region Hanlde response from mainServer

    private void SFhandle(JObject jObject)
    {
        // A packet without "evt" throws here. Events other than "ivp" and "uvip" are logged and
        // otherwise ignored.
        string cmd = jObject["evt"].ToString();
        Logger.LogMessage("==GeneralServiceHandle:   " + jObject.ToString(), null);
        switch (cmd)
        {
            case "ivp":
                HandleInVite(jObject);
                break;
            case "uvip":
                UpVip(jObject);
                break;
        }
    }

    /// <summary>
    /// Adds the server-granted amount AG to the locally stored balance. For example, 1000 stored
    /// plus AG 500 gives 1500. Vip is reset to 1 after the upgrade.
    /// </summary>
    private void UpVip(JObject jObject)
    {
        // AG must parse as long. The view then gets "NhanTienTuSV" with the player's own name and
        // the granted amount, the same view event that HandleNhanAm raises.
        long tienVip = long.Parse(jObject["AG"].ToString());
        Logger.LogMessage("Tien trc up vip:   " + GameBootstrap.PrefsStore.ChipBalance, null);
        GameBootstrap.PrefsStore.ChipBalance += tienVip;
        Logger.LogMessage("Tien sau up vip:   " + GameBootstrap.PrefsStore.ChipBalance, null);
        GameBootstrap.PrefsStore.Vip = 1;
        this.View.OnUpdateView("NhanTienTuSV", GameBootstrap.PrefsStore.PlayerName,tienVip);
        this.View.OnUpdateView("ShowUpVip");
    }

    private void HandleInVite(JObject jObject)
    {
        // Each entry of data needs Id, N, AG and V. Nothing here is caught, so one bad entry
        // throws and the view gets no invite list. An empty array gives a zero-length array.
        JArray userIds = JArray.Parse(jObject["data"].ToString());
        UserSummary[] invites = new UserSummary[userIds.Count];
        for (int i = 0; i < userIds.Count; i++)
        {
            JObject user = JObject.Parse(userIds[i].ToString());
            invites[i] = new UserSummary();
            invites[i].Id = int.Parse(user["Id"].ToString());
            invites[i].Name = user["N"].ToString();
            invites[i].Balance = long.Parse(user["AG"].ToString());
            invites[i].Vip = int.Parse(user["V"].ToString());
        }

        this.View.OnUpdateView("HandleInvite", invites);
    }
    #endregion
    
    #region Handle Response from gameServer

    [System.Diagnostics.DebuggerHiddenAttribute]
    private IEnumerator OnLeaveResponse(ProtocolObject transportPacket)
    {
        // Only an OK status updates the view, passing the table id as a string under the same
        // "LeaveTable" event that RutKhoiBan raises with a player name. Any other status does
        // nothing.
        LeaveResponsePacket resp = (LeaveResponsePacket)transportPacket;
        string tableId = resp.tableid.ToString();
        if (resp.status == Enums.ResponseStatus.OK)
        {
            // thoat ban thanh cong
            this.View.OnUpdateView("LeaveTable",tableId);
        }
        yield return null;
    }

    private void GFhandle(JObject jObject)
    {
        // "0" marks a server error, and "ctable" and "stable" share one handler. Any other value,
        // including "lc", "dc", "cc", "asam" and "sdc", goes to HandleInGame.
        string cmd = jObject["evt"].ToString();
        Logger.LogMessage("==GeneralHandle:   " + jObject.ToString(), null);
        switch (cmd)
        {
            case "0":
                HandleErrorFromGameServer(jObject);
                break;
            case "ctable":
            case "stable":
                HandleVaoBan(jObject);
                break;
            case "vtable":
                VaoBanDangDanh(jObject);
                break;
            case "ltable":
                RutKhoiBan(jObject);
                break;
            case "jtable":
                NguoiChoiKhacVaoBan(jObject);
                break;
            case "rtable":
                HandleSanSang(jObject);
                break;
            case "cctable":
                HandleChuyenChuBan(jObject);
                break;
            case "finish":
                HandleKetThucGameRoiGameMoiThoi(jObject);
                break;
            case "chattable":
                HandleChatTrongGame(jObject);
                break;
            case "rjtable":
                HandleRejoinTable(jObject);
                break;
            case "am":
                HandleNhanAm(jObject);
                break;
            case "setting":
                HandleChangeBetTable(jObject);
                break;

            default:
                HandleInGame(jObject);
                break;
        }
    }

    private void HandleChangeBetTable(JObject jObject)
    {
        // Both M and AG must parse as long, or the method throws before the view is updated. Only
        // the bet reaches the view.
        JObject jObj = JObject.Parse(jObject["data"].ToString());
        long bet = long.Parse(jObj["M"].ToString());
        long ag = long.Parse(jObj["AG"].ToString());
        this.View.OnUpdateView("ChangeBetTable",bet);
    }

    private void HandleNhanAm(JObject jObject)
    {
        try
        {
            // N and M are read at the top level, not under data. A missing key or an unparsable
            // amount is logged and the view is not told.
            string name = jObject["N"].ToString();
            long coin = long.Parse(jObject["M"].ToString());
            this.View.OnUpdateView("NhanTienTuSV",name,coin);
        }
        catch (System.Exception e)
        {
            Logger.LogException(e, null);
        }
    }

    private void HandleRejoinTable(JObject jObject)
    {
        // data is parsed outside the try, so a missing or non-JSON data throws to the caller. Any
        // failure inside is swallowed, and because both view calls come last, the view then gets
        // nothing.
        JObject data = JObject.Parse(jObject["data"].ToString());
        try
        {
            int tableId = int.Parse(data["Id"].ToString());
            long bet = long.Parse(data["M"].ToString());
            string choiMoi = data["CN"].ToString();
            JArray arrCard = JArray.Parse(data["LC"].ToString());
            // LC holds the local hand, and each player's own cards come from that player's Arr. CN
            // is passed on as a raw string.
            int[] mBaiTrenTay = new int[arrCard.Count];
            for (int j = 0; j < arrCard.Count; j++)
            {
                mBaiTrenTay[j] = int.Parse(arrCard[j].ToString());
            }
            JArray arrPlayer = JArray.Parse(data["ArrP"].ToString());

            List<TableStateData> users = new List<TableStateData>();
            for (int i = 0; i < arrPlayer.Count; i++)
            {
                TableStateData u = new TableStateData();
                u.Name = arrPlayer[i]["N"].ToString();
                u.Avatar = arrPlayer[i]["Av"].ToString();
                u.Money = long.Parse(arrPlayer[i]["AG"].ToString());
                u.Vip = int.Parse(arrPlayer[i]["VIP"].ToString());
                u.IsReady = bool.Parse(arrPlayer[i]["isStart"].ToString());
                JArray arrCards = JArray.Parse(arrPlayer[i]["Arr"].ToString());
                u.Cards = new int[arrCards.Count];
                for (int j = 0; j < arrCards.Count; j++)
                {
                    u.Cards[j] = int.Parse(arrCards[j].ToString());
                }
                // Master is decided by position alone: index 0 of ArrP. Unlike the other snapshot
                // handlers, this one does not consult leaveTable.
                u.IsMaster = false;
                if (i == 0) u.IsMaster = true;
                users.Add(u);
            }

            this.View.OnUpdateView("SetInfoTable",tableId,bet);
            this.View.OnUpdateView("HandleVaoBanReconnect",users,choiMoi,mBaiTrenTay);
        }
        catch (System.Exception)
        {
            // do nothing
        }
    }
    /// <summary>
    /// Names of players reported by "ltable". HandleVaoBan and VaoBanDangDanh match entries by
    /// exact Name equality and then clear the list. Adding the same name twice keeps both copies.
    /// </summary>
    List<string> leaveTable = new List<string>();
    private void HandleVaoBan(JObject jObject)
    {
        JObject data = JObject.Parse(jObject["data"].ToString());
        try
        {
            long bet = long.Parse(data["M"].ToString());
            int tableId = int.Parse(data["Id"].ToString());
            JArray allPlayer = JArray.Parse(data["ArrP"].ToString());

            List<TableStateData> users = new List<TableStateData>();
            for (int i = 0; i < allPlayer.Count; i++)
            {
                TableStateData u = new TableStateData();
                u.Name = allPlayer[i]["N"].ToString();
                u.Avatar = allPlayer[i]["Av"].ToString();
                u.FacebookId = allPlayer[i]["FId"].ToString();
                u.Money = long.Parse(allPlayer[i]["AG"].ToString());
                u.Vip = int.Parse(allPlayer[i]["VIP"].ToString());
                u.IsReady = bool.Parse(allPlayer[i]["isStart"].ToString());
                u.IsMaster = false;
                if (i == 0) u.IsMaster = true;
                users.Add(u);
            }

            // Example: with leaveTable ["A"] and ArrP names [A, B, C], the view gets B and C.
            // IsMaster was set by index before this filter and is not recomputed.
            if (leaveTable.Count > 0)
            {
                for (int i = 0; i < leaveTable.Count; i++)
                {
                    for (int j = 0; j < users.Count; j++)
                    {
                        TableStateData user = users[j];
                        if (user.Name.Equals(leaveTable[i]))
                        {
                            users.Remove(user);
                        }
                    }
                }
                // The list is cleared even when no name matched, so a recorded departure affects
                // at most one snapshot.
                leaveTable.Clear();
            }


            this.View.OnUpdateView("SetInfoTable",tableId,bet);
            this.View.OnUpdateView("HandleVaoBanBinhThuong",users);
        }
        catch (System.Exception e)
        {
            Logger.LogException(e, null);
        }
    }

    private void VaoBanDangDanh(JObject jObject)
    {
        // Same field rules as HandleVaoBan, including the required FId. This snapshot is shown
        // with the "HandleVaoBanDangDanh" view event.
        JObject data = JObject.Parse(jObject["data"].ToString());
        try
        {
            long bet = long.Parse(data["M"].ToString());
            int tableId = int.Parse(data["Id"].ToString());
            JArray allPlayer = JArray.Parse(data["ArrP"].ToString());

            List<TableStateData> users = new List<TableStateData>();
            for (int i = 0; i < allPlayer.Count; i++)
            {
                TableStateData u = new TableStateData();
                u.Name = allPlayer[i]["N"].ToString();
                u.Avatar = allPlayer[i]["Av"].ToString();
                u.Money = long.Parse(allPlayer[i]["AG"].ToString());
                u.Vip = int.Parse(allPlayer[i]["VIP"].ToString());
                u.IsReady = bool.Parse(allPlayer[i]["isStart"].ToString());
                u.FacebookId = allPlayer[i]["FId"].ToString();
                u.IsMaster = false;
                if (i == 0) u.IsMaster = true;
                users.Add(u);
            }

            // With fewer than 5 server players, the local player is appended from PrefsStore as
            // not ready and not master. For example, 3 server players give 4 entries, with the
            // local player last. At 5 or more, no local entry is added.
            if (users.Count < 5)
            {
                TableStateData visual = new TableStateData();
                visual.Name = GameBootstrap.PrefsStore.PlayerName;
                visual.Avatar = GameBootstrap.PrefsStore.AvatarId;
                visual.Money = GameBootstrap.PrefsStore.ChipBalance;
                // Vip is shown as this seat's rank. UpVip sets it to 1.
                visual.Vip = GameBootstrap.PrefsStore.Vip;
                visual.IsReady = false;
                visual.IsMaster = false;
                users.Add(visual);
            }
            // This filter runs after the local entry is added, so a recorded name equal to the
            // local player's name removes that entry too.
            if (leaveTable.Count > 0)
            {
                for (int i = 0; i < leaveTable.Count; i++)
                {
                    for (int j = 0; j < users.Count; j++)
                    {
                        TableStateData user = users[j];
                        if (user.Name.Equals(leaveTable[i]))
                        {
                            users.Remove(user);
                        }
                    }
                }
                leaveTable.Clear();
            }
            
            this.View.OnUpdateView("SetInfoTable",tableId,bet);
            this.View.OnUpdateView("HandleVaoBanDangDanh",users);
        }
        catch (System.Exception e)
        {
            Logger.LogException(e, null);
        }
    }

    private void NguoiChoiKhacVaoBan(JObject jObject)
    {
        // There is no try here, so a missing or unparsable field throws up through GFhandle. The
        // arriving player is always sent with IsMaster false.
        JObject data = JObject.Parse(jObject["data"].ToString());
        TableStateData u = new TableStateData();
        u.Name = data["N"].ToString();
        u.Avatar = data["Av"].ToString();
        u.FacebookId = data["FId"].ToString();
        u.Money = long.Parse(data["AG"].ToString());
        u.Vip = int.Parse(data["VIP"].ToString());
        u.IsReady = bool.Parse(data["isStart"].ToString());
        u.IsMaster = false;
        this.View.OnUpdateView("HandleNguoiChoiKhacVaoBan",u);
    }

    private void HandleSanSang(JObject jObject)
    {
        // Reads the key "Name", unlike the in-game events, which use "N".
        string name = jObject["Name"].ToString();
        this.View.OnUpdateView("HandleNguoiChoiSanSang",name);
    }

    private void HandleChuyenChuBan(JObject jObject)
    {
        string name = jObject["Name"].ToString();
        this.View.OnUpdateView("HandleChuyenChuBan",name);
    }

    private void RutKhoiBan(JObject jObject)
    {
        string name = jObject["Name"].ToString();
        // The name stays in leaveTable until the next ctable, stable or vtable snapshot consumes
        // it.
        leaveTable.Add(name);
        this.View.OnUpdateView("LeaveTable",name);
    }

    private void HandleErrorFromGameServer(JObject jObject)
    {
        // The whole data token is shown as text, whatever its JSON shape.
        string content = jObject["data"].ToString();
        this.View.OnUpdateView("ShowMessage",content);
    }

    private void HandleInGame(JObject jObject)
    {
        // Event values not listed below are ignored.
        string dataEvt = jObject["evt"].ToString();
        switch (dataEvt)
        {
            case "lc":
                HandleChiaBai(jObject);
                break;
            case "dc":
                HandleDanhBai(jObject);
                break;
            case "cc":
                HandleBoLuot(jObject);
                break;
            case "asam":
                HandleBaoSam(jObject);
                break;
            case "sdc":
                HandleBatDau(jObject);
                break;

            default:
                break;
        }
    }

    private void HandleChiaBai(JObject jObject)
    {
        // The view gets the new hand first and only then the "HandleXoaBaiTrenBan" update.
        JArray arrCard = JArray.Parse(jObject["Arr"].ToString());
        int[] cards = new int[arrCard.Count];
        for (int i = 0; i < arrCard.Count; i++)
        {
            cards[i] = int.Parse(arrCard[i].ToString());
        }
        
        this.View.OnUpdateView("HandleChiaBai",cards);
        this.View.OnUpdateView("HandleXoaBaiTrenBan");
    }

    private void HandleDanhBai(JObject jObject)
    {
        // N and NN must both be present, and every Arr element must parse as int.
        string nameOnTable = jObject["N"].ToString();
        string nickNameOnTable = jObject["NN"].ToString();

        JArray arrCard = JArray.Parse(jObject["Arr"].ToString());
        int[] mBaiReceive = new int[arrCard.Count];
        for (int i = 0; i < arrCard.Count; i++)
        {
            mBaiReceive[i] = int.Parse(arrCard[i].ToString());
        }
        
        this.View.OnUpdateView("HandleDanhBai",nameOnTable,nickNameOnTable,mBaiReceive);
    }

    private void HandleBoLuot(JObject jObject)
    {
        string nameOnTable = jObject["N"].ToString();
        string nickNameOnTable = jObject["NN"].ToString();
        
        this.View.OnUpdateView("HandleBoLuot",nameOnTable,nickNameOnTable);
    }

    private void HandleBaoSam(JObject jObject)
    {
        string nameOnTable = jObject["N"].ToString();
        // sam must parse as int.
        int sam = int.Parse(jObject["sam"].ToString());
        
        this.View.OnUpdateView("HandleBaoSam",nameOnTable,sam);
    }

    private void HandleBatDau(JObject jObject)
    {
        Logger.LogMessage(jObject.ToString(), null);
        string nameOnTable = jObject["N"].ToString();
        // The value passed to the view as mActionStepTime comes from the "sam" field.
        int mActionStepTime = int.Parse(jObject["sam"].ToString());
        this.View.OnUpdateView("HandleBatDauDanh",nameOnTable,mActionStepTime);
        
    }

    /// <summary>
    /// For each result entry, M (the round's chip change) is stored in MoneyChange and AG (the balance)
    /// in Money. Both must parse as long.
    /// </summary>
    private void HandleKetThucGameRoiGameMoiThoi(JObject jObject)
    {
        // Each entry also needs an ArrCard array, which goes into Cards, and only Name,
        // MoneyChange, Money and Cards are filled. With no try, one bad entry throws and the view
        // gets no result list.
        JArray arrData = JArray.Parse(jObject["data"].ToString());
        List<TableStateData> users = new List<TableStateData>();
        for (int i = 0; i < arrData.Count; i++)
        {
            string name = arrData[i]["N"].ToString();
            string coin = arrData[i]["M"].ToString();
            string AG = arrData[i]["AG"].ToString();
            JArray arrCard = JArray.Parse(arrData[i]["ArrCard"].ToString());
            int[] cards = new int[arrCard.Count];
            for (int j = 0; j < arrCard.Count; j++)
            {
                cards[j] = int.Parse(arrCard[j].ToString());
            }
            TableStateData u = new TableStateData();
            u.Name = name;
            u.MoneyChange = long.Parse(coin);
            u.Money = long.Parse(AG);
            u.Cards = cards;
            users.Add(u);
        }
        this.View.OnUpdateView("KetThucGameRoiGameMoiThoi",users);
    }

    private void HandleChatTrongGame(JObject jObject)
    {
        try
        {
            // Name, NName, Data and T must all exist: a missing key throws, the exception is
            // swallowed, and the message is not shown.
            string nameOnTable = string.IsNullOrEmpty(jObject["Name"].ToString())?string.Empty:jObject["Name"].ToString();
            string nickNameOnTable =
                string.IsNullOrEmpty(jObject["NName"].ToString()) ? string.Empty : jObject["NName"].ToString();
            string content = string.IsNullOrEmpty(jObject["Data"].ToString()) ? string.Empty : jObject["Data"].ToString();
            string time = string.IsNullOrEmpty(jObject["T"].ToString()) ? string.Empty : jObject["T"].ToString();
            this.View.OnUpdateView("HandleChatTrongGame",nameOnTable,nickNameOnTable,content,time);
        }
        catch (System.Exception)
        {
        }
    }

    #endregion
}
