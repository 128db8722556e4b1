using System.IO.Ports;

namespace GARDERA.ZENRIREX.Modbus
{
    /// <summary>
    /// Provides a wrapper for serial port access.
    /// </summary>
    public class SerialPortAdapter : IStreamResource
    {
        private SerialPort _serialPort;

        /// <summary>
        /// The adapter takes ownership of the port and disposes it in Dispose; the RTS and DTR lines
        /// stay as the caller set them.
        /// </summary>
        public SerialPortAdapter(SerialPort serialPort)
        {
            _serialPort = serialPort;
        }

        public int ReadTimeout
        {
            get { return _serialPort.ReadTimeout; }
            set { _serialPort.ReadTimeout = value; }
        }

        public int WriteTimeout
        {
            get { return _serialPort.WriteTimeout; }
            set { _serialPort.WriteTimeout = value; }
        }

        public void DiscardInBuffer()
        {
            _serialPort.DiscardInBuffer();
        }

        /// <summary>
        /// SerialPort.Read may return fewer bytes than requested and throws TimeoutException when
        /// ReadTimeout elapses.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            return _serialPort.Read(buffer, offset, count);
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            _serialPort.Write(buffer, offset, count);
        }

        public void Dispose()
        {
            DisposableUtility.Dispose(ref _serialPort);
        }
    }
}
