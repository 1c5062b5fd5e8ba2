/*
 * Links one table's screen to the Cubeia connection in both directions. StartController registers
 * three callbacks, and they are the only place this class attaches itself to incoming traffic. The
 * UI-event handlers build small JSON objects keyed by "evt" and send them to the server. Incoming
 * service and game payloads are decoded from UTF-8 JSON and routed by their evt value to parsers.
 * Each parser turns the fields into ints, longs, bools or TableStateData and hands them to the
 * view through OnUpdateView with a string key. The listRemove field carries the names of players
 * who left over to the next join or rejoin list.
 */
using System;
using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Collections;
using com.cubeia.firebase.io.protocol;
using Us.Mobile.CoreBase.Controller;
using Us.Mobile.CoreBase;
using System.Collections.Generic;
using Listener;
using Styx;
using Interface;
using System.Text;


public class TableController3 : BaseAppController {


	/// <summary>
	/// Filled by OnAnotherLeaveTable. OnJoinTable and Rejoin drop these names from the player list
	/// they build and then clear it, so each queued name filters exactly one later list.
	/// </summary>
	List<string> listRemove = new List<string>();
	private static Dictionary<string, int> dicCookieNotification;
	public TableController3 (IView view) : base (view) {
	}

	/// <summary>
	/// Service payloads go to OnCubeiaResponse and game payloads to OnCubeiaGameResponse, as the
	/// casts there show. Leave responses go to OnLeaveGameHandle.
	/// </summary>
	public override void   StartController () {

		base.StartController ();

		DataListener cubeiaHandle = new DataListener (new HandleResponse (OnCubeiaResponse));
		GameControl.instance.cubeia.SetSnapshotListener (cubeiaHandle);

		DataListener cubeiaGameHandle = new DataListener (new HandleResponse (OnCubeiaGameResponse));
		GameControl.instance.cubeia.SetCreateTableListener (cubeiaGameHandle);

		DataListener GameleaveHandle = new DataListener (new HandleResponse (OnLeaveGameHandle));
		GameControl.instance.cubeia.SetTableListener (GameleaveHandle);

	}


	/// <summary>
	/// The vip field is always 1. The server's "uvip" service message is handled by OnNHanBGetCoin,
	/// which credits the chips.
	/// </summary>
	public void SendVipUpdate () {
		JObject packegeData = new JObject ();
		packegeData ["evt"] = "uvip";

		packegeData ["vip"] = 1;

		GameControl.instance.cubeia.SendServiceTransport (packegeData);

		Logger.LogMessage ("UP VIP: " + packegeData, null);


	}

	[HandleUIEvent (EventType = HandlerType.EVN_VIEW_HANDLER)]
	private void LeaveTableRequest (object [] data) {
		// When offline, no leave packet is sent. The handler only starts a reconnect and tells the
		// view "WaitConnectToLeaveTable", so leaving needs a later request.
		if (GameControl.instance.cubeia.IsConnected ()) {
			LeaveRequestPacket requestToLeaveTable = new LeaveRequestPacket ();
			requestToLeaveTable.tableid = GameConfig.tableId;
			GameControl.instance.cubeia.SendPacket (requestToLeaveTable);
		} else {
			
			// The game server's port is handed to the reconnect call.
			GameControl.instance.cubeia.Connect (GameConfig.serverIp, 
				GameConfig.ConnectionPortPrimary
			);

			this.View.OnUpdateView ("WaitConnectToLeaveTable");
		}

	}




	/// <summary>
	/// This handler and UpBaiRequest and TheoRequest send a game packet that carries only an evt
	/// code: "ba", "bd" and "bt".
	/// </summary>
	[HandleUIEvent (EventType = HandlerType.EVN_VIEW_HANDLER)]
	private void CuocAllRequest (object [] data) {
		JObject packegeData = new JObject ();
		packegeData ["evt"] = "ba";
		GameControl.instance.cubeia.SendGameTransport (packegeData);
	}


	[HandleUIEvent (EventType = HandlerType.EVN_VIEW_HANDLER)]
	private void ToRequest (object [] data) {

		JObject packegeData = new JObject ();
		// data[0] must be a boxed int, or the cast throws. The amount is sent as M in a "bm" game
		// packet.
		int chipTo = (int)data [0];
		packegeData ["evt"] = "bm";
		packegeData ["M"] = chipTo;

		GameControl.instance.cubeia.SendGameTransport (packegeData);
	}

