using System;

namespace GARDERA.ZENRIREX.Modbus.Src.IO
{
    public class ModbusTransportPacketEventArg : EventArgs
    {
        public ModbusTransportPacketEventArg(string packetMessage, int transDirection)
        {
            PacketMessage = packetMessage;
            TransDirection = transDirection;
        }

        /// <summary>
        /// The packet as text, for example "TX: 01 03 00 00 00 01 84 0A".
        /// </summary>
        public string PacketMessage { get; private set; }

        /// <summary>
        /// 0: sent  1: received
        /// </summary>
        public int TransDirection { get; private set; }
    }
}
