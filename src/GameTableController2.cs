/*
 * Runs one card-table screen by linking the table server connection on GameControl.instance.cubeia
 * to the view. StartController registers three listeners: snapshot packets go to the service
 * handler, create-table packets go to the game push handler, and table packets go to the leave
 * handler. It then fills the shared bet ladder and sends the view four bet choices. View events
 * build small JSON objects keyed by "evt" and send them over the game or service transport.
 * Incoming payloads are decoded as UTF-8 JSON, routed by their "evt" value and forwarded to the
 * view through OnUpdateView string keys. State shared with other code lives in
 * GameConfig.betLevels, GameConfig.tableId and GameBootstrap.PrefsStore.
 */
using UnityEngine;
using System.Collections;
using Newtonsoft.Json.Linq;
using Us.Mobile.CoreBase;
using Us.Mobile.CoreBase.Controller;
using System.Collections.Generic;
using com.cubeia.firebase.io.protocol;
using Enums = com.cubeia.firebase.io.protocol.Enums;
using Facebook.Unity;
using Styx;

public class GameTableController2 : Us.Mobile.CoreBase.Controller.BaseAppController
{

    private static Dictionary<string, int> dicAvatar;

    public GameTableController2(Interface.IView iView) : base(iView)
    {

    }

    public override void StartController()
    {
        base.StartController();
        // The three listeners are registered before the bet setup runs, so any packet that arrives
        // afterwards is routed through this controller's handlers.
        var serviceListener = new Listener.DataListener(HandleServiceMessage);
        GameControl.instance.cubeia.SetSnapshotListener(serviceListener);

        var listener = new Listener.DataListener(HandlePushMessage);
        GameControl.instance.cubeia.SetCreateTableListener(listener);

        var leaveTableResponse = new Listener.DataListener(HandleLeaveTableResponse);
        GameControl.instance.cubeia.SetTableListener(leaveTableResponse);

        SetInitMalcai();

    }

    private void SetInitMalcai()
    {
        // The list is shared and kept between tables, so it is filled afresh. The later code relies
        // on these levels staying in ascending order.
        GameConfig.betLevels.Clear();
        GameConfig.betLevels.Add(100);
        GameConfig.betLevels.Add(500);
        GameConfig.betLevels.Add(1000);
        GameConfig.betLevels.Add(5000);
        GameConfig.betLevels.Add(10000);
        GameConfig.betLevels.Add(50000);
        GameConfig.betLevels.Add(100000);
        GameConfig.betLevels.Add(500000);
        GameConfig.betLevels.Add(1000000);
        GameConfig.betLevels.Add(5000000);
        GameConfig.betLevels.Add(10000000);
        GameConfig.betLevels.Add(50000000);
        GameConfig.betLevels.Add(100000000);
        GameConfig.betLevels.Add(500000000);

        // The choices depend on the cached chip balance at this moment; a later balance change
        // does not resend them.
        List<long> list = GetListInfoMucCuoc();
        this.View.OnUpdateView("HandleSetMucCuoc", list);
    }