	[HandleUIEvent (EventType = HandlerType.EVN_VIEW_HANDLER)]
	private void UpBaiRequest (object [] data) {
		JObject packegeData = new JObject ();
		packegeData ["evt"] = "bd";
		GameControl.instance.cubeia.SendGameTransport (packegeData);
	}

	[HandleUIEvent (EventType = HandlerType.EVN_VIEW_HANDLER)]
	private void TheoRequest (object [] data) {
		JObject packegeData = new JObject ();
		packegeData ["evt"] = "bt";
		GameControl.instance.cubeia.SendGameTransport (packegeData);
	}

	[HandleUIEvent (EventType = HandlerType.EVN_VIEW_HANDLER)]
	private void InviteRequest (params object [] data) {

		// Unlike the betting requests, this goes out as a service packet carrying the table bet as
		// AG. The resulting list arrives as a service "ivp" and is handled by OnGetPlayerInvite.
		JObject packegeData = new JObject ();
		packegeData ["evt"] = "ivp";
		packegeData ["T"] = "0";
		packegeData ["AG"]= GameConfig.tableBet;

		GameControl.instance.cubeia.SendServiceTransport (packegeData);
	}


	/// <summary>
	/// This is an iterator, so nothing runs until the caller enumerates it. The decode and dispatch
	/// happen on the first step, and then it yields null once.
	/// </summary>
	private IEnumerator OnCubeiaResponse (ProtocolObject packet) {
		ServiceTransportPacket pkt = (ServiceTransportPacket)packet;
		string JSON = Encoding.UTF8.GetString (pkt.servicedata);
		JObject packetObj = JObject.Parse (JSON);
		HandleCubeiaResponse (packetObj);
		yield return null;
	}

	private void HandleCubeiaResponse (JObject packetObj) {

		// A payload without evt gives a null token, so ToString throws. Evt values other than
		// "ivp" and "uvip" are ignored.
		switch (packetObj ["evt"].ToString ()) {

		case "ivp":
			OnGetPlayerInvite (packetObj);
			break;


		case "uvip":
			OnNHanBGetCoin (packetObj);
			break;



		}
	}


	/// <summary>
	/// Same deferred decode-and-dispatch as OnCubeiaResponse, but for game payloads.
	/// </summary>
	private IEnumerator OnCubeiaGameResponse (ProtocolObject packet) {
		GameTransportPacket pkt = (GameTransportPacket)packet;
		string gameData = Encoding.UTF8.GetString (pkt.gamedata);
		JObject packetObj = JObject.Parse (gameData);
		HandleCubeiaGameResponse (packetObj);
		yield return null;
	}

	private IEnumerator OnLeaveGameHandle (ProtocolObject packet) {
		LeaveResponsePacket pkt = (LeaveResponsePacket)packet;
		string tableId = pkt.tableid.ToString ();
		// Only an OK status reaches the view. "LeaveTable" also carries a player name from
		// OnAnotherLeaveTable, so the view gets either a table id or a name under that key.
		if (pkt.status == com.cubeia.firebase.io.protocol.Enums.ResponseStatus.OK) {
			this.View.OnUpdateView ("LeaveTable", tableId);
		}
		yield return null;
	}

	private void HandleCubeiaGameResponse (JObject packetObj) {
		String evt = packetObj ["evt"].ToString ();
		Logger.LogMessage ("Evt " + packetObj.ToString (), null);
		// Table-level events are handled here, and "ctable" and "stable" share the join path. "0"
		// and "rjtable" are dropped, and every other evt, known or not, falls through to
		// OnPrivGame.
		switch (evt) {
		case "0":
			break;
		case "am":
			Logger.LogMessage ("Nhan tien thoi", null);
			onCoinReturn (packetObj);
			break;
			
		case "ctable":
		case "stable":
			OnJoinTable (packetObj);
			break;
		case "vtable":
			Rejoin (packetObj);
			break;
		case "ltable":
			OnAnotherLeaveTable (packetObj);
			break;
		case "jtable":
			OnAnotherLogin (packetObj);
			break;
		case "rtable":
			OnPlayerReady (packetObj);
			break;
		case "cctable":
			NotDeal (packetObj);
			break;
		case "finish":
			HandleGameOver (packetObj);
			break;
		case "chattable":
			OnChatText (packetObj);
			break;
		case "setting":
			ChangeBetTable (packetObj);
			break;
		case "rjtable":
			break;
		default:
			OnPrivGame (packetObj);
			break;
		}
	}

