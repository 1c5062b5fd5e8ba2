/*
 * Turns profile view events into JSON requests that go through GameControl's cubeia transport.
 * Three handlers build such requests, and each reads its string arguments by position from the
 * event's object array, so callers must pass them in that order. The avatar handler builds a
 * listener whose callback hides loading and tells the view AvataResponse.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Us.Mobile.CoreBase.Controller;
using Interface;
using Styx;
using Newtonsoft.Json.Linq;
using Listener;

public class ProfileController : BaseAppController
{
    public ProfileController(IView view) : base(view) { }

    public override void StartController()
    {
        base.StartController();
    }

    [Us.Mobile.CoreBase.Controller.HandleUIEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_VIEW_HANDLER)]
    private void SendUpdateInfoRequest(params object[] objects)
    {
        // Order matters, with email first and name second. Both are cast from object, so an
        // argument that is not a string throws.
        string email = (string)objects[0];
        string name = (string)objects[1];
        JObject requestJson = new JObject();
        requestJson["evt"] = "pf";
        // Only name and email come from the caller; the other fields hold fixed values sent on
        // every call.
        requestJson["G"] = 1;
        requestJson["N"] = name;
        requestJson["Id"] = string.Empty;
        requestJson["M"] = email;
        requestJson["J"] = string.Empty;
        requestJson["A"] = string.Empty;
        requestJson["E"] = string.Empty;
        requestJson["D"] = "00/00/1900";
        GameControl.instance.cubeia.SendServiceTransport(requestJson);
    }
    /// <summary>
    /// Change Password
    /// </summary>
    /// <param name="objects"></param>
    [Us.Mobile.CoreBase.Controller.HandleUIEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_VIEW_HANDLER)]
    private void SendUpdateAccountRequest(params object[] objects)
    {
        // The old password comes first and the new one second, and this method sends both as given
        // without checking them.
        string oldPass = (string)objects[0];
        string newPass = (string)objects[1];
        JObject requestJson = new JObject();
        requestJson["evt"] = "changepass";
        requestJson["OP"] = oldPass;
        requestJson["NP"] = newPass;
        GameControl.instance.cubeia.SendServiceTransport(requestJson);
    }

    [Us.Mobile.CoreBase.Controller.HandleUIEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_VIEW_HANDLER)]
    private void SendAvataRequest(params object[] objects)
    {
        DataListener dataListener = new DataListener(HandleAvataResponse);
    }
    IEnumerator HandleAvataResponse(ProtocolObject response)
    {
        // Hides the loading indicator before the view is told, then ends after one yield.
        PopupAndLoadingScript.instance.HideLoading();
        View.OnUpdateView("AvataResponse");

        yield return null;
    }

    [Us.Mobile.CoreBase.Controller.HandleUIEvent(EventType = Us.Mobile.CoreBase.HandlerType.EVN_VIEW_HANDLER)]
    private void SendChangeNameRequest(params object[] objects)
    {
        string name = (string)objects[0];
        JObject requestJson = new JObject();
        requestJson["evt"] = "RUF";
        requestJson["U"] = name;
        GameControl.instance.cubeia.SendServiceTransport(requestJson);

    }

}
