/*
 * Connects a card-table screen to the game server. UI events become small JSON commands keyed by
 * "evt" and are sent over either the game or the service transport. Incoming packets are decoded
 * from UTF-8 JSON and dispatched on their "evt" value to handlers, which turn them into
 * View.OnUpdateView calls made of a string key and arguments. StartController registers the packet
 * listeners on the shared cubeia connection, so it must run before any traffic is handled. Game
 * packets go through ProcessGameEvent and, for names it does not match, through ProcessTableEvent,
 * while service packets go through ProcessServiceEvent. The only state this class keeps between
 * packets is leaveTableList, which player-left events fill and which table snapshots or a
 * successful leave empty.
 */
using System.Collections;
using com.cubeia.firebase.io.protocol;
using Enums = com.cubeia.firebase.io.protocol.Enums;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Text;
using System;
using Styx;
using Us.Mobile.CoreBase;
using Us.Mobile.CoreBase.Controller;

public class GameTableController : BaseAppController {
	public GameTableController (Interface.IView IView) : base (IView) {
	}
	
	/// <summary>
	/// Runs the base start first, then wires three cubeia listeners: the snapshot listener is bound
	/// to HandleServiceTransport, the create-table listener to HandleGameTransport and the table
	/// listener to HandleLeaveResponse.
	/// </summary>
	public override void StartController() {
		base.StartController();

		Listener.DataListener daSerViceTrans = new Listener.DataListener(HandleServiceTransport);
		GameControl.instance.cubeia.SetSnapshotListener(daSerViceTrans);
		//handle các gói tin gửi trực tiếp tới game service
		Listener.DataListener dGameTrans = new Listener.DataListener(HandleGameTransport);
		GameControl.instance.cubeia.SetCreateTableListener(dGameTrans);

		Listener.DataListener dLeaveT = new Listener.DataListener(HandleLeaveResponse);
		GameControl.instance.cubeia.SetTableListener(dLeaveT);
	}

