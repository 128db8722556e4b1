using System;

namespace GARDERA.DRALAVIA.RemoteUpgrading
{
    /// <summary>
    /// The broker link of the upgrade client. Times are in milliseconds. Each device is reached on
    /// "{TopicPrefix}/{serial number}/down" and answers on ".../up".
    /// </summary>
    public class ClientSettings
    {
        public ClientSettings()
        {
            TopicPrefix = "garderaMeter/PMC350";
            ClientId = Guid.NewGuid().ToString();
            SslEnabled = true;
            ConnectionTimeout = 30000;
            PublishTimeout = 10000;
            ReceiveTimeout = 10000;
            KeepAlivePeriod = 30000;
        }

        /// <summary>
        /// Copies the settings; unless keepClientId is set, the copy gets a client id of its own,
        /// so every task joins the broker under a new id.
        /// </summary>
        public ClientSettings(ClientSettings settings, bool keepClientId)
        {
            ServerAddress = settings.ServerAddress;
            ServerPort = settings.ServerPort;
            ClientId = keepClientId ? settings.ClientId : Guid.NewGuid().ToString();
            TopicPrefix = settings.TopicPrefix;
            UserName = settings.UserName;
            Password = settings.Password;
            SslEnabled = settings.SslEnabled;
            ConnectionTimeout = settings.ConnectionTimeout;
            PublishTimeout = settings.PublishTimeout;
            ReceiveTimeout = settings.ReceiveTimeout;
            KeepAlivePeriod = settings.KeepAlivePeriod;
        }

        public string ServerAddress { get; set; }

        public ushort ServerPort { get; set; }

        public string ClientId { get; set; }

        public string TopicPrefix { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public bool SslEnabled { get; set; }

        public int ConnectionTimeout { get; set; }

        public int PublishTimeout { get; set; }

        public int ReceiveTimeout { get; set; }

        public int KeepAlivePeriod { get; set; }
    }
}