	private void OnPrivGame (JObject packetObj) {
		String evt = packetObj ["evt"].ToString ();

		// Round events. Any evt other than lc, bm, bd or cc ends here with no effect.
		switch (evt) {
        case "lc":
            OnDealCards(packetObj);
            break;

        case "bm":
            OnChipInPlayerEvt(packetObj);
            break;

        case "bd":
            OnUpBaiPlayerEvt(packetObj);
            break;

        case "cc":
            OnShowCards(packetObj);
            break;
			
		}
	}

	private void OnDealCards (JObject packetObj) {
        // Arr is re-parsed from its JSON text, so [12,0,5] becomes {12,0,5}. A non-integer element
        // makes int.Parse throw, and nothing here catches it. Dealer passes through as a string.
        Newtonsoft.Json.Linq.JArray json_cards_receive = Newtonsoft.Json.Linq.JArray.Parse(packetObj ["Arr"].ToString());
        int[] cardsReceive = new int[json_cards_receive.Count];
        for (int i = 0; i < cardsReceive.Length; i++) {
            cardsReceive[i] = int.Parse(json_cards_receive[i].ToString());
        }
        string dealerPos = packetObj["Dealer"].ToString();

        this.View.OnUpdateView("HandleChiaBai", cardsReceive, dealerPos);
	}

	private void OnChipInPlayerEvt (JObject packetObj) {
		string name = packetObj ["N"].ToString ();
		string nextName = packetObj ["NN"].ToString ();
		// AG and TotalAG are parsed as int, so a value beyond Int32 range throws.
		int chip = int.Parse (packetObj ["AG"].ToString ());
		int totalChip = int.Parse (packetObj ["TotalAG"].ToString ());
		this.View.OnUpdateView ("HandleDatCuoc", name, nextName, chip, totalChip);
	}

	/// <summary>
	/// Reads the same four fields as OnChipInPlayerEvt and reports them under the same
	/// "HandleDatCuoc" key.
	/// </summary>
	private void OnUpBaiPlayerEvt (JObject packetObj) {
		string name = packetObj ["N"].ToString ();
		string nextName = packetObj ["NN"].ToString ();
		int chip = int.Parse (packetObj ["AG"].ToString ());
		int totalChip = int.Parse (packetObj ["TotalAG"].ToString ());
		this.View.OnUpdateView ("HandleDatCuoc", name, nextName, chip, totalChip);
	}

	private void OnShowCards (JObject packetObj) {
        // The data array becomes a List<int> in server order. For example, [3,7] gives {3,7}.
        Newtonsoft.Json.Linq.JArray cardsMark = Newtonsoft.Json.Linq.JArray.Parse(packetObj["data"].ToString());
        List<int> lstCardUp = new List<int>();
        foreach (JToken item in cardsMark) {
            lstCardUp.Add(int.Parse(item.ToString()));
        }
        this.View.OnUpdateView("HandleLatBaiLen", lstCardUp);
	}

