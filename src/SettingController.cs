using Interface;
using UnityEngine;
using Us.Mobile.CoreBase.Controller;
using Us.Mobile.CoreBase;
using Facebook.Unity;
using Newtonsoft.Json.Linq;

public class SettingController : BaseAppController
{
    public SettingController(IView view) : base(view) { }
    public override void StartController()
    {
        base.StartController();
    }

    [HandleUIEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_VIEW_HANDLER)]
    private void SendLogout(params object[] objs)
    {
        JObject jsonDataLogout = new JObject();
        jsonDataLogout["evt"] = "logout";
        GameControl.instance.cubeia.SendServiceTransport(jsonDataLogout);
        // The Facebook session is cleared only when LoginType is positive, which matches the
        // condition that shows the rename panel on the profile page.
        if (GameBootstrap.PrefsStore.LoginType > 0)
        {
            // The cached token is nulled together with FB.LogOut so that no stale token remains on
            // the client.
            AccessToken.CurrentAccessToken = null;
            FB.LogOut();
        }
    }
}
