using System;
using System.IO.Ports;
using System.Net.Sockets;

namespace GARDERA.ZENRIREX.Modbus
{
    /// <summary>
    /// Modbus master using RTU framing.
    /// </summary>
    public class ModbusSerialMaster : ModbusMaster
    {
        internal ModbusSerialMaster(ModbusTransport transport)
            : base(transport)
        {
        }

        /// <summary>
        /// Create Modbus RTU master using serial port.
        /// </summary>
        public static ModbusSerialMaster CreateRtu(SerialPort serialPort)
        {
            if (serialPort == null)
            {
                throw new ArgumentNullException("serialPort");
            }

            return CreateRtu(new SerialPortAdapter(serialPort));
        }

        /// <summary>
        /// Create Modbus RTU master carrying RTU frames over a connected TCP client.
        /// </summary>
        public static ModbusSerialMaster CreateRtu(TcpClient tcpClient)
        {
            if (tcpClient == null)
            {
                throw new ArgumentNullException("tcpClient");
            }

            return CreateRtu(new TcpClientAdapter(tcpClient));
        }

        /// <summary>
        /// Create Modbus RTU master tunnelling RTU frames through a remote gateway.
        /// </summary>
        public static ModbusSerialMaster CreateRtu(RcMqttClient rcMqttClient)
        {
            return CreateRtu((IStreamResource)rcMqttClient);
        }

        /// <summary>
        /// Create Modbus RTU master tunnelling RTU frames to a meter through the broker.
        /// </summary>
        public static ModbusSerialMaster CreateRtu(RcMqtt350Client rcMqtt350Client)
        {
            return CreateRtu((IStreamResource)rcMqtt350Client);
        }

        /// <summary>
        /// Create Modbus RTU master for one meter of a parallel batch.
        /// </summary>
        public static ModbusSerialMaster CreateRtu(RcMqtt350MultiClient rcMqtt350MultiClient)
        {
            return CreateRtu((IStreamResource)rcMqtt350MultiClient);
        }

        /// <summary>
        /// Create Modbus RTU master tunnelling RTU frames over a device connected to a QualatiaServer.
        /// </summary>
        public static ModbusSerialMaster CreateRtu(QualatiaModbusRtuClient qualatiaModbusRtuClient)
        {
            return CreateRtu((IStreamResource)qualatiaModbusRtuClient);
        }

        /// <summary>
        /// Create Modbus RTU master using stream resource.
        /// </summary>
        public static ModbusSerialMaster CreateRtu(IStreamResource streamResource)
        {
            if (streamResource == null)
            {
                throw new ArgumentNullException("streamResource");
            }

            return new ModbusSerialMaster(new ModbusRtuTransport(streamResource));
        }
    }
}
