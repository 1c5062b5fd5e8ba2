/*
 * Runs the lobby's traffic with the game server. View events become JSON service-transport
 * messages or join packets. Replies come back through two listeners set up in StartController:
 * OnRoomData decodes each message and dispatches on its "evt" field to helpers that parse the
 * payload and push results to the view or to whichever screen singletons are open. The shared
 * playnowRequest flag links SendPlayNowRequest to OnJoinResponse, so a failed join retries a
 * play-now search once. A successful join removes both listeners and hands control to the casino
 * loader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.cubeia.firebase.io.protocol;
using com.cubeia.firebase.io.protocol.Enums;
using Newtonsoft.Json.Linq;
using Us.Mobile.CoreBase;
using Us.Mobile.CoreBase.Controller;


public class LobbyController2 : BaseAppController
{    
    #region private
    #endregion

    #region public
    #endregion
    #region delegate_event
    #endregion

    #region override
    public LobbyController2(Interface.IView View)
        : base(View)
    {

    }
    /// <summary>
    /// Registers the two response handlers on the shared connection. Until a join succeeds and
    /// OnJoinResponse clears them, every routed packet goes to this controller.
    /// </summary>
    public override void StartController()
    {
        base.StartController();

        // OnRoomData is installed as the leave listener. It therefore receives the
        // service-transport replies to every JSON request sent from this class.
        Listener.DataListener lo9 = new Listener.DataListener(new Listener.HandleResponse(OnRoomData));
        GameControl.instance.cubeia.SetLeaveListener(lo9);

        // OnJoinResponse is installed as the ping listener and handles the reply to the
        // JoinRequestPacket built in SearchTableIdRequest.
        Listener.DataListener lo12 = new Listener.DataListener(new Listener.HandleResponse(OnJoinResponse));
        GameControl.instance.cubeia.SetPingListener(lo12);
    }
    #endregion
    #region Handle UI
    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    void SendSelectGame(params object[] args)
    {
        // int.Parse throws if the stored game id is empty or not numeric, and then no request is
        // sent.
        int id = int.Parse(GameBootstrap.PrefsStore.CurrentGameId);

        JObject data = new JObject();

        data["evt"] = "selectROnly";

        GameControl.instance.cubeia.SendServiceTransport(data);

        Logger.LogMessage(data.ToString(), null);
    }
    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    void SendSelectBetRequest(params object[] args)
    {
        // args[0] must be a RewardData, usually one of the items LoadListBet stored in
        // GameControl.instance.lItemBet; any other type throws InvalidCastException.
        RewardData tbet = (RewardData)args[0];

        CubeiaRoomController(tbet);
    }
    /// <summary>
    /// Sends a "playnow" request for one bet level. D and S come from global GameConfig values and
    /// M is the chosen item's Mark. The answer arrives through the listeners registered in
    /// StartController.
    /// </summary>
    public void CubeiaRoomController(RewardData tbet)
    {
        JObject data = new JObject();

        data["evt"] = "playnow";
        data["D"] = GameConfig.sessionCounter;
        data["M"] = tbet.Mark;
        data["S"] = GameConfig.typePlayGame;

        GameControl.instance.cubeia.SendServiceTransport(data);
        
    }
    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    void SearchTableIdRequest(params object[] args)
    {
        // The table id arrives as a string from the view, and int.Parse throws on non-numeric
        // input before any packet is sent.
        string id = (string)args[0];

        JoinRequestPacket packet = new JoinRequestPacket();

        packet.tableid = int.Parse(id);

        int seat = -1;

        // seat is an int variable, so the cast is unchecked and wraps: -1 becomes 255 in the
        // packet's byte field.
        packet.seat = (byte)seat;
        GameControl.instance.cubeia.SendPacket(packet);
    }

    /// <summary>
    /// Set by SendPlayNowRequest and cleared by the first failed join in OnJoinResponse. Each
    /// play-now search therefore triggers at most one automatic retry.
    /// </summary>
    bool playnowRequest;
    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    void SendPlayNowRequest(params object[] args)
    {       
        // Must be set before sending, because the join reply can arrive before this method's
        // caller does anything else.
        playnowRequest = true;
        
        JObject data = new JObject();        
        data["evt"] = "searchT";
        data["gameid"] = GameBootstrap.PrefsStore.CurrentGameId;

        GameControl.instance.cubeia.SendServiceTransport(data);
    }





    #region call sv cubeia
    /// <summary>
    /// Coroutine handler for every JSON service reply. It decodes the packet bytes as UTF-8, parses
    /// them as a JSON object and switches on "evt". Unknown events, and "15", are ignored. A
    /// missing "evt" key or a non-ServiceTransportPacket packet throws before dispatch. The single
    /// yield only satisfies the IEnumerator signature.
    /// </summary>
    IEnumerator OnRoomData(Styx.ProtocolObject packet)
    {
        ServiceTransportPacket transportPacket = (ServiceTransportPacket)packet;
        string str = System.Text.Encoding.UTF8.GetString(transportPacket.servicedata);

        Logger.LogMessage("Room====> " + str, null);

        JObject jplay = JObject.Parse(str);

        string evt = jplay["evt"].ToString();

        {
            switch (evt)
            {
                case "10":

                    Logger.LogMessage("2.=========================", null);
                    PopupAndLoadingScript.instance.HideLoading();
                    // The message text prefers "data" over "Cmd" and stays empty when neither key
                    // is present.
                    string messString = string.Empty;

                    if (jplay["data"] != null)
                    {
                        messString = jplay["data"].ToString();
                    }
                    else if (jplay["Cmd"] != null)
                    {
                        messString = jplay["Cmd"].ToString();
                    }

                    PopupAndLoadingScript.instance.messageSytem.ShowMessage(messString);

                    if (DoThuViewScript.instance != null)
                    {
                        DoThuViewScript.instance.SendUagRequest();
                    }
                    break;
                case "22":
                    LoadGoldMessages(jplay);
                    break;
                case "31":
                    UpdateMoneyFromServer(jplay);
                    break;
                case "changea":
                    OnChangeAvatarResult(jplay);
                    break;
                case "13":
                    PopupAndLoadingScript.instance.HideLoading();
                    // Unlike case "10", this reads "Cmd" without a null check, so the key must be
                    // present. A blank value shows nothing but still runs the transfer refresh
                    // below.
                    string msg2 = jplay["Cmd"].ToString();
                    if (!string.IsNullOrEmpty(msg2))
                    {
                        PopupAndLoadingScript.instance.messageSytem.ShowMessage(msg2);
                    }

                    if (BanhViewScript.instance != null)
                    {
                        if (BanhViewScript.instance.IsTransferToggleOn())
                        {
                            BanhViewScript.instance.RequestSafeGoldUpdate();
                        }
                    }
                    break;
                case "15":
                    break;
                case "20":
                case "21":
                    // "20" and "21" share the parser; the boolean tells LoadMailList whether this
                    // is the "20" list, which may prompt the player to open the mail scene.
                    LoadMailList(jplay,evt.Equals("20"));
                    PopupAndLoadingScript.instance.HideLoading();
                        Logger.LogMessage("1.=========================", null);
                    break;
                case "uag":

                    PopupAndLoadingScript.instance.HideLoading();

                    string ag = jplay["ag"].ToString();
                    int vip = int.Parse(jplay["vip"].ToString());
                    // The balance is overwritten outright with the server's "ag", whereas the VIP
                    // level below is only ever raised, never lowered.
                    GameBootstrap.PrefsStore.ChipBalance = long.Parse(ag);

                    // Up mức vip lên cao hơn 

                    if (vip > GameBootstrap.PrefsStore.Vip)
                    {
                        GameBootstrap.PrefsStore.Vip = vip;
                        PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_msg_up_vip"));
                    }
                    View.OnUpdateView("UpdateInfo");

                    if (PoaymoenotoViewScript.instance != null)
                    {
                        PoaymoenotoViewScript.instance.RefreshAllMoney();
                    }
                    if (DoThuViewScript.instance != null)
                    {
                        DoThuViewScript.instance.RefreshAll();
                    }
                    break;
                case "iap_ios":
                    PopupAndLoadingScript.instance.HideLoading();

                    string msg = jplay["msg"].ToString();
                    string gold = jplay["gold"].ToString();
                    string vip2 = jplay["vip"].ToString();

                    if (PoaymoenotoViewScript.instance != null)
                    {
                        // The three strings are passed in the order gold, vip, msg, which is the
                        // order the receiving screen unpacks them.
                        PoaymoenotoViewScript.instance.OnChipCreditedWithNotice(new object[] { gold, vip2, msg });
                    }
                    break;
                case "changepass":
                    PopupAndLoadingScript.instance.HideLoading();
                    string error5 = string.Empty;
                    // Only error "1" counts as success; any other non-empty value shows the
                    // failure text, and a missing or empty "error" shows nothing.
                    if (jplay["error"] != null)
                    {
                        error5 = jplay["error"].ToString();
                    }
                    if (!string.IsNullOrEmpty(error5))
                    {
                        if (error5.Equals("1"))
                        {

                            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("setting_changepasssucccess"));
                        }
                        else
                        {
                            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("setting_changepassfail"));
                        }
                    }

                    break;
                case "ivp":

                    PopupAndLoadingScript.instance.HideLoading();

                    // The invite is dropped when invites are disabled, after the loading indicator
                    // has already been hidden.
                    if (ToggleSettings.InviteEnabled)
                    {
                        string name = jplay["N"].ToString();
                        int money = int.Parse(jplay["AG"].ToString());
                        string inviteTime = jplay["T"].ToString();
                        int pid = int.Parse(jplay["TID"].ToString());
                        int agu = int.Parse(jplay["AGU"].ToString());

                        View.OnUpdateView("ShowInviteBox", name, money, inviteTime, pid, agu);
                    }
                    break;
                case "jackpothistory":
                    LoadJackpotHistory(jplay);
                    break;
                case "ltv":
                    // "data" is re-serialised and parsed again as an array, so it must hold a JSON
                    // array or JArray.Parse throws.
                    JArray resSys = JArray.Parse(jplay["data"].ToString());
                    LoadListBet(resSys);
                    break;
                case "RUF":
                    PopupAndLoadingScript.instance.HideLoading();
                    string name2 = jplay["U"].ToString();
                    View.OnUpdateView("UpdateName", name2);
                    break;
            }
        }

        yield return null;
    }
    #region updateData
    /// <summary>
    /// Splits one list of gold messages into sent and received by comparing each "From" with the
    /// stored player name. For example, with player name A, a message from A goes to listSent and
    /// one from B goes to listReceived. The two lists are pushed to the gold screen only when it
    /// exists; otherwise they are discarded.
    /// </summary>
    void LoadGoldMessages(JObject jo1)
    {
        //load msg
        string loaimail = jo1["P"].ToString();

        JArray jdata1 = JArray.Parse(jo1["data"].ToString());

        List<GoldMessage> listReceived = new List<GoldMessage>();
        List<GoldMessage> listSent = new List<GoldMessage>();

        for (int i = 0; i < jdata1.Count; i++)
        {
            GoldMessage objMg = new GoldMessage();
            objMg.Id = int.Parse(jdata1[i]["Id"].ToString());
            objMg.Sender = jdata1[i]["From"].ToString();
            objMg.Gold = long.Parse(jdata1[i]["AG"].ToString());
            objMg.Content = jdata1[i]["Msg"].ToString();
            objMg.IsRead = bool.Parse(jdata1[i]["S"].ToString());
            double mlSecond = double.Parse(jdata1[i]["Time"].ToString());


            // The milliseconds are added to the epoch before it is converted to local time, and
            // only the date part is kept. For example, 86400000 ms is one day after the epoch.
            String TimeData = new DateTime(1970, 1, 1).AddMilliseconds(mlSecond).ToLocalTime().ToShortDateString();
            objMg.Date = TimeData;

            // The comparison is exact and case-sensitive, so a sender differing from the player
            // name only in letter case lands in listReceived.
            if (objMg.Sender.Equals(GameBootstrap.PrefsStore.PlayerName))
            {
                listSent.Add(objMg);
            }
            else
            {
                listReceived.Add(objMg);
            }
        }

        if (BanhViewScript.instance != null)
        {
            BanhViewScript.instance.OnReceiveGoldListUpdated(new object[] { listReceived });
            BanhViewScript.instance.OnSafeGoldDataReceived(new object[] { listSent });
        }
    }
    void UpdateMoneyFromServer(JObject jo)
    {
        PopupAndLoadingScript.instance.HideLoading();


        // Any parse failure here propagates out of OnRoomData, after the loading indicator is
        // already hidden.
        long ag = long.Parse(jo["AG"].ToString());




        View.OnUpdateView("UpdateMoneySV", ag);
    }
    /// <summary>
    /// Any reply other than OK leaves both listeners in place, so the lobby keeps receiving server
    /// messages.
    /// </summary>
    IEnumerator OnJoinResponse(Styx.ProtocolObject packet)
    {
        PopupAndLoadingScript.instance.HideLoading();
        JoinResponsePacket joinResponsePacket = (JoinResponsePacket)packet;
        if (joinResponsePacket.status == JoinResponseStatus.OK)
        {
            // Both listeners are cleared before the casino loads, so later packets are no longer
            // routed into this lobby controller.
            GameControl.instance.cubeia.SetLeaveListener(null);
            GameControl.instance.cubeia.SetPingListener(null);
            PopupAndLoadingScript.instance.HideLoading();
            GameControl.instance.LoadCasinoForGameId();
        }
        else
        {
            if (playnowRequest)
            {
                playnowRequest = false;
                View.OnUpdateView("AgainSendPlayNowRequest");
            }

        }

        yield return null;
    }
    /// <summary>
    /// Only "0" and "-2" produce feedback; any other error code is silently ignored. The chosen
    /// avatar id is read from the player-info screen, so it is saved only while that screen exists.
    /// </summary>
    void OnChangeAvatarResult(JObject jo)
    {
        string error = jo["error"].ToString();

        if (error.Equals("0"))
        {
            // sv tra ve 0 tuc la doi thanh cong, khi do set lai avata
            if (InfoPlayerViewScript.instance != null)
            {
                GameBootstrap.PrefsStore.AvatarId = InfoPlayerViewScript.instance.Id_Avata_Select + "";
            }

            PopupAndLoadingScript.instance.messageSytem.ShowMessage("Đổi avata thành công!");
            View.OnUpdateView("UpdateAvata");
        }
        else if (error.Equals("-2"))
        {
            PopupAndLoadingScript.instance.messageSytem.ShowMessage("Đổi avata thất bại!");
        }
    }

    /// <summary>
    /// Builds mail rows from "data". Time is kept as the raw server string, unlike the gold
    /// messages. Duplicates are filtered with List.Contains, which uses GoldTransaction's equality.
    /// </summary>
    void LoadMailList(JObject jo,bool isM)
    {
        List<GoldTransaction> listData = new List<GoldTransaction>();
        JArray jdata1 = JArray.Parse(jo["data"].ToString());


        for (int i = 0; i < jdata1.Count; i++)
        {
            GoldTransaction objMg = new GoldTransaction();
            objMg.Id = int.Parse(jdata1[i]["Id"].ToString());
            objMg.Vip = int.Parse(jdata1[i]["Vip"].ToString());
            objMg.Sender = jdata1[i]["From"].ToString();
            objMg.Message = jdata1[i]["Msg"].ToString();
            objMg.Date = jdata1[i]["Time"].ToString();
            objMg.IsRead = bool.Parse(jdata1[i]["S"].ToString());
            if (!listData.Contains(objMg))
            {
                listData.Add(objMg);
            }
        }
        if (MailViewScript.instance != null)
        {
            MailViewScript.instance.ShowMailList(listData,isM);
            // When the mail screen exists but is hidden, a "20" list also raises a prompt whose
            // callback loads the mail scene and opens its tab via ClickHeThong.
            if(!MailViewScript.instance.IsActiveInHierarchy()&&isM)
            {
                PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_mail_admin"), () => {
                    LoadAssetBundle.LoadScene("mail", "mail", () =>
                    {
                        MailViewScript.instance.ClickHeThong();
                    }, 0.01f);
                });
            }
        }
        else
        {
            // Without a mail screen, a "20" list still raises the prompt, while a "21" list is
            // dropped.
            if(isM)
            {
                PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_mail_admin"), () => {
                    LoadAssetBundle.LoadScene("mail", "mail", () =>
                    {
                        MailViewScript.instance.ClickHeThong();
                    }, 0.01f);
                });
            }
        }
    }
    #endregion

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    void SendJackPotRequest(params object[] args)
    {
        JObject data = new JObject();

        data["evt"] = "jackpothistory";

        GameControl.instance.cubeia.SendServiceTransport(data);
    }

    /// <summary>
    /// Parses "data" as a JSON string containing a "lswin" array. Each row's "timeWin" milliseconds
    /// are converted from the epoch to local time and formatted as a date line and a time line. An
    /// empty "data" still shows an empty history. Any exception is logged, and the view is then not
    /// updated.
    /// </summary>
    void LoadJackpotHistory(JObject jo)
    {
        try
        {
            string datajson = jo["data"].ToString();
            List<MetricsSnapshot> historyList = new List<MetricsSnapshot>();

            if (!string.IsNullOrEmpty(datajson))
            {
                JObject jo2 = JObject.Parse(datajson);
                JArray jdata2 = JArray.Parse(jo2["lswin"].ToString());

                for (int i = 0; i < jdata2.Count; i++)
                {
                    MetricsSnapshot item = new MetricsSnapshot();
                    item.UserId = jdata2[i]["userid"].ToString();
                    item.UserName = jdata2[i]["username"].ToString();
                    item.Avatar = int.Parse(jdata2[i]["avatar"].ToString());
                    item.MarkUnit = long.Parse(jdata2[i]["markUnit"].ToString());
                    item.MarkWin = long.Parse(jdata2[i]["markWin"].ToString());
                    double mlSecond = double.Parse(jdata2[i]["timeWin"].ToString());

                    String TimeData = new DateTime(1970, 1, 1).AddMilliseconds(mlSecond).ToLocalTime().ToString("dd/MM/yyyy\nHH:mm:ss");
                    item.Time = TimeData;



                    item.Vip = int.Parse(jdata2[i]["vip"].ToString());
                    item.DiamondType = int.Parse(jdata2[i]["diamondType"].ToString());

                    historyList.Add(item);
                }
            }


            View.OnUpdateView("ShowHistoryJackpot", historyList);
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, null);
        }
    }
    /// <summary>
    /// Runs as an update-UI handler, fed by the "RUF" case through View.OnUpdateView. The success
    /// message appears only when the name actually changes, and the name is stored afterwards.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void UpdateName(params object[] args)
    {
        string newName = (string)args[0];
        if (!newName.Equals(GameBootstrap.PrefsStore.PlayerName))
        {
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_doiten_thanhcong"));
            GameBootstrap.PrefsStore.PlayerName = newName;
        }
    }



    #endregion
        #endregion

    /// <summary>
    /// Rebuilds the shared bet list in place; clearing first keeps entries from an earlier "ltv"
    /// reply from piling up. Missing keys leave that field at its default. The same list instance
    /// is handed to the view, so later clears also empty what the view holds.
    /// </summary>
    void LoadListBet(JArray resSys)
    {
        GameControl.instance.lItemBet.Clear();

        for (int i = 0; i < resSys.Count; i++)
        {
            RewardData item = new RewardData();
            if (resSys[i]["mark"] != null)
            {
                item.Mark = long.Parse(resSys[i]["mark"].ToString());
            }
            if (resSys[i]["ag"] != null)
            {
                item.MinGold = long.Parse(resSys[i]["ag"].ToString());
            }
            if (resSys[i]["condition"] != null)
            {
                item.Condition = long.Parse(resSys[i]["condition"].ToString());
            }
            if (resSys[i]["currplay"] != null)
            {
                item.CurrentPlayers = long.Parse(resSys[i]["currplay"].ToString());
            }
            GameControl.instance.lItemBet.Add(item);
        }

        this.View.OnUpdateView("LoadListBet", GameControl.instance.lItemBet);
    }
}
