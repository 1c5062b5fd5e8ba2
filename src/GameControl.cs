/*
 * Keeps one persistent controller alive across scene loads to start the client, load the server
 * configuration, and route socket packets to scene listeners. At start it fills the game id maps,
 * sets up push and Facebook, and runs the config chain: a links JSON, a one-time registration,
 * then the update-info config, which is cached in PrefsStore and parsed into static GameConfig,
 * ServerConfig and PlayerState fields. The socket client is polled on a timer, and each Handle
 * method passes a packet to a listener on that client, chosen by which scenes are loaded, retrying
 * every 0.05 s while the target scene or listener is not ready. The Arrange methods place players
 * around a table relative to the local player, then apply a per-game hand and chat layout, using
 * GameBootstrap.PrefsStore.CurrentGameId, the same key that picks scenes and packet routes. The
 * rest is shared UI help: scale pulses, a circular avatar crop, chat history, emote flights and a
 * word filter for server alerts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System;
using Newtonsoft.Json.Linq;
using com.cubeia.firebase.io.protocol;
using com.cubeia.firebase.io.protocol.Enums;
using Styx;
using System.Text;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Linq;
using System.Diagnostics;
using DG.Tweening;
using Facebook.Unity;
using Spine.Unity;
using Us.Mobile.CoreBase;

public class GameControl : MonoBehaviour
{
    /// <summary>
    /// Static handle assigned in Awake; the lambdas and parse code below reach the lists and socket
    /// through it rather than through this.
    /// </summary>
    public static GameControl instance;
    /// <summary>
    /// Socket client whose listener properties decide where each packet goes. It is not assigned
    /// here; UpdateCubeia, HandlePing, ReConnectedCubeia and OnApplicationQuit do nothing with it
    /// while it is null.
    /// </summary>
    public GameSocketClient cubeia;
    /// <summary>
    /// Reused for each request in RetryConfigDownload, which runs them one after another, so it
    /// always holds the request being awaited.
    /// </summary>
    private WWW linkwww;
    /// <summary>
    /// Game transport packets waiting for their game scene to load. Being in this set marks a later
    /// delivery as a retry, so ForcedLogoutListener sees each packet only on its first pass through
    /// HandleGameTransport.
    /// </summary>
    private HashSet<ProtocolObject> deferredGamePackets = new HashSet<ProtocolObject>();
    public GameObject objCard;
    public int numberMailInBanh = 0;
    public int NumGames;
    public int NumGamesXD;

    /// <summary>
    /// Rebuilt by getLtvInfo whenever an "ltv" service event is parsed.
    /// </summary>
    public List<RewardData> lItemBet = new List<RewardData>();

    /// <summary>
    /// Each entry is an object array in the order username, local time text, content, timeLog,
    /// typeAction, listCard, as written by AddChatHistory.
    /// </summary>
    public List<object[]> historyChat = new List<object[]>();
    /// <summary>
    /// Cache of loaded emote prefabs, each kept inactive and named by its emote key;
    /// FindPrefabActionChat clones from it.
    /// </summary>
    public List<GameObject> ListItemChatAction = new List<GameObject>();
    /// <summary>
    /// Filled from the config's "hu" arrays; one item per index of the "mc" array.
    /// </summary>
    public List<TimestampSet> ListItemHelpHu = new List<TimestampSet>();
    public List<NewsData> ListNotiViewDataNew = new List<NewsData>();
    /// <summary>
    /// Replaced from the config's optional "bet_tx" array; kept unchanged when that key is absent.
    /// </summary>
    public List<long> ListBetTaiXiu = new List<long>();

    /// <summary>
    /// Reset to 0 by an OK join response and by every game transport packet.
    /// </summary>
    public float timeToQuitGame = 0;
    public bool IsView;
    public bool checkDisconnected;
    public bool isDisconnect;
    public BaseAppScript CurrentCasino;
    public bool isConnectedFirstTime;
    /// <summary>
    /// Gate for ReloadConfigWhenReady. It becomes true when ProcessGetListIPSuccess finishes or
    /// when ParseServerConfig catches an exception.
    /// </summary>
    private bool isUpdatedData = false;
    /// <summary>
    /// 0 means no config download is running. RetryConfigDownload sets it to 1 while a download is
    /// running and turns away a call that finds it non-zero.
    /// </summary>
    public int countUpdateConfig = 0;
    /// <summary>
    /// True only after a full RetryConfigDownload run; each new attempt clears it first.
    /// </summary>
    public bool isLoadedConfig;
    /// <summary>
    /// Start of the config download being timed, set when RetryConfigDownload starts with the
    /// counter at 0.
    /// </summary>
    public float timeStart;
    private int countPingComplete;
    private bool isPaused;
    /// <summary>
    /// Automatic reconnect attempts since the last successful check; ReConnectedCubeia stops trying
    /// on its own at 6.
    /// </summary>
    private int countTimeConnect;
    /// <summary>
    /// Reset to 0 by every ping from the server.
    /// </summary>
    public float timeToCheckDisconnect = 0;

    /// <summary>
    /// BlockBadWord lowercases the message but not these entries, so every entry must be written in
    /// lowercase to match.
    /// </summary>
    private string[] badWord = new string[] { "đổi thưởng", "ngân hàng", "sms", "card", "thẻ", "viettel", "mobifone", "vinaphone" };

    private void Awake()
    {
        // Caps rendering at 30 frames per second for the whole app.
        Application.targetFrameRate = 30;
        instance = this;
        // Keeps this object, with its coroutines and its repeating UpdateCubeia call, alive when
        // scenes change, so the socket keeps being polled in every scene.
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Order matters: Init fills the game maps before any packet or config parse reads them, and
    /// the config, update, reload and Facebook coroutines then run side by side.
    /// </summary>
    void Start()
    {
        // Starts push notifications; opened notifications go to the empty handler below.
        OneSignal.StartInit(GameConfig.appKey, GameConfig.senderId).HandleNotificationOpened(HandleNotificationOpened).EndInit();

        // Default publisher id. ParseServerConfig overwrites it from "publisher", but on a first
        // launch the registration form in RetryConfigDownload is posted before any parse, so it
        // sends this default.
        GameConfig.platformId = "unityv2_android_offical";

        Init();
        GameBootstrap.InitializeAll();
        // A wait of 0 still yields once, so the config decision happens on a later frame, after
        // Start_FB has begun.
        StartCoroutine(WaitThenLoadConfig(0));
        StartCoroutine(DoUpdate());
        // Waits for the cached config to be applied, then starts a fresh download.
        StartCoroutine(ReloadConfigWhenReady());
        StartCoroutine(Start_FB());

        SocketIOController.instance.Connect();

        // Only logs the push user id once the SDK reports it.
        OneSignal.IdsAvailable(IdsAvailable);
    }

    void IdsAvailable(string userID, string pushToken)
    {
        Logger.LogMessage("  ==============userID: " + userID, null);
    }

    // Handle notification when it's opened.
    static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
    }

    /// <summary>
    /// Waits for the end of the first frame, stops the screen from sleeping, then polls the socket
    /// every 0.02 s for the rest of the app's life.
    /// </summary>
    IEnumerator DoUpdate()
    {
        yield return new WaitForEndOfFrame();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        InvokeRepeating("UpdateCubeia", 0f, 0.02f);
    }

    /// <summary>
    /// Handles incoming socket events on the main thread, and only while a client exists and is
    /// connected.
    /// </summary>
    void UpdateCubeia()
    {
        if (cubeia != null && cubeia.IsConnected())
            cubeia.ProcessEvents();
    }

    /// <summary>
    /// Chooses between downloading the config and parsing the cached copy after the given delay.
    /// </summary>
    public IEnumerator WaitThenLoadConfig(float timeWait)
    {
        yield return new WaitForSeconds(timeWait);
        // IsLoadedConfig 0 means no server config has been stored yet, so it must be downloaded. After
        // a successful download it is set to 1, and later launches parse the stored copy first.
        if (GameBootstrap.PrefsStore.IsLoadedConfig == 0)
        {
            StartCoroutine(RetryConfigDownload(0f));
        }
        else
        {
            ParseServerConfig();
        }
    }

    /// <summary>
    /// Applies the cached config JSON to the static settings in the order written. Most keys are
    /// read with ToString on the indexer result, so a missing key throws at that point: settings
    /// before it stay applied, settings after it keep their old values, and the IP table is not
    /// rebuilt.
    /// </summary>
    public void ParseServerConfig()
    {
        try
        {
            JObject jsonParse = JObject.Parse(GameBootstrap.PrefsStore.ConfigJson);
            Logger.LogMessage(jsonParse.ToString(), null);

            // The two urldt keys are optional; most other keys below are required.
            if (jsonParse["urldt1"] != null)
            {
                ServerConfig.DoThuCardUrl = jsonParse["urldt1"].ToString();
            }

            if (jsonParse["urldt2"] != null)
            {
                ServerConfig.DoThuItemUrl = jsonParse["urldt2"].ToString();
            }

            // Cleared first, so a parse that fails part way leaves only the items added before the
            // failure.
            ListItemHelpHu.Clear();

            // "hu" holds three parallel arrays. With mc [100, 500], tl [2, 3] and gold [10, 20],
            // two items are built: (100, 2, 10) and (500, 3, 20). If tl or gold is shorter than
            // mc, indexing throws and the catch runs.
            JObject nHu = JObject.Parse(jsonParse["hu"].ToString());

            JArray jaMC = JArray.Parse(nHu["mc"].ToString());
            JArray jaTL = JArray.Parse(nHu["tl"].ToString());
            JArray jaGOLD = JArray.Parse(nHu["gold"].ToString());

            for (int i = 0; i < jaMC.Count; i++)
            {
                TimestampSet item = new TimestampSet();
                item.Stake = long.Parse(jaMC[i].ToString());
                item.Rate = long.Parse(jaTL[i].ToString());
                item.Gold = long.Parse(jaGOLD[i].ToString());
                ListItemHelpHu.Add(item);
            }


            // Both rank arrays are written by fixed index 0 to 4, so each must already have at
            // least five slots.
            ServerConfig.vuaBaiRankUrls[0] = jsonParse["url_dungsi_homqua"].ToString();
            ServerConfig.vuaBaiRankUrls[1] = jsonParse["url_dungsi_tuan"].ToString();
            ServerConfig.vuaBaiRankUrls[2] = jsonParse["url_dungsi_thang"].ToString();
            ServerConfig.vuaBaiRankUrls[3] = jsonParse["url_dungsi_giaituan"].ToString();
            ServerConfig.vuaBaiRankUrls[4] = jsonParse["url_dungsi_giaithang"].ToString();

            ServerConfig.caoThuRankUrls[0] = jsonParse["url_caothu_homqua"].ToString();
            ServerConfig.caoThuRankUrls[1] = jsonParse["url_caothu_ngay"].ToString();
            ServerConfig.caoThuRankUrls[2] = jsonParse["url_caothu_tuan"].ToString();
            ServerConfig.caoThuRankUrls[3] = jsonParse["url_caothu_thang"].ToString();
            ServerConfig.caoThuRankUrls[4] = jsonParse["url_caothu_giaithuong"].ToString();

            ServerConfig.GroupUrl = jsonParse["groupURL"].ToString();
            ServerConfig.FanpageUrl = jsonParse["fanpageURL"].ToString();

            ServerConfig.VuaBaiIntroUrl = jsonParse["url_dungsi_gioithieu"].ToString();
            ServerConfig.HuIntroUrl = jsonParse["urlgthu"].ToString();

            // The two payment URLs are stored in ServerConfig.configJson and fallbackUrl under
            // those names.
            ServerConfig.configJson = jsonParse["url_payment_config"].ToString();
            ServerConfig.fallbackUrl = jsonParse["url_payment_card"].ToString();
            Logger.LogMessage("LinkFixed.URL_POAYMOENOTO_CONFIG:  " + ServerConfig.configJson, null);
            Logger.LogMessage("LinkFixed.URL_POAYMOENOTO_COARODE:  " + ServerConfig.fallbackUrl, null);
            // The tracking URL is replaced only by a non-empty value, so an empty string in the
            // config keeps the current one.
            string urlTrackingEvent = jsonParse["urlTrackingEvent"].ToString();
            if (!string.IsNullOrEmpty(urlTrackingEvent))
                ServerConfig.trackingUrl = urlTrackingEvent;

            // Replaces the default publisher set in Start; later registration forms and user tags
            // send this value.
            GameConfig.platformId = jsonParse["publisher"].ToString();

            // bool.Parse ignores case, and a JSON boolean prints as "True" or "False", so both
            // JSON booleans and quoted "true"/"false" strings are accepted.
            GameConfig.checkMobileNetwork = bool.Parse(jsonParse["checkMobileNetwork"].ToString());
            GameConfig.gameNotification = bool.Parse(jsonParse["gamenotification"].ToString());

            // The iap, sms, card and atm keys feed these four flags. autoSort and vibrateOn also
            // turn word filtering on in BlockBadWord when false, and CheckNetwork may later clear
            // them.
            GameConfig.showAvatars = bool.Parse(jsonParse["iap"].ToString());
            GameConfig.autoSort = bool.Parse(jsonParse["sms"].ToString());
            GameConfig.vibrateOn = bool.Parse(jsonParse["card"].ToString());
            GameConfig.atmEnabled = bool.Parse(jsonParse["atm"].ToString());

            GameConfig.rateEnabled = bool.Parse(jsonParse["rate"].ToString());
            // updateMode picks which update popup RetryConfigDownload shows after a download; the
            // text and target come from the four keys that follow.
            GameConfig.updateMode = int.Parse(jsonParse["updatemode"].ToString());
            GameConfig.updateOption1 = jsonParse["updateop1"].ToString();
            GameConfig.updateOption2 = jsonParse["updateop2"].ToString();
            GameConfig.updateMessage = jsonParse["updatemsg"].ToString();
            GameConfig.updateTarget = jsonParse["updatetarget"].ToString();
            GameConfig.facebookPrivateAppId = jsonParse["fbprivateappid"].ToString();

            GameConfig.isTaiXiuEnabled = bool.Parse(jsonParse["isTx"].ToString());

            // Optional key: ListBetTaiXiu is rebuilt only when "bet_tx" is present.
            if (jsonParse["bet_tx"] != null)
            {
                JArray bet_tx = JArray.Parse(jsonParse["bet_tx"].ToString());
                instance.ListBetTaiXiu.Clear();
                for (int i = 0; i < bet_tx.Count; i++)
                {
                    instance.ListBetTaiXiu.Add(int.Parse(bet_tx[i].ToString()));
                }
            }


            // The "bank" value is a nested JSON object parsed by GenerateSafeScore; a failure
            // there also jumps to the catch below.
            GenerateSafeScore(jsonParse["bank"].ToString());

            UrlBuilder.avatarBuild = jsonParse["avatar_build"].ToString();
            GameConfig.avatarCount = int.Parse(jsonParse["avatar_count"].ToString());
            // The texture array is sized only on the first parse; a later change to avatar_count
            // does not resize it.
            if (GameConfig.avatarTextures == null)
            {
                GameConfig.avatarTextures = new Texture2D[GameConfig.avatarCount];
            }

            // Entries 1001 and 1112 switch off showChat and showEmotes. Every other entry is
            // appended to disabledGameIds, which is not cleared here.
            string[] disableGames = jsonParse["disablegames"].ToString().Split(';');
            for (int i = 0; i < disableGames.Length; i++)
            {
                if (disableGames[i].Equals(1001.ToString()))
                {
                    GameConfig.showChat = false;
                }
                else if (disableGames[i].Equals(1112.ToString()))
                {
                    GameConfig.showEmotes = false;
                }
                else
                {
                    GameConfig.disabledGameIds.Add(disableGames[i]);
                }
            }

            // serverIp is the address ReConnectedCubeia reconnects to.
            GameConfig.serverIp = jsonParse["defaultip"].ToString();
            GameConfig.hotline = jsonParse["hotline"].ToString();
            GameConfig.FacebookAppId = jsonParse["fbappid"].ToString();

            // gameIds is replaced as a whole, and keeps the order of "listGame".
            JArray jsonsListIDGame = JArray.Parse(jsonParse["listGame"].ToString());
            GameConfig.gameIds = new string[jsonsListIDGame.Count];
            for (int i = 0; i < jsonsListIDGame.Count; i++)
            {
                GameConfig.gameIds[i] = jsonsListIDGame[i].ToString();
            }

            // A player with no stored game gets the first listed id. An empty "listGame" makes
            // this index throw, so the catch runs.
            if (string.IsNullOrEmpty(GameBootstrap.PrefsStore.CurrentGameId))
            {
                GameBootstrap.PrefsStore.CurrentGameId = GameConfig.gameIds[0];
            }
            // This runs last, so the IP table is rebuilt only after the whole config above has
            // parsed without an exception.
            ProcessGetListIPSuccess(jsonParse);
        }
        catch (Exception e)
        {
            // The error is logged and not rethrown, so callers such as RetryConfigDownload
            // continue as if the parse succeeded.
            Logger.LogException(e, null);
            // A stored copy that fails to parse is still followed by the fresh download.
            isUpdatedData = true;
        }
    }

    /// <summary>
    /// Rebuilds the game id to IP and game id to tai xiu maps from "ip_list", clearing the flag
    /// first and setting it again only at the end. On duplicate ids the first entry wins: [{id
    /// 8005, ip A, tx true}, {id 8005, ip B, tx false}] leaves 8005 mapped to A and true.
    /// </summary>
    private void ProcessGetListIPSuccess(JObject jsonParse)
    {
        isUpdatedData = false;

        JArray jsonsListIP = JArray.Parse(jsonParse["ip_list"].ToString());
        GameConfig.gameIpMap.Clear();
        GameConfig.gameTaiXiuMap.Clear();
        for (int i = 0; i < jsonsListIP.Count; i++)
        {
            JObject objectItem = JObject.Parse(jsonsListIP[i].ToString());
            string gameID = objectItem["id"].ToString();
            if (!GameConfig.gameIpMap.ContainsKey(gameID))
                GameConfig.gameIpMap.Add(gameID, objectItem["ip"].ToString());

            if (!GameConfig.gameTaiXiuMap.ContainsKey(gameID))
                GameConfig.gameTaiXiuMap.Add(gameID, bool.Parse(objectItem["tx"].ToString()));
        }
        isUpdatedData = true;
    }

    /// <summary>
    /// On a first launch the flag is first set by the parse at the end of RetryConfigDownload, so a
    /// second download follows the first.
    /// </summary>
    IEnumerator ReloadConfigWhenReady()
    {
        // This waits until a cached config has been fully applied by ProcessGetListIPSuccess, or
        // has failed to parse. It then resets the counter and fetches a fresh copy over the network.
        yield return new WaitUntil(() => { return isUpdatedData; });
        // The counter is cleared so the guard in RetryConfigDownload lets this run start.
        countUpdateConfig = 0;
        StartCoroutine(RetryConfigDownload(0f));
    }

    /// <summary>
    /// Runs the whole online config chain: the links JSON, asset config, a one-time registration,
    /// the update-info config, parsing, the update popup, load-time tracking and the network check.
    /// Any request error resets the counter and schedules a new attempt one second later, with no
    /// limit on attempts.
    /// </summary>
    public IEnumerator RetryConfigDownload(float timeWait)
    {
        // timeStart is reset whenever the counter is 0 on entry. Failed attempts clear the counter
        // before retrying, so the tracked load time covers only the last attempt, including its
        // one-second wait.
        if (countUpdateConfig == 0)
        {
            timeStart = Time.realtimeSinceStartup;
        }
        yield return new WaitForSeconds(timeWait);

        isLoadedConfig = false;
        // A call made while another download holds the counter at 1 ends here, so only one chain
        // runs at a time.
        if (countUpdateConfig != 0)
            yield break;

        // Marks this run as the active download until it fails or finishes.
        countUpdateConfig = 1;
        linkwww = new WWW(ServerConfig.configLinksUrl);
        yield return linkwww;
        if (!string.IsNullOrEmpty(linkwww.error))
        {
            if (PopupAndLoadingScript.instance.objLoading != null)
            {
                PopupAndLoadingScript.instance.HideLoading();
            }
            // The failed attempt resets the counter to 0 before scheduling the next call one
            // second later.
            countUpdateConfig = 0;
            isLoadedConfig = false;
            StartCoroutine(RetryConfigDownload(1f));
            yield break;
        }

        JObject jsonLinks = JObject.Parse(linkwww.text);
        string assetConfigUrl = string.Empty;
        // "config_asset_unity" is optional; an empty or absent value keeps the current cdnBaseUrl.
        if (jsonLinks["config_asset_unity"] != null)
        {
            assetConfigUrl = jsonLinks["config_asset_unity"].ToString();
            if (!string.IsNullOrEmpty(assetConfigUrl))
            {
                ServerConfig.cdnBaseUrl = assetConfigUrl;
            }
        }
        // Asset config loading is started but not awaited; the chain goes on at once.
        StartCoroutine(LoadAssetBundle.instance.LoadAssetConfig(ServerConfig.cdnBaseUrl));

        // Both URLs are required; a missing key throws out of this coroutine.
        string registerUrl = jsonLinks["url_dis_register"].ToString();
        ServerConfig.RegisterUrl = registerUrl;
        string updateInfoUrl = jsonLinks["url_dis_get_update_info"].ToString();
        ServerConfig.UpdateInfoUrl = updateInfoUrl;

        // Registration runs once per install. The returned id is stored in DisId, and later
        // launches skip this request.
        if (string.IsNullOrEmpty(GameBootstrap.PrefsStore.DisId))
        {
            // Registration form; operatorID 5200 matches the operatorid sent in SendLoginRequest.
            WWWForm form = new WWWForm();
            form.AddField("bundleID", Application.identifier);
            form.AddField("version", Application.version);
            form.AddField("operatorID", 5200);
            form.AddField("publisher", GameConfig.platformId);
            form.AddField("os", Application.platform.ToString());

            linkwww = new WWW(registerUrl, form);
            yield return linkwww;
            if (!string.IsNullOrEmpty(linkwww.error))
            {
                countUpdateConfig = 0;
                // A failed registration leaves DisId empty, so the retried run registers again.
                StartCoroutine(RetryConfigDownload(1f));
                yield break;
            }

            JObject jsonParse = JObject.Parse(linkwww.text);
            GameBootstrap.PrefsStore.DisId = jsonParse["id"].ToString();
        }

        // UpdateInfoUrl is read fresh from the links JSON on each attempt, so the placeholders are
        // always replaced in an unmodified template, for example "...?d=%dis_id%&u=%dev_id%"
        // becomes the stored DisId and the device id.
        ServerConfig.UpdateInfoUrl = ServerConfig.UpdateInfoUrl.Replace("%dis_id%", GameBootstrap.PrefsStore.DisId);
        ServerConfig.UpdateInfoUrl = ServerConfig.UpdateInfoUrl.Replace("%dev_id%", SystemInfo.deviceUniqueIdentifier);

        linkwww = new WWW(ServerConfig.UpdateInfoUrl);
        yield return linkwww;
        if (!string.IsNullOrEmpty(linkwww.error))
        {
            countUpdateConfig = 0;
            StartCoroutine(RetryConfigDownload(1f));
            yield break;
        }

        // The raw text is stored and the flag set before parsing, so the next launch takes the
        // cached path in WaitThenLoadConfig.
        GameBootstrap.PrefsStore.ConfigJson = linkwww.text;
        GameBootstrap.PrefsStore.IsLoadedConfig = 1;
        ParseServerConfig();

        PanelMessageSytem messageUpdate = PopupAndLoadingScript.instance.messageUpdate;
        // Mode 1 shows the message with a callback that opens updateTarget; mode 2 shows an OK
        // message that opens updateTarget and then quits; mode 3 shows the message alone; mode 4
        // shows an OK message that quits. Any other value shows nothing.
        switch (GameConfig.updateMode)
        {
            case 1:
                messageUpdate.SetButtonText(GameConfig.updateOption1, GameConfig.updateOption2);
                messageUpdate.ShowMessage(GameConfig.updateMessage, () =>
                {
                    Application.OpenURL(GameConfig.updateTarget);
                });
                break;
            case 2:
                messageUpdate.SetButtonText(GameConfig.updateOption1, GameConfig.updateOption2);
                messageUpdate.ShowMessageOk(GameConfig.updateMessage, () =>
                {
                    Application.OpenURL(GameConfig.updateTarget);
                    QuitApplication();
                });
                break;
            case 3:
                messageUpdate.SetButtonText(GameConfig.updateOption1, GameConfig.updateOption2);
                messageUpdate.ShowMessage(GameConfig.updateMessage);
                break;
            case 4:
                messageUpdate.SetButtonText(GameConfig.updateOption1, GameConfig.updateOption2);
                messageUpdate.ShowMessageOk(GameConfig.updateMessage, () =>
                {
                    QuitApplication();
                });
                break;
        }

        isLoadedConfig = true;
        // Example: timeStart 2.0 and a finish at 5.5 s since startup report 3.5 s to the tracker.
        float loadTime = Time.realtimeSinceStartup - timeStart;
        SocketIOController.instance.TrackLoadConfig(loadTime);
        // Clearing the counter lets the run queued by ReloadConfigWhenReady pass the guard.
        countUpdateConfig = 0;
        CheckNetwork();
    }

    /// <summary>
    /// Runs only when the config's checkMobileNetwork is true. With no ready SIM, or with a carrier
    /// name that contains none of the three listed names, it clears autoSort, showChat and
    /// vibrateOn, which also turns on alert filtering in BlockBadWord.
    /// </summary>
    void CheckNetwork()
    {
        if (GameConfig.checkMobileNetwork)
        {
            int simReady = CarrierHelper.CheckSimReady();
            Logger.LogMessage("Sim ready:  " + simReady, null);
            if (simReady == 0)
            {
                GameConfig.autoSort = false;
                GameConfig.showChat = false;
                GameConfig.vibrateOn = false;
                return;
            }

            string networkName = CarrierHelper.GetNetworkName();
            Logger.LogMessage("Name net:  " + networkName, null);
            if (!string.IsNullOrEmpty(networkName) &&
                 (networkName.ToUpper().Contains("VIETTEL")
                 || networkName.ToUpper().Contains("MOBIFONE")
                 || networkName.ToUpper().Contains("VINAPHONE")
                 ))
            {

            }
            else
            {
                GameConfig.autoSort = false;
                GameConfig.showChat = false;
                GameConfig.vibrateOn = false;
            }
        }
    }

    /// <summary>
    /// Facebook
    /// </summary>
    IEnumerator Start_FB()
    {
        PopupAndLoadingScript.instance.ShowLoading();
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(OnInitComplete, OnHideUnity, null);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
        }

        // When a private app id is set, the SDK is initialized again with that id and activated at
        // once.
        if (!string.IsNullOrEmpty(GameConfig.facebookPrivateAppId))
        {
            FB.Init(GameConfig.facebookPrivateAppId, null, true, true, true, false, true, null, "en_US", null, null);
            FB.ActivateApp();
        }

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Callback of the first FB.Init; it hides the loading popup whether or not initialization
    /// succeeded.
    /// </summary>
    private void OnInitComplete()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            Logger.LogErrorMessage("Failed to Initialize the Facebook SDK", null);
        }
        PopupAndLoadingScript.instance.HideLoading();
    }

    /// <summary>
    /// Setting Time.timeScale to 0 also stops every WaitForSeconds in this class, so config
    /// retries, reconnects and packet retries wait until the game is shown again.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// Rebuilds the safe values and fees from the "bank" object. Both lists are cleared first;
    /// "value" and "fee" are read as separate arrays, so their lengths can differ. A parse error
    /// propagates to ParseServerConfig's catch with the lists partly filled.
    /// </summary>
    void GenerateSafeScore(string _str)
    {
        PlayerState.safeValues.Clear();
        PlayerState.safeFees.Clear();

        JObject param = JObject.Parse(_str);
        PlayerState.vipMinSafe = int.Parse(param["vipminsafe"].ToString());
        PlayerState.vipMin = int.Parse(param["vipmin"].ToString());
        JArray jaValues = JArray.Parse(param["value"].ToString());
        for (int i = 0; i < jaValues.Count; i++)
        {
            PlayerState.safeValues.Add(long.Parse(jaValues[i].ToString()));
        }
        JArray jaFees = JArray.Parse(param["fee"].ToString());
        for (int i = 0; i < jaFees.Count; i++)
        {
            PlayerState.safeFees.Add(int.Parse(jaFees[i].ToString()));
        }
    }

    /// <summary>
    /// Builds the login packet, with a JSON text as the user field, and sends it only while the
    /// socket is connected; when it is not connected, nothing is sent and nothing is scheduled.
    /// Example user field: {"Userid":1,"Username":"name","From":"mbacay","gameid":"8005",...}.
    /// </summary>
    public void SendLoginRequest()
    {
        LoginRequestPacket loginPacket = new LoginRequestPacket();
        JObject loginData = new JObject();
        loginData["Userid"] = 1;
        // When LoginType is 1, the literal "1" is sent as the username instead of the stored
        // player name.
        loginData["Username"] = GameBootstrap.PrefsStore.LoginType == 1 ? "1" : GameBootstrap.PrefsStore.PlayerName;
        loginData["From"] = "mbacay";
        loginData["gameid"] = GameBootstrap.PrefsStore.CurrentGameId;
        loginData["deviceId"] = SystemInfo.deviceUniqueIdentifier;
        loginData["Signid"] = "YOUR_SIGN_ID";
        loginPacket.user = loginData.ToString();
        loginPacket.password = GameBootstrap.PrefsStore.Password;
        loginPacket.operatorid = 5200;
        // cubeia must already be assigned; this check does not test it for null.
        if (cubeia.IsConnected())
        {
            // isConnecting is set just before sending.
            GameConfig.isConnecting = true;
            instance.cubeia.SendPacket(loginPacket);
            StopCoroutine(RetryLogin());
            countPingComplete = 0;
        }
    }

    /// <summary>
    /// Sends the login again after one second.
    /// </summary>
    IEnumerator RetryLogin()
    {
        yield return new WaitForSeconds(1f);
        SendLoginRequest();
    }

    /// <summary>
    /// Closes every lobby popup scene that is loaded, plus the alert. The taixiu scene is closed
    /// only while the login scene is loaded.
    /// </summary>
    public void UnloadLobbyScenes()
    {
        PopupAndLoadingScript.instance.messageSytem.HideAlert();

        if (SceneManager.GetSceneByName("login").isLoaded)
        {
            UnloadSceneIfLoaded("taixiu");
        }


        UnloadSceneIfLoaded("banh");

        UnloadSceneIfLoaded("setting");
        UnloadSceneIfLoaded("mail");
        UnloadSceneIfLoaded("info_player");
        UnloadSceneIfLoaded("poaymoenoto");
        UnloadSceneIfLoaded("register");
        UnloadSceneIfLoaded("select_type_play");
        UnloadSceneIfLoaded("gopy");

        UnloadSceneIfLoaded("invite_friend");
        UnloadSceneIfLoaded("vuabai");
        UnloadSceneIfLoaded("caothu");
        UnloadSceneIfLoaded("chat");
        UnloadSceneIfLoaded("dothu");
        UnloadSceneIfLoaded("create_table");
        UnloadSceneIfLoaded("read_mail");
        UnloadSceneIfLoaded("history_hu");
        UnloadSceneIfLoaded("change_bet");
    }

    /// <summary>
    /// After the casino scenes are unloaded, the snapshot, create-table and table listeners and
    /// CurrentCasino are cleared, so later packets of those kinds are not handed to a table that is
    /// gone.
    /// </summary>
    public void UnloadCasinoScenes()
    {
        UnloadSceneIfLoaded("tlmn");
        UnloadSceneIfLoaded("tala");
        UnloadSceneIfLoaded("sam");
        UnloadSceneIfLoaded("poker");
        UnloadSceneIfLoaded("maubinh");
        UnloadSceneIfLoaded("mini_dice");
        UnloadSceneIfLoaded("xocdia");
        UnloadSceneIfLoaded("xito");
        UnloadSceneIfLoaded("lieng");

        cubeia.SetSnapshotListener(null);
        cubeia.SetCreateTableListener(null);
        cubeia.SetTableListener(null);
        CurrentCasino = null;
    }

    /// <summary>
    /// Only a loaded scene is unloaded, so callers can list scenes without checking each one.
    /// </summary>
    public void UnloadSceneIfLoaded(string nameScene)
    {
        if (SceneManager.GetSceneByName(nameScene).isLoaded)
            SceneManager.UnloadSceneAsync(nameScene);
    }

    /// <summary>
    /// Sets the card type and loads the casino scene for the current game id. Ids 8013 and 8027
    /// load a scene without setting a card type, so the previous type stays in effect. The tai xiu
    /// button follows the game's map entry when tai xiu is on, stays as it was when the game has no
    /// entry, and is hidden when tai xiu is off.
    /// </summary>
    public void LoadCasinoForGameId()
    {
        // CurrentGameId holds the selected game id and must parse as an int. 8002, 8007 and 8011 load
        // no scene, so CurrentCasino stays unset for them.
        switch (int.Parse(GameBootstrap.PrefsStore.CurrentGameId))
        {
            case 8002: //Ba Cay
                Card.SetTypeGame(0);
                break;
            case 8003: //xito
                Card.SetTypeGame(69);
                // CurrentCasino is assigned in the load callback, so until the scene has loaded it
                // keeps its earlier value.
                LoadAssetBundle.LoadScene("xito", "xito", () => { CurrentCasino = XiToView.instance; }, 0.01f);
                break;
            case 8004: //Mau Binh
                Card.SetTypeGame(99);
                LoadAssetBundle.LoadScene("maubinh", "maubinh", () =>
                {
                    CurrentCasino = MauBinhViewScript.instance;
                }, 0.01f);
                break;
            case 8005: //TLMN
                Card.SetTypeGame(1);
                LoadAssetBundle.LoadScene("tlmn", "tlmn", () => { CurrentCasino = TLMNViewScript.instance; },
                    0.01f);
                break;
            case 8006: //Phom
                Card.SetTypeGame(0);
                LoadAssetBundle.LoadScene("tala", "tala", () => { CurrentCasino = TaLaView.instance; }, 0.01f);
                break;
            case 8007: //Chan
                break;
            case 8008: //Poker
                Card.SetTypeGame(99);
                LoadAssetBundle.LoadScene("poker", "poker", () => { CurrentCasino = PokerView.instance; },
                    0.01f);
                break;
            case 8010: //Lieng
                Card.SetTypeGame(0);
                LoadAssetBundle.LoadScene("lieng", "lieng", () => { CurrentCasino = LiengView.instance; },
                    0.01f);
                break;
            case 8011: //Gate
                break;
            case 8012: //SAM
                Card.SetTypeGame(1);
                LoadAssetBundle.LoadScene("sam", "sam", () => { CurrentCasino = SamView.instance; }, 0.01f);
                break;
            case 8013: //xoc dia
                LoadAssetBundle.LoadScene("xocdia", "xocdia", () => { CurrentCasino = XocDiaView.instance; },
                    0.01f);
                break;
            case 8027: //Mini Dice
                LoadAssetBundle.LoadScene("mini_dice", "mini_dice", () => { CurrentCasino = MiniDiceViewScript.instance; },
                    0.01f);
                break;
        }
        if (GameConfig.isTaiXiuEnabled)
        {
            if (GameConfig.gameTaiXiuMap.ContainsKey(GameBootstrap.PrefsStore.CurrentGameId))
            {
                var isTaixiu = GameConfig.gameTaiXiuMap[GameBootstrap.PrefsStore.CurrentGameId];
                PopupAndLoadingScript.instance.objTaiXiu.SetActive(isTaixiu);
            }
        }
        else
        {
            PopupAndLoadingScript.instance.objTaiXiu.SetActive(false);
        }
    }

    /// <summary>
    /// Khi chay ngam goi ham nay
    /// </summary>
    void OnApplicationPause(bool fs)
    {
        isPaused = fs;
        if (!SceneManager.GetSceneByName("login").isLoaded && !isPaused)
        {
            StartCoroutine(ReConnectedCubeia());
        }
    }

    /// <summary>
    /// Checks the connection every 2 s. Starting from 0, it makes six connect attempts; the seventh
    /// failed check shows a retry dialog. A successful check resets the counter.
    /// </summary>
    IEnumerator ReConnectedCubeia()
    {
        yield return new WaitForSeconds(2f);
        if (cubeia != null)
        {
            if (!cubeia.IsConnected())
            {
                if (countTimeConnect < 6)
                {
                    cubeia.Connect(GameConfig.serverIp, GameConfig.ConnectionPortPrimary);
                    countTimeConnect ++;
                    StartCoroutine(ReConnectedCubeia());
                }
                else
                {
                    PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("reconect_retry"),
                        () =>
                        {
                            // Retry leaves the counter at 6, so if the next check still fails the
                            // dialog appears again instead of more automatic attempts.
                            StartCoroutine(ReConnectedCubeia());
                        }, () =>
                        {
                            // Giving up returns to login and resets the first-connect flag and the
                            // counter.
                            LoadAssetBundle.LoadScene("login", "login", null, 0.01f);
                            isConnectedFirstTime = false;
                            countTimeConnect = 0;
                        });
                }
            }
            else
            {
                countTimeConnect = 0;
            }
        }
    }

    /// <summary>
    /// Closes both sockets on exit; the game socket only if it exists.
    /// </summary>
    void OnApplicationQuit()
    {
        if (cubeia != null)
        {
            cubeia.CloseSocket();
        }
        SocketIOController.instance.CloseSocket();
    }

    /// <summary>
    /// Called once from Start. Id 8031 has an entry in all three maps, but LoadCasinoForGameId has
    /// no case for it, so selecting it loads no scene.
    /// </summary>
    void Init()
    {
        // The same game ids are keys in gameIconMap, nameMap and gameSceneMap. gameSceneMap values must equal
        // scene names, because packet routing looks scenes up by them.
        GameConfig.gameIconMap.Add(8002.ToString(), "icon_bacay");
        GameConfig.gameIconMap.Add(8003.ToString(), "icon_xito");
        GameConfig.gameIconMap.Add(8004.ToString(), "icon_maubinh");
        GameConfig.gameIconMap.Add(8005.ToString(), "icon_tlmn");
        GameConfig.gameIconMap.Add(8006.ToString(), "icon_phom");
        GameConfig.gameIconMap.Add(8007.ToString(), "icon_chan");
        GameConfig.gameIconMap.Add(8008.ToString(), "icon_poker");
        GameConfig.gameIconMap.Add(8010.ToString(), "icon_lieng");
        GameConfig.gameIconMap.Add(8011.ToString(), "icon_gate");
        GameConfig.gameIconMap.Add(8012.ToString(), "icon_sam");
        GameConfig.gameIconMap.Add(8013.ToString(), "icon_xocdia");
        GameConfig.gameIconMap.Add(8027.ToString(), "icon_minidice");
        GameConfig.gameIconMap.Add(8031.ToString(), "icon_chuabiet");

        GameConfig.nameMap.Add(8002.ToString(), "Ba Cây");
        GameConfig.nameMap.Add(8003.ToString(), "Xì Tố");
        GameConfig.nameMap.Add(8004.ToString(), "Mậu Binh");
        GameConfig.nameMap.Add(8005.ToString(), "Tiến Lên");
        GameConfig.nameMap.Add(8006.ToString(), "Phỏm");
        GameConfig.nameMap.Add(8007.ToString(), "Chắn");
        GameConfig.nameMap.Add(8008.ToString(), "Poker");
        GameConfig.nameMap.Add(8010.ToString(), "Liêng");
        GameConfig.nameMap.Add(8011.ToString(), "Gate");
        GameConfig.nameMap.Add(8012.ToString(), "Sâm");
        GameConfig.nameMap.Add(8013.ToString(), "Xóc Đĩa");
        GameConfig.nameMap.Add(8027.ToString(), "Mini Dice");
        GameConfig.nameMap.Add(8031.ToString(), "Chưa ");

        GameConfig.gameSceneMap.Add(8002.ToString(), "bacay");
        GameConfig.gameSceneMap.Add(8003.ToString(), "xito");
        GameConfig.gameSceneMap.Add(8004.ToString(), "maubinh");
        GameConfig.gameSceneMap.Add(8005.ToString(), "tlmn");
        GameConfig.gameSceneMap.Add(8006.ToString(), "tala");
        GameConfig.gameSceneMap.Add(8007.ToString(), "chan");
        GameConfig.gameSceneMap.Add(8008.ToString(), "poker");
        GameConfig.gameSceneMap.Add(8010.ToString(), "lieng");
        GameConfig.gameSceneMap.Add(8011.ToString(), "gate");
        GameConfig.gameSceneMap.Add(8012.ToString(), "sam");
        GameConfig.gameSceneMap.Add(8013.ToString(), "xocdia");
        GameConfig.gameSceneMap.Add(8027.ToString(), "mini_dice");
        GameConfig.gameSceneMap.Add(8031.ToString(), "chua_biet");
    }

    /// <summary>
    /// ===============Cubeia Listener========================
    /// </summary>
    public IEnumerator DispatchProtocolToListener(ProtocolObject packet, Listener.DataListener onComplete)
    {
        yield return new WaitForEndOfFrame();
        if (onComplete != null)
        {
            StartCoroutine(onComplete(packet));
        }
        else
        {
            yield return new WaitForSeconds(0.01f);
            StartCoroutine(DispatchProtocolToListener(packet, onComplete));
        }
    }

    /// <summary>
    /// The same packet may go to both listeners in turn if both the login and lobby scenes are
    /// loaded.
    /// </summary>
    public void RouteProtocolToScenes(ProtocolObject packet)
    {
        if (SceneManager.GetSceneByName("login").isLoaded && cubeia.DisconnectListener != null)
        {
            StartCoroutine(DispatchProtocolToListener(packet, cubeia.DisconnectListener));
        }

        if (SceneManager.GetSceneByName("lobby").isLoaded && cubeia.JoinListener != null)
        {
            StartCoroutine(DispatchProtocolToListener(packet, cubeia.JoinListener));
        }
    }

    /// <summary>
    /// Decodes the service data as UTF-8 JSON with "evt" and "data". salert and saon texts are
    /// shown unless BlockBadWord blocks them; other events go to GameListener. The packet then goes
    /// to a listener chosen by the loaded scene, and the login, lobby and room cases return early.
    /// </summary>
    public void HandleServiceTransport(ProtocolObject packet)
    {
        ServiceTransportPacket serviceTransportPacket = (ServiceTransportPacket) packet;
        string json = Encoding.UTF8.GetString(serviceTransportPacket.servicedata);
        JObject jObject = JObject.Parse(json);
        // "evt" is required; a payload without it throws here.
        string evtType = jObject["evt"].ToString();

        if (evtType.Equals("salert"))
        {
            string message = jObject["data"].ToString();
            if (!BlockBadWord(message))
                PopupAndLoadingScript.instance.alert.showThisPriorityAlert(message);
        }
        else if (evtType.Equals("saon"))
        {
            string message = jObject["data"].ToString();
            if (!BlockBadWord(message))
                PopupAndLoadingScript.instance.alert.ShowMessage(message);
        }
        else if (cubeia.GameListener != null)
        {
            StartCoroutine(DispatchProtocolToListener(packet, cubeia.GameListener));
        }


        // While login is loaded, the packet goes to ConnectionListener and the method ends, so the
        // snapshot and ltv steps below are skipped.
        if (SceneManager.GetSceneByName("login").isLoaded && cubeia.ConnectionListener != null)
        {
            StartCoroutine(DispatchProtocolToListener(packet, cubeia.ConnectionListener));
            return;
        }

        if (SceneManager.GetSceneByName("lobby").isLoaded)
        {
            if (cubeia.LogoutListener != null)
            {
                StartCoroutine(DispatchProtocolToListener(packet, cubeia.LogoutListener));
            }
            return;
        }

        if (SceneManager.GetSceneByName("room").isLoaded)
        {
            if (cubeia.LeaveListener != null)
            {
                StartCoroutine(DispatchProtocolToListener(packet, cubeia.LeaveListener));
            }
            return;
        }

        // When the game id has no entry in gameSceneMap, the scene name stays empty, no scene matches,
        // and the snapshot dispatch is skipped.
        string nameScene = string.Empty;
        if (GameConfig.gameSceneMap.ContainsKey(GameBootstrap.PrefsStore.CurrentGameId))
        {
            nameScene = GameConfig.gameSceneMap[GameBootstrap.PrefsStore.CurrentGameId];
        }

        // The snapshot listener gets the packet only while the current game's scene is loaded.
        if (SceneManager.GetSceneByName(nameScene).isLoaded && cubeia.SnapshotListener != null)
        {
            StartCoroutine(DispatchProtocolToListener(packet, cubeia.SnapshotListener));
        }

        // An ltv event is parsed only when none of login, lobby or room is loaded, because those
        // branches return earlier.
        if (evtType.Equals("ltv"))
        {
            JArray jarLtv = JArray.Parse(jObject["data"].ToString());
            getLtvInfo(jarLtv);
        }
    }

    /// <summary>
    /// Builds one RewardData per array entry; each of the four fields is optional and keeps its
    /// default when missing. Example: [{"mark":100,"ag":5000}] gives Mark 100, MinGold 5000, and
    /// Condition and CurrentPlayers left as created.
    /// </summary>
    void getLtvInfo(JArray jarLtv)
    {
        instance.lItemBet.Clear();

        for (int i = 0; i < jarLtv.Count; i++)
        {
            RewardData item = new RewardData();
            if (jarLtv[i]["mark"] != null)
                item.Mark = long.Parse(jarLtv[i]["mark"].ToString());

            if (jarLtv[i]["ag"] != null)
                item.MinGold = long.Parse(jarLtv[i]["ag"].ToString());

            if (jarLtv[i]["condition"] != null)
                item.Condition = long.Parse(jarLtv[i]["condition"].ToString());

            if (jarLtv[i]["currplay"] != null)
                item.CurrentPlayers = long.Parse(jarLtv[i]["currplay"].ToString());

            instance.lItemBet.Add(item);
        }
    }

    /// <summary>
    /// An OK status resets timeToQuitGame. The packet then goes to PingListener while the room is
    /// loaded and to ErrorListener while login is loaded, possibly to both.
    /// </summary>
    public void HandleJoinResponse(ProtocolObject packet)
    {
        JoinResponsePacket joinRes = (JoinResponsePacket) packet;
        if (joinRes.status == JoinResponseStatus.OK)
        {
            timeToQuitGame = 0;
        }

        if (SceneManager.GetSceneByName("room").isLoaded && cubeia.PingListener != null)
        {
            StartCoroutine(DispatchProtocolToListener(packet, cubeia.PingListener));
        }

        if (SceneManager.GetSceneByName("login").isLoaded && cubeia.ErrorListener != null)
        {
            StartCoroutine(DispatchProtocolToListener(packet, cubeia.ErrorListener));
        }
    }

    /// <summary>
    /// On first arrival the packet goes to ForcedLogoutListener. It is then held until the current
    /// game's scene is loaded and passed to CreateTableListener. Example: the scene is still
    /// loading, so the packet is stored and tried again 0.05 s later; Remove then finds it,
    /// ForcedLogoutListener is skipped, and delivery waits again if the scene is still not loaded.
    /// </summary>
    public void HandleGameTransport(ProtocolObject packet)
    {
        timeToQuitGame = 0;

        string nameScene = string.Empty;
        bool isRetry = deferredGamePackets.Remove(packet);

        if (!isRetry && cubeia.ForcedLogoutListener != null)
        {
            StartCoroutine(DispatchProtocolToListener(packet, cubeia.ForcedLogoutListener));
        }

        // With no gameSceneMap entry for the current id, the name stays empty, no loaded scene
        // matches, and the packet keeps being deferred.
        if (GameConfig.gameSceneMap.ContainsKey(GameBootstrap.PrefsStore.CurrentGameId))
        {
            nameScene = GameConfig.gameSceneMap[GameBootstrap.PrefsStore.CurrentGameId];
        }

        if (SceneManager.GetSceneByName(nameScene).isLoaded)
        {
            // When the scene is loaded but the listener is null, the packet is dropped.
            if (cubeia.CreateTableListener != null)
                StartCoroutine(DispatchProtocolToListener(packet, cubeia.CreateTableListener));
        }
        else
        {
            deferredGamePackets.Add(packet);
            StartCoroutine(DelayGameTransport(packet));
        }
    }

    IEnumerator DelayGameTransport(ProtocolObject packet)
    {
        yield return new WaitForSeconds(0.05f);
        HandleGameTransport(packet);
    }

    /// <summary>
    /// Retries every 0.05 s until LoginListener is set, then passes the packet on.
    /// </summary>
    public void HandleTableTransport(ProtocolObject packet)
    {
        if (cubeia.LoginListener != null)
        {
            StartCoroutine(DispatchProtocolToListener(packet, cubeia.LoginListener));
        }
        else
        {
            StartCoroutine(DelayTableTransport(packet));
        }
    }

    IEnumerator DelayTableTransport(ProtocolObject packet)
    {
        yield return new WaitForSeconds(0.05f);
        HandleTableTransport(packet);
    }

    /// <summary>
    /// Waits, checking every 0.05 s, for the current game's scene. Once the scene is loaded the
    /// packet goes to TableListener, or is dropped if that listener is null.
    /// </summary>
    public void HandleSceneTransport(ProtocolObject packet)
    {
        string nameScene = string.Empty;
        if (GameConfig.gameSceneMap.ContainsKey(GameBootstrap.PrefsStore.CurrentGameId))
        {
            nameScene = GameConfig.gameSceneMap[GameBootstrap.PrefsStore.CurrentGameId];
        }

        if (SceneManager.GetSceneByName(nameScene).isLoaded)
        {
            if (cubeia.TableListener != null)
                StartCoroutine(DispatchProtocolToListener(packet, cubeia.TableListener));
        }
        else
        {
            StartCoroutine(DelaySceneTransport(packet));
        }
    }

    IEnumerator DelaySceneTransport(ProtocolObject packet)
    {
        yield return new WaitForSeconds(0.05f);
        HandleSceneTransport(packet);
    }

    /// <summary>
    /// Echoes the server's ping id back so the link stays alive, and resets the disconnect timer;
    /// the empty toast call runs on every ping.
    /// </summary>
    public void HandlePing(ProtocolObject packet)
    {
        timeToCheckDisconnect = 0;
        PopupAndLoadingScript.instance.toast.ShowToast(string.Empty);
        PingPacket ping = (PingPacket) packet;
        int pingId = ping.id;
        if (cubeia != null && cubeia.IsConnected())
        {
            cubeia.SendPacket(new PingPacket(pingId));
        }
    }

    /// <summary>
    /// Puts the local player at seat 0. Players listed before the local player fill seats counting
    /// down from the last seat, and players listed after fill seats counting up from 1. Example
    /// with 5 players, 5 seats and the local player at index 2: index 1 goes to seat 4, index 0 to
    /// seat 3, index 3 to seat 1, and index 4 to seat 2.
    /// </summary>
    public void ArrangePlayersSeats(List<PlayersViewScript> players, Transform[] seats, bool animate, UnityAction onComplete = null)
    {
        // If the local name is not found, myIndex stays 0 and isMaster false; player 0 is not
        // moved and the rest fill seats from 1 upward.
        int myIndex = 0;
        bool isMaster = false;
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
            {
                myIndex = i;
                players[i].transform.localPosition = seats[0].localPosition;
                players[i].sitNumber = 0;
                players[i].gameObject.SetActive(true);
                isMaster = players[i].IsMaster;
                break;
            }
        }

        int offset = 1;
        int playerIndex = myIndex;
        for (int seat = seats.Length - 1; seat > 0; seat--)
        {
            playerIndex = myIndex - offset;
            if (playerIndex < 0)
                break;

            // With animate set, the move tweens over 0.2 s; otherwise the position is set at once.
            if (animate)
                players[playerIndex].transform.DOLocalMove(seats[seat].localPosition, 0.2f);
            else
                players[playerIndex].transform.localPosition = seats[seat].localPosition;
            players[playerIndex].sitNumber = seat;
            players[playerIndex].gameObject.SetActive(true);
            offset++;
        }

        offset = 1;
        for (int seat = 1; seat < seats.Length; seat++)
        {
            playerIndex = myIndex + offset;
            if (playerIndex >= players.Count)
                break;

            if (animate)
                players[playerIndex].transform.DOLocalMove(seats[seat].localPosition, 0.2f);
            else
                players[playerIndex].transform.localPosition = seats[seat].localPosition;
            players[playerIndex].sitNumber = seat;
            players[playerIndex].gameObject.SetActive(true);
            offset++;
        }

        // CurrentGameId must parse as an int. Only Tien Len, Sam, Poker or Lieng and Xi To get a
        // hand layout; other ids keep whatever layout they had.
        switch (int.Parse(GameBootstrap.PrefsStore.CurrentGameId))
        {
            case 8005:
                ApplyTienLenLayout(players);
                // Empty-seat markers appear only when this client is the master, sits alone, and
                // typePlayGame is 1. Otherwise every marker except seat 0 is hidden.
                if (GameConfig.typePlayGame == 1 && isMaster && players.Count == 1)
                {
                    for (int i = 1; i < seats.Length; i++)
                        seats[i].gameObject.SetActive(true);
                }
                else
                {
                    for (int i = 1; i < seats.Length; i++)
                        seats[i].gameObject.SetActive(false);
                }
                break;
            case 8012:
                ApplySamLayout(players);
                if (GameConfig.typePlayGame == 1 && isMaster && players.Count == 1)
                {
                    for (int i = 1; i < seats.Length; i++)
                        seats[i].gameObject.SetActive(true);
                }
                else
                {
                    for (int i = 1; i < seats.Length; i++)
                        seats[i].gameObject.SetActive(false);
                }
                break;
            case 8008:
            case 8010:
                ApplyPokerLayout(players);
                break;
            case 8003:
                ApplyXiToLayout(players);
                Logger.LogMessage("set ne", null);
                break;
        }

        // The callback runs after seating and layout, including the seat markers.
        if (onComplete != null)
            onComplete();
    }

    /// <summary>
    /// Same seating as ArrangePlayersSeats; ApplyMauBinhLayout then also sets the markers and
    /// IsTableMaster.
    /// </summary>
    public void ArrangeMauBinhSeats(List<PlayersViewScriptMauBinh> players, Transform[] seats, bool animate, UnityAction onComplete = null)
    {
        int myIndex = 0;
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
            {
                myIndex = i;
                players[i].transform.localPosition = seats[0].localPosition;
                players[i].sitNumber = 0;
                players[i].gameObject.SetActive(true);
                break;
            }
        }

        int offset = 1;
        int playerIndex = myIndex;
        for (int seat = seats.Length - 1; seat > 0; seat--)
        {
            playerIndex = myIndex - offset;
            if (playerIndex < 0)
                break;

            if (animate)
                players[playerIndex].transform.DOLocalMove(seats[seat].localPosition, 0.2f);
            else
                players[playerIndex].transform.localPosition = seats[seat].localPosition;
            players[playerIndex].sitNumber = seat;
            players[playerIndex].gameObject.SetActive(true);
            offset++;
        }

        offset = 1;
        for (int seat = 1; seat < seats.Length; seat++)
        {
            playerIndex = myIndex + offset;
            if (playerIndex >= players.Count)
                break;

            if (animate)
                players[playerIndex].transform.DOLocalMove(seats[seat].localPosition, 0.2f);
            else
                players[playerIndex].transform.localPosition = seats[seat].localPosition;
            players[playerIndex].sitNumber = seat;
            players[playerIndex].gameObject.SetActive(true);
            offset++;
        }

        ApplyMauBinhLayout(players, seats);

        if (onComplete != null)
            onComplete();
    }

    /// <summary>
    /// Same seating rule as ArrangePlayersSeats, for Ta La players; the master flag is taken from
    /// the local player.
    /// </summary>
    public void ArrangeTaLaSeats(List<PlayerViewTaLa> players, Transform[] seats, bool animate, UnityAction onComplete = null)
    {
        int myIndex = 0;
        bool isMaster = false;
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
            {
                myIndex = i;
                players[i].transform.localPosition = seats[0].localPosition;
                players[i].sitNumber = 0;
                players[i].gameObject.SetActive(true);
                isMaster = players[i].IsMaster;
                break;
            }
        }

        int offset = 1;
        int playerIndex = myIndex;
        for (int seat = seats.Length - 1; seat > 0; seat--)
        {
            playerIndex = myIndex - offset;
            if (playerIndex < 0)
                break;

            if (animate)
                players[playerIndex].transform.DOLocalMove(seats[seat].localPosition, 0.2f);
            else
                players[playerIndex].transform.localPosition = seats[seat].localPosition;
            players[playerIndex].sitNumber = seat;
            players[playerIndex].gameObject.SetActive(true);
            offset++;
        }

        offset = 1;
        for (int seat = 1; seat < seats.Length; seat++)
        {
            playerIndex = myIndex + offset;
            if (playerIndex >= players.Count)
                break;

            if (animate)
                players[playerIndex].transform.DOLocalMove(seats[seat].localPosition, 0.2f);
            else
                players[playerIndex].transform.localPosition = seats[seat].localPosition;
            players[playerIndex].sitNumber = seat;
            players[playerIndex].gameObject.SetActive(true);
            offset++;
        }

        // The Ta La layout works from the sitNumber values just assigned.
        ApplyTaLaCardLayout(players);

        if (onComplete != null)
            onComplete();

        // onComplete has already run at this point, so a callback sees the seat markers and
        // IsTableMaster as they were before this call.
        GameBootstrap.PrefsStore.IsTableMaster = isMaster;
        // Here the marker rule depends on maxPlayers == 2 rather than on typePlayGame, unlike the
        // Tien Len and Sam branches.
        if (GameConfig.maxPlayers == 2 && isMaster && players.Count == 1)
        {
            for (int i = 1; i < seats.Length; i++)
                seats[i].gameObject.SetActive(true);
        }
        else
        {
            for (int i = 1; i < seats.Length; i++)
                seats[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The local player's hand is centered and clickable. The seat 1 hand anchors right with chat
    /// off, every other seat anchors left with chat on (seat 2 shows chat actions at the bottom),
    /// and opponents' hands are 390 wide.
    /// </summary>
    private void ApplyTienLenLayout(List<PlayersViewScript> players)
    {
        for (int i = 0; i < players.Count; i++)
        {
            PlayersViewScript player = players[i];
            if (player.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
            {
                player.CardHand.align_Anchor = CardAlignment.CENTER;
                player.CardHand.SnapToAnchor();
                player.SetChatEnabled(true);
                player.CardHand.RegisterCardClicks();
            }
            else
            {
                if (player.sitNumber == 1)
                {
                    player.CardHand.align_Anchor = CardAlignment.RIGHT;
                    player.SetChatEnabled(false);
                    player.SetChatActionData(CardAlignment.RIGHT);
                }
                else
                {
                    player.CardHand.align_Anchor = CardAlignment.LEFT;
                    player.SetChatEnabled(true);
                    if (player.sitNumber == 2)
                        player.SetChatActionData(CardAlignment.BOT);
                    else
                        player.SetChatActionData(CardAlignment.LEFT);
                }
                player.CardHand.MaxWidth = 390f;
                player.CardHand.SnapToAnchor();
            }
        }
    }

    /// <summary>
    /// Seats 1 and 2 anchor right with chat off; seats 3 and 4 anchor left with chat on. An
    /// opponent at any other seat keeps its old alignment but still gets a width of 300.
    /// </summary>
    private void ApplySamLayout(List<PlayersViewScript> players)
    {
        for (int i = 0; i < players.Count; i++)
        {
            PlayersViewScript player = players[i];
            if (player.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
            {
                player.CardHand.align_Anchor = CardAlignment.CENTER;
                player.SetChatEnabled(true);
                player.CardHand.RegisterCardClicks();
            }
            else
            {
                switch (player.sitNumber)
                {
                    case 1:
                        player.CardHand.align_Anchor = CardAlignment.RIGHT;
                        player.SetChatEnabled(false);
                        player.SetChatActionData(CardAlignment.RIGHT);
                        break;
                    case 2:
                        player.CardHand.align_Anchor = CardAlignment.RIGHT;
                        player.SetChatEnabled(false);
                        player.SetChatActionData(CardAlignment.BOT);
                        break;
                    case 3:
                        player.CardHand.align_Anchor = CardAlignment.LEFT;
                        player.SetChatEnabled(true);
                        player.SetChatActionData(CardAlignment.BOT);
                        break;
                    case 4:
                        player.CardHand.align_Anchor = CardAlignment.LEFT;
                        player.SetChatEnabled(true);
                        player.SetChatActionData(CardAlignment.LEFT);
                        break;
                }
                player.CardHand.MaxWidth = 300f;
            }
            // Every hand is snapped to its anchor after its alignment and width are set.
            player.CardHand.SnapToAnchor();
        }
    }

    /// <summary>
    /// The local player's hand is centered, and the master flag comes from that player. Seat 1
    /// anchors right with chat off; any other opponent anchors left, showing chat actions at the
    /// bottom for seat 2 and on the left otherwise.
    /// </summary>
    private void ApplyMauBinhLayout(List<PlayersViewScriptMauBinh> players, Transform[] seats)
    {
        bool isMaster = false;
        for (int i = 0; i < players.Count; i++)
        {
            PlayersViewScriptMauBinh player = players[i];
            if (player.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
            {
                player.cardMauBinh.SetAlignAnchor(CardAlignment.CENTER);
                player.SetChatEnabled(true);
                isMaster = player.IsMaster;
            }
            else if (player.sitNumber == 1)
            {
                player.cardMauBinh.SetAlignAnchor(CardAlignment.RIGHT);
                player.SetChatEnabled(false);
                player.ShowChatAction(CardAlignment.RIGHT);
            }
            else
            {
                player.cardMauBinh.SetAlignAnchor(CardAlignment.LEFT);
                player.SetChatEnabled(true);
                if (player.sitNumber == 2)
                    player.ShowChatAction(CardAlignment.BOT);
                else
                    player.ShowChatAction(CardAlignment.LEFT);
            }
        }

        // ApplyMauBinhLayout also decides seat-marker visibility and IsTableMaster. Calling it
        // outside ArrangeMauBinhSeats changes both.
        GameBootstrap.PrefsStore.IsTableMaster = isMaster;
        if (GameConfig.maxPlayers == 2 && isMaster && players.Count == 1)
        {
            for (int i = 1; i < seats.Length; i++)
                seats[i].gameObject.SetActive(true);
        }
        else
        {
            for (int i = 1; i < seats.Length; i++)
                seats[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Chooses the layout by sitNumber alone, not by name. The local player, at seat 0, has its
    /// hand refreshed before alignment; players at seats above 3 are left unchanged.
    /// </summary>
    public void ApplyTaLaCardLayout(List<PlayerViewTaLa> players)
    {
        for (int i = 0; i < players.Count; i++)
        {
            PlayerViewTaLa player = players[i];
            switch (player.sitNumber)
            {
                case 0:
                    player.cardTaLaManager.RefreshHandLayout();
                    player.cardTaLaManager.ApplyAlignment(CardAlignment.CENTER, CardAlignment.LEFT, CardAlignment.CENTER, player.sitNumber);
                    player.SetChatVisible(true);
                    break;
                case 1:
                    player.SetChatVisible(false);
                    player.cardTaLaManager.ApplyAlignment(CardAlignment.RIGHT, CardAlignment.RIGHT, CardAlignment.RIGHT, player.sitNumber);
                    player.ShowChatAction(CardAlignment.RIGHT);
                    break;
                case 2:
                    player.cardTaLaManager.ApplyAlignment(CardAlignment.LEFT, CardAlignment.RIGHT, CardAlignment.CENTER, player.sitNumber);
                    player.SetChatVisible(false);
                    player.ShowChatAction(CardAlignment.BOT);
                    break;
                case 3:
                    player.cardTaLaManager.ApplyAlignment(CardAlignment.LEFT, CardAlignment.LEFT, CardAlignment.LEFT, player.sitNumber);
                    player.SetChatVisible(true);
                    player.ShowChatAction(CardAlignment.LEFT);
                    break;
            }
        }
    }

    /// <summary>
    /// After 0.2 s, grows the target to 1.2 over 0.3 s, then shrinks it back to 1 over 0.2 s. The
    /// null check runs once, after the first wait.
    /// </summary>
    public IEnumerator PulseScaleCoroutine(GameObject target)
    {
        yield return new WaitForSeconds(0.2f);
        if (target != null)
        {
            target.transform.DOScale(1.2f, 0.3f);
            yield return new WaitForSeconds(0.3f);
            target.transform.DOScale(1f, 0.2f);
        }
    }

    /// <summary>
    /// Pulses the targets one after another, 0.3 s apart. With three non-null targets, the last
    /// shrink starts 0.2 + 3 × 0.3 = 1.1 s after the call.
    /// </summary>
    public IEnumerator PulseScaleListCoroutine(List<GameObject> targets)
    {
        yield return new WaitForSeconds(0.2f);
        for (int i = 0; i < targets.Count; i++)
        {
            if (targets[i] != null)
            {
                targets[i].transform.DOScale(1.2f, 0.3f);
                yield return new WaitForSeconds(0.3f);
                targets[i].transform.DOScale(1f, 0.2f);
            }
        }
    }

    /// <summary>
    /// Grows the target, then shrinks it to 0 over 0.2 s. onComplete runs when the shrink ends,
    /// about 0.7 s after the call, and the object is destroyed about 1.5 s after the call.
    /// </summary>
    public IEnumerator FadeOutCoroutine(GameObject target, UnityAction onComplete = null)
    {
        yield return new WaitForSeconds(0.2f);
        target.transform.DOScale(1.2f, 0.3f);
        yield return new WaitForSeconds(0.3f);
        target.transform.DOScale(0f, 0.2f).OnComplete(() =>
        {
            if (onComplete != null)
                onComplete();
        });
        yield return new WaitForSeconds(1f);
        Destroy(target);
    }

    /// <summary>
    /// Each player needs an ArrayChip in its children, because chips is used without a null check.
    /// Only seats 1 to 4 get the seat-specific settings.
    /// </summary>
    private void ApplyXiToLayout(List<PlayersViewScript> players)
    {
        for (int i = 0; i < players.Count; i++)
        {
            PlayersViewScript player = players[i];
            ArrayChip chips = player.GetComponentInChildren<ArrayChip>();
            if (player.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
            {
                player.CardHand.align_Anchor = CardAlignment.LEFT;
                chips.alignment = ChipAlignment.TOP_LEFT;
                player.SetChatEnabled(true);
            }
            else
            {
                switch (player.sitNumber)
                {
                    case 1:
                        player.CardHand.align_Anchor = CardAlignment.LEFT;
                        player.SetChatEnabled(true);
                        chips.alignment = ChipAlignment.BOT_RIGHT;
                        player.SetChatActionData(CardAlignment.LEFT);
                        break;
                    case 2:
                        player.CardHand.align_Anchor = CardAlignment.LEFT;
                        player.SetChatEnabled(true);
                        chips.alignment = ChipAlignment.BOT_LEFT;
                        player.SetChatActionData(CardAlignment.LEFT);
                        break;
                    case 3:
                        player.CardHand.align_Anchor = CardAlignment.RIGHT;
                        player.SetChatEnabled(true);
                        chips.alignment = ChipAlignment.BOT_LEFT;
                        player.SetChatActionData(CardAlignment.RIGHT);
                        break;
                    case 4:
                        player.CardHand.align_Anchor = CardAlignment.RIGHT;
                        player.SetChatEnabled(true);
                        chips.alignment = ChipAlignment.BOT_LEFT;
                        player.SetChatActionData(CardAlignment.RIGHT);
                        break;
                }
                player.CardHand.MaxWidth = 300f;
            }
            // Every hand, the local one included, is then placed by the small chip layout.
            player.CardHand.PositionBelowChipSmall();
        }
    }

    /// <summary>
    /// Covers seats 1 to 8. Seats 5 to 8 anchor right with chat off, and every opponent's hand is
    /// 300 wide before the large chip placement.
    /// </summary>
    private void ApplyPokerLayout(List<PlayersViewScript> players)
    {
        for (int i = 0; i < players.Count; i++)
        {
            PlayersViewScript player = players[i];
            ArrayChip chips = player.GetComponentInChildren<ArrayChip>();
            if (player.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
            {
                player.CardHand.align_Anchor = CardAlignment.CENTER;
                chips.alignment = ChipAlignment.TOP_RIGHT;
                player.SetChatEnabled(true);
            }
            else
            {
                switch (player.sitNumber)
                {
                    case 1:
                        player.CardHand.align_Anchor = CardAlignment.LEFT;
                        player.SetChatEnabled(true);
                        chips.alignment = ChipAlignment.TOP_RIGHT;
                        player.SetChatActionData(CardAlignment.LEFT);
                        break;
                    case 2:
                        player.CardHand.align_Anchor = CardAlignment.LEFT;
                        player.SetChatEnabled(true);
                        chips.alignment = ChipAlignment.TOP_RIGHT;
                        player.SetChatActionData(CardAlignment.LEFT);
                        break;
                    case 3:
                        player.CardHand.align_Anchor = CardAlignment.LEFT;
                        player.SetChatEnabled(true);
                        chips.alignment = ChipAlignment.BOT_RIGHT;
                        player.SetChatActionData(CardAlignment.BOT);
                        break;
                    case 4:
                        player.CardHand.align_Anchor = CardAlignment.LEFT;
                        player.SetChatEnabled(true);
                        chips.alignment = ChipAlignment.BOT_LEFT;
                        player.SetChatActionData(CardAlignment.BOT);
                        break;
                    case 5:
                        player.CardHand.align_Anchor = CardAlignment.RIGHT;
                        player.SetChatEnabled(false);
                        chips.alignment = ChipAlignment.BOT_LEFT;
                        player.SetChatActionData(CardAlignment.BOT);
                        break;
                    case 6:
                        player.CardHand.align_Anchor = CardAlignment.RIGHT;
                        player.SetChatEnabled(false);
                        chips.alignment = ChipAlignment.BOT_LEFT;
                        player.SetChatActionData(CardAlignment.BOT);
                        break;
                    case 7:
                        player.CardHand.align_Anchor = CardAlignment.RIGHT;
                        player.SetChatEnabled(false);
                        chips.alignment = ChipAlignment.TOP_LEFT;
                        player.SetChatActionData(CardAlignment.RIGHT);
                        break;
                    case 8:
                        player.CardHand.align_Anchor = CardAlignment.RIGHT;
                        player.SetChatEnabled(false);
                        chips.alignment = ChipAlignment.TOP_LEFT;
                        player.SetChatActionData(CardAlignment.RIGHT);
                        break;
                }
                player.CardHand.MaxWidth = 300f;
            }
            player.CardHand.PositionBelowChipLarge();
        }
    }

    /// <summary>
    /// The object needs both PlayerPokerDisplay and PlayersViewScript. The local player's
    /// background grows to 1.5 and settles at 1.2; others grow to 1.2 and settle at 0.9.
    /// </summary>
    public IEnumerator PlayerHighlightCoroutine(GameObject playerObject)
    {
        yield return new WaitForSeconds(0.2f);
        if (playerObject != null)
        {
            GameObject background = playerObject.GetComponent<PlayerPokerDisplay>().bkgInfo;
            playerObject.SetActive(true);
            background.SetActive(true);
            if (playerObject.GetComponent<PlayersViewScript>().GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
            {
                background.transform.DOScale(1.5f, 0.3f);
                yield return new WaitForSeconds(0.3f);
                background.transform.DOScale(1.2f, 0.3f);
            }
            else
            {
                background.transform.DOScale(1.2f, 0.3f);
                yield return new WaitForSeconds(0.3f);
                background.transform.DOScale(0.9f, 0.3f);
            }
        }
    }

    /// <summary>
    /// Highlights players one by one, 0.3 s apart, with the same scales as
    /// PlayerHighlightCoroutine.
    /// </summary>
    public IEnumerator PlayersHighlightCoroutine(List<PlayersViewScript> players)
    {
        yield return new WaitForSeconds(0.2f);
        for (int i = 0; i < players.Count; i++)
        {
            GameObject playerObject = players[i].gameObject;
            // Entries whose object compares equal to null are skipped without a pause.
            if (playerObject == null)
                continue;

            playerObject.SetActive(true);
            PlayersViewScript view = players[i].GetComponent<PlayersViewScript>();
            GameObject background = view.GetComponent<PlayerPokerDisplay>().bkgInfo;
            background.SetActive(true);
            if (view.GetPlayerName().Equals(GameBootstrap.PrefsStore.PlayerName))
            {
                background.transform.DOScale(1.5f, 0.3f);
                yield return new WaitForSeconds(0.3f);
                background.transform.DOScale(1.2f, 0.3f);
            }
            else
            {
                background.transform.DOScale(1.2f, 0.3f);
                yield return new WaitForSeconds(0.3f);
                background.transform.DOScale(0.9f, 0.3f);
            }
        }
    }

    /// <summary>
    /// Shows the forced-logout notice only while the lobby, the room or the current game's scene is
    /// loaded. Confirming it disconnects and returns to login.
    /// </summary>
    public void HandleForcedLogout(ProtocolObject packet)
    {
        string nameScene = string.Empty;
        if (GameConfig.gameSceneMap.ContainsKey(GameBootstrap.PrefsStore.CurrentGameId))
        {
            nameScene = GameConfig.gameSceneMap[GameBootstrap.PrefsStore.CurrentGameId];
        }

        if (SceneManager.GetSceneByName("lobby").isLoaded || SceneManager.GetSceneByName("room").isLoaded || SceneManager.GetSceneByName(nameScene).isLoaded)
        {
            PopupAndLoadingScript.instance.messageSytem.ShowMessageOk(
            GameBootstrap.Localization.Translate("forced_logout")
            , () =>
                {
                    instance.cubeia.Disconnect();
                    LoadAssetBundle.LoadScene("login", "login", null, 0.01f);
                }
            );
        }
    }

    /// <summary>
    /// Copies the part of the mask inside a circle of radius R centered at (a, b) into a new
    /// texture, shifted so the circle's bounding box starts at (0, 0); pixels outside the circle
    /// are cleared. With the defaults, pixel (90, 90) lies at distance 0 and is copied, while (0,
    /// 0) lies at about 127 and is cleared.
    /// </summary>
    public Texture2D MakeCircularTexture(Texture2D _iconMask, int width = 180, int height = 180, float R = 90f, float a = 90f, float b = 90f)
    {
        Texture2D temp_o = new Texture2D(width, height);

        // The writes cover a 2R by 2R block, so width and height should be at least 2R, and the
        // mask must be readable for GetPixel.
        for (int x = (int)(a - R); x < a + R; x++)
        {
            for (int y = (int)(b - R); y < b + R; y++)
            {
                float dx = x - a;
                float dy = y - b;
                float radius = Mathf.Sqrt(dx * dx + dy * dy);

                if (radius <= R)
                {
                    temp_o.SetPixel(x - (int)(a - R), y - (int)(b - R), _iconMask.GetPixel(x, y));
                }
                else
                {
                    temp_o.SetPixel(x - (int)(a - R), y - (int)(b - R), Color.clear);
                }
            }
        }
        temp_o.Apply();
        return temp_o;
    }

    /// <summary>
    /// Stamps the entry with the local clock as unpadded hours, minutes and seconds, so 9:05:03 is
    /// stored as "9:5:3"; the timeLog argument is kept separately.
    /// </summary>
    public void AddChatHistory(string username, string content, string timeLog, int typeAction = 0, int[] listCard = null)
    {
        string _time = string.Empty;
        _time = System.DateTime.Now.Hour.ToString() + ":" +
                     System.DateTime.Now.Minute.ToString() + ":" +
                     System.DateTime.Now.Second.ToString();
        historyChat.Add(new object[] { username, _time, content, timeLog, typeAction, listCard });
    }

    /// <summary>
    /// Returns a new instance of the cached prefab with that name, or null. SingleOrDefault throws
    /// if two cached prefabs share the name.
    /// </summary>
    GameObject FindPrefabActionChat(string key)
    {
        GameObject prefab = null;
        if (ListItemChatAction.Count > 0)
            prefab = ListItemChatAction.SingleOrDefault(_prefab => _prefab.name == key);

        if (prefab != null)
        {
            return Instantiate(prefab);
        }

        return null;
    }

    /// <summary>
    /// Codes *f1 to *f7 choose an emote sprite key and a sound name; *f0 and unknown codes do
    /// nothing. A sprite flies from the sender to the target, then a one-shot Spine animation plays
    /// at the target and is destroyed after 2.5 s.
    /// </summary>
    public void SpawnEmojiEffect(Transform tranParent, Transform transEndPosition, string value, Image imagePerfabSend)
    {
        try
        {
            string key = string.Empty;
            string nameContainAni = string.Empty;

            switch (value)
            {
                case "*f0":
                    break;
                case "*f1":
                    key = EmoteNames.BeerEmote;
                    nameContainAni = "beer";
                    break;
                case "*f2":
                    key = EmoteNames.BoomEmote;
                    nameContainAni = "bomb";
                    break;
                case "*f3":
                    key = EmoteNames.TomatoEmote;
                    nameContainAni = "tomato";
                    break;
                case "*f4":
                    key = EmoteNames.HandshakeEmote;
                    nameContainAni = "hoahong";
                    break;
                case "*f5":
                    key = EmoteNames.FlowerEmote;
                    nameContainAni = "hoahong";
                    break;
                case "*f6":
                    key = EmoteNames.KissEmote;
                    nameContainAni = "kiss";
                    break;
                case "*f7":
                    key = EmoteNames.WaterEmote;
                    nameContainAni = "water";
                    break;
            }

            if (string.IsNullOrEmpty(key))
                return;

            Vector3 startPos = tranParent.localPosition;
            Vector3 endPos = transEndPosition.localPosition;
            Image imageAni = Instantiate(imagePerfabSend);
            imageAni.transform.SetParent(transEndPosition.parent);
            // Scale follows screen height against 720, so a 1080-pixel-high screen gives 1.5.
            float scale = (float)Screen.height / 720;
            imageAni.transform.localScale = new Vector3(scale, scale, scale);
            imageAni.transform.localPosition = startPos;
            imageAni.transform.SetAsLastSibling();

            LoadAssetBundle.LoadSpriteToImage(imageAni, "ui", key, () =>
            {
                imageAni.SetNativeSize();
                imageAni.gameObject.SetActive(true);
            }, null);

            float dict = Vector3.Distance(startPos, endPos);
            // Flight time is distance over 800, so 400 units take 0.5 s.
            float time = dict / 800;
            imageAni.transform.DOLocalMove(endPos, time).OnComplete(() =>
            {
                Destroy(imageAni.gameObject);
                GameObject prefab = FindPrefabActionChat(key);
                if (prefab == null)
                {
                    // On first use the prefab is loaded, renamed to the key, kept inactive in the
                    // cache, and a clone is played; later uses clone from the cache.
                    LoadAssetBundle.LoadPrefab("prefabs", key, (prefabLoaded) =>
                    {
                        prefabLoaded.name = key;
                        prefabLoaded.SetActive(false);
                        instance.ListItemChatAction.Add(prefabLoaded);
                        GameObject prefabclone = Instantiate(prefabLoaded);
                        prefabclone.SetActive(true);
                        // The target may be destroyed while the load runs, and then the clone is
                        // removed.
                        if (transEndPosition == null)
                        {
                            Destroy(prefabclone);
                            return;
                        }

                        prefabclone.transform.SetParent(transEndPosition.parent);
                        prefabclone.name = key;
                        prefabclone.transform.localScale = Vector3.one;
                        prefabclone.transform.localPosition = endPos;
                        prefabclone.transform.SetAsLastSibling();
                        SkeletonGraphic animation = prefabclone.GetComponent<SkeletonGraphic>();
                        animation.AnimationState.SetAnimation(0, "animation", false);
                        Destroy(prefabclone, 2.5f);
                        SoundControl.instance.PlaySound(nameContainAni, false);
                    }, null);
                }
                else
                {
                    if (transEndPosition == null)
                    {
                        Destroy(prefab);
                        return;
                    }

                    prefab.SetActive(true);
                    prefab.transform.SetParent(transEndPosition.parent);
                    prefab.name = key;
                    prefab.transform.localScale = Vector3.one;
                    prefab.transform.localPosition = endPos;
                    prefab.transform.SetAsLastSibling();
                    SkeletonGraphic animation = prefab.GetComponent<SkeletonGraphic>();
                    animation.AnimationState.SetAnimation(0, "animation", false);
                    Destroy(prefab, 2.5f);
                    SoundControl.instance.PlaySound(nameContainAni, false);
                }
            });
        }
        catch (Exception e)
        {
            // Only the synchronous setup is covered; code in the tween and load callbacks runs
            // later, outside this try.
            Logger.LogException(e, null);
        }
    }


    /// <summary>
    /// Filtering runs only when autoSort or vibrateOn is false. It lowercases the message and
    /// blocks on the first word contained anywhere in it, so "Send SMS now" is blocked while either
    /// flag is off.
    /// </summary>
    bool BlockBadWord(string message)
    {
        bool block = false;
        if (!GameConfig.autoSort || !GameConfig.vibrateOn)
        {
            for (int i = 0; i < badWord.Length; i++)
            {
                if (message.ToLower().Contains(badWord[i]))
                {
                    block = true;
                    break;
                }
            }
        }

        return block;
    }

    /// <summary>
    /// Sends nine push tags describing the device, app and player; numeric values are turned into
    /// strings by concatenation with "".
    /// </summary>
    public void SendUserTags()
    {
        var tags = new Dictionary<string, string>();
        tags.Add("deviceid", SystemInfo.deviceUniqueIdentifier);
        tags.Add("version", Application.version);
        tags.Add("publisher", GameConfig.platformId);
        tags.Add("username", GameBootstrap.PrefsStore.PlayerName);
        tags.Add("uservip", GameBootstrap.PrefsStore.Vip + "");
        tags.Add("userid", GameBootstrap.PrefsStore.UserId + "");
        tags.Add("usergold", GameBootstrap.PrefsStore.ChipBalance + "");
        tags.Add("gameport", GameConfig.ConnectionPortSecondary + "");
        tags.Add("userlq", GameBootstrap.PrefsStore.UserLq + "");
        OneSignal.SendTags(tags);
    }

    /// <summary>
    /// Static so dialog callbacks can call it; it ends the running process.
    /// </summary>
    public static void QuitApplication()
    {
        Process.GetCurrentProcess().Kill();
        Application.Quit();
    }
}
