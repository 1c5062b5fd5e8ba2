/*
 * Sends room requests raised by the view: a chat action addressed by nickname, and a kick for a
 * named player, each as a JSON object over the game transport.
 */
using Newtonsoft.Json.Linq;

public class ChatRoomController : Us.Mobile.CoreBase.Controller.BaseAppController {

    /// <summary>
    /// Initializes a new instance of this class.
    /// </summary>
    public ChatRoomController(Interface.IView view) : base(view) {

    }

    public override void StartController() {
        base.StartController();
    }

    /// <summary>
    /// Builds the same "chattable" request shape that table chat uses, with the fields Name, NName,
    /// Data and T.
    /// </summary>
    private void SendChatRequest(string playerName, string data, string type, string nickName) {
        JObject request = new JObject();
        request["evt"] = (JToken)"chattable";
        request["Name"] = (JToken)playerName;
        request["NName"] = (JToken)nickName;
        request["Data"] = (JToken)data;
        request["T"] = (JToken)type;
        GameControl.instance.cubeia.SendGameTransport(request);
    }

    [Us.Mobile.CoreBase.Controller.HandleUIEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_VIEW_HANDLER)]
    private void SendChatAction(params object[] args) {

        // args[0] is the nickname, which goes in NName. args[1] is sent in T, and Data is left
        // empty.
        string nickName = (string)args[0];
        string message = (string)args[1];

        SendChatRequest(GameBootstrap.PrefsStore.PlayerName, string.Empty,message, nickName);
    }

    [Us.Mobile.CoreBase.Controller.HandleUIEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_VIEW_HANDLER)]
    private void SendKickPlayer(params object[] args) {
        string nickName = (string)args[0];

        JObject request = new JObject();
        // The kick uses evt "ktable" and puts the target nickname in Name instead of the local
        // player's name.
        request["evt"] = (JToken)"ktable";
        request["Name"] = (JToken)nickName;
        GameControl.instance.cubeia.SendGameTransport(request);
    }

}
