/*
 * Pairs the two MQTT topic strings for one device, one to subscribe to and one to publish on, both
 * fixed at construction.
 */
namespace GARDERA.DRALAVIA.RemoteUpgrading
{
    public class DeviceMqttTopic
    {
        public readonly string subscribedTopic;
        public readonly string publishedTopic;
        public DeviceMqttTopic(string subscribedTopic, string publishedTopic)
        {
            this.subscribedTopic = subscribedTopic;
            this.publishedTopic = publishedTopic;
        }
    }
}
