using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

namespace GARDERA.ZENRIREX.Profibus
{
    /// <summary>
    /// Initial configuration request message.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "No unmanaged resources.")]
    public class SD2InitialConfigRequest : AbstractProfibusMessageWithData<ByteCollection>, IProfibusRequest, IProfibusMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SD2InitialConfigRequest" /> class.
        /// </summary>
        public SD2InitialConfigRequest()
        {
            // Master-side defaults. The second constructor chains here, so both get the same start
            // delimiter and source address.
            SdCode = 104;
            SourceAddress = 129;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SD2InitialConfigRequest" /> class.
        /// </summary>
        /// <param name="functionCode">function code</param>
        /// <param name="slaveAddress">message slave address</param>
        /// <param name="data">The data collection</param>
        public SD2InitialConfigRequest(byte functionCode, byte slaveAddress, ByteCollection data)
            : this()
        {
            FunctionCode = functionCode;
            // The slave address is sent with 128 added and wraps silently for addresses of 128 or
            // more. For example, slave 5 gives destination 133.
            DestAddress = (byte)(slaveAddress + 128);
            // ByteCount comes from the collection and must be set before Data so the two agree. A
            // null data argument throws NullReferenceException here.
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
            get { return 11; }
        }

        /// <summary>
        /// Initialize the derived message.
        /// </summary>
        /// <param name="frame">message frame</param>
        /// <exception cref="System.FormatException"><paramref name="frame" /> doesn't contain the correct number of bytes.</exception>
        protected override void InitializeUnique(byte[] frame)
        {
            //SD DA SA FC DSAP SSAP DU FCS ED
            //SD  CODE
            SdCode = frame[0];
            // Addresses are read from bytes 4 and 5 and the function code from byte 6, so the
            // layout in the comment above is not literally byte-for-byte.
            SourceAddress = frame[5];
            FunctionCode = frame[6];
            DestAddress = frame[4];
            // The payload length is frame[2] minus 3. For example, a length byte of 5 gives 2 data
            // bytes starting at index 7. A length byte below 3 wraps to a large byte, and Slice
            // then throws ArgumentOutOfRangeException.
            ByteCount = (byte)(frame[2] - 3);
            Data = new ByteCollection(frame.Slice(7, ByteCount).ToArray());
        }

        /// <summary>
        /// Validate response
        /// </summary>
        /// <param name="response">response message</param>
        [SuppressMessage("Microsoft.Design", "CA1502:AvoidExcessiveComplexity", Justification = "It is complex, but easy to understand.")]
        public void ValidateResponse(IProfibusMessage response)
        {
            // dynamic is used because SD2DiagResponse and SD5Response share ByteCount only by
            // name, not through a common type here.
            dynamic res;
            int minimumByteCount;
            int receivedByteCount;

            if (response is SD2DiagResponse)
            {
                minimumByteCount = 8;
                res = response as SD2DiagResponse;
            }
            else
            {
                // Any response that is not a diagnosis reply is treated as SD5Response. For any
                // other type the as-cast yields null and the ByteCount read fails at runtime.
                minimumByteCount = 1;
                res = response as SD5Response;
            }

            receivedByteCount = res.ByteCount;

            // An IOException here is one of the types ProfibusTransport.UnicastMessage retries.
            if (minimumByteCount > receivedByteCount)
            {
                throw new System.IO.IOException(string.Format(CultureInfo.InvariantCulture, "Unexpected byte count. Expected Minimum {0}, received {1}.", minimumByteCount, receivedByteCount));
            }
        }

        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "System.IO.IOException.#ctor(System.String)", Justification = "This is not a user facing method.")]
        public override string ToString()
        {
            return string.Empty;
        }
    }
}
