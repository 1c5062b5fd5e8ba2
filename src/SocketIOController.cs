/*
 * Sends tracking events to a Socket.IO server and turns server pushes into in-game news popups and
 * alerts. Connect must run before any send method, because every sender uses the socket that
 * Connect creates. Socket callbacks only enqueue the raw payload text. Update drains that queue on
 * the main thread into HandleMessage, which touches scenes and UI. The public timing fields are
 * written from outside and read by the login tracking methods to compute durations, and a single
 * instance survives scene loads through the static field.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Quobject.EngineIoClientDotNet.ComponentEmitter;
using Quobject.EngineIoClientDotNet.Modules;
using Quobject.SocketIoClientDotNet.Client;
using UnityEngine;
// socket io client

public class SocketIOController : MonoBehaviour
{
  /// <summary>
  /// Holds the component whose Awake ran most recently.
  /// </summary>
  public static SocketIOController instance;
  /// <summary>
  /// Timestamps written by other code: TrackLoginFail subtracts timeSendLoginPackage from
  /// Time.realtimeSinceStartup and TrackLoginSuccess does the same with timeSendSelectG, so they
  /// must be taken on that clock.
  /// </summary>
  public float timeSendLoginPackage;
  public float timeReceiveLoginSuccess;
  public float timeSendSelectG;
  private Quobject.SocketIoClientDotNet.Client.Socket _sockerClient;
  private static UnityEngine.Events.UnityAction m_notiViewCallback;
  // The socket calls back on its own threads; its messages wait here for the main thread.
  private readonly System.Collections.Concurrent.ConcurrentQueue<string> _messages = new System.Collections.Concurrent.ConcurrentQueue<string>();
  #region init connect
  void Awake()
  {
    instance = this;
    // Keeps the socket and any queued messages alive across scene changes.
    DontDestroyOnLoad(gameObject);
  }

  void Start()
  {
    _sockerClient.On("event", OnEventIO);
    _sockerClient.On("error", OnErrorIO);
  }

  public void Connect()
  {
    // Each call makes a new socket; handlers bound in Start stay on the earlier one. The socket
    // opens at Connect alone: opened on creation too, it raced Connect into a second connection.
    _sockerClient = IO.Socket(ServerConfig.trackingUrl, new IO.Options { AutoConnect = false });
    _sockerClient.Connect();
  }

  void Update()
  {
    string message;
    // Only one message is handled per frame, so a burst of five pushes takes five frames to drain;
    // the queue is first-in first-out, so arrival order is kept.
    if(_messages.TryDequeue(out message))
    {
      HandleMessage(message);
    }
  }

  void OnEventIO(object data)
  {
    Logger.LogMessage("1.============OnEventIO:   " + data.ToString());
    // The payload's ToString text is what gets queued, so HandleMessage expects it to be a JSON
    // object string.
    _messages.Enqueue(data.ToString());
  }

  void OnErrorIO(object data)
  {
    // Errors are only logged; nothing is queued or retried.
    Logger.LogMessage("2.============OnErrorIO:   " + data.ToString());
  }
#endregion

  public void CloseSocket()
  {	
    // The manager's listeners and connection are shut first, then the socket's own listeners and
    // connection; a new Connect is needed before the next emit.
    _sockerClient.Io().Off();
    _sockerClient.Io().Close();
    _sockerClient.Off();
    _sockerClient.Disconnect();
    _sockerClient.Close();
  }


  public void SendRegisterInfo()
  {    
    JObject param = new JObject();
    param["disid"] = GameBootstrap.PrefsStore.DisId;
    param["bundle"] = Application.identifier;
    param["app_version"] = "4.63";
    param["operator"] = 1001;
    param["did"] = SystemInfo.deviceUniqueIdentifier;
    param["provider"] = "truemoney";
    param["device_OS"] = Application.platform.ToString();
    param["device_OS_version"] = SystemInfo.operatingSystem;
    // Device and app fields are sent every time, but player fields are added only when a non-empty
    // player name is stored.
    if(!string.IsNullOrEmpty(GameBootstrap.PrefsStore.PlayerName))
    {
      param["username"] = GameBootstrap.PrefsStore.PlayerName;
      param["userid"] = GameBootstrap.PrefsStore.UserId;
      param["logged_in_game_host"] = GameConfig.serverIp;
      // int.Parse throws FormatException if the stored CurrentGameId is not numeric.
      param["gameid"] = int.Parse(GameBootstrap.PrefsStore.CurrentGameId);
      param["ag"] = GameBootstrap.PrefsStore.ChipBalance;
      param["vip"] = GameBootstrap.PrefsStore.Vip;
      param["lq"] = GameBootstrap.PrefsStore.UserLq;
      param["dm"] = 0;
    }
    // Registration always reports LOGIN_VIEW, whatever scene is current.
    param["scene_name"] = "LOGIN_VIEW";
    // The payload is emitted as a JSON string rather than an object, as in every other emit here.
    _sockerClient.Emit("reginfo", param.ToString());
    Logger.LogMessage("LOG TRACKING EVENT CONNECT ====> " + param.ToString());
  }

  public void ChangeScene(string scene_name, bool isLive = false)
  {
    JObject param = new JObject();
    // An empty player name still passes this null check, unlike in SendRegisterInfo; with no name
    // stored at all, nothing is sent.
    if(GameBootstrap.PrefsStore.PlayerName != null)
    {
      param["username"] = GameBootstrap.PrefsStore.PlayerName;
      param["userid"] = GameBootstrap.PrefsStore.UserId;
      param["logged_in_game_host"] = GameConfig.serverIp;
      param["gameid"] = GameBootstrap.PrefsStore.CurrentGameId;
      param["ag"] = GameBootstrap.PrefsStore.ChipBalance;
      param["vip"] = GameBootstrap.PrefsStore.Vip;
      param["lq"] = GameBootstrap.PrefsStore.UserLq;
      param["dm"] = 0;
      param["provider"] = "truemoney";
      param["operator"] = 1001;
      // Maps client scene names to tracking names: "room" becomes LOBBY and "lobby" becomes
      // GAMELIST_VIEW. A game name such as "poker" becomes GAME_VIEW, but with isLive set "poker"
      // is sent unchanged. Any other name passes through as given.
      switch (scene_name)
      {
        case "login":
          scene_name = "LOGIN_VIEW";
          break;
        case "room":
          scene_name = "LOBBY";
          break;
        case "lobby":
          scene_name = "GAMELIST_VIEW";
          break;
        case "lieng":
        case "mini_dice":
        case "maubinh":
        case "poker":
        case "sam":
        case "tala":
        case "tlmn":
        case "xito":
        case "xocdia":
          if(!isLive)
            scene_name = "GAME_VIEW";
          break;
      }
      param["scene_name"] = scene_name;
      _sockerClient.Emit("changeScene", param.ToString());
      Logger.LogMessage("LOG TRACKING EVENT CHANGE SCENE ===> " + param.ToString());
    }
  }

  public void TrackPayment(float timeRecharge, string type_card, long amount)
  {
    JObject param = new JObject();
    param["event"] = "'payment_success'";
    param["type"] = 1;
    param["amount"] = 1;
    // d carries the recharge duration supplied by the caller.
    param["d"] = timeRecharge;
    _sockerClient.Emit("Event", param.ToString());
    Logger.LogMessage("TRACKING PAYMENT ===> " + param.ToString());
  }

  public void TrackLoadConfig(float timeDuration)
  {
    JObject param = new JObject();
    param["event"] = "load_config";
    param["d"] = timeDuration;
    _sockerClient.Emit("Event", param.ToString());
    Logger.LogMessage("LOAD CONFIG DURATION ===> " + param.ToString());
  }

  public void TrackLoginSuccess()
  {
    // d1 is the login round trip between the two stored stamps. d2 runs from timeSendSelectG to
    // now and is capped at 5: a select at 10.0 with now at 17.2 gives 7.2, which is sent as 5. No
    // lower bound is applied.
    float d1 = timeReceiveLoginSuccess - timeSendLoginPackage;
    float d2 = Time.realtimeSinceStartup - timeSendSelectG;
    if(d2 > 5)
    {
      d2 = 5;
    }
    JObject param = new JObject();
    param["event"] = "login_success";
    param["d1"] = d1;
    param["d2"] = d2;
    _sockerClient.Emit("Event", param.ToString());
    Logger.LogMessage("TRACK LOGIN SUCCESS ===> " + param.ToString());
  }

  public void TrackLoginFail(string code, string mess)
  {
    JObject param = new JObject();
    param["event"] = "login_failed";
    param["host"] = GameConfig.serverIp;
    param["gameid"] = GameBootstrap.PrefsStore.CurrentGameId;
    param["username"] = GameBootstrap.PrefsStore.PlayerName;
    param["errorcode"] = code;
    param["errormsg"] = mess;
    // Measured from the login send stamp to the moment this failure is reported.
    float d = Time.realtimeSinceStartup - timeSendLoginPackage;
    param["d"] = d;
    _sockerClient.Emit("Event", param.ToString());
    Logger.LogMessage("TRACK LOGIN FAIL ====> " + param.ToString());
  }

  public void TrackFinish(string code, string mess)
  {
    JObject param = new JObject();
    param["event"] = "finish"; 
    param["player"] = GameBootstrap.PrefsStore.PlayerName;
    param["vip"] = GameBootstrap.PrefsStore.Vip;
    _sockerClient.Emit("Event", param.ToString());
    Logger.LogMessage("TRACK LOGIN FAIL ====> " + param.ToString());
  }


  public void HandleMessage(string strJSON)
	{
		// JObject.Parse throws on text that is not a JSON object. Every key read through the
		// indexer below must exist, because a missing key gives null and the ToString call throws;
		// only keys that are present with empty values are skipped.
		JObject json = JObject.Parse(strJSON);
    List<NewsData> arr = new List<NewsData>();
    if(string.IsNullOrEmpty(json["event"].ToString()))
    {
      return;
    }
    string eventName = json["event"].ToString();
    if(eventName.Equals("news")) // server tra ve
    {
      if(string.IsNullOrEmpty(json["data"].ToString()))
      {
        return;
      }
      // News is dropped unless one of these three scenes is loaded, and nothing holds it for
      // later.
      if(!UnityEngine.SceneManagement.SceneManager.GetSceneByName("lobby").isLoaded 
          && !UnityEngine.SceneManagement.SceneManager.GetSceneByName("room").isLoaded
          && !UnityEngine.SceneManagement.SceneManager.GetSceneByName("poaymoenoto").isLoaded)
      {
        return;
      }
      JArray arrData = JArray.Parse(json["data"].ToString());
      for (int i = 0; i < arrData.Count; i++) // jArray -> jObject
      {
        NewsData data = new NewsData();
        JObject jData = JObject.Parse(arrData[i].ToString());
        if(string.IsNullOrEmpty(jData["type"].ToString())
          || string.IsNullOrEmpty(jData["arrButton"].ToString()))
        {
          continue;
        }
        // Only entries of type 20 are kept, and int.Parse throws on a non-numeric type, which ends
        // handling of the whole message.
        data.type = int.Parse(jData["type"].ToString());
        if(data.type != 20)
        {
          continue;
        }
        if(!string.IsNullOrEmpty(jData["_id"].ToString()))
        {
          data.id = jData["_id"].ToString();
        }
        // allowClose, url and posButtonClose are read without an emptiness check, so every kept
        // entry must carry them; posButtonClose is a two-element array read as x, then y.
        data.allowClose = bool.Parse(jData["allowClose"].ToString());
        data.url = jData["url"].ToString();
        data.posButtonClose.x = float.Parse(jData["posButtonClose"][0].ToString());
        data.posButtonClose.y = float.Parse(jData["posButtonClose"][1].ToString());
        JArray arrButton = JArray.Parse(jData["arrButton"].ToString());
        data.arrButton = new List<NotiButton>();
        for (int j = 0; j < arrButton.Count; j++)
        {
          NotiButton dataNotiNews = new NotiButton();
          JObject jButton = JObject.Parse(arrButton[j].ToString());
          // Each button field below is skipped when its value is empty, leaving the NotiButton
          // default in place.
          if(!string.IsNullOrEmpty(jButton["type"].ToString()))
          {
            dataNotiNews.type = jButton["type"].ToString();
          }
          if(!string.IsNullOrEmpty(jButton["pos"].ToString()))
          {
            dataNotiNews.pos.x = float.Parse(jButton["pos"][0].ToString());
            dataNotiNews.pos.y = float.Parse(jButton["pos"][1].ToString());
          }
          if(!string.IsNullOrEmpty(jButton["showTextButton"].ToString()))
          {
            dataNotiNews.showTextButton = bool.Parse(jButton["showTextButton"].ToString());
          }
          if(!string.IsNullOrEmpty(jButton["btn"].ToString()))
          {
            dataNotiNews.btn = jButton["btn"].ToString();
          }
          if(!string.IsNullOrEmpty(jButton["isClose"].ToString()))
          {
            dataNotiNews.isClose = bool.Parse(jButton["isClose"].ToString());
          }
          if(!string.IsNullOrEmpty(jButton["amount"].ToString()))
          {
            dataNotiNews.amount = jButton["amount"].ToString();
          }
          if(!string.IsNullOrEmpty(jButton["itemID"].ToString()))
          {
            dataNotiNews.itemID = jButton["itemID"].ToString();
          }
          if(!string.IsNullOrEmpty(jButton["value"].ToString()))
          {
            dataNotiNews.value = jButton["value"].ToString();
          }
          if(!string.IsNullOrEmpty(jButton["cost"].ToString()))
          {
            dataNotiNews.cost = jButton["cost"].ToString();
          }
          if(!string.IsNullOrEmpty(jButton["bonus"].ToString()))
          {
            dataNotiNews.bonus = jButton["bonus"].ToString();
          }
          if(!string.IsNullOrEmpty(jButton["suggestBet"].ToString()))
          {
            dataNotiNews.suggestBet = int.Parse(jButton["suggestBet"].ToString());
          }
          if(!string.IsNullOrEmpty(jButton["arrSms"].ToString()))
          {
            // Every sms entry is added, even one whose fields are all empty.
            JArray arrSms = JArray.Parse(jButton["arrSms"].ToString());
            dataNotiNews.arrSms = new List<NotiSms>();
            for (int k = 0; k < arrSms.Count; k++)
            {
              NotiSms smsData = new NotiSms();
              if(!string.IsNullOrEmpty(arrSms[k]["add"].ToString()))
              {
                smsData.add = arrSms[k]["add"].ToString();
              }
              if(!string.IsNullOrEmpty(arrSms[k]["syntax"].ToString()))
              {
                smsData.syntax = arrSms[k]["syntax"].ToString();
              }
              if(!string.IsNullOrEmpty(arrSms[k]["urlBtnSms"].ToString()))
              {
                smsData.urlBtnSms = arrSms[k]["urlBtnSms"].ToString();
              }
              dataNotiNews.arrSms.Add(smsData);
            }
          }
          if(!string.IsNullOrEmpty(jButton["urllink"].ToString()))
          {
            dataNotiNews.urllink = jButton["urllink"].ToString();
          }
          if(!string.IsNullOrEmpty(jButton["isFull"].ToString()))
          {
            dataNotiNews.isFull = bool.Parse(jButton["isFull"].ToString());
          }
          if(!string.IsNullOrEmpty(jButton["size"].ToString()))
          {
            dataNotiNews.size.x = float.Parse(jButton["size"][0].ToString());
            dataNotiNews.size.y = float.Parse(jButton["size"][1].ToString());
          }
          if(!string.IsNullOrEmpty(jButton["urlPopupSms"].ToString()))
          {
            dataNotiNews.urlPopupSms = jButton["urlPopupSms"].ToString();
          }
          if(!string.IsNullOrEmpty(jButton["styleButton"].ToString()))
          {
            dataNotiNews.styleButton = int.Parse(jButton["styleButton"].ToString());
          }
          data.arrButton.Add(dataNotiNews);
        }
        arr.Add(data);
      }
      // When at least one entry survives, the shared list is replaced rather than appended to, and
      // the noti_news scene is loaded with a callback that shows the first entry.
      if(arr.Count > 0)
      {
        GameControl.instance.ListNotiViewDataNew.Clear();
        GameControl.instance.ListNotiViewDataNew.AddRange(arr);
        LoadAssetBundle.LoadScene("noti_news", "noti_news", delegate() {
          NotiNewsViewScript.instance.ShowNews(0);
        }, 0.01f);
      }
    }
    else if(eventName.Equals("notify")) // notify from server
    {
      if(string.IsNullOrEmpty(json["data"].ToString()))
      {
        return;
      }
      string message = json["data"].ToString();
      // The data string is shown as-is through the priority alert.
      PopupAndLoadingScript.instance.alert.showThisPriorityAlert(message);
    }
  }
}
