/*
 * Bridges a card-table view and the game server. View events marked with HandleUIEvent build small
 * JSON commands keyed by "evt" and send them over the service or game transport, or send a
 * LeaveRequestPacket. StartController registers three listeners. Incoming packets flow from
 * DataLobbyListener or DataListener through a JSON parse into HandleDataListService or
 * HandleDataList, which dispatch on "evt", and unmatched table events fall through to
 * HandleDataListTaLa. Each handler turns its payload into plain values or TableStateData lists and
 * passes them to View.OnUpdateView under a string key. The only state kept between messages is a
 * list of names from leave events, which the next table snapshot uses to filter its players and
 * then clears.
 */
using System.Collections;
using System.Collections.Generic;
using Interface;
using Styx;
using Listener;
using Us.Mobile.CoreBase.Controller;
using Us.Mobile.CoreBase;
using System;
using Newtonsoft.Json.Linq;
using com.cubeia.firebase.io.protocol;
using com.cubeia.firebase.io.protocol.Enums;
/// <summary>
/// The constructor only passes the view to BaseAppController. StartController must run before any
/// server reply can reach the handlers below.
/// </summary>
public class GameTableController3 : BaseAppController
{
	/// <summary>
	/// Holds names from "ltable" events until the next "ctable", "stable" or "vtable" snapshot
	/// strips those players and clears the list. Names recorded when no snapshot follows stay here.
	/// </summary>
	private List<string> playerLeaveTable = new List<string>();

    public GameTableController3(IView View) : base(View)
    {
    }
    public override void StartController()
    {
        base.StartController();
        // Each listener casts its packet to one type: ServiceTransportPacket for the snapshot
        // listener, GameTransportPacket for the create-table listener and LeaveResponsePacket for
        // the table listener. A packet of another type reaching it throws InvalidCastException.
        GameControl.instance.cubeia.SetSnapshotListener(new DataListener(new HandleResponse(DataLobbyListener)));
		GameControl.instance.cubeia.SetCreateTableListener(new DataListener(new HandleResponse(DataListener)));
		GameControl.instance.cubeia.SetTableListener(new DataListener(new HandleResponse(LeaveTableListener)));
    }

	#region communication with server

	[HandleUIEvent(EventType=HandlerType.EVN_VIEW_HANDLER)]
	void UpVipRequest(params object[] parameter)
	{
		// Sent over the service transport, not the game transport. A service message with the same
		// "uvip" event is routed through HandleDataListService to OnUpVip.
		JObject jo = new JObject();
		jo["evt"] = "uvip";
		jo["vip"] =1;
		GameControl.instance.cubeia.SendServiceTransport(jo);

        Logger.LogMessage("UP VIP: " + jo);
	}

	[HandleUIEvent(EventType=HandlerType.EVN_VIEW_HANDLER)]
	void InviteRequest(params object[] parameter)
	{
		// T is sent as the string "0" and AG as the current GameConfig.tableBet. A service message
		// with event "ivp" is routed to HanleInvite.
		JObject jo = new JObject();
		jo["evt"] = "ivp";
		jo["T"] = "0";
		jo["AG"] = GameConfig.tableBet;
		GameControl.instance.cubeia.SendServiceTransport(jo);
	}

	[HandleUIEvent(EventType=HandlerType.EVN_VIEW_HANDLER)]
	void SanSangRequest(params object[] parameter)
	{
		// Only the event name is sent. An incoming table message named "rtable" is dispatched to
		// HandlePlayerReadyToPlay.
		JObject jo = new JObject();
		jo["evt"] = "rtable";
		GameControl.instance.cubeia.SendGameTransport(jo);
	}

	[HandleUIEvent(EventType=HandlerType.EVN_VIEW_HANDLER)]
	void BatDauRequest(params object[] parameter)
	{
		JObject jo = new JObject();
		jo["evt"] = "sgame";
		GameControl.instance.cubeia.SendGameTransport(jo);
	}

