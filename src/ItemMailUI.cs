/*
 * One mail row bound to a GoldTransaction. Owners pass delegates through SetReadHandler and
 * SetDeleteHandler, and a null handler is ignored so the earlier one stays. Delete runs its
 * handler only after the user confirms the popup, and does nothing without a handler. Reading
 * calls its handler if set, then always hides the unread marker and marks MailData read. Reply
 * passes the sender to MailViewScript.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemMailUI : MonoBehaviour
{

    [SerializeField]
    Text txt_from;
    [SerializeField]
    Text txt_date;
    [SerializeField]
    Text txt_content;

    [SerializeField]
    GameObject img_isRead;
    public delegate void MailClickHandler();
    public MailClickHandler onClickRead;
    public MailClickHandler onClickDelete;

    public GoldTransaction MailData { get; set; }

    public void SetMail(GoldTransaction mail)
    {
        this.MailData = mail;
        this.txt_from.text = mail.Sender;
        this.txt_date.text = mail.Date;
        this.txt_content.text = mail.Message;
        // IsRead false shows the unread marker.
        this.img_isRead.SetActive(!mail.IsRead);
    }

    public void OnClickDelete()
    {
        if (onClickDelete != null)
        {
            PopupAndLoadingScript.instance.messageSytem.ShowMessage(
                GameBootstrap.Localization.Translate("popup_delete_mail"), () =>
                {
                    onClickDelete();
                });
        }
    }

    public void OnClickRead()
    {
        if (onClickRead != null)
        {
            onClickRead();
        }
        this.img_isRead.SetActive(false);
        MailData.IsRead = true;
    }

    public void OnClickReply()
    {
        MailViewScript.instance.SetRecipient(MailData.Sender);
    }

    public void SetDeleteHandler(MailClickHandler handler)
    {
        if (handler != null)
        {
            onClickDelete = handler;
        }
    }

    public void SetReadHandler(MailClickHandler handler)
    {
        if (handler != null)
        {
            onClickRead = handler;
        }
    }
}
