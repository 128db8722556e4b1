using System;

namespace GARDERA.ZENRIREX.Profibus
{
    /// <summary>
    /// Represents a resource providing a stream.
    /// </summary>
    public interface IStreamResource : IDisposable
    {
        /// <summary>
        /// Gets the infinite timeout constant.
        /// </summary>
        int InfiniteTimeout { get; }

        /// <summary>
        /// Gets or sets the amount of time a read operation blocks waiting for data.
        /// </summary>
        int ReadTimeout { get; set; }

        /// <summary>
        /// Gets or sets the amount of time a write operation blocks waiting for data.
        /// </summary>
        int WriteTimeout { get; set; }

        /// <summary>
        /// 通讯接口没有可读写数据时，等待数据的超时时间。
        /// </summary>
        int ReadHeaderTimeout { get; set; }

        /// <summary>
        /// 通讯接口没有可读写数据时，等待数据的超时时间。
        /// </summary>
        int WriteHeaderTimeout { get; set; }

        /// <summary>
        /// Gets or sets the value indicating whether Directin set LineControls 485.
        /// </summary>
        bool EnableRtsDts { get; set; }

        /// <summary>
        /// Discards the serial port's receive buffer
        /// </summary>
        void DiscardInBuffer();

        /// <summary>
        /// Reads a block of bytes from the stream.
        /// </summary>
        /// <param name="buffer">the buffer to receive data</param>
        /// <param name="offset">the start offset in buffer</param>
        /// <param name="count">the maximum bytes to copy to the buffer</param>
        /// <returns>Actual readed bytes count.</returns>
        int Read(byte[] buffer, int offset, int count);

        /// <summary>
        /// Writes a block of bytes to the stream.
        /// </summary>
        /// <param name="buffer">the buffer to retrieve data to write</param>
        /// <param name="offset">the start offset in buffer</param>
        /// <param name="count">the maximum bytes to copy to the stream</param>
        void Write(byte[] buffer, int offset, int count);
    }
}
