using GARDERA.ZENRIREX.Modbus.Base;

namespace GARDERA.ZENRIREX.Modbus
{
    /// <summary>
    /// Link to a power-quality meter through the broker: Modbus TCP frames are published on the
    /// command topic, and the meter answers on either reply topic.
    /// </summary>
    public class MqttPqClient : MqttTransportClient
    {
        private readonly PqClientSettings _settings;

        public MqttPqClient(PqClientSettings settings)
        {
            ServerAddress = settings.ServerAddress;
            ServerPort = settings.ServerPort;
            SslEnabled = settings.SslEnabled;
            ClientId = settings.ClientId;
            UserName = settings.UserName;
            Password = settings.Password;
            ConnectionTimeout = settings.ConnectionTimeout;
            KeepAliveSeconds = (ushort)settings.KeepAlivePeriod;
            ReadTimeout = settings.ReceiveTimeout;
            WriteTimeout = settings.PublishTimeout;
            CleanSession = true;
            QosLevel = 1;
            _settings = settings;
        }

        protected override string PublishTopic
        {
            get { return _settings.PublishTopic; }
        }

        protected override string[] SubscribeTopics
        {
            get { return new[] { _settings.SubscribTopic, _settings.SubscribTopic2 }; }
        }
    }
}
