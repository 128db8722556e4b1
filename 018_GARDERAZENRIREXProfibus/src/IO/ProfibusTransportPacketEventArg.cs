/*
 * Carries one transferred packet's text and a numeric direction code to event handlers. Both
 * values are set in the constructor and are read-only to outside code.
 */
using System;
using System.IO.Ports;
using System.Security.Permissions;

namespace GARDERA.ZENRIREX.Profibus.Src.IO
{
    public class ProfibusTransportPacketEventArg : EventArgs
    {
        public ProfibusTransportPacketEventArg(string packetMessage, int transDirection)
        {
            PacketMessage = packetMessage;
            TransDirection = transDirection;
        }

        public string PacketMessage { get; private set; }

        /// <summary>
        /// 1: 已发送  2: 已接收
        /// </summary>
        public int TransDirection { get; private set; }
    }
}
