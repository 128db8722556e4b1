using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace GARDERA.ZENRIREX.Modbus
{
    using GARDERA.ZENRIREX.Modbus.Src.IO;

    /// <summary>
    /// Sends request PDUs framed by a derived transport and returns the response PDUs.
    /// </summary>
    public abstract class ModbusTransport : IDisposable
    {
        /// <summary>
        /// The stream resource is owned by the transport and disposed with it.
        /// </summary>
        private IStreamResource _streamResource;

        /// <summary>
        /// Serialises a write and its matching reads, so concurrent callers cannot interleave
        /// frames on the shared stream.
        /// </summary>
        private readonly object _syncLock = new object();

        /// <summary>
        /// With the default of 3, a request is attempted at most 4 times before the last exception
        /// propagates.
        /// </summary>
        private int _retries = 3;

        internal ModbusTransport(IStreamResource streamResource)
        {
            _streamResource = streamResource;
        }

        /// <summary>
        /// Event fired when complete packets are sent and received.
        /// </summary>
        public event EventHandler<ModbusTransportPacketEventArg> PacketsTransferred;

        /// <summary>
        /// Gets or sets the number of times to retry sending a message during a transport failure.
        /// </summary>
        public int Retries
        {
            get { return _retries; }
            set { _retries = value; }
        }

        /// <summary>
        /// Gets or sets the number of milliseconds before a timeout occurs when a read operation does not finish.
        /// </summary>
        public int ReadTimeout
        {
            get { return StreamResource.ReadTimeout; }
            set { StreamResource.ReadTimeout = value; }
        }

        /// <summary>
        /// Gets or sets the number of milliseconds before a timeout occurs when a write operation does not finish.
        /// </summary>
        public int WriteTimeout
        {
            get { return StreamResource.WriteTimeout; }
            set { StreamResource.WriteTimeout = value; }
        }

        internal IStreamResource StreamResource
        {
            get { return _streamResource; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Sends a request and returns the response PDU (function code first). Format, timeout and
        /// IO failures are retried as <see cref="Retries"/> says; an exception response raises
        /// <see cref="SlaveException"/> at once.
        /// </summary>
        internal byte[] UnicastMessage(byte slaveAddress, byte[] requestPdu, CancellationToken token)
        {
            int numberOfAttempts = 1;
            while (true)
            {
                try
                {
                    byte[] responsePdu;
                    lock (_syncLock)
                    {
                        token.ThrowIfCancellationRequested();
                        Write(slaveAddress, requestPdu);
                        token.ThrowIfCancellationRequested();
                        responsePdu = ReadResponse(slaveAddress);
                    }

                    ValidateResponse(slaveAddress, requestPdu, responsePdu);
                    return responsePdu;
                }
                catch (Exception e)
                {
                    if (e is FormatException || e is TimeoutException || e is IOException)
                    {
                        if (numberOfAttempts++ > _retries)
                        {
                            throw;
                        }
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Sends a request to slave 0; no slave answers a broadcast.
        /// </summary>
        internal void BroadcastMessage(byte[] requestPdu)
        {
            lock (_syncLock)
            {
                Write(0, requestPdu);
            }
        }

        /// <summary>
        /// An exception response (request function code with the high bit set) raises
        /// SlaveException; any other function code than the request's is a transport fault.
        /// </summary>
        internal static void ValidateResponse(byte slaveAddress, byte[] requestPdu, byte[] responsePdu)
        {
            if (responsePdu[0] == (requestPdu[0] | 0x80))
            {
                throw new SlaveException(slaveAddress, responsePdu[0], responsePdu.Length > 1 ? responsePdu[1] : (byte)0);
            }

            if (responsePdu[0] != requestPdu[0])
            {
                throw new IOException(string.Format(CultureInfo.InvariantCulture,
                    "Received response with unexpected function code. Expected {0}, received {1}.", requestPdu[0], responsePdu[0]));
            }
        }

        /// <summary>When overridden in a derived class, builds the frame around a PDU.</summary>
        internal abstract byte[] BuildMessageFrame(byte slaveAddress, byte[] pdu);

        /// <summary>When overridden in a derived class, reads one response frame and returns its PDU.</summary>
        internal abstract byte[] ReadResponse(byte slaveAddress);

        /// <summary>
        /// Stale bytes are dropped before sending so the next read sees only the reply to this frame.
        /// </summary>
        internal void Write(byte slaveAddress, byte[] pdu)
        {
            StreamResource.DiscardInBuffer();
            byte[] frame = BuildMessageFrame(slaveAddress, pdu);
            StreamResource.Write(frame, 0, frame.Length);
            OnTransferredPackets(frame, true);
        }

        /// <summary>
        /// Reads exactly count bytes, since a single Read may return fewer; every byte read is also
        /// added to the log.
        /// </summary>
        internal byte[] Read(int count, List<byte> log)
        {
            var buffer = new byte[count];
            int numBytes = 0;
            while (numBytes < count)
            {
                int n = StreamResource.Read(buffer, numBytes, count - numBytes);
                for (int i = numBytes; i < numBytes + n; i++)
                {
                    log.Add(buffer[i]);
                }
                numBytes += n;
            }
            return buffer;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposableUtility.Dispose(ref _streamResource);
            }
        }

        /// <summary>
        /// Raise the event for captured packets: "TX: 01 03 ..." with direction 0 when sent,
        /// "RX: ..." with direction 1 when received.
        /// </summary>
        protected void OnTransferredPackets(byte[] packetBytes, bool isSendDirection)
        {
            EventHandler<ModbusTransportPacketEventArg> handler = PacketsTransferred;
            if (handler == null)
            {
                return;
            }

            var packetStringBuilder = new StringBuilder(isSendDirection ? "TX: " : "RX: ");
            foreach (byte b in packetBytes)
            {
                packetStringBuilder.AppendFormat("{0:X2} ", b);
            }

            handler(this, new ModbusTransportPacketEventArg(packetStringBuilder.ToString().TrimEnd(), isSendDirection ? 0 : 1));
        }
    }
}
