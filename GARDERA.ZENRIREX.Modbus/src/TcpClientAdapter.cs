using System;
using System.IO;
using System.Net.Sockets;

namespace GARDERA.ZENRIREX.Modbus
{
    /// <summary>
    /// Provides a wrapper for a connected TCP client, used both for Modbus TCP and for RTU frames
    /// carried over a socket.
    /// </summary>
    public class TcpClientAdapter : IStreamResource
    {
        private TcpClient _tcpClient;

        public TcpClientAdapter(TcpClient tcpClient)
        {
            _tcpClient = tcpClient;
        }

        public int ReadTimeout
        {
            get { return _tcpClient.GetStream().ReadTimeout; }
            set { _tcpClient.GetStream().ReadTimeout = value; }
        }

        public int WriteTimeout
        {
            get { return _tcpClient.GetStream().WriteTimeout; }
            set { _tcpClient.GetStream().WriteTimeout = value; }
        }

        /// <summary>
        /// Drops whatever the socket already holds, so the next read sees only the reply to the next
        /// request.
        /// </summary>
        public void DiscardInBuffer()
        {
            NetworkStream stream = _tcpClient.GetStream();
            var buffer = new byte[256];
            while (stream.DataAvailable)
            {
                if (stream.Read(buffer, 0, buffer.Length) == 0)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// A socket read timeout surfaces as TimeoutException, and a connection closed by the peer as
        /// IOException.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            int n;
            try
            {
                n = _tcpClient.GetStream().Read(buffer, offset, count);
            }
            catch (IOException ex)
            {
                var socketError = ex.InnerException as SocketException;
                if (socketError != null && (socketError.SocketErrorCode == SocketError.TimedOut || socketError.SocketErrorCode == SocketError.WouldBlock))
                {
                    throw new TimeoutException("The device did not answer in time.", ex);
                }
                throw;
            }

            if (n == 0)
            {
                throw new IOException("The connection was closed by the remote side.");
            }
            return n;
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            _tcpClient.GetStream().Write(buffer, offset, count);
        }

        public void Dispose()
        {
            if (_tcpClient != null)
            {
                _tcpClient.Close();
                _tcpClient = null;
            }
        }
    }
}
