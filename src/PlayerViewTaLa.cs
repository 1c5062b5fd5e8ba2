/*
 * Drives one seat at a card table: name, money, VIP tag, avatar, ready and place labels, master
 * icon, turn timer, chat bubbles and emotion animations. Setup fills the seat and either reuses a
 * circular avatar cached in GameConfig.avatarTextures or starts a WWW request, which Update polls
 * each frame, crops to a circle and caches. Money, win and ready labels are animated with DOTween
 * and hidden later by tween callbacks or by the setDeActiveObj coroutine. UpdateReadyState turns
 * an action code into a place index, plays a sound only for seat 0, and shows the matching
 * GameConfig.PlaceNames entry.
 */
using DG.Tweening;
using Spine;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;
using View;

public class PlayerViewTaLa : MonoBehaviour
{
    /// <summary>
    /// Seat index, -1 until assigned; only seat 0 plays the place sounds in UpdateReadyState.
    /// </summary>
    public int sitNumber = -1;

    [SerializeField]
    private Text displaynameTxt, moneyTxt, vipTxt;

    [SerializeField]
    private RawImage avatarImg;
    /// <summary>
    /// Pending avatar request; while it is non-null Update keeps polling it, and it is set back to
    /// null after Dispose so polling stops.
    /// </summary>
    private WWW www;

    [SerializeField]
    private GameObject objInfo;

    [SerializeField]
    private Text txt_ready;

    [SerializeField]
    private GameObject objMaster;

    [SerializeField]
    private Timer turn_time;

    [SerializeField]
    private Text effect_txt;

    [SerializeField]
    private ChatPlayer chatPlayer;

    [SerializeField]
    private ChatActionViewScript chatAction;

    [SerializeField]
    private GameObject objWin;

    [SerializeField]
    private GameObject objXoay;
    private string username;
    private int vip;

    /// <summary>
    /// True when the avatar came from urlAvatar (userID 0); such textures are shown but never
    /// written to the shared cache.
    /// </summary>
    private bool isNormalAvatar;
    public CardTaLa cardTaLaManager;
    public bool isSit = false;

    public bool IsMaster
    {
        get { return hubMaster; }
        set { hubMaster = value; }
    }

    public bool IsFocused
    {
        get { return isHubFocused; }
        set { isHubFocused = value; }
    }

    public bool IsTurnActive
    {
        get { return isHubTurnActive; }
        set { isHubTurnActive = value; }
    }

    long money;
    /// <summary>
    /// icon of master user
    /// </summary>
    private bool hubMaster;
    private bool isHubFocused;
    private bool isHubTurnActive;
    /// <summary>
    /// Parsed from userID; a nonzero value indexes GameConfig.avatarTextures at numberAvatar - 1,
    /// so id 5 uses slot 4.
    /// </summary>
    private int numberAvatar;

    public long Money
    {
        get { return money; }
        set { money = value; }
    }

    private void Update()
    {
        if (www != null)
        {
            // The error is checked before isDone, so a failed request falls back to the default
            // in-game avatar sprite and is never cached.
            if (!string.IsNullOrEmpty(www.error))
            {
                www.Dispose();
                www = null;
                LoadAssetBundle.LoadSpriteToImage(avatarImg, "ui", "avata_normal_in_game", null, null);
            }
            else if (www.isDone)
            {
                Texture2D t = GameControl.instance.MakeCircularTexture(www.texture, 180, 180, 90f, 90f, 90f);


                // Only id-based avatars are cached, so a later Setup for the same id takes the
                // cached texture and skips the download.
                if (!isNormalAvatar)
                {
                    GameConfig.avatarTextures[numberAvatar - 1] = t;
                }
                avatarImg.texture = t;
                www.Dispose();
                www = null;
            }

        }
    }

