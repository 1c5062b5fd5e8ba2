/*
 * Shows one message in a popup, in one of two modes picked by SetClaimMode: a gold item to claim
 * or a message to reply to. Set GoldMailItem or ReplyMailInfo first, because SetClaimMode reads
 * the matching one directly. OnClick then hands that same object to BanhViewScript or
 * MailViewScript and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReadMailViewScript : Us.Mobile.CoreBase.BaseAppScript
{
    public static ReadMailViewScript instance;
    [SerializeField]
    private Text txt_from;
    [SerializeField]
    private Text txt_content;
    [SerializeField]
    private Text txt_btn;
    [SerializeField]
    private UIPopUp ui;
    private ItemReceiveGold _mail_banh;
    public ItemReceiveGold GoldMailItem
    {
        get { return _mail_banh;  }
        set { _mail_banh = value;  }
    }
    private GoldTransaction _mail_mail;
    public GoldTransaction ReplyMailInfo
    {
        get { return _mail_mail; }
        set { _mail_mail = value; }
    }
    /// <summary>
    /// Only SetClaimMode sets this. It starts false, so OnClick takes the reply path if
    /// SetClaimMode was never called.
    /// </summary>
    private bool isMail = false;
    protected override void InitGameScriptInAwake()
    {
        base.InitGameScriptInAwake();
        instance = this;
    }
    protected override global::Interface.IController CreateController()
    {
        return new ReadMailController(this);
    }
    protected override void InitGameScriptInStart()
    {
        base.InitGameScriptInStart();
    }
    //su dung de chuyen trang thai sang doc phan thuong va doc tin nhan
    public void SetClaimMode(bool isClaim)
    {
        isMail = isClaim;
        // True is the claim mode, which shows the sender, the gold amount and the message; false
        // is the reply mode, which shows Sender and Message.
        if (isMail)
        {
            txt_btn.text = GameBootstrap.Localization.Translate("read_mail_nhan");
            txt_from.text = GoldMailItem.item.Sender;
            // For example, a Gold value of 5000 and Content Hi give "(" plus the formatted 5000
            // plus " Gold) Hi".
            txt_content.text = "(" +  MoneyFormatter.FormatInteger(GoldMailItem.item.Gold) + " Gold) " + GoldMailItem.item.Content;
        }
        else
        {
            txt_btn.text = GameBootstrap.Localization.Translate("read_mail_tra_loi");
            txt_from.text = ReplyMailInfo.Sender;
            txt_content.text = ReplyMailInfo.Message;
        }
    }
    public void OnClick()
    {
        if (isMail)
        {
            // Each target view is checked for null, so if it is not loaded the click does nothing
            // but close the popup.
            if (BanhViewScript.instance != null)
                BanhViewScript.instance.ReceiveGoldItem(GoldMailItem);
        }
        else
        {
            if (MailViewScript.instance!=null)
                MailViewScript.instance.SetRecipient(ReplyMailInfo.Sender);
        }
        ui.HideDialog();
    }
}
