// Stand-in for the M2Mqtt library: the received-message event and the QoS and CONNACK constants.
using System;

namespace uPLibrary.Networking.M2Mqtt.Messages
{
    public delegate void MqttMsgPublishEventHandler(object sender, MqttMsgPublishEventArgs e);

    public class MqttMsgPublishEventArgs : EventArgs
    {
        public MqttMsgPublishEventArgs(string topic, byte[] message, byte qosLevel, bool retain)
        {
            Topic = topic;
            Message = message;
            QosLevel = qosLevel;
            Retain = retain;
        }

        public string Topic { get; private set; }

        public byte[] Message { get; private set; }

        public byte QosLevel { get; private set; }

        public bool Retain { get; private set; }
    }

    /// <summary>
    /// Only QoS 0 and 1 are defined here, while M2Mqtt's MqttMsgBase also defines
    /// QOS_LEVEL_EXACTLY_ONCE.
    /// </summary>
    public static class MqttMsgBase
    {
        public const byte QOS_LEVEL_AT_MOST_ONCE = 0x00;
        public const byte QOS_LEVEL_AT_LEAST_ONCE = 0x01;
    }

    public static class MqttMsgConnack
    {
        public const byte CONN_ACCEPTED = 0x00;
    }
}
