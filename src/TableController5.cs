/*
 * Connects a table screen to the game server. StartController registers three listeners: service
 * packets go to HandleDataServer, game packets to HandleGameData, and leave replies to
 * HandleLeaveResponse. UI events send small JSON requests keyed by "evt", and incoming JSON is
 * dispatched on the same "evt" key into handlers that parse fields and call View.OnUpdateView with
 * a named view event. The one shared state is leftPlayerNames: "ltable" events add to it, and the
 * next table snapshot ("ctable", "stable" or "vtable") removes those names from its seat list and
 * then empties it.
 */
using com.cubeia.firebase.io.protocol;
using com.cubeia.firebase.io.protocol.Enums;
using System;
using System.Collections.Generic;
using System.Text;
using Us.Mobile.CoreBase.Controller;
using Us.Mobile.CoreBase;
using System.Collections;
using Newtonsoft.Json.Linq;
using Styx;

/// <summary>
/// Handle request, response and event of app
/// </summary>
public class TableController5 : BaseAppController
{
    /// <summary>
    /// Filled by HandleRemoveUserLeave and emptied by the two snapshot handlers after filtering.
    /// Add does not check for duplicates, so the same name can appear more than once until the next
    /// snapshot.
    /// </summary>
    private List<string> leftPlayerNames = new List<string>();
    public TableController5(Interface.IView view)
        : base(view)
    {
    }

    #region Init And UnInit
    /// <summary>
    /// Call At begin when app Inits
    /// </summary>
    public override void StartController()
    {
        base.StartController();

        // HandleDataServer casts every packet it gets to ServiceTransportPacket, so any other
        // packet type here throws InvalidCastException.
        Listener.DataListener serverlistener = new Listener.DataListener(HandleDataServer);
        GameControl.instance.cubeia.SetSnapshotListener(serverlistener);

        Listener.DataListener game = new Listener.DataListener(HandleGameData);
        // HandleGameData casts to GameTransportPacket, and HandleLeaveResponse below casts to
        // LeaveResponsePacket, with the same consequence for other types.
        GameControl.instance.cubeia.SetCreateTableListener(game);

        Listener.DataListener leave = new Listener.DataListener(HandleLeaveResponse);
        GameControl.instance.cubeia.SetTableListener(leave);
    }
    #endregion
    #region EVENT VIEW - HandleUIEvent

    /// <summary>
    /// UpVip.
    /// </summary>
    public void SendUpVip()
    {
        // Sends {"evt":"uvip","vip":1} as a service packet. The server's "uvip" reply reaches
        // HandleUpVip through HandleEventService.
        JObject o = new JObject();
        o["evt"] = "uvip";
        o["vip"] = 1;
        GameControl.instance.cubeia.SendServiceTransport(o);
        Logger.LogMessage("UP VIP: " + o);
    }

    /// <summary>
    /// Request the invitation list.
    /// </summary>
    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    void InviteRequest(params object[] objects)
    {
        JObject o = new JObject();
        o["evt"] = "ivp";
        o["T"] = "0";
        // AG carries GameConfig.tableBet alongside T "0". The reply is an "ivp" service event
        // handled in HandleInvite.
        o["AG"] = GameConfig.tableBet;
        GameControl.instance.cubeia.SendServiceTransport(o);
    }

    /// <summary>
    /// Leave.
    /// </summary>
    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    void LeaveTableRequest(object[] objects)
    {
        // When IsConnected returns false, no LeaveRequestPacket is sent. Instead the view is
        // switched to a waiting state after the Connect call.
        if (GameControl.instance.cubeia.IsConnected())
        {
            // A reply with status OK is turned into a "LeaveTable" view event by
            // HandleLeaveResponse.
            LeaveRequestPacket request = new LeaveRequestPacket();
            request.tableid = GameConfig.tableId;
            GameControl.instance.cubeia.SendPacket(request);
        }
        else
        {
            GameControl.instance.cubeia.Connect(GameConfig.serverIp, GameConfig.ConnectionPortPrimary);
            // Only the connection is started here. This method sends no leave packet after it.
            View.OnUpdateView("WaitConnectToLeaveTable");
        }
    }

