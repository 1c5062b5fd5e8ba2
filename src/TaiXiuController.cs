/*
 * Relays high/low betting traffic between the server connection and the view. StartController
 * registers HighLowRealtimeReceived as the game listener and HighLowCallback as the forced-logout
 * listener. UI events reach the Send handlers, which build JSON with an evt field and send it over
 * the service or game transport. Incoming service packets are decoded from UTF-8 JSON and
 * dispatched on evt. Their fields are parsed into numbers, lists or records and pushed to the view
 * through OnUpdateView under a string key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Us.Mobile.CoreBase;
using Us.Mobile.CoreBase.Controller;
using Newtonsoft.Json.Linq;
using Styx;
using UnityEngine;
using com.cubeia.firebase.io.protocol;

public class TaiXiuController : BaseAppController
{
	public TaiXiuController(Interface.IView view) : base(view)
	{
	}

	// Subscribes to server events
	public override void StartController()
	{
		base.StartController();
		Listener.DataListener HighLowRealtime = new Listener.DataListener(this.HighLowRealtimeReceived);
		GameControl.instance.cubeia.SetGameListener(HighLowRealtime);

		Listener.DataListener HighLow = new Listener.DataListener(this.HighLowCallback);
		// HighLowCallback is registered as the forced-logout listener and only decodes and logs
		// the packet.
		GameControl.instance.cubeia.SetForcedLogoutListener(HighLow);

	}

	// sends a bet request
	[HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
	private void SendBetRequest(params object[] data)
	{
		// data[0] must be a boxed long and data[1] a boxed int; any other boxed type throws
		// InvalidCastException when unboxed.
		long valueBet = (long)data[0];
		int taiXiu = (int)data[1];

		JObject jBet = new JObject();
		jBet["N"] = taiXiu;
		jBet["M"] = valueBet;

		// With the lobby or room scene loaded, the bet goes out as bethighlow1 over the service
		// transport; otherwise it goes out as bethighlow over the game transport.
		if(UnityEngine.SceneManagement.SceneManager.GetSceneByName("lobby").isLoaded ||
			UnityEngine.SceneManagement.SceneManager.GetSceneByName("room").isLoaded)
		{
			jBet["evt"] = "bethighlow1";
			GameControl.instance.cubeia.SendServiceTransport(jBet);
		}
		else
		{
			jBet["evt"] = "bethighlow";
			GameControl.instance.cubeia.SendGameTransport(jBet);
		}

		Logger.LogMessage(jBet.ToString(), null);
	}
    
    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
	private void SendRankRequest(params object[] data)
	{
		// data[0] must be a boxed int; it is sent under the key Typeid.
		int TypeId = (int)data[0];

		JObject jBet = new JObject();
		jBet["evt"] = "tophighlow";
		jBet["Typeid"] = TypeId;

		GameControl.instance.cubeia.SendServiceTransport(jBet);
	}

    
    [HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
	private void SendHistoryRequest(params object[] data)
	{
		JObject jBet = new JObject();
		jBet["evt"] = "highlowhistory1";

		GameControl.instance.cubeia.SendServiceTransport(jBet);
	}

	// gets the response from server 
	private IEnumerator HighLowRealtimeReceived(ProtocolObject responseBase)
	{
		// The yield only suspends the enumerator and does not end the method, so the packet is
		// still handled once the enumerator is advanced.
		if (TaiXiuViewScript.instance.isActiveAndEnabled ==false)
			yield return null;
		// The cast throws if the packet is not a ServiceTransportPacket.
		ServiceTransportPacket vtPacket = (ServiceTransportPacket)responseBase;
		string strPacket = Encoding.UTF8.GetString(vtPacket.servicedata);

		JObject jPacket = JObject.Parse(strPacket);
		string evt = jPacket["evt"].ToString();
		Logger.LogMessage("1. Tai xiu: " + jPacket.ToString(), null);
        // Both realtime events share one handler; an evt not listed is logged and otherwise
        // ignored.
        switch (evt)
		{
		case "highlowrealtime":
			HighLowRealtime (jPacket);
			break;
		case "highlowrealtime1":
			HighLowRealtime(jPacket);
			break; 
		case "highlow1":
			HighLowBegin_2(jPacket);
			break;
		case "highlowstop1":
			HighLowStop_3(jPacket);
			break; 
		case "highlowstart1":
			HighLowStart_4(jPacket);
			break; 
		case "bethighlow1":
			BetHighLow_5(jPacket);
			break; 
		case "highlowwait1":
			HighLowWait_6(jPacket);
			break; 
		case "highlowrefund1":
			HighLowRefund_7(jPacket);
			break; 
		case "tophighlow":
			TopHighLow_9(jPacket);
			break;
		case "highlowhistory1":
			HighLowHistory_10(jPacket);
			break; 
		case "highlowwin1":
			HighLowWin_11(jPacket);
			break; 
		}
		yield return null;
	}
	 
	private IEnumerator HighLowCallback(ProtocolObject responseBase)
	{
		GameTransportPacket vtPacket = (GameTransportPacket)responseBase;
		string strPacket = Encoding.UTF8.GetString(vtPacket.gamedata);

		JObject jPacket = JObject.Parse(strPacket);
		Logger.LogMessage("2. Tai xiu: " + jPacket.ToString(), null);
		string evt = jPacket["evt"].ToString();
		yield return null;
	}

	private void HighLowRealtime(JObject jPacket)
	{
		// Each field is read as its string form and then parsed. A missing key throws
		// NullReferenceException, and a non-numeric value throws FormatException.
		Int64 T = Int64.Parse(jPacket["H"].ToString());
		Int64 X = Int64.Parse(jPacket["L"].ToString());
		Int64 NT = Int64.Parse(jPacket["NH"].ToString());
		Int64 NX = Int64.Parse(jPacket["NL"].ToString());
		int S = int.Parse(jPacket["T"].ToString());

		string Arr = jPacket["strH"].ToString();
		// GetArr reduces strH to per-round totals before the list reaches the view.
		View.OnUpdateView("HighLowRealtime", T, X, NT, NX, S, GetArr(Arr));
	}

	private void HighLowBegin_2(JObject jPacket)
	{
		Int64 T = Int64.Parse(jPacket["H"].ToString());
		Int64 X = Int64.Parse(jPacket["L"].ToString());
		Int64 NT = Int64.Parse(jPacket["NH"].ToString());
		Int64 NX = Int64.Parse(jPacket["NL"].ToString());
		Int64 UT = Int64.Parse(jPacket["UH"].ToString());
		Int64 UX = Int64.Parse(jPacket["UL"].ToString());
		int S = int.Parse(jPacket["T"].ToString());

		string Arr = jPacket["strH"].ToString();
		Int64 AG = Int64.Parse(jPacket["MB"].ToString());
		View.OnUpdateView("HighLow", T, X, NT, NX, UT, UX, S, GetArr(Arr), AG);
	}

	private void HighLowStop_3(JObject jPacket)
	{
		Int64 S = Int64.Parse(jPacket["S"].ToString());

		string r = jPacket["R"].ToString();
		// Each dash-separated token contributes only its first character, so R = "3-5-6" gives [3,
		// 5, 6]. A multi-digit token keeps only its first digit, and an empty token throws.
		string[] arrStop = r.Split(new char[]{ '-' });

		int[] arr = new int[arrStop.Length];
		for (int i = 0; i < arr.Length; i++)
		{
			arr[i] = int.Parse (arrStop [i].Substring (0, 1));
		}
		View.OnUpdateView("HighLowStop", S, arr);
	}

	private void HighLowStart_4(JObject jPacket)
	{
		Int64 S= Int64.Parse(jPacket["S"].ToString());
		
		View.OnUpdateView("HighLowStart", S);
	}

	private void BetHighLow_5(JObject jPacket)
	{
		Int64 T = Int64.Parse(jPacket["H"].ToString());
		Int64 X = Int64.Parse(jPacket["L"].ToString());
		Int64 NT = Int64.Parse(jPacket["NH"].ToString());
		Int64 NX = Int64.Parse(jPacket["NL"].ToString());
		Int64 UT = Int64.Parse(jPacket["UH"].ToString());
		Int64 UX = Int64.Parse(jPacket["UL"].ToString());
		Int64 AG = Int64.Parse(jPacket["AG"].ToString());
		Int64 MB = Int64.Parse(jPacket["MB"].ToString());

		// Unlike HighLowBegin_2, this sends AG and MB and sends no T or strH values.
		View.OnUpdateView("BetHighLow", T, X, NT, NX, UT, UX, AG, MB);
	}

	private void HighLowWait_6(JObject jPacket)
	{
		int S = int.Parse(jPacket["T"].ToString());
		string arr = jPacket["strH"].ToString();
		Int64 MB = Int64.Parse(jPacket["MB"].ToString());
		View.OnUpdateView("HighLowWait", S, GetArr(arr), MB);
	}

	private void HighLowWin_11(JObject jPacket)
	{
		// W is passed as the first value and AG as the third; N stays a string.
		Int64 AG = Int64.Parse(jPacket["W"].ToString());
		string N = jPacket["N"].ToString();

		Int64 IN = Int64.Parse(jPacket["AG"].ToString());
		Int64 MB = Int64.Parse(jPacket["MB"].ToString());
		View.OnUpdateView("HighLowWin", AG, N, IN, MB);
	}

	private void HighLowRefund_7(JObject jPacket)
	{
		Int64 R = Int64.Parse(jPacket["R"].ToString());
		// N is parsed as an int here, while HighLowWin passes it on as a string.
		int id = int.Parse(jPacket["N"].ToString());

		View.OnUpdateView("HighLowRefund", R, id);
	}

    private void TopHighLow_9(JObject jPacket)
    {
        // Rank follows array order starting at 1, so the third element gets Rank 3.
        JArray arr = JArray.Parse(jPacket["data"].ToString());
        List<SummaryRecord> listTop = new List<SummaryRecord>();

        for (int i = 0; i < arr.Count; i++)
        {
            SummaryRecord top = new SummaryRecord();
            top.Rank = i+1;
            top.Name = arr[i]["N"].ToString();
            top.Money = Int64.Parse(arr[i]["M"].ToString());
            top.TypeId = int.Parse(arr[i]["Typeid"].ToString());
            listTop.Add(top);
        }
        View.OnUpdateView("HighLowRank", listTop);
    }

	private void HighLowHistory_10(JObject jPacket)
	{
		List<TimestampedEntry> list =new List<TimestampedEntry>();
		List<TimestampedEntry> listGroup =new List<TimestampedEntry>();

		// An empty H skips all parsing, and the view still receives an empty list.
		if (!string.IsNullOrEmpty (jPacket["H"].ToString ())) {
			JArray arr = JArray.Parse(jPacket["H"].ToString());
			// Walks H from last to first, so list holds the entries in reverse of server order.
			for(int i = arr.Count-1; i>=0;i--)
			{
				TimestampedEntry item = new TimestampedEntry();
				item.StopTime = arr[i]["TStop"].ToString();
				item.Win = Int64.Parse(arr[i]["W"].ToString());
				item.Refund = Int64.Parse(arr[i]["R"].ToString());
				long bet_Xiu =  Int64.Parse(arr[i]["L"].ToString());
				long bet_Tai = Int64.Parse(arr[i]["H"].ToString());
				// If both sides are positive, H wins because it is assigned last. If neither is,
				// Side stays null and Bet stays 0.
				if(bet_Xiu >0)
				{
					item.Side= GameBootstrap.Localization.Translate("tai_xiu_xiu");
					item.Bet= bet_Xiu;
				}
				if(bet_Tai >0)
				{
					item.Side= GameBootstrap.Localization.Translate("tai_xiu_tai");
					item.Bet= bet_Tai;
				}

				JArray arrResult =  JArray.Parse(arr[i]["Arr"].ToString());
				string rsStr = " " + arrResult[0].ToString();
				// An empty Arr throws here, because element 0 is read unconditionally.
				int total = int.Parse(arrResult[0].ToString());
				for(int j = 1; j<arrResult.Count;j++)
				{
					rsStr += "-" +  arrResult[j].ToString();
					total+= int.Parse(arrResult[j].ToString());
				}

				// Example: Arr [4, 5, 3] gives rsStr " 4-5-3" and a total of 12, so Result is the
				// tai text followed by " 4-5-3". Totals of 10 or less give the xiu text.
				item.Result =  (total>10?GameBootstrap.Localization.Translate("tai_xiu_tai"):GameBootstrap.Localization.Translate("tai_xiu_xiu"))+ rsStr;

				list.Add (item);
			}
			// GroupBy keeps the order in which each StopTime first appears, so groups follow the
			// reversed list. Entries sharing a StopTime merge into one row.
			IEnumerable<IGrouping<string,TimestampedEntry>> q = list.GroupBy(hisX => hisX.StopTime);
			foreach(IGrouping<string, TimestampedEntry> his in q)
			{
				TimestampedEntry itemGr = new TimestampedEntry();
				int i = 0;
				foreach(TimestampedEntry j in his)
				{
					// The first entry supplies the text fields. Win, Refund and Bet are
					// summed over the whole group.
					if(i==0)
					{
						itemGr.LocalDate = j.StopTime;
						itemGr.StopTime = j.StopTime;
						itemGr.Side = j.Side;
						itemGr.Result = j.Result;
					}
					itemGr.Win += j.Win;
					itemGr.Refund += j.Refund;
					itemGr.Bet += j.Bet;
					i++;
				}
				listGroup.Add(itemGr);
			}
		}
		View.OnUpdateView ("HighLowHistory", listGroup);
	}

	/// <summary>
	/// Splits on ';' and '-', skips the last token, and adds each run of three numbers into one
	/// total. A trailing run shorter than three is dropped. Any non-numeric token before the last
	/// one throws FormatException.
	/// </summary>
	private List<int> GetArr(string str)
	{
		string[] rs = str.Split (new char[]{';','-'});
		List<int> arr = new List<int> ();

		int total = 0;
		// Example: "1-2-3;4-5-6;" splits into 1, 2, 3, 4, 5, 6 and an empty last token. The loop
		// stops before that token and yields [6, 15].
		for (int i = 0; i < rs.Length - 1; i++) {
			total += int.Parse (rs [i]);
			if ((i + 1) % 3 == 0) {
				arr.Add (total);
				total = 0;
			}
		}
		return arr;
	}
}
