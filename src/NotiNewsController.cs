using UnityEngine;
using Us.Mobile.CoreBase.Controller;

public class NotiNewsController : Us.Mobile.CoreBase.Controller.BaseAppController
{
    public NotiNewsController(Interface.IView view) : base(view)
    {

    }

    public override void StartController()
    {
        base.StartController();
    }
    #region HandleEvent
    [HandleUIEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_VIEW_HANDLER)]
    private void CapsaSuggestbet(params object[] param)
    {
        int betAG = (int)param[0];
        Newtonsoft.Json.Linq.JObject newEvent = new Newtonsoft.Json.Linq.JObject();
        // A positive bet sends "playnow" with that stake as M; zero or less sends "searchT" for
        // the game id from CurrentGameId.
        if (betAG > 0)
        {
            newEvent["evt"] = "playnow";
            newEvent["D"] = "0";
            newEvent["M"] = betAG;
            newEvent["S"] = "0";
        }
        else
        {
            newEvent["evt"] = "searchT";
            newEvent["gameid"] = GameBootstrap.PrefsStore.CurrentGameId;
        }
        GameControl.instance.cubeia.SendServiceTransport(newEvent);
    }
    #endregion

}
