// Stand-in for the Styx part of the Firebase/Styx packet library, written from its callers
// (src/GameSocketClient.cs). A frame is [int32 big-endian total length][byte class id][body];
// each packet writes and reads its own body.
using System;
using System.IO;
using System.Text;
using com.cubeia.firebase.io.protocol;

namespace Styx
{
    public abstract class ProtocolObject
    {
        public abstract int classId();

        internal abstract void Write(StyxWriter w);

        internal abstract void Read(StyxReader r);
    }

    public class StyxSerializer
    {
        private readonly ProtocolObjectFactory factory;

        public StyxSerializer(ProtocolObjectFactory factory)
        {
            this.factory = factory;
        }

        public byte[] pack(ProtocolObject packet)
        {
            StyxWriter body = new StyxWriter();
            packet.Write(body);
            byte[] payload = body.ToArray();
            byte[] frame = new byte[payload.Length + 5];
            StyxWriter.PutInt(frame, 0, frame.Length);
            frame[4] = (byte)packet.classId();
            Array.Copy(payload, 0, frame, 5, payload.Length);
            return frame;
        }

        // Takes the whole frame, header included. An unknown class id gives a packet that no
        // caller handles (its body is skipped), so the client's receive loop keeps going.
        public ProtocolObject unpack(byte[] wholeFrame)
        {
            int classId = wholeFrame[4];
            ProtocolObject packet = factory.Create(classId);
            if (packet == null)
            {
                return new UnknownPacket(classId);
            }
            packet.Read(new StyxReader(wholeFrame, 5));
            return packet;
        }
    }

    // What unpack gives for a class id the factory doesn't know.
    internal class UnknownPacket : ProtocolObject
    {
        private readonly int id;

        public UnknownPacket(int id)
        {
            this.id = id;
        }

        public override int classId()
        {
            return id;
        }

        internal override void Write(StyxWriter w)
        {
        }

        internal override void Read(StyxReader r)
        {
        }
    }

    // Big-endian ints, int32-length-prefixed UTF-8 strings and byte arrays.
    internal class StyxWriter
    {
        private readonly MemoryStream stream = new MemoryStream();

        public void Byte(byte v)
        {
            stream.WriteByte(v);
        }

        public void Int(int v)
        {
            byte[] b = new byte[4];
            PutInt(b, 0, v);
            stream.Write(b, 0, 4);
        }

        public void Bytes(byte[] v)
        {
            if (v == null)
            {
                v = new byte[0];
            }
            Int(v.Length);
            stream.Write(v, 0, v.Length);
        }

        public void String(string v)
        {
            Bytes(Encoding.UTF8.GetBytes(v ?? string.Empty));
        }

        public byte[] ToArray()
        {
            return stream.ToArray();
        }

        public static void PutInt(byte[] b, int offset, int v)
        {
            b[offset] = (byte)(v >> 24);
            b[offset + 1] = (byte)(v >> 16);
            b[offset + 2] = (byte)(v >> 8);
            b[offset + 3] = (byte)v;
        }
    }

    internal class StyxReader
    {
        private readonly byte[] data;
        private int pos;

        public StyxReader(byte[] data, int pos)
        {
            this.data = data;
            this.pos = pos;
        }

        public byte Byte()
        {
            return data[pos++];
        }

        public int Int()
        {
            int v = GetInt(data, pos);
            pos += 4;
            return v;
        }

        public byte[] Bytes()
        {
            int length = Int();
            byte[] v = new byte[length];
            Array.Copy(data, pos, v, 0, length);
            pos += length;
            return v;
        }

        public string String()
        {
            return Encoding.UTF8.GetString(Bytes());
        }

        public static int GetInt(byte[] b, int offset)
        {
            return (b[offset] << 24) | (b[offset + 1] << 16) | (b[offset + 2] << 8) | b[offset + 3];
        }
    }
}
