/*
 * Each test brings a simulated Modbus device, or a bare local port, online through OnlineSession
 * or OnlineConfig and checks what identification, the model check and the link builder produce.
 * Tests that need a device create a DeviceOnPorts in a using block so its server is disposed
 * afterwards. Tests that call OnlineConfig or CommService directly call ProgramData.EnsureReady
 * first so the sample packages are installed. The assembly attribute below turns off parallel
 * runs, because ProgramData sets process-wide environment state once and other tests swap static
 * fields.
 */
using System;
using GARDERA.DRALAVIA.EasyConfig;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Online.Tests
{
    public class ConnectTests
    {
        [Theory]
        [InlineData(CommType.ModbusTcp)]
        [InlineData(CommType.TcpRtu)]
        public void ConnectsAndIdentifiesTheDevice(CommType type)
        {
            using (var device = new DeviceOnPorts())
            {
                device.Slave.HoldingRegisters[6004] = 1;    // Setup.WiringMode: 3P3W
                // The register has to hold its value before Connect, because the option is read
                // from the device while connecting.
                using (var session = OnlineSession.Connect(device.Settings(type), "PMC-53A"))
                {
                    Assert.Equal("Modbus", session.Model.Protocol);
                    Assert.Equal("V1.3", session.Model.ProtocolVersion);
                    Assert.Equal("V1.02.03", session.Info.SoftwareVersion);
                    Assert.Equal("240115", session.Info.SoftwareDate);
                    Assert.Equal("0012345678", session.Info.SerialNumber);
                    // Here the id is the model, a dash, then the protocol and its version,
                    // matching the three values asserted above.
                    Assert.Equal("PMC-53A-ModbusV1.3", session.ModelInfo.SupportPackageId);
                    // The package's option match command read the wiring mode from the device.
                    Assert.Equal("3P3W", session.ModelInfo.OptionType["WiringMode"]);
                }
            }
        }

        [Fact]
        public void DeviceWithoutTheBlockAt9800IsIdentifiedFromTheOneAt60200()
        {
            using (var device = new DeviceOnPorts())
            {
                // This removes all 27 registers from 9800 to 9826, so any read of that block
                // fails. The test name says identification then uses the block at 60200.
                for (ushort address = 9800; address < 9827; address++)
                {
                    device.Slave.HoldingRegisters.Remove(address);
                }
                // Only 9825 and 9826 come back, as the serial-number pair. The high word 0 and the
                // low word 7 give the value 7, shown zero-padded to ten digits as "0000000007".
                device.Slave.HoldingRegisters[9825] = 0;
                device.Slave.HoldingRegisters[9826] = 7;

                using (var session = OnlineSession.Connect(device.Settings(CommType.ModbusTcp), "PMC-53A"))
                {
                    Assert.Equal("V1.3", session.Model.ProtocolVersion);
                    // The package's serial-number registers are read where it says (9825).
                    Assert.Equal("0000000007", session.Info.SerialNumber);
                }
            }
        }

        [Fact]
        public void ConnectToANodeWithoutDeviceReportsTheTimeout()
        {
            ProgramData.EnsureReady();
            // Binding to port 0 lets the system pick a free port. Stopping the listener straight
            // away leaves nothing listening there, so the connect below has no device to answer
            // it.
            int port;
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var settings = new CommunicationSettings
            {
                CommunicationType = CommType.ModbusTcp,
                DeviceId = (byte)1,
                EthernetConfig = new EthernetSettings { IpAddr = "127.0.0.1", Port = port }
            };

            // The failure must surface as a TimeoutException whose message is the localized
            // resource text.
            var error = Assert.Throws<TimeoutException>(() => new OnlineConfig().Connect(settings, "PMC-53A"));
            Assert.Equal(Resources("Exception_ConnectTimeout"), error.Message);
        }

        [Fact]
        public void ConnectToAnotherModelIsRefused()
        {
            using (var device = new DeviceOnPorts())
            {
                ProgramData.EnsureReady();
                var online = new OnlineConfig();

                // The device reports PMC-53A, so asking for PMC-99 fails the model check. The
                // message is the resource format filled in with the requested model, and
                // online.Device must still be null after the refusal.
                var error = Assert.Throws<DevCommException>(() => online.Connect(device.Settings(CommType.ModbusTcp), "PMC-99"));
                Assert.Equal(string.Format(Resources("Exception_DeviceTypeNotMatch"), "PMC-99"), error.Message);
                Assert.Null(online.Device);
            }
        }

        [Fact]
        public void FixedHeaderSerialLinkCarriesTheModelAsHeader()
        {
            ProgramData.EnsureReady();
            // As CommDataViewModel sets up the "fixedheadermodbus" protocol's serial link.
            var settings = new CommunicationSettings
            {
                CommunicationType = CommType.DevModelInHeaderWithFixedAddrModbusRtu,
                DeviceId = (byte)255,
                AdditionalInfo = "PMC-1230S-L",
                SerialConfig = new SerialSettings { PortName = "COM1" }
            };

            // "FixedHeaderModbus" is passed as the protocol name. The service is only built here
            // and is never started.
            var service = CommService.BuildCommService(settings, "FixedHeaderModbus");

            Assert.Equal(CommType.DevModelInHeaderWithFixedAddrModbusRtu, service.CommunicationType);
            var registers = Assert.IsType<FixedHeaderModbusService>(service.RegCommService);
            // The header holds the ASCII of AdditionalInfo without its "PMC-" prefix:
            // "PMC-1230S-L" gives the seven bytes of "1230S-L".
            Assert.Equal("1230S-L", System.Text.Encoding.ASCII.GetString(registers.FixedHeader));
        }

        /// <summary>
        /// This looks up a string by key in the EasyConfig assembly's resources for the current UI
        /// culture, so the asserts compare against the text the program itself shows.
        /// ResourceManager.GetString returns null for an unknown key.
        /// </summary>
        internal static string Resources(string key)
        {
            return new System.Resources.ResourceManager("GARDERA.DRALAVIA.EasyConfig.Properties.Resources", typeof(OnlineConfig).Assembly).GetString(key);
        }
    }
}