    /// <summary>
    ///BASI PLAY</summary>
    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    void CuocAllRequest(object[] objects)
    {
        // Unlike the invite and VIP requests, the betting actions go out as game transport
        // packets.
        JObject o = new JObject();
        o["evt"] = "ba";
        GameControl.instance.cubeia.SendGameTransport(o);
    }

    /// <summary>
    ///DAT CUOC</summary>
    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    void ToRequest(object[] objects)
    {
        JObject o = new JObject();
        // objects[0] must be a boxed int. A long or other boxed type throws InvalidCastException,
        // and an empty array throws IndexOutOfRangeException. Example: ToRequest(500) sends
        // {"evt":"bm","M":500}, and incoming "bm" events are handled by HandleDatCuoc.
        int m = (int)objects[0];
        o["evt"] = "bm";
        o["M"] = m;
        GameControl.instance.cubeia.SendGameTransport(o);
    }

    /// <summary>
    ///BOO</summary>
    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    void UpBaiRequest(object[] objects)
    {
        JObject o = new JObject();
        o["evt"] = "bd";
        GameControl.instance.cubeia.SendGameTransport(o);
    }

    /// <summary>
    /// Xac Nhan</summary>
    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    void TheoRequest(object[] objects)
    {
        JObject o = new JObject();
        o["evt"] = "bt";
        GameControl.instance.cubeia.SendGameTransport(o);
    }
    #endregion
    #region HANDLE DATA FROM SERVER


    /// <summary>
    /// Handle Data from SERVER
    /// </summary>
    IEnumerator HandleDataServer(ProtocolObject packet)
    {
        ServiceTransportPacket sv = (ServiceTransportPacket)packet;
        // The payload is decoded as UTF-8 and parsed as JSON. Malformed JSON throws from
        // JObject.Parse before any handler runs.
        string evt = Encoding.UTF8.GetString(sv.servicedata);
        JObject recvObj = JObject.Parse(evt);
        HandleEventService(recvObj);
        // Because this is an iterator, none of the body runs until the caller advances the
        // enumerator. The single yield ends it after one step.
        yield return null;
    }

    /// <summary>
    ///  Handle Event Service
    /// </summary>
    void HandleEventService(JObject recvObj)
    {
        // A message without "evt" gives a null token and throws NullReferenceException. Unknown
        // values are ignored.
        switch (recvObj["evt"].ToString())
        {
            case "ivp":
                HandleInvite(recvObj);
                break;
            case "uvip":
                HandleUpVip(recvObj);
                break;
            default:
                break;
        }
    }

    /// <summary>
    ///  Handle Data Game.
    /// </summary>
    IEnumerator HandleGameData(global::Styx.ProtocolObject packet)
    {
        GameTransportPacket sv = (GameTransportPacket)packet;
        string evt = Encoding.UTF8.GetString(sv.gamedata);
        JObject recvObj = JObject.Parse(evt);
        _HandleData(recvObj);
        yield return null;
    }

