using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The message box: a text with an OK button, and a Cancel button when there is something to
/// confirm. Either button closes the box before its callback runs.
/// </summary>
public class PanelMessageSytem : MonoBehaviour
{
    public delegate void MessageCallback();

    [SerializeField] private Text txt_message;
    [SerializeField] private Button btn_ok;
    [SerializeField] private Button btn_cancel;
    [SerializeField] private Text txt_ok;
    [SerializeField] private Text txt_cancel;

    private MessageCallback onOk;
    private MessageCallback onCancel;

    void Awake()
    {
        btn_ok.onClick.AddListener(() => Close(onOk));
        btn_cancel.onClick.AddListener(() => Close(onCancel));
        gameObject.SetActive(false);
    }

    public void SetButtonText(string okLabel, string cancelLabel)
    {
        txt_ok.text = okLabel;
        txt_cancel.text = cancelLabel;
    }

    /// <summary>
    /// Shows message. With an OK or a Cancel callback it is a question, and Cancel is offered.
    /// </summary>
    public void ShowMessage(string message, MessageCallback onOk = null, MessageCallback onCancel = null)
    {
        Open(message, onOk, onCancel, onOk != null || onCancel != null);
    }

    /// <summary>
    /// Shows message with the OK button only.
    /// </summary>
    public void ShowMessageOk(string message, MessageCallback onOk = null)
    {
        Open(message, onOk, null, false);
    }

    public void HideAlert()
    {
        onOk = null;
        onCancel = null;
        gameObject.SetActive(false);
    }

    private void Open(string message, MessageCallback ok, MessageCallback cancel, bool withCancel)
    {
        onOk = ok;
        onCancel = cancel;
        txt_message.text = message;
        btn_cancel.gameObject.SetActive(withCancel);
        gameObject.SetActive(true);
        transform.SetAsLastSibling();
    }

    private void Close(MessageCallback callback)
    {
        HideAlert();
        if (callback != null)
        {
            callback();
        }
    }
}
