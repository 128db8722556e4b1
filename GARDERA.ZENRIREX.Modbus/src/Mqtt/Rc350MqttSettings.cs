namespace GARDERA.ZENRIREX.Modbus
{
    /// <summary>
    /// Topics and routing of a meter's MQTT link: requests go out on the publish topic and replies
    /// come in on the subscribe topic.
    /// </summary>
    public class Rc350MqttSettings
    {
        /// <param name="publishTopic">Topic the requests are published on, e.g. ".../{sn}/down".</param>
        /// <param name="subscribeTopic">Topic the replies come on, e.g. ".../{sn}/up".</param>
        /// <param name="activeDestination">Four routing bytes put in front of every RTU frame sent; the
        /// replies carry four routing bytes in front too.</param>
        /// <param name="cleanSession">Whether the broker drops the session when the link ends.</param>
        /// <param name="qosLevel">QoS of the subscription and of the requests (0 or 1).</param>
        public Rc350MqttSettings(string publishTopic, string subscribeTopic, byte[] activeDestination, bool cleanSession, byte qosLevel)
        {
            PublishTopic = publishTopic;
            SubscribeTopic = subscribeTopic;
            ActiveDestination = activeDestination;
            CleanSession = cleanSession;
            QosLevel = qosLevel;
        }

        public string PublishTopic { get; private set; }

        public string SubscribeTopic { get; private set; }

        public byte[] ActiveDestination { get; private set; }

        public bool CleanSession { get; private set; }

        public byte QosLevel { get; private set; }

        public string DeviceSerialNumber { get; set; }
    }
}
