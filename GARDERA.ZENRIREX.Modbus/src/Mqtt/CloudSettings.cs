namespace GARDERA.ZENRIREX.Modbus
{
    /// <summary>
    /// Settings of a cloud IoT gateway link; the device is named by the two parts of its id
    /// (product and device). Times are in milliseconds.
    /// </summary>
    public class CloudSettings
    {
        public CloudSettings(string serverAddress, ushort serverPort, string productKey, string deviceName)
        {
            ServerAddress = serverAddress;
            ServerPort = serverPort;
            ProductKey = productKey;
            DeviceName = deviceName;
            ConnectionTimeout = 3000;
            KeepAlivePeriod = 60000;
        }

        public string ServerAddress { get; private set; }

        public ushort ServerPort { get; private set; }

        public string ProductKey { get; private set; }

        public string DeviceName { get; private set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// 0: Modbus TCP frames.
        /// </summary>
        public int Protocol { get; set; }

        public bool SslEnabled { get; set; }

        public int ConnectionTimeout { get; set; }

        public int KeepAlivePeriod { get; set; }
    }
}
