/*
 * Builds a registration request, sends it over the cubeia connection, and passes the server's
 * login response back to the view. The view raises "SendRegisterRequest" with a user name and
 * password. The handler packs the name and device identity into JSON and sends it with the
 * password in a login packet. HanelMessageLogin forwards the response message under one of two
 * view updates, then hides the loading indicator the view showed.
 */
using Us.Mobile.CoreBase.Controller;

using Us.Mobile.CoreBase;
using System.Collections;
using System.Collections.Generic;
using Interface;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class RegisterController : BaseAppController
{
    public RegisterController(IView view):base(view){
    }

    public override void StartController ()
    {
        base.StartController ();
    }

    // Handlers of the View Events

    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
    void SendRegisterRequest(params object[] objs){
        // objs must hold two strings: the user name first, then the password. A shorter array or
        // another type throws on these casts.
        string _userName = (string)objs [0];
        string _pass = (string)objs [1];

		JObject _object = new JObject ();
		_object ["Userid"] = 1;
		_object ["Username"] = _userName;
		_object ["From"] = "mbacay";
		_object ["gameid"] = 8002;
		_object ["deviceId"] = SystemInfo.deviceUniqueIdentifier;
		_object ["Signid"] = "YOUR_SIGN_ID";
        // "Reg" is added only while GameConfig.isLoggedIn is true. The view's ClickBack sets it
        // back to false.
        if (GameConfig.isLoggedIn) {
			_object ["Reg"] = 1;
		}

		com.cubeia.firebase.io.protocol.LoginRequestPacket _p = new com.cubeia.firebase.io.protocol.LoginRequestPacket ();
		_p.user = _object.ToString ();
		_p.password = _pass;
		_p.operatorid = 5200;
		GameControl.instance.cubeia.SendPacket(_p);
    }

	private IEnumerator HanelMessageLogin (Styx.ProtocolObject response)
	{
		com.cubeia.firebase.io.protocol.LoginResponsePacket _packet = (com.cubeia.firebase.io.protocol.LoginResponsePacket)response;
		if (_packet.status == com.cubeia.firebase.io.protocol.Enums.ResponseStatus.OK) {
			View.OnUpdateView ("HandleRegisterResponse", _packet.message);

		} else {
			View.OnUpdateView ("HanelMessageError", _packet.message);
		}
		// Runs on both outcomes, closing the loading indicator the view shows right after sending.
		PopupAndLoadingScript.instance.HideLoading ();
		yield return null;
	}
}
