namespace GARDERA.ZENRIREX.Modbus.Common.Exception
{
    /// <summary>
    /// A failure of an MQTT link (connecting, a refused connection, the broker gone), with the
    /// M2Mqtt exception as inner exception where there is one.
    /// </summary>
    [System.Serializable]
    public class MqttServiceException : System.Exception
    {
        public MqttServiceException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        protected MqttServiceException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
