namespace GARDERA.ZENRIREX.Modbus
{
    /// <summary>
    /// The port QualatiaServer listens on and the read and write timeouts of the device link, in
    /// milliseconds.
    /// </summary>
    public class QualatiaCommSettings
    {
        public QualatiaCommSettings()
        {
            ReadTimeout = 3000;
            WriteTimeout = 3000;
        }

        public ushort Port { get; set; }

        public int ReadTimeout { get; set; }

        public int WriteTimeout { get; set; }
    }
}
