/*
 * Turns the stake chosen on the change-bet panel into a "setting" event sent over the game
 * transport. M is the stake, AG is ten times the stake, and Vip and T are zero, so a stake of 500
 * sends M 500 and AG 5000.
 */
using UnityEngine;
using Us.Mobile.CoreBase.Controller;
using Newtonsoft.Json.Linq;

public class ChangeBetController : Us.Mobile.CoreBase.Controller.BaseAppController
{
    public ChangeBetController(Interface.IView view) : base(view)
    {

    }

    public override void StartController()
    {
        base.StartController();
    }

    #region HandleEvent
    [HandleUIEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_VIEW_HANDLER)]
    private void ChangeBetRequest(params object[] param)
    {
        int betAG = (int)param[0];

        JObject _objSend = new JObject();
       _objSend["evt"] = "setting";
       _objSend["M"] = betAG;
       _objSend["AG"] = betAG * 10;
       _objSend["Vip"] = 0;
       _objSend["T"] = 0;
       Logger.LogMessage("Gui len doi muc cuoc:  " + _objSend.ToString());
        GameControl.instance.cubeia.SendGameTransport(_objSend);
    }
    #endregion
}
