/*
 * Turns mail-screen events into JSON requests sent through the shared GameControl transport, with
 * no reply handled here. Each handler is reached by its method name through the HandleUIEvent
 * attribute. Every request sets "evt" to "15", and "T" selects the request kind.
 */
using Interface;
using Us.Mobile.CoreBase;
using Us.Mobile.CoreBase.Controller;
using Newtonsoft.Json.Linq;

public class MailController : BaseAppController
{
    public MailController(IView view)
        : base(view)
    {
    }

    public override void StartController()
    {
        base.StartController();
    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    void SendMail(params object[] args)
    {
        var NN_name = (string)args[0];
        var D_content = (string)args[1];

        var oj = new JObject();
        oj["evt"] = "15";
        oj["T"] = 7;
        oj["NN"] = NN_name;
        oj["D"] = D_content;

        GameControl.instance.cubeia.SendServiceTransport(oj);
    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    void ClickHeThongRequest(params object[] args)
    {
        var oj = new JObject();
        oj["evt"] = "15";
        oj["T"] = 10;
        oj["P"] = 1;

        GameControl.instance.cubeia.SendServiceTransport(oj);
        Logger.LogMessage("ClickHeThongRequest    " + oj, null);
    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    void ClickNguoiChoiRequest(params object[] args)
    {
        var oj = new JObject();
        oj["evt"] = "15";
        oj["T"] = 11;
        oj["P"] = 1;

        GameControl.instance.cubeia.SendServiceTransport(oj);
        Logger.LogMessage("ClickNguoiChoiRequest    " + oj, null);
    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    void DeleteMailRequest(params object[] args)
    {
        // args[0] must be a GoldTransaction. Only its Id is sent, wrapped in a one-element array
        // under "Arr", so one call deletes one mail.
        var mailData = (GoldTransaction)args[0];
        var oj = new JObject();
        oj["evt"] = "15";
        oj["T"] = 3;
        oj["Arr"] = JArray.FromObject(new[] { mailData.Id });

        GameControl.instance.cubeia.SendServiceTransport(oj);
    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    void ReadMailRequest(params object[] args)
    {
        var mailData = (GoldTransaction)args[0];
        var oj = new JObject();
        oj["evt"] = "15";
        oj["T"] = 1;
        // Unlike delete, the Id is sent as a single value under "ID".
        oj["ID"] = mailData.Id;

        GameControl.instance.cubeia.SendServiceTransport(oj);
    }
}
