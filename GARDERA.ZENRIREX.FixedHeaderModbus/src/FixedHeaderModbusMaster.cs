/*
 * Runs every Modbus function of an inner master over a FixedHeaderStreamResource. The same stream
 * object is held here, inside the inner master and inside the transport wrapper, so a header set
 * with InitalFixedHeaser reaches both the bytes on the wire and the logged packet text. Each call
 * is forwarded unchanged through Execute, which turns the Modbus library's SlaveException into
 * this library's own. Instances come only from the subclass factories, which build the stream and
 * the inner master together.
 */
using System;
using System.Threading;
using GARDERA.ZENRIREX.Modbus;

namespace GARDERA.ZENRIREX.FixedHeaderModbus
{
    /// <summary>
    /// Runs the Modbus functions over a stream that adds the fixed header, and reports slave
    /// exceptions as this library's <see cref="SlaveException"/>.
    /// </summary>
    public abstract class FixedHeaderModbusMaster : IFixedHeaderModbusMaster
    {
        private readonly IModbusMaster _modbusMaster;
        private readonly FixedHeaderStreamResource _streamResource;
        private readonly FixedHeaderModbusTransport _transport;

        /// <summary>
        /// The transport wrapper subscribes to the inner transport's packet event here, so packets
        /// are reported from the first request on.
        /// </summary>
        internal FixedHeaderModbusMaster(IModbusMaster modbusMaster, FixedHeaderStreamResource streamResource)
        {
            _modbusMaster = modbusMaster;
            _streamResource = streamResource;
            _transport = new FixedHeaderModbusTransport(modbusMaster.Transport, streamResource);
        }

        public FixedHeaderModbusTransport Transport
        {
            get { return _transport; }
        }

        /// <summary>
        /// A null header sends the frames without one.
        /// </summary>
        public void InitalFixedHeaser(byte[] header)
        {
            // The empty array also lets readers of Header use its Length with no null check.
            _streamResource.Header = header ?? new byte[0];
        }

        public ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints, CancellationToken token)
        {
            return Execute(() => _modbusMaster.ReadHoldingRegisters(slaveAddress, startAddress, numberOfPoints, token));
        }

        public ushort[] ReadExtendRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints, CancellationToken token)
        {
            return Execute(() => _modbusMaster.ReadExtendRegisters(slaveAddress, startAddress, numberOfPoints, token));
        }

        public byte[] ReadFileRegisters(byte slaveAddress, ushort fileNumber, ushort startRecordNumber, ushort recordQuantity, ushort byteCountPerRecord)
        {
            return Execute(() => _modbusMaster.ReadFileRegisters(slaveAddress, fileNumber, startRecordNumber, recordQuantity, byteCountPerRecord));
        }

        public void WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data)
        {
            // Writes return nothing, so the lambda returns true only to fit Execute's Func<T>.
            Execute(() => { _modbusMaster.WriteMultipleRegisters(slaveAddress, startAddress, data); return true; });
        }

        public void WriteExtendRegisters(byte slaveAddress, ushort startAddress, ushort[] data)
        {
            Execute(() => { _modbusMaster.WriteExtendRegisters(slaveAddress, startAddress, data); return true; });
        }

        public void WriteSingleCoil(byte slaveAddress, ushort coilAddress, bool value)
        {
            Execute(() => { _modbusMaster.WriteSingleCoil(slaveAddress, coilAddress, value); return true; });
        }

        public void WriteFileRegisters(byte slaveAddress, ushort fileNumber, ushort startRecordNumber, ushort[] data, ushort byteCountPerRecord)
        {
            Execute(() => { _modbusMaster.WriteFileRegisters(slaveAddress, fileNumber, startRecordNumber, data, byteCountPerRecord); return true; });
        }

        public void Dispose()
        {
            // Disposes the inner master; _transport is not disposed separately here.
            _modbusMaster.Dispose();
        }

        /// <summary>
        /// Only slave exceptions are translated; timeouts, IO errors and every other exception pass
        /// through unchanged.
        /// </summary>
        private static T Execute<T>(Func<T> function)
        {
            try
            {
                return function();
            }
            catch (GARDERA.ZENRIREX.Modbus.SlaveException ex)
            {
                // The new exception is rebuilt from address, function code and exception code, so
                // the original stack trace is not carried over.
                throw new SlaveException(ex.SlaveAddress, ex.FunctionCode, ex.SlaveExceptionCode);
            }
        }
    }
}
