/*
 * Sets up the shared MQTT transport for a device behind a cloud IoT gateway: the broker settings
 * are copied, the session is clean with QoS 1, and the command and reply topics come from the
 * product key and device name.
 */
using System;
using GARDERA.ZENRIREX.Modbus.Base;

namespace GARDERA.ZENRIREX.Modbus
{
    /// <summary>
    /// Link to a device through a cloud IoT gateway: Modbus TCP frames are published on
    /// "/device/{product}/{device}/cmd" and answered on ".../cmd_reply".
    /// </summary>
    public class CloudClient : MqttTransportClient
    {
        private readonly string _topicRoot;

        public CloudClient(CloudSettings settings)
        {
            ServerAddress = settings.ServerAddress;
            ServerPort = settings.ServerPort;
            SslEnabled = settings.SslEnabled;
            // Each instance gets a fresh GUID, so separate links do not share a client id at the
            // broker.
            ClientId = Guid.NewGuid().ToString();
            UserName = settings.UserName;
            Password = settings.Password;
            ConnectionTimeout = settings.ConnectionTimeout;
            // Rounds milliseconds up to whole seconds: 60000 gives 60 and 1500 gives 2.
            KeepAliveSeconds = (ushort)((settings.KeepAlivePeriod + 999) / 1000);
            CleanSession = true;
            QosLevel = 1;
            _topicRoot = string.Format("/device/{0}/{1}", settings.ProductKey, settings.DeviceName);
        }

        protected override string PublishTopic
        {
            get { return _topicRoot + "/cmd"; }
        }

        protected override string[] SubscribeTopics
        {
            get { return new[] { _topicRoot + "/cmd_reply" }; }
        }
    }
}