    void _HandleData(JObject recvObj)
    {
        // The same "evt" key selects the handler. The full message is logged before dispatch.
        string eVENT_CMD = recvObj["evt"].ToString();
        Logger.LogMessage("Evt "+ recvObj.ToString());

        switch (eVENT_CMD)
        {
            // "0" and "rjtable" are matched and dropped here, so they never reach HandleGame.
            case "0":

                break;
            case "am":
                Logger.LogMessage("Nhan tien thoi");
                HandleAutomatic(recvObj);
                break;
            // Both "ctable" and "stable" carry a full seat list and go to the same handler.
            case "ctable":
			case "stable":
                HandleChoiMoiTao(recvObj);
                break;
            case "vtable":
                HandleBanDangChoi(recvObj);
                break;
            case "ltable":
                HandleRemoveUserLeave(recvObj);
                break;
            case "jtable":
                HandleUserOutGame(recvObj);
                break;
            case "rtable":
                HandleUserReady(recvObj);
                break;
            case "cctable":
                HandleUserReadyPart(recvObj);
                break;
            case "finish":
                HandleKetThucGame(recvObj);
                break;
            case "chattable":
                HandleChat(recvObj);
                break;
            case "setting":
                HandleSetting(recvObj);
                break;
            case "rjtable":

                break;
            default:
                // Every other value falls through to HandleGame, which ignores anything it does
                // not know.
                HandleGame(recvObj);
                break;
        }
    }

    void HandleGame(JObject recvObj)
    {
        switch (recvObj["evt"].ToString())
        {

            case "lc":
                HandleChiaBai(recvObj);
                break;
            case "bm":
                HandleDatCuoc(recvObj);
                break;
            case "bd":
                HandleBoBai(recvObj);
                break;
            case "cc":
                HandleAddCuoc(recvObj);
                break;
            default:
                break;
        }
    }


    void HandleChiaBai(JObject recvObj)
    {
        // "Arr" is turned back into text and reparsed, then each element goes through int.Parse.
        // Example: Arr [12,5,40] gives mCards {12,5,40}.
        JArray cardArray = JArray.Parse(recvObj["Arr"].ToString());
        int[] mCards = new int[cardArray.Count];
        for (int i = 0; i < mCards.Length; i++)
        {
            mCards[i] = int.Parse(cardArray[i].ToString());
        }
        string dealer = recvObj["Dealer"].ToString();
        View.OnUpdateView("HandleChiaBai", mCards, dealer);
    }

    void HandleDatCuoc(JObject recvObj)
    {
        string dealer = recvObj["N"].ToString();
        string dealer1 = recvObj["NN"].ToString();
        // AG and TotalAG use int.Parse, so values beyond Int32 range throw OverflowException. This
        // handler has no try block.
        int betCount = int.Parse(recvObj["AG"].ToString());
        int Money = int.Parse(recvObj["TotalAG"].ToString());

        View.OnUpdateView("HandleDatCuoc", dealer, dealer1, betCount, Money);
    }

    void HandleBoBai(JObject recvObj)
    {
        string dealer = recvObj["N"].ToString();
        string dealer1 = recvObj["NN"].ToString();
        int betCount = int.Parse(recvObj["AG"].ToString());
        int Money = int.Parse(recvObj["TotalAG"].ToString());

        // Reads the same four fields and raises the same "HandleDatCuoc" view event as
        // HandleDatCuoc, so the view receives "bd" and "bm" under one event name.
        View.OnUpdateView("HandleDatCuoc", dealer, dealer1, betCount, Money);
    }

    void HandleAddCuoc(JObject recvObj)
    {
        // Each element of "data" is parsed as an int in order and passed on as a List<int>.
        JArray cardArray = JArray.Parse(recvObj["data"].ToString());
        List<int> ArrCards = new List<int>();
        foreach (JToken i in cardArray)
        {
            ArrCards.Add(int.Parse(i.ToString()));
        }
        View.OnUpdateView("HandleLatBaiLen", ArrCards);
    }

