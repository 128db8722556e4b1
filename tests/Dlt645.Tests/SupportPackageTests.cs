/*
 * Three of the four tests load the sample DLT645 package through Sample.Load and then query the
 * same Dlt645SupportServiceImpl instance with the returned package id: its tree nodes, parameter
 * and command configs, device data items, and its unloading. The fourth test skips the package and
 * feeds an XML group straight to PrepaymentGeneralCreator. Each test builds its own service, so no
 * loaded state passes between them.
 */
using System.Linq;
using System.Xml.Linq;
using GARDERA.DRALAVIA.DLT645Config;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using Xunit;

namespace Dlt645.Tests
{
    public class SupportPackageTests
    {
        [Fact]
        public void SamplePackageBuildsParameterGroupsAndCommands()
        {
            var service = new Dlt645SupportServiceImpl();
            TNode rootNode;
            // Sample.Load fills rootNode through the out parameter and returns the id that every
            // later query in this test passes back to the service.
            string packageId = Sample.Load(service, out rootNode);

            Assert.Equal("DLT645-M1-DLT645V1.0", packageId);
            Assert.Equal(Sample.PackagePath, service.QueryDevSupportPackagePathByPackageId(packageId));
            var nodeNames = rootNode.ChildrenNodes.Select(o => o.Name).ToList();
            Assert.Contains(Sample.Text("Param_Setting"), nodeNames);
            Assert.Contains(Sample.Text("Control_Command"), nodeNames);
            // This node name is a literal, not a Sample.Text lookup, so it is compared as written.
            Assert.Contains("Custom Parameters", nodeNames);

            var purchase = service.BuildParameterConfigs(packageId, Sample.Text("PFBP"));
            var alarmLimit = Assert.IsType<NumericalConfig>(purchase.Single(o => o.Name == Sample.Text("AF1")));
            Assert.Equal("0.00", alarmLimit.Value);
            // The last argument makes xUnit compare the doubles rounded to 6 decimal places.
            Assert.Equal(0.01, alarmLimit.Multiplicator, 6);

            var custom = service.BuildParameterConfigs(packageId, "Custom Parameters");
            var backlight = Assert.IsType<EnumerableConfig>(custom.Single(o => o.Name == "Backlight"));
            Assert.Equal(new[] { "Off", "On" }, backlight.Candidates.Values.ToArray());

            var commands = service.BuildCommandConfigs(packageId, Sample.Text("Control_Command"));
            // The count is fixed by the sample package, so adding a command there changes it.
            Assert.Equal(7, commands.Count);
            var trip = commands.Single(o => o.CommandName == Sample.Text("DLT645_Name_Trip"));
            Assert.Equal(Sample.Text("DLT645_Cmd_Trip"), trip.ControlCommand);
            Assert.Null(trip.CommandParameter);
            var freeze = commands.Single(o => o.CommandName == Sample.Text("Frozen"));
            Assert.IsType<GroupConfig>(freeze.CommandParameter);
        }

        [Fact]
        public void AValueThatIsNoNumberIsRefusedRatherThanDownloadedAsZero()
        {
            var service = new Dlt645SupportServiceImpl();
            TNode rootNode;
            string packageId = Sample.Load(service, out rootNode);
            var configs = service.BuildParameterConfigs(packageId, Sample.Text("PFBP"));
            // The edit is made on an item of the same list handed to GetDeviceDataItems, so the
            // bad value reaches it.
            configs.Single(o => o.Name == Sample.Text("AF1")).Value = "abc";

            // The refusal shows up as this exact exception type, so a change in what is thrown
            // breaks the test.
            Assert.Throws<System.NullReferenceException>(() => service.GetDeviceDataItems(packageId, configs));
        }

        [Fact]
        public void IllegalUseRecordsCarryTheCircuitNumberOnlyOnMultiCircuitMeters()
        {
            var group = XElement.Parse("<Group><Data Type='IllegalPowerUseageRecord' Count='2'/></Group>");
            var creator = PrepaymentGeneralCreator.GetInstance();

            // Shifting right by 8 drops the identifier's low byte, so the filter keeps every item
            // sharing the upper bytes; with Count='2' two are expected. Only the third argument
            // differs between the two calls.
            var multiCircuit = creator.CreateDeviceParams(group, 3, 3).Where(o => o.Indentifier >> 8 == 0x039100);
            var singleCircuit = creator.CreateDeviceParams(group, 3, 1).Where(o => o.Indentifier >> 8 == 0x039100);

            // Time (5 bytes) and power (3), then the circuit number (1) with several circuits.
            Assert.Equal(new[] { 9, 9 }, multiCircuit.Select(o => o.Length));
            // 5 + 3 = 8 bytes here, against 5 + 3 + 1 = 9 above.
            Assert.Equal(new[] { 8, 8 }, singleCircuit.Select(o => o.Length));
        }

        [Fact]
        public void UnloadingThePackageForgetsIt()
        {
            var service = new Dlt645SupportServiceImpl();
            TNode rootNode;
            string packageId = Sample.Load(service, out rootNode);
            var list = new DeviceSupportList();
            var support = new DeviceSupport { DevType = Sample.DevType };
            // The entry points at the loaded package's path, so UnloadDevSupportPackage can find
            // the package in the list.
            support.VersionLst.Add(new ProtocolVersion(Sample.Version, ProtocolType.DLT645) { PackagePath = Sample.PackagePath });
            list.DevLst.Add(support);

            service.UnloadDevSupportPackage(Sample.PackagePath, list);

            Assert.Null(service.QueryDevSupportPackagePathByPackageId(packageId));
        }
    }
}
