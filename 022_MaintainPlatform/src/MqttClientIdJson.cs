/*
 * Wraps a single token string and nothing else.
 */
namespace MaintainPlatform
{
    public class MqttClientIdJson
    {
        public string token { get; set; }
    }
}
