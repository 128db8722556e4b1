/*
 * Builds a fixed-header master with Modbus TCP framing: the TcpClient is adapted and wrapped in a
 * FixedHeaderStreamResource, a TCP master from the Modbus library runs over that wrapper, and the
 * same wrapper goes to the base class, so InitalFixedHeaser affects this connection's frames.
 */
using System;
using System.Net.Sockets;
using GARDERA.ZENRIREX.Modbus;

namespace GARDERA.ZENRIREX.FixedHeaderModbus
{
    /// <summary>
    /// Fixed-header master with Modbus TCP (MBAP) framing.
    /// </summary>
    public class FixedHeaderModbusTcpMaster : FixedHeaderModbusMaster
    {
        internal FixedHeaderModbusTcpMaster(IModbusMaster modbusMaster, FixedHeaderStreamResource streamResource)
            : base(modbusMaster, streamResource)
        {
        }

        public static FixedHeaderModbusTcpMaster CreateTcp(TcpClient tcpClient)
        {
            if (tcpClient == null)
            {
                throw new ArgumentNullException("tcpClient");
            }

            var fixedHeaderStream = new FixedHeaderStreamResource(new TcpClientAdapter(tcpClient));
            return new FixedHeaderModbusTcpMaster(ModbusTcpMaster.CreateTcp(fixedHeaderStream), fixedHeaderStream);
        }
    }
}