	[HandleUIEvent(EventType=HandlerType.EVN_VIEW_HANDLER)]
	void DanhBaiRequest(params object[] parameter)
	{
		// parameter[0] must be a boxed int; a long or byte fails the unboxing cast with
		// InvalidCastException. Example: 17 is sent as {"evt":"dc","C":17}.
		int cardValue= (int)parameter[0];
		JObject jo = new JObject();
		jo["evt"] = "dc";
		jo["C"] = cardValue;
		Logger.LogMessage("Gui bai danh ====   " + jo.ToString());
		GameControl.instance.cubeia.SendGameTransport(jo);
	}

	[HandleUIEvent(EventType=HandlerType.EVN_VIEW_HANDLER)]
	void AnBaiRequest(params object[] parameter)
	{
		// Same shape as DanhBaiRequest with event "ac", and the card must again be a boxed int.
		int cardValue= (int)parameter[0];
		JObject jo = new JObject();
		jo["evt"] = "ac";
		jo["C"] = cardValue;
		Logger.LogMessage("An bai ====   " + jo.ToString());
		GameControl.instance.cubeia.SendGameTransport(jo);
	}

	[HandleUIEvent(EventType=HandlerType.EVN_VIEW_HANDLER)]
	void SendBocBai(params object[] parameter)
	{
		JObject jo = new JObject();
		jo ["evt"] = "bc";
		Logger.LogMessage("Boc bai ====   " + jo.ToString());
		GameControl.instance.cubeia.SendGameTransport(jo);
	}

	[HandleUIEvent(EventType=HandlerType.EVN_VIEW_HANDLER)]
	void SendHaBai(params object[] parameter)
	{
		JObject jo1 = new JObject();
		// parameter[1] is read only when the type is 0, so other types may omit it. Example: type
		// 0 with one meld {4,5,6} sends {"evt":"hc","Arr":[[4,5,6]]}. Type 0 with an empty list,
		// or any other type, sends {"evt":"autod"} with no cards.
		int typeHaBai = (int)parameter[0];
		if (typeHaBai == 0) {
			List<int[]> cardArr = (List<int[]>)parameter[1];
			if (cardArr.Count > 0) {
				jo1 ["evt"] = "hc";
				JArray arr2 = JArray.FromObject (cardArr);
				jo1 ["Arr"] = arr2;
			} else {
				jo1 ["evt"] = "autod";
			}
		} else {
			jo1 ["evt"] = "autod";
		}
		Logger.LogMessage("Ha bai:   " + jo1.ToString());
		GameControl.instance.cubeia.SendGameTransport(jo1);
	}

	[HandleUIEvent(EventType=HandlerType.EVN_VIEW_HANDLER)]
	void SendGuiBaiTuDong(params object[] parameter)
	{
		// The loop only builds a log line of card names through MeldFinder.GetCardName; the
		// message sent does not depend on it.
		int[] cardValue= (int[])parameter[0];
		string abc = "Controller:  ";
		for (int i = 0; i < cardValue.Length; i++) {
			abc += MeldFinder.GetCardName (cardValue [i]) + ", ";
		}
		Logger.LogMessage (abc);
		JObject jo = new JObject ();
		// A non-empty array is sent as "gc1" with the values in Arr, so {7,8} gives
		// {"evt":"gc1","Arr":[7,8]}, while an empty array sends "autoa". Incoming lay-offs arrive
		// under "gc", not "gc1", and go to HandleGuiBai.
		if (cardValue.Length > 0) {
			jo ["evt"] = "gc1";
			JArray arr = JArray.FromObject (cardValue);
			jo ["Arr"] = arr;
		} else {
			jo ["evt"] = "autoa";
		}
		Logger.LogMessage("Gui bai:   " + jo.ToString());
		GameControl.instance.cubeia.SendGameTransport(jo);
	}

