/*
 * Connects a card-table view to a Cubeia Firebase connection in both directions. StartController
 * registers three listeners: service transport packets go to HandleCubeiaRequestService, game
 * transport packets go to HandleCubeiaMessage, and leave responses go to OnLeaveResponseReceived.
 * Each incoming payload is UTF-8 JSON whose "evt" field selects a handler, which copies fields
 * into TableStateData, UserSummary or plain values and passes them to View.OnUpdateView under a
 * string key. Methods marked HandleUIEvent build small "evt"-keyed JSON requests and send them on
 * the game or service channel. leftPlayerNames keeps names from "ltable" messages until the next
 * table snapshot filters them out and clears the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using com.cubeia.firebase.io.protocol;
using com.cubeia.firebase.io.protocol.Enums;
using Newtonsoft.Json.Linq;
using Us.Mobile.CoreBase.Controller;
using Us.Mobile.CoreBase;

/// <summary>
/// Controller for the game table
/// </summary>
/// <remarks>
/// Sends table requests from the view and processes the server's table messages
/// </remarks>
public class TableController2 : BaseAppController
{
    private static Dictionary<string, int> lookupTable;
    /// <summary>
    /// Filled by HandleLeaveTable and read by HandleVaoBanBinhThuong and HandleVaoBanDangDanh.
    /// Those two drop matching names from their snapshot and then clear the list, so each recorded
    /// name filters only the next snapshot.
    /// </summary>
    List<string> leftPlayerNames = new List<string>();

    #region building

    /// <summary>
    /// Initializes a new instance of the <see cref="TableController2" /> class.
    /// </summary>
    public TableController2(Interface.IView vw)
        : base(vw)
    {

    }

    #endregion

    #region override

    /// <summary>
    /// Starts the controller.
    /// </summary>
    public override void StartController()
    {
        // The base start runs before any listener is registered.
        base.StartController();
        // The handler casts what it receives to ServiceTransportPacket, so this listener slot must
        // deliver that packet type.
        Listener.DataListener onDataReceived = new Listener.DataListener(OnServiceTransportReceived);
        GameControl.instance.cubeia.SetSnapshotListener(onDataReceived);

        // Game transport packets from this slot carry the table and game JSON that
        // HandleCubeiaMessage dispatches.
        Listener.DataListener onUserInGameReceived = new Listener.DataListener(OnGameTransportReceived);
        GameControl.instance.cubeia.SetCreateTableListener(onUserInGameReceived);

        // OnLeaveResponseReceived casts its input to LeaveResponsePacket.
        Listener.DataListener onLeaveTableReceived = new Listener.DataListener(OnLeaveResponseReceived);
        GameControl.instance.cubeia.SetTableListener(onLeaveTableReceived);
    }

    #endregion

    #region event handle from View

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void UpVipRequest(params object[] data)
    {
        // The data arguments are ignored. The reply comes back as "uvip" on the service channel
        // and is handled by HandleNhanTienVip.
        JObject evtRespone = new JObject();
        evtRespone["evt"] = "uvip";
        evtRespone["vip"] = 1;
        GameControl.instance.cubeia.SendServiceTransport(evtRespone);
    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void SanSangRequest(params object[] data)
    {
        // An incoming "rtable" with a "Name" field is handled separately by
        // HandleNguoiChoiSanSang.
        JObject evtRespone = new JObject();
        evtRespone["evt"] = "rtable";
        GameControl.instance.cubeia.SendGameTransport(evtRespone);
    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void BoLuotRequest(params object[] data)
    {
        JObject evtRespone = new JObject();
        // An incoming "cc" misses every case in HandleCubeiaMessage, falls to HandleGameMessage
        // and ends in HandleBoLuot.
        evtRespone["evt"] = "cc";
        GameControl.instance.cubeia.SendGameTransport(evtRespone);
    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void BatDauRequest(params object[] data)
    {
        JObject evtRespone = new JObject();
        evtRespone["evt"] = "sgame";
        GameControl.instance.cubeia.SendGameTransport(evtRespone);
    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void DanhBaiRequest(params object[] data)
    {
        // data[0] must be a List<int>, or the cast throws before anything is sent. For example, a
        // list of 3 and 17 is sent as {"evt":"dc","Arr":[3,17]}, and an empty list sends an empty
        // array.
        int[] SelectedCard = ((List<int>)data[0]).ToArray();
        JObject evtRespone = new JObject();
        evtRespone["evt"] = "dc";
        JArray jsArr = JArray.FromObject(SelectedCard);
        evtRespone["Arr"] = jsArr;
        GameControl.instance.cubeia.SendGameTransport(evtRespone);
    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void InviteRequest(params object[] data)
    {
        JObject evtRespone = new JObject();
        evtRespone["evt"] = "ivp";
        // Ticks from GameConfig.tableBet are sent under "AG" along with a fixed "T" of "0".
        // The server's reply arrives as "ivp" on the service channel.
        evtRespone["T"] = "0";
        evtRespone["AG"] = GameConfig.tableBet;
        GameControl.instance.cubeia.SendServiceTransport(evtRespone);
    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void LeaveTableRequest(params object[] data)
    {
        // When connected, a leave packet goes for the table held in GameConfig.tableId.
        // Otherwise a reconnect starts with the pending session key and the view is told to wait;
        // no leave is sent on this path.
        if(GameControl.instance.cubeia.IsConnected())
        {
            LeaveRequestPacket packet = new LeaveRequestPacket();
            packet.tableid = GameConfig.tableId;
            GameControl.instance.cubeia.SendPacket(packet);
        }
        else
        {
            GameControl.instance.cubeia.Connect(GameConfig.serverIp, GameConfig.ConnectionPortPrimary);
            View.OnUpdateView("WaitConnectToLeaveTable");
        }
        
    }


    #endregion
    #region private method

    private IEnumerator OnGameTransportReceived(Styx.ProtocolObject tobj)
    {
        // The cast assumes the create-table listener only delivers game transport packets.
        GameTransportPacket packet = (GameTransportPacket) tobj;
        string mesRecv = Encoding.UTF8.GetString(packet.gamedata);
        // If the payload is not a JSON object, JObject.Parse throws here, before any dispatch, and
        // nothing in this method catches it.
        JObject jsRecv = JObject.Parse(mesRecv);
        HandleCubeiaMessage(jsRecv);

        // All the work happens on the first MoveNext. The single yield then ends the enumerator
        // after one step.
        yield return null;
    }

    private IEnumerator OnServiceTransportReceived(Styx.ProtocolObject tobj)
    {
        ServiceTransportPacket packet = (ServiceTransportPacket) tobj;
        
        string servicedataStr = Encoding.UTF8.GetString(packet.servicedata);
        JObject jsRecv = JObject.Parse(servicedataStr);
        HandleCubeiaRequestService(jsRecv);
         

        yield return null;
    }

    private void HandleCubeiaRequestService(JObject jsRecv)
    {
        // Only "ivp" and "uvip" are acted on. Any other service event is ignored, and a payload
        // with no "evt" key throws on ToString.
        switch (jsRecv["evt"].ToString())
        {
            case "ivp":
                HandleInvite(jsRecv);
                break;
            case "uvip":
                HandleNhanTienVip(jsRecv);
                break;
        }
    }

    private void HandleCubeiaMessage(JObject jsRecv)
    {
        // "ctable" and "stable" share one handler. Any key not listed here, including card-play
        // events, goes on to HandleGameMessage.
        switch (jsRecv["evt"].ToString())
        {
            case "0":
                processErrror(jsRecv);
                break;
            case "ctable":
            case "stable":
                HandleVaoBanBinhThuong(jsRecv);
                break;
            case "vtable":
                HandleVaoBanDangDanh(jsRecv);
                break;
            case "ltable":
                HandleLeaveTable(jsRecv);
                break;
            case "jtable":
                HandleNguoiChoiKhacVaoBan(jsRecv);
                break;
            case "rtable":
                HandleNguoiChoiSanSang(jsRecv);
                break;
            case "cctable":
                HandleChuyenChuBan(jsRecv);
                break;
            case "finish":
                HandleKetThucTran(jsRecv);
                break;
            case "chattable":
                HandleChat(jsRecv);
                break;
            case "rjtable":
                HandleRejoinGame(jsRecv);
                break;
            case "am":
                HandleGiaiNganTien(jsRecv);
                break;
            case "setting":
                HandleChangeBet(jsRecv);
                break;
            default:
                HandleGameMessage(jsRecv);
                break;

        }
    }

    private void HandleGameMessage(JObject jsonMessage)
    {
        // Only deal ("lc"), play ("dc") and pass ("cc") are handled. Anything else is dropped
        // without a view update.
        switch (jsonMessage["evt"].ToString())
        {
            case "lc":
                HandleChiaBai(jsonMessage);
                break;
            case "dc":
                HandleDanhBai(jsonMessage);
                break;
            case "cc":
                HandleBoLuot(jsonMessage);
                break;
            default:
                
                break;
        }
    }

    private IEnumerator OnLeaveResponseReceived(Styx.ProtocolObject tobj)
    {
        LeaveResponsePacket packet = (LeaveResponsePacket) tobj;
        string tableId = packet.tableid.ToString();

        // The view hears only about successful leaves, and it gets the table id as a string.
        // HandleLeaveTable uses the same "LeaveTable" key but passes a player name instead.
        if (packet.status == ResponseStatus.OK)
        {
            View.OnUpdateView("LeaveTable", tableId);
        }
        
        yield return null;
    }

    private void processErrror(JObject jsonMessage)
    {
        // The server's "data" text is shown as it is in a message on the view.
        string message = jsonMessage["data"].ToString();
        View.OnUpdateView("ShowMessage", message);
    }

    void HandleRejoinGame(JObject jsonMessage)
    {
        // Because of ToString followed by Parse, "data" can arrive as a nested object or as a
        // JSON-encoded string. This parse is outside the try, so a bad "data" value throws to the
        // caller, while a missing field inside the try aborts silently with no view update.
        JObject jsData = JObject.Parse(jsonMessage["data"].ToString());
        try
        {
            long maxBet = long.Parse(jsData["M"].ToString());
            int f = int.Parse(jsData["Id"].ToString());
            // The "LC" array becomes the int array passed as the last argument of
            // HandleVaoBanReconnect, separate from each player's own "Arr" cards.
            JArray jsArrP = JArray.Parse(jsData["LC"].ToString());
            int[] cards = new int[jsArrP.Count];
            for (int i = 0; i < jsArrP.Count; i++)
            {
                cards[i] = int.Parse(jsArrP[i].ToString());
            }
            JArray jsArr = JArray.Parse(jsData["ArrP"].ToString());
            string name = jsData["CN"].ToString();
            List<TableStateData> playerModel = new List<TableStateData>();
            for (int i = 0; i < jsArr.Count; i++)
            {
                TableStateData model = new TableStateData();
                model.Name = jsArr[i]["N"].ToString();
                model.Avatar = jsArr[i]["Av"].ToString();
                model.Money = long.Parse(jsArr[i]["AG"].ToString());
                model.Vip = int.Parse(jsArr[i]["VIP"].ToString());
                model.IsReady = bool.Parse(jsArr[i]["isStart"].ToString());

                JArray jsArrCard = JArray.Parse(jsArr[i]["Arr"].ToString());
                model.Cards = new int[jsArrCard.Count];
                for (int j = 0; j < jsArrCard.Count; j++)
                {
                    model.Cards[j] = int.Parse(jsArrCard[j].ToString());
                }
                model.IsMaster = false;
                // Only the first entry of "ArrP" is marked master, so the server's order decides
                // the master.
                if (i == 0)
                {
                    model.IsMaster = true;
                }
                playerModel.Add(model);
            }
            // The view gets the table id and max bet first, and the reconnect player list only
            // after that.
            View.OnUpdateView("SetInfoTable", f, maxBet);
            View.OnUpdateView("HandleVaoBanReconnect", playerModel, name, cards);
        }
        catch (Exception)
        {
        }
    }
    private void HandleGiaiNganTien(JObject jsonMessage)
    {
        try
        {
            // Unlike most handlers, this one reads "N" and "M" from the top level of the message,
            // not from "data". Parse failures are logged instead of being thrown.
            string FollowName = jsonMessage["N"].ToString();
            long numberMoney = long.Parse(jsonMessage["M"].ToString());

            View.OnUpdateView("NhanTienTuSV", FollowName, numberMoney);
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, null);
        }
    }

    private void HandleVaoBanBinhThuong(JObject jsonMessage)
    {
        // This parse happens before the try, so only errors in the fields inside "data" are
        // logged.
        JObject jsData = JObject.Parse(jsonMessage["data"].ToString());
        try
        {
            long maxBet = long.Parse(jsData["M"].ToString());
            int f = int.Parse(jsData["Id"].ToString());
            JArray jsArrP = JArray.Parse(jsData["ArrP"].ToString());
            List<TableStateData> playerModel = new List<TableStateData>();
            for (int i = 0; i < jsArrP.Count; i++)
            {
                TableStateData model = new TableStateData();
                model.Name = jsArrP[i]["N"].ToString();
                model.Avatar = jsArrP[i]["Av"].ToString();
                model.FacebookId = jsArrP[i]["FId"].ToString();
                model.Money = long.Parse(jsArrP[i]["AG"].ToString());
                model.Vip = int.Parse(jsArrP[i]["VIP"].ToString());
                model.IsReady = bool.Parse(jsArrP[i]["isStart"].ToString());
                model.IsMaster = false;
                // The master flag is set before the left-player filter runs. If the first entry is
                // later removed, no remaining entry is master.
                if (i == 0)
                {
                    model.IsMaster = true;
                }

                playerModel.Add(model);
            }

            // Example: if "A" left earlier and the snapshot holds A, B and C, the view receives B
            // and C and the list is emptied.
            if (leftPlayerNames.Count > 0)
            {
                for (int i = 0; i < leftPlayerNames.Count; i++)
                {
                    for (int j = 0; j < playerModel.Count; j++)
                    {
                        TableStateData model = playerModel[j];
                        if (model.Name.Equals(leftPlayerNames[i]))
                        {
                            playerModel.Remove(model);
                        }
                    }

                }

                leftPlayerNames.Clear();
            }
            
            View.OnUpdateView("SetInfoTable", f, maxBet);
            View.OnUpdateView("HandleVaoBanBinhThuong", playerModel);
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, null);
        }
    }

    private void HandleVaoBanDangDanh(JObject jsonMessage)
    {
        JObject jsData = JObject.Parse(jsonMessage["data"].ToString());
        try
        {
            long maxBet = long.Parse(jsData["M"].ToString());
            int f = int.Parse(jsData["Id"].ToString());
            JArray jsArrP = JArray.Parse(jsData["ArrP"].ToString());
            List<TableStateData> playerModel = new List<TableStateData>();
            for (int i = 0; i < jsArrP.Count; i++)
            {
                TableStateData model = new TableStateData();
                model.Name = jsArrP[i]["N"].ToString();
                model.Avatar = jsArrP[i]["Av"].ToString();
                model.Money = long.Parse(jsArrP[i]["AG"].ToString());
                model.Vip = int.Parse(jsArrP[i]["VIP"].ToString());
                model.IsReady = bool.Parse(jsArrP[i]["isStart"].ToString());
                model.FacebookId = jsArrP[i]["FId"].ToString();
                model.IsMaster = false;
                if(i==0)
                {
                    model.IsMaster = true;
                }

                playerModel.Add(model);
                
            }

            // If the server lists fewer than 4 players, the local player is appended from
            // PrefsStore, not ready and not master. For example, 2 server entries become 3 view
            // entries.
            if (jsArrP.Count < 4)
            {
                TableStateData self = new TableStateData();
                // The local entry takes its balance from ChipBalance and its rank from Vip,
                // the same field that a VIP payout sets to 1.
                self.Name = GameBootstrap.PrefsStore.PlayerName;
                self.Avatar = GameBootstrap.PrefsStore.AvatarId;
                self.Money = GameBootstrap.PrefsStore.ChipBalance;
                self.Vip = GameBootstrap.PrefsStore.Vip;
                self.IsReady = false;
                self.IsMaster = false;
                playerModel.Add(self);
            }

            // The filter runs after the local entry is added, so the local player is removed too
            // if that name was recorded as leaving.
            if (leftPlayerNames.Count > 0)
            {
                for (int i = 0; i < leftPlayerNames.Count; i++)
                {
                    for (int j = 0; j < playerModel.Count; j++)
                    {
                        TableStateData model = playerModel[j];
                        if (model.Name.Equals(leftPlayerNames[i]))
                        {
                            playerModel.Remove(model);
                        }
                    }
                }
                leftPlayerNames.Clear();
            }
            // Same order as a normal join: table info first, then the player list.
            View.OnUpdateView("SetInfoTable", f, maxBet);
            View.OnUpdateView("HandleVaoBanDangDanh", playerModel);

        }
        catch (Exception ex)
        {
            Logger.LogException(ex, null);
        }
    }

    private void HandleNguoiChoiKhacVaoBan(JObject jsonMessage)
    {
        // There is no try here, so any missing or malformed field throws back through
        // OnGameTransportReceived.
        JObject jsData = JObject.Parse(jsonMessage["data"].ToString());

        TableStateData model = new TableStateData();
        model.Name = jsData["N"].ToString();
        model.Avatar = jsData["Av"].ToString();
        model.FacebookId = jsData["FId"].ToString();
        model.Money = long.Parse(jsData["AG"].ToString());
        model.Vip = int.Parse(jsData["VIP"].ToString());
        model.IsReady = bool.Parse(jsData["isStart"].ToString());
        // A player who joins mid-session is never marked master by this handler.
        model.IsMaster = false;


        View.OnUpdateView("HandleNguoiChoiKhacVaoBan", model);
    }

    void HandleChangeBet(JObject jsonMessage)
    {
        // Both "M" and "AG" are parsed, but only the "M" value reaches the view under
        // ChangeBetTable. Either one being non-numeric throws.
        JObject jsonData = JObject.Parse(jsonMessage["data"].ToString());
        long max = long.Parse(jsonData["M"].ToString());
        long min = long.Parse(jsonData["AG"].ToString());

        View.OnUpdateView("ChangeBetTable", max);
    }
    private void HandleNguoiChoiSanSang(JObject jsonMessage)
    {
        // The ready player's name is read from the top-level "Name" field.
        string name = jsonMessage["Name"].ToString();

        View.OnUpdateView("HandleNguoiChoiSanSang", name);
    }

    private void HandleChuyenChuBan(JObject jsonMessage)
    {
        string name = jsonMessage["Name"].ToString();


        View.OnUpdateView("HandleChuyenChuBan", name);
    }

    private void HandleChiaBai(JObject jsonMessage)
    {
        // The "Arr" values are parsed to ints one by one, so a non-numeric card throws before the
        // view is updated.
        JArray jsArr = JArray.Parse(jsonMessage["Arr"].ToString());
        int[] SelectedCard = new int[jsArr.Count];
        for (int i = 0; i < jsArr.Count; i++)
        {
            SelectedCard[i] = int.Parse(jsArr[i].ToString());
        }
        string name = jsonMessage["NName"].ToString();
        // The view receives the dealt cards with "NName" first, and then the separate
        // HandleXoaBaiTrenBan update.
        View.OnUpdateView("HandleChiaBai", SelectedCard, name);
        View.OnUpdateView("HandleXoaBaiTrenBan");
    }

    private void HandleDanhBai(JObject jsonMessage)
    {
        // "N" and "NN" are passed to the view as two names, in that order, alongside the played
        // cards.
        string Name=jsonMessage["N"].ToString();
        string NName = jsonMessage["NN"].ToString();
        JArray jsArr = JArray.Parse(jsonMessage["Arr"].ToString());
        int[] Selectedcard = new int[jsArr.Count];
        for(int i=0;i<jsArr.Count;i++)
        {
            Selectedcard[i] = int.Parse(jsArr[i].ToString());
        }
        View.OnUpdateView("HandleDanhBai", Name, NName, Selectedcard);
    }

    private void HandleBoLuot(JObject jsonMessage)
    {
        string Name = jsonMessage["N"].ToString();
        string NName = jsonMessage["NN"].ToString();

        // A pass carries only the two names "N" and "NN", with no cards.
        View.OnUpdateView("HandleBoLuot", Name, NName);
    }
    private void HandleKetThucTran(JObject jsonMessage)
    {
        // Here "data" is an array with one entry per player, each holding "N", "M", "AG" and
        // "ArrCard".
        JArray jsArr = JArray.Parse(jsonMessage["data"].ToString());
        List<TableStateData> playerModel = new List<TableStateData>();
        for(int i = 0; i < jsArr.Count;i++)
        {
            string name = jsArr[i]["N"].ToString();
            string money = jsArr[i]["M"].ToString();
            string AG = jsArr[i]["AG"].ToString();

            JArray jsArrCard = JArray.Parse(jsArr[i]["ArrCard"].ToString());
            int[] cards = new int[jsArrCard.Count];
            for (int j = 0; j < jsArrCard.Count; j++)
            {
                cards[j] = int.Parse(jsArrCard[j].ToString());
            }
            TableStateData model = new TableStateData();
            model.Name = name;
            // MoneyChange holds the money change for the round and Money the balance after it. The
            // view reads both fields under these names.
            model.MoneyChange = long.Parse(money);
            model.Money = long.Parse(AG);
            model.Cards = cards;
            playerModel.Add(model);
        }

        // The whole result list goes to the view in one update, in the server's order.
        View.OnUpdateView("KetThucGameRoiGameMoiThoi", playerModel);
    }

    private void HandleLeaveTable(JObject jsonMessage)
    {
        string Name = jsonMessage["Name"].ToString();

        // The name is recorded before the view is told, so the next table snapshot can leave this
        // player out.
        leftPlayerNames.Add(Name);

        View.OnUpdateView("LeaveTable", Name);
    }

    private void HandleChat(JObject jsonMessage)
    {
        try
        {
            // A missing key makes ToString throw inside the try, and the whole chat line is then
            // dropped without a view update. A JSON null value turns into an empty string instead.
            string NameChat = string.IsNullOrEmpty(jsonMessage["Name"].ToString()) ? string.Empty : jsonMessage["Name"].ToString();
            string Name = string.IsNullOrEmpty(jsonMessage["NName"].ToString()) ? string.Empty : jsonMessage["NName"].ToString();
            string Content = string.IsNullOrEmpty(jsonMessage["Data"].ToString()) ? string.Empty : jsonMessage["Data"].ToString();
            string Time = string.IsNullOrEmpty(jsonMessage["T"].ToString()) ? string.Empty : jsonMessage["T"].ToString();

            // The view gets the sender name, "NName", the text and the "T" value in this order.
            View.OnUpdateView("HandleChatTrongGame", NameChat, Name, Content, Time);

        }
        catch (Exception)
        {

        }


    }

    private void HandleInvite(JObject jsonMessage)
    {
        JArray jsonArray = JArray.Parse(jsonMessage["data"].ToString());
        UserSummary[] dataArr = new UserSummary[jsonArray.Count];
        for (int i = 0; i < jsonArray.Count; i++)
        {
            // Each element is turned back into text and parsed again, so every element must be a
            // JSON object with "Id", "N", "AG" and "V".
            JObject obj = JObject.Parse(jsonArray[i].ToString());
            dataArr[i] = new UserSummary();
            dataArr[i].Id = int.Parse(obj["Id"].ToString());
            dataArr[i].Name = obj["N"].ToString();
            dataArr[i].Balance = long.Parse(obj["AG"].ToString());
            dataArr[i].Vip = int.Parse(obj["V"].ToString());
        }
        // An empty "data" array sends an empty UserSummary array to the view.
        View.OnUpdateView("HandleInvite", dataArr);
    }

    private void HandleNhanTienVip(JObject jsonMessage)
    {
        // There is no try here. If "AG" is not numeric, the method throws before the balance or
        // Vip change.
        long money = long.Parse(jsonMessage["AG"].ToString());
        // The stored balance grows by the amount received, and Vip is set to 1 no matter what its
        // earlier value was.
        GameBootstrap.PrefsStore.ChipBalance += money;
        GameBootstrap.PrefsStore.Vip = 1;

        // This uses the same NhanTienTuSV key as HandleGiaiNganTien, with the local player's name,
        // and is followed by a separate ShowUpVip update.
        View.OnUpdateView("NhanTienTuSV", GameBootstrap.PrefsStore.PlayerName, money);
        View.OnUpdateView("ShowUpVip");
    }
    
    #endregion
}
