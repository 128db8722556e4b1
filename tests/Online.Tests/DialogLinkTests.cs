/*
 * Each test builds the connect dialog's view model for the PMC-53A Modbus sample, picks a link
 * entry, fills in its fields and takes the CommunicationSettings from GetCommParam.
 * ReadProtocolVersion then starts that link, reads one register and stops the link. The MQTT
 * entries run against a TlsBroker with a simulated slave on the topics that entry should use. The
 * socket-bridge entries run against a DeviceOnPorts server keyed by a registration code. The last
 * test fakes the online state the voltage-monitor menu checks by swapping a static field and then
 * restoring it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using GARDERA.DRALAVIA.EasyConfig;
using ModbusDevice;
using Xunit;
using Texts = GARDERA.DRALAVIA.EasyConfig.Properties.Resources;

namespace Online.Tests
{
    /// <summary>
    /// The link types the connect dialog offers for a Modbus model: the settings its view model
    /// builds for an entry are started as OnlineConfig.Connect starts them and read the device's
    /// protocol version (13 at 9821); and the voltage-monitor menu, which follows the link type.
    /// </summary>
    public class DialogLinkTests
    {
        /// <summary>The dialog's view model for the sample model with the entry picked.</summary>
        private static CommDataViewModel Dialog(string entry)
        {
            // EnsureReady runs first, so the dialog finds the installed sample packages when it
            // lists the link types.
            ProgramData.EnsureReady();
            var dialog = new CommDataViewModel();
            dialog.InitialProtocol("PMC-53A", "Modbus");
            // The test fails here if the model's protocol does not offer the entry, before the
            // entry is selected.
            Assert.Contains(entry, dialog.CommTypeCollection);
            dialog.CommTypeStr = entry;
            return dialog;
        }

        private static ushort ReadProtocolVersion(CommunicationSettings settings)
        {
            var service = OnlineSession.Start(settings);
            try
            {
                return service.RegCommService.ReadRegisters(ModbusRegType.Normal, 9821, 1)[0];
            }
            finally
            {
                // Stop runs in the finally block, so the link is closed even when the read throws,
                // as in the refused bridge case below.
                service.Stop();
            }
        }

        /// <summary>
        /// This fills the fields the MQTT entries share: the loopback address with the broker's TLS
        /// port, the client id that names the gateway or meter, device type "rc", channel 3 and the
        /// device id as text.
        /// </summary>
        private static CommunicationSettings MqttEntry(string entry, TlsBroker broker, string clientId, string deviceId)
        {
            var dialog = Dialog(entry);
            dialog.ServerAddress = "127.0.0.1";
            dialog.ServerPort = broker.TlsPort.ToString();
            dialog.SmartGateClientId = clientId;
            dialog.CommDevType = "rc";
            dialog.ChannelIndex = "3";
            dialog.DeviceIdRcMqtt = deviceId;
            return dialog.GetCommParam();
        }

        [Fact]
        public void GatewayEntryReachesTheDeviceOnTheGatewaysChannel()
        {
            // A fresh id per run gives topics that no other test or run publishes on.
            string gateway = Guid.NewGuid().ToString("N");
            // The simulated slave answers as unit 3, taking requests on the gateway's down topic
            // and replying on its up topic. It is disposed before the broker.
            using (var broker = new TlsBroker())
            using (broker.Device(SamplePackageModel.Apply(new ModbusSlave(3)), "rc/" + gateway + "/down/2", "rc/" + gateway + "/up/2", false, 0))
            {
                var settings = MqttEntry(Texts.Connect_Remote, broker, gateway, "3");

                Assert.Equal(CommType.RemoteRtu, settings.CommunicationType);
                // The value 13 comes back only if the settings reached the device through the
                // broker.
                Assert.Equal(13, ReadProtocolVersion(settings));
            }
        }

        [Fact]
        public void Meter350EntryReachesTheMeterByItsSerialNumber()
        {
            // The meter's serial number is part of both topics, so a fresh one keeps runs apart.
            string sn = Guid.NewGuid().ToString("N");
            using (var broker = new TlsBroker())
            using (broker.Device(SamplePackageModel.Apply(new ModbusSlave(1)), "garderaMeter/PMC350/" + sn + "/down", "garderaMeter/PMC350/" + sn + "/up", false, 4))
            {
                var settings = MqttEntry(Texts.Connect_350mqtt, broker, sn, "1");

                Assert.Equal(CommType.RcMqtt350Modbus, settings.CommunicationType);
                Assert.Equal(13, ReadProtocolVersion(settings));
            }
        }

        [Fact]
        public void PqEntryReachesThePqDeviceByItsSerialNumber()
        {
            string sn = Guid.NewGuid().ToString("N");
            // The PQ device's topics are this prefix plus "/cmd" for requests and "/cmd_reply" for
            // replies.
            string topic = "/device/YOUR_PRODUCT_KEY/" + sn;
            using (var broker = new TlsBroker())
            using (broker.Device(SamplePackageModel.Apply(new ModbusSlave(255)), topic + "/cmd", topic + "/cmd_reply", true, 0))
            {
                // PqCommType is a constant on the view model rather than a resource text like the
                // other entries.
                var settings = MqttEntry(CommDataViewModel.PqCommType, broker, sn, "1");

                Assert.Equal(CommType.PqMqttModbusTcp, settings.CommunicationType);
                Assert.Equal(13, ReadProtocolVersion(settings));
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SocketBridgeEntriesReachTheDeviceThatTheRegistrationCodeNames(bool rtu)
        {
            using (var device = new DeviceOnPorts())
            {
                // The bridge server holds the registration code byte 0x3A, which the dialog takes
                // as the hex text "3A".
                device.Server.RegistrationCode = new byte[] { 0x3A };
                var dialog = Dialog(rtu ? Texts.Connect_SocketBridgRtu : Texts.Connect_SocketBridgeModbusTcp);
                dialog.IpAddrSocketBridgeRtu = "127.0.0.1";
                // The RTU entry goes to the server's RTU port and the Modbus TCP entry goes to its
                // TCP port.
                dialog.PortSocketBridgeRtu = (rtu ? device.Server.RtuPort : device.Server.TcpPort).ToString();
                dialog.RegisterBytesSocketBridgeRtu = "3A";
                dialog.DeviceIdSocketBridgeRtu = "1";
                var settings = dialog.GetCommParam();

                Assert.Equal(rtu ? CommType.SocketBridgeRtu : CommType.SocketBridgeModbusTcp, settings.CommunicationType);
                Assert.Equal(13, ReadProtocolVersion(settings));

                // A code the bridge knows no device by ends the link.
                settings.SocketBridgeConfig.RegistrationCode = "3B";
                // The code "3B" names no device on the bridge, so the read fails with
                // DevCommException.
                Assert.Throws<DevCommException>(() => ReadProtocolVersion(settings));
            }
        }

        /// <summary>
        /// The menu's items as WPF asks them (CanExecute) with the session's device online; the
        /// ConnectedDevice is made without its tree, which needs the WPF main window.
        /// </summary>
        private static bool[] VoltageMonitorItemsEnabled(OnlineSession session)
        {
            // GetUninitializedObject makes a ConnectedDevice without running its constructor, and
            // reflection then sets only its OnlineDevice property.
            var connected = (ConnectedDevice)FormatterServices.GetUninitializedObject(typeof(ConnectedDevice));
            typeof(ConnectedDevice).GetProperty("OnlineDevice").SetValue(connected, session.Device);
            var online = new OnlineConfig();
            typeof(OnlineConfig).GetProperty("Device").SetValue(online, connected);
            // The static _onlineConfig field of OnlineConfigService is swapped for an OnlineConfig
            // that holds that device. The old value is kept and put back in finally, so other
            // tests see it unchanged.
            var field = typeof(OnlineConfigService).GetField("_onlineConfig", BindingFlags.NonPublic | BindingFlags.Static);
            object before = field.GetValue(null);
            field.SetValue(null, online);
            try
            {
                var builder = new VoltageMonitorMenuItemBuilder();
                // This invokes the three private CanExecute handlers with a null parameter and
                // returns their answers in this order: upgrade, user management, change password.
                return new[] { "UpgradeDevice_CanExecute", "UserManagement_CanExecute", "ModifyPassword_CanExecute" }
                    .Select(name => (bool)typeof(VoltageMonitorMenuItemBuilder).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(builder, new object[] { null }))
                    .ToArray();
            }
            finally
            {
                field.SetValue(null, before);
            }
        }

        [Fact]
        public void VoltageMonitorMenuIsEnabledForADeviceOnTheQualatiaLinkOnly()
        {
            QualatiaDevice.QualatiaDevice qualatia;
            // The Qualatia link from UserManagementTests.ConnectIn must enable all three items,
            // while the same model over plain Modbus TCP must enable none.
            using (var session = UserManagementTests.ConnectIn(SamplePackageModel.Apply(new ModbusSlave(1) { Log = TextWriter.Null }), out qualatia))
            using (qualatia)
            {
                Assert.Equal(new[] { true, true, true }, VoltageMonitorItemsEnabled(session));
            }
            using (var device = new DeviceOnPorts())
            using (var session = OnlineSession.Connect(device.Settings(CommType.ModbusTcp), "PMC-53A"))
            {
                Assert.Equal(new[] { false, false, false }, VoltageMonitorItemsEnabled(session));
            }
        }
    }
}
