namespace GARDERA.ZENRIREX.Modbus
{
    /// <summary>
    /// Broker and client settings of the gateway and meter MQTT links. XML-serializable: callers
    /// deep-copy it with XmlSerializer. Times are in milliseconds.
    /// </summary>
    public class ClientSettings
    {
        public ClientSettings()
        {
            TopicPrefix = string.Empty;
            ConnectionTimeout = 3000;
            KeepAlivePeriod = 60000;
            PublishTimeout = 3000;
            ReceiveTimeout = 3000;
        }

        /// <summary>
        /// The id names the device (gateway) the link reaches and is the MQTT client id unless
        /// <see cref="ClientId"/> is set to another one afterwards.
        /// </summary>
        public ClientSettings(string serverAddress, ushort serverPort, string clientId)
            : this()
        {
            ServerAddress = serverAddress;
            ServerPort = serverPort;
            ClientId = clientId;
            DeviceId = clientId;
        }

        public string ServerAddress { get; set; }

        public ushort ServerPort { get; set; }

        /// <summary>
        /// The MQTT client id.
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        /// The device the topics of the gateway link are named by.
        /// </summary>
        public string DeviceId { get; set; }

        public string TopicPrefix { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public bool SslEnabled { get; set; }

        public int ConnectionTimeout { get; set; }

        public int KeepAlivePeriod { get; set; }

        public int PublishTimeout { get; set; }

        public int ReceiveTimeout { get; set; }
    }
}
