/*
 * Runs the login screen. On start it unloads the lobby, room and casino scenes, closes any open
 * server connection, fills the inputs from stored credentials and, after one second, logs in again
 * if a reconnect was pending. A login goes either through a checked username and password or
 * through a Facebook token. Both are saved in PrefsStore, with LoginType telling them apart, and
 * then sent to the GameLoginController as the "SendLoginRequest" UI event. Methods tagged
 * HandleUpdateEvent are UI update entry points: StartWait and StopWait run a limited retry loop,
 * and the others show errors or register results or reload config.
 */
using Facebook.Unity;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Us.Mobile.CoreBase;
using DG.Tweening;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class LoginViewScript : BaseAppScript
{
    /// <summary>
    /// Set in Awake, so it always points to the most recently awakened login view;
    /// HandleRegisterResponse calls through it.
    /// </summary>
    public static LoginViewScript instance;
    [SerializeField] private InputField ip_user; //input username
    [SerializeField] private InputField ip_pass; //input password
    /// <summary>
    /// Scene transition overlay. It is turned off whenever a login attempt fails. HanelMessageError
    /// fades its Image to zero first, so this object needs an Image component.
    /// </summary>
    [SerializeField] private GameObject objChangeScene; //reference DoTween      
    [SerializeField] private Text txt_hotline;
    /// <summary>
    /// Used by ExcuteAndor to highlight cards.
    /// </summary>
    [SerializeField] private ArrayCard cardHand;
    [SerializeField] private ArrayCard cardTB;
    [SerializeField] private ArrayCard cardKq;
    #region Parama
    /// <summary>
    /// Number of WaitConnect retries started since the last reset. It is reset by StopWait or when
    /// the device is offline, and StartWait caps it at four.
    /// </summary>
    public int countReconnect2 = 0; //count number reconnect
    /// <summary>
    /// Counts failed Facebook login results; once it reaches 10, HandleFbLoginResult stops retrying
    /// on its own.
    /// </summary>
    private int count_recon_fb;
    /// <summary>
    /// Handle to the pending WaitConnect, kept so StopWait can cancel it; only the latest one is
    /// held.
    /// </summary>
    private Coroutine waitConnectRoutine;
   
    #endregion

    #region event start
    protected override void InitGameScriptInAwake()
    {
        base.InitGameScriptInAwake();
        instance = this;
    }
    /// <summary>
    /// The controller built here receives the "SendLoginRequest" and "SendSelectGame" UI events
    /// raised by this view.
    /// </summary>
    protected override Interface.IController CreateController()
    {
        return new GameLoginController(this);
    }
    #endregion

    protected override void InitGameScriptInStart()
    {
        base.InitGameScriptInStart();
        GameControl.instance.checkDisconnected = false;
        StartCoroutine(IeOpenLogin()); //goi ham open login
        // In debug builds IEPlugin logs in at once with the stored credentials, then clears
        // isDebug so later starts skip it.
        if (GameConfig.isDebug)
        {
            StartCoroutine(IEPlugin());
        }
    }

    #region Function
    IEnumerator IeOpenLogin()
    {
        yield return new WaitForEndOfFrame();

        if (PopupAndLoadingScript.instance != null)
        {
            PopupAndLoadingScript.instance.HideLoading(); //goi script tat loading           
        }
        if (GameControl.instance != null)
        {
            GameControl.instance.UnloadSceneIfLoaded("lobby");
            GameControl.instance.UnloadSceneIfLoaded("room");
            GameControl.instance.UnloadCasinoScenes();
            GameControl.instance.UnloadLobbyScenes();
        }
        // Shows a built-in number when no hotline is configured.
        txt_hotline.text = string.IsNullOrEmpty(GameConfig.hotline) ? "0123456789" : GameConfig.hotline;

        if (PopupAndLoadingScript.instance != null)
        {
            PopupAndLoadingScript.instance.HideLoading(); //tat nen trang loading
        }
        // Stored credentials are shown only for username login (LoginType <= 0); a Facebook login
        // stores a token as its password, so both fields are left blank then.
        ip_user.text = GameBootstrap.PrefsStore.LoginType <= 0 ? GameBootstrap.PrefsStore.PlayerName : string.Empty;
        ip_pass.text = GameBootstrap.PrefsStore.LoginType <= 0 ? GameBootstrap.PrefsStore.Password : string.Empty;
        // Drops the existing connection so the next login starts from a fresh connect.
        if (GameControl.instance.cubeia != null)
        {                        
            if (GameControl.instance.cubeia.IsConnected())
            {
                GameControl.instance.cubeia.Disconnect();              
            }
        }
        // Relogin waits one second and does anything only when GameConfig.isReconnecting is set.
        StartCoroutine(Relogin());

        // Clears session state left over from the earlier login.
        GameConfig.isLoggedIn = false;
        GameConfig.defaultAvatar = null;
        GameControl.instance.NumGames = 0;

        string infoText = "Info: ";
        var deviceCode = CarrierHelper.GetValueInNative();
        infoText += deviceCode;
        infoText += "\n" + CarrierHelper.GetValueInNativeFull();

        StartCoroutine(IePushCard());
    }

    IEnumerator IePushCard()
    {
        yield return new WaitForEndOfFrame();
        // When TaiXiu is enabled, its scene is loaded from the asset bundle if not loaded yet,
        // otherwise the existing view is shown; in both cases objTaiXiu is hidden afterwards.
        if (GameConfig.isTaiXiuEnabled)
        {
            if (!SceneManager.GetSceneByName("taixiu").isLoaded)
            {
                LoadAssetBundle.LoadScene("taixiu", "taixiu");
            }
            else
            {
                TaiXiuViewScript.instance.Show();
            }
            PopupAndLoadingScript.instance.HideLoading();
        }
        PopupAndLoadingScript.instance.objTaiXiu.SetActive(false);
    }

    /// <summary>
    /// Waits one second, then highlights the given card values in cardHand.
    /// </summary>
    IEnumerator ExcuteAndor(int[] _update)
    {
        yield return new WaitForSeconds(1f);
        cardHand.HighlightCards(_update);
    }

    IEnumerator Relogin()
    {
        yield return new WaitForSeconds(1f);
        if (GameConfig.isReconnecting)
        {
            if (GameControl.instance.cubeia != null)
            {
                if (GameControl.instance.cubeia.IsConnected())
                {
                    GameControl.instance.cubeia.Disconnect();                  
                }
            }
            // The flag is cleared before sending, so a later Relogin does not repeat this login;
            // the path is chosen by LoginType, as in IEPlugin.
            GameConfig.isReconnecting = false;
            if (GameBootstrap.PrefsStore.LoginType <= 0)
            {
                SendLoginRequest();
            }
            else
            {
                OnClickFacebook();
            }
        }
    }

    IEnumerator IEPlugin()
    {
        yield return new WaitForEndOfFrame();
        if (GameControl.instance.cubeia != null)
        {
            if (GameControl.instance.cubeia.IsConnected())
            {
                GameControl.instance.cubeia.Disconnect();
            }
        }
        if (GameBootstrap.PrefsStore.LoginType <= 0)
        {
            SendLoginRequest();
        }
        else
        {
            OnClickFacebook();
        }
        GameConfig.isDebug = false;
    }

    public void LoginRequest()//request login
    {       
        var username = ip_user.text.Trim();
        var pass = ip_pass.text.Trim();

        // Username must be 6 to 20 letters, digits or underscores after trimming: "abc_12" passes,
        // "ab" fails on length and "user.name" fails the pattern.
        if ((string.IsNullOrEmpty(username) || username.Length < 6 || username.Length > 20 || !Regex.IsMatch(username, "^([a-zA-Z0-9_])+$")))
        {
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("register_tenkhonghople"));
            objChangeScene.SetActive(false);
            return;
        }
        // The password pattern allows no underscore, unlike the username one, so "pass_12" is
        // rejected.
        if ((string.IsNullOrEmpty(pass) || pass.Length < 6 || pass.Length > 20 || !Regex.IsMatch(pass, "^([a-zA-Z0-9])+$")))
        {
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("register_matkhauyeu"));
            objChangeScene.SetActive(false);
            return;
        }

        // Saved before sending, so Relogin and IEPlugin can replay this username path later.
        GameBootstrap.PrefsStore.LoginType = 0;
        GameBootstrap.PrefsStore.PlayerName = username.Trim();
        GameBootstrap.PrefsStore.Password = pass.Trim();

        SendLoginRequest(); //goi ham send request de gui len max infomation user
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void SendLoginRequest(params object[] data)
    {
        // Passes any data through unchanged to the controller.
        Controller.OnHandleUIEvent("SendLoginRequest", data);
    }

    public void SendSelectGame(int serverId)
    {
        Controller.OnHandleUIEvent("SendSelectGame", new object[] { serverId });
    }

    public void ClickRegister() //call when click button Register
    {
        GameConfig.isLoggedIn = true;
        GameBootstrap.PrefsStore.LoginType = 0;
        // Slides the view 5000 units along x over one second and loads the register scene when the
        // tween finishes.
        transform.DOMoveX(5000.0f, 1.0f).OnComplete(() =>
        {
            LoadAssetBundle.LoadScene("register", "register");
        });
    }

    public void OnClickHotline()
    {
        Application.OpenURL("tel://" + GameConfig.hotline);
    }

    //Wait login
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    public void StartWait(params object[] data)
    {
        // When offline, retrying stops at once and the counter resets, so the next attempt starts
        // a fresh series.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            PopupAndLoadingScript.instance.HideLoading();
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("reconect_disconnect"));
            countReconnect2 = 0;
        }
        else {
            // With the counter at 0 to 3, each call schedules a resend and increments it; the
            // fifth call in a row, at 4, stops and shows the retry prompt instead.
            if (countReconnect2 < 4)
            {
                waitConnectRoutine = StartCoroutine(WaitConnect());
                countReconnect2++;
            }
            else
            {
                StopWait();
                PopupAndLoadingScript.instance.HideLoading();
                // Confirming reconnects on the primary port if the connection is down, then sends
                // login. If it is still up, it clears the cached config and game list, reloads
                // config and sends login. Cancelling only hides the overlay.
                PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("reconect_retry"), new PanelMessageSytem.MessageCallback(() =>
                {
                    if (GameControl.instance.cubeia != null)
                    {
                        if (!GameControl.instance.cubeia.IsConnected())
                        {                           
                            GameControl.instance.cubeia.Connect(GameConfig.serverIp, GameConfig.ConnectionPortPrimary);
                        }
                        else {
                            GameBootstrap.PrefsStore.IsLoadedConfig = 0;
                            GameBootstrap.PrefsStore.ListGame = string.Empty;
                            StartCoroutine(GameControl.instance.WaitThenLoadConfig(0f));
                            SendLoginRequest();
                            return;
                        }
                    }
                    SendLoginRequest();                    
                }), () =>
                {
                    objChangeScene.SetActive(false);
                });
            }           
        }
    }

    IEnumerator WaitConnect()
    {
        yield return new WaitForSeconds(1);
        // Resends the login event after one second with no data.
        Controller.OnHandleUIEvent("SendLoginRequest");
    }
    //Stop wait login
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    public void StopWait(params object[] data)
    {
        if (waitConnectRoutine != null)
        {
            StopCoroutine(waitConnectRoutine);
            waitConnectRoutine = null;
        }
        countReconnect2 = 0;
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void HandleRegisterResponse(params object[] data)
    {
        // Expects a string in data[0]. Confirming the message selects the first entry of
        // GameConfig.gameIds, parsed as an int.
        var message = (string)data[0];
        PopupAndLoadingScript.instance.HideLoading();
        PopupAndLoadingScript.instance.messageSytem.ShowMessage(message, new PanelMessageSytem.MessageCallback(() =>
        {
            instance.SendSelectGame(int.Parse(GameConfig.gameIds[0]));
        }));
    }

    #region

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void HanelMessageError(params object[] data)
    {
        var message = (string)data[0];
        PopupAndLoadingScript.instance.messageSytem.ShowMessage(message);
        PopupAndLoadingScript.instance.HideLoading();
        var imgFader = objChangeScene.GetComponent<Image>();
        // The overlay fades out over 0.2 seconds and is turned off only once the fade ends.
        imgFader.DOFade(0.0f, 0.2f).OnComplete(() =>
        {
            objChangeScene.SetActive(false);
        });
    }
    #endregion


    #region UpdateConfig

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void HandleUpdateConfig(params object[] data)
    {

        StartCoroutine(IeUpdateConfig());
    }
    IEnumerator IeUpdateConfig()
    {
        // Because the counter is reset just before the check, the config download retry starts
        // straight away with no delay.
        GameControl.instance.countUpdateConfig = 0;
        if (GameControl.instance.countUpdateConfig == 0)
        {
            StartCoroutine(GameControl.instance.RetryConfigDownload(0f));
        }
        else
        {
            yield return new WaitUntil(() => GameControl.instance.isLoadedConfig);
            GameControl.instance.ParseServerConfig();
        }
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void HanelSetValueConfig(params object[] data)
    {
        StartCoroutine(ieSetValueConfig());
    }

    IEnumerator ieSetValueConfig()
    {
        // Parses the server config only after GameControl reports it as loaded.
        yield return new WaitUntil(() => GameControl.instance.isLoadedConfig);
        GameControl.instance.ParseServerConfig();
    }
    #endregion

    #region register fb event

    public void OnClickFacebook()
    {
        // Asks for three read permissions; the result arrives in HandleFbLoginResult.
        FB.LogInWithReadPermissions(lstPermission, HandleFbLoginResult);
    }

    List<string> lstPermission = new List<string>()
        {
            "public_profile",
            "email",
            "user_friends"
        };

    void HandleFbLoginResult(ILoginResult result)
    {
        // Success needs an active FB session, no cancel and an empty error.
        if (FB.IsLoggedIn && !result.Cancelled && string.IsNullOrEmpty(result.Error))
        {
            var aToken = AccessToken.CurrentAccessToken.TokenString;

            // Stores "1" as the name and the token as the password with LoginType 1, so
            // IeOpenLogin leaves the fields blank and Relogin and IEPlugin take the Facebook path.
            GameBootstrap.PrefsStore.PlayerName = "1";
            GameBootstrap.PrefsStore.Password = aToken;
            GameBootstrap.PrefsStore.LoginType = 1;

            Logger.LogErrorMessage("Token received");
            SendLoginRequest();
        }
        else
        {
            // On failure the current token is cleared and the overlay hidden before retrying.
            AccessToken.CurrentAccessToken = null;
            Logger.LogWarningMessage("User cancelled login");
            Logger.LogErrorMessage("FB.IsLoggedIn    " + FB.IsLoggedIn + "\nresult.Error    " + result.Error + "\nresult.Cancelled    " + result.Cancelled + "\nAccessToken.CurrentAccessToken    " + (AccessToken.CurrentAccessToken == null));
            objChangeScene.SetActive(false);

            count_recon_fb++;

            // The retry repeats the whole Facebook prompt; for example, the tenth consecutive
            // failure returns without opening it again.
            if (count_recon_fb >= 10)
                return;
            OnClickFacebook();
        }
    }
    #endregion
    #endregion
}
