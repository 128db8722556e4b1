/*
 * Checks DevSupportServiceImpl against a sample support package written into a temporary
 * PackageFolder. Each test first calls Initialization on the folder to list the packages. Then
 * BuildDevSupportEntity loads the model for one device type, protocol and version and returns the
 * support id. The later queries, command runs and expression evaluations all take that id.
 * Commands read and write registers through RegisterAccessorDouble, whose recorded writes and
 * property values the tests inspect.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.SupportPackage.Src.Util;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SupportPackage.Tests
{
    /// <summary>
    /// DevSupportServiceImpl keeps its package list and loaded models in static fields, so every
    /// test starts with its own Initialization and the tests run one at a time.
    /// </summary>
    public class DevSupportServiceTests
    {
        /// <summary>
        /// Device type, protocol and version joined, as BuildDevSupportEntity returns them.
        /// </summary>
        private const string SupportId = "PMC-53A-ModbusV1.3";

        private static DevSupportServiceImpl LoadSample(PackageFolder folder)
        {
            // The sample package goes into a subfolder named after the device type and protocol.
            folder.Add("PMC-53A_Modbus", PackageFolder.Sample());
            var service = new DevSupportServiceImpl();
            string msg = null;
            // msg is shown as the assertion message if Initialization returns false.
            Assert.True(service.Initialization(folder.Root, ref msg), msg);
            TNode root = null;
            // root comes back through ref, and the returned id is the key for every later call.
            string supportId = service.BuildDevSupportEntity("PMC-53A", ProtocolType.Modbus, "V1.3", ref root, ref msg);
            // A mismatching or empty id fails with the build's message.
            Assert.True(SupportId == supportId, msg);
            return service;
        }

        [Fact]
        public void SamplePackageLoadsDeviceListModelRegistersAndCommands()
        {
            using (var folder = new PackageFolder())
            {
                var service = LoadSample(folder);

                // Single() demands exactly one device here and one version below.
                DeviceSupport device = service.GetDevSupportLst().DevLst.Single();
                Assert.Equal("PMC-53A", device.DevType);
                ProtocolVersion version = device.VersionLst.Single();
                Assert.Equal("V1.3", version.VerName);
                Assert.Equal(ProtocolType.Modbus, version.VerType);
                Assert.Equal("MatchOptions", device.OnlineOptionMatchCmd);
                // The single option's keys, in package order.
                Assert.Equal(new[] { "3P4W", "3P3W" }, device.OptionLst.Single().OptCmdLst.Select(o => o.Key));

                var pages = service.GetModelRootNode(SupportId).ChildrenNodes;
                // Five top-level pages, in the order of the model.
                Assert.Equal(new[] { "Parameter", "Control", "Realtime", "Records", "Customization" }, pages.Select(n => n.Name));
                // One setting of each kind the model parser reads, split settings under their register.
                var basic = pages[0].ChildrenNodes.Single().ConfigContentLst;
                Assert.Equal(new[] { "NumericalConfigContent", "NumericalConfigContentWithTime", "EnumerableConfigContent", "StateConfigContent",
                    "GroupContent", "NumericalConfigContent", "NumericalConfigContent", "NumericalConfigContent", "StringContent", "GroupContent", "DatagridConfigContent" },
                    basic.Select(c => c.GetType().Name));
                // basic[5] and basic[6] are registers split into byte fields and bit fields, each
                // with a numeric and an enumerable child.
                Assert.Equal(new[] { "SplitByteConfigContent", "SplitByteEnumerableConfigContent" }, basic[5].ChildrenLst.Select(c => c.GetType().Name));
                Assert.Equal(new[] { "SplitBitConfigContent", "SplitBitEnumerableConfigContent" }, basic[6].ChildrenLst.Select(c => c.GetType().Name));
                // The second GroupContent holds 24 settings.
                Assert.Equal(24, basic[9].ChildrenLst.Count);
                Assert.Equal(new[] { "CommandConfigContent", "CommandBitConfigContent" }, pages[1].ChildrenNodes.Single().ConfigContentLst.Select(c => c.GetType().Name));
                // The first node of the Realtime page is a group drawn in vector style with one
                // vector.
                var vectors = Assert.IsType<GroupContent>(pages[2].ChildrenNodes.First().ConfigContentLst.Single());
                Assert.Equal("vector", vectors.DispStyle);
                Assert.IsType<VectorContent>(vectors.ChildrenLst.Single());

                // The device-information block: model string at 9800, serial number at 9825.
                var model = (Register)service.QueryRegEntity(SupportId, "DevInfo.DevModel");
                Assert.Equal(9800, model.Addr);
                // The model string takes 20 registers, 9800 to 9819, so the serial number at 9825
                // lies past it.
                Assert.Equal(20, model.RegCount());
                Assert.Equal(9825, ((Register)service.QueryRegEntity(SupportId, "DevInfo.SerialNumber")).Addr);
                // The daily profile expands into start/rate registers after its address.
                Assert.Equal(6101, ((Register)service.QueryRegEntity(SupportId, "Setup.Tariff_Rate1")).Addr);

                // Only PT1 and PT2 carry triggers, in this order.
                Assert.Equal(new[] { "Setup.PT1", "Setup.PT2" }, service.GetTriggeredRegLst(SupportId));
                Assert.Equal(new[] { "Administrator", "Operator" }, service.GetRoleInfoData(SupportId).PermissionDictionary.Select(r => r.RoleDesc));
            }
        }

        [Fact]
        public void PackageMissingARequiredFileIsNotListed()
        {
            using (var folder = new PackageFolder())
            {
                var files = PackageFolder.Sample();
                // Removing one required file makes Initialization return false and leaves the
                // device list empty.
                files.Remove("commandinfo.xml");
                folder.Add("PMC-53A_Modbus", files);
                var service = new DevSupportServiceImpl();
                string msg = null;

                Assert.False(service.Initialization(folder.Root, ref msg));
                Assert.Empty(service.GetDevSupportLst().DevLst);
            }
        }

        [Fact]
        public void PackageWhoseFilesDisagreeOnTheVersionIsRefused()
        {
            using (var folder = new PackageFolder())
            {
                // Another device type, so no model already loaded by other tests is reused.
                folder.Add("PMC-53B_Modbus", PackageFolder.Sample((name, doc) =>
                {
                    foreach (var element in doc.Root.DescendantsAndSelf())
                    {
                        // Every DevType element and attribute in each file is renamed, so the
                        // package stands for PMC-53B throughout.
                        if (element.Name == "DevType") element.Value = "PMC-53B";
                        if (element.Attribute("DevType") != null) element.SetAttributeValue("DevType", "PMC-53B");
                    }
                    // Only reg.xml is set to V1.2; the other files keep V1.3.
                    if (name == "reg.xml") doc.Root.SetAttributeValue("Version", "V1.2");
                }));
                var service = new DevSupportServiceImpl();
                string msg = null;
                // Listing still succeeds; the version mismatch shows only when the entity is
                // built.
                Assert.True(service.Initialization(folder.Root, ref msg));

                TNode root = null;
                string supportId = service.BuildDevSupportEntity("PMC-53B", ProtocolType.Modbus, "V1.3", ref root, ref msg);

                Assert.True(string.IsNullOrEmpty(supportId));
                Assert.Null(root);
                // No model is kept under the id the build would have given.
                Assert.Null(service.GetModelRootNode("PMC-53B-ModbusV1.3"));
            }
        }

        [Fact]
        public void CommandRunsItsStepsAgainstTheRegisterAccessor()
        {
            using (var folder = new PackageFolder())
            {
                var service = LoadSample(folder);
                var accessor = new RegisterAccessorDouble(SupportId);

                // WriteSetup sends seven registers in one write, in this order.
                Assert.True(service.ExecuteCommand(SupportId, "WriteSetup", accessor));
                Assert.Equal(new[] { "Setup.PT1", "Setup.PT2", "Setup.CT1", "Setup.WiringMode", "Setup.DemandPeriod", "Setup.DIConfig", "Setup.PulseConfig" },
                    accessor.Written.Single());

                // Values carry the register types: PT1 as uint, PT2 as ushort.
                accessor.SetRegProperty("Setup.PT1", "Value", 10000u);
                accessor.SetRegProperty("Setup.PT2", "Value", (ushort)100);
                Assert.True(service.ExecuteTrigger(SupportId, "Setup.PT2", accessor));
                // Triggering on PT2 runs its command; with PT1 at 10000 and PT2 at 100 the ratio
                // comes out as 100, held as a float.
                Assert.Equal(100f, accessor.GetRegProperty("Virtual.PTRatio", "Value"));

                // An unknown command name returns false.
                Assert.False(service.ExecuteCommand(SupportId, "NoSuchCommand", accessor));
            }
        }

        [Fact]
        public void CommandStepUnderAFalseConditionDoesNotRun()
        {
            using (var folder = new PackageFolder())
            {
                var service = LoadSample(folder);
                var accessor = new RegisterAccessorDouble(SupportId);
                accessor.SetRegProperty("Setup.PT1", "Value", 10000u);
                // Setting PT2 to 0 makes the step's condition false.
                accessor.SetRegProperty("Setup.PT2", "Value", (ushort)0);

                Assert.True(service.ExecuteCommand(SupportId, "CalcPTRatio", accessor));

                // The step never ran, so PTRatio has no value, while the command itself still
                // returns true.
                Assert.Null(accessor.GetRegProperty("Virtual.PTRatio", "Value"));
            }
        }

        [Fact]
        public void OptionMatchCommandSetsTheOptionFromTheRegister()
        {
            using (var folder = new PackageFolder())
            {
                var service = LoadSample(folder);
                var accessor = new RegisterAccessorDouble(SupportId);
                // WiringMode 1 matches the option's second key, "3P3W", which is listed after
                // "3P4W".
                accessor.SetRegProperty("Setup.WiringMode", "Value", (ushort)1);
                IDictionary<string, string> options = new Dictionary<string, string>();

                // The ref dictionary is filled with the option name and the matched key.
                Assert.True(service.ExecuteCommand(SupportId, "MatchOptions", accessor, ref options));

                Assert.Equal("3P3W", options["WiringMode"]);
            }
        }

        [Fact]
        public void ExpressionIsEvaluatedWithRegisterValues()
        {
            using (var folder = new PackageFolder())
            {
                var service = LoadSample(folder);
                var accessor = new RegisterAccessorDouble(SupportId);
                accessor.SetRegProperty("Setup.PT1", "Value", 10000u);
                double result = 0;

                Assert.True(service.CalcExpressionValue("Reg(Setup.PT1) / 4 + sqrt(16)", accessor, ref result));
                // Reg(Setup.PT1) is 10000, so 10000 / 4 + sqrt(16) = 2500 + 4 = 2504.
                Assert.Equal(2504d, result);

                // A register without a value makes the expression fail instead of guessing.
                Assert.False(service.CalcExpressionValue("Reg(Setup.CT1) + 1", accessor, ref result));
            }
        }
    }
}
