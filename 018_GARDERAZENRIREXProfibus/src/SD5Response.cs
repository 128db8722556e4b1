using System;
using System.Linq;

namespace GARDERA.ZENRIREX.Profibus
{
    /// <summary>
    /// Read/write registers response
    /// </summary>
    public class SD5Response : AbstractProfibusMessageWithData<ByteCollection>, IProfibusMessage
    {
        public SD5Response()
        {
            // Sets the SD5 start code; the data constructor chains to this one.
            SdCode = ProfibusConstants.SD5Code;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SD5Response(ByteCollection data)
            : this()
        {
            if (data == null)
            {
                throw new ArgumentNullException("invalid data");
            }

            // Set before Data so the byte count is stored even when Data is replaced later.
            ByteCount = data.ByteCount;
            Data = data;
        }

        /// <summary>
        /// <see cref="ProfibusMessage.MinimumFrameSize"/>
        /// </summary>
        public override int MinimumFrameSize
        {
            get { return 1; }
        }

        /// <summary>
        /// Gets or sets the byte count
        /// </summary>
        public byte ByteCount
        {
            get { return MessageImpl.ByteCount.Value; }
            set { MessageImpl.ByteCount = value; }
        }

        protected override void InitializeUnique(byte[] frame)
        {
            if (frame.Length < MinimumFrameSize)
            {
                throw new FormatException("Message frame does not contain enough bytes.");
            }

            // The whole frame counts as data, so a one-byte SD5 frame yields ByteCount 1 holding
            // the start code.
            ByteCount = (byte)frame.Length;
            Data = new ByteCollection(frame.Slice(0, ByteCount).ToArray());
        }

    }
}
