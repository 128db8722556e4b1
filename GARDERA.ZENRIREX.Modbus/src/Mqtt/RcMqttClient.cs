/*
 * Forwards Modbus RTU frames unchanged to one gateway channel and also answers gateway pings. The
 * constructor builds the topic root from the prefix and device id. The frame topics add the
 * channel index, and the pong topic is subscribed alongside the reply topic. Ping publishes a ping
 * and waits on _pingLock, and UnwrapFrame intercepts pong messages on the receive thread. It
 * stores the description, wakes Ping, and returns null so the text never reaches Read.
 */
using System;
using System.Text;
using System.Threading;
using GARDERA.ZENRIREX.Modbus.Base;

namespace GARDERA.ZENRIREX.Modbus
{
    /// <summary>
    /// Link to a device behind a remote gateway: Modbus RTU frames for one gateway channel go out
    /// on "{TopicPrefix}/{DeviceId}/down/{channel}" and come back on ".../up/{channel}".
    /// </summary>
    public class RcMqttClient : MqttTransportClient
    {
        private readonly string _topicRoot;
        private readonly byte _channelIndex;
        /// <summary>
        /// Serializes Ping calls and is the monitor the pong handler pulses.
        /// </summary>
        private readonly object _pingLock = new object();
        private string _gatewayDescription;

        public RcMqttClient(ClientSettings settings, byte channelIndex)
        {
            ServerAddress = settings.ServerAddress;
            ServerPort = settings.ServerPort;
            SslEnabled = settings.SslEnabled;
            ClientId = settings.ClientId;
            UserName = settings.UserName;
            Password = settings.Password;
            ConnectionTimeout = settings.ConnectionTimeout;
            // Rounds milliseconds up to whole seconds, so 60000 gives 60.
            KeepAliveSeconds = (ushort)((settings.KeepAlivePeriod + 999) / 1000);
            ReadTimeout = settings.ReceiveTimeout;
            WriteTimeout = settings.PublishTimeout;
            CleanSession = true;
            QosLevel = 1;
            // For example, prefix "gw" and DeviceId "A1" give "gw/A1". An empty prefix gives just
            // "A1", so the down topic for channel 2 is "A1/down/2".
            _topicRoot = string.IsNullOrEmpty(settings.TopicPrefix) ? settings.DeviceId : settings.TopicPrefix + "/" + settings.DeviceId;
            _channelIndex = channelIndex;
        }

        protected override string PublishTopic
        {
            get { return string.Format("{0}/down/{1}", _topicRoot, _channelIndex); }
        }

        protected override string[] SubscribeTopics
        {
            get { return new[] { string.Format("{0}/up/{1}", _topicRoot, _channelIndex), _topicRoot + "/pong" }; }
        }

        /// <summary>
        /// Asks the gateway for its description (published on ".../ping", answered as text on
        /// ".../pong"); throws TimeoutException when no answer comes within ReadTimeout.
        /// </summary>
        public string Ping()
        {
            lock (_pingLock)
            {
                // Cleared first so an answer left from an earlier ping is not returned.
                _gatewayDescription = null;
                // Published at QoS 0. It throws IOException when the link is not open.
                PublishMessage(_topicRoot + "/ping", new byte[0]);
                DateTime deadline = DateTime.UtcNow.AddMilliseconds(ReadTimeout);
                while (_gatewayDescription == null)
                {
                    int remaining = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                    if (remaining <= 0)
                    {
                        throw new TimeoutException("The gateway did not answer the ping.");
                    }
                    // Wait releases _pingLock so UnwrapFrame can store the answer and pulse. The
                    // loop then rechecks the description and the remaining time.
                    Monitor.Wait(_pingLock, remaining);
                }
                return _gatewayDescription;
            }
        }

        protected override byte[] UnwrapFrame(string topic, byte[] payload)
        {
            // Exact string match. Every other topic, including the channel's up topic, passes its
            // payload to the Modbus stream unchanged.
            if (topic != _topicRoot + "/pong")
            {
                return payload;
            }

            lock (_pingLock)
            {
                _gatewayDescription = Encoding.UTF8.GetString(payload);
                Monitor.PulseAll(_pingLock);
            }
            // Null keeps the pong text out of the byte stream that Read returns.
            return null;
        }
    }
}