    /// <summary>
    /// Passing false restarts the timer with 0 seconds to clear it; passing true starts a countdown
    /// of time seconds and, if the highlight overlay exists, shows it and moves this seat above it.
    /// </summary>
    public void SetTurn(bool isHubIconUser = true, float time = 20f)
    {
        IsTurnActive = isHubIconUser;
        if (isHubIconUser)
        {
            turn_time.StartTimer(time, false);
            if (HighLightViewScript.Instance != null)
            {
                if (!HighLightViewScript.Instance.isShow)
                {
                    HighLightViewScript.Instance.SetShow(true);
                }
                HighLightViewScript.Instance.SetOrderInLayerPlayer(this.gameObject);
            }
        }
        else
        {
            turn_time.StartTimer(0f, false);
        }
    }

    public string GetPlayerName()
    {
        return username;
    }

    /// <summary>
    /// money and userID go through Int64.Parse and int.Parse, so a non-numeric value throws before
    /// the avatar is touched.
    /// </summary>
    public void Setup(string username, string money, int vip, string userID, string urlAvatar, int[] cards = null, int[][] cardPositions = null)
    {
        this.money = Int64.Parse(money);
        this.vip = vip;
        this.username = username;
        SetSitting(true);
        displaynameTxt.text = username;
        // Renames the GameObject to the player name.
        name = username;
        SetMoney(this.money);
        SetVipLevel(vip);
        numberAvatar = int.Parse(userID);

        if (numberAvatar != 0)
        {
            if (GameConfig.avatarTextures[numberAvatar - 1] != null)
            {

                // A cached texture wins, so any pending request is dropped; otherwise Update would
                // later overwrite the cached avatar.
                if (www != null)
                {
                    www.Dispose();
                    www = null;
                }
                avatarImg.texture = GameConfig.avatarTextures[numberAvatar - 1];

            }
            else
            {
                www = new WWW(UrlBuilder.GetAvatarUrl(userID));
                isNormalAvatar = false;
            }
        }
        else
        {
            www = new WWW(UrlBuilder.GetImageUrl(urlAvatar));
            isNormalAvatar = true;
        }
    }

    public void SetVipLevel(int level)
    {
        vipTxt.text = "V" + level;
    }

    /// <summary>
    /// Each call also hides the chat bubble, whether sitting or leaving.
    /// </summary>
    public void SetSitting(bool isSit)
    {
        this.isSit = isSit;
        if (objInfo != null)
        {
            objInfo.SetActive(isSit);
        }
        chatPlayer.SetVisible(false);
    }

    public void ChatAction()
    {
        // Tapping your own seat, or tapping any seat while spectating, does nothing.
        if (username.Equals(GameBootstrap.PrefsStore.PlayerName)
            || GameControl.instance.IsView)
        {
            return;
        }
        if (TaLaView.instance != null)
        {
            // Works as a toggle: the first tap opens the action panel, a tap while it shows goes
            // back.
            if (!chatAction.IsShowing())
            {
                TaLaView.instance.RefreshAllPlayers();

                // isMienPhi is true only when the local player is ready, this player's VIP and
                // money are not above the local player's, and the table bet exceeds 2000; a bet of
                // exactly 2000 gives false.
                if (TaLaView.instance.IsMyPlayerReady() && vip <= GameBootstrap.PrefsStore.Vip && Money <= GameBootstrap.PrefsStore.ChipBalance && GameConfig.tableBet > 2000L)
                {
                    chatAction.isMienPhi = true;
                }
                else
                {
                    chatAction.isMienPhi = false;
                }
                chatAction.OnOpen();
            }
            else
            {
                chatAction.EventBack();
            }
        }
    }

    public void HideChatAction()
    {
        chatAction.gameObject.SetActive(false);
    }

    public void SetReadyVisible(bool isShow)
    {
        if (txt_ready != null)
        {
            txt_ready.gameObject.SetActive(isShow);
            if (isShow)
            {
                // Killing tweens first clears any pulse left by ShowReadyPulse or
                // UpdateReadyState, so the label starts from scale 1 at y 130.
                txt_ready.transform.DOKill();
                txt_ready.transform.localScale = Vector3.one;
                txt_ready.transform.localPosition = new Vector3(0, 130, 0);
                txt_ready.fontSize = 30;
                txt_ready.color = Color.green;
                txt_ready.text = GameBootstrap.Localization.Translate("ingame_ready");
                txt_ready.SetNativeSize();
            }
        }
    }

