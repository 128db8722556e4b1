using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace GARDERA.ZENRIREX.Profibus
{
    /// <summary>
    /// The FC byte is static, so all masters in the process share one alternation state.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "This implementation is correct, FXCop doesn't realize this is an abstract class.")]
    public abstract class ProfibusMaster : ProfibusDevice, IProfibusMaster, IDisposable
    {
        /// <summary>
        /// FC Bit
        /// </summary>
        private static byte _sFCByte = 93;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProfibusMaster" /> class.
        /// </summary>
        /// <param name="transport">The transport</param>
        [SuppressMessage("Microsoft.Design", "CA1012:AbstractTypesShouldNotHaveConstructors", Justification = "This class should only be inherited by types in this assembly.")]
        internal ProfibusMaster(ProfibusTransport transport)
            : base(transport)
        {
        }

        /// <summary>
        /// Perform slave connection steps.
        /// </summary>
        /// <param name="slaveAddress">Slave address of device to connect to.</param>
        /// <param name="token">The cancellation token for this request.</param>
        public void InitialConnect(byte slaveAddress, CancellationToken token)
        {
            // The order matters. The first diagnosis yields two identifier bytes that
            // parameterisation sends back, and config is sent only after a second diagnosis.
            byte[] slaveId = PerformDiag1(slaveAddress, token);
            PerformParamed(slaveAddress, slaveId, token);
            PerformDiag1(slaveAddress, token);
            PerformConfig(slaveAddress, token);
            PerformDiag2(slaveAddress, token);
        }

        /// <summary>
        /// Read value from the holding registers in a remote device.
        /// </summary>
        /// <param name="slaveAddress">Slave address of device to read from.</param>
        /// <param name="startAddress">Address of the register to read.</param>
        /// <param name="numberOfPoints">Number of values to read.</param>
        /// <param name="token">The cancellation token for this request.</param>
        /// <returns>Value read from the holding registers in a remote device.</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "")]
        public ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints, CancellationToken token)
        {
            List<ushort> registers = new List<ushort>();
            // ReadControl is the read form. The write path uses WriteControl, and
            // PerformReadRegisters labels failures by this value.
            SD2ReadWriteRegistersRequest request = new SD2ReadWriteRegistersRequest(_sFCByte, slaveAddress, ProfibusConstants.ReadControl, startAddress, new RegisterCollection(new byte[] { 0x00, 0x00, 0x00, 0x00 }));
                ushort[] data = PerformReadRegisters(request, token);
                // The FC byte toggles after every completed exchange, so each request is sent with
                // the alternate value of the previous one.
                FCChanged();
                registers.AddRange(data);

            if (numberOfPoints == 1)
            {
                // For a single point, only the second of the two returned values is given back.
                // Any other count returns both values unchanged, whatever numberOfPoints asks for.
                return new ushort[] { registers[1] };
            }
            else
            {
                return registers.ToArray();
            }          
        }
        
        public void WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data)
        {
            SD2ReadWriteRegistersRequest request;
            RegisterCollection registerCollection;

            if (data.Length == 1)
            {
                // A single value is widened to int and put in network order, giving four bytes
                // with the value in the last two. For example, 0x1234 becomes 00 00 12 34.
                registerCollection = new RegisterCollection(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)data[0])));
            }
            else
            {
                registerCollection = new RegisterCollection(data);
            }

            request = new SD2ReadWriteRegistersRequest(_sFCByte, slaveAddress, ProfibusConstants.WriteControl, startAddress, registerCollection);

            // Writes run without cancellation and share the read path's retry and reset handling.
            PerformReadRegisters(request, CancellationToken.None);
            FCChanged();
        }

        /// <summary>
        /// Perform first diag step.
        /// </summary>
        /// <param name="slaveAddress">Slave address of device to perform step.</param>
        /// <param name="token">The cancellation token for this request.</param>
        private byte[] PerformDiag1(byte slaveAddress, CancellationToken token)
        {
            ByteCollection data;
            SD2InitialConfigRequest request;
            SD2DiagResponse response;

            data = new ByteCollection(new byte[] { 60, 62 });
            request = new SD2InitialConfigRequest(_sFCByte, slaveAddress, data);
            response = Transport.UnicastMessage<SD2DiagResponse>(request, token);
            FCChanged();

            // Indexes 9 and 10 of the raw frame are passed to PerformParamed as the slave
            // identifier. A frame shorter than 11 bytes throws here.
            return new byte[] { response.DataFrame[9], response.DataFrame[10] };
        }

        /// <summary>
        /// Perform paramed step.
        /// </summary>
        /// <param name="slaveAddress">Slave address of device to perform step.</param>
        /// <param name="id">Identifier bytes of the slave.</param>
        /// <param name="token">The cancellation token for this request.</param>
        private void PerformParamed(byte slaveAddress, byte[] id, CancellationToken token)
        {
            // The two identifier bytes are placed at the 7th and 8th data positions.
            ByteCollection data = new ByteCollection(new byte[] { 61, 62, 136, 100, 100, 11, id[0], id[1], 0x00 });
            SD2InitialConfigRequest request = new SD2InitialConfigRequest(_sFCByte, slaveAddress, data);
            SD5Response response = Transport.UnicastMessage<SD5Response>(request, token);
            FCChanged();

            // Parameterisation counts as accepted only when the first data byte is 0xE5. Anything
            // else aborts the connection sequence.
            if (response.Data[0] != 0xe5)
            {
                throw new System.IO.IOException(string.Format(CultureInfo.InvariantCulture, "Unexpected received: {0}.", response.Data));
            }
        }

        /// <summary>
        /// Perform Config step.
        /// </summary>
        /// <param name="slaveAddress">Slave address of device to perform step.</param>
        /// <param name="token">The cancellation token for this request.</param>
        private void PerformConfig(byte slaveAddress, CancellationToken token)
        {
            ByteCollection data = new ByteCollection(new byte[] { 62, 62, 0x00, 0x00, 0x00, 0x37 });
            SD2InitialConfigRequest request = new SD2InitialConfigRequest(_sFCByte, slaveAddress, data);
            SD5Response response = Transport.UnicastMessage<SD5Response>(request, token);
            FCChanged();

            if (response.Data[0] != 0xe5)
            {
                throw new System.IO.IOException(string.Format(CultureInfo.InvariantCulture, "Unexpected received: {0}.", response.Data));
            }
        }

        /// <summary>
        /// Perform diag2 step.
        /// </summary>
        /// <param name="slaveAddress">Slave address of device to perform step.</param>
        /// <param name="token">The cancellation token for this request.</param>
        private void PerformDiag2(byte slaveAddress, CancellationToken token)
        {
            // Polls up to 100 times with 20 ms pauses, so about 2 seconds plus exchange time
            // before giving up.
            int retryCount = 100;

            while (retryCount > 0)
            {
                token.ThrowIfCancellationRequested();
                Thread.Sleep(20);

                ByteCollection data = new ByteCollection(new byte[] { 60, 62 });
                SD2InitialConfigRequest request = new SD2InitialConfigRequest(_sFCByte, slaveAddress, data);
                SD2DiagResponse response = Transport.UnicastMessage<SD2DiagResponse>(request, token);
                FCChanged();

                // Ready when frame byte 6 is 12 and byte 5 is either 0 or 8. Any other pair keeps
                // polling.
                if ((response.DataFrame[5] == 0 && 12 == response.DataFrame[6]) ||
                    (8 == response.DataFrame[5] && 12 == response.DataFrame[6]))
                {
                    break;
                }

                if (--retryCount == 0)
                {
                    throw new System.IO.IOException(string.Format(CultureInfo.InvariantCulture, "Unexpected received: {0}.", response.Data));
                }
            }
        }

        /// <summary>
        /// Execute read register request
        /// </summary>
        /// <param name="request">The read request.</param>
        /// <param name="token">The cancellation token for this request.</param>
        /// <returns><see cref="ushort" /> id and value collection</returns>
        /// <exception cref="System.IO.IOException">Could not read registers.</exception>
        private ushort[] PerformReadRegisters(SD2ReadWriteRegistersRequest request, CancellationToken token)
        {
            // Up to 10 attempts. An attempt costs one count when a reply is rejected below
            // or when the exchange throws.
            int retryCount = 10;
            Exception lastError = null;

            while (retryCount > 0)
            {
                try
                {
                    token.ThrowIfCancellationRequested();
                    SD2ReadWriteRegistersResponse response = Transport.UnicastMessage<SD2ReadWriteRegistersResponse>(request, token);

                    // && binds tighter than ||, so a reply is retried when it is all-0xFF in both
                    // data and register fields, or when the register id or function code differ
                    // from the request.
                    if (BitConverter.ToUInt32(response.Data.NetworkBytes, 0) == UInt32.MaxValue &&
                        (response.RegisterFc == ushort.MaxValue && response.RegisterId == ushort.MaxValue) ||
                        (response.RegisterId != request.RegisterId
                        || response.RegisterFc != request.RegisterFc))
                    {
                        retryCount--;
                        //Wait a bit to let the plc recover
                        Thread.Sleep(100);
                        continue;
                    }

                    // Only the first two registers of the reply are returned, and Take yields
                    // fewer if the reply is shorter.
                    return response.Data.Take(2).ToArray();
                }
                catch (Exception ex)
                {
                    token.ThrowIfCancellationRequested();
                    lastError = ex;
                    retryCount--;
                    // The FC byte is toggled after a failed exchange so the probe below uses the
                    // next alternation value.
                    FCChanged();
                    byte destAddress = request.DestAddress;
                    ByteCollection data = new ByteCollection(new byte[] { 60, 62 });
                    SD2InitialConfigRequest test1 = new SD2InitialConfigRequest(_sFCByte, destAddress, data);
                    SD2DiagResponse cr = Transport.UnicastMessage<SD2DiagResponse>(test1, token);
                    FCChanged();

                    // A nonzero status byte at frame index 5 is taken as the slave having reset,
                    // and the caller must reconnect. A zero status lets the loop try again.
                    if (cr.DataFrame[5] != 0)
                    {
                        throw new DeviceResetException();
                    }
                }
            }

            // Reached only after 10 failed attempts.
            throw new System.IO.IOException(string.Format(CultureInfo.InvariantCulture, "{0} Register {1} Failed.", request.RegisterFc == ProfibusConstants.ReadControl ? "Read" : "Write", request.RegisterId), lastError);
        }

        /// <summary>
        /// Flips between 0x5D and 0x7D. Any other starting value is forced to 0x5D on the first
        /// call.
        /// </summary>
        private static void FCChanged()
        {
            if (_sFCByte == 0x5d)
            {
                _sFCByte = 0x7d;
            }
            else
            {
                _sFCByte = 0x5d;
            }
        }
    }
}
