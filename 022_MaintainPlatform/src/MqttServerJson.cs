/*
 * Carries the MQTT server address and its plain and SSL port numbers as QueryMqttServerInfo
 * deserializes them from the platform.
 */
namespace MaintainPlatform {
    public class MqttServerJson {

        public string serverAddress { get; set; }

        public int serverPort { get; set; }

        public int serverSslPort { get; set; }

        public MqttServerJson() {
        }
    }
}
