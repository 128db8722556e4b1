namespace GARDERA.ZENRIREX.Profibus
{
    /// <summary>
    /// Represents a Profibus SD request or response message
    /// </summary>
    public interface IProfibusMessage
    {
        /// <summary>
        /// Gets or sets the SD code of the request or response.
        /// </summary>
        byte SdCode { get; set; }

        /// <summary>
        /// Gets or sets the Profibus slave/unit address
        /// </summary>
        byte DestAddress { get; set; }

        /// <summary>
        /// Gets or sets the Profibus master address
        /// </summary>
        byte SourceAddress { get; set; }


        /// <summary>
        /// Gets or sets the function code of the request or response.
        /// </summary>
        byte FunctionCode { get; set; }

        /// <summary>
        /// Gets the Profibus frame of the Profibus message that includes the header and data fields.
        /// </summary>
        byte[] MessageFrame { get; }

        /// <summary>
        /// Gets the data frame of the Profibus message that includes only the data relevant fields to the slave.
        /// </summary>
        byte[] DataFrame { get; }

        /// <summary>
        /// Initialize the request or response with the specified frame.
        /// </summary>
        /// <param name="frame">the frame to initialze the request/response with</param>
        void Initialize(byte[] frame);
    }
}
