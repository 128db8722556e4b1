namespace GARDERA.ZENRIREX.Modbus
{
    /// <summary>
    /// Settings of a power-quality meter's MQTT link. Timeouts are in milliseconds, the keep-alive
    /// period in seconds.
    /// </summary>
    public class PqClientSettings
    {
        public string ServerAddress { get; set; }

        public ushort ServerPort { get; set; }

        public string ClientId { get; set; }

        public int ConnectionTimeout { get; set; }

        public int KeepAlivePeriod { get; set; }

        public int PublishTimeout { get; set; }

        public int ReadFileTimeout { get; set; }

        public int ReceiveTimeout { get; set; }

        public int WriteFileTimeout { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public bool SslEnabled { get; set; }

        /// <summary>
        /// Topic the Modbus TCP requests are published on.
        /// </summary>
        public string PublishTopic { get; set; }

        /// <summary>
        /// The two topics the meter replies on.
        /// </summary>
        public string SubscribTopic { get; set; }

        public string SubscribTopic2 { get; set; }

        public int ProTo { get; set; }

        public int ChildDevId { get; set; }
    }
}
