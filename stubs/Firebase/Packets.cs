// Stand-in for the packets of the Firebase/Styx packet library, written from their callers in
// src: each packet has the fields src uses and writes and reads them in the order declared.
using System.Collections.Generic;
using Styx;
using com.cubeia.firebase.io.protocol.Enums;

namespace com.cubeia.firebase.io.protocol
{
    // Creates an empty packet for a class id; null for an id it doesn't know.
    public class ProtocolObjectFactory
    {
        internal ProtocolObject Create(int classId)
        {
            switch (classId)
            {
                case 5: return new Param();
                case 7: return new PingPacket();
                case 10: return new LoginRequestPacket();
                case 11: return new LoginResponsePacket();
                case 12: return new LogoutPacket();
                case 14: return new ForcedLogoutPacket();
                case 30: return new JoinRequestPacket();
                case 31: return new JoinResponsePacket();
                case 36: return new LeaveRequestPacket();
                case 37: return new LeaveResponsePacket();
                case 40: return new CreateTableRequestPacket();
                case 62: return new NotifySeatedPacket();
                case 100: return new GameTransportPacket();
                case 101: return new ServiceTransportPacket();
            }
            return null;
        }
    }

    // A typed table parameter: type 0 = string, 1 = int.
    public class Param : ProtocolObject
    {
        public string key;
        public byte type;
        public byte[] value;

        internal Param()
        {
        }

        public Param(string key, byte type, byte[] value)
        {
            this.key = key;
            this.type = type;
            this.value = value;
        }

        public override int classId() { return 5; }

        internal override void Write(StyxWriter w)
        {
            w.String(key);
            w.Byte(type);
            w.Bytes(value);
        }

        internal override void Read(StyxReader r)
        {
            key = r.String();
            type = r.Byte();
            value = r.Bytes();
        }
    }

    public class PingPacket : ProtocolObject
    {
        public int id;

        public PingPacket()
        {
        }

        public PingPacket(int id)
        {
            this.id = id;
        }

        public override int classId() { return 7; }

        internal override void Write(StyxWriter w)
        {
            w.Int(id);
        }

        internal override void Read(StyxReader r)
        {
            id = r.Int();
        }
    }

    public class LoginRequestPacket : ProtocolObject
    {
        public string user;
        public string password;
        public int operatorid;

        public override int classId() { return 10; }

        internal override void Write(StyxWriter w)
        {
            w.String(user);
            w.String(password);
            w.Int(operatorid);
        }

        internal override void Read(StyxReader r)
        {
            user = r.String();
            password = r.String();
            operatorid = r.Int();
        }
    }

    public class LoginResponsePacket : ProtocolObject
    {
        public int pid;
        public ResponseStatus status;
        public int code;
        public string message;

        public override int classId() { return 11; }

        internal override void Write(StyxWriter w)
        {
            w.Int(pid);
            w.Byte((byte)status);
            w.Int(code);
            w.String(message);
        }

        internal override void Read(StyxReader r)
        {
            pid = r.Int();
            status = (ResponseStatus)r.Byte();
            code = r.Int();
            message = r.String();
        }
    }

    // Sent by the client only; its body is empty.
    public class LogoutPacket : ProtocolObject
    {
        public override int classId() { return 12; }

        internal override void Write(StyxWriter w)
        {
        }

        internal override void Read(StyxReader r)
        {
        }
    }

    // Sent to the client, whose receive loop stops on an empty body: so it carries a code and a
    // message, which the client doesn't read.
    public class ForcedLogoutPacket : ProtocolObject
    {
        public int code;
        public string message;

        public override int classId() { return 14; }

        internal override void Write(StyxWriter w)
        {
            w.Int(code);
            w.String(message);
        }

        internal override void Read(StyxReader r)
        {
            code = r.Int();
            message = r.String();
        }
    }

    public class JoinRequestPacket : ProtocolObject
    {
        public int tableid;
        public byte seat;

        public override int classId() { return 30; }

        internal override void Write(StyxWriter w)
        {
            w.Int(tableid);
            w.Byte(seat);
        }

        internal override void Read(StyxReader r)
        {
            tableid = r.Int();
            seat = r.Byte();
        }
    }

    public class JoinResponsePacket : ProtocolObject
    {
        public int tableid;
        public JoinResponseStatus status;

        public override int classId() { return 31; }

        internal override void Write(StyxWriter w)
        {
            w.Int(tableid);
            w.Byte((byte)status);
        }

        internal override void Read(StyxReader r)
        {
            tableid = r.Int();
            status = (JoinResponseStatus)r.Byte();
        }
    }

    public class LeaveRequestPacket : ProtocolObject
    {
        public int tableid;

        public override int classId() { return 36; }

        internal override void Write(StyxWriter w)
        {
            w.Int(tableid);
        }

        internal override void Read(StyxReader r)
        {
            tableid = r.Int();
        }
    }

    public class LeaveResponsePacket : ProtocolObject
    {
        public int tableid;
        public ResponseStatus status;

        public override int classId() { return 37; }

        internal override void Write(StyxWriter w)
        {
            w.Int(tableid);
            w.Byte((byte)status);
        }

        internal override void Read(StyxReader r)
        {
            tableid = r.Int();
            status = (ResponseStatus)r.Byte();
        }
    }

    public class CreateTableRequestPacket : ProtocolObject
    {
        public int seq;
        public int gameid;
        public byte seats;
        public List<Param> parameters = new List<Param>();

        public override int classId() { return 40; }

        internal override void Write(StyxWriter w)
        {
            w.Int(seq);
            w.Int(gameid);
            w.Byte(seats);
            w.Int(parameters.Count);
            foreach (Param p in parameters)
            {
                p.Write(w);
            }
        }

        internal override void Read(StyxReader r)
        {
            seq = r.Int();
            gameid = r.Int();
            seats = r.Byte();
            int count = r.Int();
            parameters = new List<Param>();
            for (int i = 0; i < count; i++)
            {
                Param p = new Param();
                p.Read(r);
                parameters.Add(p);
            }
        }
    }

    public class NotifySeatedPacket : ProtocolObject
    {
        public int tableid;
        public byte seat;

        public override int classId() { return 62; }

        internal override void Write(StyxWriter w)
        {
            w.Int(tableid);
            w.Byte(seat);
        }

        internal override void Read(StyxReader r)
        {
            tableid = r.Int();
            seat = r.Byte();
        }
    }

    // In-table JSON (UTF-8) in gamedata.
    public class GameTransportPacket : ProtocolObject
    {
        public int tableid;
        public int pid;
        public byte[] gamedata;

        public override int classId() { return 100; }

        internal override void Write(StyxWriter w)
        {
            w.Int(tableid);
            w.Int(pid);
            w.Bytes(gamedata);
        }

        internal override void Read(StyxReader r)
        {
            tableid = r.Int();
            pid = r.Int();
            gamedata = r.Bytes();
        }
    }

    // Lobby and account JSON (UTF-8) in servicedata.
    public class ServiceTransportPacket : ProtocolObject
    {
        public int pid;
        public int seq;
        public string service;
        public byte idtype;
        public byte[] servicedata;

        public override int classId() { return 101; }

        internal override void Write(StyxWriter w)
        {
            w.Int(pid);
            w.Int(seq);
            w.String(service);
            w.Byte(idtype);
            w.Bytes(servicedata);
        }

        internal override void Read(StyxReader r)
        {
            pid = r.Int();
            seq = r.Int();
            service = r.String();
            idtype = r.Byte();
            servicedata = r.Bytes();
        }
    }
}
