using Interface;
using UnityEngine;
using com.cubeia.firebase.api.lobby;
using com.cubeia.firebase.guiclient.vo.lobby;
using Us.Mobile.CoreBase.Controller;
using com.cubeia.firebase.api.service.lobby.listener;
using Us.Mobile.CoreBase;
using com.cubeia.mtt.lobby.packet;
using com.cubeia.firebase.api.action.mtt.lobby;
using com.cubeia.firebase.api.lobby.handler;
using com.cubeia.firebase.api.util;
using Facebook.Unity;
using Newtonsoft.Json.Linq.Selvimex;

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
        GameControl.instance.cubeia.SendJson(jsonDataLogout);
        // The Facebook session is cleared only when TableSeat is positive, which matches the
        // condition that shows the rename panel on the profile page.
        if (GameBootstrap.PrefsStore.TableSeat > 0)
        {
            // The cached token is nulled together with FB.LogOut so that no stale token remains on
            // the client.
            AccessToken.CurrentAccessToken = null;
            FB.LogOut();
        }
    }
}
