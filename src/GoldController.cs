/*
 * Turns UI events into JSON service messages sent through
 * GameControl.instance.cubeia.SendServiceTransport, each a JObject keyed by "evt" plus
 * handler-specific fields. Handlers unpack positional arguments from their params array, so
 * callers must pass values of the exact cast types in the expected order. Two coroutines hide the
 * loading popup and notify the view with a fixed update name.
 */
using UnityEngine;
using System.Collections;
using Listener;
using System.Collections.Generic;
using Styx;
using Us.Mobile.CoreBase;
using Us.Mobile.CoreBase.Controller;
using Newtonsoft.Json.Linq;

public class GoldController : BaseAppController
{
    public GoldController(Interface.IView _view)
        : base(_view)
    {
    }

    public override void StartController()
    {
        base.StartController();
    }

    //gold
    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    void SendReceiveGoldRequest(params object[] _list)
    {
        //gui gift
        JObject obj = new JObject ();
        obj ["evt"] = "15";
        // Shares evt "15" with the next two handlers; T picks the operation, here 12 with P set to
        // 1.
        obj ["T"] = 12;
        obj ["P"] = 1;
        GameControl.instance.cubeia.SendServiceTransport (obj);
    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    void ReceiveGoldRequest(params object[] _list)
    {
        // An empty list throws IndexOutOfRangeException, and a first item that is not a
        // GoldMessage throws InvalidCastException.
        GoldMessage mGId = (GoldMessage)_list [0];
        // Wrapping the single id makes it serialize as a JSON array under Arr, so Id 7 is sent as
        // [7].
        int[] id = new int[] { mGId.Id };
        //request them qua
        JObject obj = new JObject ();
        obj ["evt"] = "15";
        obj ["T"] = 2;
        JArray arr = JArray.FromObject (id);
        obj ["Arr"] = arr;
        GameControl.instance.cubeia.SendServiceTransport (obj);
    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    void ReadReceiveGoldRequest(params object[] _list)
    {
        GoldMessage mGId = (GoldMessage)_list [0];
        //read them qua
        JObject obj = new JObject ();
        obj ["evt"] = "15";
        obj ["T"] = 1;
        obj ["ID"] = mGId.Id;
        GameControl.instance.cubeia.SendServiceTransport (obj);
    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    void SendGoldRequest(params object[] _list)
    {
        // Unboxing needs a boxed long; a boxed int here throws InvalidCastException.
        long tmp = (long)_list[0]; //so bac
        string _ToName = (string)_list[1]; //ten user

        //send gold to _ToName
        JObject obj = new JObject ();
        obj ["evt"] = "10";
        obj ["AG"] = tmp;
        obj ["Name"] = _ToName;
        GameControl.instance.cubeia.SendServiceTransport (obj);
    }

    //safe
    IEnumerator SendGold (ProtocolObject aPO)
    {
        PopupAndLoadingScript.instance.HideLoading ();
        // The view distinguishes updates by this string name.
        View.OnUpdateView ("SendGoldResponse");
        yield return null;
    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    void SendSafeRequest(params object[] _list)
    {
        DataListener _dataListener = new DataListener (HandleSafeResponse);
    }

    //response from server. so bac
    IEnumerator HandleSafeResponse (ProtocolObject aPO)
    {
        PopupAndLoadingScript.instance.HideLoading ();
        View.OnUpdateView ("SendSafeResponse");
        yield return null;
    }

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    public void SendUAGRequest(params object[] _list)
    {
        JObject obj = new JObject ();
        obj ["evt"] = "uag";
        GameControl.instance.cubeia.SendServiceTransport (obj);
    }
}