	[HandleUIEvent(EventType=HandlerType.EVN_VIEW_HANDLER)]
	void LeaveTableRequest(params object[] parameter)
	{
		// When disconnected, no leave is sent. The client reconnects to serverIp
		// on ConnectionPortPrimary, and the view is told to wait, so the leave must be requested again after
		// connecting.
		if (GameControl.instance.cubeia.IsConnected()) {
			// Uses the table id from GameConfig rather than one kept by this controller. The
			// answer comes back as a LeaveResponsePacket to LeaveTableListener.
			LeaveRequestPacket packet = new LeaveRequestPacket();
			packet.tableid = GameConfig.tableId;
			GameControl.instance.cubeia.SendPacket(packet); 
		} else {
			GameControl.instance.cubeia.Connect (GameConfig.serverIp, GameConfig.ConnectionPortPrimary);
			this.View.OnUpdateView("WaitConnectToLeaveTable", new object[]{});
		}
	}

	#endregion

	#region communication with game server

	IEnumerator LeaveTableListener(ProtocolObject data)
	{
		// All the work runs on the first step of the enumerator, before its single yield of null.
		LeaveResponsePacket packet = (LeaveResponsePacket)data;
		string tableid = packet.tableid.ToString();

        // Only an OK status reaches the view; any other status is dropped without a log. The
        // "LeaveTable" key here carries the table id, while HandlePlayerLeaveTable uses the same
        // key with a player name.
        if (packet.status == ResponseStatus.OK)
        {
            this.View.OnUpdateView("LeaveTable", new object[] { tableid });
        }
        yield return null;
    }

	//broadcast server
	IEnumerator DataLobbyListener(ProtocolObject data){
		com.cubeia.firebase.io.protocol.ServiceTransportPacket packet = (com.cubeia.firebase.io.protocol.ServiceTransportPacket)data;
		// The payload bytes are read as UTF-8 JSON. Malformed text makes JObject.Parse throw
		// inside the enumerator, and nothing here catches it.
		string str = System.Text.Encoding.UTF8.GetString(packet.servicedata);
		JObject jo = JObject.Parse (str);
		this.HandleDataListService (jo);
		yield return null;		
	}

	//private table server
    IEnumerator DataListener(ProtocolObject data)
    {
        com.cubeia.firebase.io.protocol.GameTransportPacket packet = (com.cubeia.firebase.io.protocol.GameTransportPacket)data;
        // Decodes like DataLobbyListener, but reads gamedata from a GameTransportPacket and
        // dispatches to HandleDataList.
        string str = System.Text.Encoding.UTF8.GetString(packet.gamedata);
        JObject jo = JObject.Parse(str);
		this.HandleDataList (jo);
        yield return null;
    }

	void HandleDataListService(JObject jo)
	{
		// A message without "evt" throws here. Events other than "ivp" and "uvip" are ignored
		// without a log.
		string evt = jo ["evt"].ToString ();
		switch (evt) {
		case "ivp":
			HanleInvite (jo);
			break;
		case "uvip":
			OnUpVip (jo);
			break;
		}
	}

    void HandleDataList(JObject jo)
    {
        // Every table message is logged in full before dispatch. "ctable" and "stable" share one
        // handler, and any unmatched event is passed to HandleDataListTaLa rather than dropped.
        string evt = jo["evt"].ToString();
		Logger.LogMessage (string.Empty + jo.ToString ());
        switch (evt)
        {
            case "0":
				HandleShowMessage (jo);
				break;
			case "ctable":
			case "stable":
				this.HandleVaoBan (jo);
				break;
			case "vtable":
				this.HandleVaoBanDangDanh (jo);
				break;
			case "ltable":
				this.HandlePlayerLeaveTable (jo);
				break;
			case "jtable":
				this.HandlePlayerJoinTable (jo);
				break;
			case "rtable":
				this.HandlePlayerReadyToPlay (jo);
				break;
			case "cctable":
				HandlePlayerChangeController (jo);
				break;
			case "finish":
				HandleFinishGameRound (jo);
				break;
			case "chattable":
				HandleChatInGame (jo);
				break;
			case "rjtable":
				HandleReconnect (jo);
				break;
			case "am":
				OnReceivedMoney (jo);
				break;
			case "setting":
				OnChangedBetTable (jo);
				break;
			default:
				HandleDataListTaLa (jo);
				break;
        }
    }

