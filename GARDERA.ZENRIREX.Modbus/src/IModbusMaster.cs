using System;
using System.Threading;

namespace GARDERA.ZENRIREX.Modbus
{
    /// <summary>
    /// Modbus master device providing functions to communicate with Modbus slave devices.
    /// </summary>
    public interface IModbusMaster : IDisposable
    {
        /// <summary>
        /// Gets the transport used for performing Modbus communication.
        /// </summary>
        ModbusTransport Transport { get; }

        /// <summary>
        /// Reads holding registers (function 0x03).
        /// </summary>
        ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints, CancellationToken token);

        /// <summary>
        /// Reads extended registers (vendor function 0x46).
        /// </summary>
        ushort[] ReadExtendRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints, CancellationToken token);

        /// <summary>
        /// Reads file records (function 0x14). The result starts with the sub-response length and
        /// the reference type, followed by the record data as big-endian words.
        /// </summary>
        byte[] ReadFileRegisters(byte slaveAddress, ushort fileNumber, ushort startRecordNumber, ushort recordQuantity, ushort byteCountPerRecord);

        /// <summary>
        /// Writes a block of holding registers (function 0x10).
        /// </summary>
        void WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data);

        /// <summary>
        /// Writes extended registers (vendor function 0x47).
        /// </summary>
        void WriteExtendRegisters(byte slaveAddress, ushort startAddress, ushort[] data);

        /// <summary>
        /// Writes a single coil (function 0x05).
        /// </summary>
        void WriteSingleCoil(byte slaveAddress, ushort coilAddress, bool value);

        /// <summary>
        /// Writes file records (function 0x15).
        /// </summary>
        void WriteFileRegisters(byte slaveAddress, ushort fileNumber, ushort startRecordNumber, ushort[] data, ushort byteCountPerRecord);

        /// <summary>
        /// Writes a block of holding registers to every slave (address 0); no slave answers.
        /// </summary>
        void BroadcastWriteMultipleRegisters(ushort startAddress, ushort[] data);
    }
}
