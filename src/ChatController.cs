/*
 * Handles the view's SendMsgRequest UI event. It puts the first argument, as text, into a JSON
 * request together with fixed fields and GameConfig.apiSalt, then passes the request to
 * GameControl's cubeia transport.
 */
using UnityEngine;
using Interface;
using Us.Mobile.CoreBase.Controller;
using Styx;
using Listener;
using Us.Mobile.CoreBase;
using Newtonsoft.Json.Linq;

public class ChatController : BaseAppController
{

    public ChatController(IView view) : base(view)
    {

    }

    public override void StartController()
    {
        base.StartController();
    }
    [Us.Mobile.CoreBase.Controller.HandleUIEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_VIEW_HANDLER)]
    private void SendMsgRequest(params object[] objects)
    {
        // objects[0] must be a string: another type makes the cast throw, and calling with no
        // arguments makes the indexing throw.
        string msg = (string)objects[0];
        JObject requestJson = new JObject();
        requestJson["evt"] = "15";
        requestJson["T"] = 7;
        requestJson["NN"] = GameConfig.apiSalt;
        requestJson["D"] = msg;
        GameControl.instance.cubeia.SendServiceTransport(requestJson);
    }
}
