using System;

namespace GARDERA.ZENRIREX.Modbus
{
    /// <summary>
    /// Represents a resource providing a stream: a serial port, a socket or a tunnelling client.
    /// </summary>
    public interface IStreamResource : IDisposable
    {
        /// <summary>
        /// Gets or sets the amount of time a read operation blocks waiting for data.
        /// </summary>
        int ReadTimeout { get; set; }

        /// <summary>
        /// Gets or sets the amount of time a write operation blocks waiting for data.
        /// </summary>
        int WriteTimeout { get; set; }

        /// <summary>
        /// Discards the bytes received and not yet read.
        /// </summary>
        void DiscardInBuffer();

        /// <summary>
        /// Reads a block of bytes from the stream; throws <see cref="TimeoutException"/> when nothing
        /// arrives within <see cref="ReadTimeout"/>.
        /// </summary>
        /// <returns>Actual read bytes count, at least one.</returns>
        int Read(byte[] buffer, int offset, int count);

        /// <summary>
        /// Writes a block of bytes to the stream.
        /// </summary>
        void Write(byte[] buffer, int offset, int count);
    }
}
