/*
 * Drives one seat's on-table view in a card game: name, balance, VIP label, avatar, ready and host
 * markers, turn timer, floating money and skip effects, chat bubbles, emotions and a
 * remaining-card counter. SetPlayerInfo fills the seat and, when no cached avatar exists, starts a
 * WWW download that Update polls every frame until it errors or finishes. Finished textures are
 * cropped to a circle and, for numbered avatars, stored in GameConfig.avatarTextures so later
 * seats reuse them. Several members compare display_name with the local player's name, so
 * SetPlayerInfo must run before StartTurn, ChatAction or the CardCount setter, or display_name is
 * null and Equals throws.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Spine;
using System;

public class PlayersViewScript : MonoBehaviour
{
    [SerializeField]
    private Text displaynameTxt;
    [SerializeField]
    private Text moneyTxt, vipTxt;
    [SerializeField]
    private RawImage avatarImg;
    /// <summary>
    /// Download in flight; non-null only until Update handles its error or completion, or until a
    /// cache hit in SetPlayerInfo disposes it.
    /// </summary>
    private WWW wwwAvatarInGame;
    [SerializeField]
    private GameObject objInfo;
    [SerializeField]
    private GameObject objReady;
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
    private GameObject objWin, objXoay;
    [SerializeField]
    private Text sam_action_txt;
    [SerializeField]
    private Text txt_num_card;

    private string display_name;
    private int userVipPoint;
    private int cardNum;
    public bool isSit;
    public int sitNumber = -1;
    public ArrayCard CardHand;
    public List<GameObject> listChip = new List<GameObject>();
    /// <summary>
    /// True when the download came from linkAvatar (posAvatar 0), which keeps that picture out of
    /// the shared avatar cache.
    /// </summary>
    private bool checkAvatar;

    /// <summary>
    /// 1-based index into GameConfig.avatarTextures; 0 selects the custom link avatar.
    /// </summary>
    private int posAvatar;

    public bool IsMaster { get; set; }

    public bool IsPassed { get; set; }

    public long Money { get; set; }

    public long Bet { get; set; }

    public Transform ParentChip;

    /// <summary>
    /// Errors are checked before isDone, so a failed request gets the fallback sprite from the "ui"
    /// bundle instead of being treated as a finished texture.
    /// </summary>
    private void Update()
    {
        if (wwwAvatarInGame != null)
        {
            if (!string.IsNullOrEmpty(wwwAvatarInGame.error))
            {
                wwwAvatarInGame.Dispose();
                wwwAvatarInGame = null;
                LoadAssetBundle.LoadSpriteToImage(avatarImg, "ui", "avata_normal_in_game");
            }
            else if (wwwAvatarInGame.isDone)
            {
                Texture2D ava = GameControl.instance.MakeCircularTexture(wwwAvatarInGame.texture, 180, 180, 90, 90, 90);
                if (!checkAvatar)
                {
                    // Caches numbered avatars so a later SetPlayerInfo with the same id skips the
                    // download; avatarId "3" is stored at index 2.
                    GameConfig.avatarTextures[posAvatar - 1] = ava;
                }
                avatarImg.texture = ava;
                wwwAvatarInGame.Dispose();
                wwwAvatarInGame = null;
            }
        }
    }

    public void SetCardHandEnabled(bool check)
    {
        CardHand.SetCardsDraggable(check);
    }

    /// <summary>
    /// When active, the timer's auto flag is true only on the local player's own seat, and the
    /// highlight overlay is shown and raised to this seat; when inactive, the timer is restarted
    /// with a maximum of 0.
    /// </summary>
    public void StartTurn(bool active = true, float maxValue = 20)
    {
        if (active)
        {
            bool auto = display_name.Equals(GameBootstrap.PrefsStore.PlayerName);
            turn_time.StartTimer(maxValue, auto);

            if (View.HighLightViewScript.Instance != null)
            {
                if (!View.HighLightViewScript.Instance.isShow)
                {
                    View.HighLightViewScript.Instance.SetShow(true);
                }

                View.HighLightViewScript.Instance.SetOrderInLayerPlayer(this.gameObject);
            }
        }
        else
        {
            turn_time.StartTimer(0, false);
        }
    }

    public string GetPlayerName()
    {
        return display_name;
    }

    public void SetPlayerInfo(string displayname, string money, int vip, string avatarId, string linkAvatar)
    {
        // Int64.Parse and Int32.Parse throw on non-numeric text, so money and avatarId must be
        // integer strings.
        Money = Int64.Parse(money);
        userVipPoint = vip;
        display_name = displayname;
        SetSitting(true);
        displaynameTxt.text = displayname;
        gameObject.name = displayname;
        SetMoney(Money);
        SetVipLevel(vip);
        posAvatar = Int32.Parse(avatarId);

        // Avatar id 0 downloads from linkAvatar on every call and is never cached; other ids use
        // the cache first and download by id only on a miss.
        if (posAvatar == 0)
        {
            wwwAvatarInGame = new WWW(UrlBuilder.GetImageUrl(linkAvatar));
            checkAvatar = true;
        }
        else
        {
            // avatarId "5" reads index 4; an id below 0 or past the array length throws
            // IndexOutOfRangeException.
            if (GameConfig.avatarTextures[posAvatar - 1] != null)
            {
                // Disposing a pending download on a cache hit stops Update from later overwriting
                // the cached texture with an older request's result.
                if (wwwAvatarInGame != null)
                {
                    wwwAvatarInGame.Dispose();
                    wwwAvatarInGame = null;
                }
                avatarImg.texture = GameConfig.avatarTextures[posAvatar - 1];
            }
            else
            {
                wwwAvatarInGame = new WWW(UrlBuilder.GetAvatarUrl(avatarId));
                checkAvatar = false;
            }
        }

        if (sam_action_txt != null)
        {
            // Loops indefinitely: the label's parent scales toward 1.1 over 0.2 s, then restarts.
            sam_action_txt.transform.parent.transform.DOScale(1.1f, 0.2f).SetLoops(-1);
        }
    }

    public void SetSitting(bool sit = true)
    {
        isSit = sit;
        if (objInfo != null)
        {
            objInfo.SetActive(sit);
        }
        // The chat bubble is hidden whenever the sit state changes, whether the seat is taken or
        // vacated.
        chatPlayer.SetVisible(false);
    }

    /// <summary>
    /// Does nothing on the local player's own seat or while the local user is only watching
    /// (IsView). Each game view singleton is checked on its own; for the one present, the panel
    /// opens after refreshing that view's players, or EventBack closes it if it is already showing.
    /// </summary>
    public void ChatAction()
    {
        if (display_name.Equals(GameBootstrap.PrefsStore.PlayerName) || GameControl.instance.IsView)
        {
            return;
        }

        if (TLMNViewScript.instance != null)
        {
            if (!chatAction.IsShowing())
            {
                TLMNViewScript.instance.RefreshAllPlayers();
                // The paid chat action becomes free only if the local player is ready, this seat's
                // VIP level and balance are not above the local player's values, and tableBet
                // exceeds 2000; all four must hold.
                if (TLMNViewScript.instance.IsLocalPlayerReady() && userVipPoint <= GameBootstrap.PrefsStore.Vip && Money <= GameBootstrap.PrefsStore.ChipBalance
                    && GameConfig.tableBet > 2000)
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

        if (PokerView.instance != null)
        {
            if (!chatAction.IsShowing())
            {
                PokerView.instance.RefreshAllPlayers();
                chatAction.OnOpen();
            }
            else
            {
                chatAction.EventBack();
            }
        }

        if(LiengView.instance != null)
        {
            if (!chatAction.IsShowing())
            {
                LiengView.instance.RefreshAllPlayers();
                chatAction.OnOpen();
            }
            else
            {
                chatAction.EventBack();
            }
        }

        if (SamView.instance != null)
        {
            if (!chatAction.IsShowing())
            {
                SamView.instance.ResetPlayersUi();
                // The same four conditions as the TLMN branch, with IsLocalPlayerActive in place
                // of the ready check.
                if (SamView.instance.IsLocalPlayerActive() && userVipPoint <= GameBootstrap.PrefsStore.Vip && Money <= GameBootstrap.PrefsStore.ChipBalance
                    && GameConfig.tableBet > 2000)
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

        if (XiToView.instance != null)
        {
            if (!chatAction.IsShowing())
            {
                XiToView.instance.ResetPlayerViews();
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

    public void SetReady(bool reday)
    {
        if (objReady != null)
        {
            objReady.SetActive(reday);
        }
    }

    public void SetMaster(bool master)
    {
        if (objMaster != null)
        {
            objMaster.SetActive(master);
        }

        IsMaster = master;
    }

    public void SetPassed(bool huy)
    {
        IsPassed = huy;
    }

    /// <summary>
    /// DOKill stops any earlier tween, so its OnComplete cannot hide this text early; the label
    /// rises from y 80 to 130 over 1 s, then hides.
    /// </summary>
    public void ShowSkipEffect()
    {
        effect_txt.text = "Bỏ Lượt";
        effect_txt.gameObject.SetActive(true);
        effect_txt.transform.DOKill();
        effect_txt.transform.localPosition = new Vector3(0, 80, 0);
        effect_txt.transform.DOLocalMoveY(130, 1).OnComplete(() =>
        {
            effect_txt.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Positive amounts get a "+ " prefix, e.g. 5000 shows "+ " before the formatted value. For
    /// zero the text stays hidden, but the tween still runs and hides it at the end.
    /// </summary>
    public void ShowMoneyDelta(long money)
    {
        string a = MoneyFormatter.FormatAbbreviated(money);
        effect_txt.transform.DOKill();
        effect_txt.transform.localPosition = new Vector3(0, 80, 0);
        effect_txt.text = a;
        if (money > 0)
        {
            effect_txt.text = "+ " + a;
        }

        if (money != 0)
        {
            effect_txt.gameObject.SetActive(true);           
        }

        effect_txt.transform.DOLocalMoveY(130, 2).OnComplete(() =>
        {
            effect_txt.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Zero hides the text at once. A positive amount shows the win and spin objects for 2 s and
    /// plays "nhat"; a negative amount plays "bet"; either sound plays only when sitNumber is 0.
    /// The text then rises from 80 to 130 over 1 s.
    /// </summary>
    public void ShowWinEffect(long money)
    {
        if (money == 0)
        {
            effect_txt.gameObject.SetActive(false);
            return;
        }

        string a = MoneyFormatter.FormatAbbreviated(money);
        effect_txt.text = a;
        if (money > 0)
        {
            effect_txt.text = "+" + a;
            objWin.SetActive(true);
            objXoay.SetActive(true);
            StartCoroutine(IShowXoayCho());
            if (sitNumber == 0)
            {
                SoundControl.instance.PlaySound("nhat");
            }

        }
        else
        {
            if (sitNumber == 0)
            {
                SoundControl.instance.PlaySound("bet");
            }
        }

        effect_txt.gameObject.SetActive(true);
        effect_txt.transform.DOKill();
        effect_txt.transform.localPosition = new Vector3(0, 80, 0);
        effect_txt.transform.DOLocalMoveY(130, 1).OnComplete(() =>
        {
            effect_txt.gameObject.SetActive(false);
        });
    }

    public void HideWinEffect()
    {
        objWin.SetActive(false);
        objXoay.SetActive(false);
    }

    /// <summary>
    /// Hides both win objects after 2 s; it runs even if HideWinEffect already hid them.
    /// </summary>
    IEnumerator IShowXoayCho()
    {
        yield return new WaitForSeconds(2f);
        objWin.SetActive(false);
        objXoay.SetActive(false);
    }

    /// <summary>
    /// Zero and negative balances are displayed as 0; the Money property itself is left unchanged.
    /// </summary>
    public void SetMoney(long money)
    {
        if (money <= 0)
        {
            money = 0;
        }
        moneyTxt.text = MoneyFormatter.FormatAbbreviated(money);
    }

    public void SetVipLevel(int vip)
    {
        vipTxt.text = "V" + vip;
    }

    public void AnimateCardHandIn()
    {
        CardHand.LayoutHand(true, 0.05f);
    }

    /// <summary>
    /// Always passes false, so the hand is only ever hidden here.
    /// </summary>
    public void SetActiveCardHand()
    {
        CardHand.SetActiveCardHand(false);
    }

    public void SetMessageChat(string msg)
    {
        chatPlayer.ReceiveMsgChat(msg);
    }

    public void SetChatEnabled(bool active)
    {
        chatPlayer.OnChat(active);
    }

    /// <summary>
    /// The display name is set before setItem, so the panel knows which seat the data belongs to.
    /// </summary>
    public void SetChatActionData(CardAlignment data)
    {
        chatAction.display_name = display_name;
        chatAction.setItem(data);
    }

    public void PlayEmotion(string data)
    {
        // Drops the first character and uses the rest as the prefab name in the "emotions" bundle,
        // so "x12" loads "12"; an empty string makes Substring throw.
        string strEmo = data.Substring(1);
        LoadAssetBundle.LoadPrefab("emotions", strEmo, (GameObject emotion) =>
        {
            if (emotion != null)
            {
                GameObject spine = emotion;
                if (spine != null)
                {
                    spine.transform.SetParent(transform);
                    spine.transform.localScale = Vector3.one;
                    spine.transform.localPosition = Vector3.zero;
                    // Complete fires at the end of each animation pass; the object is destroyed
                    // 0.4 s after the first one.
                    spine.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.Complete += delegate (TrackEntry entry)
                    {
                        Destroy(spine, 0.4f);
                    };
                }
            }
        });
    }

    /// <summary>
    /// CancelInvoke stops a hide that is still pending from closing the new label. A declined sam
    /// hides itself after 5 s, while a declared sam stays until HideActionSam is called.
    /// </summary>
    public void ShowSamAction(bool actionSam)
    {
        CancelInvoke("HideActionSam");
        sam_action_txt.transform.parent.gameObject.SetActive(true);
        if (actionSam)
        {
            sam_action_txt.text = GameBootstrap.Localization.Translate("ingame_bao_sam");
        }
        else
        {
            sam_action_txt.text = GameBootstrap.Localization.Translate("ingame_khong_sam");
            Invoke("HideActionSam", 5f);
        }
    }

    void ShowBao1Con()
    {
        sam_action_txt.transform.parent.gameObject.SetActive(true);
        sam_action_txt.text = GameBootstrap.Localization.Translate("ingame_bao_1_con");
    }

    public void HideActionSam()
    {
        sam_action_txt.transform.parent.gameObject.SetActive(false);
    }
       
    /// <summary>
    /// The setter always stores the value. On other players' seats, a positive count shows the
    /// counter as the last sibling, so it draws on top, and zero or less hides both the counter and
    /// the hand. The local seat skips the counter. A count of exactly 1 shows the one-card label on
    /// any seat.
    /// </summary>
    public int CardCount
    {
        get
        {
            return cardNum;
        }

        set
        {
            cardNum = value;
            if (!display_name.Equals(GameBootstrap.PrefsStore.PlayerName))
            {
                if (cardNum > 0)
                {
                    txt_num_card.text = cardNum + "";
                    txt_num_card.gameObject.SetActive(true);
                    txt_num_card.transform.SetAsLastSibling();
                }
                else
                {
                    txt_num_card.gameObject.SetActive(false);
                    CardHand.SetActiveCardHand(false);
                }
            }

            if (cardNum == 1)
            {
                ShowBao1Con();
            }
        }
    }
}
