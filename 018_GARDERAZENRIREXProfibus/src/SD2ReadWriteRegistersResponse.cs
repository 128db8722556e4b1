using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Linq;

namespace GARDERA.ZENRIREX.Profibus
{
    /// <summary>
    /// Read and write holding registers response message.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "No unmanaged resources.")]
    internal class SD2ReadWriteRegistersResponse : AbstractProfibusMessageWithData<RegisterCollection>, IProfibusMessage
    {
        public SD2ReadWriteRegistersResponse()
        {
            SdCode = 104;
            // The default source address 1 differs from the other message types, which use 129.
            SourceAddress = 1;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SD2ReadWriteRegistersResponse" /> class.
        /// </summary>
        /// <param name="functionCode"> function code</param>
        /// <param name="slaveAddress">message slave address</param>
        /// <param name="data">The data collection</param>
        public SD2ReadWriteRegistersResponse(byte functionCode, byte slaveAddress, RegisterCollection data)
            : this()
        {
            FunctionCode = functionCode;
            // Unlike the request types, no 128 offset is applied here.
            DestAddress = slaveAddress;

            if (data == null)
            {
                throw new ArgumentNullException("invalid data");
            }

            ByteCount = data.ByteCount;
            Data = data;
        }

        /// <summary>
        /// Gets or sets register function-code.
        /// </summary>
        public UInt16 RegisterFc
        {
            get { return MessageImpl.RegisterFc.Value; }
            set { MessageImpl.RegisterFc = value; }
        }

        /// <summary>
        /// Gets or sets register id to access.
        /// </summary>
        public UInt16 RegisterId
        {
            get { return MessageImpl.RegisterId.Value; }
            set { MessageImpl.RegisterId = value; }
        }

        /// <summary>
        /// Gets or sets number of bytes of data.
        /// </summary>
        public byte ByteCount
        {
            get { return MessageImpl.ByteCount.Value; }
            set { MessageImpl.ByteCount = value; }
        }

        /// <summary>
        /// Gets the minimum size of a valid message frame received from another device.
        /// </summary>
        public override int MinimumFrameSize
        {
            get { return 17; }
        }

        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "System.IO.IOException.#ctor(System.String)", Justification = "This is not a user facing method.")]
        public override string ToString()
        {
            return string.Empty;
        }

        /// <summary>
        /// Initialize the derived message.
        /// </summary>
        /// <param name="frame">message frame</param>
        /// <exception cref="System.FormatException"><paramref name="frame" /> doesn't contain the correct number of bytes.</exception>
        protected override void InitializeUnique(byte[] frame)
        {
            //SD2 Bytecount DA SA FC DSAP SSAP DFC SSAP1 SPAP2 SLAP2 SLAP3(word) DU FCS ED
            //SD  CODE
            if (frame.Length < MinimumFrameSize) { throw new FormatException("Message frame does not contain enough bytes."); }

            SdCode = frame[0];
            SourceAddress = frame[5];
            FunctionCode = frame[6];
            DestAddress = frame[4];
            // Bytes 7 and 8 hold the register function code in big-endian order.
            RegisterFc = (UInt16)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(frame, 7));
            // Bytes 9 and 10 hold the register id in big-endian order.
            RegisterId = (UInt16)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(frame, 9));
            // Seven header bytes are subtracted from the length byte. For example, 11 gives 4 data
            // bytes starting at index 11. A length byte below 7 wraps, and Slice throws.
            ByteCount = (byte)(frame[2] - 7);
            Data = new RegisterCollection(frame.Slice(11, ByteCount).ToArray());
        }
    }

}
