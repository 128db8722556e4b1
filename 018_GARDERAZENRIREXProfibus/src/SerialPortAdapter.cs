using System.Diagnostics.CodeAnalysis;
using System.IO.Ports;

namespace GARDERA.ZENRIREX.Profibus
{
    /// <summary>
    /// Provides a wrapper for serial port access.
    /// </summary>
    public class SerialPortAdapter : IStreamResource
    {
        /// <summary>
        /// Serial port for this transport resource
        /// </summary>
        private SerialPort _serialPort;

        /// <summary>
        /// Internal storage for enable RTS/DTS
        /// </summary>
        private bool _enableRtsDts;

        /// <summary>
        /// Initializes a new instance of the <see cref="SerialPortAdapter"/> class.
        /// </summary>
        /// <param name="serialPort">The serial port.</param>
        public SerialPortAdapter(SerialPort serialPort)
        {
            // The adapter takes ownership of the port and disposes it in Dispose.
            _serialPort = serialPort;
            // Only affects line-based SerialPort calls. The byte Read and Write below do not use
            // it.
            _serialPort.NewLine = "\r\n";
            // Setting the property rather than the field also drives the RTS and DTR lines on the
            // port at construction.
            EnableRtsDts = true;            
        }

        /// <summary>
        /// The infinite timeout value.
        /// </summary>
        public int InfiniteTimeout
        {
            // SerialPort.InfiniteTimeout is -1.
            get { return SerialPort.InfiniteTimeout; }
        }

        /// <summary>
        /// Gets or sets the time before an incoming operation times out.
        /// </summary>
        public int ReadTimeout
        {
            get { return _serialPort.ReadTimeout; }
            set { _serialPort.ReadTimeout = value; }
        }

        /// <summary>
        /// Gets or sets the time before an outgoing operation times out.
        /// </summary>
        public int WriteTimeout
        {
            get { return _serialPort.WriteTimeout; }
            set { _serialPort.WriteTimeout = value; }
        }

        /// <summary>
        /// Gets or sets the time before a single byte read in a Message operation times out.
        /// </summary>
        public int ReadHeaderTimeout { get; set; }

        /// <summary>
        /// Gets or sets the time before a single byte write in a Message operation times out.
        /// </summary>
        public int WriteHeaderTimeout { get; set; }

        /// <summary>
        /// Gets or sets if the RTS and DTR signals are enabled.
        /// </summary>
        public bool EnableRtsDts
        {
            get
            {
                return _enableRtsDts;
            }

            set
            {
                // The cached flag and both port lines are always set together, so the getter
                // reflects the port state set here.
                _enableRtsDts = value;
                this._serialPort.RtsEnable = _enableRtsDts;
                this._serialPort.DtrEnable = _enableRtsDts;
            }
        }

        /// <summary>
        /// Clears the serial port buffer.
        /// </summary>
        public void DiscardInBuffer()
        {
            _serialPort.DiscardInBuffer();
        }

        /// <summary>
        /// Read data from the serial port.
        /// </summary>
        /// <param name="buffer">The data to read from the serial port.</param>
        /// <param name="offset">The offset at to write to in the buffer.</param>
        /// <param name="count">The number of bytes to read from the port.</param>
        /// <returns>The number of bytes read.</returns>
        public int Read(byte[] buffer, int offset, int count)
        {
            // SerialPort.Read may return fewer bytes than requested and throws TimeoutException
            // when ReadTimeout elapses.
            return _serialPort.Read(buffer, offset, count);
        }

        /// <summary>
        /// Writes to the serial port.
        /// </summary>
        /// <param name="buffer">The data to write to the serial port.</param>
        /// <param name="offset">The offset to write from in the buffer.</param>
        /// <param name="count">The number of bytes to write to the port.</param>
        public void Write(byte[] buffer, int offset, int count)
        {
            _serialPort.Write(buffer, offset, count);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The port is released, so the adapter cannot be used after disposal.
                DisposableUtility.Dispose(ref _serialPort);
            }
        }
    }
}
