/*
 * Tests the DL/T 645 communication service through MeterLink against a simulated meter. The tests
 * cover package parameters written and read back, the device model read, an error reply, changing
 * the communication address, broadcasts and package commands. Sample.Load installs the sample
 * support package into Dlt645SupportServiceImpl and returns its id. Parallel test runs are turned
 * off for the assembly, so the tests run one after another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GARDERA.DRALAVIA.DLT645Config;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dlt645.Tests
{
    public class CommServiceTests
    {
        /// <summary>
        /// A 12-digit address, which ReadCommAddress gives back as the same digits.
        /// </summary>
        private const ulong MeterAddress = 123456789012ul;

        [Fact]
        public void WritesAndReadsBackPackageParametersThroughTheMeter()
        {
            var service = new Dlt645SupportServiceImpl();
            TNode rootNode;
            string packageId = Sample.Load(service, out rootNode);
            using (var link = new MeterLink(MeterAddress))
            {
                // Both identifiers are seeded with four zero bytes, so the meter holds them before
                // the write replaces them.
                link.Meter.DataTable[0x04001001] = new byte[4];
                link.Meter.DataTable[0x04001003] = new byte[4];
                var configs = service.BuildParameterConfigs(packageId, Sample.Text("PFBP"));
                configs.Single(o => o.Name == Sample.Text("AF1")).Value = "1234.56";
                configs.Single(o => o.Name == Sample.Text("TFL")).Value = "20.5";

                // As DLT645DeviceDataModbusAccessor.WriteToDevice does.
                link.Service.WriteDeviceData(service.GetDeviceDataItems(packageId, configs), CancellationToken.None, 0);

                // Values go out as two-digit BCD bytes, lowest first, so 1234.56 becomes 56 34 12
                // 00 and 20.5 becomes 50 20 00 00.
                Assert.Equal(new byte[] { 0x56, 0x34, 0x12, 0x00 }, link.Meter.DataTable[0x04001001]);
                Assert.Equal(new byte[] { 0x50, 0x20, 0x00, 0x00 }, link.Meter.DataTable[0x04001003]);

                // As DLT645DeviceDataModbusAccessor.ReadFromDevice does, into fresh display items.
                link.Meter.DataTable[0x04001001] = new byte[] { 0x99, 0x88, 0x00, 0x00 };
                // Fresh configs, so the values checked below can come only from the meter and not
                // from the write above.
                var fresh = service.BuildParameterConfigs(packageId, Sample.Text("PFBP"));
                var items = service.GetDeviceDataItems(packageId, fresh);
                link.Service.ReadDeviceData(items, CancellationToken.None, 0);
                service.ParseDeviceConfigData(fresh, items);

                // The same layout read in reverse: 99 88 00 00 gives 88.99. TFL was left unchanged
                // in the meter and so keeps 20.5.
                Assert.Equal("88.99", fresh.Single(o => o.Name == Sample.Text("AF1")).Value);
                Assert.Equal("20.5", fresh.Single(o => o.Name == Sample.Text("TFL")).Value);
            }
        }

        [Fact]
        public void ReadsDeviceModelAsTheDeviceInfoQueryDoes()
        {
            using (var link = new MeterLink(MeterAddress))
            {
                // ASCII items go lowest byte first, so the text is stored reversed.
                link.Meter.DataTable[0x0400040B] = "DLT645-M1\0".Reverse().Select(c => (byte)c).ToArray();

                // The stored text ends with a NUL byte, which does not appear in the returned
                // model.
                Assert.Equal("DLT645-M1", link.Service.ReadDeviceModel(CancellationToken.None));
            }
        }

        [Fact]
        public void UnknownIdentifierIsRefusedWithAnErrorReply()
        {
            using (var link = new MeterLink(MeterAddress))
            {
                var packets = new List<string>();
                link.Service.PacketsTransferred += (s, a) => packets.Add(a.PacketMessage);
                // The link's meter holds no value for this identifier, so it answers with an error
                // reply.
                var item = new NumericalDataParam(0x04001001, 4, AccessAuthority.ReadWrite, 100) { Format = "%.2f" };

                var error = Assert.Throws<InvalidOperationException>(() =>
                    link.Service.ReadDeviceData(new List<DataParam> { item }, CancellationToken.None, 0));

                Assert.Contains("error word 02", error.Message);
                // One request and its error reply (control code D1): an error reply is not retried.
                Assert.Equal(2, packets.Count);
                // The first packet is the transmitted request frame, and its opening bytes are
                // compared exactly.
                Assert.StartsWith("TX: FE FE FE FE 68 12 90 78 56 34 12 68 11 04 34 43 33 37", packets[0]);
                Assert.Contains(" 68 D1 01 35 ", packets[1]);
            }
        }

        [Fact]
        public void ReadsAndWritesTheCommunicationAddress()
        {
            using (var link = new MeterLink(MeterAddress))
            {
                Assert.Equal("123456789012", link.Service.ReadCommAddress());

                // After the write, both the simulated meter and the service use address 42.
                link.Service.WriteCommAddress(42ul);

                Assert.Equal(42ul, link.Meter.Address);
                // The new address is read back zero-padded to 12 digits.
                Assert.Equal("000000000042", link.Service.ReadCommAddress());
                // Later requests go to the new address.
                link.Meter.DataTable[0x04000401] = new byte[] { 0x42, 0, 0, 0, 0, 0 };
                var item = new NumericalDataParam(0x04000401, 6, AccessAuthority.ReadWrite, 1) { Format = "%d" };
                link.Service.ReadDeviceData(new List<DataParam> { item }, CancellationToken.None, 0);
                // The read succeeds only if the request reaches the meter at its new address.
                Assert.Equal("42", item.DispValue);
            }
        }

        [Fact]
        public void BroadcastsTimeAndFreeze()
        {
            using (var link = new MeterLink(MeterAddress))
            {
                var time = new DateTime(2024, 2, 29, 23, 58, 7);
                link.Service.BroadcastTiming(time);
                // A broadcast is checked on the meter's side, so WaitFor polls until the meter has
                // recorded the time.
                Assert.Equal(time, MeterLink.WaitFor(() => (object)link.Meter.LastBroadcastTime));

                // The broadcast services set the broadcast address as device id.
                link.Service.DeviceId = 999999999999ul;
                link.Service.BroadcastFreezing(12, 31, 23, 59);
                // The arguments are month, day, hour and minute, but they reach the meter minute
                // first: 12, 31, 23, 59 are recorded as 59 23 31 12.
                Assert.Equal(new byte[] { 0x59, 0x23, 0x31, 0x12 }, MeterLink.WaitFor(() => link.Meter.LastFreeze));
            }
        }

        [Fact]
        public void ExecutesPackageCommands()
        {
            var service = new Dlt645SupportServiceImpl();
            TNode rootNode;
            string packageId = Sample.Load(service, out rootNode);
            var commands = service.BuildCommandConfigs(packageId, Sample.Text("Control_Command"));
            using (var link = new MeterLink(MeterAddress))
            {
                var trip = commands.Single(o => o.CommandName == Sample.Text("DLT645_Name_Trip"));
                link.Service.ExecuteCommand(trip.ControlCommand);
                // The meter records the last command's control code and data, and the test checks
                // one code and one data byte.
                Assert.Equal(0x1C, link.Meter.LastCommand.Item1);
                Assert.Equal(0x1A, link.Meter.LastCommand.Item2[8]);

                // A command with a parameter: the fixed-time freeze (month, day, hour, minute).
                var freeze = commands.Single(o => o.CommandName == Sample.Text("Frozen"));
                var freezeTime = (GroupConfig)freeze.CommandParameter;
                // Each freeze field is set to "5", so every byte the meter records is 05.
                foreach (var field in freezeTime.SubConfigs)
                {
                    field.Value = "5";
                }
                // The filled group is turned into device data items the same way as the parameter
                // pages.
                var parameters = service.GetDeviceDataItems(packageId, new List<ParameterConfig> { freezeTime });
                link.Service.ExecuteCommand(freeze.ControlCommand, parameters, CancellationToken.None, 0);
                Assert.Equal(new byte[] { 0x05, 0x05, 0x05, 0x05 }, link.Meter.LastFreeze);

                // A command name the service does not know raises NotSupportedException.
                Assert.Throws<NotSupportedException>(() => link.Service.ExecuteCommand("no such command"));
            }
        }
    }
}
