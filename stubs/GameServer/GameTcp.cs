// The TCP side of the stand-in server: the Firebase/Styx packets of stubs/Firebase, answered at
// the packet level (login, logout, ping, join, leave, create table) and, for the JSON inside the
// transport packets, by "evt" from the scenario file.
//
// Scenario format (a JSON object):
//   "login": { "pid": int,
//              "wrong_passwords": { password: { "code": int, "message": text } },
//              "register": { "status": "OK"|"FAILED", "code": int, "message": text } }
//      A LoginRequest whose user JSON has "Reg" gets the register answer; one whose password is
//      listed gets status FAILED with that code and message; any other gets OK with the pid.
//   "events": { key: [ message, ... ] }
//      key: "service:EVT" or "game:EVT" (JSON on that channel), else a bare "EVT" (either
//      channel); or a packet name: "LoginRequest", "Logout", "Ping", "JoinRequest",
//      "LeaveRequest", "CreateTableRequest", sent after that packet's own answer. A key may start
//      with a game id ("8005:game:dc"): it is used for a client whose game that is (the login's
//      gameid, then the last selectG's, or the game of the table it created) before the key
//      without it. A JSON request with a "T" field (its kind, e.g. "15" T=7) is answered first by
//      the entry for that kind, "service:15 T=7" (or "15 T=7"), then by the evt's.
//      message: { "channel": "service", "json": {...} } | { "channel": "game", "json": {...} }
//             | { "channel": "join", "status": "OK"|"FAILED", "tableid": int }   (JoinResponse)
//             | { "channel": "seated", "tableid": int, "seat": int }           (NotifySeated)
//      A message may have "wait": seconds to let pass before it is sent (a hand dealt a moment
//      after the player sits down).
//      In any string of a message, "{{NAME}}" is replaced by the request's field NAME (a JSON
//      request's top-level field; for packets tableid, seat, gameid, seats and the create-table
//      params), else by the login's field (the user JSON's fields, e.g. Username, and pid). A
//      string that is only "{{NAME}}" takes the field's value with its JSON type.
// Requests with no entry are printed and ignored.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Styx;
using com.cubeia.firebase.io.protocol;
using com.cubeia.firebase.io.protocol.Enums;

namespace StandIn
{
    internal class GameTcp
    {
        private const string Service = "com.athena.services.api.ServiceContract";

        private readonly int port;
        private readonly JObject scenario;
        private readonly StyxSerializer serializer = new StyxSerializer(new ProtocolObjectFactory());
        private readonly List<Client> clients = new List<Client>();
        private int clientCount;
        private int lastTableId = 100;

        private class Client
        {
            public int number;
            public NetworkStream stream;
            public JObject login = new JObject();
            public int tableid;
            // The client's game: the one it logged in for, then the one it selected last (selectG)
            // or created a table of.
            public string gameid;
        }

        private readonly string host;

        public GameTcp(string host, int port, JObject scenario)
        {
            this.host = host;
            this.port = port;
            this.scenario = scenario;
        }

