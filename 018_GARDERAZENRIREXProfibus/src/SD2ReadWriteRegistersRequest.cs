using System;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Net;
using GARDERA.ZENRIREX.Profibus.Properties;
using System.Security.Permissions;

namespace GARDERA.ZENRIREX.Profibus
{
    /// <summary>
    /// SD2 request to read and write multiple registers
    /// </summary>
    public class SD2ReadWriteRegistersRequest : AbstractProfibusMessageWithData<RegisterCollection>, IProfibusRequest
    {
        public SD2ReadWriteRegistersRequest()
        {
            SdCode = ProfibusConstants.SD2Code;
            // Requests go out from the default master address unless the caller changes
            // SourceAddress.
            SourceAddress = ProfibusConstants.DefaultSourceAddress;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SD2ReadWriteRegistersRequest(byte functionCode, byte slaveAddress, ushort registerFc, ushort registerID, RegisterCollection data)
            : this()
        {
            FunctionCode = functionCode;
            DestAddress = slaveAddress;
            RegisterFc = registerFc;
            RegisterId = registerID;
            Data = data;
            // Data must be non-null here, or this line throws NullReferenceException.
            ByteCount = Data.ByteCount;
        }

        /// <summary>
        /// Gets or sets the slave function area code.
        /// </summary>
        public ushort RegisterFc
        {
            get { return MessageImpl.RegisterFc.Value; }
            set { MessageImpl.RegisterFc = value; }
        }

        /// <summary>
        /// Gets or sets the register id.
        /// </summary>
        public ushort RegisterId
        {
            get { return MessageImpl.RegisterId.Value; }
            set { MessageImpl.RegisterId = value; }
        }

        /// <summary>
        /// Gets the actual number of bytes in the data message.
        /// </summary>
        public byte ByteCount
        {
            get { return MessageImpl.ByteCount.Value; }
            set { MessageImpl.ByteCount = value; }
        }

        /// <summary>
        /// <see cref="ProfibusMessage.MinimumFrameSize"/>
        /// </summary>
        public override int MinimumFrameSize
        {
            get { return 17; }
        }

        /// <summary>
        /// <see cref="AbstractProfibusMessage.ToString"/>
        /// </summary>
        public override string ToString()
        {
            return string.Format(
              CultureInfo.InvariantCulture,
              Resources.READ_WRITE_HOLDING_REGISTERS_REQ_MESSAGE,RegisterFc,RegisterId);
        }

        /// <summary>
        /// <see cref="IProfibusRequest.ValidateResponse"/>
        /// </summary>
        public void ValidateResponse(IProfibusMessage response)
        {
            // A response of another type gives null here, and reading ByteCount then throws
            // NullReferenceException.
            SD2ReadWriteRegistersResponse message = response as SD2ReadWriteRegistersResponse;

            // At least four data bytes must come back, which is two registers.
            int minBytes = 4;
            if (minBytes > message.ByteCount)
            {
                throw new IOException(String.Format(CultureInfo.InvariantCulture, "Unexpected byte count. Expected Minimum {0}, received {1}.", minBytes, message.ByteCount));
            }

        }

        /// <summary>
        /// Initialize fields using message frame.
        /// </summary>
        /// <param name="frame">the message frame to initialize fields from.</param>
        protected override void InitializeUnique(byte[] frame)
        {
            // Offsets follow MessageFrame: SD, length, length, SD, then destination at 4, source
            // at 5 and function code at 6.
            SdCode = frame[0];
            SourceAddress = frame[5];
            FunctionCode = frame[6];
            DestAddress = frame[4];

            RegisterFc = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(frame, 7));
            RegisterId = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(frame, 9));
            // The length byte counts destination, source, function code and both register words,
            // seven bytes, so the rest is data; e.g. a length of 11 leaves 4 data bytes.
            ByteCount = (byte)(frame[2] - 7);
            // Data starts right after the register id at offset 11.
            Data = new RegisterCollection(frame.Slice(11, ByteCount).ToArray());
        }
    }
}