    /// <summary>
    /// Finds the first bet level at or above the chip balance. From index 4 up, it returns the four
    /// levels below that one, highest first. Example: a balance of 7000 first meets 10000 at index
    /// 4, giving 5000, 1000, 500, 100. A balance equal to a level, such as 10000, also stops at
    /// index 4, so that level itself is left out. If the hit is below index 4, for example a
    /// balance of 2000 meeting 5000 at index 3, it returns the first four levels in ascending
    /// order. A balance above 500000000 matches nothing and returns an empty list.
    /// </summary>
    private List<long> GetListInfoMucCuoc()
    {
        long moneyX1 = GameBootstrap.PrefsStore.ChipBalance;

        List<long> listX1 = new List<long>();

        for (int i = 0; i < GameConfig.betLevels.Count; i++)
        {
            if (GameConfig.betLevels[i] >= moneyX1)
            {
                if (i >= 4)
                {
                    listX1.Add(GameConfig.betLevels[i - 1]);
                    listX1.Add(GameConfig.betLevels[i - 2]);
                    listX1.Add(GameConfig.betLevels[i - 3]);
                    listX1.Add(GameConfig.betLevels[i - 4]);
                    break;
                }
                else
                {
                    for (int j = 0; j < 4; j++)
                    {
                        listX1.Add(GameConfig.betLevels[j]);
                    }
                    break;
                }
            }
        }


        return listX1;
    }


    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void LeaveTableRequest(params object[] args)
    {
        LeaveRequestPacket pk = new LeaveRequestPacket();
        // The table id is taken from GameConfig.tableId, so that value must hold the current
        // table when leave is requested.
        pk.tableid = GameConfig.tableId;
        GameControl.instance.cubeia.SendPacket(pk);
    }


    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void SendLamCai(params object[] args)
    {

        JObject jo = new JObject();
        jo["evt"] = "dealer";

        GameControl.instance.cubeia.SendGameTransport(jo);
    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void UpVipRequest(params object[] args)
    {
        JObject jo = new JObject();
        // This goes over the service transport, not the game transport, so the reply arrives
        // through HandleServiceMessage and is routed by its "uvip" event.
        jo["evt"] = "uvip";
        jo["vip"] = 1;
        GameControl.instance.cubeia.SendServiceTransport(jo);
        Logger.LogMessage("UP VIP: " + jo);
    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void SendHuyCai(params object[] args)
    {

        JObject jo = new JObject();
        jo["evt"] = "canceldealer";

        GameControl.instance.cubeia.SendGameTransport(jo);
    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void DatCuaCuocRequest(params object[] args)
    {
        // The casts unbox args, so the view must pass exactly a boxed long and a boxed int; any
        // other boxed type throws InvalidCastException.
        long moneycuoc = (long)args[0];
        int cuaCuoc = (int)args[1];



        JObject jo = new JObject();

        // A bet above the cached chip balance is dropped; PlaceBet hands on none, so no view flag is left set.
        if (moneycuoc <= GameBootstrap.PrefsStore.ChipBalance)
        {
            // The server echoes a bet back as evt "bet", which HandleDatCuaCuoc parses from the M
            // and Num fields.
            jo["evt"] = "bet";
            jo["M"] = moneycuoc;
            jo["N"] = cuaCuoc;

            GameControl.instance.cubeia.SendGameTransport(jo);
        }

    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void HuyCuocRequest(params object[] args)
    {
        JObject jo = new JObject();
        jo["evt"] = "unbet";
        // The cancel request always carries an N of 0 and ignores any arguments from the view.
        jo["N"] = 0;
        GameControl.instance.cubeia.SendGameTransport(jo);

    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    private void DatCuocX2VaLaiRequest(params object[] args)
    {
        // Both lists are indexed together, so listtien must hold at least as many entries as
        // listNgay.
        List<int> listNgay = (List<int>)args[0];
        List<long> listtien = (List<long>)args[1];

        string strTien = string.Empty, strNumber = string.Empty;
        // Joins the doors as 1-based numbers and the amounts on ";". Example: doors [0,2] with
        // amounts [100,500] send N "1;3" and M "100;500". Empty lists send two empty strings.
        for (int i = 0; i < listNgay.Count; i++)
        {
            strNumber += (listNgay[i] + 1);
            strTien += listtien[i];
            if (i != listNgay.Count - 1)
            {
                strNumber += ";";
                strTien += ";";
            }
        }

        JObject jo = new JObject();
        jo["evt"] = "bet";
        jo["M"] = strTien;
        jo["N"] = strNumber;

        GameControl.instance.cubeia.SendGameTransport(jo);
    }

    /// <summary>
    /// Each listener coroutine does all of its work synchronously and then yields once.
    /// </summary>
    private IEnumerator HandleServiceMessage(ProtocolObject obj)
    {
        ServiceTransportPacket gamePacket = (ServiceTransportPacket)obj;
        string data = System.Text.Encoding.UTF8.GetString(gamePacket.servicedata);
        JObject jo = JObject.Parse(data);
        HandleServiceResponse(jo);
        yield return null;
    }

    private void HandleServiceResponse(JObject jo)
    {
        // A missing "evt" property makes the indexer return null, so ToString throws before the
        // switch. Unknown events are ignored.
        string evt = jo["evt"].ToString();
        switch (evt)
        {
            case "ivp":
                HandleInvite(jo);
                break;
            case "uvip":
                HandleUpVipResponse(jo);
                break;
            default:
                break;
        }
    }

    private IEnumerator HandleLeaveTableResponse(ProtocolObject obj)
    {
        LeaveResponsePacket leavePacket = (LeaveResponsePacket)obj;
        string tableId = leavePacket.tableid.ToString();
        // Only an OK status reaches the view. Any other status is dropped without logging.
        if (leavePacket.status == Enums.ResponseStatus.OK)
        {
            // The "LeaveTable" key is also used by NguoiChoiLeftBan, which passes a player name
            // here instead of a table id.
            this.View.OnUpdateView("LeaveTable", tableId);
        }
        yield return null;
    }

    private IEnumerator HandlePushMessage(ProtocolObject obj)
    {
        var gamePacket = (GameTransportPacket)obj;
        var result = System.Text.Encoding.UTF8.GetString(gamePacket.gamedata);
        JObject jo = JObject.Parse(result);

        CutandShow(jo);
        yield return null;
    }

    private void CutandShow(JObject jo)
    {
        // Every push is logged in full before it is dispatched. Events not listed here fall
        // through to HandleInGameResponse, which logs any event it does not know.
        string nameService = jo["evt"].ToString();
        Logger.LogMessage("=-=-==   " + nameService + ":   " + jo.ToString());
        switch (nameService)
        {
            case "0":
                break;
            case "ctable":
            case "stable":
                VaoBanThanhCong(jo);
                break;
            case "vtable":
                VaoBanKhac(jo);
                break;
            case "ltable":
                NguoiChoiLeftBan(jo);
                break;
            case "jtable":
                NguoiChoiKhacVaoBan(jo);
                break;
            case "chattable":
                ChatTrongGame(jo);
                break;
            case "am":
                NhanTienTuSV(jo);
                break;
            case "setting":
                ChangeBetTable(jo);
                break;
            default:
                HandleInGameResponse(jo);
                break;
        }
    }

    private void VaoBanThanhCong(JObject jo)
    {
        // Turning "data" into text and parsing it again accepts either a nested JSON object or a
        // string that holds JSON, because a string token's ToString yields its raw content.
        JObject jodata = JObject.Parse(jo["data"].ToString());


        // A bad or missing field is only logged and sends neither view update. When parsing
        // succeeds, the table info always reaches the view before the player list.
        try
        {
            long unitbet = long.Parse(jodata["M"].ToString());

            int idTable = int.Parse(jodata["Id"].ToString());
            int stateGame = int.Parse(jodata["S"].ToString());
            int stateTime = int.Parse(jodata["T"].ToString());


            JArray ArP = JArray.Parse(jodata["ArrP"].ToString());
            List<TableStateData> listPlayer = new List<TableStateData>();
            // Each player record needs all six fields: N, Av, FId, AG, VIP and isStart. isStart
            // must parse as a boolean text such as "true" or "false".
            for (int i = 0; i < ArP.Count; i++)
            {
                TableStateData playerDataMode = new TableStateData();
                playerDataMode.Name = ArP[i]["N"].ToString();
                playerDataMode.Avatar = ArP[i]["Av"].ToString();
                playerDataMode.FacebookId = ArP[i]["FId"].ToString();
                playerDataMode.Money = long.Parse(ArP[i]["AG"].ToString());
                playerDataMode.Vip = int.Parse(ArP[i]["VIP"].ToString());
                playerDataMode.IsReady = bool.Parse(ArP[i]["isStart"].ToString());
                listPlayer.Add(playerDataMode);
            }

            this.View.OnUpdateView("SetInfoTable", idTable, unitbet, stateGame, stateTime);
            this.View.OnUpdateView("HandleVaoBanBinhThuong", listPlayer);
        }
        catch (System.Exception e)
        {
            Logger.LogException(e);
        }

    }

    private void VaoBanKhac(JObject jo)
    {
        JObject jodata = JObject.Parse(jo["data"].ToString());


        Logger.LogMessage("Vao ban dang danh " + jo);
    }

    private void NguoiChoiLeftBan(JObject jo)
    {
        string name = jo["Name"].ToString();
        this.View.OnUpdateView("LeaveTable", name);
    }

    private void NguoiChoiKhacVaoBan(JObject jo)
    {
        // This handler has no try block, so a malformed join message throws out to the listener
        // coroutine.
        JObject jodata = JObject.Parse(jo["data"].ToString());


        TableStateData playermodel = new TableStateData();
        playermodel.Name = jodata["N"].ToString();
        playermodel.Avatar = jodata["Av"].ToString();
        playermodel.FacebookId = jodata["FId"].ToString();
        playermodel.Money = long.Parse(jodata["AG"].ToString());
        playermodel.Vip = int.Parse(jodata["VIP"].ToString());
        playermodel.IsReady = bool.Parse(jodata["isStart"].ToString());
        // A player who joins mid-table is always marked as not the master.
        playermodel.IsMaster = false;
        this.View.OnUpdateView("HandleNguoiChoiKhacVaoBan", playermodel);
    }

    private void ChatTrongGame(JObject jo)
    {
        Logger.LogMessage(jo.ToString());
        // A missing Name, NName, Data or T field throws. The empty catch then drops the whole chat
        // line without logging it.
        try
        {
            string userName = (string.IsNullOrEmpty(jo["Name"].ToString())) ? string.Empty : jo["Name"].ToString();
            string userNickName = (string.IsNullOrEmpty(jo["NName"].ToString())) ? string.Empty : jo["NName"].ToString();
            string txtChat = (string.IsNullOrEmpty(jo["Data"].ToString())) ? string.Empty : jo["Data"].ToString();
            string typechat = (string.IsNullOrEmpty(jo["T"].ToString())) ? string.Empty : jo["T"].ToString();
            this.View.OnUpdateView("HandleChatTrongGame", userName, userNickName, txtChat, typechat);

        }
        catch (System.Exception)
        {
        }

    }

    private void HandleInGameResponse(JObject jo)
    {
        string nameService = jo["evt"].ToString();
        switch (nameService)
        {
            case "startgame":

                HandleBatDauChoi();

                break;
            case "dealer":

                HandleNhanLamCai(jo);

                break;
            case "canceldealer":

                HandleHuyLamCai(jo);

                break;
            case "bet":

                HandleDatCuaCuoc(jo);

                break;
            case "unbet":

                HandleHuyCuoc(jo);
                break;
            case "finish":

                HandleKetQuaTrangThai(jo);
                break;
            default:
                Logger.LogMessage("Case chua su dung " + jo.ToString());
                break;
        }
    }
    

    private void HandleBatDauChoi()
    {
        this.View.OnUpdateView("HandleBatDauChoi");
    }

    private void HandleNhanLamCai(JObject jo)
    {
        // The dealer payload is forwarded to the view as raw text, without parsing.
        string intIDLC = jo["data"].ToString();
        this.View.OnUpdateView("HandleSetDuaLamCai", intIDLC);
    }

    private void HandleHuyLamCai(JObject jo)
    {
        this.View.OnUpdateView("HandleHuyLamCai");
    }

    private void HandleDatCuaCuoc(JObject jo)
    {
        string userIdBet = jo["N"].ToString();

        // Appending ";" makes a single value and a list parse the same way. Empty pieces are
        // skipped, so "100;500" becomes [100,500] and Num "1;3" becomes the 0-based doors [0,2],
        // which reverses the +1 applied in DatCuocX2VaLaiRequest.
        string sttmoney = jo["M"].ToString() + ";";
        string sttCua = jo["Num"].ToString() + ";";
        string[] listMoneyCua = sttmoney.Trim().Split(';');
        List<long> listintMoneyCua = new List<long>();
        for (int i = 0; i < listMoneyCua.Length; i++)
        {
            if (!string.IsNullOrEmpty(listMoneyCua[i]))
            {
                listintMoneyCua.Add(long.Parse(listMoneyCua[i]));
            }
        }
        string[] listTypeCua = sttCua.Trim().Split(';');
        List<int> listIntCua = new List<int>();
        for (int i = 0; i < listTypeCua.Length; i++)
        {
            if (!string.IsNullOrEmpty(listTypeCua[i]))
            {
                listIntCua.Add(int.Parse(listTypeCua[i]) - 1);
            }
        }

        // Every bet echoed from the server is reported to the view with this flag false.
        bool isX2 = false;

        this.View.OnUpdateView("HandleDatCuaCuoc", listintMoneyCua.ToArray(), userIdBet, listIntCua.ToArray(), isX2);
    }

    private void HandleHuyCuoc(JObject jo)
    {
        // N is passed through as a user id string, so the view decides whose bets to clear.
        string userId = jo["N"].ToString();
        this.View.OnUpdateView("HandleHuyCuoc", userId);
    }

    private void HandleKetQuaTrangThai(JObject jo)
    {
        Logger.LogMessage("serviceData     " + jo.ToString());
        JArray dataInfo = JArray.Parse(jo["data"].ToString());

        List<TableStateData> listResultJObject = new List<TableStateData>();

        for (int i = 0; i < dataInfo.Count; i++)
        {
            TableStateData playerDataMode = new TableStateData();
            playerDataMode.Name = dataInfo[i]["N"].ToString();
            playerDataMode.Money = long.Parse(dataInfo[i]["AG"].ToString());
            playerDataMode.MoneyChange = long.Parse(dataInfo[i]["M"].ToString());

            // These splits keep empty pieces, so a trailing ";" leaves an empty last entry in
            // Names or Tags.
            playerDataMode.Names = dataInfo[i]["NW"].ToString().Trim().Split(';');
            playerDataMode.Tags = dataInfo[i]["MW"].ToString().Trim().Split(';');

            listResultJObject.Add(playerDataMode);
        }
        // The result string is forwarded unparsed together with the per-player list.
        string strresult = jo["result"].ToString();

        this.View.OnUpdateView("HandleKetThucGame", listResultJObject, strresult);
    }

    private void NhanTienTuSV(JObject jo)
    {
        try
        {
            string userID = jo["N"].ToString();
            // A missing field or a non-numeric M is logged and the view is not updated.
            long money = long.Parse(jo["M"].ToString());

            this.View.OnUpdateView("NhanTienTuSV", userID, money);
        }
        catch (System.Exception e)
        {
            Logger.LogException(e);
        }
    }



    private void HandleInvite(JObject jo)
    {
        JArray jdata = JArray.Parse(jo["data"].ToString());

        // The array is sized to the server list, and each member is parsed again from its own JSON
        // text.
        UserSummary[] listInvite = new UserSummary[jdata.Count];


        for (int i = 0; i < jdata.Count; i++)
        {
            JObject jomember = JObject.Parse(jdata[i].ToString());

            listInvite[i] = new UserSummary();
            // Each member needs Id, N, AG and V. Any missing or non-numeric field throws, and no
            // try block here stops it.
            listInvite[i].Id = int.Parse(jomember["Id"].ToString());
            listInvite[i].Name = jomember["N"].ToString();
            listInvite[i].Balance = long.Parse(jomember["AG"].ToString());
            listInvite[i].Vip = int.Parse(jomember["V"].ToString());
        }

        this.View.OnUpdateView("HandleInvite", new object[] { listInvite });

    }

    private void HandleUpVipResponse(JObject jo)
    {
        long addmoney = long.Parse(jo["AG"].ToString());
        // Raising the cached balance also changes the limit checked in DatCuaCuocRequest and the
        // choices computed by GetListInfoMucCuoc.
        GameBootstrap.PrefsStore.ChipBalance += addmoney;
        GameBootstrap.PrefsStore.Vip = 1;
        // The upgrade bonus reuses the "NhanTienTuSV" view key with the local player's name, so
        // the view shows it the same way as a money update from the server.
        this.View.OnUpdateView("NhanTienTuSV", GameBootstrap.PrefsStore.PlayerName, addmoney);
        this.View.OnUpdateView("ShowUpVip");
    }


    private void ChangeBetTable(JObject jo)
    {
        JObject jodata = JObject.Parse(jo["data"].ToString());
        long minBet = long.Parse(jodata["M"].ToString());
        long maxBet = long.Parse(jodata["AG"].ToString());
        // Only the M value from the setting payload is sent to the view as the new table bet.
        this.View.OnUpdateView("ChangeBetTable", minBet);
    }
}
