namespace GARDERA.ZENRIREX.Modbus
{
    /// <summary>
    /// The Modbus RTU stream of a device connected to a <see cref="QualatiaServer"/>: each frame
    /// written is forwarded to the device, and what it forwards back is read. The server stays
    /// owned by its caller.
    /// </summary>
    public class QualatiaModbusRtuClient : IStreamResource
    {
        private readonly QualatiaServer _server;

        public QualatiaModbusRtuClient(QualatiaServer server)
        {
            _server = server;
            ReadTimeout = server.ReadTimeout;
            WriteTimeout = server.WriteTimeout;
        }

        public int ReadTimeout { get; set; }

        public int WriteTimeout { get; set; }

        public void DiscardInBuffer()
        {
            _server.DiscardData();
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            return _server.ReadData(buffer, offset, count, ReadTimeout);
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            var frame = new byte[count];
            System.Array.Copy(buffer, offset, frame, 0, count);
            _server.SendData(frame);
        }

        public void Dispose()
        {
        }
    }
}