	void HandleShowMessage(JObject jo)
	{
		// Forwards the text of "data" unchanged under "ShowMessage".
		string data = jo ["data"].ToString();
		this.View.OnUpdateView("ShowMessage", new object[]{data});
	}

	void HandleReconnect(JObject jo)
	{
		// ToString followed by Parse accepts "data" either as a nested object or as a string
		// holding JSON. This parse sits outside the try, so a bad "data" escapes the handler.
		// Failures inside the try are logged, and because both view updates come last the view
		// then gets neither.
		JObject data = JObject.Parse(jo ["data"].ToString());
		Logger.LogMessage ("Reconnect " + jo);
		try {
			long Minbet = long.Parse(data["M"].ToString());
			int Id = int.Parse(data["Id"].ToString());
			JArray arrP = JArray.Parse(data["ArrP"].ToString());
			string Owner = data["CN"].ToString();
			int numCard = 0;
			// NumCard is optional and defaults to 0, while M, Id, ArrP and CN are required.
			if (data["NumCard"] != null) {
				numCard = int.Parse(data["NumCard"].ToString());
			}
			List<TableStateData> Players = new List<TableStateData>();
			for (int i = 0; i < arrP.Count; i++) {

				TableStateData player = new TableStateData ();

				player.Name = arrP[i]["N"].ToString();
				player.Avatar = arrP[i]["Av"].ToString();
				player.Money = long.Parse (arrP[i]["AG"].ToString ());
				player.Vip = int.Parse (arrP[i]["VIP"].ToString ());
				player.IsReady = bool.Parse (arrP[i]["isStart"].ToString ());
				// "Arr" holds hand cards and goes into Cards, "ArrD" holds discards and goes into
				// DiscardedCards, and "ArrH" holds one array per laid-down meld and goes into Melds.
				JArray CardOnHand = JArray.Parse (arrP [i] ["Arr"].ToString ());
				player.Cards = new int[CardOnHand.Count];
				for (int j = 0; j < CardOnHand.Count; j++) {
					player.Cards [j] = int.Parse (CardOnHand [j].ToString ());
				}
				player.IsMaster = false;
				JArray CardDanh = JArray.Parse (arrP [i] ["ArrD"].ToString ());
				player.DiscardedCards = new int[CardDanh.Count];
				for (int j = 0; j < CardDanh.Count; j++) {
					player.DiscardedCards [j] = int.Parse (CardDanh [j].ToString ());
				}
				JArray CardHa = JArray.Parse (arrP [i] ["ArrH"].ToString ());
				player.Melds = new int[CardHa.Count][];
				for (int j = 0; j < CardHa.Count; j++) {
					JArray ZZ = JArray.Parse (CardHa [j].ToString ());
					player.Melds [j] = new int[ZZ.Count];
					for (int k = 0; k < ZZ.Count; k++) {
						player.Melds [j] [k] = int.Parse (ZZ [k].ToString ());
					}
				}

				// The first entry of ArrP is taken as master; every other player keeps the false
				// set earlier.
				if (i == 0) {
					player.IsMaster = true;
				}
				Players.Add (player);
			}
			// SetInfoTable goes out before the player list, in the same order as the other
			// snapshot handlers.
			this.View.OnUpdateView ("SetInfoTable" , Id, Minbet);
			this.View.OnUpdateView ("HandleVaoBanReconnect" , Players, Owner, numCard);
		} catch (Exception err) {
			Logger.LogException (err);
		}
	}

	void OnReceivedMoney(JObject jo)
	{
		try{
			// N and M are both required. A missing key or a non-numeric M is caught and logged,
			// and the view is not updated.
			string name = jo ["N"].ToString ();
			long userMoney = long.Parse(jo ["M"].ToString ());
			this.View.OnUpdateView ("NhanTienTuSV" , name, userMoney);
		}catch(Exception err){
			Logger.LogException (err);
		}
	}

