/*
 * Builds JSON request messages when the view raises them and sends each one through the shared
 * service transport on GameControl. One request carries the player's name and title and the other
 * carries only an event name.
 */
using Interface;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Us.Mobile.CoreBase.Controller;
using Us.Mobile.CoreBase;

public class CashOutController : BaseAppController
{
	public CashOutController(IView view) : base(view)
	{
	}

	public override void StartController()
	{
		base.StartController();
	}

	[HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
	private void SendRequestDoThu(params object[] args)
	{
		// The first argument must be a PlayerInfo, or this cast throws.
		PlayerInfo playerInfo = (PlayerInfo)args[0];
		JObject jobject = new JObject();
		jobject["evt"] = "cashout";
		jobject["M"] = playerInfo.Name;
		jobject["T"] = playerInfo.Title;
		jobject["D"] = 0;
		GameControl.instance.cubeia.SendServiceTransport(jobject);
	}

	[HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
	public void SendUAGRequest(params object[] args)
	{
		JObject jobject = new JObject();
		jobject["evt"] = "uag";
		GameControl.instance.cubeia.SendServiceTransport(jobject);
	}
}
