using System;

namespace GARDERA.ZENRIREX.FixedHeaderModbus.Src.IO
{
    public class FixedHeaderModbusTransportPacketEventArg : EventArgs
    {
        public FixedHeaderModbusTransportPacketEventArg(string packetMessage, int transDirection)
        {
            PacketMessage = packetMessage;
            TransDirection = transDirection;
        }

        /// <summary>
        /// The packet as text, fixed header included, for example "TX: 31 32 33 FF 03 ...".
        /// </summary>
        public string PacketMessage { get; private set; }

        /// <summary>
        /// 0: sent  1: received
        /// </summary>
        public int TransDirection { get; private set; }
    }
}
