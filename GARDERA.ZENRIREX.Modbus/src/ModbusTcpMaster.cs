using System;
using System.Net.Sockets;

namespace GARDERA.ZENRIREX.Modbus
{
    /// <summary>
    /// Modbus master using Modbus TCP (MBAP) framing.
    /// </summary>
    public class ModbusTcpMaster : ModbusMaster
    {
        internal ModbusTcpMaster(ModbusTransport transport)
            : base(transport)
        {
        }

        /// <summary>
        /// Create Modbus TCP master using a connected TCP client.
        /// </summary>
        public static ModbusTcpMaster CreateTcp(TcpClient tcpClient)
        {
            if (tcpClient == null)
            {
                throw new ArgumentNullException("tcpClient");
            }

            return CreateTcp(new TcpClientAdapter(tcpClient));
        }

        /// <summary>
        /// Create Modbus TCP master for a power-quality meter reached through the broker.
        /// </summary>
        public static ModbusTcpMaster CreateTcp(MqttPqClient mqttPqClient)
        {
            return CreateTcp((IStreamResource)mqttPqClient);
        }

        /// <summary>
        /// Create Modbus TCP master for a device reached through a cloud IoT gateway.
        /// </summary>
        public static ModbusTcpMaster CreateTcp(CloudClient cloudClient)
        {
            return CreateTcp((IStreamResource)cloudClient);
        }

        /// <summary>
        /// Create Modbus TCP master using stream resource.
        /// </summary>
        public static ModbusTcpMaster CreateTcp(IStreamResource streamResource)
        {
            if (streamResource == null)
            {
                throw new ArgumentNullException("streamResource");
            }

            return new ModbusTcpMaster(new ModbusIpTransport(streamResource));
        }
    }
}
