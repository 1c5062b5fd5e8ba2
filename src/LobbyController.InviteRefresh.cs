/*
 * Handles the view's SendRefreshRequest event by asking the server for the invite list. It sends
 * an ivp event with T 0 and the current table bet, the same shape ItemInviteUI sends with T 1 and
 * a user id.
 */
using UnityEngine;
using Us.Mobile.CoreBase;
using Newtonsoft.Json;
using Us.Mobile.CoreBase.Controller;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public partial class LobbyController : BaseAppController
{
    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    void SendRefreshRequest(params object[] arg)
    {
        JObject jobject = new JObject();
        jobject["evt"] = "ivp";
        jobject["T"] = "0";
        jobject["AG"] = GameConfig.tableBet;
        GameControl.instance.cubeia.SendServiceTransport(jobject);
    }
}