	/// <summary>
	/// Each result entry's M and AG go into MoneyChange and Money, ArrCard into Cards and ArrWin
	/// into WinCards.
	/// </summary>
	private void HandleGameOver (JObject packetObj) {
        // Entries reach the view in server order, and S becomes Priority. Any malformed entry
        // throws before the view hears of any result.
        Newtonsoft.Json.Linq.JArray messWinOj = Newtonsoft.Json.Linq.JArray.Parse(packetObj["data"].ToString());
        List<TableStateData> messWinDetail = new List<TableStateData>();

        for (int i = 0; i < messWinOj.Count; i++) {

            string nameNg = messWinOj[i]["N"].ToString();
            string fArg = messWinOj[i]["M"].ToString();
            string fRAg = messWinOj[i]["AG"].ToString();

            Newtonsoft.Json.Linq.JArray jCards = Newtonsoft.Json.Linq.JArray.Parse(messWinOj[i]["ArrCard"].ToString());
            int[] iCards = new int[jCards.Count];
            for (int j = 0; j < jCards.Count; j++) {
                iCards[j] = int.Parse(jCards[j].ToString());
            }

            Newtonsoft.Json.Linq.JArray jArrWin = Newtonsoft.Json.Linq.JArray.Parse(messWinOj[i]["ArrWin"].ToString());
            int[] iArrWin = new int[jArrWin.Count];
            for (int h = 0; h < jArrWin.Count; h++) {
                iArrWin[h] = int.Parse(jArrWin[h].ToString());
            }

            TableStateData player = new TableStateData();
            player.Name = nameNg;
            player.MoneyChange = long.Parse(fArg);
            player.Money = long.Parse(fRAg);
            player.Cards = iCards;
            player.Priority = int.Parse(messWinOj[i]["S"].ToString());
            player.WinCards = iArrWin;
            messWinDetail.Add(player);

        }

        // The view gets the results before the VIP counting below runs.
        this.View.OnUpdateView("KetThucGameRoiGameMoiThoi", messWinDetail);
        // Games are only counted while Vip is zero or less; from the second such game on,
        // every finish sends a VIP update.
        if (GameBootstrap.PrefsStore.Vip <= 0) {
            GameControl.instance.NumGames++;
            // NumGamesXD is reset on every counted game. Nothing in this class resets NumGames, so
            // with Vip at 0 the counts run 1 (no send), 2 (send), 3 (send) and so on.
            GameControl.instance.NumGamesXD = 0;
            if (GameControl.instance.NumGames >= 2) {
                SendVipUpdate();
            }
        }
	}

	private void OnPlayerReady (JObject packetObj) {
		String name = packetObj ["Name"].ToString ();	
		this.View.OnUpdateView ("HandleNguoiChoiSanSang", name);
	}

	private void onCoinReturn (JObject packetObj) {
		try {
			String name = packetObj ["N"].ToString ();
			// A missing field or a non-numeric M is logged and swallowed, so a bad "am" packet
			// produces no view update. "NhanTienTuSV" is also used by OnNHanBGetCoin.
			long chipReturn = long.Parse (packetObj ["M"].ToString ());
			this.View.OnUpdateView ("NhanTienTuSV", name, chipReturn);
		} catch (Exception e) {
            Logger.LogException(e, null);
		}
	}


	private void NotDeal (JObject packetObj) {
		String name = packetObj ["Name"].ToString ();
		this.View.OnUpdateView ("HandleChuyenChuBan", name);
	}

	private void OnChatText (JObject packetObj) {
		try {
			// A missing key makes ToString throw on null, and the empty catch then drops the whole
			// message. Present values pass through unchanged, because an empty value already maps
			// to empty.
			String Name = string.IsNullOrEmpty (packetObj ["Name"].ToString ()) ? string.Empty : packetObj ["Name"].ToString (); 
			String NName = string.IsNullOrEmpty (packetObj ["NName"].ToString ()) ? string.Empty : packetObj ["NName"].ToString (); 
			String Text = string.IsNullOrEmpty (packetObj ["Data"].ToString ()) ? string.Empty : packetObj ["Data"].ToString (); 
			String Time = string.IsNullOrEmpty (packetObj ["T"].ToString ()) ? string.Empty : packetObj ["T"].ToString (); 

			this.View.OnUpdateView ("HandleChatTrongGame", Name, NName, Text, Time);

		} catch (Exception) {
		}
	}

	private void OnAnotherLogin (JObject packetObj) {
		JObject dataObj = JObject.Parse (packetObj ["data"].ToString ());
		// A newcomer is never master. Unlike OnJoinTable, no try wraps this parsing, so a bad
		// field throws to the caller.
		TableStateData playerEntity = new TableStateData ();
		playerEntity.Name = dataObj ["N"].ToString (); 
		playerEntity.Avatar = dataObj ["Av"].ToString (); 
		playerEntity.FacebookId = dataObj ["FId"].ToString ();
		playerEntity.Money = long.Parse (dataObj ["AG"].ToString ()); 
		playerEntity.Vip = int.Parse (dataObj ["VIP"].ToString ()); 
        playerEntity.IsReady = bool.Parse(dataObj["isStart"].ToString());
		playerEntity.IsMaster = false;

		this.View.OnUpdateView ("HandleNguoiChoiKhacVaoBan", playerEntity);
	}

