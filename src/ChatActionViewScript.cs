using Us.Mobile.CoreBase;

/// <summary>
/// The menu that opens on another player's seat: throw an item at the player or kick them from the
/// table. The side it opens on follows the seat.
/// </summary>
public class ChatActionViewScript : BaseAppScript
{
    public string display_name;
    /// <summary>
    /// The player may be kicked: set by the seat scripts when the local player is ready, the
    /// seat's VIP level and balance are not above the local player's, and the stake is above 2000.
    /// </summary>
    public bool isMienPhi;
    private CardAlignment side;

    protected override Interface.IController CreateController()
    {
        return new ChatRoomController(this);
    }

    public bool IsShowing()
    {
        return gameObject.activeSelf;
    }

    public void OnOpen()
    {
        gameObject.SetActive(true);
    }

    public void EventBack()
    {
        gameObject.SetActive(false);
    }

    public void setItem(CardAlignment alignment)
    {
        side = alignment;
    }

    public void OnClickItem(string itemId)
    {
        Controller.OnHandleUIEvent("SendChatAction", display_name, itemId);
        EventBack();
    }

    public void OnClickKick()
    {
        if (isMienPhi)
        {
            Controller.OnHandleUIEvent("SendKickPlayer", display_name);
        }
        EventBack();
    }
}
