/*
 * Drives the lobby screen. On start it unloads leftover scenes, then on later frames fills in the
 * player's name, VIP stars, level bar, chip balance, mail badges and avatar, and builds the game
 * list from an item prefab kept on PopupAndLoadingScript. Server responses arrive through methods
 * marked HandleUpdateEvent, which update the shared PrefsStore balance and name and redraw the
 * view. Outgoing requests go through the controller made in CreateController, and menu buttons
 * open their screens as separate scenes through LoadAssetBundle. Connection state lives in fields:
 * ConnectToGame is blocked by conectionMMO until HandleLogin clears it, and login and logout
 * retries are counted up to four before the user is asked.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Us.Mobile.CoreBase;

public class LobbyViewScript : BaseAppScript
{
    /// <summary>
    /// Static handle to the most recent lobby. It is assigned in InitGameScriptInAwake, so a newer
    /// lobby replaces it.
    /// </summary>
    public static LobbyViewScript instance;
    [SerializeField]
    Text txt_name, txt_vip, txt_num_mail,chipTxt, goldTxt;
    [SerializeField]
    Slider slider_level;
    [SerializeField]
    GameObject objListGame,
               objNumberMailBanh;
    [SerializeField]
    RawImage img_avata;
    [SerializeField]
    GameObject objDoThu, objLogo, objBanh;
    [SerializeField]
    Text txt_info_ver;
    [SerializeField]
    Sprite[] stars;
    /// <summary>
    /// Avatar download started by UpdateAvata. Update polls it every frame and sets it back to null
    /// once it fails or finishes, so null means no download is pending.
    /// </summary>
    WWW wwwAvata;
    [SerializeField]
    Image[] img_star;

    protected override void InitGameScriptInAwake()
    {
        base.InitGameScriptInAwake();
        instance = this;
    }

    protected override Interface.IController CreateController()
    {
        return new LobbyController(this);
    }
    protected override void InitGameScriptInStart()
    {
        base.InitGameScriptInStart();
        // Unloads the login and room scenes if they are still loaded, before the lobby sets up its
        // own view.
        GameControl.instance.UnloadSceneIfLoaded("login");
        GameControl.instance.UnloadSceneIfLoaded("room");
        GameControl.instance.UnloadLobbyScenes();
        GameControl.instance.checkDisconnected = false;

        // Each of these coroutines first waits for the end of the frame. The mail badge, user info
        // and game list are therefore filled in after this start method has returned.
        StartCoroutine(RetryServerScoket());
        StartCoroutine(GameService());
        StartCoroutine(DelayDoChuyen());
        // The version text is filled in here, but it only becomes visible after a five-second hold
        // detected in Update.
        txt_info_ver.text = string.Format("Ver: {0}  Ref:  {1}\nDis_Id: {2}  Package: {3}",Application.version, GameConfig.platformId, GameBootstrap.PrefsStore.DisId, Application.identifier);
        SocketIOController.instance.SendRegisterInfo();
        PopupAndLoadingScript.instance.objTaiXiu.SetActive(GameConfig.isTaiXiuEnabled);
    }

    /// <summary>
    /// Resets the config download counter to zero, then restarts RetryConfigDownload from attempt
    /// 0, one frame later.
    /// </summary>
    IEnumerator CheckConnect()
    {
        yield return new WaitForEndOfFrame();

        GameControl.instance.countUpdateConfig = 0;
        StartCoroutine(GameControl.instance.RetryConfigDownload(0));
    }

    IEnumerator GameService()
    {
        yield return new WaitForEndOfFrame();
        RefreshUserInfo();
    }

    /// <summary>
    /// Rebuilds the whole panel from PrefsStore and GameConfig. It runs one frame after start and
    /// again on each UpdateInfo event, so every step must be safe to repeat.
    /// </summary>
    public void RefreshUserInfo()
    {

        // Exactly one of the chat button and the logo is active, depending on showChat.
        objDoThu.SetActive(GameConfig.showChat);
        objLogo.SetActive(!GameConfig.showChat);
        objBanh.SetActive(GameConfig.showEmotes);

        // hiển thị tên user chơi.
        txt_name.text = GameBootstrap.PrefsStore.PlayerName;
        txt_vip.text = "V" + GameBootstrap.PrefsStore.Vip;

        RefreshMailCount();
        // thiết lập VIP_POINT
        for (int i = 0; i < img_star.Length; i++)
        {
            // Hiding every star first means that a lower Vip after a refresh leaves no stars over
            // from an earlier, higher value.
            img_star[i].gameObject.SetActive(false);
        }
        // The level is shown as a percent on a 0 to 100 slider, and the Slider clamps any value
        // outside that range.
        slider_level.maxValue = 100;
        slider_level.value = GameBootstrap.PrefsStore.LevelPercent;
        Logger.LogMessage("ClientConfig.UserInfo.LEVEL_PERCENT      " + GameBootstrap.PrefsStore.LevelPercent);
        // Above 10, every star slot gets the yellow sprite, whatever the array length. At 0 or
        // below, all stars stay hidden.
        if (GameBootstrap.PrefsStore.Vip > 10)
        {
            for (int i = 0; i < img_star.Length; i++)
            {
                img_star[i].sprite = stars[0];
                img_star[i].gameObject.SetActive(true);
            }
        }
        else if (GameBootstrap.PrefsStore.Vip > 0)
        {
            // Stars come in pairs: each full pair of Vip shows one yellow star, and an odd
            // remainder adds one gray star after them. For example, 7 gives three yellow stars and
            // a gray fourth, and 10 gives five yellow stars with no gray one.
            int star_yellow = GameBootstrap.PrefsStore.Vip / 2;
            int star_gray = GameBootstrap.PrefsStore.Vip % 2;
            for (int i = 0; i < img_star.Length; i++)
            {

                if (i < star_yellow)
                {
                    img_star[i].sprite = stars[0];
                    img_star[i].gameObject.SetActive(true);
                }
            }
            // Keeps the gray star inside the array. With five slots and a Vip of 9, slots 0 to 3
            // are yellow and slot 4 is gray. With fewer slots than Vip/2 + 1, the gray star is
            // skipped.
            if (star_gray != 0 && star_yellow < img_star.Length)
            {
                img_star[star_yellow].sprite = stars[1];
                img_star[star_yellow].gameObject.SetActive(true);
            }
        }

        chipTxt.text = MoneyFormatter.FormatInteger(GameBootstrap.PrefsStore.ChipBalance);

        // hiển thị avata
        UpdateAvata();
    }

    /// <summary>
    /// The badge is the text's parent object. A count of zero or less hides the whole badge,
    /// background included, and a positive count shows it with the number.
    /// </summary>
    public void RefreshMailCount()
    {

        if (GameConfig.unreadMailCount > 0)
        {
            txt_num_mail.transform.parent.gameObject.SetActive(true);
            txt_num_mail.text = GameConfig.unreadMailCount + "";

        }
        else
        {
            txt_num_mail.transform.parent.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Event handler that ignores its arguments and redraws the whole panel.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void UpdateInfo(params object[] objs)
    {
        RefreshUserInfo();
    }


    /// <summary>
    /// Shows loading, then gets the game item template. The first time, it is loaded from the
    /// prefabs bundle and stored on PopupAndLoadingScript. Later lobbies reuse the stored object,
    /// and either way CheckToUpdateListGame builds the list and hides loading.
    /// </summary>
    IEnumerator DelayDoChuyen()
    {
        yield return new WaitForEndOfFrame();

        PopupAndLoadingScript.instance.ShowLoading();
        if (PopupAndLoadingScript.instance.objItemGame == null)
        {
            LoadAssetBundle.LoadPrefab("prefabs", "ItemGame", (go) =>
            {
                PopupAndLoadingScript.instance.objItemGame = go;
                StartCoroutine(CheckToUpdateListGame(go));
            });
        }
        else
        {
            StartCoroutine(CheckToUpdateListGame(PopupAndLoadingScript.instance.objItemGame));
        }
    }


    /// <summary>
    /// Tracks a press held anywhere on the screen, and hold_time counts seconds since that press
    /// began.
    /// </summary>
    bool pointer_down;
    float hold_time = 0;
    private void Update()
    {
        // The avatar download is polled here rather than awaited. On an error the bundled default
        // sprite is shown and the method returns, which skips hold detection for that frame.
        if (wwwAvata != null)
        {
            if (!string.IsNullOrEmpty(wwwAvata.error))
            {
                wwwAvata.Dispose();
                wwwAvata = null;
                LoadAssetBundle.LoadSpriteToImage(img_avata, "ui", "avata_normal_in_game", null, null);
                return;
            }
            else if (wwwAvata.isDone)
            {
                // The finished download is made circular, and the result is cached in GameConfig
                // so that later UpdateAvata calls reuse it without downloading again.
                Texture2D tex = GameControl.instance.MakeCircularTexture(wwwAvata.texture, 180 , 180 , 90, 90, 90);
                // AvatarId must parse as an int, or int.Parse throws. A value of 0 or below
                // caches the texture as the default avatar, and a value of N caches it in slot
                // N-1.
                if (int.Parse(GameBootstrap.PrefsStore.AvatarId) <= 0)
                {
                    GameConfig.defaultAvatar = tex;
                }
                else
                {
                    GameConfig.avatarTextures[int.Parse(GameBootstrap.PrefsStore.AvatarId)-1] = tex;
                }

                img_avata.texture = tex;
                // Disposing and clearing the field together end the polling. Without the null, the
                // next frame would process the same download again.
                wwwAvata.Dispose();
                wwwAvata = null;
            }
        }

        // A release resets the timer, so only one unbroken hold counts. Holding for three seconds,
        // letting go, and holding another three does not reveal the text.
        if (Input.GetMouseButtonDown(0))
        {
            pointer_down = true;
        }

        if (Input.GetMouseButtonUp(0))
        {
            pointer_down = false;
            hold_time = 0;
        }

        if (pointer_down)
        {
            hold_time += Time.deltaTime;

            // Once revealed, the version text stays active. The timer resets, so further holds
            // change nothing visible.
            if (hold_time >= 5f)
            {
                pointer_down = false;
                hold_time = 0;
                txt_info_ver.gameObject.SetActive(true);
            }
        }
    }

	/// <summary>
	/// Waits one frame, then sets the mail badge from GameControl's count.
	/// </summary>
	IEnumerator RetryServerScoket()
	{
		yield return new WaitForEndOfFrame();
		UpdateMailButton();
	}



    /// <summary>
    /// Set while a game connect is in progress, so repeated taps do nothing. It is cleared when
    /// there is no network, when a switch is refused, or one second after HandleLogin. The two
    /// counters below count login and logout reconnect attempts separately.
    /// </summary>
    bool conectionMMO = false;
    int ReconnectCount = 0;
    int LogoutReconnectCount = 0;
    public void ConnectToGame(string gameId, string serverIp)
    {
        if(conectionMMO == false)
        {
            conectionMMO = true;
            // With no network, the message's callback retries the same call with the same
            // arguments. The flag is cleared right after the message is shown, so that later retry
            // is not ignored.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                PopupAndLoadingScript.instance.HideLoading();
                PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("reconect_disconnect"), () =>
                {
                    ConnectToGame(gameId, serverIp);
                });
                conectionMMO = false;
                ReconnectCount = 0;
                return;
            }
            else
            {
                // With the socket down, either button of the message loads the login scene, and
                // the first also sets isDebug. The method does not return here, so the request
                // below is still sent.
                if (GameControl.instance.cubeia.IsConnected() == false)
                {
                    PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("reconect_disconnect"), ()=>{
                        GameConfig.isDebug = true;
                        LoadAssetBundle.LoadScene("login", "login", null, 0.01f);
                    }, () =>
                    {
                        LoadAssetBundle.LoadScene("login", "login",null,0.01f);
                    });
                }
				Logger.LogMessage("IP:   " + serverIp + "\n Current IP:   "+ GameConfig.serverIp);
				if (TaiXiuViewScript.instance != null) {
					// While the player has a stake on either side here, switching to a server
					// other than serverIp is refused. The flag is reset before returning, as
					// no login response follows to reset it.
					if (TaiXiuViewScript.instance.money_me_xiu > 0 || TaiXiuViewScript.instance.money_me_tai > 0) {
						if(serverIp.Equals(GameConfig.serverIp)==false)
						{
                            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_msg_chuyen_game_tx"));
							conectionMMO = false;
							return;
						}
					}
                }
           
                // ConnectionPortSecondary is the default port, and only game id 8027 uses 1000.
                int port = GameConfig.ConnectionPortSecondary;
                if (gameId.Equals(8027.ToString()))
                {
                    port = 1000;
                }
                // The game id, server and port go to the controller as one event. conectionMMO
                // stays set until HandleLogin clears it.
                Controller.OnHandleUIEvent("SendGameIdRequest", gameId, serverIp, port);

                PopupAndLoadingScript.instance.ShowLoading();
            }
        }
    }

    /// <summary>
    /// When connected, sends logout. Otherwise it reconnects on the primary port and starts
    /// RetryLogout, which calls SendLoginRequest a second later, not SendLogout. After four such
    /// attempts the counter resets, loading is hidden and the user is offered a retry.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    public void SendLogout(params object[] objs)
    {
        if (GameControl.instance.cubeia.IsConnected() == true)
        {
            Controller.OnHandleUIEvent("SendLogout");
        }
        else
        {
            if (LogoutReconnectCount < 4)
            {
                GameControl.instance.cubeia.Connect(GameConfig.serverIp, GameConfig.ConnectionPortPrimary);
                StartCoroutine(RetryLogout());
                LogoutReconnectCount++;
            }
            else
            {
                StopCoroutine(RetryLogout());
                LogoutReconnectCount = 0;
                PopupAndLoadingScript.instance.HideLoading();
                if (PopupAndLoadingScript.instance.messageSytem != null)
                {
                    PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("reconect_retry"), (()=>{
                        StartCoroutine(RetryLogout());
                    }));
                }
            }
        }
    }
    /// <summary>
    /// Waits one second, then calls SendLogout with no arguments.
    /// </summary>
    IEnumerator CloseLoginView()
    {
        yield return new WaitForSeconds(1f);
        SendLogout();
    }

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    public void SendLoginRequest(params object[] objs)
    {
        // The optional first argument is the delay in seconds, and it must be a boxed int, or the
        // cast throws. With no arguments the delay is 0.
        int delay = objs.Length > 0 ? (int)objs[0] : 0;

        StartCoroutine(loginCubia(delay));

    }
    /// <summary>
    /// Each call without a connection connects and counts one attempt, and RetryLogout comes back
    /// here a second later. Counts go 1 to 4, and the call that finds 4 shows the retry message
    /// instead. A successful send resets the count to 0.
    /// </summary>
    IEnumerator loginCubia(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (GameControl.instance.cubeia.IsConnected() == true)
        {
            Controller.OnHandleUIEvent("SendLoginRequest");
            PopupAndLoadingScript.instance.ShowLoading();
            StopCoroutine(RetryLogout());
            ReconnectCount = 0;
        }
        else
        {
            if (ReconnectCount < 4)
            {
                GameControl.instance.cubeia.Connect(GameConfig.serverIp, GameConfig.ConnectionPortPrimary);
                StartCoroutine(RetryLogout());
                ReconnectCount++;
            }
            else
            {
                StopCoroutine(RetryLogout());
                ReconnectCount = 0;
                PopupAndLoadingScript.instance.HideLoading();
                if (PopupAndLoadingScript.instance.messageSytem != null)
                {
                    PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("reconect_retry"),() => {
                        StartCoroutine(RetryLogout());
                    });
                }
            }

        }
    }
    IEnumerator RetryLogout()
    {
        yield return new WaitForSeconds(1f);
        SendLoginRequest();
    }

    /// <summary>
    /// Waits one second before clearing conectionMMO, so a connect tap in that second is still
    /// ignored.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleLogin(params object[] objs)
    {
        StartCoroutine(ResetConnecting());
    }
    IEnumerator ResetConnecting()
    {
        yield return new WaitForSeconds(1f);
        conectionMMO = false;
    }
    /// <summary>
    /// Asks the controller to go to login and shows loading. HandleLogoutResponse loads the login
    /// scene when its event arrives.
    /// </summary>
    public void LogoutRequest()
    {
        Controller.OnHandleUIEvent("LoadSceneLogin");
        PopupAndLoadingScript.instance.ShowLoading();
    }
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void HandleLogoutResponse(params object[] objs)
    {
        LoadAssetBundle.LoadScene("login", "login",null,0.01f);
    }
    /// <summary>
    /// objs[0] must be a boxed long. Only a positive amount is added to ChipBalance and clears
    /// received items in an open Banh view. The message is shown for any amount, and UpdateMoney
    /// redraws the balance.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void UpdateMoneySV(params object[] objs)
    {
        long money = (long)objs[0];

        if(money > 0)
        {
            GameBootstrap.PrefsStore.ChipBalance += money;
            if (BanhViewScript.instance != null)
            {
                BanhViewScript.instance.RemoveReceivedItems();
            }
        }

        PopupAndLoadingScript.instance.messageSytem.ShowMessage(string.Format(GameBootstrap.Localization.Translate("popup_nhan_tien") , MoneyFormatter.FormatInteger(money)));
        UpdateMoney();
    }
    public override void UpdateMoney()
    {
        chipTxt.text = MoneyFormatter.FormatInteger(GameBootstrap.PrefsStore.ChipBalance);
    }
    /// <summary>
    /// A positive transferred amount is subtracted from ChipBalance and the Banh view is reset.
    /// Zero or less changes nothing and shows no message.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void UpdateMoneyAfterChuyenGold(params object[] objs)
    {
        long money = (long)objs[0];
        if(money > 0)
        {
            GameBootstrap.PrefsStore.ChipBalance -= money;
            chipTxt.text = MoneyFormatter.FormatInteger(GameBootstrap.PrefsStore.ChipBalance);
            if (BanhViewScript.instance != null)
            {
                BanhViewScript.instance.Reset();
            }
        }

	}

	/// <summary>
	/// Only a name different from the stored one is saved, shown and announced. Loading is hidden
	/// in both cases.
	/// </summary>
	[HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
	void UpdateName(params object[] objs)
	{
        string name = (string)objs[0];
		if (!name.Equals(GameBootstrap.PrefsStore.PlayerName))
		{
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(GameBootstrap.Localization.Translate("popup_doiten_thanhcong"));
			GameBootstrap.PrefsStore.PlayerName = name;
			txt_name.text = GameBootstrap.PrefsStore.PlayerName;
			PopupAndLoadingScript.instance.HideLoading();
		}
		else
		{
			PopupAndLoadingScript.instance.HideLoading();
		}

	}

    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    private void UpdateAvata(params object[] objs)
    {
        // Index 0 means the avatar is looked up by FacebookAvatarId. Any other value N uses the
        // cached texture in avatarTextures[N-1], and if that slot is empty it downloads by
        // AvatarId. A negative value would index out of range.
        int indexAvatar = int.Parse(GameBootstrap.PrefsStore.AvatarId);
       if(indexAvatar != 0)
       {
            if (GameConfig.avatarTextures[indexAvatar - 1] != null)
            {
                img_avata.texture = GameConfig.avatarTextures[indexAvatar - 1];
            }
            else
            {
                // The download is only started here. Update picks up the result on a later frame,
                // shows it and caches it.
                wwwAvata = new WWW(UrlBuilder.GetAvatarUrl(GameBootstrap.PrefsStore.AvatarId));
            }
        }
        else
        {
            if (GameConfig.defaultAvatar != null)
            {
                img_avata.texture = GameConfig.defaultAvatar;
            }
            else
            {
                wwwAvata = new WWW(UrlBuilder.GetImageUrl (GameBootstrap.PrefsStore.FacebookAvatarId));
            }
        }
    }

    IEnumerator LoadAvatar(bool isOwnAvatar, int avatarSlot)
    {
        yield return new WaitForEndOfFrame();
        if (wwwAvata != null)
        {
            yield return wwwAvata;
            if (!string.IsNullOrEmpty(wwwAvata.error))
            {
                wwwAvata.Dispose();
                wwwAvata = null;
                LoadAssetBundle.LoadSpriteToImage(img_avata, "ui", "avata_normal_in_game", null, null);
                StartCoroutine(LoadAvatar(isOwnAvatar, avatarSlot));
                yield break;
            }
            if (wwwAvata.isDone)
            {
                Texture2D tex = GameControl.instance.MakeCircularTexture(wwwAvata.texture, 180, 180, 90, 90, 90);
                if (isOwnAvatar)
                {
                    GameConfig.defaultAvatar = tex;
                }
                else
                {
                    GameConfig.avatarTextures[avatarSlot - 1] = tex;
                }
                img_avata.texture = tex;
                wwwAvata.Dispose();
                wwwAvata = null;
            }
        }
    }

    /// <summary>
    /// Keys are copied into a list before the loop, which yields between items. Each item is named
    /// by its index in that key list, so names can skip numbers when games are filtered out.
    /// </summary>
    IEnumerator CheckToUpdateListGame(GameObject gObj)
    {
        yield return new WaitForEndOfFrame();

        List<string> list = new List<string>(GameConfig.gameIpMap.Keys);
        for (int i = 0; i < list.Count; i++)
        {
            // A game is listed only if it is not in disabledGameIds and its id is one of the six ids
            // here.
            if (!GameConfig.disabledGameIds.Contains(list[i]))
            {
                if (list[i].Equals(8006.ToString()) || list[i].Equals(8005.ToString())
                 || list[i].Equals(8012.ToString()) || list[i].Equals(8013.ToString()) 
                    || list[i].Equals(8008.ToString()) || list[i].Equals(8004.ToString()))
                    {
                        // Each copy starts at scale zero and grows to full size over 0.2 seconds,
                        // with new items started 0.1 seconds apart.
                        GameObject objBi = GameObject.Instantiate(gObj);
                        objBi.SetActive(true);
                        objBi.transform.SetParent(objListGame.transform);
                        objBi.transform.localScale = Vector3.zero;
                        objBi.name = i.ToString();
                        string nameGame = list[i];
                        // The map's value for the game id is passed to SetGame as its second
                        // argument.
                        string isNew = GameConfig.gameIpMap[list[i]];
                        objBi.GetComponent<ItemGame>().SetGame(nameGame, isNew);

                        objBi.transform.DOScale(1, 0.2f);
                        yield return new WaitForSeconds(0.1f);
                    }
            }
        }
        // After the list is built, the shared template is deactivated and loading is hidden.
        gObj.SetActive(false);
        PopupAndLoadingScript.instance.HideLoading();
    }

    /// <summary>
    /// The menu handlers below each open their screen as a separate scene, passing the same name
    /// twice to LoadAssetBundle.LoadScene.
    /// </summary>
    public void OnClickMenu()
    {
        LoadAssetBundle.LoadScene("setting", "setting",null,0.01f);
    }

    public void ClickMail()
    {
        LoadAssetBundle.LoadScene("mail", "mail",null,0.01f);
    }
    /// <summary>
    /// Once the scene is loaded, its callback starts ShowPanelRutCoroutine on this lobby's object,
    /// so the coroutine depends on the lobby staying active.
    /// </summary>
    public void ClickBanh()
    {
        LoadAssetBundle.LoadScene("banh", "banh", () => {
            StartCoroutine(BanhViewScript.instance.ShowPanelRutCoroutine());
        },0.01f);
         
    }

    public void ClickVuaBai()
    {
        LoadAssetBundle.LoadScene("vuabai", "vuabai", null, 0.01f);
         
    }

    /// <summary>
    /// Does nothing when showChat is off, which matches objDoThu being hidden in RefreshUserInfo.
    /// </summary>
    public void OnClickDoThu()
    {
        if (!GameConfig.showChat)
        {
            return;
        }
        LoadAssetBundle.LoadScene("dothu", "dothu");
    }

    public void ClickNapThe()
    {
        LoadAssetBundle.LoadScene("poaymoenoto", "poaymoenoto",()=> {
        },0.01f);
        
    }

    public void ClickGopY()
    {
        LoadAssetBundle.LoadScene("gopy", "gopy");
    }
    public void ClickCaNhan()
    {
        LoadAssetBundle.LoadScene("info_player", "info_player");
    }
	public void OnClickBanBe()
	{
		Application.OpenURL (ServerConfig.FanpageUrl);
	}
    /// <summary>
    /// Shows loading first. If history_hu is already loaded, it is opened again directly. Otherwise
    /// jackpot data is requested, and ShowHistoryJackpot loads the scene when the data arrives.
    /// </summary>
    public void OnClickHu()
    {
        PopupAndLoadingScript.instance.ShowLoading();
        if (UnityEngine.SceneManagement.SceneManager.GetSceneByName("history_hu").isLoaded)
        {
            LoadAssetBundle.LoadScene("history_hu", "history_hu");
        }
        else
        {
            Controller.OnHandleUIEvent("SendJackPotRequest");
        }
    }
    /// <summary>
    /// objs[0] must be a List&lt;MetricsSnapshot&gt;. After the scene loads, loading is hidden and
    /// the list is handed to HistoryHuViewScript.instance.
    /// </summary>
    [HandleUpdateEvent(EventType = HandlerType.EVN_UPDATEUI_HANDLER)]
    void ShowHistoryJackpot(params object[] objs)
    {
        List<MetricsSnapshot> listJack = (List<MetricsSnapshot>)objs[0];
        LoadAssetBundle.LoadScene("history_hu", "history_hu",()=> {
            PopupAndLoadingScript.instance.HideLoading();
            HistoryHuViewScript.instance.JackPotHistory(listJack);
        },0.01f);
    }

	#region Update Number Mail In Banh
	/// <summary>
	/// The mail badge is visible only when GameControl's count is above zero.
	/// </summary>
	public void UpdateMailButton()
    {
        int numberMailInBanh = GameControl.instance.numberMailInBanh;
        if (numberMailInBanh > 0)
        {
            objNumberMailBanh.SetActive(true);
        }
        else
        {
            objNumberMailBanh.SetActive(false);
        }
    }
    #endregion
}