    void HandleKetThucGame(JObject recvObj)
    {
        // Each entry needs N, M, AG and ArrCard. A missing or non-numeric field in any entry
        // throws before the view is told and before the counters below change.
        JArray jArray = JArray.Parse(recvObj["data"].ToString());
        List<TableStateData> users = new List<TableStateData>();
        for (int i = 0; i < jArray.Count; i++)
        {
            string name = jArray[i]["N"].ToString();
            string m = jArray[i]["M"].ToString();
            string AG = jArray[i]["AG"].ToString();
            JArray cardArray = JArray.Parse(jArray[i]["ArrCard"].ToString());

            int[] mCards = new int[cardArray.Count];
            for (int j = 0; j < cardArray.Count; j++)
            {
                mCards[j] = int.Parse(cardArray[j].ToString());
            }

            TableStateData user = new TableStateData();
            user.Name = name;
            // M is parsed into MoneyChange and AG into Money. Both use long.Parse, so a non-numeric
            // value throws and no result is shown.
            user.MoneyChange = long.Parse(m);
            user.Money = long.Parse(AG);
            
            user.Cards = mCards;
            users.Add(user);
        }
        View.OnUpdateView("KetThucGameRoiGameMoiThoi", users);
        // The game counters change only when Vip is zero or below. NumGamesXD is reset to 0
        // each time NumGames is incremented.
        if(GameBootstrap.PrefsStore.Vip <= 0)
        {
            GameControl.instance.NumGames++;
            GameControl.instance.NumGamesXD = 0;
        }
    }

    void HandleUserReady(JObject recvObj)
    {
        string name = recvObj["Name"].ToString();
        View.OnUpdateView("HandleNguoiChoiSanSang", name);
    }

    void HandleAutomatic(JObject recvObj)
    {
        try
        {
            // Any parse failure is caught and logged, so a malformed "am" message is dropped
            // without a view update.
            string name = recvObj["N"].ToString();
            long blance = long.Parse(recvObj["M"].ToString());
            View.OnUpdateView("NhanTienTuSV", name, blance);
        }
        catch (Exception ex)
        {
            Logger.LogException(ex);
        }
    }

    void HandleUserReadyPart(JObject recvObj)
    {
        string name = recvObj["Name"].ToString();
        View.OnUpdateView("HandleChuyenChuBan", name);
    }

    void HandleChat(JObject recvObj)
    {
        try
        {
            // Only a string that is empty or null after ToString maps to string.Empty, so each
            // value is in effect just the token text. A missing key throws NullReferenceException,
            // and the empty catch drops the whole message without logging.
            string fromName = string.IsNullOrEmpty(recvObj["Name"].ToString()) ? string.Empty : recvObj["Name"].ToString();
            string toName = string.IsNullOrEmpty(recvObj["NName"].ToString()) ? string.Empty : recvObj["NName"].ToString();
            string chatData = string.IsNullOrEmpty(recvObj["Data"].ToString()) ? string.Empty : recvObj["Data"].ToString();
            string type = string.IsNullOrEmpty(recvObj["T"].ToString()) ? string.Empty : recvObj["T"].ToString();

            View.OnUpdateView("HandleChatTrongGame", fromName, toName, chatData, type);
        }
        catch (Exception)
        {
        }
    }

    void HandleUserOutGame(JObject recvObj)
    {
        // Handles "jtable" by building a single seat from "data" and sending it as
        // "HandleNguoiChoiKhacVaoBan". IsMaster is always false here, and parse errors are not
        // caught.
        JObject data = JObject.Parse(recvObj["data"].ToString());
        TableStateData userOut = new TableStateData();
        userOut.Name = data["N"].ToString();
        userOut.Avatar = data["Av"].ToString();
        userOut.FacebookId = data["FId"].ToString();
        userOut.Money = long.Parse(data["AG"].ToString());
        userOut.Vip = int.Parse(data["VIP"].ToString());
        userOut.IsReady = bool.Parse(data["isStart"].ToString());
        userOut.IsMaster = false;

        View.OnUpdateView("HandleNguoiChoiKhacVaoBan", userOut);
    }