	/// <summary>
	/// Asks the service for a VIP upgrade, with vip fixed at 1. The reply comes back as service
	/// event uvip and is applied by HandleUpVip. The data arguments are ignored.
	/// </summary>
	[HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
	private void UpVipRequest (params object[] data) {
		JObject _object = new JObject ();
		_object ["evt"] = "uvip";
		_object ["vip"] = 1;
		GameControl.instance.cubeia.SendServiceTransport (_object);
		Logger.LogMessage("UP VIP: " + _object, null);
	}

	/// <summary>
	/// Sends rtable with no other fields. Readiness notices for players arrive back as game event
	/// rtable and go to HandlePlayerReady.
	/// </summary>
	[HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
	private void SanSangRequest (params object[] data) {
		JObject _object = new JObject();
		_object ["evt"] = "rtable";
		GameControl.instance.cubeia.SendGameTransport (_object);
	}

	/// <summary>
	/// Sends the bare sgame command on the game transport, with no other fields.
	/// </summary>
	[HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
	private void BatDauRequest (params object[] data) {
		JObject _object = new JObject();
		_object ["evt"] = "sgame";
		GameControl.instance.cubeia.SendGameTransport (_object);
	}


	/// <summary>
	/// Expects data[0] to be an int[] of card codes; any other type throws InvalidCastException.
	/// The array is sent in order under Arr with evt fsc, and fsc notices for players come back
	/// through HandleArrangeDone.
	/// </summary>
	[HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
	private void SoBaiRequest (params object[] data) {
		int[] cards = (int[])data[0];


		JObject _object = new JObject();
		_object ["evt"] = "fsc";
		JArray jarraycards = JArray.FromObject(cards);
		_object ["Arr"] = jarraycards;
		GameControl.instance.cubeia.SendGameTransport (_object);
	}

	/// <summary>
	/// Sends ufsc without a card list. The matching game event ufsc is passed to the view by
	/// HandleRearrange.
	/// </summary>
	[HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
	private void XepLaiRequest (params object[] data) {
		JObject _object = new JObject();
		_object ["evt"] = "ufsc";
		GameControl.instance.cubeia.SendGameTransport (_object);
	}

	/// <summary>
	/// Two requests share the evt name jackpot. This one goes on the game transport with no fields,
	/// and game-side replies named jackpot are routed by ProcessTableEvent to HandleJackpotStatus.
	/// </summary>
	[HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
	private void JackpotRequest (params object[] data) {
		JObject _object = new JObject();
		_object ["evt"] = "jackpot";
		GameControl.instance.cubeia.SendGameTransport (_object);
	}

	/// <summary>
	/// The service-side jackpot request carries D set to 0. Service replies named jackpot reach
	/// HandleJackpotMoney, which reads the pool value G.
	/// </summary>
	[HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
	private void JackpotMoneyRequest (params object[] data) {
		JObject _object = new JObject();
		_object ["evt"] = "jackpot";
		_object ["D"] = 0;
		GameControl.instance.cubeia.SendServiceTransport (_object);
	}

	/// <summary>
	/// T is sent as the string "0", not as a number, and AG carries the current
	/// GameConfig.tableBet. The list comes back as service event ivp and is handled by
	/// HandleInviteList.
	/// </summary>
	[HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
	private void InviteRequest (params object[] data) {
		JObject _object = new JObject();
		_object ["evt"] = "ivp";
		_object ["T"] = "0";
		_object ["AG"] = GameConfig.tableBet;
		GameControl.instance.cubeia.SendServiceTransport (_object);
	}

	/// <summary>
	/// When connected, sends a LeaveRequestPacket for GameConfig.tableId, and the answer is handled
	/// by HandleLeaveResponse. Otherwise it starts a reconnect and tells the view
	/// WaitConnectToLeaveTable; this call itself sends no leave packet on that path.
	/// </summary>
	[HandleUIEvent(EventType = HandlerType.EVN_VIEW_HANDLER)]
	private void LeaveTableRequest (params object[] data) {
		if (GameControl.instance.cubeia.IsConnected ()) {
			LeaveRequestPacket _object = new LeaveRequestPacket ();
			_object.tableid = GameConfig.tableId;
			GameControl.instance.cubeia.SendPacket (_object);
		} else {
			// ConnectionPortPrimary is passed through unchanged alongside the server address.
			GameControl.instance.cubeia.Connect (GameConfig.serverIp, GameConfig.ConnectionPortPrimary);
			View.OnUpdateView ("WaitConnectToLeaveTable");
		}
	}


	/// <summary>
	/// The iterator body runs only when the caller advances the enumerator. On the first MoveNext
	/// it decodes gamedata as UTF-8 JSON and dispatches it, so a cast, parse or handler exception
	/// surfaces from that MoveNext.
	/// </summary>
	IEnumerator HandleGameTransport (ProtocolObject lcPacket) {
		GameTransportPacket GameTransPacket = (GameTransportPacket)lcPacket;
		string _str = Encoding.UTF8.GetString (GameTransPacket.gamedata);
		JObject _obj = JObject.Parse (_str);

		ProcessGameEvent (_obj);
		yield return null;
	}

	/// <summary>
	/// Follows the same decode-and-dispatch pattern as HandleGameTransport, but reads servicedata
	/// and uses the service event switch.
	/// </summary>
	IEnumerator HandleServiceTransport (ProtocolObject lcPacket) {
		ServiceTransportPacket ServiceTransPacket = (ServiceTransportPacket)lcPacket;
		string _str = Encoding.UTF8.GetString (ServiceTransPacket.servicedata);
		JObject _obj = JObject.Parse (_str);

		ProcessServiceEvent (_obj);
		yield return null;
	}

	/*************************************************************************/
	/// <summary>
	/// ///////////////////////////Service Transport/////////////////////////////////
	/// </summary>
	/// <param name="_obj">Object.</param>
	private void ProcessServiceEvent(JObject _obj)  
	{
		// A packet without evt makes the indexer return null and ToString throw, so such a packet
		// is neither logged nor dispatched.
		string evt = _obj ["evt"].ToString ();
		Logger.LogMessage ( "all " + _obj.ToString (), null);
		switch (evt) {
		case "ivp":
			HandleInviteList (_obj);
			break;
		case "uvip":
			HandleUpVip (_obj);
			break;
		case "jackpot":
			HandleJackpotMoney(_obj);
			break;
		// Unknown service events are only logged.
		default:
			Logger.LogMessage ("service chưa xử lý " + _obj.ToString (), null);
			break;
		}
	}
	/// <summary>
	/// ///////////////////////////Game Transport/////////////////////////////////
	/// </summary>
	/// <param name="_obj">Object.</param>
	private void ProcessGameEvent(JObject _obj)
	{
		// Names not matched here, such as lc, fsc and jackpot, fall through to ProcessTableEvent,
		// which reads evt again.
		string evt = _obj ["evt"].ToString ();
		switch (evt) {
		case "0":
			HandleServerMessage(_obj);
			break;
		// ctable and stable carry the same snapshot layout and are handled identically.
		case "ctable": 
		case "stable":
			HandleEnterTable(_obj);
			break;
		case "vtable":
			HandleViewTable(_obj);
			break;
		case "ltable":
			HandlePlayerLeft(_obj);
			break;
		case "jtable":
			HandlePlayerJoined(_obj);
			break;
		case "rtable":
			HandlePlayerReady(_obj);
			break;
		case "cctable":
			HandleHostChanged(_obj);
			break;
		case "finish":   
			HandleGameFinish(_obj);
			break;
		case "chattable": 				//Chat trong game
			HandleTableChat(_obj);
			break;
		case "rjtable": 					//Reconnect
			HandleReconnectTable(_obj);
			break;
		case "am":
			HandleReceiveMoney(_obj);
			break;
		case "setting":
			HandleTableSetting(_obj);
			break;
		default:
			ProcessTableEvent(_obj);
			break;
		}
	}
	/**************************
		service 0 message
	***************************/
	private void HandleServerMessage(JObject _obj)
	{
		string message = _obj ["data"].ToString ();
		View.OnUpdateView ("ShowMessage", message);
	}

	private void HandleReconnectTable (JObject _obj) {
		// data may be a JSON string or an embedded object, because ToString yields parseable JSON
		// text for both. This parse sits outside the try, so a bad data field escapes to
		// HandleGameTransport.
		JObject tableData = JObject.Parse (_obj ["data"].ToString ());
		Logger.LogMessage("Reconnect " + tableData, null);

		try {
			long betMoney = long.Parse (tableData ["M"].ToString ());
			int idQuyen = int.Parse (tableData ["Id"].ToString ());

			JArray players = JArray.Parse (tableData ["ArrP"].ToString ());  // list thong tin cua nguoi choi

			List<TableStateData> users = new List<TableStateData> ();
			for (int j = 0; j < players.Count; j++)
			{
				TableStateData user = new TableStateData ();

				user.Name = players [j] ["N"].ToString ();
				user.Avatar = players [j] ["Av"].ToString ();

				user.Money = long.Parse (players [j] ["AG"].ToString ());
				user.Vip = int.Parse (players [j] ["VIP"].ToString ());
				user.IsReady = bool.Parse (players [j] ["isStart"].ToString ());
				// A is inverted: IsSynced is true when A is false.
				user.IsSynced = !bool.Parse (players[j]["A"].ToString());

				// Reconnect entries also carry the player's cards in Arr, parsed as one int per
				// element.
				JArray x = JArray.Parse (players [j] ["Arr"].ToString ());

				user.Cards = new int[x.Count];

				for (int i = 0; i < x.Count; i++) {
					user.Cards [i] = int.Parse (x [i].ToString ());
				}

				user.IsMaster = false;
				// Server order decides the host: the first entry in ArrP is marked master and all
				// the others are not.
				if (j == 0) {
					user.IsMaster = true;
				}
				users.Add (user);
			}
			// Table info is sent before the player list. If any field fails to parse, the catch
			// skips both updates and only logs the error.
			View.OnUpdateView ("SetInfoTable", idQuyen, betMoney);

			View.OnUpdateView ("HandleVaoBanReconnect", users);
		} catch (Exception e) {
			Logger.LogException (e, null);
		}

	}

	private void HandleReceiveMoney (JObject _obj) {
		
		try {
			string name = _obj ["N"].ToString ();
			// A missing or non-numeric N or M is logged, and nothing is shown.
			long cash = long.Parse (_obj ["M"].ToString ());

			View.OnUpdateView ("NhanTienTuSV", name, cash);

		} catch (Exception e) {
			Logger.LogException (e, null);
		}

	}


	/// <summary>
	/// Builds the seated list from a ctable or stable snapshot. Unlike the reconnect path, it reads
	/// FId and skips cards and the A flag.
	/// </summary>
	private void HandleEnterTable(JObject _obj) {
		JObject tableData = JObject.Parse (_obj ["data"].ToString ());

		try {
			long betMoney = long.Parse (tableData ["M"].ToString ());
			int idQuyen = int.Parse (tableData ["Id"].ToString ());

			JArray players = JArray.Parse (tableData ["ArrP"].ToString ());  // list thong tin cua nguoi choi

			List<TableStateData> users = new List<TableStateData> ();
			for (int j = 0; j < players.Count; j++)
			{
				TableStateData user = new TableStateData ();

				user.Name = players [j] ["N"].ToString ();
				user.Avatar = players [j] ["Av"].ToString ();
				user.FacebookId = players [j] ["FId"].ToString ();

				user.Money = long.Parse (players [j] ["AG"].ToString ());
				user.Vip = int.Parse (players [j] ["VIP"].ToString ());
				user.IsReady = bool.Parse (players [j] ["isStart"].ToString ());

				user.IsMaster = false;
				if (j == 0) {
					user.IsMaster = true;
				}
				users.Add (user);
			}
			// Names collected by HandlePlayerLeft since the last snapshot are removed from this
			// list, so a player reported as gone is not drawn again. The collection is then
			// emptied.
			if (leaveTableList.Count > 0) {
				for (int i = 0; i < leaveTableList.Count; i++) {
					for (int j = 0; j < users.Count; j++) {
						TableStateData data = users [j];
						if (data.Name.Equals (leaveTableList [i])) {
							users.Remove (data);
						}
					}
				}
				leaveTableList.Clear ();
			}
			View.OnUpdateView ("SetInfoTable", idQuyen, betMoney);
			View.OnUpdateView ("HandleVaoBanBinhThuong", users);
		} catch (Exception e) {
			Logger.LogException (e, null);
		}
	}

	/// <summary>
	/// Parses the same fields as HandleEnterTable, but the local player may be appended, and the
	/// result goes to HandleVaoBanDangDanh.
	/// </summary>
	private void HandleViewTable (JObject _obj) {
		JObject tableData = JObject.Parse (_obj ["data"].ToString ());
		try {

			long betMoney = long.Parse (tableData ["M"].ToString ());		//tiền cược;
			int idQuyen = int.Parse (tableData ["Id"].ToString ());

			JArray players = JArray.Parse (tableData ["ArrP"].ToString ());  // list thong tin cua nguoi choi

			List<TableStateData> users = new List<TableStateData> ();
			for (int j = 0; j < players.Count; j++)
			{
				TableStateData user = new TableStateData ();

				user.Name = players [j] ["N"].ToString ();
				user.Avatar = players [j] ["Av"].ToString ();

				user.Money = long.Parse (players [j] ["AG"].ToString ());
				user.Vip = int.Parse (players [j] ["VIP"].ToString ());
				user.IsReady = bool.Parse (players [j] ["isStart"].ToString ());
				user.FacebookId = players [j] ["FId"].ToString ();

				user.IsMaster = false;
				if (j == 0) {
					user.IsMaster = true;
				}
				users.Add (user);
			}
			// With fewer than four server entries, the local player is appended from PrefsStore as
			// not ready and not host. For example, two listed players give three entries, with the
			// local one last. FacebookId stays unset for that entry, and the leave filter below
			// still removes it if its name was recorded.
			if (users.Count < 4) {
				TableStateData user = new TableStateData ();
				user.Name = GameBootstrap.PrefsStore.PlayerName;
				user.Avatar = GameBootstrap.PrefsStore.AvatarId;
				user.Money = GameBootstrap.PrefsStore.ChipBalance;
				user.Vip = GameBootstrap.PrefsStore.Vip;
				user.IsReady = false;
				user.IsMaster = false;
				users.Add (user);
			}
			if (leaveTableList.Count > 0) {
				for (int i = 0; i < leaveTableList.Count; i++) {
					for (int j = 0; j < users.Count; j++) {
						TableStateData data = users [j];
						if (data.Name.Equals (leaveTableList [i])) {
							users.Remove (data);
						}
					}
				}
				leaveTableList.Clear ();
			}
			View.OnUpdateView ("SetInfoTable", idQuyen, betMoney);
			View.OnUpdateView ("HandleVaoBanDangDanh", users);
		} catch(Exception e) {
			Logger.LogException (e, null);
		}
	}

	/// <summary>
	/// Reads one player with the same fields as a snapshot entry. There is no try here, so a
	/// malformed join escapes to HandleGameTransport. A joining player is never marked host.
	/// </summary>
	private void HandlePlayerJoined (JObject _obj) {
		JObject tableData = JObject.Parse (_obj ["data"].ToString ());

		TableStateData user = new TableStateData ();

		user.Name = tableData ["N"].ToString ();
		user.Avatar = tableData ["Av"].ToString ();
		user.FacebookId = tableData ["FId"].ToString ();

		user.Money = long.Parse (tableData ["AG"].ToString ());
		user.Vip = int.Parse (tableData ["VIP"].ToString ());
		user.IsReady = bool.Parse (tableData ["isStart"].ToString ());

		user.IsMaster = false;

		View.OnUpdateView ("HandleNguoiChoiKhacVaoBan", user);
	}
	private void HandlePlayerReady (JObject _obj)  
	{
		string user = _obj ["Name"].ToString ();
		View.OnUpdateView ("HandleNguoiChoiSanSang", user);
	}
	private void HandleHostChanged (JObject _obj) 
	{
		string user = _obj ["Name"].ToString ();
		View.OnUpdateView ("HandleChuyenChuBan", user);
	}




	/**************************
		Game Transport 
	***************************/
	private void ProcessTableEvent (JObject _obj)
	{
		// Second-level dispatch on the same evt. dc and cc are accepted and ignored, and unknown
		// names are dropped without logging.
		switch (_obj ["evt"].ToString ())
		{
		case "lc":
			HandleDealCards (_obj);
			break;
		case "dc":
			break;
		case "cc":
			break;
		case "fsc":
			HandleArrangeDone (_obj);
			break;
		case "ufsc":
			HandleRearrange (_obj);
			break;
		case "jackpot":  //////////Mở , tắt hũ 
			HandleJackpotStatus (_obj);
			break;
		case "jackpotG":          //gui tien hu
			HandleJackpotGift (_obj);
			break;
		case "jackpotwin":
			Logger.LogMessage ("jackpot win:   " + _obj.ToString (), null);
			HandleJackpotWin (_obj);
			break;
		default:
			break;
		}
	}
	/**************************
		Gui danh sach Fb 
	***************************/
	private void HandleInviteList (JObject _obj)  
	{
		// Each invite entry reads the VIP level from V, not from the VIP key used in table
		// snapshots. The result array keeps server order.
		JArray data = JArray.Parse (_obj ["data"].ToString ());
		UserSummary[] listUser = new UserSummary[data.Count];

		for (int i = 0; i < data.Count; ++i) {
			JObject user = JObject.Parse (data [i].ToString ());
			listUser [i] = new UserSummary ();
			listUser [i].Id = int.Parse (user ["Id"].ToString ());
			listUser [i].Name = user ["N"].ToString ();
			listUser [i].Balance = long.Parse (user ["AG"].ToString ());
			listUser [i].Vip = int.Parse (user ["V"].ToString ());
		}

		View.OnUpdateView ("HandleInvite", listUser);
	}
	/**************************
		Chia bai 
	***************************/
	private void HandleDealCards (JObject _obj)  
	{
		// data holds the dealt card codes, and T is an integer passed through unchanged alongside
		// them.
		JArray arrCard = JArray.Parse (_obj ["data"].ToString ());
		int[] cards = new int[arrCard.Count];
		for (int i = 0; i < arrCard.Count; ++i) {
			cards [i] = int.Parse (arrCard [i].ToString ());
		}
		int time = int.Parse (_obj ["T"].ToString ());

		View.OnUpdateView ("HandleChiaBai", cards, time);
	}
	/**************************
		Xep Xong
	***************************/
	private void HandleArrangeDone (JObject _obj)  
	{
		string name = _obj ["Name"].ToString ();
		View.OnUpdateView ("HandleXepXong", name);
	}
	private void HandleRearrange (JObject _obj)  
	{
		string name = _obj ["Name"].ToString ();
		View.OnUpdateView ("HandleXepLai", name);
	}

	/// <summary>
	/// Bo luot
	/// </summary>
	private void HandleSkipTurn (JObject _obj)  
	{
		// N and NN are forwarded to HandleBoLuot as two separate names.
		string name = _obj ["N"].ToString ();
		string nname = _obj ["NN"].ToString ();
		View.OnUpdateView ("HandleBoLuot", name ,nname);
	}
	/**************************
		Ket thuc van
	***************************/
	private void HandleGameFinish (JObject _obj)  
	{
		try {
		// A parse failure in any entry drops the whole result and only logs it, since the view
		// call comes after the loop.
		JArray objArr = JArray.Parse (_obj ["data"].ToString ());
			Logger.LogMessage ("===========Ket thuc: " + objArr, null);
		List<TableStateData> list = new List<TableStateData> ();
		int length = objArr.Count;
		int congCountFinish = 0;

		int bomCount = 0;
		for (int i = 0; i < length; ++i) {
			JArray arrCardTemp = JArray.Parse (objArr [i] ["ArrCard"].ToString());
			int[] cards = new int[arrCardTemp.Count];
			for (int j = 0; j < arrCardTemp.Count; ++j) {
				cards [j] = int.Parse (arrCardTemp [j].ToString ());
			}

			TableStateData user = new TableStateData ();
			user.Name = objArr [i] ["N"].ToString ();
			// M is this round's change, and AG is the resulting balance.
			user.MoneyChange = long.Parse (objArr [i] ["M"].ToString ());
			user.Money = long.Parse (objArr [i] ["AG"].ToString ());
			user.Cards = cards;
			user.IsBinhLung = bool.Parse (objArr [i] ["BL"].ToString ());
			user.SpecialHandType = int.Parse (objArr [i] ["MB"].ToString ());
			// BL entries and nonzero MB entries are counted for the two table-wide flags passed to
			// the view.
			if (user.IsBinhLung) {
				congCountFinish += 1;
			}
			if (user.SpecialHandType != 0) {
				bomCount += 1;
			}
				
			int so1 = int.Parse(objArr [i] ["hesochi1"].ToString());
			int so2 = int.Parse(objArr [i] ["hesochi2"].ToString());
			int so3 = int.Parse(objArr [i] ["hesochi3"].ToString());
			// hesochi1..3 and bonuschi1..3 are stored as three-element arrays, in chi order 1 to
			// 3.
			user.ChiFactors = new int[3]{so1, so2, so3};
			int bo1 = int.Parse(objArr [i] ["bonuschi1"].ToString());
			int bo2 = int.Parse(objArr [i] ["bonuschi2"].ToString());
			int bo3 = int.Parse(objArr [i] ["bonuschi3"].ToString());
			user.ChiBonuses = new int[3]{ bo1, bo2, bo3 };
				
			var arrWin = JArray.Parse (objArr [i] ["ArrWin"].ToString ());
			// IsSapLang needs at least four result entries and at least three ArrWin items. With
			// three entries, it is never set.
			if (length >= 4 && arrWin.Count >= 3) {
				user.IsSapLang = true;
			}
			for (int j = 0; j < arrWin.Count; ++j) {
				SpecialHandEntry pack;
				pack = new SpecialHandEntry ();
				pack.Name = arrWin [j] ["Name"].ToString ();
				pack.ScoreEarn = int.Parse (arrWin [j] ["Score"].ToString ());
				user.SpecialHands.Add (pack);
			}
			list.Add (user);
		}

		// Each flag is true when all entries but at most one qualify. For example, with four
		// entries, three BL players give 3 >= 3, which is true. With one entry, length-1 is 0, so
		// both flags are true even when the counts are zero.
		View.OnUpdateView ("KetThucGameRoiGameMoiThoi", list, congCountFinish >= (length-1), bomCount >= (length-1));
		} catch (Exception e) {
			Logger.LogException (e, null);
		}
	}

	/// <summary>
	/// Holds the names reported by ltable until the next enter or view snapshot, or a successful
	/// leave response, clears them.
	/// </summary>
	private List<string> leaveTableList = new List<string>();
	private void HandlePlayerLeft (JObject _obj)  
	{
		string name = _obj ["Name"].ToString ();
		// The name is queued before the view update, so a snapshot that arrives afterwards still
		// filters it out.
		leaveTableList.Add (name);
		View.OnUpdateView ("LeaveTable", name);
	}
	private void HandleTableChat (JObject _obj) {
		try {
		// A missing key makes ToString throw on null, and the empty catch then drops the whole
		// chat line without logging it.
		string name = string.IsNullOrEmpty (_obj ["Name"].ToString ()) ? string.Empty : _obj ["Name"].ToString ();
		string nname = string.IsNullOrEmpty (_obj ["NName"].ToString ()) ? string.Empty : _obj ["NName"].ToString ();
		string contentMessage = string.IsNullOrEmpty (_obj ["Data"].ToString ()) ? string.Empty : _obj ["Data"].ToString ();
		string time = string.IsNullOrEmpty (_obj ["T"].ToString ()) ? string.Empty : _obj ["T"].ToString ();
		View.OnUpdateView ("HandleChatTrongGame", name, nname,contentMessage, time);

		} catch (Exception) {
		}
	}


	private void HandleUpVip (JObject _obj) {
		// The bonus AG is added to the cached chip balance, and Vip is set to 1, before the three
		// view updates are made.
		long bonus = long.Parse (_obj ["AG"].ToString());
		GameBootstrap.PrefsStore.ChipBalance += bonus;
		GameBootstrap.PrefsStore.Vip = 1;
		View.OnUpdateView ("NhanTienTuSV", GameBootstrap.PrefsStore.PlayerName, bonus);
		View.OnUpdateView ("ShowMessage", GameBootstrap.Localization.Translate ("popup_msg_up_vip"));
		View.OnUpdateView ("ShowUpVip");
	}

	private void HandleTableSetting (JObject _obj) {
		JObject data = JObject.Parse (_obj ["data"].ToString ());
		// data is parsed the same way as in the table snapshots; the new bet M is sent to the view
		// as ChangeBetTable.
		long betvalue = long.Parse (data["M"].ToString ());
		long curmoney = long.Parse (data["AG"].ToString ());
		View.OnUpdateView ("ChangeBetTable", betvalue);
	}

	private void HandleJackpotStatus (JObject _obj) {
		// bool.Parse accepts only true or false, in any letter case, and throws on anything else.
		bool onoff = bool.Parse (_obj ["Status"].ToString ()); // trang thai hu
		View.OnUpdateView ("JackpotOnOff", onoff);
	}

	private void HandleJackpotMoney (JObject _obj) {
		long gift = long.Parse (_obj ["G"].ToString ());  //thay doi gia tri hu
		View.OnUpdateView ("UpdateMoneyJackpot", gift);
	}


	private void HandleJackpotWin (JObject _obj) {
		string name = _obj ["N"].ToString ();  //no hu
		long gift = long.Parse (_obj ["M"].ToString ());  //hu nhan
		View.OnUpdateView ("JackpotWin", name ,gift);
	}

	private void HandleJackpotGift (JObject _obj) {
		Logger.LogMessage ("JackpotG " + _obj.ToString (), null);
		long jackpot = long.Parse (_obj ["G"].ToString ());
		View.OnUpdateView ("JackpotG",jackpot);
	}

	/// <summary>
	/// Only an OK status has an effect: queued leave names are cleared, and LeaveTable is sent with
	/// the table id as text. HandlePlayerLeft uses the same view key with a player name. Any other
	/// status is ignored.
	/// </summary>
	IEnumerator HandleLeaveResponse (ProtocolObject lcPacket) {
		LeaveResponsePacket leavePacket = (LeaveResponsePacket)lcPacket;
		string leaveID = leavePacket.tableid.ToString ();
		if (leavePacket.status == Enums.ResponseStatus.OK) {
			leaveTableList.Clear ();
			View.OnUpdateView ("LeaveTable", leaveID);
		}
		yield return null;
	}
}
