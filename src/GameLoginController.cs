/*
 * Drives login over a socket client kept on GameControl.instance. StartController creates that
 * client if there is none and attaches four handlers to it. SendLoginRequest does one of two
 * things: it connects to the host mapped to the current game id, or, once connected, it sends a
 * login packet whose user field holds a JSON object. A successful login response leads to
 * SendSelectGame. Service-transport messages then fill the stored profile and bet list and open
 * the lobby, while a seated notification triggers a table join. The isSeated flag decides whether
 * the lobby loads, and a successful join detaches all four handlers before the casino loads.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using Us.Mobile.CoreBase;
using Us.Mobile.CoreBase.Controller;
using Styx;
using com.cubeia.firebase.io.protocol;
using com.cubeia.firebase.io.protocol.Enums;
using Newtonsoft.Json.Linq;

/// <summary>
/// Reports its states, such as "StartWait", "StopWait" and error messages, back to its view through
/// View.OnUpdateView.
/// </summary>
public class GameLoginController : BaseAppController
{
    /// <summary>
    /// Set by HandleSeatedPacket and never reset here; once true, a later "0" service message no
    /// longer loads the lobby scene.
    /// </summary>
    private bool isSeated;
    public GameLoginController(Interface.IView view) : base(view)
    {
    }
    /// <summary>
    /// Must run before SendLoginRequest so the handlers are attached before any connect or login.
    /// The login-response handler goes to SetDisconnectListener, service transport to
    /// SetConnectionListener, the seated handler to SetErrorListener and the join response to
    /// SetLoginListener. Each handler casts what it receives to the packet type it expects.
    /// </summary>
    public override void StartController()
    {
        base.StartController();

        Listener.DataListener dataListener = new Listener.DataListener(HandleLoginResponse);
        // The client is created once and then reused on later starts, so the handlers below go
        // onto whichever client is already stored.
        if (GameControl.instance.cubeia == null)
        {
            GameControl.instance.cubeia = new GameSocketClient();
        }
        GameControl.instance.cubeia.SetDisconnectListener(dataListener);

        Listener.DataListener dataListenerST = new Listener.DataListener(HandleServiceTransport);
        GameControl.instance.cubeia.SetConnectionListener(dataListenerST);

        Listener.DataListener dataListenerS = new Listener.DataListener(HandleSeatedPacket);
        GameControl.instance.cubeia.SetErrorListener(dataListenerS);

        Listener.DataListener dataListenerJ = new Listener.DataListener(HandleJoinResponse);
        GameControl.instance.cubeia.SetLoginListener(dataListenerJ);
    }
    protected override void HandleAppMessage(AppMessage key, object value)
    {
        base.HandleAppMessage(key, value);
    }

    /// <summary>
    /// Login takes two calls. The first call, made while not connected, only starts Connect and
    /// shows a wait state. The login packet is sent only by a call made while IsConnected is true.
    /// With no network reachability, the loading indicator is hidden, a translated reconnect
    /// message is shown and nothing is sent.
    /// </summary>
    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    public void SendLoginRequest(params object[] _params)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            PopupAndLoadingScript.instance.HideLoading();
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("reconect_disconnect"));
        }
        else
        {
            PopupAndLoadingScript.instance.ShowLoading();
            // If cubeia is null, the loading indicator stays visible and nothing else happens, so
            // StartController must have run first.
            if (GameControl.instance.cubeia != null)
            {
                if (GameControl.instance.cubeia.IsConnected())
                {
                    LoginRequestPacket loginRequestPacket = new LoginRequestPacket();
                    // The user field carries this JObject serialized with ToString, for example
                    // {"Userid":1,"Username":...,"From":...}; the password travels in its own
                    // packet field.
                    JObject jObject = new JObject();
                    jObject["Userid"] = 1;
                    // When LoginType is 1, the literal "1" is sent instead of the stored player
                    // name.
                    jObject["Username"] = GameBootstrap.PrefsStore.LoginType == 1 ? "1" : GameBootstrap.PrefsStore.PlayerName;
                    jObject["From"] = "mbacay";
                    jObject["gameid"] = GameBootstrap.PrefsStore.CurrentGameId;
                    jObject["deviceId"] = SystemInfo.deviceUniqueIdentifier;
                    jObject["Signid"] = "YOUR_SIGN_ID";
                    loginRequestPacket.user = jObject.ToString();

                    loginRequestPacket.password = GameBootstrap.PrefsStore.Password;
                    loginRequestPacket.operatorid = 5200;
                    // Stamps the send time. HandleLoginResponse and SendSelectGame stamp the later
                    // steps on the same SocketIOController instance.
                    SocketIOController.instance.timeSendLoginPackage = Time.realtimeSinceStartup;
                    Logger.LogMessage("SendLoginRequest===> " + GameBootstrap.PrefsStore.PlayerName, null);
                    GameControl.instance.cubeia.SendPacket(loginRequestPacket);
                    // Set as soon as the packet is sent, before any response has arrived.
                    GameControl.instance.isConnectedFirstTime = true;
                    View.OnUpdateView("StopWait", new object[0]);
                }
                else
                {
                    // ip stays empty when the cache has no entry for CurrentGameId and the "8027"
                    // fallback does not apply. Connect then receives an empty host.
                    string ip = string.Empty;
                    // The host lookup is keyed by the game id string. For example, id "8027" with
                    // no entry of its own borrows the entry stored under "8005".
                    if (GameConfig.gameIpMap.ContainsKey(GameBootstrap.PrefsStore.CurrentGameId))
                    {
                        ip = GameConfig.gameIpMap[GameBootstrap.PrefsStore.CurrentGameId];
                    }
                    else
                    {
                        if (GameBootstrap.PrefsStore.CurrentGameId.Equals("8027"))
                        {
                            ip = GameConfig.gameIpMap[8005.ToString()];
                        }
                    }

                    // The host is kept in serverIp, and the login handlers reset it to
                    // empty when a login is rejected.
                    GameConfig.serverIp = ip;
                    Logger.LogMessage("ip " + GameConfig.serverIp, null);
                    // Connect only opens the connection; SendLoginRequest has to be called again
                    // once connected to send the login packet.
                    GameControl.instance.cubeia.Connect(GameConfig.serverIp, GameConfig.ConnectionPortPrimary);

                    View.OnUpdateView("StartWait", new object[0]);
                }

            }
        }
    }

    /// <summary>
    /// Behaviour splits on GameConfig.isLoggedIn. When it is set, responses are handled as
    /// follow-ups that either report a register result or an error. When it is not set, an OK
    /// status with a pid above zero advances to game selection. Code -1 sends a logout while
    /// connected and clears serverIp in both branches.
    /// </summary>
    private IEnumerator HandleLoginResponse(ProtocolObject pto)
    {
        LoginResponsePacket loginResponsePacket = (LoginResponsePacket)pto;
        if (GameConfig.isLoggedIn)
        {
            if (loginResponsePacket.status == ResponseStatus.OK)
            {
                // Passes the response's message text to the view under "HandleRegisterResponse".
                View.OnUpdateView("HandleRegisterResponse", loginResponsePacket.message);
            }
            else
            {
                // On code -1 this branch shows nothing to the view; any other code shows the
                // message under "HanelMessageError".
                if (loginResponsePacket.code == -1)
                {
                    if (GameControl.instance.cubeia != null)
                    {
                        if (GameControl.instance.cubeia.IsConnected())
                        {
                            LogoutPacket logoutPacket = new LogoutPacket();
                            GameControl.instance.cubeia.SendPacket(logoutPacket);
                        }
                    }
                    GameConfig.serverIp = string.Empty;
                }
                else
                {
                    GameConfig.serverIp = string.Empty;
                    View.OnUpdateView("HanelMessageError", loginResponsePacket.message);
                }
            }
        }
        else
        {
            // Both conditions must hold: an OK status with a pid of 0 or below counts as a
            // failure, both here and in the tracking check below.
            if (loginResponsePacket.status == ResponseStatus.OK && loginResponsePacket.pid > 0)
            {
                string gameId = GameBootstrap.PrefsStore.CurrentGameId;
                // If CurrentGameId is empty, the first menu label is used instead. That label must
                // parse as an integer, or int.Parse throws here.
                if (string.IsNullOrEmpty(gameId))
                {
                    gameId = GameConfig.gameIds[0];
                }

                SocketIOController.instance.timeReceiveLoginSuccess = Time.realtimeSinceStartup;

                // The int is boxed into SendSelectGame's params array, and SendSelectGame unboxes
                // it with an (int) cast at index 0.
                SendSelectGame(int.Parse(gameId));
            }
            else
            {
                if (loginResponsePacket.code == -1)
                {
                    if (GameControl.instance.cubeia != null)
                    {
                        if (GameControl.instance.cubeia.IsConnected())
                        {
                            LogoutPacket logoutPacket = new LogoutPacket();
                            GameControl.instance.cubeia.SendPacket(logoutPacket);
                        }
                    }

                    PopupAndLoadingScript.instance.HideLoading();
                    string message1 = loginResponsePacket.message;
                    View.OnUpdateView("HanelMessageError", message1);
                    GameConfig.serverIp = string.Empty;
                }
                else if (loginResponsePacket.code == -12)
                {
                    View.OnUpdateView("HandleUpdateConfig", new object[0]);

                }
                else
                {
                    PopupAndLoadingScript.instance.HideLoading();
                    string message1 = loginResponsePacket.message;
                    View.OnUpdateView("HanelMessageError", message1);
                }

            }
            // Runs after the branch above for every failed response, so for codes -1 and others
            // HideLoading runs a second time here. Every failure is reported to TrackLoginFail
            // with the status name and the message.
            if (loginResponsePacket.status != ResponseStatus.OK || loginResponsePacket.pid <= 0)
            {
                PopupAndLoadingScript.instance.HideLoading();
                SocketIOController.instance.TrackLoginFail(loginResponsePacket.status.ToString(), loginResponsePacket.message);
            }
            // The coroutine yields once at its end; when isLoggedIn is set, it finishes without
            // yielding.
            yield return null;
        }

    }

    /// <summary>
    /// Expects an int as the first element; an empty array or another boxed type makes the index or
    /// cast throw. Sends {"evt":"selectG","gameid":id} as a service-transport message and stamps
    /// timeSendSelectG.
    /// </summary>
    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    public void SendSelectGame(params object[] _params)
    {
        int gameid = (int)_params[0];
        JObject jObject = new JObject();
        jObject["evt"] = "selectG";
        jObject["gameid"] = gameid;
        SocketIOController.instance.timeSendSelectG = Time.realtimeSinceStartup;
        GameControl.instance.cubeia.SendServiceTransport(jObject);
    }

    /// <summary>
    /// Called from the "0" handler right after the profile is stored; it sends platformId and
    /// Application.version, with an empty email field.
    /// </summary>
    private void SendRef()
    {
        JObject jObject = new JObject();
        jObject["evt"] = "ref";
        jObject["data"] = GameConfig.platformId;
        jObject["email"] = string.Empty;
        jObject["version"] = Application.version;
        GameControl.instance.cubeia.SendServiceTransport(jObject);
    }
    /// <summary>
    /// Decodes servicedata as UTF-8 JSON and dispatches on its "evt" string: "0" carries the
    /// profile, "ltv" the bet list, and "2" records login success. Any parse error or missing key
    /// lands in the catch, which logs it and drops the rest of that message. Fields already stored
    /// before the error stay stored.
    /// </summary>
    private IEnumerator HandleServiceTransport(ProtocolObject pto)
    {
        JObject jObject = null;
        try
        {
            ServiceTransportPacket serviceTransportPacket = (ServiceTransportPacket)pto;
            string servicedataStr = Encoding.UTF8.GetString(serviceTransportPacket.servicedata);
            jObject = JObject.Parse(servicedataStr);
            Logger.LogMessage("Login=======   " + jObject.ToString(), null);
            // A missing "evt" key yields null here, and calling ToString on it throws into the
            // catch.
            string evt = jObject["evt"].ToString();
            if (evt.Equals("0"))
            {
                // notify login
                if (jObject["data"] != null)
                {
                    // Calling ToString and then Parse accepts data either as a nested object or as
                    // a string that holds JSON.
                    JObject jlog = JObject.Parse(jObject["data"].ToString());
                    GameBootstrap.PrefsStore.UserId = int.Parse(jlog["Userid"].ToString());
                    GameBootstrap.PrefsStore.PlayerName = jlog["Username"].ToString();
                    GameBootstrap.PrefsStore.DisplayName = GameBootstrap.PrefsStore.PlayerName;
                    GameBootstrap.PrefsStore.ChipBalance = long.Parse(jlog["AG"].ToString());
                    GameBootstrap.PrefsStore.UserLq = long.Parse(jlog["LQ"].ToString());
                    GameBootstrap.PrefsStore.Vip = int.Parse(jlog["VIP"].ToString());
                    GameBootstrap.PrefsStore.LevelPercent = int.Parse(jlog["MVip"].ToString());
                    GameBootstrap.PrefsStore.AvatarId = jlog["A"].ToString();
                    // Only the last two decimal digits of NM are kept, so 105 becomes 5 and 100
                    // becomes 0, which shows no notice.
                    GameConfig.unreadMailCount = int.Parse(jlog["NM"].ToString()) % 100;
                    int mailCount = int.Parse(jlog["MT"].ToString());
                    string ava = jlog["Tinyurl"].ToString();
                    // Substring(3) cuts the first three characters wherever "fb." occurs; for
                    // "fb.12345" the stored id is "12345".
                    if (GameBootstrap.PrefsStore.AvatarId.Equals("0") && ava.Contains("fb."))
                    {
                        GameBootstrap.PrefsStore.FacebookAvatarId = ava.Substring(3);
                    }
                    GameControl.instance.SendUserTags();
                    SendRef();
                    if (isSeated == false)
                    {
                        // The callback runs once the lobby scene has loaded. It detaches the
                        // disconnect and connection handlers but leaves the error and login
                        // handlers, which are the seated and join handlers, attached. mailCount is
                        // captured from this message.
                        LoadAssetBundle.LoadScene("lobby", "lobby", delegate
                        {
                            GameControl.instance.cubeia.SetDisconnectListener(null);
                            GameControl.instance.cubeia.SetConnectionListener(null);
                            // unreadMailCount holds the trimmed NM value, and any value above zero
                            // shows the admin-mail notice.
                            if (GameConfig.unreadMailCount > 0)
                            {
                                SoundControl.instance.PlaySound("message", false);
                                PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_mail_admin"),
                            delegate
                            {
                                LoadAssetBundle.LoadScene("mail", "mail", null, 0.01f);
                            });
                            }
                            GameControl.instance.numberMailInBanh = mailCount;
                            if (LobbyViewScript.instance != null)
                            {
                                LobbyViewScript.instance.UpdateMailButton();
                            }
                            // mailCount comes from MT and is not trimmed. A positive count shows a
                            // prompt whose first callback opens the "banh" scene and requests
                            // gold, and whose second callback sets GameConfig.isPaused.
                            if (mailCount > 0)
                            {
                                PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_mail_co_tien"), delegate
                                {
                                    LoadAssetBundle.LoadScene("banh", "banh", delegate
                                    {
                                        BanhViewScript.instance.RequestReceiveGold();
                                    }, 0.01f);
                                }, delegate
                                {
                                    GameConfig.isPaused = true;
                                });
                            }
                        }, 0.01f);
                    }
                }

            }
            else if (evt.Equals("ltv"))
            {
                if (jObject["data"] != null)
                {
                    // lItemBet is cleared before parsing, so a parse error partway through leaves
                    // only the entries added before it. A missing key leaves that RewardData field
                    // at its default value.
                    JArray jarr = JArray.Parse(jObject["data"].ToString());
                    GameControl.instance.lItemBet.Clear();
                    for (int i = 0; i < jarr.Count; i++)
                    {
                        RewardData itemBet = new RewardData();
                        if (jarr[i]["mark"] != null)
                        {
                            itemBet.Mark = long.Parse(jarr[i]["mark"].ToString());
                        }

                        if (jarr[i]["ag"] != null)
                        {
                            itemBet.MinGold = long.Parse(jarr[i]["ag"].ToString());
                        }

                        if (jarr[i]["condition"] != null)
                        {
                            itemBet.Condition = long.Parse(jarr[i]["condition"].ToString());
                        }

                        if (jarr[i]["currplay"] != null)
                        {
                            itemBet.CurrentPlayers = long.Parse(jarr[i]["currplay"].ToString());
                        }
                        GameControl.instance.lItemBet.Add(itemBet);
                    }
                }
            }
            else if (evt.Equals("2"))
            {
                SocketIOController.instance.TrackLoginSuccess();
            }
        }
        catch (Exception ex)
        {
            Logger.LogErrorMessage(ex, null);
        }
        yield return null;
    }

    /// <summary>
    /// Marks the controller as seated first, then answers with a JoinRequestPacket for the same
    /// table and seat. The seat is narrowed to a byte, so in an unchecked context values above 255
    /// wrap.
    /// </summary>
    private IEnumerator HandleSeatedPacket(ProtocolObject pto)
    {
        isSeated = true;
        NotifySeatedPacket notifySeatedPacket = (NotifySeatedPacket)pto;
        int tableId = notifySeatedPacket.tableid;
        int seat = notifySeatedPacket.seat;
        JoinRequestPacket joinRequestPacket = new JoinRequestPacket();
        joinRequestPacket.tableid = tableId;
        joinRequestPacket.seat = (byte)seat;
        GameControl.instance.cubeia.SendPacket(joinRequestPacket);
        yield return null;
    }

    /// <summary>
    /// Hides the loading indicator for any status. On OK, all four handlers are detached from the
    /// client before LoadCasinoForGameId runs. Any other status shows a translated error and keeps
    /// the handlers attached.
    /// </summary>
    private IEnumerator HandleJoinResponse(ProtocolObject pto)
    {
        PopupAndLoadingScript.instance.HideLoading();
        JoinResponsePacket jrp = (JoinResponsePacket)pto;
        if (jrp.status == JoinResponseStatus.OK)
        {
            GameControl.instance.cubeia.SetDisconnectListener(null);
            GameControl.instance.cubeia.SetConnectionListener(null);
            GameControl.instance.cubeia.SetErrorListener(null);
            GameControl.instance.cubeia.SetLoginListener(null);
            GameControl.instance.LoadCasinoForGameId();
        }
        else
        {
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("cant_connect_to_table"));
        }

        yield return null;

    }
}