    void HandleChoiMoiTao(JObject recvObj)
    {
        // "data" is parsed outside the try block, so a missing or malformed "data" throws out of
        // the handler. Errors in the fields below are caught and logged.
        JObject data = JObject.Parse(recvObj["data"].ToString());
        try
        {
            long blance = long.Parse(data["M"].ToString());
            int roomid = int.Parse(data["Id"].ToString());
            JArray array = JArray.Parse(data["ArrP"].ToString());

            List<TableStateData> users = new List<TableStateData>();
            for (int i = 0; i < array.Count; i++)
            {
                TableStateData user = new TableStateData();
                user.Name = array[i]["N"].ToString();
                user.Avatar = array[i]["Av"].ToString();
                user.FacebookId = array[i]["FId"].ToString();
                user.Money = long.Parse(array[i]["AG"].ToString());
                user.Vip = int.Parse(array[i]["VIP"].ToString());
                user.IsReady = bool.Parse(array[i]["isStart"].ToString());
                user.IsMaster = false;
                // The first entry of ArrP is marked as master. The view receives it with IsMaster
                // set, while every other seat is not.
                if (i == 0)
                {
                    user.IsMaster = true;
                }
                users.Add(user);
            }

            // Each stored name is compared with every seat using an exact, case-sensitive Equals,
            // and matching seats are removed. The list is then cleared, so names affect only this
            // snapshot. Example: seats [A (master), B, C] with leftPlayerNames ["B"] leave [A, C].
            if (leftPlayerNames.Count > 0)
            {
                for (int i = 0; i < leftPlayerNames.Count; i++)
                {
                    for (int j = 0; j < users.Count; j++)
                    {
                        TableStateData us = users[j];
                        if (us.Name.Equals(leftPlayerNames[i]))
                        {
                            users.Remove(us);
                        }
                    }
                }
                leftPlayerNames.Clear();
            }
            // The table ID and M value reach the view before the seat list.
            View.OnUpdateView("HandleUpdateIDtable", roomid, blance);
            View.OnUpdateView("HandleVaoBanBinhThuong", users);
        }
        catch (Exception ex)
        {
            Logger.LogException(ex);
        }
    }

    void HandleBanDangChoi(JObject recvObj)
    {
        JObject data = JObject.Parse(recvObj["data"].ToString());
        Logger.LogMessage("VaoBanDangDanh " + recvObj);

        try
        {
            long blance = long.Parse(data["M"].ToString());
            int roomid = int.Parse(data["Id"].ToString());
            JArray arrPlayers = JArray.Parse(data["ArrP"].ToString());

            List<TableStateData> users = new List<TableStateData>();
            for (int i = 0; i < arrPlayers.Count; i++)
            {
                TableStateData user = new TableStateData();
                user.Name = arrPlayers[i]["N"].ToString();
                user.Avatar = arrPlayers[i]["Av"].ToString();
                user.Money = long.Parse(arrPlayers[i]["AG"].ToString());
                user.Vip = int.Parse(arrPlayers[i]["VIP"].ToString());
                user.IsReady = bool.Parse(arrPlayers[i]["isStart"].ToString());
                // AGC is read only in this handler and becomes BetAmount through int.Parse.
                user.BetAmount = int.Parse(arrPlayers[i]["AGC"].ToString());
                user.FacebookId = arrPlayers[i]["FId"].ToString();
                user.IsMaster = false;
                if (i == 0)
                {
                    user.IsMaster = true;
                }
                users.Add(user);
            }

            // When the server lists fewer than 9 players, the local player is appended from
            // PrefsStore as a seat that is neither ready nor master, with no FacebookId. Example:
            // 3 entries give 4 seats with the local player last. With 9 or more entries, no local
            // seat is added.
            if (arrPlayers.Count < 9)
            {
                TableStateData user = new TableStateData();
                user.Name = GameBootstrap.PrefsStore.PlayerName;
                user.Avatar = GameBootstrap.PrefsStore.AvatarId;
                user.Money = GameBootstrap.PrefsStore.ChipBalance;
                // PrefsStore.Vip is the value the view receives as Vip for the local player.
                // HandleKetThucGame checks the same field.
                user.Vip = GameBootstrap.PrefsStore.Vip;
                user.IsReady = false;
                user.IsMaster = false;
                users.Add(user);
            }

            // Applies the same leftPlayerNames filtering and clearing as HandleChoiMoiTao.
            if (leftPlayerNames.Count > 0)
            {
                for (int i = 0; i < leftPlayerNames.Count; i++)
                {
                    for (int j = 0; j < users.Count; j++)
                    {
                        TableStateData us = users[j];
                        if (us.Name.Equals(leftPlayerNames[i]))
                        {
                            users.Remove(us);
                        }
                    }
                }
                leftPlayerNames.Clear();
            }
            View.OnUpdateView("HandleUpdateIDtable", roomid, blance);
            View.OnUpdateView("HandleVaoBanDangDanh", users);
        }
        catch (Exception ex)
        {
            Logger.LogException(ex);
        }
    }

