using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace GARDERA.ZENRIREX.Profibus
{
    /// <summary>
    /// APIs for messages using the profibus protocol.
    /// </summary>
    public abstract class AbstractProfibusMessage
    {
        /// <summary>
        /// Every property of the message forwards to this single implementation object, so the
        /// derived types share one store for header fields and data.
        /// </summary>
        private readonly ProfibusMessageImpl _messageImpl;

        /// <summary>
        /// Initializes a new instance of the <see cref="AbstractProfibusMessage" /> class.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1012:AbstractTypesShouldNotHaveConstructors", Justification = "This class should only be inherited by types in this assembly.")]
        internal AbstractProfibusMessage()
        {
            _messageImpl = new ProfibusMessageImpl();
        }

        /// <summary>
        /// Gets the minimum size of a valid message frame received from another device.
        /// </summary>
        public abstract int MinimumFrameSize { get; }

        /// <summary>
        /// Gets or sets the start delimiter code.
        /// </summary>
        public byte SdCode
        {
            get
            {
                return _messageImpl.SdCode;
            }
            set
            {
                _messageImpl.SdCode = value;
            }
        }

        /// <summary>
        /// Gets or sets message destination address.
        /// </summary>
        public byte DestAddress
        {
            get
            {
                return _messageImpl.DestAddress;
            }
            set
            {
                _messageImpl.DestAddress = value;
            }
        }

        /// <summary>
        /// Gets or sets message source address.
        /// </summary>
        public byte SourceAddress
        {
            get
            {
                return _messageImpl.SourceAddress;
            }
            set
            {
                _messageImpl.SourceAddress = value;
            }
        }

        /// <summary>
        /// Gets or sets application protocol function code.
        /// </summary>
        public byte FunctionCode
        {
            get
            {
                return _messageImpl.FunctionCode;
            }
            set
            {
                _messageImpl.FunctionCode = value;
            }
        }

        /// <summary>
        /// Gets protocol frame which can be sent out via an <see cref="IStreamResource" />.
        /// </summary>
        public byte[] MessageFrame
        {
            get { return _messageImpl.MessageFrame; }
        }

        /// <summary>
        /// Gets the data part of the protocol frame.
        /// </summary>
        public byte[] DataFrame
        {
            get { return _messageImpl.DataFrame; }
        }

        /// <summary>
        /// Gets internal implementation of the ProfibusMessage.
        /// </summary>
        internal ProfibusMessageImpl MessageImpl
        {
            get { return _messageImpl; }
        }

        /// <summary>
        /// Initialize the message from a profibus frame.
        /// </summary>
        /// <param name="frame">message frame</param>
        public void Initialize(Byte[] frame)
        {
            // The message text is passed as the parameter name of ArgumentNullException, not as
            // its message.
            if (frame == null) { throw new ArgumentNullException("Argument frame cannot be null."); }
            // Derived types may index into the frame without their own length check only because
            // this runs first. Initialize is the public entry that guarantees it.
            if (frame.Length < MinimumFrameSize) { throw new FormatException(string.Format(CultureInfo.InvariantCulture, "Message frame must contain at least {0} bytes of data.", MinimumFrameSize)); }

            InitializeUnique(frame);
        }

        /// <summary>
        /// Initialize the derived message.
        /// </summary>
        /// <param name="frame">message frame</param>
        protected abstract void InitializeUnique(byte[] frame);
    }
}
