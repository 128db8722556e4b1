using System;
using System.Globalization;
using System.IO;
using System.Linq;
using GARDERA.ZENRIREX.Modbus;

namespace GARDERA.ZENRIREX.FixedHeaderModbus
{
    /// <summary>
    /// Puts the fixed header in front of every frame written and takes it off the front of every
    /// response, so the Modbus framing underneath stays unchanged.
    /// </summary>
    internal class FixedHeaderStreamResource : IStreamResource
    {
        private IStreamResource _streamResource;

        /// <summary>
        /// Set by a write, cleared once the header of the response has been read.
        /// </summary>
        private bool _responseHeaderPending;

        public FixedHeaderStreamResource(IStreamResource streamResource)
        {
            _streamResource = streamResource;
            Header = new byte[0];
        }

        public byte[] Header { get; set; }

        public int ReadTimeout
        {
            get { return _streamResource.ReadTimeout; }
            set { _streamResource.ReadTimeout = value; }
        }

        public int WriteTimeout
        {
            get { return _streamResource.WriteTimeout; }
            set { _streamResource.WriteTimeout = value; }
        }

        public void DiscardInBuffer()
        {
            _streamResource.DiscardInBuffer();
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            byte[] frame = Header.Concat(buffer.Skip(offset).Take(count)).ToArray();
            _streamResource.Write(frame, 0, frame.Length);
            _responseHeaderPending = true;
        }

        /// <summary>
        /// The first read after a write consumes the response's header and checks it.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            if (_responseHeaderPending)
            {
                var header = new byte[Header.Length];
                int read = 0;
                while (read < header.Length)
                {
                    read += _streamResource.Read(header, read, header.Length - read);
                }
                _responseHeaderPending = false;

                if (!header.SequenceEqual(Header))
                {
                    throw new IOException(string.Format(CultureInfo.InvariantCulture,
                        "Response header {0} does not match the fixed header {1}.",
                        BitConverter.ToString(header), BitConverter.ToString(Header)));
                }
            }

            return _streamResource.Read(buffer, offset, count);
        }

        public void Dispose()
        {
            if (_streamResource != null)
            {
                _streamResource.Dispose();
                _streamResource = null;
            }
        }
    }
}
