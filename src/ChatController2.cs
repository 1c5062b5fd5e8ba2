/*
 * Turns view events into table chat messages. Typed text and emotion choices reach the two
 * handlers, and each one passes its value to a shared builder that fills a JSON "chattable"
 * request and sends it over the game transport.
 */
using Newtonsoft.Json.Linq;

public class ChatController2 : Us.Mobile.CoreBase.Controller.BaseAppController {

    /// <summary>
    /// Initializes a new instance of this class.
    /// </summary>
    public ChatController2(Interface.IView view) : base(view) {

    }

    public override void StartController() {
        base.StartController();
    }

    /// <summary>
    /// Both senders use this builder. Text goes in Data and an emotion value goes in T, and the
    /// field that is not used is sent as an empty string.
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
    private void SendTextRequest(params object[] args) {
        // The view must pass a string as args[0], or the cast throws.
        string message = (string)args[0];

        SendChatRequest(GameBootstrap.PrefsStore.PlayerName, message, string.Empty, string.Empty);
    }

    [Us.Mobile.CoreBase.Controller.HandleUIEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_VIEW_HANDLER)]
    private void SendEmotionRequest(params object[] args) {
        string message = (string)args[0];
        SendChatRequest(GameBootstrap.PrefsStore.PlayerName, string.Empty, message, string.Empty);
    }

}// clas