    void HandleVaoBan(JObject jo)
    {
        // Handles both "ctable" and "stable". Unlike the reconnect snapshot it reads FId for each
        // player, but no card arrays.
        JObject data = JObject.Parse(jo["data"].ToString());
        try
        {
            long Minbet = long.Parse(data["M"].ToString());
            int Id = int.Parse(data["Id"].ToString());
            JArray arrP = JArray.Parse(data["ArrP"].ToString());

            List<TableStateData> Players = new List<TableStateData>();

            for (int i = 0; i < arrP.Count; i++)
            {
                TableStateData player = new TableStateData();
                player.Name = arrP[i]["N"].ToString();
                player.Avatar = arrP[i]["Av"].ToString();
                player.FacebookId = arrP[i]["FId"].ToString();
                player.Money = long.Parse(arrP[i]["AG"].ToString());
                player.Vip = int.Parse(arrP[i]["VIP"].ToString());
                player.IsReady = bool.Parse(arrP[i]["isStart"].ToString());
                player.IsMaster = false;
                if (i == 0)
                {
                    player.IsMaster = true;
                }

                Players.Add(player);
            }

            // Removes players whose name matches a recorded leave, then clears the list so those
            // leaves apply to this one snapshot. Example: if ArrP lists A, B and C and "B" was
            // recorded, the view gets A and C. Masters are set before this filter, so removing the
            // first entry leaves the list without a master.
            if (playerLeaveTable.Count > 0)
            {
                for (int j = 0; j < playerLeaveTable.Count; j++)
                {
                    for (int k = 0; k < Players.Count; k++)
                    {
                        TableStateData leftPlayer = Players[k];
                        if (leftPlayer.Name.Equals(playerLeaveTable[j]))
                        {
                            Players.Remove(leftPlayer);
                        }
                    }
                }
                playerLeaveTable.Clear();
            }

            this.View.OnUpdateView("SetInfoTable", Id, Minbet);
            this.View.OnUpdateView("HandleVaoBanBinhThuong", Players);
        }
        catch (Exception err)
        {
            Logger.LogException(err);
        }
    }

	void HandleVaoBanDangDanh(JObject jo)
	{
		// For a table already in play, each player gets discards and melds but no hand cards. Like
		// HandleReconnect, this parse is outside the try.
		JObject data = JObject.Parse(jo["data"].ToString());
		Logger.LogMessage ("VaoBanDangDanh " + jo);
		try {
			long Minbet = long.Parse(data["M"].ToString());
			int Id = int.Parse(data["Id"].ToString());
			JArray arrP = JArray.Parse(data["ArrP"].ToString());

			List<TableStateData> Players = new List<TableStateData>();

			for (int i = 0; i < arrP.Count; i++)
			{
				TableStateData player = new TableStateData();
				player.Name = arrP[i]["N"].ToString();
				player.Avatar = arrP[i]["Av"].ToString();
				player.Money = long.Parse(arrP[i]["AG"].ToString());
				player.Vip = int.Parse(arrP[i]["VIP"].ToString());
				player.IsReady = bool.Parse(arrP[i]["isStart"].ToString());
				player.FacebookId = arrP[i]["FId"].ToString();
				player.IsMaster = false;
				JArray CardDanh = JArray.Parse (arrP [i] ["ArrD"].ToString ());
				player.DiscardedCards = new int[CardDanh.Count];
				for (int j = 0; j < CardDanh.Count; j++) {
					player.DiscardedCards [j] = int.Parse (CardDanh [j].ToString ());
				}
				JArray CardHa = JArray.Parse (arrP [i] ["ArrH"].ToString ());
				player.Melds = new int[CardHa.Count][];
				for (int j = 0; j < CardHa.Count; j++) {
					JArray ZZ = JArray.Parse (CardHa [j].ToString ());
					player.Melds [j] = new int[ZZ.Count];
					for (int k = 0; k < ZZ.Count; k++) {
						player.Melds [j] [k] = int.Parse (ZZ [k].ToString ());
					}
				}
				if (i == 0)
				{
					player.IsMaster = true;
				}

				Players.Add(player);
			}

			// With fewer than 4 entries, the local player is appended from stored prefs as a
			// waiting player. PrefsStore.Vip becomes its Vip, the same field OnUpVip sets to 1.
			// This runs before the leave filter, so a stale leave using the local name would
			// remove it too.
			if (Players.Count < 4) {
				TableStateData player = new TableStateData();
				player.Name = GameBootstrap.PrefsStore.PlayerName;
				player.Avatar = GameBootstrap.PrefsStore.AvatarId;
				player.Money = GameBootstrap.PrefsStore.ChipBalance;
				player.Vip = GameBootstrap.PrefsStore.Vip;
				player.IsReady = false;
				player.IsMaster = false;
				Players.Add (player);
			}

			if (playerLeaveTable.Count > 0) {
				for (int j = 0; j < playerLeaveTable.Count; j++) {
					for (int k = 0; k < Players.Count; k++) {
						TableStateData leftPlayer = Players [k];
						if (leftPlayer.Name.Equals (playerLeaveTable [j])) {
							Players.Remove (leftPlayer);
						}
					}
				}
				playerLeaveTable.Clear ();
			}

			this.View.OnUpdateView("SetInfoTable", Id, Minbet);
			this.View.OnUpdateView("HandleVaoBanDangDanh", Players);
		} catch (Exception err) {
			Logger.LogException (err);
		}
	}

