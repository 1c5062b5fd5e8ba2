// Stand-in for StyxTest.StyxPacketInfo of the Firebase/Styx packet library, written from its
// caller (src/GameSocketClient.cs asyncReceive): the receive state of one frame.
using System;
using System.Net.Sockets;
using Styx;

namespace StyxTest
{
    public class StyxPacketInfo
    {
        // RECEIVING_HEAD must stay the default: a fresh object is used for each header read.
        public enum STATE
        {
            RECEIVING_HEAD = 0,
            RECEIVING_PACKET
        }

        public Socket socket;
        public byte[] headerBuffer = new byte[5];
        public byte[] packetBuffer;
        public int packetLength;
        public int bytesLeft;
        public STATE state;

        // The header is the 4-byte big-endian total frame length, then the 1-byte class id. The
        // whole frame, header included, goes into packetBuffer; the body is read after it.
        public void readHeader()
        {
            packetLength = StyxReader.GetInt(headerBuffer, 0);
            packetBuffer = new byte[packetLength];
            Array.Copy(headerBuffer, 0, packetBuffer, 0, 5);
            bytesLeft = packetLength - 5;
        }
    }
}
