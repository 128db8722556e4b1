using System;
using System.Threading;

namespace GARDERA.ZENRIREX.Profibus
{
    /// <summary>
    /// Profibus master device providing functions to communicate with Profibus slave devices
    /// </summary>
    public interface IProfibusMaster : IDisposable
    {
        /// <summary>
        /// Gets the transport used for performing Profibus communication
        /// </summary>
        ProfibusTransport Transport { get; }

        /// <summary>
        /// Process status
        /// </summary>
        /// <param name="slaveAddress"></param>
        /// <param name="token"></param>
        void InitialConnect(byte slaveAddress, CancellationToken token);

        /// <summary>
        /// Read from 1 to countBlock registers.
        /// </summary>
        /// <param name="slaveAddress">Address of the device to read values from</param>
        /// <param name="startAddress">Address to begin reading. </param>
        /// <param name="numberOfPoints">Number of holding registers to read.</param>
        /// <param name="token">退出控制</param>
        ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints, CancellationToken token);

        /// <summary>
        /// Write a group of registers.
        /// </summary> 
        /// <param name="slaveAddress">Address of the device to write to.</param>
        /// <param name="data">Data to write to startWriteAddress..startWriteAddress+data.Length.</param>
        /// <param name="startAddress">Address to write.</param>
        void WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data);
    }
}
