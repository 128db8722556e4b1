using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig;
using ModbusDevice;
using Xunit;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RecordPlugins.Tests
{
    [CollectionDefinition("meter")]
    public class MeterCollection : ICollectionFixture<OnlineMeter>
    {
    }

    /// <summary>
    /// The sample PMC-53A package installed in a fresh program data folder (%LOCALAPPDATA%, XDG_DATA_HOME
    /// under Mono) and a Modbus TCP stand-in holding the package's measurements and records, brought
    /// online the way OnlineConfig.Connect does. The ConnectedDevice is made without its tree (view
    /// models of the WPF main window) and handed to OnlineConfigService, where the readers find it.
    /// </summary>
    public sealed class OnlineMeter : IDisposable
    {
        public static readonly string Samples = Path.GetFullPath(Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory, "../../../../../006_GARDERADRALAVIAEasyConfig/SupportPackage"));

        public OnlineMeter()
        {
            _home = InstallPackages();

            Slave = SamplePackageModel.Apply(new ModbusSlave(1) { Log = TextWriter.Null });
            Meter = new SampleMeter(Slave);
            Server = new ModbusDeviceServer(Slave, 0, 0);
            Server.Start();

            var settings = new CommunicationSettings
            {
                CommunicationType = CommType.ModbusTcp,
                DeviceId = (byte)1,
                ReadTimeout = 2000,
                WriteTimeout = 2000,
                EthernetConfig = new EthernetSettings { IpAddr = "127.0.0.1", Port = Server.TcpPort }
            };
            Device = Connect(settings, "PMC-53A");
        }

        private readonly string _home;

        public ModbusSlave Slave { get; private set; }

        public SampleMeter Meter { get; private set; }

        public ModbusDeviceServer Server { get; private set; }

        public OnlineDevice Device { get; private set; }

        public Uri DeviceUri
        {
            get { return Device.Uri; }
        }

        /// <summary>The Uri of the device's function group of that name.</summary>
        public Uri GroupUri(string groupName)
        {
            return Device.FunctionGroupDict.Single(g => g.Value.GroupName == groupName).Key;
        }

        public T Group<T>(string groupName) where T : class, IDeviceFunctionGroup
        {
            return (T)Device.FindFunctionGroupByUri(GroupUri(groupName));
        }

        public void Dispose()
        {
            Device.Device.DevCommService.Stop();
            Server.Dispose();
            Directory.Delete(_home, true);
        }

        private static string InstallPackages()
        {
            var home = Path.Combine(Path.GetTempPath(), "record-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            string root = AppConfig.SupportPackageDirectory;
            foreach (var package in Directory.GetDirectories(Samples))
            {
                string name = Path.GetFileName(package);
                string dir = Path.Combine(root, name);
                Directory.CreateDirectory(dir);
                foreach (var file in Directory.GetFiles(package))
                {
                    string fileName = Path.GetFileName(file);
                    File.Copy(file, Path.Combine(dir, fileName));
                    // 014 joins package paths with '\': on a '/' system the files also stand under
                    // the names those joins give.
                    if (Path.DirectorySeparatorChar != '\\')
                    {
                        File.Copy(file, Path.Combine(dir, "\\" + fileName));
                        File.Copy(file, Path.Combine(root, name + "\\" + fileName));
                    }
                }
            }
            return home;
        }

        /// <summary>The steps of OnlineConfig.ConnectInternal, in its order, up to the ConnectedDevice.</summary>
        private static OnlineDevice Connect(CommunicationSettings settings, string deviceModel)
        {
            var service = CommService.BuildCommService(settings, string.Empty);
            service.Start(2000);
            var business = BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>();
            var model = new DeviceModel(business.QueryDevDefaultOptionsInfo(deviceModel));
            var info = new DeviceInfo();
            var querior = DeviceInfoQuerior.BuildQuerior(service);
            querior.ObtainDeviceInfo(model, info, CancellationToken.None);
            Assert.True(AdvancedConfigManager.DevTypeMatchConfig.DevTypeMatches(deviceModel, model.Model), model.Model);
            model.Model = deviceModel;
            string packageId = business.LoadCompatibleSupportPackage(model.Model, model.Protocol, model.ProtocolVersion);
            var modelInfo = new DeviceModelInfo(model, packageId);
            info.DevSessionManager = SessionManager.BuildSessionManager(service, modelInfo);
            info.DevSessionManager.LogIn();

            var device = new OnlineDevice(modelInfo, info);
            device.SwitchDeviceOptions();

            var connected = (ConnectedDevice)FormatterServices.GetUninitializedObject(typeof(ConnectedDevice));
            SetField(connected, "<OnlineDevice>k__BackingField", device);
            var online = new OnlineConfig();
            SetField(online, "<Device>k__BackingField", connected);
            typeof(OnlineConfigService).GetField("_onlineConfig", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, online);
            return device;
        }

        private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }
    }
}
