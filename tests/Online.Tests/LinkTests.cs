/*
 * Each test brings up a link other than direct Modbus TCP to a simulated device and checks what
 * goes over it. The MQTT test uses the full OnlineSession.Connect. The DL/T 645 tests start the
 * link with protocol "DLT645" and run identification, and the write test then builds the package,
 * session and OnlineDevice by hand. Every link is stopped in finally or by disposing its session.
 * The last test exports the traffic log through an internal type found by reflection and looks for
 * the frame just sent.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Dlt645Meter;
using GARDERA.DRALAVIA.EasyConfig;
using ModbusDevice;
using MqttModbusDevice;
using Xunit;

namespace Online.Tests
{
    /// <summary>
    /// The other links CommService.BuildCommService builds: a remote gateway over MQTT (broker on
    /// 127.0.0.1:1883, started by .ci/run) and DL/T 645 over TCP; and the traffic log every frame
    /// goes to.
    /// </summary>
    public class LinkTests
    {
        [Fact]
        public void ConnectsAndIdentifiesTheDeviceBehindAGatewayOverMqtt()
        {
            // A unique gateway id per run keeps the topics apart on the shared broker.
            string gateway = Guid.NewGuid().ToString("N");
            // Unit 3 matches the DeviceId 3 below, and the slave's log goes to TextWriter.Null.
            var slave = SamplePackageModel.Apply(new ModbusSlave(3) { Log = TextWriter.Null });
            // The device takes requests on rc/<gateway>/down/2 and answers on rc/<gateway>/up/2.
            // These are the topics that the client id and ChannelIndex 2 below are expected to
            // produce.
            using (var device = new MqttDevice(slave, "127.0.0.1", 1883, "rc/" + gateway + "/down/2", "rc/" + gateway + "/up/2", false, 0))
            {
                // The device is started before Connect, which sends its identification requests at
                // once.
                device.Start();
                var settings = new CommunicationSettings
                {
                    CommunicationType = CommType.RemoteRtu,
                    DeviceId = (byte)3,
                    RcMqttConfig = new RcMqttSettings
                    {
                        ServerAddress = "127.0.0.1",
                        ServerPort = 1883,
                        SmartGateClientId = gateway,
                        CommDevType = "rc",
                        ConnectionTimeout = 3000,
                        KeepAlivePeriod = 60,
                        ChannelIndex = 2
                    }
                };

                using (var session = OnlineSession.Connect(settings, "PMC-53A"))
                {
                    Assert.Equal("V1.3", session.Model.ProtocolVersion);
                    Assert.Equal("0012345678", session.Info.SerialNumber);
                    Assert.Equal("PMC-53A-ModbusV1.3", session.ModelInfo.SupportPackageId);
                }
            }
        }

        [Fact]
        public void IdentifiesADlt645MeterOverTcp()
        {
            // The meter's address 123456789012 is also the DeviceId in the settings, so frames
            // sent to that address are answered.
            using (var meter = new Dlt645MeterServer(123456789012ul))
            {
                // Items are stored in the byte order Ascii produces, and the data identifiers are
                // used as they stand.
                meter.DataTable[0x0400040B] = Ascii("DLT645-M1", 10);
                meter.DataTable[0x0400040D] = Ascii("DL/T645-2007", 16);
                meter.DataTable[0x04800001] = Ascii("V1.0", 32);
                var settings = new CommunicationSettings
                {
                    CommunicationType = CommType.Dlt645TcpRtu,
                    DeviceId = 123456789012ul,
                    EthernetConfig = new EthernetSettings { IpAddr = "127.0.0.1", Port = meter.Port }
                };

                // "DLT645" is passed as the protocol name to the link builder.
                var service = OnlineSession.Start(settings, "DLT645");
                try
                {
                    var model = new DeviceModel();
                    var info = new DeviceInfo();
                    // BuildQuerior picks the querier for this link. The asserts below tie
                    // 0x0400040B to the model, 0x0400040D to the protocol version and 0x04800001
                    // to the software version, with "DLT645" as the protocol.
                    DeviceInfoQuerior.BuildQuerior(service).ObtainDeviceInfo(model, info, CancellationToken.None);

                    Assert.Equal("DLT645-M1", model.Model);
                    Assert.Equal("DLT645", model.Protocol);
                    Assert.Equal("DL/T645-2007", model.ProtocolVersion);
                    Assert.Equal("V1.0", info.SoftwareVersion);
                }
                finally
                {
                    service.Stop();
                }
            }
        }

        [Fact]
        public void WritesAndReadsBackAGroupOfADlt645Meter()
        {
            using (var meter = new Dlt645MeterServer(123456789012ul))
            {
                meter.DataTable[0x0400040B] = Ascii("DLT645-M1", 10);
                meter.DataTable[0x0400040D] = Ascii("V1.0", 16);
                meter.DataTable[0x04800001] = Ascii("V1.0", 32);
                meter.DataTable[0x04000103] = new byte[] { 0x15 };
                meter.DataTable[0x04000A01] = new byte[] { 0x00 };
                var settings = new CommunicationSettings
                {
                    CommunicationType = CommType.Dlt645TcpRtu,
                    DeviceId = 123456789012ul,
                    EthernetConfig = new EthernetSettings { IpAddr = "127.0.0.1", Port = meter.Port }
                };
                var service = OnlineSession.Start(settings, "DLT645");
                try
                {
                    // As OnlineConfig.ConnectInternal goes on after the identification.
                    var model = new DeviceModel();
                    var info = new DeviceInfo();
                    DeviceInfoQuerior.BuildQuerior(service).ObtainDeviceInfo(model, info, CancellationToken.None);
                    // Compared with OnlineSession.ConnectInternal, this sequence skips the model
                    // check, the serial-number read and the option switch.
                    var business = BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>();
                    // The package is chosen by model, protocol and version, and its id then feeds
                    // the model info, the session manager and the accessor.
                    string packageId = business.LoadCompatibleSupportPackage(model.Model, model.Protocol, model.ProtocolVersion);
                    var modelInfo = new DeviceModelInfo(model.Model, model.Protocol, model.ProtocolVersion, packageId);
                    info.DevSessionManager = SessionManager.BuildSessionManager(service, modelInfo);
                    // LogIn runs before the authority check, and the write below needs
                    // WriteConfig.
                    info.DevSessionManager.LogIn();
                    Assert.True(info.DevSessionManager.HasAuthority(AuthorityOnDevice.WriteConfig));
                    var device = new OnlineDevice(modelInfo, info);
                    var group = device.FunctionGroupDict.Values.OfType<ParamConfigGroup>().Single(g => g.GroupName == "Custom Parameters");
                    var accessor = DeviceDataAccessor.BuildConfigAccessor(packageId, service);

                    group.ReadFromDevice(accessor, CancellationToken.None);
                    var period = group.ParameterConfigData.Single(c => c.Name == "Demand Period");
                    // The one-byte item 0x15 reads as "15", one decimal digit per hex digit.
                    Assert.Equal("15", period.Value);

                    period.Value = "30";
                    group.WriteToDevice(accessor, CancellationToken.None);
                    // By the same rule, writing "30" stores the single byte 0x30.
                    Assert.Equal(new byte[] { 0x30 }, meter.DataTable[0x04000103]);

                    period.Value = "1";
                    group.ReadFromDevice(accessor, CancellationToken.None);
                    Assert.Equal("30", period.Value);
                }
                finally
                {
                    service.Stop();
                }
            }
        }

        /// <summary>ASCII items go lowest byte first, padded with zeros.</summary>
        private static byte[] Ascii(string text, int length)
        {
            // The text is padded with NUL up to length and then reversed, so the last character
            // comes first: Ascii("V1.0", 6) gives 00 00 30 2E 31 56. Text longer than length is
            // not cut, and each char is truncated to its low byte.
            return text.PadRight(length, '\0').Reverse().Select(c => (byte)c).ToArray();
        }

        [Fact]
        public void EveryFrameIsWrittenToTheTrafficLog()
        {
            using (var device = new DeviceOnPorts())
            {
                // The link is stopped before the export, so the log must already hold the frame by
                // then.
                var service = OnlineSession.Start(device.Settings(CommType.ModbusTcp));
                try
                {
                    // This request is unit 1, function 03, start 0x265D (9821), count 1, which is
                    // the line the test looks for below.
                    service.RegCommService.ReadRegisters(ModbusRegType.Normal, 9821, 1);
                }
                finally
                {
                    service.Stop();
                }
            }

            // As the debug pad's export does.
            var manager = typeof(OnlineConfig).Assembly.GetType("GARDERA.DRALAVIA.EasyConfig.CommLogFileManager");
            // The export goes to a unique temp file, which is deleted in finally.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
            try
            {
                // Export is public and static on an internal type, so it is found through the
                // assembly by name and invoked with the path and a token.
                manager.GetMethod("Export", BindingFlags.Public | BindingFlags.Static).Invoke(null, new object[] { path, CancellationToken.None });
                var lines = File.ReadAllLines(path);
                // Only the request bytes are checked, written as hex pairs separated by spaces.
                Assert.Contains(lines, l => l.Contains("01 03 26 5D 00 01"));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