    void HandleRemoveUserLeave(JObject recvObj)
    {
        String Name = recvObj["Name"].ToString();
        // The name is held here until the next snapshot, so a seat list that still contains it can
        // have it removed.
        leftPlayerNames.Add(Name);
        // "LeaveTable" carries a player name here. HandleLeaveResponse raises the same event with
        // a table ID string.
        View.OnUpdateView("LeaveTable", Name);
    }

    void HandleUpVip(JObject recvObj)
    {
        // AG is added to the stored balance, not written over it. Example: ChipBalance 1000 and AG
        // 500 give 1500, and the view gets "NhanTienTuSV" with the increment 500, followed by
        // "ShowUpVip".
        long AG = long.Parse(recvObj["AG"].ToString());
        GameBootstrap.PrefsStore.ChipBalance = GameBootstrap.PrefsStore.ChipBalance + AG;
        View.OnUpdateView("NhanTienTuSV", GameBootstrap.PrefsStore.PlayerName, AG);
        View.OnUpdateView("ShowUpVip");
    }

    void HandleInvite(JObject recvObj)
    {
        var Arr = JArray.Parse(recvObj["data"].ToString());
        // The array is sized to the length of "data", so an empty list still sends an empty array
        // to the view. Each element is reparsed as an object with keys Id, N, AG and V.
        UserSummary[] arrInvites = new UserSummary[Arr.Count];
        for (int i = 0; i < Arr.Count; i++)
        {
            var jobj = JObject.Parse(Arr[i].ToString());
            arrInvites[i] = new UserSummary();
            arrInvites[i].Id = int.Parse(jobj["Id"].ToString());
            arrInvites[i].Name = jobj["N"].ToString();
            arrInvites[i].Balance = long.Parse(jobj["AG"].ToString());

            arrInvites[i].Vip = int.Parse(jobj["V"].ToString());
        }
        View.OnUpdateView("HandleInvite", arrInvites);
    }

    void HandleSetting(JObject recvObj)
    {
        JObject data = JObject.Parse(recvObj["data"].ToString());
        // Only M is passed to the view, as the new minimum bet in "ChangeBetTable".
        long minBet = long.Parse(data["M"].ToString());
        long AGC = long.Parse(data["AG"].ToString());
        View.OnUpdateView("ChangeBetTable", minBet);
    }
    #endregion

    #region HANDDLE DATA DISCONNECT
    /// <summary>
    /// Handle leave table response.</summary>
    IEnumerator HandleLeaveResponse(ProtocolObject packet)
    {
        Logger.LogMessage("leave package:" + packet.ToString());
        LeaveResponsePacket evt = (LeaveResponsePacket)packet;
        string TableIDm = evt.tableid.ToString();
        // Replies with any other status are only logged, and the view is not told.
        if (evt.status == ResponseStatus.OK)
        {
            View.OnUpdateView("LeaveTable", TableIDm);
        }
        yield return null;
    }

    #endregion

}
