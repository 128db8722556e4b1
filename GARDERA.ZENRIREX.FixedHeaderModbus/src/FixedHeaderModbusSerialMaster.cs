/*
 * Builds a fixed-header master with RTU framing: the port or stream is wrapped in a
 * FixedHeaderStreamResource, an RTU master from the Modbus library runs over that wrapper, and the
 * same wrapper goes to the base class, so a header set later applies to this master's frames.
 */
using System;
using System.IO.Ports;
using GARDERA.ZENRIREX.Modbus;

namespace GARDERA.ZENRIREX.FixedHeaderModbus
{
    /// <summary>
    /// Fixed-header master with RTU framing.
    /// </summary>
    public class FixedHeaderModbusSerialMaster : FixedHeaderModbusMaster
    {
        internal FixedHeaderModbusSerialMaster(IModbusMaster modbusMaster, FixedHeaderStreamResource streamResource)
            : base(modbusMaster, streamResource)
        {
        }

        public static FixedHeaderModbusSerialMaster CreateRtu(SerialPort serialPort)
        {
            if (serialPort == null)
            {
                throw new ArgumentNullException("serialPort");
            }

            // The port is adapted to IStreamResource and then follows the stream overload, which
            // does the wrapping.
            return CreateRtu(new SerialPortAdapter(serialPort));
        }

        public static FixedHeaderModbusSerialMaster CreateRtu(IStreamResource streamResource)
        {
            if (streamResource == null)
            {
                throw new ArgumentNullException("streamResource");
            }

            var fixedHeaderStream = new FixedHeaderStreamResource(streamResource);
            return new FixedHeaderModbusSerialMaster(ModbusSerialMaster.CreateRtu(fixedHeaderStream), fixedHeaderStream);
        }
    }
}