	void HandlePlayerJoinTable(JObject jo)
	{
		// No try here, so a missing or malformed field throws out of the handler. A joining player
		// is never master.
		JObject data = JObject.Parse(jo["data"].ToString());
		TableStateData player = new TableStateData ();
		player.Name = data["N"].ToString();
		player.Avatar = data["Av"].ToString();
		player.FacebookId = data["FId"].ToString();
		player.Money = long.Parse(data["AG"].ToString());
		player.Vip = int.Parse(data["VIP"].ToString());
		player.IsReady = bool.Parse(data["isStart"].ToString());
		player.IsMaster = false;
		this.View.OnUpdateView("HandleNguoiChoiKhacVaoBan" , player);
	}

	void HandlePlayerChangeController(JObject jo)
	{
		string Name = jo ["Name"].ToString ();
		this.View.OnUpdateView ("HandleChuyenChuBan", Name);
	}

	void HandlePlayerReadyToPlay(JObject jo)
	{
		string Name = jo ["Name"].ToString ();
		this.View.OnUpdateView ("HandleNguoiChoiSanSang", Name);
	}

	void HandlePlayerLeaveTable(JObject jo)
	{
		// The name is recorded for the next snapshot and also sent at once, so that snapshot drops
		// the player even if it still lists them.
		string Name = jo ["Name"].ToString ();
		playerLeaveTable.Add (Name);
		this.View.OnUpdateView ("LeaveTable",Name);
	}

	void HandleChatInGame(JObject jo)
	{
		try{
			// A missing key makes the indexer return null and ToString throw. The empty catch
			// below then drops the whole chat message without logging.
			string Name = string.IsNullOrEmpty(jo ["Name"].ToString ())?string.Empty:jo ["Name"].ToString ();
			string NName = string.IsNullOrEmpty(jo ["NName"].ToString ())?string.Empty:jo ["NName"].ToString ();
			string Data = string.IsNullOrEmpty(jo ["Data"].ToString ())?string.Empty:jo ["Data"].ToString ();
			string ID = string.IsNullOrEmpty(jo ["T"].ToString()) ? string.Empty : jo ["T"].ToString();
			this.View.OnUpdateView ("HandleChatTrongGame", Name, NName, Data, ID);
		} catch (Exception) {

		}
	}

