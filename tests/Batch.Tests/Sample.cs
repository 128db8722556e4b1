using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using GARDERA.DRALAVIA.EasyConfig;
using ModbusDevice;

namespace Batch.Tests
{
    /// <summary>
    /// The program's data folder under a fresh temporary root (set before AppConfig is first read),
    /// with the shipped PMC-53A sample package installed, and an offline config file made from it.
    /// </summary>
    internal static class Sample
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "batch-tests-" + Guid.NewGuid().ToString("N"));

        private static readonly string SourcePackages = Path.GetFullPath(Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory, "../../../../../006_GARDERADRALAVIAEasyConfig/SupportPackage"));

        private static readonly object SyncLock = new object();
        private static DeviceModelInfo _modelInfo;
        private static DeviceModelInfo _dlt645ModelInfo;
        private static bool _installed;

        public const string Dlt645Model = "DLT645-M1";

        static Sample()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Root);
            // Every frame goes to the debug log, whose manager holds WPF views. Mono compiles the
            // log call once here, so that threads logging at the same time later don't race to
            // load the manager's type.
            try
            {
                LogMangerService.WriteDebugLog(DateTime.Now, string.Empty);
            }
            catch (TypeLoadException)
            {
            }
            // Silent devices are given up on sooner, as the settings dialog can set it.
            AppConfig.CommSettings.ReadTimeout = 1000;
            AppConfig.CommSettings.WriteTimeout = 1000;
            // OnlineView (WPF) initialises OnlineConfigService with its tree; the broadcast services
            // ask it which device is online. Here it gets its state with no device online.
            typeof(OnlineConfigService).GetField("_onlineConfig", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, new OnlineConfig());
        }

        /// <summary>
        /// Points the program's data folder at <see cref="Root"/>; call before AppConfig is read.
        /// </summary>
        public static void Prepare()
        {
        }

        /// <summary>
        /// Loads the PMC-53A package as the program does when a config file is created.
        /// </summary>
        public static DeviceModelInfo ModelInfo
        {
            get
            {
                lock (SyncLock)
                {
                    if (_modelInfo == null)
                    {
                        InstallPackages();
                        var business = BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>();
                        string packageId = business.LoadSupportPackage("PMC-53A", "Modbus", "V1.3");
                        _modelInfo = new DeviceModelInfo(new DeviceModel { Model = "PMC-53A", Protocol = "Modbus", ProtocolVersion = "V1.3" }, packageId);
                    }
                    return _modelInfo;
                }
            }
        }

        /// <summary>
        /// Loads the DL/T 645 meter package as the program does when a config file is created.
        /// </summary>
        public static DeviceModelInfo Dlt645ModelInfo
        {
            get
            {
                lock (SyncLock)
                {
                    if (_dlt645ModelInfo == null)
                    {
                        InstallPackages();
                        var business = BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>();
                        string packageId = business.LoadSupportPackage(Dlt645Model, "DLT645", "V1.0");
                        _dlt645ModelInfo = new DeviceModelInfo(new DeviceModel { Model = Dlt645Model, Protocol = "DLT645", ProtocolVersion = "V1.0" }, packageId);
                    }
                    return _dlt645ModelInfo;
                }
            }
        }

        /// <summary>
        /// The program scans the package folder once, so both packages go in before the first load.
        /// </summary>
        private static void InstallPackages()
        {
            if (!_installed)
            {
                Install("PMC-53A_Modbus");
                Install("DLT645-M1_DLT645");
                _installed = true;
            }
        }

        /// <summary>
        /// A new offline config file of the sample model (or of the given one), saved and opened
        /// again.
        /// </summary>
        public static OfflineDevice CreateConfigFile(DeviceModelInfo modelInfo = null)
        {
            modelInfo = modelInfo ?? ModelInfo;
            string file = Path.Combine(Root, Guid.NewGuid().ToString("N") + ".ecfg");
            new OfflineDevice(modelInfo, file).SaveConfig(file);
            return new OfflineDevice(file);
        }

        /// <summary>
        /// Copies a shipped package into the program's SupportPackage folder. 014 joins paths with
        /// '\': on a '/' system each file is also written under the names those joins produce.
        /// </summary>
        private static void Install(string packageName, string model = null, string newModel = null)
        {
            string source = Path.Combine(SourcePackages, packageName);
            if (newModel != null)
            {
                packageName = packageName.Replace(model, newModel);
            }
            string target = Path.Combine(AppConfig.SupportPackageDirectory, packageName);
            Directory.CreateDirectory(target);
            foreach (var file in Directory.GetFiles(source))
            {
                string name = Path.GetFileName(file);
                string text = File.ReadAllText(file);
                var doc = XDocument.Parse(newModel == null ? text : text.Replace(model, newModel));
                doc.Save(Path.Combine(target, name));
                if (Path.DirectorySeparatorChar != '\\')
                {
                    doc.Save(Path.Combine(target, "\\" + name));
                    doc.Save(Path.Combine(AppConfig.SupportPackageDirectory, packageName + "\\" + name));
                }
            }
        }

        /// <summary>
        /// A Modbus stand-in holding what the sample package describes of a PMC-53A (model text at
        /// 9800, protocol version 13 at 9821, or the given ones), giving the role after log-in.
        /// </summary>
        public static ModbusDeviceServer StartPmc53A(byte slaveAddress, string model = "PMC-53A", ushort protocolVersion = 13, ushort role = 1)
        {
            var slave = SamplePackageModel.Apply(new ModbusSlave(slaveAddress) { Log = TextWriter.Null }, model, protocolVersion, role: role);
            var server = new ModbusDeviceServer(slave, 0, 0);
            server.Start();
            return server;
        }

        /// <summary>A free port on 127.0.0.1 that nothing listens on.</summary>
        public static int AbsentPort()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
