using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The chat bubble over a seat: it shows the player's last chat line for a few seconds.
/// </summary>
public class ChatPlayer : MonoBehaviour
{
    [SerializeField] private GameObject obj_chat;
    [SerializeField] private Text txt_chat;
    private bool chatEnabled = true;

    public void SetVisible(bool visible)
    {
        obj_chat.SetActive(visible);
    }

    public void OnChat(bool enable)
    {
        chatEnabled = enable;
        if (!enable)
        {
            SetVisible(false);
        }
    }

    public void ReceiveMsgChat(string msg)
    {
        if (!chatEnabled)
        {
            return;
        }
        txt_chat.text = msg;
        SetVisible(true);
        CancelInvoke("HideChat");
        Invoke("HideChat", 3f);
    }

    private void HideChat()
    {
        SetVisible(false);
    }
}