	void HandleDataListTaLa(JObject jo)
	{
        // Reached only for events HandleDataList did not match; unknown ones are logged and
        // otherwise ignored.
        string evt = jo["evt"].ToString();
        switch (evt)
        {
            case "lc":
			HandleChiaBai (jo);
			break;
            case "dc":
			HandlePlayerDanhBai (jo);
			break;
            case "bc":
			HandlePlayerBocBai (jo);
			break;
            case "ac":
			HandlePlayerAnBai (jo);
			break;
            case "cc":
			HandlePlayerChuyenBai (jo);
			break;
			case "hc":
			HandlePlayerHaBai (jo);
			break;
			case "gc":
            HandleGuiBai(jo);
			break;
			default:
			Logger.LogMessage ("Ta La Handler not using " + jo);
			break;
        }
	}
	void HandleChiaBai(JObject jo)
	{
		// Arr holds card values and NName a player name, and both go to the view in one update.
		JArray arr = JArray.Parse (jo ["Arr"].ToString ());
		int[] cardValue = new int[arr.Count];
		for (int i = 0; i < arr.Count; i++) {
			cardValue [i] = int.Parse (arr [i].ToString ());
		}
		string Name = jo ["NName"].ToString ();
		this.View.OnUpdateView ("HandleChiaBai", cardValue, Name);
	}

	void HandlePlayerDanhBai(JObject jo)
	{
		// N, NN, C and A are all required. C and A must parse as ints, or the exception escapes
		// because this handler has no try.
		string Name = jo ["N"].ToString ();
		string NName = jo ["NN"].ToString ();
		string cardValue = jo ["C"].ToString ();
		int Arr = int.Parse (jo ["A"].ToString ());
		int cardValueA = int.Parse (cardValue);
		this.View.OnUpdateView ("HandleDanhBai", Name, NName, cardValueA, Arr);
	}

	void HandlePlayerBocBai(JObject jo)
	{
		string Name = jo ["N"].ToString ();
		string cardValue = jo ["C"].ToString ();
		int cardValueA = int.Parse (cardValue);
		this.View.OnUpdateView ("HandleBocBai", Name, cardValueA);
	}

	void HandlePlayerAnBai(JObject jo)
	{
		string Name = jo ["N"].ToString ();
		string cardValue = jo ["C"].ToString ();
		int cardValueA = int.Parse (cardValue);
		this.View.OnUpdateView ("HandleAnBai", Name,cardValueA);
	}

	void HandlePlayerChuyenBai(JObject jo)
	{
		string Name = jo ["N"].ToString ();
		// Same fields as HandlePlayerDanhBai except A.
		string NName = jo ["NN"].ToString ();
		string cardValue = jo ["C"].ToString ();
		int cardValueA = int.Parse (cardValue);
		this.View.OnUpdateView ("HandleChuyenBai", Name, NName, cardValueA);
	}

	void HandlePlayerHaBai(JObject jo)
	{
		string Name = jo ["N"].ToString ();
		// Unlike the outgoing "hc", which sends one array per meld, this reads Arr as a flat list
		// of ints. A nested array would fail int.Parse.
		JArray arr = JArray.Parse (jo ["Arr"].ToString ());
		int[] cardValue = new int[arr.Count];
		for (int i = 0; i < arr.Count; i++) {
			cardValue [i] = int.Parse (arr [i].ToString ());
		}
		this.View.OnUpdateView ("HandleHaBai", Name, cardValue);
	}

	void HandleGuiBai(JObject jo)
	{
		Logger.LogMessage ("Gui bai: " + jo);
		// Sends one "HandleGuiBai" update per entry of Arr, each with the outer N and that entry's
		// own N, so an empty Arr updates nothing. Example:
		// [{"N":"p","Arr":[3]},{"N":"q","Arr":[9,10]}] gives two updates.
		string Name = jo ["N"].ToString ();
		JArray arr = JArray.Parse (jo ["Arr"].ToString ());
		for (int i = 0; i < arr.Count; i++) {
			string Name2 = arr [i] ["N"].ToString ();
			JArray arr2 = JArray.Parse (arr [i] ["Arr"].ToString ());
			int[] cardValue = new int[arr2.Count];
			for (int j = 0; j < arr2.Count; j++) {
				cardValue [j] = int.Parse (arr2 [j].ToString ());
			}
			this.View.OnUpdateView ("HandleGuiBai", Name, Name2, cardValue);
		}
	}

