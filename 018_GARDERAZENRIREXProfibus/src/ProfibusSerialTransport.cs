using System;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using GARDERA.ZENRIREX.Profibus.Properties;

namespace GARDERA.ZENRIREX.Profibus
{
    /// <summary>
    /// Base class for serial transports of Profibus rtu or ascii format
    /// </summary>
    public abstract class ProfibusSerialTransport : ProfibusTransport
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="streamResource"></param>
        internal ProfibusSerialTransport(IStreamResource streamResource)
            : base(streamResource)
        {
        }


        private bool _checkFrame = true;

        /// <summary>
        /// Gets or sets a value indicating if the checksum of a received frame should be checked.
        /// </summary>
        public bool CheckFrame
        {
            get { return _checkFrame; }
            set { _checkFrame = value; }
        }

        /// <summary>
        /// Discard from the serial driver's receive buffer
        /// </summary>
        internal void DiscardInBuffer()
        {
            StreamResource.DiscardInBuffer();
        }

        /// <summary>
        /// Write a message from the master to the slave.
        /// </summary>
        internal override void Write(IProfibusMessage message)
        {
            // Stale bytes are dropped before sending so the next read sees only the reply to this
            // frame.
            DiscardInBuffer();
            byte[] frame = BuildMessageFrame(message);
            StreamResource.Write(frame, 0, frame.Length);
            if (!string.IsNullOrEmpty(message.ToString()))
            {
                // 发送数据
                this.OnTransferredPackets(message.ToString(), 2);
            }
            this.OnTransferredPackets(frame, true);

        }

        /// <summary>
        /// <see cref="ProfibusTransport.CreateResponse"/>
        /// </summary>
        internal override IProfibusMessage CreateResponse<T>(byte[] frame)
        {
            IProfibusMessage response = base.CreateResponse<T>(frame);

            // Frames of three bytes or fewer, such as a one-byte SD5 reply, skip the checksum
            // test.
            if (frame.Length > 3 && CheckFrame && !ChecksumsMatch(response, frame))
            {
                string failedChecksumString = String.Format(
                      CultureInfo.InvariantCulture,
                      "Checksums failed to match {0} != {1}",
                      string.Join(", ", response.MessageFrame),
                      string.Join(", ", frame));

                // The exception text lists the rebuilt frame and the received one side by side.
                throw new IOException(failedChecksumString);
            }

            return response;
        }

        /// <summary>
        /// 检查响应是否正确
        /// </summary>
        /// <param name="response"></param>
        internal override void OnValidateResponse(IProfibusMessage request, IProfibusMessage response)
        {
        }

        /// <summary>
        /// Checks whether the checksum of the received frame matches the message.
        /// </summary>
        internal abstract bool ChecksumsMatch(IProfibusMessage message, byte[] messageFrame);
    }
}
