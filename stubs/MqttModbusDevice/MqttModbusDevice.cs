// Stand-in for a meter or gateway that reaches the program through an MQTT broker (the real device
// can't be had): joins the broker, answers the Modbus frames published on its down topic from a
// ModbusSlave register map, and publishes the answers on its up topic.
using System;
using System.Linq;
using System.Text;
using ModbusDevice;
using uPLibrary.Networking.M2Mqtt;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace MqttModbusDevice
{
    public class MqttDevice : IDisposable
    {
        private readonly string _brokerHost;
        private readonly int _brokerPort;
        private MqttClient _client;

        /// <param name="modbusTcp">Modbus TCP frames (power-quality and cloud links) rather than RTU.</param>
        /// <param name="routingLength">Routing bytes in front of each frame (4 on meter links), echoed in the answer.</param>
        public MqttDevice(ModbusSlave slave, string brokerHost, int brokerPort, string downTopic, string upTopic, bool modbusTcp, int routingLength)
        {
            Slave = slave;
            _brokerHost = brokerHost;
            _brokerPort = brokerPort;
            DownTopic = downTopic;
            UpTopic = upTopic;
            ModbusTcp = modbusTcp;
            RoutingLength = routingLength;
        }

        public ModbusSlave Slave { get; private set; }

        public string DownTopic { get; private set; }

        public string UpTopic { get; private set; }

        public bool ModbusTcp { get; private set; }

        public int RoutingLength { get; private set; }

        /// <summary>
        /// When set, a message on PingTopic is answered with Description on PongTopic (gateways).
        /// </summary>
        public string PingTopic { get; set; }

        public string PongTopic { get; set; }

        public string Description { get; set; }

        public void Start()
        {
            _client = new MqttClient(_brokerHost, _brokerPort, false);
            _client.MqttMsgPublishReceived += OnMessage;
            byte code = _client.Connect("device-" + Guid.NewGuid().ToString("N"), null, null, true, 60);
            if (code != MqttMsgConnack.CONN_ACCEPTED)
            {
                throw new InvalidOperationException("The broker refused the device, code " + code);
            }

            string[] topics = PingTopic == null ? new[] { DownTopic } : new[] { DownTopic, PingTopic };
            _client.Subscribe(topics, topics.Select(t => MqttMsgBase.QOS_LEVEL_AT_LEAST_ONCE).ToArray());
            Slave.Log.WriteLine("MQTT device {0} on {1}:{2}, listening on {3}, answering on {4}", Slave.SlaveAddress, _brokerHost, _brokerPort, DownTopic, UpTopic);
        }

        public void Dispose()
        {
            if (_client != null)
            {
                _client.Disconnect();
            }
        }

        /// <summary>
        /// A failure to answer (the link just closed) is printed, not thrown on the client's thread.
        /// </summary>
        private void OnMessage(object sender, MqttMsgPublishEventArgs args)
        {
            try
            {
                Answer(args);
            }
            catch (Exception ex)
            {
                Slave.Log.WriteLine("cannot answer: {0}", ex.Message);
            }
        }

        private void Answer(MqttMsgPublishEventArgs args)
        {
            if (args.Topic == PingTopic)
            {
                Slave.Log.WriteLine("ping, answering {0}", Description);
                _client.Publish(PongTopic, Encoding.UTF8.GetBytes(Description ?? string.Empty), MqttMsgBase.QOS_LEVEL_AT_MOST_ONCE, false);
                return;
            }
            if (args.Message.Length <= RoutingLength)
            {
                return;
            }

            byte[] routing = args.Message.Take(RoutingLength).ToArray();
            byte[] frame = args.Message.Skip(RoutingLength).ToArray();
            byte[] answer = ModbusTcp ? Slave.ProcessTcpFrame(frame) : Slave.ProcessRtuFrame(frame);
            if (answer != null)
            {
                _client.Publish(UpTopic, routing.Concat(answer).ToArray(), MqttMsgBase.QOS_LEVEL_AT_MOST_ONCE, false);
            }
        }
    }
}