	/// <summary>
	/// Each entry of "data" becomes one result row: M goes into MoneyChange, AG into Money, the
	/// remaining cards into Cards and V into Priority.
	/// </summary>
	void HandleFinishGameRound(JObject jo)
	{
		Logger.LogMessage ("Ket Thuc Game " + jo.ToString());
		JArray data = JArray.Parse(jo ["data"].ToString());
		List<TableStateData> arrPlayer = new List<TableStateData> ();
		// isGalaxy becomes true if any row has V equal to 6 or 7, and the loop never resets it.
		// Example: V values 2, 7, 1 give true; 2, 3 give false.
		bool isGalaxy = false;
		for (int i = 0; i < data.Count; i++) {
			string Name = data [i] ["N"].ToString ();
			string GoldValue = data [i] ["M"].ToString ();
			string GoldA = data [i] ["AG"].ToString ();
			JArray cardOnhand = JArray.Parse (data [i] ["ArrCard"].ToString ());
			int value = int.Parse (data [i] ["V"].ToString ());
			if (value == 6 || value == 7) {
				isGalaxy = true;
			}
			int[] arrC = new int[cardOnhand.Count];
			for (int j = 0; j < cardOnhand.Count; j++) {
				arrC [j] = int.Parse (cardOnhand [j].ToString ());
			}
			TableStateData info = new TableStateData ();
			info.Name = Name;
			info.MoneyChange = long.Parse (GoldValue);
			info.Money = long.Parse (GoldA);
			info.Cards = arrC;
			info.Priority = value;

			arrPlayer.Add (info);
		}
		this.View.OnUpdateView ("KetThucGameRoiGameMoiThoi", arrPlayer, isGalaxy);
	}

	void HanleInvite(JObject jo) 
	{
		// With no "data" key the view is not updated. An empty array still sends an empty
		// UserSummary array.
		if (jo ["data"] != null) {
			JArray arr = JArray.Parse (jo ["data"].ToString ());
			UserSummary[] arrR = new UserSummary[arr.Count];
			for (int i = 0; i < arr.Count; i++) {
				JObject jo2 = JObject.Parse (arr [i].ToString ());
				arrR [i] = new UserSummary ();
				arrR [i].Id = int.Parse (jo2 ["Id"].ToString ());
				arrR [i].Name = jo2 ["N"].ToString ();
				arrR [i].Balance = long.Parse (jo2 ["AG"].ToString ());
				arrR [i].Vip = int.Parse (jo2 ["V"].ToString ());
			}
			this.View.OnUpdateView ("HandleInvite", arrR);
		}
	}

	void OnUpVip(JObject jo)
	{
		//update thong tin
		long phanThuongNhanDucVip = long.Parse(jo["AG"].ToString ());
		// The reward is added to the stored balance before the view is told, so a balance of 1000
		// with AG 500 leaves 1500. The view gets the reward, not the new total, under the same
		// "NhanTienTuSV" key that OnReceivedMoney uses.
		GameBootstrap.PrefsStore.ChipBalance += phanThuongNhanDucVip;
		GameBootstrap.PrefsStore.Vip = 1;
		this.View.OnUpdateView ("NhanTienTuSV", GameBootstrap.PrefsStore.PlayerName, phanThuongNhanDucVip);
        this.View.OnUpdateView("ShowUpVip");
    }

	void OnChangedBetTable(JObject jo)
	{
		// AG is parsed as well as M, so a missing or non-numeric AG throws before the view sees
		// the new bet. Only M is passed on.
		JObject data = JObject.Parse(jo["data"].ToString());
		long newMinBet = long.Parse (data ["M"].ToString ());
		long newAvailableMoney = long.Parse(data ["AG"].ToString());
		this.View.OnUpdateView ("ChangeBetTable" , newMinBet);
	}
	#endregion
}