    public void SetMaster(bool isHubIconTurn)
    {
        if (objMaster != null)
        {
            objMaster.SetActive(isHubIconTurn);
        }
        IsMaster = isHubIconTurn;
    }

    public void SetFocused(bool isShow)
    {
        IsFocused = isShow;
    }

    public void OnMessageReceived(string cards)
    {
    }

    /// <summary>
    /// Zero hides the text; a positive amount gets a "+ " prefix with a space, and a negative one
    /// is shown as the formatter returns it.
    /// </summary>
    public void ShowMoneyEffect(long money)
    {
        if(money == 0)
        {
            effect_txt.gameObject.SetActive(false);
            return;
        }
        string moneyFormat = MoneyFormatter.FormatAbbreviated(money);
        if (money > 0)
        {
            effect_txt.text = "+ " + moneyFormat;
        }
        else
        {
            effect_txt.text = moneyFormat;
        }
        effect_txt.color = Color.yellow;
        start_fade_effect_text(effect_txt);
    }

    /// <summary>
    /// DOKill before resetting to y 40 makes a repeated call restart the float instead of stacking
    /// tweens; the text rises to y 130 over delay seconds and is hidden at the end when isHide is
    /// true.
    /// </summary>
    private void start_fade_effect_text(Text fade, bool isHide = true, float delay = 2f)
    {
        fade.gameObject.SetActive(true);
        fade.transform.DOKill();
        fade.transform.localPosition = new Vector3(0, 40f, 0);
        fade.transform.DOLocalMoveY(130, delay).OnComplete(() =>
        {
            if (isHide)
                fade.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Like ShowMoneyEffect, but positive amounts use "+" with no space, also show the win and
    /// spinning objects for 3 seconds, and the text floats for 3 seconds.
    /// </summary>
    public void ShowWinEffect(long money)
    {
        if (money == 0)
        {
            effect_txt.gameObject.SetActive(false);
            return;
        }
        string moneyFormat = MoneyFormatter.FormatAbbreviated(money);
        if (money > 0)
        {
            effect_txt.text = "+" + moneyFormat;
            objWin.SetActive(true);
            objXoay.SetActive(true);
            StartCoroutine(setDeActiveObj(objWin, 3f));
            StartCoroutine(setDeActiveObj(objXoay, 3f));
        }
        else
        {
            effect_txt.text = moneyFormat;
        }
        effect_txt.color = Color.yellow;
        start_fade_effect_text(effect_txt, true, 3f);
    }

    /// <summary>
    /// Only the display is clamped: a negative amount shows as 0, while the stored Money field is
    /// not changed.
    /// </summary>
    public void SetMoney(long money)
    {
        if (money <= 0)
            money = 0;
        moneyTxt.text = MoneyFormatter.FormatAbbreviated(money);
    }

    public void ResetCards()
    {
        cardTaLaManager.RefreshHandLayout();
    }

    public void ReceiveFromOtherUsers(string itemID)
    {
        chatPlayer.ReceiveMsgChat(itemID);
    }

    public void SetChatVisible(bool active)
    {
        chatPlayer.OnChat(active);
    }

    public void ShowChatAction(CardAlignment data)
    {
        chatAction.display_name = username;
        chatAction.setItem(data);
    }

    /// <summary>
    /// The first character of item is dropped to get the prefab name, so an empty string throws
    /// here; the loaded animation is parented to this seat and destroyed 0.4 seconds after its
    /// Spine animation completes.
    /// </summary>
    public void ShowEmotion(string item)
    {
        item = item.Substring(1);
        LoadAssetBundle.LoadPrefab("emotions", item, (prefab) =>
        {
            prefab.transform.SetParent(transform);
            prefab.transform.localScale = Vector3.one;
            prefab.transform.localPosition = Vector3.zero;

            prefab.GetComponent<SkeletonGraphic>().AnimationState.Complete += delegate (TrackEntry trackEntry)
            {
                Destroy(prefab, 0.4f);
            };
        }, null);
    }

    public void ShowReadyPulse()
    {
        txt_ready.gameObject.SetActive(true);
        txt_ready.transform.DOKill();
        txt_ready.transform.localScale = Vector3.one;
        txt_ready.fontSize = 50;
        txt_ready.transform.localPosition = new Vector3(0, 80, 0);
        // Ten 0.4-second scale loops, about 4 seconds in all, then the label hides itself.
        txt_ready.transform.DOScale(1.1f, 0.4f).SetLoops(10).OnComplete(() =>
        {
            txt_ready.gameObject.SetActive(false);
        });
        txt_ready.color = Color.white;
        txt_ready.text = GameBootstrap.Localization.Translate("ingame_an_chot");
        txt_ready.SetNativeSize();
    }

    /// <summary>
    /// Maps action to a display code: 1 gives 1 if isLastWin, else 2; 2 to 4 give 5 when
    /// playerStatus is below 3, else action + 1 (3 with status 3 gives 4); 5 and 6 swap; 7 and 9
    /// give 7; 8 gives 2; any other value passes through unchanged.
    /// </summary>
    public void UpdateReadyState(int action, int playerStatus, bool isLastWin)
    {
        int actionCallBack = action;
        try
        {
            switch (action)
            {
                case 1:
                    actionCallBack = (isLastWin) ? 1 : 2;
                    break;
                case 2:
                case 3:
                case 4:
                    actionCallBack = (playerStatus < 3) ? 5 : action + 1;
                    break;
                case 5:
                    actionCallBack = 6;
                    break;
                case 6:
                    actionCallBack = 5;
                    break;
                case 7:
                case 9:
                    actionCallBack = 7;
                    break;
                case 8:
                    actionCallBack = 2;
                    break;
            }
            switch (actionCallBack)
            {
                case 1:
                    if (sitNumber == 0)
                        SoundControl.instance.PlaySound("u", false);
                    break;
                case 2:
                    if (sitNumber == 0)
                        SoundControl.instance.PlaySound("nhat", false);
                    break;
                case 3:
                    break;
                case 4:
                    if (sitNumber == 0)
                        SoundControl.instance.PlaySound("ba", false);
                    break;
                case 5:
                    if (sitNumber == 0)
                        SoundControl.instance.PlaySound("bet", false);
                    break;
                case 6:
                    if (sitNumber == 0)
                        SoundControl.instance.PlaySound("mom", false);
                    break;
                case 7:
                    if (sitNumber == 0)
                        SoundControl.instance.PlaySound("bet", false);
                    break;
            }

            txt_ready.color = Color.white;
            // An out-of-range code returns here, which also skips the hide coroutine at the end,
            // so the label keeps its earlier state.
            if (actionCallBack <= 0 || actionCallBack > 7)
            {
                return;
            }
            txt_ready.fontSize = 60;
            txt_ready.transform.DOKill();
            txt_ready.transform.localScale = Vector3.one;
            txt_ready.transform.localPosition = new Vector3(0, 80, 0);
            // The scale pulse loops forever; the label is hidden after 3 seconds by
            // setDeActiveObj, not by the tween.
            txt_ready.transform.DOScale(1.1f, 0.4f).SetLoops(-1);
            // The code is 1-based, so code 4 shows PlaceNames[3].
            txt_ready.text = GameConfig.PlaceNames[actionCallBack - 1];
            txt_ready.gameObject.SetActive(true);
            txt_ready.SetNativeSize();
        }
        catch (Exception e)
        {
            // Exceptions, such as PlaceNames being shorter than the code, are only logged, and the
            // hide coroutine below still runs.
            Logger.LogException(e, null);
        }

        StartCoroutine(setDeActiveObj(txt_ready.gameObject, 3f));
    }

    /// <summary>
    /// Waits the given seconds, then deactivates obj; used to time-limit the win objects and the
    /// place label.
    /// </summary>
    IEnumerator setDeActiveObj(GameObject obj, float time = 0.2f)
    {
        yield return new WaitForSeconds(time);
        obj.SetActive(false);
    }
}
