using System;
using System.Linq;
using GARDERA.ZENRIREX.Modbus.Base;

namespace GARDERA.ZENRIREX.Modbus
{
    /// <summary>
    /// Link to a meter through the broker: each Modbus RTU frame is published on the meter's down
    /// topic behind the four routing bytes, and the replies on its up topic carry four routing bytes
    /// in front of the RTU frame.
    /// </summary>
    public class RcMqtt350Client : MqttTransportClient
    {
        private readonly Rc350MqttSettings _meterSettings;

        public RcMqtt350Client(ClientSettings settings, Rc350MqttSettings meterSettings)
        {
            ServerAddress = settings.ServerAddress;
            ServerPort = settings.ServerPort;
            SslEnabled = settings.SslEnabled;
            ClientId = settings.ClientId;
            UserName = settings.UserName;
            Password = settings.Password;
            ConnectionTimeout = settings.ConnectionTimeout;
            KeepAliveSeconds = (ushort)((settings.KeepAlivePeriod + 999) / 1000);
            ReadTimeout = settings.ReceiveTimeout;
            WriteTimeout = settings.PublishTimeout;
            CleanSession = meterSettings.CleanSession;
            QosLevel = meterSettings.QosLevel;
            _meterSettings = meterSettings;
        }

        protected override string PublishTopic
        {
            get { return _meterSettings.PublishTopic; }
        }

        protected override string[] SubscribeTopics
        {
            get { return new[] { _meterSettings.SubscribeTopic }; }
        }

        protected override byte[] WrapFrame(byte[] frame)
        {
            return (_meterSettings.ActiveDestination ?? new byte[0]).Concat(frame).ToArray();
        }

        protected override byte[] UnwrapFrame(string topic, byte[] payload)
        {
            int routingLength = (_meterSettings.ActiveDestination ?? new byte[0]).Length;
            return payload.Length > routingLength ? payload.Skip(routingLength).ToArray() : null;
        }
    }

    /// <summary>
    /// The meter link of a parallel batch download, one per device with its own MQTT connection.
    /// </summary>
    public class RcMqtt350MultiClient : RcMqtt350Client
    {
        public RcMqtt350MultiClient(ClientSettings settings, Rc350MqttSettings meterSettings)
            : base(settings, meterSettings)
        {
        }
    }
}
