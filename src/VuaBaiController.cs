/*
 * Controller that accepts the view event SendVuaBaiRequest and, in HandleVuaBaiResponse, passes a
 * HandleVuaBaiResponse update to the view.
 */
using Interface;
using Styx;
using System.Collections;
using UnityEngine;
using Us.Mobile.CoreBase;
using Us.Mobile.CoreBase.Controller;

public class VuaBaiController : BaseAppController
{
    public VuaBaiController(IView view) : base(view)
    {
    }

    public override void StartController()
    {
        base.StartController();
    }
    [Us.Mobile.CoreBase.Controller.HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    void SendVuaBaiRequest(params object[] objects)
    {
        Listener.DataListener dats = new Listener.DataListener(HandleVuaBaiResponse);
    }
    /// <summary>
    /// Notifies the view, then yields once so it can run as a coroutine.
    /// </summary>
    IEnumerator HandleVuaBaiResponse(ProtocolObject obj)
    {
        View.OnUpdateView("HandleVuaBaiResponse");
        yield return null;
    }
}
