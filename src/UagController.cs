/*
 * Sends a request whose JSON holds only evt "uag" through the shared service transport when the
 * view raises the handled event.
 */
using Interface;
using System.Runtime.CompilerServices;
using Us.Mobile.CoreBase;
using Us.Mobile.CoreBase.Controller;
using UnityEngine;
using Newtonsoft.Json.Linq;

public class UagController : BaseAppController
{
    public UagController(IView _view)
		: base(_view)
	{
	}

    #region Overide BaseAppController

    public override void StartController()
    {
        base.StartController();
    }


    /// <summary>
    /// The params are ignored, and the message holds only the event name.
    /// </summary>
    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    public void SendUAGRequest(params object[] p)
    {
        JObject joData = new JObject();
        joData["evt"] = "uag";
        GameControl.instance.cubeia.SendServiceTransport(joData);
    }

    #endregion
}