	private void OnJoinTable (JObject packetObj) {
		// This parse sits outside the try, so a missing or malformed data value throws to the
		// caller instead of being logged.
		JObject dataObject = JObject.Parse (packetObj ["data"].ToString ());
		try {
			long tableBalanceRequest = long.Parse (dataObject ["M"].ToString ()); // check balance in table
			int idTable = int.Parse (dataObject ["Id"].ToString ()); // id table
			JArray arrPlayer = JArray.Parse (dataObject ["ArrP"].ToString ());

			List<TableStateData> playerEntities = new List<TableStateData> ();


			for (int i = 0; i < arrPlayer.Count; i++) {
				TableStateData playerEntity = new TableStateData ();
				playerEntity.Name = arrPlayer [i] ["N"].ToString ();
				playerEntity.Avatar = arrPlayer [i] ["Av"].ToString ();
				playerEntity.FacebookId = arrPlayer [i] ["FId"].ToString (); 
				playerEntity.Money = long.Parse (arrPlayer [i] ["AG"].ToString ()); 
				playerEntity.Vip = int.Parse (arrPlayer [i] ["VIP"].ToString ()); 
                playerEntity.IsReady = bool.Parse(arrPlayer[i]["isStart"].ToString());
				playerEntity.IsMaster = false;
				// The first player in ArrP is taken as the table master. Every other player gets
				// false.
				if (i == 0) {
					playerEntity.IsMaster = true;
				}
				playerEntities.Add (playerEntity);
			}
			if (this.listRemove.Count > 0) {
				for (int k = 0; k < listRemove.Count; k++) {
					for (int j = 0; j < playerEntities.Count; j++) {
						TableStateData playerEntity = playerEntities [j];
						// Names are compared with case-sensitive ordinal string equality. Remove
						// then drops that exact TableStateData object from the list.
						if (playerEntity.Name.Equals (this.listRemove [k])) {
							playerEntities.Remove (playerEntity);
						}
					}
				}
				this.listRemove.Clear ();
			}

			// Table id and balance go to the view before the player list.
			this.View.OnUpdateView ("SetInfoTable", idTable, tableBalanceRequest);
			this.View.OnUpdateView ("HandleVaoBanBinhThuong", playerEntities);
		} catch (Exception e) {
			Logger.LogException (e, null);
		}
	}

