/*
 * Keeps one TCP connection to a game server: Connect blocks until the async connect finishes, then
 * starts a chain of pool-thread reads that splits the stream into packets with a 5-byte header.
 * Each whole packet is unpacked by the serializer into a concurrent queue, and ProcessEvents,
 * called repeatedly from the game loop, removes at most one packet per call and routes it to the
 * GameControl singleton by class id. Sends are synchronous and go out only while the socket
 * reports connected; service and game transports carry JSON text as bytes. Pausing stops dequeuing
 * but not receiving.
 */
using System;
using System.Net.Sockets;
using UnityEngine;
using Styx;
using com.cubeia.firebase.io.protocol;
using UnityEngine.SceneManagement;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Collections;
using Newtonsoft.Json.Linq;
using Listener;
using Spine;
using StyxTest;
using System.Threading;
using Newtonsoft.Json;
using Spine.Unity;

public class GameSocketClient
{
	public readonly int ClientId;
	public Socket ActiveSocket;
	/// <summary>
	/// Signalled by asyncConnect when the connect attempt ends, successful or not, and waited on in
	/// Connect.
	/// </summary>
	private ManualResetEvent allDone;
	private StyxSerializer serializer;
	/// <summary>
	/// Filled by the receive thread and drained by ProcessEvents; ClearQueue discards whatever has
	/// not been processed yet.
	/// </summary>
	private volatile ConcurrentQueue<ProtocolObject> queue;
	private volatile bool _isPause = false;
	private volatile bool isConnecting = false;
	public DataListener ConnectionListener;
	public DataListener DisconnectListener;
	public DataListener ErrorListener;
	public DataListener LoginListener;
	public DataListener LogoutListener;
	public DataListener JoinListener;
	public DataListener LeaveListener;
	public DataListener PingListener;
	public DataListener SnapshotListener;
	public DataListener CreateTableListener;
	public DataListener TableListener;
	public DataListener GameListener;
	public DataListener ForcedLogoutListener;
	public readonly string DefaultCode = "123456";
	/// <summary>
	/// The socket made here is not connected, so IsConnected is false and Connect takes its first
	/// branch on the first call.
	/// </summary>
	public GameSocketClient ()
	{
		allDone = new ManualResetEvent (false);
		queue = new ConcurrentQueue<ProtocolObject> ();
		ActiveSocket = new Socket (AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		serializer = new StyxSerializer (new ProtocolObjectFactory ());

		_isPause = false;
		isConnecting = false;
	
	}

	public void Connect (string host, int port)
	{
		if (!ActiveSocket.Connected) {
			LogoutPacket packet = new LogoutPacket ();
			SendPacket (packet);	
			// A fresh socket is made for every attempt, because a socket that was disconnected
			// with reuse off cannot be connected again.
			ActiveSocket = new Socket (AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			allDone.Reset ();
			isConnecting = true;
			ActiveSocket.BeginConnect (host, port, asyncConnect, ActiveSocket);
			// Blocks the calling thread until asyncConnect sets the event; it is reset just above
			// so a signal from an earlier attempt cannot let this wait through early.
			allDone.WaitOne ();
			StyxPacketInfo headerPacketInfo = new StyxPacketInfo ();
			headerPacketInfo.socket = ActiveSocket;
			// Starts the read chain in header mode: asyncReceive keeps re-arming itself until the
			// connection ends.
			ActiveSocket.BeginReceive (headerPacketInfo.headerBuffer, 0, 5, SocketFlags.None, asyncReceive, headerPacketInfo);

			// The login request is sent only when neither the lobby nor the login scene is loaded.
			if (!SceneManager.GetSceneByName ("lobby").isLoaded) {
				if (!SceneManager.GetSceneByName ("login").isLoaded) {
					GameControl.instance.SendLoginRequest();
				}
			}
		} else {
			// Disconnects, then calls itself again; that call takes the first branch once the
			// socket no longer reports connected.
			Disconnect ();
			Connect (host, port);
		}
	}
	public bool IsConnected(){
		return ActiveSocket.Connected;
	}
	public bool IsConnecting(){
		return isConnecting;
	}
	public void ProcessEvents ()
	{
		try {
			// The receive thread adds packets while this thread takes them, so the queue is a
			// concurrent one.
			ProtocolObject o;
			// Handles at most one packet per call, so a backlog drains over several frames; class
			// ids not listed below are dequeued and dropped.
			if (!_isPause && queue.TryDequeue (out o)) {
                switch(o.classId())
                {
                    case 7:
                        GameControl.instance.HandlePing(o);
                        break;
                    case 11:
                        GameControl.instance.RouteProtocolToScenes(o);
                        break;

                    case 101:
                        GameControl.instance.HandleServiceTransport(o);
                        break;

                    case 31:
                        GameControl.instance.HandleJoinResponse(o);
                        break;

                    case 100:
                        GameControl.instance.HandleGameTransport(o);
                        break;
                            
                    case 62:
                        GameControl.instance.HandleTableTransport(o);
                        break;

                    case 37:
                        GameControl.instance.HandleSceneTransport(o);
                        break;

                    case 14:
                        GameControl.instance.HandleForcedLogout(o);
                        break;
                }
                
			}
		} catch (InvalidOperationException)
		{
			Debug.Log ("******************************************");
			Debug.Log ("catched System.InvalidOperationException in processEvents");
		}
	}


	public void ClearQueue ()
	{
		queue.Clear ();
	}


	/// <summary>
	/// Received packets keep being queued while paused and are handled after ResumeProcessing.
	/// </summary>
	public void PauseProcessing ()
	{
		_isPause = true;
	}

	public void ResumeProcessing ()
	{
		_isPause = false;
	}
	public void SetConnectionListener(DataListener listener)
	{
		ConnectionListener = listener;
	}
	public void SetDisconnectListener(DataListener listener)
	{
		DisconnectListener = listener;
	}
	public void SetErrorListener(DataListener listener)
	{
		LoginListener = listener;
	}
	public void SetLoginListener(DataListener listener)
	{
		ErrorListener = listener;
	}
	public void SetLogoutListener(DataListener listener)
	{
		LogoutListener = listener;
	}
	public void SetJoinListener(DataListener listener)
	{
		JoinListener = listener;
	}
	public void SetLeaveListener(DataListener listener)
	{
		LeaveListener = listener;
	}
	public void SetPingListener(DataListener listener)
	{   	
		PingListener = listener;
	}
	public void SetSnapshotListener(DataListener listener)
	{
		SnapshotListener = listener;
	}
	public void SetCreateTableListener(DataListener listener)
	{
		CreateTableListener = listener;
	}
	public void SetTableListener(DataListener listener)
	{
		TableListener = listener;
	}
	public void SetGameListener(DataListener listener)
	{
		GameListener = listener;
	}
	public void SetForcedLogoutListener(DataListener listener)
	{
		ForcedLogoutListener = listener;
	}

	public void SendPacket (ProtocolObject packet)
	{
		// The packet is serialized before the connection check, so serializer errors surface to
		// the caller, while socket errors are only logged.
		byte[] data = this.serializer.pack (packet);
		
		try {
			if (this.ActiveSocket != null && this.ActiveSocket.Connected) {
                this.ActiveSocket.Send(data, 0, data.Length, SocketFlags.None);
			} else {
				Debug.Log ("socket not sent");
			}
		} catch (SocketException e) {
			Debug.LogException (e);
		}
	}


	private void asyncConnect (IAsyncResult ar)
	{
		Socket currentSocket = (Socket)ar.AsyncState;
		// Connect waits for this before it starts reading, so the socket must be connected (or
		// the attempt over) first. A refused connect is logged: it runs on a pool thread.
		try {
			currentSocket.EndConnect (ar);
		} catch (Exception e) {
			Debug.LogException (e);
		} finally {
			isConnecting = false;
			allDone.Set ();
		}
	}

	public bool SendServiceTransport (JObject i)
	{
		try
		{
			ServiceTransportPacket pk = new ServiceTransportPacket();
			// idtype, pid, seq and the service name are fixed; only the JSON payload changes
			// between calls.
			pk.idtype = 1;
			pk.pid = 11111;
			pk.seq = 1;
			pk.service = "com.athena.services.api.ServiceContract";
            pk.servicedata = UrlBuilder.ConvertStringToBytes(i.ToString());
            SendPacket(pk);
            // True only means no exception reached this method; SendPacket logs and swallows
            // socket failures and unsent packets.
            return true;
		}catch(Exception e)
		{
			Debug.LogException(e);
		}
		return false;
	}


	public void SendGameTransport (JObject map)
	{
		try
		{
			GameTransportPacket pk = new GameTransportPacket();
			// Game data is addressed with the stored user id and the current table id.
			pk.pid = GameBootstrap.PrefsStore.UserId;
			pk.tableid = GameConfig.tableId;
			byte[] bytearray = UrlBuilder.ConvertStringToBytes(map.ToString());
			pk.gamedata = bytearray;
			SendPacket(pk);
		}catch(Exception e){
			Debug.LogException(e);
		}

	}

	private void asyncReceive (IAsyncResult ar)
	{
		StyxPacketInfo packetInfo = ((StyxPacketInfo)ar.AsyncState);
		Socket s = packetInfo.socket;
		int bytesReceived;
		// A closed or reset connection ends the reading here; it runs on a pool thread.
		try {
			bytesReceived = s.EndReceive (ar);
		} catch (Exception e) {
			Debug.Log ("connection closed: " + e.Message);
			return;
		}
		
		// Zero bytes means the peer closed the connection; no new read is started, so the chain
		// ends.
		if (bytesReceived > 0) {
			if (packetInfo.state == StyxPacketInfo.STATE.RECEIVING_HEAD) {
				// Until the 5 header bytes are in, bytesLeft counts those read; readHeader then sets it.
				packetInfo.bytesLeft += bytesReceived;
				if (packetInfo.bytesLeft < 5) {
					// If 3 of the 5 header bytes have arrived, this asks for the remaining 2 at
					// offset 3 of the header buffer.
					s.BeginReceive (packetInfo.headerBuffer, packetInfo.bytesLeft, 5 - packetInfo.bytesLeft, SocketFlags.None, asyncReceive, packetInfo);
					return;
				}
				packetInfo.readHeader ();
				packetInfo.state = StyxPacketInfo.STATE.RECEIVING_PACKET;
				// The body is read into packetBuffer after the first 5 positions, so the buffer
				// passed to unpack spans the whole packet length.
				s.BeginReceive (packetInfo.packetBuffer, 5, packetInfo.packetLength - 5, SocketFlags.None, asyncReceive, packetInfo);
			} else {
				// From here bytesLeft counts body bytes still due.
				packetInfo.bytesLeft -= bytesReceived;
				if (packetInfo.bytesLeft == 0) {
					packetRecieved (packetInfo.packetBuffer);
					// A new info object per packet starts again in header mode with zeroed
					// counters.
					StyxPacketInfo headerPacketInfo = new StyxPacketInfo ();
					headerPacketInfo.socket = s;
					s.BeginReceive (headerPacketInfo.headerBuffer, 0, 5, SocketFlags.None, asyncReceive, headerPacketInfo);
				} else {
					// Resumes where the last read stopped: with packetLength 105 and 100 bytes
					// due, 60 arriving leaves 40, requested at offset 65.
					s.BeginReceive (packetInfo.packetBuffer, packetInfo.packetLength - packetInfo.bytesLeft, packetInfo.bytesLeft, SocketFlags.None, asyncReceive, packetInfo);
				}
			}
		}
	}

	private void packetRecieved (byte[] packetData)
	{
		// Runs on a pool thread, so the packet is only queued here and handled later by
		// ProcessEvents.
		ProtocolObject o = serializer.unpack (packetData);
		queue.Enqueue (o);
	}

	public void HandleJoinResponse (JoinResponsePacket spacket)
	{
	}

	private void doHandleObjectWithClassId (PingPacket spacket)
	{
		// Answers a ping by sending back a ping with the same id.
		int id = spacket.id;
		SendPacket(new PingPacket(id));
	}

	public void Disconnect ()
	{
		Logger.LogMessage ("cubeia disconnect");
		if (ActiveSocket.Connected) {
			// Passing false means this socket cannot be reused; Connect builds a new one.
			ActiveSocket.Disconnect (false);
		}
	}


	public void CloseSocket ()
	{
		if (ActiveSocket.Connected) {
			ActiveSocket.Disconnect (false);
		}
		Logger.LogMessage ("Close Socket");
		// Close runs even when the socket was never connected.
		ActiveSocket.Close ();
	}

	public void SendUagEvent()
	{
		JObject json = new JObject();
		// Sends {"evt":"uag"} through the service transport.
		json["evt"] = "uag";
		SendServiceTransport(json);
	}

	public void SendTableAction (int guiId, int accountId, List<Param> input = null)
	{
	}

	public void Tick ()
	{
	}
}
