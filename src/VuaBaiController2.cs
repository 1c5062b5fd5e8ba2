/*
 * Controller bound to the view. SendVuaBaiRequest is marked as a view event handler and wraps
 * HandleVuaBaiResponse in a DataListener. HandleVuaBaiResponse tells the view to update under the
 * key "HandleVuaBaiResponse" and then yields one frame.
 */
using UnityEngine;
using System.Collections;
using Us.Mobile.CoreBase;
using Us.Mobile.CoreBase.Controller;
using Interface;
using Listener;
using Styx;

public class VuaBaiController2 : BaseAppController{

    public VuaBaiController2(IView appView) : base(appView){}

    public override void StartController() {
        base.StartController();
    }
	#region VuaBai
	[HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
	private void SendVuaBaiRequest(params object[] pParams)
	{
        DataListener dataListener = new DataListener(HandleVuaBaiResponse);
    }
    IEnumerator HandleVuaBaiResponse(ProtocolObject pResponse)
    {
        View.OnUpdateView("HandleVuaBaiResponse");
        yield return null;
    }
    #endregion
}