	/// <summary>
	/// Rebuilds a table already in play. It follows OnJoinTable but also reads AGC into BetAmount
	/// and A into IsActive, and it has no try, so any parse error reaches the caller.
	/// </summary>
	private void Rejoin (JObject packetObj) {
		JObject dataObject = JObject.Parse (packetObj ["data"].ToString ());
		long tableBalanceRequest = long.Parse (dataObject ["M"].ToString ()); // check balance in table
		int idTable = int.Parse (dataObject ["Id"].ToString ()); // id table

		JArray arrPlayer = JArray.Parse (dataObject ["ArrP"].ToString ());

		List<TableStateData> playerEntities = new List<TableStateData> ();


		for (int i = 0; i < arrPlayer.Count; i++) {
			TableStateData playerEntity = new TableStateData ();
			playerEntity.Name = arrPlayer [i] ["N"].ToString ();
			playerEntity.Avatar = arrPlayer [i] ["Av"].ToString ();
			playerEntity.Money = long.Parse (arrPlayer [i] ["AG"].ToString ()); 
			playerEntity.Vip = int.Parse (arrPlayer [i] ["VIP"].ToString ());
            playerEntity.IsReady = bool.Parse(arrPlayer[i]["isStart"].ToString());
			playerEntity.BetAmount = int.Parse (arrPlayer [i] ["AGC"].ToString ());
			playerEntity.FacebookId = arrPlayer [i] ["FId"].ToString (); 
			playerEntity.IsActive = bool.Parse (arrPlayer [i] ["A"].ToString ());
			playerEntity.IsMaster = false;
			if (i == 0) {
				playerEntity.IsMaster = true;
			}

			playerEntities.Add (playerEntity);
		}
		// With fewer than nine players sent, the local player is added from stored prefs at the
		// end, with no FacebookId, BetAmount or IsActive set.
		if (arrPlayer.Count < 9) {
			TableStateData playerEntity = new TableStateData ();
			playerEntity.Name = GameBootstrap.PrefsStore.PlayerName;
            playerEntity.Avatar = GameBootstrap.PrefsStore.AvatarId;
			playerEntity.Money = GameBootstrap.PrefsStore.ChipBalance;
			playerEntity.Vip = GameBootstrap.PrefsStore.Vip;
            playerEntity.IsReady = false;
			playerEntity.IsMaster = false;
			playerEntities.Add (playerEntity);
		}
		// The filter also covers the locally appended player, so a queued name matching PlayerName
		// removes that entry as well.
		if (this.listRemove.Count > 0) {
			for (int k = 0; k < listRemove.Count; k++) {
				for (int j = 0; j < playerEntities.Count; j++) {
					TableStateData playerEntity = playerEntities [j];
					if (playerEntity.Name.Equals (this.listRemove [k])) {
						playerEntities.Remove (playerEntity);
					}
				}
			}
			this.listRemove.Clear ();
		}
		this.View.OnUpdateView ("SetInfoTable", idTable, tableBalanceRequest);
		this.View.OnUpdateView ("HandleVaoBanDangDanh", playerEntities);
		// Arr is optional. A missing key gives null, which skips the face-up card replay, and when
		// present it is sent after the seats.
		if (dataObject ["Arr"] != null) {
			JArray cardsMark = Newtonsoft.Json.Linq.JArray.Parse (dataObject ["Arr"].ToString ());
			List<int> lstCardUp = new List<int> ();
			foreach (JToken item in cardsMark) {
				lstCardUp.Add (int.Parse (item.ToString ()));
			}
			this.View.OnUpdateView ("HandleLatBaiLenDangDanh", lstCardUp);
		}
	}

	private void OnAnotherLeaveTable (JObject packetObj) {
		String namePlayer = packetObj ["Name"].ToString ();
		// The name is reported to the view at once and also queued, so a join or rejoin list that
		// arrives later still omits it.
		this.listRemove.Add (namePlayer);
		this.View.OnUpdateView ("LeaveTable", namePlayer);
	}

	private void OnNHanBGetCoin (JObject packetObj) {
		long chipUpVip = long.Parse (packetObj ["AG"].ToString ());

		// AG is added with its sign before the view is told. For example, a balance of 1000 and an
		// AG of 500 gives 1500, and the view receives 500 under the local player's name.
		GameBootstrap.PrefsStore.ChipBalance += chipUpVip;
		this.View.OnUpdateView ("NhanTienTuSV", GameBootstrap.PrefsStore.PlayerName, chipUpVip);
		this.View.OnUpdateView ("ShowUpVip");

	}

	private void OnGetPlayerInvite (JObject packetObj) {
		JArray a = JArray.Parse (packetObj ["data"].ToString ());
		UserSummary [] inviteList = new UserSummary[a.Count];
		for (int i = 0; i < a.Count; i++) {
			// Each entry is re-parsed as its own JObject. A non-object element, or a missing Id,
			// N, AG or V, throws and aborts the whole list.
			JObject o = JObject.Parse (a [i].ToString ());
			inviteList [i] = new UserSummary ();
			inviteList [i].Id = int.Parse (o ["Id"].ToString ());
			inviteList [i].Name = o ["N"].ToString ();
			inviteList [i].Balance = long.Parse (o ["AG"].ToString ());
			inviteList [i].Vip = int.Parse (o ["V"].ToString ());
		}

		this.View.OnUpdateView ("HandleInvite", inviteList);
	}

	private void ChangeBetTable (JObject packetObj) {
		// Only M from the nested data object reaches the view, as the table's new bet.
		JObject dataObject = JObject.Parse (packetObj ["data"].ToString ());

		long chipMin = long.Parse (dataObject ["M"].ToString ());
		long chipCur = long.Parse (dataObject ["AG"].ToString ()); // hien tai ko lien quan

		this.View.OnUpdateView ("ChangeBetTable", chipMin);
	}
}
