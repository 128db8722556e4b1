using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace GARDERA.ZENRIREX.Profibus
{
    /// <summary>
    /// Slave diagnosis response message.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "No unmanaged resources.")]
    public class SD2DiagResponse : AbstractProfibusMessageWithData<ByteCollection>, IProfibusMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SD2DiagResponse" /> class.
        /// </summary>
        public SD2DiagResponse()
        {
            SdCode = 104;
            SourceAddress = 129;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SD2DiagResponse" /> class.
        /// </summary>
        /// <param name="functionCode">function code</param>
        /// <param name="slaveAddress">message slave address</param>
        /// <param name="data">The data collection</param>
        public SD2DiagResponse(byte functionCode, byte slaveAddress, ByteCollection data)
            : this()
        {
            // This constructor chains to the default one,
            // so SdCode and SourceAddress get their values from it.
            FunctionCode = functionCode;
            // The slave address is offset by 128 and wraps for inputs of 128 or more.
            DestAddress = (byte)(slaveAddress + 128);
            ByteCount = data.ByteCount;
            Data = data;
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
            // The base Initialize already enforces this minimum. The check repeats it for direct
            // calls.
            if (frame.Length < MinimumFrameSize) { throw new FormatException("Message frame does not contain enough bytes."); }

            //SD DA SA FC DSAP SSAP DU FCS ED
            //SD  CODE
            SdCode = frame[0];
            SourceAddress = frame[5];
            FunctionCode = frame[6];
            DestAddress = frame[4];
            // Payload length is frame[2] minus 3, starting at index 7. For example, a length byte
            // of 11 gives 8 data bytes, which is the minimum
            // SD2InitialConfigRequest.ValidateResponse accepts.
            ByteCount = (byte)(frame[2] - 3);
            Data = new ByteCollection(frame.Slice(7, ByteCount).ToArray());
        }
    }
}
