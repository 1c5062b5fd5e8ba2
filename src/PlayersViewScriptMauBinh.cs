/*
 * Shows one seat at a Mau Binh table: name, balance, VIP level, avatar, ready and master markers,
 * chat, and short effect texts. InitPlayer fills the seat and either uses a cached avatar texture
 * or starts a WWW download. Update polls that download each frame, shows the result, caches it and
 * disposes the request. ShowMoneyChange, ShowWinAmount, ShowSkipTurn, ShowEffectText and the
 * arrange methods all share effect_txt, so each call replaces what the previous one showed.
 * ChatAction toggles the chat action panel for other players and decides its isMienPhi flag.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Spine.Unity;
using Spine;

public class PlayersViewScriptMauBinh : MonoBehaviour
{
    [SerializeField] private Text displaynameTxt;
    [SerializeField] private Text moneyTxt;
    [SerializeField] private Text vipTxt;
    [SerializeField] private RawImage avatarImg;
    /// <summary>
    /// Pending avatar request; it is non-null only while a download is in flight, and Update
    /// disposes it and sets it to null when it finishes or fails.
    /// </summary>
    WWW link;
    [SerializeField] private GameObject objInfo;
    [SerializeField] private GameObject objReady;
    [SerializeField] private GameObject objMaster;
    [SerializeField] private Text effect_txt;
    [SerializeField] private Text txt_type_card;
    [SerializeField] private ChatPlayer chatPlayer;
    [SerializeField] private ChatActionViewScript chatAction;
    [SerializeField] GameObject objWin;
    [SerializeField] private GameObject objXoay;
    [SerializeField] private TankViewScript tankViewScript;
    private string playerName;
    private int vipLevel;
    /// <summary>
    /// True when the avatar came from a URL (avatarId 0), which keeps it out of the avatar cache.
    /// </summary>
    private bool isDefaultAvatar;
    private int avatarId;
    private bool _IsMaster;
    public bool IsSitting = false;
    private bool _IsActiveTurn;
    public int sitNumber = -1;
    public CardMauBinh cardMauBinh;
    private long _Money;

    public bool IsMaster
    {
        get
        {
            return _IsMaster;
        }
        set
        {
            _IsMaster = value;
        }
    }

    public bool IsActiveTurn
    {
        get
        {
            return _IsActiveTurn;
        }
        set
        {
            _IsActiveTurn = value;
        }
    }

    public long Money
    {
        get
        {
            return _Money;
        }
        set
        {
            _Money = value;
        }
    }

    private void Update()
    {
        if(this.link != null)
        {
            if (!string.IsNullOrEmpty(this.link.error))
            {
                this.link.Dispose();
                this.link = null;
                // On a download error, the default in-game avatar from the "ui" bundle is shown
                // instead.
                LoadAssetBundle.LoadSpriteToImage(this.avatarImg, "ui", "avata_normal_in_game", null, null);
            }
            else if (this.link.isDone)
            {
                Texture2D texture = GameControl.instance.MakeCircularTexture(this.link.texture, 180, 180, 90f, 90f, 90f);
                if (!this.isDefaultAvatar)
                {
                    // The cache is indexed by avatarId - 1, so id 1 uses slot 0. InitPlayer reads
                    // this slot later to skip the download.
                    GameConfig.avatarTextures[this.avatarId - 1] = texture;
                }
                this.avatarImg.texture = texture;
                this.link.Dispose();
                this.link = null;
            }
        }
    }

    public void ShowSpinner(bool isSit = true, float sizeSit = 20)
    {
    }

    public string GetPlayerName()
    {
        return this.playerName;
    }

    public void InitPlayer(string name, string money, int vip, string avatarID, string avatarUrl)
    {
        // long.Parse and the later int.Parse throw on non-numeric input, which stops
        // initialisation partway through.
        this.Money = long.Parse(money);
        this.vipLevel = vip;
        this.playerName = name;
        cardMauBinh.player = this;
        SetSitting(true);
        this.displaynameTxt.text = name;
        base.gameObject.name = name;
        SetMoney(this.Money);
        SetVipLevel(vip);
        this.avatarId = int.Parse(avatarID);
        if (this.avatarId != 0)
        {
            if (GameConfig.avatarTextures[this.avatarId - 1] != null)
            {
                // Any pending request is disposed so that Update cannot later overwrite the cached
                // texture with a late download.
                if (this.link != null)
                {
                    this.link.Dispose();
                    this.link = null;
                }
                this.avatarImg.texture = GameConfig.avatarTextures[this.avatarId - 1];
            }
            else
            {
                this.link = new WWW(UrlBuilder.GetAvatarUrl(avatarID));
                this.isDefaultAvatar = false;
            }  
        }
        else
        {
            this.link = new WWW(UrlBuilder.GetImageUrl(avatarUrl));
            this.isDefaultAvatar = true;
        }
    }

    public void SetSitting(bool isSit)
    {
        this.IsSitting = isSit;
        if (this.objInfo != null)
        {
            this.objInfo.SetActive(isSit);
        }
        // The chat bubble is hidden whether the player sits down or leaves.
        this.chatPlayer.SetVisible(false);
    }

    public void ChatAction()
    {
        // Does nothing for the local player's own seat or while only watching.
        if (this.playerName.Equals(GameBootstrap.PrefsStore.PlayerName) || GameControl.instance.IsView)
        {
            return;
        }

        if (MauBinhViewScript.instance != null)
        {
            if (!chatAction.IsShowing())
            {
                MauBinhViewScript.instance.ResetAllPlayers();

                // All four checks must pass: the local player owns the table, this player's VIP
                // and money are at most the local player's, and tableBet is above 2000. A tableBet
                // of exactly 2000 gives false.
                if (MauBinhViewScript.instance.IsLocalPlayerOwner() &&
                    vipLevel <= GameBootstrap.PrefsStore.Vip &&
                    Money <= GameBootstrap.PrefsStore.ChipBalance &&
                    GameConfig.tableBet > 2000)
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
                // A second tap while the panel is open closes it.
                chatAction.EventBack();
            }            
        }
    }

    public void HideChatAction()
    {
        chatAction.gameObject.SetActive(false);
    }

    public void SetReady(bool isReady)
    {
        if(this.objReady != null)
        {
            this.objReady.SetActive(isReady);
        }
    }

    public void SetMaster(bool isMaster)
    {
        if(this.objMaster != null)
        {
            this.objMaster.SetActive(isMaster);
        }
        this.IsMaster = isMaster;
    }

    /// <summary>
    /// The isInRoom argument is stored as the turn flag.
    /// </summary>
    public void SetActiveTurn(bool isInRoom)
    {
        this.IsActiveTurn = isInRoom;
    }

    public void ShowSkipTurn()
    {
        this.effect_txt.text = "Bỏ Lượt";
        this.effect_txt.gameObject.SetActive(true);
    }

    /// <summary>
    /// DOKill stops any running tween, so repeated calls restart from y 80 and rise to 130 over 2 s
    /// before hiding. A gain shows "+ " with a space. A zero amount is not switched on, but the
    /// tween still runs and hides the text at the end.
    /// </summary>
    public void ShowMoneyChange(long money)
    {
        string @string = MoneyFormatter.FormatInteger(money);
        this.effect_txt.transform.DOKill(false);
        this.effect_txt.transform.localPosition = new Vector3(0f, 80f, 0f);
        this.effect_txt.text = @string;
        if (money > 0L)
        {
            this.effect_txt.text = "+ " + @string;
        }
        if (money != 0L)
        {
            this.effect_txt.gameObject.SetActive(true);
        }
        this.effect_txt.transform.DOLocalMoveY(130f, 2f, false).OnComplete(delegate
        {
            this.effect_txt.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Unlike ShowMoneyChange, zero hides the text at once. A win shows "+" with no space and turns
    /// on the win objects, which objWinEffect turns off 2 s later.
    /// </summary>
    public void ShowWinAmount(long money)
    {
        if(money == 0)
        {
            this.effect_txt.gameObject.SetActive(false);
            return;
        }
        string @string = MoneyFormatter.FormatInteger(money);
        this.effect_txt.text = @string;
        if (money > 0L)
        {
            this.effect_txt.text = "+" + @string;
            objWin.SetActive(true);
            objXoay.SetActive(true);
            StartCoroutine(objWinEffect());
        }
        this.effect_txt.gameObject.SetActive(true);
        this.effect_txt.transform.DOKill(false);
        this.effect_txt.transform.localPosition = new Vector3(0f, 80f, 0f);
        this.effect_txt.transform.DOLocalMoveY(130f, 2f, false).OnComplete(delegate
        {
            this.effect_txt.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Turns off only the win objects after 2 s; ShowEffectText uses it as well, but the effect
    /// text itself stays on.
    /// </summary>
    IEnumerator objWinEffect ()
    {
        yield return new WaitForSeconds(2);
        objWin.SetActive(false);
        objXoay.SetActive(false);
    }

    public void SetMoney(long money)
    {
        // Negative balances are shown as 0; the Money property is left unchanged.
        if(money <= 0)
        {
            money = 0;
        }
        this.moneyTxt.text = MoneyFormatter.FormatInteger(money);
    }

    public void SetVipLevel(int vip)
    {
        this.vipTxt.text = "V" + vip.ToString();
    }

    public void ClearView()
    {
    }

    public void SetActiveCardHand()
    {
        cardMauBinh.SetHandsActive(false);
    }

    public void ShowArrangedEffect()
    {
        effect_txt.gameObject.SetActive(true);
        effect_txt.text = "Xếp Xong";
        // The flag tells the hand whether this seat belongs to the local player.
        cardMauBinh.ArrangeHands((this.playerName.Equals(GameBootstrap.PrefsStore.PlayerName)));
    }

    public void HideArrangedEffect()
    {
        this.effect_txt.gameObject.SetActive(false);
        cardMauBinh.ResetHandLayout((this.playerName.Equals(GameBootstrap.PrefsStore.PlayerName)));
    }

    public void ShowEffectText(string str)
    {
        if(string.IsNullOrEmpty(str))
        {
            this.effect_txt.gameObject.SetActive(false);
            return;
        }
        this.effect_txt.gameObject.SetActive(true);
        this.effect_txt.text = str;
        StartCoroutine(objWinEffect());
    }

    public void ShowCardType(string type, Vector3 position, bool isLargeText = false)
    {
        if (string.IsNullOrEmpty(type))
        {
            this.txt_type_card.gameObject.SetActive(false);
            return;
        }
        if (isLargeText)
        {
            txt_type_card.fontSize = 60;
        }
        else
        {
            txt_type_card.fontSize = 50;
        }
        txt_type_card.transform.localPosition = position;
        this.txt_type_card.gameObject.SetActive(true);
        // Shown in upper case at 60 or 50 point size, at the position passed in.
        this.txt_type_card.text = type.ToUpper();
    }

    public void ShowChat(string str)
    {
        this.chatPlayer.ReceiveMsgChat(str);
    }

    public void SetChatEnabled(bool isTurnOffChatEmotion)
    {
        this.chatPlayer.OnChat(isTurnOffChatEmotion);
    }

    public void ShowChatAction(CardAlignment chatObject)
    {
        chatAction.display_name = playerName;
        chatAction.setItem(chatObject);
    }

    public void ShowEmotion(string dataEmotion)
    {
        // The first character is dropped to get the prefab name; an empty string makes Substring
        // throw.
        dataEmotion = dataEmotion.Substring(1);
        LoadAssetBundle.LoadPrefab("emotions", dataEmotion, delegate (GameObject avatarImage)
        {
            avatarImage.transform.SetParent(base.transform);
            avatarImage.transform.localScale = Vector3.one;
            avatarImage.transform.localPosition = Vector3.zero;
            // The loaded emotion is destroyed 0.4 s after its animation completes.
            avatarImage.GetComponent<SkeletonGraphic>().AnimationState.Complete += delegate (TrackEntry entry)
            {
                Destroy(avatarImage, 0.4f);
            };
        }, null);
    }

    public void PlayTankEffect(Transform targetTransform, UnityEngine.Events.UnityAction callBack)
    {
        tankViewScript.StartFire(targetTransform, callBack);
    }
}
