/*
 * Wraps the transport of a fixed-header master: retries and timeouts pass straight through to the
 * Modbus transport, and its packet event is raised again with the fixed header's bytes put into
 * the text. The header is read from the shared stream resource at each packet, so a header changed
 * after construction shows in later messages only.
 */
using System;
using System.Text;
using GARDERA.ZENRIREX.Modbus;
using GARDERA.ZENRIREX.Modbus.Src.IO;

namespace GARDERA.ZENRIREX.FixedHeaderModbus
{
    using GARDERA.ZENRIREX.FixedHeaderModbus.Src.IO;

    /// <summary>
    /// The transport of a fixed-header master: the Modbus transport underneath, whose packets are
    /// reported with the fixed header in front.
    /// </summary>
    public class FixedHeaderModbusTransport : IDisposable
    {
        private readonly ModbusTransport _transport;
        private readonly FixedHeaderStreamResource _streamResource;

        internal FixedHeaderModbusTransport(ModbusTransport transport, FixedHeaderStreamResource streamResource)
        {
            _transport = transport;
            _streamResource = streamResource;
            // Subscribed once here; every packet of the inner transport passes through
            // OnModbusPacketsTransferred.
            _transport.PacketsTransferred += OnModbusPacketsTransferred;
        }

        /// <summary>
        /// Event fired when complete packets are sent and received.
        /// </summary>
        public event EventHandler<FixedHeaderModbusTransportPacketEventArg> PacketsTransferred;

        public int Retries
        {
            get { return _transport.Retries; }
            set { _transport.Retries = value; }
        }

        public int ReadTimeout
        {
            get { return _transport.ReadTimeout; }
            set { _transport.ReadTimeout = value; }
        }

        public int WriteTimeout
        {
            get { return _transport.WriteTimeout; }
            set { _transport.WriteTimeout = value; }
        }

        public void Dispose()
        {
            _transport.Dispose();
        }

        /// <summary>
        /// "TX: 01 03 ..." becomes "TX: 31 32 33 01 03 ..." for the header "123".
        /// </summary>
        private void OnModbusPacketsTransferred(object sender, ModbusTransportPacketEventArg arg)
        {
            // Copying the handler to a local keeps an unsubscribe on another thread from making it
            // null between the check and the call.
            EventHandler<FixedHeaderModbusTransportPacketEventArg> handler = PacketsTransferred;
            if (handler == null)
            {
                return;
            }

            string message = arg.PacketMessage;
            // More than four characters ensures the "TX: " style prefix exists; with no header the
            // message is passed on unchanged.
            if (_streamResource.Header.Length > 0 && message.Length > 4)
            {
                var header = new StringBuilder();
                foreach (byte b in _streamResource.Header)
                {
                    // Each byte becomes two uppercase hex digits and a space, so the header's
                    // trailing space separates it from the frame bytes that follow.
                    header.AppendFormat("{0:X2} ", b);
                }
                message = message.Substring(0, 4) + header + message.Substring(4);
            }

            // The direction is passed on unchanged; only the text differs from the inner event.
            handler(this, new FixedHeaderModbusTransportPacketEventArg(message, arg.TransDirection));
        }
    }
}
