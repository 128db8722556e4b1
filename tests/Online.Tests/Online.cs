using System;
using System.IO;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig;
using ModbusDevice;

namespace Online.Tests
{
    /// <summary>
    /// The program's data folder for the tests: %LOCALAPPDATA% (XDG_DATA_HOME under Mono) points at a
    /// fresh folder holding the shipped sample packages, set before AppConfig first reads it.
    /// 014's DevSupportServiceImpl joins paths with '\': on a '/' system each package file is also
    /// written under the names those joins produce.
    /// </summary>
    internal static class ProgramData
    {
        private static readonly object SyncLock = new object();
        private static bool _ready;

        public static readonly string Samples = Path.GetFullPath(Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory, "../../../../../006_GARDERADRALAVIAEasyConfig/SupportPackage"));

        private static void Install(string root, string package, string name, Func<string, string> edit)
        {
            string dir = Path.Combine(root, name);
            Directory.CreateDirectory(dir);
            foreach (var file in Directory.GetFiles(package))
            {
                string fileName = Path.GetFileName(file);
                string text = edit(File.ReadAllText(file));
                File.WriteAllText(Path.Combine(dir, fileName), text);
                if (Path.DirectorySeparatorChar != '\\')
                {
                    File.WriteAllText(Path.Combine(dir, "\\" + fileName), text);
                    File.WriteAllText(Path.Combine(root, name + "\\" + fileName), text);
                }
            }
        }

        public static void EnsureReady()
        {
            lock (SyncLock)
            {
                if (_ready)
                {
                    return;
                }
                var home = Path.Combine(Path.GetTempPath(), "online-tests-" + Guid.NewGuid().ToString("N"));
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
                string root = AppConfig.SupportPackageDirectory;
                foreach (var package in Directory.GetDirectories(Samples))
                {
                    Install(root, package, Path.GetFileName(package), text => text);
                }
                // The same model as a Qualatia device (voltage detector) speaks it: its package
                // names the QualatiaModbusRtu protocol (SGCCModbusRTU in its files).
                Install(root, Path.Combine(Samples, "PMC-53A_Modbus"), "PMC-53A_QualatiaModbusRtu",
                    text => text.Replace("Protocol=\"Modbus\"", "Protocol=\"SGCCModbusRTU\"").Replace("ProtocolType=\"Modbus\"", "ProtocolType=\"SGCCModbusRTU\""));
                // Another model whose package has no RoleDataInfo.xml (no session control).
                Install(root, Path.Combine(Samples, "PMC-53A_Modbus"), "PMC-53B_Modbus", text => text.Replace("PMC-53A", "PMC-53B"));
                File.Delete(Path.Combine(root, "PMC-53B_Modbus", "RoleDataInfo.xml"));
                if (Path.DirectorySeparatorChar != '\\')
                {
                    File.Delete(Path.Combine(root, "PMC-53B_Modbus", "\\RoleDataInfo.xml"));
                    File.Delete(Path.Combine(root, "PMC-53B_Modbus\\RoleDataInfo.xml"));
                }
                // Under Mono the first call into LogMangerService fails: LogManger's view fields
                // need WPF's PresentationFramework, which Mono lacks. Later calls run (no debug
                // pad: nothing shown), so that first failure is taken here rather than by a frame.
                try
                {
                    LogMangerService.WriteDebugLog(DateTime.Now, string.Empty);
                }
                catch (TypeLoadException)
                {
                }
                _ready = true;
            }
        }
    }

    /// <summary>
    /// A device brought online as OnlineConfig.Connect does, up to the ConnectedDevice, whose tree
    /// view models need the WPF main window: the link, the device information, the compatible
    /// support package, the session and the OnlineDevice built from the package.
    /// </summary>
    internal sealed class OnlineSession : IDisposable
    {
        public CommService Service { get; private set; }
        public DeviceModel Model { get; private set; }
        public DeviceInfo Info { get; private set; }
        public DeviceModelInfo ModelInfo { get; private set; }
        public OnlineDevice Device { get; private set; }

        public static CommService Start(CommunicationSettings settings, string protocol = "")
        {
            ProgramData.EnsureReady();
            var service = CommService.BuildCommService(settings, protocol);
            service.Start(2000);
            return service;
        }

        /// <summary>The steps of OnlineConfig.ConnectInternal, in its order.</summary>
        public static OnlineSession Connect(CommunicationSettings settings, string deviceModel, string protocol = "")
        {
            var session = new OnlineSession();
            session.Service = Start(settings, protocol);
            try
            {
                session.ConnectInternal(deviceModel);
            }
            catch (Exception)
            {
                session.Service.Stop();
                throw;
            }
            return session;
        }

        private void ConnectInternal(string deviceModel)
        {
            var business = BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>();
            Model = new DeviceModel(business.QueryDevDefaultOptionsInfo(deviceModel));
            Info = new DeviceInfo();
            var querior = DeviceInfoQuerior.BuildQuerior(Service);
            querior.ObtainDeviceInfo(Model, Info, CancellationToken.None);
            if (!AdvancedConfigManager.DevTypeMatchConfig.DevTypeMatches(deviceModel, Model.Model))
            {
                throw new DevCommException("model mismatch: " + Model.Model);
            }
            Model.Model = deviceModel;
            string packageId = business.LoadCompatibleSupportPackage(Model.Model, Model.Protocol, Model.ProtocolVersion);
            var serialInfo = business.QuerySerialNumberRegInfo(Model.Model, Model.Protocol, Model.ProtocolVersion);
            if (serialInfo != null)
            {
                querior.ObtianDeviceSerialNumber(packageId, serialInfo, Info);
            }
            ModelInfo = new DeviceModelInfo(Model, packageId);
            Info.DevSessionManager = SessionManager.BuildSessionManager(Service, ModelInfo);
            Info.DevSessionManager.LogIn();
            Device = new OnlineDevice(ModelInfo, Info);
            Device.SwitchDeviceOptions();
        }

        public void Dispose()
        {
            if (Service != null)
            {
                Service.Stop();
            }
        }
    }

    /// <summary>A Modbus device stand-in holding the sample package's model, on free local ports.</summary>
    internal sealed class DeviceOnPorts : IDisposable
    {
        public DeviceOnPorts(ushort role = 1, string model = SamplePackageModel.Model)
        {
            Slave = SamplePackageModel.Apply(new ModbusSlave(1) { Log = TextWriter.Null }, model, role: role);
            Server = new ModbusDeviceServer(Slave, 0, 0);
            Server.Start();
        }

        public ModbusSlave Slave { get; private set; }
        public ModbusDeviceServer Server { get; private set; }

        public CommunicationSettings Settings(CommType type, object deviceId = null)
        {
            return new CommunicationSettings
            {
                CommunicationType = type,
                DeviceId = deviceId ?? (byte)1,
                ReadTimeout = 1000,
                WriteTimeout = 1000,
                EthernetConfig = new EthernetSettings
                {
                    IpAddr = "127.0.0.1",
                    Port = type == CommType.ModbusTcp ? Server.TcpPort : Server.RtuPort
                }
            };
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }
}
