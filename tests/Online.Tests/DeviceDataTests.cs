/*
 * Each test connects a DeviceOnPorts over Modbus TCP through OnlineSession and picks one function
 * group of the online device by type and name. It drives that group through an accessor, then
 * checks the simulated slave's registers and coils, or the group's values after a read. Find
 * searches the configuration trees by name, Group picks the one group that matches, and Accessor
 * builds an accessor from the session's package id and link. Values placed in the slave are set
 * before the group call that should see them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig;
using System.Xml.Linq;
using Xunit;

namespace Online.Tests
{
    /// <summary>
    /// Reading, writing, exporting, refreshing and control through the groups of a device brought
    /// online, with the accessors ConnectedDevice and OnlineConfigService build.
    /// </summary>
    public class DeviceDataTests
    {
        /// <summary>
        /// This is a depth-first search that returns the first config whose Name matches, checking
        /// a group's own name before its SubConfigs. It returns null when nothing matches, so a
        /// caller reading .Value on a missing name gets a NullReferenceException.
        /// </summary>
        internal static ParameterConfig Find(IEnumerable<ParameterConfig> configs, string name)
        {
            foreach (var config in configs)
            {
                if (config.Name == name)
                {
                    return config;
                }
                var group = config as GroupConfig;
                if (group != null)
                {
                    var found = Find(group.SubConfigs, name);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        private static T Group<T>(OnlineSession session, string name) where T : IDeviceFunctionGroup
        {
            // Single throws when no group of type T has that name, or when more than one does, so
            // a renamed or duplicated group fails the test here.
            return session.Device.FunctionGroupDict.Values.OfType<T>().Single(g => g.GroupName == name);
        }

        private static DeviceDataAccessor Accessor(OnlineSession session)
        {
            // Each call builds a new accessor for the session's package id and link.
            return DeviceDataAccessor.BuildConfigAccessor(session.ModelInfo.SupportPackageId, session.Service);
        }

        [Fact]
        public void ReadsChangesWritesAndReadsBackAParameterGroup()
        {
            using (var device = new DeviceOnPorts())
            using (var session = OnlineSession.Connect(device.Settings(CommType.ModbusTcp), "PMC-53A"))
            {
                device.Slave.HoldingRegisters[6000] = 0;
                // PT Primary spans registers 6000 and 6001 with the high word first, so 0 and 400
                // read as 400.
                device.Slave.HoldingRegisters[6001] = 400;   // PT1 (uint32)
                device.Slave.HoldingRegisters[6003] = 30;    // CT1
                var group = Group<ParamConfigGroup>(session, "Basic");

                group.ReadFromDevice(Accessor(session), CancellationToken.None);
                Assert.Equal("400", Find(group.ParameterConfigData, "PT Primary").Value);
                Assert.Equal("30", Find(group.ParameterConfigData, "CT Primary").Value);

                Find(group.ParameterConfigData, "PT Primary").Value = "70000";
                group.WriteToDevice(Accessor(session), CancellationToken.None);
                Assert.Equal(1, device.Slave.HoldingRegisters[6000]);
                // 70000 does not fit in one register: 70000 = 1 × 65536 + 4464, so 6000 gets 1 and
                // 6001 gets 4464.
                Assert.Equal(70000 - 65536, device.Slave.HoldingRegisters[6001]);

                // A dummy value is set before reading, so the assert below passes only if the read
                // replaced it with 70000 from the device.
                Find(group.ParameterConfigData, "PT Primary").Value = "1";
                group.ReadFromDevice(Accessor(session), CancellationToken.None);
                Assert.Equal("70000", Find(group.ParameterConfigData, "PT Primary").Value);
            }
        }
    
        [Fact]
        public void ExportsTheDeviceConfigurationToAFile()
        {
            using (var device = new DeviceOnPorts())
            using (var session = OnlineSession.Connect(device.Settings(CommType.ModbusTcp), "PMC-53A"))
            {
                device.Slave.HoldingRegisters[6003] = 75;    // CT1
                // A unique name under the temp folder keeps runs apart, and the finally block
                // deletes the file even when an assert fails.
                string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".ecfg");
                try
                {
                    // As OnlineConfigService.ExportDeviceConfig does.
                    session.Device.ExportConfigToFile(path, CancellationToken.None);
                    session.Info.DevSessionManager.ExportConfig();

                    // After both export steps, coil 9702 must be set on the device.
                    Assert.True(device.Slave.Coils[9702]);
                    var file = XDocument.Load(path);
                    Assert.Equal("PMC-53A", file.Root.Element("Model").Attribute("DevType").Value);
                    // Single requires exactly one element with RegName "Setup.CT1". Its Value is
                    // the 75 put into register 6003 before the export.
                    var ct = file.Descendants().Single(e => (string)e.Attribute("RegName") == "Setup.CT1");
                    Assert.Equal("75", ct.Attribute("Value").Value);
                }
                finally
                {
                    File.Delete(path);
                }
            }
        }

        [Fact]
        public void AMultiCircuitGroupWhoseReadFailsGivesTheDeviceAddressBack()
        {
            using (var device = new DeviceOnPorts())
            using (var session = OnlineSession.Connect(device.Settings(CommType.ModbusTcp), "PMC-53A"))
            {
                // This is the link's own address, kept to compare against after the failed reads.
                byte deviceId = session.Service.RegCommService.DeviceId;
                var parameters = Group<ParamConfigGroup>(session, "Basic");
                var measurements = Group<RealtimeDataGroup>(session, "Measurements");
                // Both groups get a multi-circuit type and the address 7, which differs from the
                // link's id.
                parameters.MultiCircuitType = measurements.MultiCircuitType = "Loop";
                parameters.MultiCircuitAddress = measurements.MultiCircuitAddress = 7;
                // A token that is already cancelled makes each read stop with
                // OperationCanceledException. ThrowsAny also accepts derived types such as
                // TaskCanceledException.
                var cancelled = new CancellationToken(true);

                Assert.ThrowsAny<OperationCanceledException>(() => parameters.ReadFromDevice(Accessor(session), cancelled));
                // The link must be back on its own address after each failed read, so later
                // requests do not stay on address 7.
                Assert.Equal(deviceId, session.Service.RegCommService.DeviceId);
                Assert.ThrowsAny<OperationCanceledException>(() => measurements.ReadFromDevice(Accessor(session), cancelled));
                Assert.Equal(deviceId, session.Service.RegCommService.DeviceId);
            }
        }

        [Fact]
        public void RealtimeRefresherReadsTheGroupEachPeriod()
        {
            using (var device = new DeviceOnPorts())
            using (var session = OnlineSession.Connect(device.Settings(CommType.ModbusTcp), "PMC-53A"))
            {
                byte[] ua = BitConverter.GetBytes(230.5f);
                // The float's bytes are split over two registers, most significant word first.
                // Register 0 takes bytes 3 and 2 of BitConverter's array and register 1 takes
                // bytes 1 and 0, which assumes the array is little-endian as on common hardware.
                device.Slave.HoldingRegisters[0] = (ushort)(ua[3] << 8 | ua[2]);
                device.Slave.HoldingRegisters[1] = (ushort)(ua[1] << 8 | ua[0]);
                var group = Group<RealtimeDataGroup>(session, "Measurements");
                int reads = 0;
                // Each raise of PrepareForReading counts as one read cycle of the group.
                group.PrepareForReading += (s, a) => reads++;

                // As OnlineConfigService.BuildAutoRefresher builds it, with the package's period.
                var refresher = new FunctionGroupAutoRefresher(group, Accessor(session));
                string period = BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>().QuerySupportRealtimeInfo(session.ModelInfo);
                // The package's period is 3000 ms. The refresher is started with 200 ms instead,
                // so two cycles fit inside the wait below.
                Assert.Equal("3000", period);
                refresher.Start(200);
                // The loop polls every 50 ms for up to 100 rounds, about five seconds, and exits
                // as soon as two reads have been counted.
                for (int i = 0; i < 100 && reads < 2; i++)
                {
                    Thread.Sleep(50);
                }
                refresher.Stop();

                Assert.True(reads >= 2);
                // The value 230.5 is shown with two decimals, as "230.50".
                Assert.Equal("230.50", Find(group.DataItemCollection, "Ua").Value);
            }
        }

        [Fact]
        public void ControlCommandAndDigitalOutputReachTheDevice()
        {
            using (var device = new DeviceOnPorts())
            using (var session = OnlineSession.Connect(device.Settings(CommType.ModbusTcp), "PMC-53A"))
            {
                var group = Group<DeviceControlGroup>(session, "Commands");
                var executor = new RemoteControlCommandExecutor(session.Device);

                // As OnlineConfigService.SendControlCommand does.
                var clear = group.DeviceControlCommandData.Single(c => c.CommandName == "Clear Energy");
                // The clear command takes no value, so null is passed, and it must set coil 9600.
                group.ExecuteCommand(clear.Uri, executor, null);
                Assert.True(device.Slave.Coils[9600]);

                var relay = group.DigitalOutputData.Single();
                // The single digital output maps to coil 9601: true sets it and false clears it,
                // so both states are checked.
                group.ExecuteCommand(relay.Uri, executor, true);
                Assert.True(device.Slave.Coils[9601]);
                group.ExecuteCommand(relay.Uri, executor, false);
                Assert.False(device.Slave.Coils[9601]);
            }
        }
    }
}