        public void Start()
        {
            TcpListener listener = new TcpListener(IPAddress.Parse(host), port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient tcp = listener.AcceptTcpClient();
                    tcp.NoDelay = true;
                    Client client = new Client { number = Interlocked.Increment(ref clientCount), stream = tcp.GetStream() };
                    lock (clients)
                    {
                        clients.Add(client);
                    }
                    new Thread(() => Run(client, tcp)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        // A typed line: "service {json}", "game {json}" or a bare JSON line (service).
        public void Push(string line)
        {
            line = line.Trim();
            bool game = false;
            if (line.StartsWith("game "))
            {
                game = true;
                line = line.Substring(5);
            }
            else if (line.StartsWith("service "))
            {
                line = line.Substring(8);
            }
            if (line.Length == 0)
            {
                return;
            }
            JObject json;
            try
            {
                json = JObject.Parse(line);
            }
            catch (JsonException e)
            {
                Console.WriteLine("not a JSON object: " + e.Message);
                return;
            }
            List<Client> all;
            lock (clients)
            {
                all = new List<Client>(clients);
            }
            if (all.Count == 0)
            {
                Console.WriteLine("no client connected");
            }
            foreach (Client client in all)
            {
                SendJson(client, game, json);
            }
        }

        private void Run(Client client, TcpClient tcp)
        {
            Log(client, "connected");
            try
            {
                while (true)
                {
                    byte[] header = new byte[5];
                    if (!ReadFully(client.stream, header, 0, 5))
                    {
                        break;
                    }
                    int length = (header[0] << 24) | (header[1] << 16) | (header[2] << 8) | header[3];
                    if (length < 5 || length > 16 * 1024 * 1024)
                    {
                        Log(client, "bad frame length " + length);
                        break;
                    }
                    byte[] frame = new byte[length];
                    Array.Copy(header, frame, 5);
                    if (!ReadFully(client.stream, frame, 5, length - 5))
                    {
                        break;
                    }
                    Handle(client, serializer.unpack(frame));
                }
            }
            catch (Exception e)
            {
                Log(client, "error " + e.Message);
            }
            lock (clients)
            {
                clients.Remove(client);
            }
            tcp.Close();
            Log(client, "closed");
        }

        private static bool ReadFully(Stream stream, byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int n = stream.Read(buffer, offset, count);
                if (n <= 0)
                {
                    return false;
                }
                offset += n;
                count -= n;
            }
            return true;
        }

        private void Handle(Client client, ProtocolObject packet)
        {
            Log(client, "<- " + Describe(packet));
            JObject fields = new JObject();
            string name = Name(packet);
            if (packet is LoginRequestPacket)
            {
                LoginRequestPacket login = (LoginRequestPacket)packet;
                AnswerLogin(client, login);
            }
            else if (packet is PingPacket)
            {
                // The server sends no pings of its own, so this is not an echo: answer it.
                Send(client, new PingPacket(((PingPacket)packet).id));
            }
            else if (packet is JoinRequestPacket)
            {
                JoinRequestPacket join = (JoinRequestPacket)packet;
                fields["tableid"] = join.tableid;
                fields["seat"] = join.seat;
                client.tableid = join.tableid;
                Send(client, new JoinResponsePacket { tableid = join.tableid, status = JoinResponseStatus.OK });
            }
            else if (packet is LeaveRequestPacket)
            {
                LeaveRequestPacket leave = (LeaveRequestPacket)packet;
                fields["tableid"] = leave.tableid;
                Send(client, new LeaveResponsePacket { tableid = leave.tableid, status = ResponseStatus.OK });
            }
            else if (packet is CreateTableRequestPacket)
            {
                CreateTableRequestPacket create = (CreateTableRequestPacket)packet;
                int tableid = Interlocked.Increment(ref lastTableId);
                fields["tableid"] = tableid;
                fields["gameid"] = create.gameid;
                client.gameid = create.gameid.ToString();
                fields["seats"] = create.seats;
                foreach (Param p in create.parameters)
                {
                    fields[p.key] = ParamValue(p);
                }
                client.tableid = tableid;
                Send(client, new JoinResponsePacket { tableid = tableid, status = JoinResponseStatus.OK });
            }
            else if (packet is ServiceTransportPacket || packet is GameTransportPacket)
            {
                bool game = packet is GameTransportPacket;
                byte[] data = game ? ((GameTransportPacket)packet).gamedata : ((ServiceTransportPacket)packet).servicedata;
                JObject json;
                try
                {
                    json = JObject.Parse(Encoding.UTF8.GetString(data));
                }
                catch (JsonException)
                {
                    return;
                }
                string evt = json["evt"] == null ? string.Empty : json["evt"].ToString();
                if (evt == "selectG" && json["gameid"] != null)
                {
                    client.gameid = json["gameid"].ToString();
                }
                string channel = game ? "game:" : "service:";
                string action = json["T"] == null ? evt : evt + " T=" + json["T"];
                string key = Key(client, channel + action, action, channel + evt, evt);
                if (key == null)
                {
                    Log(client, "   no scenario entry for evt " + evt);
                    return;
                }
                Reply(client, key, json);
                return;
            }
            string packetKey = Key(client, name);
            if (packetKey != null)
            {
                Reply(client, packetKey, fields);
            }
        }

        // The first key the scenario has: each one for the client's game ("8005:game:dc"), then as
        // it is.
        private string Key(Client client, params string[] keys)
        {
            foreach (string key in keys)
            {
                if (client.gameid != null && Events(client.gameid + ":" + key) != null)
                {
                    return client.gameid + ":" + key;
                }
            }
            foreach (string key in keys)
            {
                if (Events(key) != null)
                {
                    return key;
                }
            }
            return null;
        }

        private void AnswerLogin(Client client, LoginRequestPacket request)
        {
            JObject user;
            try
            {
                user = JObject.Parse(request.user ?? string.Empty);
            }
            catch (JsonException)
            {
                user = new JObject();
            }
            JObject login = (JObject)scenario["login"] ?? new JObject();
            if (user["gameid"] != null)
            {
                client.gameid = user["gameid"].ToString();
            }
            LoginResponsePacket response = new LoginResponsePacket { status = ResponseStatus.OK, message = string.Empty };
            JToken wrong = login["wrong_passwords"] == null ? null : login["wrong_passwords"][request.password ?? string.Empty];
            if (user["Reg"] != null)
            {
                JToken register = login["register"] ?? new JObject();
                response.status = (string)register["status"] == "FAILED" ? ResponseStatus.FAILED : ResponseStatus.OK;
                response.code = (int?)register["code"] ?? 0;
                response.message = (string)register["message"] ?? string.Empty;
                // A new account is logged in at once: the client selects its game next.
                if (response.status == ResponseStatus.OK)
                {
                    client.login = user;
                }
            }
            else if (wrong != null)
            {
                response.status = ResponseStatus.FAILED;
                response.code = (int?)wrong["code"] ?? 0;
                response.message = (string)wrong["message"] ?? string.Empty;
            }
            else
            {
                response.pid = (int?)login["pid"] ?? 1;
                user["pid"] = response.pid;
                client.login = user;
            }
            Send(client, response);
        }

        private JArray Events(string key)
        {
            JObject events = (JObject)scenario["events"];
            return events == null ? null : events[key] as JArray;
        }

        private void Reply(Client client, string key, JObject request)
        {
            foreach (JToken entry in Events(key))
            {
                JToken message = Fill(entry.DeepClone(), request, client.login);
                string channel = (string)message["channel"] ?? "service";
                if (message["wait"] != null)
                {
                    Thread.Sleep((int)((double)message["wait"] * 1000));
                }
                if (channel == "service" || channel == "game")
                {
                    SendJson(client, channel == "game", (JObject)message["json"]);
                }
                else if (channel == "join")
                {
                    client.tableid = (int)message["tableid"];
                    JoinResponseStatus status = (string)message["status"] == "FAILED" ? JoinResponseStatus.FAILED : JoinResponseStatus.OK;
                    Send(client, new JoinResponsePacket { tableid = client.tableid, status = status });
                }
                else if (channel == "seated")
                {
                    Send(client, new NotifySeatedPacket { tableid = (int)message["tableid"], seat = (byte)(int)message["seat"] });
                }
                else
                {
                    Log(client, "   unknown channel " + channel);
                }
            }
        }

        // Replaces {{NAME}} in the strings of a message by the request's field, else the login's.
        private static JToken Fill(JToken token, JObject request, JObject login)
        {
            if (token is JObject || token is JArray)
            {
                foreach (JToken child in new List<JToken>(token.Children()))
                {
                    JToken value = child is JProperty ? ((JProperty)child).Value : child;
                    JToken filled = Fill(value, request, login);
                    if (filled != value)
                    {
                        value.Replace(filled);
                    }
                }
                return token;
            }
            if (token.Type != JTokenType.String)
            {
                return token;
            }
            string text = (string)token;
            Match whole = Regex.Match(text, @"^\{\{(\w+)\}\}$");
            if (whole.Success && Lookup(whole.Groups[1].Value, request, login) != null)
            {
                return Lookup(whole.Groups[1].Value, request, login).DeepClone();
            }
            string replaced = Regex.Replace(text, @"\{\{(\w+)\}\}", m =>
            {
                JToken value = Lookup(m.Groups[1].Value, request, login);
                return value == null ? m.Value : value.ToString();
            });
            return replaced == text ? token : new JValue(replaced);
        }

        private static JToken Lookup(string name, JObject request, JObject login)
        {
            return request[name] ?? login[name];
        }

        // A create-table param: type 1 is a 4-byte big-endian int, anything else UTF-8 text.
        private static JToken ParamValue(Param p)
        {
            byte[] v = p.value ?? new byte[0];
            if (p.type == 1 && v.Length == 4)
            {
                return (v[0] << 24) | (v[1] << 16) | (v[2] << 8) | v[3];
            }
            return Encoding.UTF8.GetString(v);
        }

        private void SendJson(Client client, bool game, JObject json)
        {
            byte[] data = Encoding.UTF8.GetBytes(json.ToString(Formatting.None));
            int pid = (int?)client.login["pid"] ?? 0;
            if (game)
            {
                Send(client, new GameTransportPacket { tableid = client.tableid, pid = pid, gamedata = data });
            }
            else
            {
                Send(client, new ServiceTransportPacket { pid = pid, seq = 0, service = Service, idtype = 1, servicedata = data });
            }
        }

        // Each frame goes out in one write.
        private void Send(Client client, ProtocolObject packet)
        {
            byte[] frame = serializer.pack(packet);
            try
            {
                lock (client)
                {
                    client.stream.Write(frame, 0, frame.Length);
                }
                Log(client, "-> " + Describe(packet));
            }
            catch (Exception e)
            {
                Log(client, "send failed: " + e.Message);
            }
        }

        private static string Name(ProtocolObject packet)
        {
            string name = packet.GetType().Name;
            return name.EndsWith("Packet") ? name.Substring(0, name.Length - 6) : name;
        }

        private static string Describe(ProtocolObject packet)
        {
            if (packet is ServiceTransportPacket)
            {
                return "service " + Compact(((ServiceTransportPacket)packet).servicedata);
            }
            if (packet is GameTransportPacket)
            {
                GameTransportPacket g = (GameTransportPacket)packet;
                return "game tableid=" + g.tableid + " " + Compact(g.gamedata);
            }
            if (packet is LoginRequestPacket)
            {
                LoginRequestPacket l = (LoginRequestPacket)packet;
                return "LoginRequest user=" + Compact(Encoding.UTF8.GetBytes(l.user ?? string.Empty)) + " password=" + l.password + " operatorid=" + l.operatorid;
            }
            if (packet is LoginResponsePacket)
            {
                LoginResponsePacket l = (LoginResponsePacket)packet;
                return "LoginResponse status=" + l.status + " pid=" + l.pid + " code=" + l.code + " message=" + l.message;
            }
            if (packet is PingPacket)
            {
                return "Ping id=" + ((PingPacket)packet).id;
            }
            if (packet is JoinRequestPacket)
            {
                JoinRequestPacket j = (JoinRequestPacket)packet;
                return "JoinRequest tableid=" + j.tableid + " seat=" + j.seat;
            }
            if (packet is JoinResponsePacket)
            {
                JoinResponsePacket j = (JoinResponsePacket)packet;
                return "JoinResponse tableid=" + j.tableid + " status=" + j.status;
            }
            if (packet is LeaveRequestPacket)
            {
                return "LeaveRequest tableid=" + ((LeaveRequestPacket)packet).tableid;
            }
            if (packet is LeaveResponsePacket)
            {
                LeaveResponsePacket l = (LeaveResponsePacket)packet;
                return "LeaveResponse tableid=" + l.tableid + " status=" + l.status;
            }
            if (packet is NotifySeatedPacket)
            {
                NotifySeatedPacket n = (NotifySeatedPacket)packet;
                return "NotifySeated tableid=" + n.tableid + " seat=" + n.seat;
            }
            if (packet is CreateTableRequestPacket)
            {
                CreateTableRequestPacket c = (CreateTableRequestPacket)packet;
                StringBuilder text = new StringBuilder("CreateTableRequest gameid=" + c.gameid + " seats=" + c.seats + " seq=" + c.seq);
                foreach (Param p in c.parameters)
                {
                    text.Append(" " + p.key + "=" + ParamValue(p));
                }
                return text.ToString();
            }
            return Name(packet) + " (class " + packet.classId() + ")";
        }

        // JSON on one line; anything else as it is.
        private static string Compact(byte[] data)
        {
            string text = Encoding.UTF8.GetString(data ?? new byte[0]);
            try
            {
                return JToken.Parse(text).ToString(Formatting.None);
            }
            catch (JsonException)
            {
                return text.Replace("\n", " ");
            }
        }

        private static void Log(Client client, string text)
        {
            Console.WriteLine("[c" + client.number + "] " + text);
        }
    }
}
