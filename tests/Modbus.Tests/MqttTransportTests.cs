/*
 * Runs Modbus masters over MQTT clients instead of sockets. A client publishes request frames to a
 * down or command topic and waits for replies on an up or reply topic. An MqttDevice subscribed to
 * the same topics answers from its ModbusSlave. Meter and gateway clients carry RTU frames, while
 * the power-quality and cloud clients carry Modbus TCP frames. Topics include a fresh GUID per
 * test, so devices on the shared broker cannot answer each other's requests. The last two tests
 * cover a timeout with no device and a failed open with no broker.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GARDERA.ZENRIREX.Modbus;
using GARDERA.ZENRIREX.Modbus.Common.Exception;
using ModbusDevice;
using MqttModbusDevice;
using Xunit;

namespace Modbus.Tests
{
    /// <summary>
    /// The MQTT links against the broker on 127.0.0.1:1883 (started by .ci/run:
    /// mosquitto with "listener 1883 127.0.0.1" and "allow_anonymous true") and the MQTT device
    /// stand-in, built as CommService, PqMqttCommService, RcMqttCommService and CloudCommService
    /// build them.
    /// </summary>
    public class MqttTransportTests
    {
        private const string Broker = "127.0.0.1";
        private const ushort BrokerPort = 1883;

        /// <summary>
        /// modbusTcp selects the frame format the device expects, and it must match the kind of
        /// master created over the client.
        /// </summary>
        private static MqttDevice StartDevice(string down, string up, bool modbusTcp, int routingLength, byte slaveAddress)
        {
            var device = new MqttDevice(new ModbusSlave(slaveAddress) { Log = TextWriter.Null }, Broker, BrokerPort, down, up, modbusTcp, routingLength);
            device.Start();
            return device;
        }

        private static RcMqtt350Client CreateMeterClient(string serialNumber)
        {
            var settings = new ClientSettings(Broker, BrokerPort, Guid.NewGuid().ToString()) { ConnectionTimeout = 3000, KeepAlivePeriod = 30000 };
            // Down and up topics embed the serial number, and these four bytes match the routing
            // length 4 the meter test passes to its device.
            var meterSettings = new Rc350MqttSettings(
                string.Format("garderaMeter/PMC350/{0}/down", serialNumber),
                string.Format("garderaMeter/PMC350/{0}/up", serialNumber),
                new byte[] { 0x00, 0x01, 0x01, 0x01 }, true, 0);
            return new RcMqtt350Client(settings, meterSettings);
        }

        private static void Configure(ModbusTransport transport)
        {
            transport.Retries = 2;
            // Three-second timeouts leave room for the round trip through the broker; two retries
            // allow three sends.
            transport.ReadTimeout = 3000;
            transport.WriteTimeout = 3000;
        }

        [Fact]
        public void ReadsAndWritesRegistersOfAMeterThroughTheBroker()
        {
            string sn = Guid.NewGuid().ToString("N");
            using (MqttDevice device = StartDevice("garderaMeter/PMC350/" + sn + "/down", "garderaMeter/PMC350/" + sn + "/up", false, 4, 1))
            {
                RcMqtt350Client client = CreateMeterClient(sn);
                client.Open();
                Assert.True(client.IsOpen);
                // Disposing the master also closes the client, as the IsOpen check after the block
                // shows.
                using (IModbusMaster master = ModbusSerialMaster.CreateRtu(client))
                {
                    Configure(master.Transport);

                    master.WriteMultipleRegisters(1, 20, new ushort[] { 500, 600 });

                    Assert.Equal(new ushort[] { 500, 600 }, master.ReadHoldingRegisters(1, 20, 2, CancellationToken.None));
                    // The written value reached the device's slave through the broker, not only
                    // the reply path.
                    Assert.Equal(500, device.Slave.HoldingRegisters[20]);
                }
                Assert.False(client.IsOpen);
            }
        }

        [Fact]
        public void ReadsAndWritesRegistersOfAPowerQualityMeterWithModbusTcpFrames()
        {
            string sn = Guid.NewGuid().ToString("N");
            string root = "/device/YOUR_PRODUCT_KEY/" + sn;
            // The device answers on cmd_reply, one of the two topics the client subscribes to.
            using (StartDevice(root + "/cmd", root + "/cmd_reply", true, 0, 0xFF))
            {
                var client = new MqttPqClient(new PqClientSettings
                {
                    ServerAddress = Broker,
                    ServerPort = BrokerPort,
                    ClientId = Guid.NewGuid().ToString(),
                    ConnectionTimeout = 3000,
                    KeepAlivePeriod = 300,
                    PublishTimeout = 3000,
                    ReceiveTimeout = 3000,
                    PublishTopic = root + "/cmd",
                    SubscribTopic = root + "/call_reply",
                    SubscribTopic2 = root + "/cmd_reply",
                });
                client.Open(CancellationToken.None);
                using (IModbusMaster master = ModbusTcpMaster.CreateTcp(client))
                {
                    Configure(master.Transport);

                    master.WriteFileRegisters(0xFF, 1, 0, new ushort[] { 11, 12 }, 2);
                    master.WriteMultipleRegisters(0xFF, 9800, new ushort[] { 77 });

                    // The test writes only register 9800; the 1 at 9801 is what the device's slave
                    // already holds.
                    Assert.Equal(new ushort[] { 77, 1 }, master.ReadHoldingRegisters(0xFF, 9800, 2, CancellationToken.None));
                    // 5 counts the reference-type byte plus four data bytes, and 6 is the
                    // reference type, followed by 11 and 12 as high-low byte pairs.
                    Assert.Equal(new byte[] { 5, 6, 0, 11, 0, 12 }, master.ReadFileRegisters(0xFF, 1, 0, 2, 2));
                }
            }
        }

        [Fact]
        public void ReadsRegistersAndPingsAGatewayChannel()
        {
            string gateway = Guid.NewGuid().ToString("N");
            using (var device = new MqttDevice(new ModbusSlave(3) { Log = TextWriter.Null }, Broker, BrokerPort, "rc/" + gateway + "/down/2", "rc/" + gateway + "/up/2", false, 0))
            {
                device.PingTopic = "rc/" + gateway + "/ping";
                device.PongTopic = "rc/" + gateway + "/pong";
                device.Description = "GW-" + gateway;
                device.Start();

                // The device's topics use the "rc" prefix, the gateway value and channel 2, the
                // same parts handed to the client; ClientId is then set to a fresh GUID.
                var settings = new ClientSettings(Broker, BrokerPort, gateway) { TopicPrefix = "rc" };
                settings.ClientId = Guid.NewGuid().ToString();
                var client = new RcMqttClient(settings, 2);
                client.Open();
                using (IModbusMaster master = ModbusSerialMaster.CreateRtu(client))
                {
                    Configure(master.Transport);

                    // Ping goes out on the ping topic and returns the Description the device sends
                    // back on the pong topic.
                    Assert.Equal("GW-" + gateway, client.Ping());
                    // Nothing was written here, so these are the values the slave already holds
                    // from 60200 onward.
                    Assert.Equal(new ushort[] { 0, 1, 2 }, master.ReadHoldingRegisters(3, 60200, 3, CancellationToken.None));
                }
            }
        }

        [Fact]
        public void ReadsRegistersThroughTheCloudGateway()
        {
            string product = Guid.NewGuid().ToString("N");
            using (StartDevice("/device/" + product + "/dev1/cmd", "/device/" + product + "/dev1/cmd_reply", true, 0, 255))
            {
                // The product and device names given here must match the /device/<product>/dev1
                // topics the device uses.
                var client = new CloudClient(new CloudSettings(Broker, BrokerPort, product, "dev1") { Protocol = 0, ConnectionTimeout = 3000 });
                client.Open();
                using (IModbusMaster master = ModbusTcpMaster.CreateTcp(client))
                {
                    Configure(master.Transport);

                    Assert.Equal(new ushort[] { 5 }, master.ReadHoldingRegisters(255, 9805, 1, CancellationToken.None));
                }
            }
        }

        [Fact]
        public void TimesOutWhenNoDeviceAnswers()
        {
            int sent = 0;
            // A fresh serial number means no device listens on this client's topics.
            RcMqtt350Client client = CreateMeterClient(Guid.NewGuid().ToString("N"));
            client.Open();
            using (IModbusMaster master = ModbusSerialMaster.CreateRtu(client))
            {
                // One retry with a 300 ms timeout gives two sends and then a TimeoutException.
                master.Transport.Retries = 1;
                master.Transport.ReadTimeout = 300;
                master.Transport.PacketsTransferred += (sender, arg) => sent += arg.TransDirection == 0 ? 1 : 0;

                Assert.Throws<TimeoutException>(() => master.ReadHoldingRegisters(1, 0, 1, CancellationToken.None));
            }
            Assert.Equal(2, sent);
        }

        /// <summary>
        /// BatchMultyDownloadMaster reports a link that can't be opened through MqttServiceException.
        /// </summary>
        [Fact]
        public void OpenFailsWithMqttServiceExceptionWhenNoBrokerListens()
        {
            // Binding to port 0 lets the OS pick a free port, and stopping the listener leaves
            // that port with nothing listening on it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            ushort closedPort = (ushort)((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var settings = new ClientSettings(Broker, closedPort, "meter") { ConnectionTimeout = 2000 };
            var client = new RcMqtt350MultiClient(settings, new Rc350MqttSettings("a/down", "a/up", new byte[4], true, 0));

            // The refused connection surfaces as MqttServiceException, and the client stays
            // closed.
            Assert.Throws<MqttServiceException>(() => client.Open());
            Assert.False(client.IsOpen);
        }
    }
}
