/*
 * Drives the lobby's network flow: login, game selection and the service events that follow.
 * StartController registers HandleResponsefirebase for login replies and
 * HandleUltraResponsefirebase for service data. SendGameIdRequest reconnects to a new host, asks
 * the view to log in, or selects the game on the live connection. A successful login also ends in
 * SendSelectGame. Service events are routed by their evt string to handlers that update
 * PrefsStore, GameConfig and the views that have a live instance. The room scene loads once login
 * data and bet levels have both arrived.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

using DG.Tweening;

using Us.Mobile.CoreBase;
using Us.Mobile.CoreBase.Controller;

using Newtonsoft.Json.Linq;
using Styx;
using com.cubeia.firebase.io.protocol;
using Enums = com.cubeia.firebase.io.protocol.Enums;

public partial class LobbyController : BaseAppController {
	//khai báo 
	public LobbyController(Interface.IView view) :base(view) {}
	/// <summary>
	/// Set only by SendSelectGame and cleared in StartController. SendRequestItemBet loads the room
	/// scene only after a select has been sent.
	/// </summary>
	private bool isRequestSelectG;
	//khởi tạo

	//bắt đầu controler , đăng kí các listener
	public override void StartController() {
		// Both listeners go on the shared cubeia connection. The room-load callbacks set them to
		// null again.
		base.StartController ();
		Listener.DataListener lisLogin = new Listener.DataListener (HandleResponsefirebase);
		GameControl.instance.cubeia.SetJoinListener(lisLogin);

		Listener.DataListener ultraListener = new Listener.DataListener (HandleUltraResponsefirebase);
		GameControl.instance.cubeia.SetLogoutListener (ultraListener);
		isRequestSelectG = false;
	}

	//reset lại để connect dựa vào gameid và ip
	[HandleUIEvent (EventType = HandlerType.EVN_VIEW_HANDLER)]
	void SendGameIdRequest(params object[] data) {
		// data must hold a gameId string, a host string and an operator id int, in that order, or
		// the casts throw. The game id is stored before any check, even when it is empty.
		string gameId = (string)data[0];
		string host = (string)data[1];
		int operatorId = (int)data[2];
		GameBootstrap.PrefsStore.CurrentGameId = gameId;
		if(!String.IsNullOrEmpty(gameId) && !String.IsNullOrEmpty(host)) {
			// For a host different from serverIp, the host is stored, a connection is opened there
			// and the view is asked for SendLogout, which in turn asks for SendLoginRequest. For
			// the same host, it logs in if disconnected, or else selects the game at once, which
			// needs gameId to parse as an int.
			if(!host.Equals(GameConfig.serverIp)) {
				GameConfig.serverIp = host;
				Logger.LogMessage("Id "+ gameId + " Ip " + host + " OPERATOR_ID " + operatorId);
				GameControl.instance.cubeia.Connect (GameConfig.serverIp, GameConfig.ConnectionPortPrimary);
				View.OnUpdateView("SendLogout");
			}
			else {
				if(!GameControl.instance.cubeia.IsConnected()) {
					View.OnUpdateView("SendLoginRequest",1);
					Logger.LogMessage("Id 1 "+ gameId + " Ip " + host + " OPERATOR_ID " + operatorId);
				}
				else {
					Logger.LogMessage("Id 2 "+ gameId + " Ip " + host + " OPERATOR_ID " + operatorId);
					GameConfig.isConnecting = false;
					SendSelectGame (int.Parse (gameId));
				}
			}
		}
	}

	[HandleUIEvent (EventType = HandlerType.EVN_VIEW_HANDLER)]
	void SendLogout( params object[] data ) {
		// Sends a logout on the current connection, then asks the view for a login with argument
		// 1.
		LogoutPacket request = new LogoutPacket ();
		GameControl.instance.cubeia.SendPacket (request);
		View.OnUpdateView("SendLoginRequest",1);
	}

	[HandleUIEvent (EventType = HandlerType.EVN_VIEW_HANDLER)]
	void SendLoginRequest( params object[] data ){
		// The user JSON carries CurrentGameId, so that must be set first, as SendGameIdRequest
		// does. Clearing isConnecting here lets the "0" event load the room.
		LoginRequestPacket request = new LoginRequestPacket();
		JObject user = new JObject();
		user["Userid"] = 1;
		// A LoginType of 1 sends the fixed name "1" instead of the stored player name.
		user["Username"] = (GameBootstrap.PrefsStore.LoginType == 1)?"1":GameBootstrap.PrefsStore.PlayerName;
		user["From"] = "mbacay";
		user["gameid"] = GameBootstrap.PrefsStore.CurrentGameId;
		user["deviceId"] = SystemInfo.deviceUniqueIdentifier;
		user["Signid"] = "YOUR_SIGN_ID";
		request.user = user.ToString ();
		request.password = GameBootstrap.PrefsStore.Password;
		request.operatorid = 5200;
		GameConfig.isConnecting = false;
		GameControl.instance.cubeia.SendPacket (request);
		SocketIOController.instance.timeSendLoginPackage = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Sends a ref event with the platform id, an empty email and the app version. It is called
	/// after each "0" login info event.
	/// </summary>
	void SendReferReward(){
		JObject request = new JObject ();
		request ["evt"] = "ref";
		request ["data"] = GameConfig.platformId;
		request ["email"] = string.Empty;
		request ["version"] = Application.version;
		GameControl.instance.cubeia.SendServiceTransport(request);
	}



	/// Receives the response packet from socket
	/// 
	///<param name="data">Data</param>
	IEnumerator HandleResponsefirebase (ProtocolObject data)
	{
		// Success needs both an OK status and a positive pid. The stored game id is then selected,
		// so it must parse as an int.
		LoginResponsePacket response = (LoginResponsePacket)data;
		if (response.status == Enums.ResponseStatus.OK && response.pid > 0) {
			SocketIOController.instance.timeReceiveLoginSuccess = Time.realtimeSinceStartup;
			SendSelectGame (int.Parse (GameBootstrap.PrefsStore.CurrentGameId));
		} else {
			// Code -1 logs out of any live connection and queues a login with argument 2. Every
			// failure clears serverIp, so the next SendGameIdRequest treats the host as
			// new and reconnects.
			if (response.code == -1) {
				if(GameControl.instance.cubeia!=null && GameControl.instance.cubeia.IsConnected()) {
					LogoutPacket request = new LogoutPacket ();
					GameControl.instance.cubeia.SendPacket (request);
				}
				View.OnUpdateView("SendLoginRequest",2);
				GameConfig.serverIp = string.Empty;
			} else if (response.code == -1000) {
				GameConfig.serverIp = string.Empty;
			} else {
				string message = response.message;
				GameConfig.serverIp = string.Empty;
				PopupAndLoadingScript.instance.messageSytem.ShowMessage (message);
			}	
		}
		// Same failure test as above: it hides the loading screen and reports the status and
		// message. The view gets HandleLogin on success and on failure alike.
		if (response.status != Enums.ResponseStatus.OK || response.pid <= 0) {
			PopupAndLoadingScript.instance.HideLoading ();
			SocketIOController.instance.TrackLoginFail (response.status.ToString(),response.message);
		}
		View.OnUpdateView("HandleLogin");
		yield return null;
	}

	//Update lại ID select

	[HandleUIEvent (EventType = HandlerType.EVN_VIEW_HANDLER)]
	public void SendSelectGame( params object[] data ){
		// data[0] must be a boxed int. SendGameIdRequest passes a plain int, which params wraps in
		// an array.
		int gameId = (int)data [0];
		JObject user = new JObject();
		user["evt"] = "selectG";
		user["gameid"] = gameId;
		GameControl.instance.cubeia.SendServiceTransport(user);
		SocketIOController.instance.timeSendSelectG = Time.realtimeSinceStartup;
		isRequestSelectG = true;
	}



	/// Receives the response packet from socket
	/// 
	///<param name="data">Data</param>
	IEnumerator HandleUltraResponsefirebase (ProtocolObject data)
	{
		ServiceTransportPacket response = (ServiceTransportPacket)data;
		// Service data is UTF-8 JSON with an evt field, and a missing evt throws. Events not
		// listed below pass through the switch with no action.
		string results =System.Text.Encoding.UTF8.GetString(response.servicedata);
		JObject jobject = JObject.Parse (results);
		string evt = jobject ["evt"].ToString ();
	
		switch (evt) {
		case "0":
			{
				Logger.LogMessage("login info: "+jobject.ToString());
				JObject data0 = JObject.Parse (jobject ["data"].ToString ());
				GameBootstrap.PrefsStore.UserId = int.Parse (data0 ["Userid"].ToString ());
				GameBootstrap.PrefsStore.PlayerName = data0 ["Username"].ToString ();
				GameBootstrap.PrefsStore.DisplayName = GameBootstrap.PrefsStore.PlayerName;
				GameBootstrap.PrefsStore.ChipBalance = long.Parse (data0 ["AG"].ToString ());
				GameBootstrap.PrefsStore.Vip = int.Parse (data0 ["VIP"].ToString ());
				GameBootstrap.PrefsStore.LevelPercent = int.Parse (data0 ["MVip"].ToString ());
				GameBootstrap.PrefsStore.AvatarId = data0 ["A"].ToString ();
				// Only the last two digits of NM are kept, so 123 becomes 23.
				GameConfig.unreadMailCount = int.Parse (data0 ["NM"].ToString ()) % 100;
				// MT is held in a local so the room-load callback below uses the value from this
				// event.
				int mailInBanh = int.Parse (data0 ["MT"].ToString ());
				GameControl.instance.numberMailInBanh = mailInBanh;
                string url = data0["Tinyurl"].ToString();

                // When AvatarId is "0" and the URL contains "fb.", the first 3 characters are
                // dropped before storing. For example, "fb.abc" becomes "abc". The code assumes
                // the marker sits at the start.
                if(GameBootstrap.PrefsStore.AvatarId.Equals("0") && url.Contains("fb."))
                {
                    GameBootstrap.PrefsStore.FacebookAvatarId = url.Substring(3);
                }
    
                SendReferReward();
				GameControl.instance.SendUserTags();
				// The room loads from here only when bet levels are already in lItemBet and no
				// connect is in progress. Otherwise SendRequestItemBet may load it when the ltv
				// event arrives.
				if(!GameConfig.isConnecting && GameControl.instance.lItemBet.Count>0)
                {
                    UnityAction action = () =>
                    {
                        // Clearing both listeners ends this controller's handling of login and
                        // service data once the room is up.
                        GameControl.instance.cubeia.SetJoinListener(null);
                        GameControl.instance.cubeia.SetLogoutListener(null);
                        if (GameConfig.unreadMailCount > 0)
                        {
                            SoundControl.instance.PlaySound("message", false);
                            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_mail_admin"), delegate
                            {
                                LoadAssetBundle.LoadScene("mail", "mail", null, 0.01f);
                            });
                        }

                        // The mail count is stored when the event arrives and again when the
                        // room-load callback runs. SendRequestItemBet reads the stored value.
                        GameControl.instance.numberMailInBanh = mailInBanh;
                        if (RoomViewScripts.instance != null)
                            RoomViewScripts.instance.RefreshMailBadge();
                        
                        // The gold mail popup only shows while isPaused is false. Its second
                        // callback sets isPaused, which suppresses this popup on later room loads.
                        if (!GameConfig.isPaused && mailInBanh > 0)
                        {
                            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_mail_co_tien"), delegate
                            {

                                UnityAction loadBanh = () =>
                                {
                                    BanhViewScript.instance.RequestReceiveGold();
                                };
                                LoadAssetBundle.LoadScene("banh", "banh", loadBanh, 0.01f);
                            }, delegate 
                            {
                                GameConfig.isPaused = true;
                            });
                        }
                    };
                    LoadAssetBundle.LoadScene ("room", "room", action, 0.01f);
                }
				PopupAndLoadingScript.instance.HideLoading();
				break;
			}
		case "22":
			{
				HandleGoldMessages(jobject);
				break;	
			}
		case "31":
			{
				HandleUpdateMoney (jobject);
				break;
			}
		case "changea":
			{
				HandleChangeA (jobject);
				break;
			}
		case "10":
			{
				PopupAndLoadingScript.instance.HideLoading ();
				// Cmd is shown only when it is not empty. SendUagRequest is then called whenever
				// the DoThu view exists.
				string message = jobject ["Cmd"].ToString ();
				if (!String.IsNullOrEmpty (message)) {
					PopupAndLoadingScript.instance.messageSytem.ShowMessage (message);
				}
				
				if(DoThuViewScript.instance!=null)
				{
					DoThuViewScript.instance.SendUagRequest();
				}

				break;
			}
		case "13":
			{
				PopupAndLoadingScript.instance.HideLoading ();
				string message = jobject ["Cmd"].ToString ();
				if (!String.IsNullOrEmpty (message)) {
					PopupAndLoadingScript.instance.messageSytem.ShowMessage (message);
					// The safe gold update is requested only when a message came and the transfer
					// toggle is on.
					if(BanhViewScript.instance!=null &&  BanhViewScript.instance.IsTransferToggleOn())
                    {
						BanhViewScript.instance.RequestSafeGoldUpdate();
					}
				}
				break;
			}
		case "15":
			{
				if(BanhViewScript.instance!=null)
				{
					BanhViewScript.instance.RequestReceiveGold();
				}
				break;
			}
		case "20":
			{
				Login_HandleSendMailResponse(jobject,true);
				PopupAndLoadingScript.instance.HideLoading ();
				break;
			}
		case "21":
			{
				Login_HandleSendMailResponse(jobject,false);
				PopupAndLoadingScript.instance.HideLoading ();
				break;
			}	
		case "uag":
			{
				// ag replaces the balance. vip only ever rises here, with a popup when it does.
				// Each money view that exists is then refreshed.
				string aggold = jobject["ag"].ToString();
				int vip = int.Parse(jobject["vip"].ToString());
				GameBootstrap.PrefsStore.ChipBalance = long.Parse(aggold);
				if(vip > GameBootstrap.PrefsStore.Vip)
				{
					GameBootstrap.PrefsStore.Vip = vip;
					PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_msg_up_vip"));
				}
				View.OnUpdateView("UpdateInfo");
				if(PoaymoenotoViewScript.instance!=null)
				{
					PoaymoenotoViewScript.instance.RefreshAllMoney();
				}
				if(DoThuViewScript.instance!=null)
				{
					DoThuViewScript.instance.RefreshAll();
				}
				if(BanhViewScript.instance!=null)
				{
					BanhViewScript.instance.UpdateMoney();
				}
				break;
			}
		case "iap_ios":
			{
				string message = jobject["msg"].ToString();
				string gold = jobject["gold"].ToString();
				string vip = jobject["vip"].ToString();
				if(PoaymoenotoViewScript.instance!=null)
				{
					// The values are passed as strings in the order gold, vip, message. Nothing
					// happens when that view is not open.
					PoaymoenotoViewScript.instance.OnChipCreditedWithNotice(new object[] { gold, vip, message });
				}
				break;
			}

		case "changepass":
			{
				PopupAndLoadingScript.instance.HideLoading();
				// An error of "1" shows success and stores the new password from the info view.
				// Any other non-empty value shows failure and restores the old one. An empty error
				// changes nothing.
				string error = jobject["error"].ToString();
				if(!String.IsNullOrEmpty(error))
				{
					if(error.Equals("1"))
					{
						PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("setting_changepasssucccess"));
						if(InfoPlayerViewScript.instance!=null)
						{
							GameBootstrap.PrefsStore.Password = InfoPlayerViewScript.instance.new_pass;
						}
					}
					else
					{
						PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("setting_changepassfail"));
						if(InfoPlayerViewScript.instance!=null)
						{
							GameBootstrap.PrefsStore.Password = InfoPlayerViewScript.instance.old_pass;
						}
					}
				}

				break;
			}
		case "RUF":
			{
				string nickname = jobject["U"].ToString();
				View.OnUpdateView("UpdateName",nickname);
				break;
			}
		case "jackpothistory":
			{
				HandleShowHistoryJackpot(jobject);
				break;
			}
    		case "ltv":
			{
				// data is a JSON array of bet levels.
				JArray lItemBet_data = JArray.Parse (jobject ["data"].ToString ());
				SendRequestItemBet(lItemBet_data);
				break;
			}
		case "2":
			{
			    SocketIOController.instance.TrackLoginSuccess();
				break;
			}
		}
		yield return null;
	}
	void SendRequestItemBet(JArray lItemBet_data)
	{
		// The list is rebuilt from scratch. Fields missing from an entry keep RewardData's
		// defaults.
		GameControl.instance.lItemBet.Clear ();
		for(int i=0;i<lItemBet_data.Count;i++)
		{
			RewardData itembet = new RewardData ();
			if(lItemBet_data[i]["mark"]!=null)
			{
				itembet.Mark = long.Parse (lItemBet_data[i]["mark"].ToString());
			}
			if(lItemBet_data[i]["ag"]!=null)
			{
				itembet.MinGold= long.Parse (lItemBet_data[i]["ag"].ToString());
			}
			if(lItemBet_data[i]["condition"]!=null)
			{
				itembet.Condition = long.Parse (lItemBet_data[i]["condition"].ToString());
			}
			if(lItemBet_data[i]["currplay"]!=null)
			{
				itembet.CurrentPlayers = long.Parse (lItemBet_data[i]["currplay"].ToString());
			}
			GameControl.instance.lItemBet.Add(itembet);
		}
		// The room loads here only if it is not already loaded and a selectG was sent. This
		// callback matches the one in the "0" event but reads numberMailInBanh from GameControl.
		if(!SceneManager.GetSceneByName("room").isLoaded && isRequestSelectG)
		{
			UnityAction action = () =>
			{
				GameControl.instance.cubeia.SetJoinListener(null);
				GameControl.instance.cubeia.SetLogoutListener(null);
				if (GameConfig.unreadMailCount > 0)
				{
					SoundControl.instance.PlaySound("message", false);
					PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_mail_admin"), delegate
					{
						LoadAssetBundle.LoadScene("mail", "mail", null, 0.01f);
					});
				}

				if (RoomViewScripts.instance != null)
					RoomViewScripts.instance.RefreshMailBadge();

				if (!GameConfig.isPaused && GameControl.instance.numberMailInBanh > 0)
				{
					PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_mail_co_tien"), delegate
					{
						UnityAction loadBanh = () =>
						{
							BanhViewScript.instance.RequestReceiveGold();
						};
						LoadAssetBundle.LoadScene("banh", "banh", loadBanh, 0.01f);
					}, delegate
					{
						GameConfig.isPaused = true;
					});
				}

				PopupAndLoadingScript.instance.HideLoading();
			};
			LoadAssetBundle.LoadScene ("room", "room", action, 0.01f);
		}
	}

	void HandleGoldMessages(JObject jobject)
	{
		PopupAndLoadingScript.instance.HideLoading ();
		string page = jobject ["P"].ToString ();
		JArray items = JArray.Parse (jobject ["data"].ToString ());
		List<GoldMessage> received = new List<GoldMessage> ();
		List<GoldMessage> sent = new List<GoldMessage> ();
		for(int i=0;i<items.Count;i++)
		{
			GoldMessage message = new GoldMessage ();
			message.Id = int.Parse (items[i]["Id"].ToString());
			message.Sender = items[i]["From"].ToString();
			message.Gold = long.Parse (items[i]["AG"].ToString());
			message.Content = items[i]["Msg"].ToString();
			message.IsRead = bool.Parse (items[i]["S"].ToString());
			double time = double.Parse (items[i]["Time"].ToString());
			// Time is milliseconds since the Unix epoch, turned into local time once they are
			// added. For example, 86400000 gives 02/01/1970 in UTC+0.
			string date = new DateTime (1970, 1, 1).AddMilliseconds (time).ToLocalTime ().ToString ("dd/MM/yyyy");
			message.Date = date;
			// A sender that matches the player name, ignoring case, makes the message count as
			// sent. All others count as received. Both lists go to BanhViewScript, and are dropped
			// when it is not open.
			if(message.Sender.ToUpper().Equals(GameBootstrap.PrefsStore.PlayerName.ToUpper()))
			{
				sent.Add(message);
			}
			else
			{
				received.Add(message);
			}
		}
		if(BanhViewScript.instance!=null)
		{
			BanhViewScript.instance.OnReceiveGoldListUpdated(new object[] { received });
			BanhViewScript.instance.OnSafeGoldDataReceived(new object[] { sent });
		}
	}

	void HandleUpdateMoney(JObject jobject)
	{
		PopupAndLoadingScript.instance.HideLoading ();
		// AG goes to the view as UpdateMoneySV, and the received gold list is then requested
		// again.
		long gold = long.Parse (jobject ["AG"].ToString ());
		View.OnUpdateView("UpdateMoneySV", gold);
		if(BanhViewScript.instance!=null)
		{
			BanhViewScript.instance.RequestReceiveGold();
		}
	}

	void HandleChangeA(JObject jobject)
	{
		PopupAndLoadingScript.instance.HideLoading ();
		string error = jobject ["error"].ToString ();
		// Only "0" and "-2" give feedback; other codes are ignored.
		if(error.Equals("0"))
		{
			if(InfoPlayerViewScript.instance!=null)
			{
				// The avatar id is kept as its string form in AvatarId. That is the same field
				// checked against "0" at login.
				GameBootstrap.PrefsStore.AvatarId = InfoPlayerViewScript.instance.Id_Avata_Select + string.Empty;
			}
			PopupAndLoadingScript.instance.messageSytem.ShowMessage("Đổi avata thành công!");
			View.OnUpdateView("UpdateAvata");
		}
		else if(error.Equals("-2"))
		{
			PopupAndLoadingScript.instance.messageSytem.ShowMessage("Đổi avata thất bại!");
		}
	}

	void Login_HandleSendMailResponse(JObject jobject, bool isAdmin)
	{
		// Event 20 keeps only senders whose upper-cased name contains ADMIN, and event 21 keeps
		// only the others.
		List<GoldTransaction> mails = new List<GoldTransaction> ();
		JArray items = JArray.Parse (jobject ["data"].ToString ());
		for(int i=0;i<items.Count;i++)
		{
			GoldTransaction mail = new GoldTransaction ();
			mail.Id = int.Parse (items[i]["Id"].ToString());
			mail.Vip = int.Parse (items[i]["Vip"].ToString());
			mail.Sender = items[i]["From"].ToString();
			mail.Message = items[i]["Msg"].ToString();
			// Time is kept here as the raw string, unlike the gold messages, which are converted.
			mail.Date = items[i]["Time"].ToString();
			mail.IsRead = bool.Parse (items[i]["S"].ToString());
			if(isAdmin)
			{
				if(!mails.Contains(mail) && mail.Sender.ToUpper().Contains("ADMIN"))
				{
					mails.Add(mail);
				}
			}
			else if(!mails.Contains(mail) && !mail.Sender.ToUpper().Contains("ADMIN"))
			{
				mails.Add(mail);
			}
		}
		// When the mail view is not open, or is open but not active in the hierarchy, admin mail
		// raises a popup. The popup opens the mail scene on its system tab.
		if(MailViewScript.instance!=null)
		{
			MailViewScript.instance.ShowMailList(mails, isAdmin);
			if(!MailViewScript.instance.IsActiveInHierarchy())
			{
				Logger.LogMessage("1-=-=-=-=-=>    !MailViewScript.instance.isShow ()");
				if(isAdmin)
				{
					ShowAdminMailPopup();
				}
			}
		}
		else if(isAdmin)
		{
			Logger.LogMessage("1-=-=-=-=-=>    !MailViewScript.instance.isShow ()");
			ShowAdminMailPopup();
		}
	}

	void ShowAdminMailPopup()
	{
		PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_mail_admin"), delegate
		{
			// The system tab is opened from the scene-load callback rather than here.
			UnityAction openSystemTab = () =>
			{
				MailViewScript.instance.ClickHeThong();
			};
			LoadAssetBundle.LoadScene("mail", "mail", openSystemTab, 0.01f);
		});
	}

	[HandleUIEvent (EventType = HandlerType.EVN_VIEW_HANDLER)]
	void SendJackPotRequest( params object[] data ){
		JObject request = new JObject ();
		request ["evt"] = "jackpothistory";
		GameControl.instance.cubeia.SendServiceTransport(request);
	}

	void HandleShowHistoryJackpot(JObject jobject)
	{
		try
		{
			string data = jobject ["data"].ToString ();
			List<MetricsSnapshot> history = new List<MetricsSnapshot> ();
			// An empty data string sends an empty list to the view. Any parse failure is logged
			// and nothing is sent.
			if(!String.IsNullOrEmpty(data))
			{
				JObject root = JObject.Parse (data);
				JArray wins = JArray.Parse (root ["lswin"].ToString ());
				for(int i=0;i<wins.Count;i++)
				{
					MetricsSnapshot item = new MetricsSnapshot ();
					item.UserId = wins[i]["userid"].ToString();
					item.UserName = wins[i]["username"].ToString();
					item.Avatar = int.Parse (wins[i]["avatar"].ToString());
					item.MarkUnit = long.Parse (wins[i]["markUnit"].ToString());
					item.MarkWin = long.Parse (wins[i]["markWin"].ToString());
					double time = double.Parse (wins[i]["timeWin"].ToString());
					// Same epoch conversion as the gold messages, with the date and the time on
					// two lines.
					item.Time = new DateTime (1970, 1, 1).AddMilliseconds (time).ToLocalTime ().ToString ("dd/MM/yyyy\nHH:mm:ss");
					item.Vip = int.Parse (wins[i]["vip"].ToString());
					item.DiamondType = int.Parse (wins[i]["diamondType"].ToString());
					history.Add(item);
				}
			}
			View.OnUpdateView("ShowHistoryJackpot", history);
		}
		catch (Exception ex)
		{
			Logger.LogException(ex);
		}
	}

	[HandleUIEvent (EventType = HandlerType.EVN_VIEW_HANDLER)]
	void LoadSceneLogin( params object[] data ){
		View.OnUpdateView("HandleLogoutResponse");
	}
}
