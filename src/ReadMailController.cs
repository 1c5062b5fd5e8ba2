/*
 * Controller for the mail-reading view. Its one event handler logs out: it sends a logout packet
 * over GameControl.instance.cubeia and then disconnects.
 */
using Interface;
using UnityEngine;

public class ReadMailController : Us.Mobile.CoreBase.Controller.BaseAppController
{
    public ReadMailController(IView view) : base(view) { }
    public override void StartController()
    {
        base.StartController();
    }

    [Us.Mobile.CoreBase.Controller.HandleUIEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_VIEW_HANDLER)]
    private void SendLogout(params object[] objs)
    {
        com.cubeia.firebase.io.protocol.LogoutPacket sendData = new com.cubeia.firebase.io.protocol.LogoutPacket();
        GameControl.instance.cubeia.SendPacket(sendData);
        // Disconnect comes after SendPacket, so the logout packet is handed over before the
        // connection is closed.
        GameControl.instance.cubeia.Disconnect();
    }
}
