namespace GARDERA.ZENRIREX.Profibus
{
    /// <summary>
    /// Represents Profibus message data
    /// </summary>
    public interface IProfibusMessageDataCollection
    {
        /// <summary>
        /// Gets the network bytes that represent this collection.
        /// </summary>
        byte[] NetworkBytes { get; }

        /// <summary>
        /// Gets the number of bytes in this collection.
        /// </summary>
        byte ByteCount { get; }
    }
}
