// Stand-in for the M2Mqtt library (no served package gives an MQTT client for net48): the exception
// types that RemoteUpgrading's RcMqttClient and the GARDERA.ZENRIREX.Modbus MQTT transports catch.
using System;

namespace uPLibrary.Networking.M2Mqtt.Exceptions
{
    /// <summary>
    /// The client was used in a way the protocol does not allow, for example publishing while not
    /// connected.
    /// </summary>
    public class MqttClientException : Exception
    {
        public MqttClientException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Sending to or receiving from the broker failed on a connected link.
    /// </summary>
    public class MqttCommunicationException : Exception
    {
        public MqttCommunicationException(Exception inner)
            : base(inner.Message, inner)
        {
        }
    }

    /// <summary>
    /// The connection to the broker could not be made.
    /// </summary>
    public class MqttConnectionException : Exception
    {
        public MqttConnectionException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// The broker did not acknowledge in time.
    /// </summary>
    public class MqttTimeoutException : Exception
    {
        public MqttTimeoutException()
            : base("The broker did not answer in time.")
        {
        }
    }
}
