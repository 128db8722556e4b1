using System;
using System.Threading;

namespace GARDERA.ZENRIREX.FixedHeaderModbus
{
    /// <summary>
    /// Modbus master whose every frame carries a fixed ASCII header.
    /// </summary>
    public interface IFixedHeaderModbusMaster : IDisposable
    {
        FixedHeaderModbusTransport Transport { get; }

        /// <summary>
        /// Sets the header sent in front of every request and expected in front of every response.
        /// </summary>
        void InitalFixedHeaser(byte[] header);

        ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints, CancellationToken token);

        ushort[] ReadExtendRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints, CancellationToken token);

        byte[] ReadFileRegisters(byte slaveAddress, ushort fileNumber, ushort startRecordNumber, ushort recordQuantity, ushort byteCountPerRecord);

        void WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data);

        void WriteExtendRegisters(byte slaveAddress, ushort startAddress, ushort[] data);

        void WriteSingleCoil(byte slaveAddress, ushort coilAddress, bool value);

        void WriteFileRegisters(byte slaveAddress, ushort fileNumber, ushort startRecordNumber, ushort[] data, ushort byteCountPerRecord);
    }
}
