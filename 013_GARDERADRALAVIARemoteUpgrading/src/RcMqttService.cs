using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using uPLibrary.Networking.M2Mqtt;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace GARDERA.DRALAVIA.RemoteUpgrading
{
    /// <summary>
    /// One broker connection for the devices of an upgrade task. Requests to a device go to
    /// "{TopicPrefix}/{sn}/down" and its messages come on "{TopicPrefix}/{sn}/up"; each is an
    /// RcPayload. Replies wait in the device's buffer for Receive, and every message is also
    /// raised as MessageReceived.
    /// </summary>
    public class RcMqttService
    {
        private readonly object _syncRoot = new object();
        private readonly Dictionary<string, DeviceMqttTopic> _topics = new Dictionary<string, DeviceMqttTopic>();
        private readonly Dictionary<string, List<object>> _received = new Dictionary<string, List<object>>();
        private MqttClient _client;

        public RcMqttService(ClientSettings settings)
        {
            Settings = settings;
        }

        public ClientSettings Settings { get; private set; }

        public bool HasStarted
        {
            get { return _client != null && _client.IsConnected; }
        }

        public event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>
        /// Connects and subscribes to the devices' topics. A refused connection raises
        /// ConnectMqttServerException with the broker's code; M2Mqtt's exceptions pass unchanged.
        /// </summary>
        public void Start(List<string> deviceSns)
        {
            var client = new MqttClient(Settings.ServerAddress, Settings.ServerPort, Settings.SslEnabled);
            client.Settings.TimeoutOnConnection = Settings.ConnectionTimeout;
            client.Settings.TimeoutOnReceiving = Settings.ConnectionTimeout;
            client.MqttMsgPublishReceived += OnMqttMessageReceived;
            client.ConnectionClosed += (sender, args) =>
            {
                lock (_syncRoot)
                {
                    Monitor.PulseAll(_syncRoot);
                }
            };
            byte code = client.Connect(Settings.ClientId, Settings.UserName, Settings.Password, true,
                (ushort)(Settings.KeepAlivePeriod / 1000));
            if (code != MqttMsgConnack.CONN_ACCEPTED)
            {
                throw new ConnectMqttServerException(code);
            }

            lock (_syncRoot)
            {
                _topics.Clear();
                _received.Clear();
                foreach (string sn in deviceSns)
                {
                    _topics[sn] = new DeviceMqttTopic(string.Format("{0}/{1}/up", Settings.TopicPrefix, sn),
                        string.Format("{0}/{1}/down", Settings.TopicPrefix, sn));
                    _received[sn] = new List<object>();
                }
            }
            if (deviceSns.Count > 0)
            {
                client.Subscribe(deviceSns.Select(sn => _topics[sn].subscribedTopic).ToArray(),
                    deviceSns.Select(sn => MqttMsgBase.QOS_LEVEL_AT_LEAST_ONCE).ToArray());
            }
            _client = client;
        }

        public void Stop()
        {
            MqttClient client = _client;
            _client = null;
            if (client != null)
            {
                client.Disconnect();
            }
            lock (_syncRoot)
            {
                Monitor.PulseAll(_syncRoot);
            }
        }

        /// <summary>
        /// Messages of the device are no longer taken.
        /// </summary>
        public void Unsubscribe(string sn)
        {
            lock (_syncRoot)
            {
                _topics.Remove(sn);
                _received.Remove(sn);
            }
        }

        /// <summary>
        /// Sends the request; what the device sent before it is dropped, so Receive gets the answer
        /// to this request.
        /// </summary>
        public void Pubish(string deviceClientId, RcRequestMessage msg)
        {
            DeviceMqttTopic topic;
            lock (_syncRoot)
            {
                topic = FindTopic(deviceClientId);
                _received[deviceClientId].Clear();
            }
            MqttClient client = _client;
            if (client == null)
            {
                throw new InvalidOperationException("The MQTT service has not been started.");
            }
            client.Settings.TimeoutOnReceiving = Settings.PublishTimeout;
            client.Publish(topic.publishedTopic, msg.ToBytes(), MqttMsgBase.QOS_LEVEL_AT_LEAST_ONCE, false);
        }

        /// <summary>
        /// Takes the first message of type T from the device, waiting up to ReceiveTimeout;
        /// TimeoutException when none comes.
        /// </summary>
        public T Receive<T>(string deviceClientId)
        {
            lock (_syncRoot)
            {
                DateTime deadline = DateTime.UtcNow.AddMilliseconds(Settings.ReceiveTimeout);
                while (true)
                {
                    FindTopic(deviceClientId);
                    List<object> messages = _received[deviceClientId];
                    int index = messages.FindIndex(m => m is T);
                    if (index >= 0)
                    {
                        var message = (T)messages[index];
                        messages.RemoveAt(index);
                        return message;
                    }
                    if (!HasStarted)
                    {
                        throw new InvalidOperationException("The MQTT service is not connected.");
                    }
                    int remaining = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                    if (remaining <= 0)
                    {
                        throw new TimeoutException(string.Format("Device {0} did not answer in time.", deviceClientId));
                    }
                    Monitor.Wait(_syncRoot, remaining);
                }
            }
        }

        public void DiscardReceivedInBuffer()
        {
            lock (_syncRoot)
            {
                foreach (List<object> messages in _received.Values)
                {
                    messages.Clear();
                }
            }
        }

        private DeviceMqttTopic FindTopic(string deviceClientId)
        {
            DeviceMqttTopic topic;
            if (!_topics.TryGetValue(deviceClientId, out topic))
            {
                throw new ArgumentException(string.Format("Device {0} is not served by this MQTT service.", deviceClientId));
            }
            return topic;
        }

        private void OnMqttMessageReceived(object sender, MqttMsgPublishEventArgs args)
        {
            object message = RcResponseParser.Parse(RcPayload.FromBytes(args.Message));
            if (message == null)
            {
                return;
            }
            string deviceClientId;
            lock (_syncRoot)
            {
                deviceClientId = _topics.Where(t => t.Value.subscribedTopic == args.Topic).Select(t => t.Key).FirstOrDefault();
                if (deviceClientId == null)
                {
                    return;
                }
                _received[deviceClientId].Add(message);
                Monitor.PulseAll(_syncRoot);
            }
            EventHandler<MessageReceivedEventArgs> handler = MessageReceived;
            if (handler != null)
            {
                handler(this, new MessageReceivedEventArgs(deviceClientId, message));
            }
        }
    }
}
