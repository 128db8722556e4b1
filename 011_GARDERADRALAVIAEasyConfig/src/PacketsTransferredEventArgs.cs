/*
 * Event payload that carries one packet message string, set at construction and read-only
 * afterwards.
 */
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class PacketsTransferredEventArgs : EventArgs
    {
        public string PacketMessage { get; private set; }

        public PacketsTransferredEventArgs(string packetMessage)
        {
            PacketMessage = packetMessage;
        }
    }
}
