/*
 * Builds, once for the xUnit collection "meter", a connected device for the record-plugin tests.
 * It points the program's data folder at a temporary home and copies the sample support packages
 * there. It adds an audit record to the sample model's Modbus package and derives a second model
 * that reads fault recordings from registers. It then starts a Modbus TCP server over a slave
 * filled with the sample data and runs the program's connect steps against it. The resulting
 * device goes by reflection into OnlineConfigService's private static field, where the readers
 * look it up, and Dispose stops communication and the server and deletes the temporary home.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml.Linq;
using GARDERA.DRALAVIA.EasyConfig;
using ModbusDevice;
using Xunit;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RecordPlugins.Tests
{
    /// <summary>
    /// Every class marked Collection("meter") shares one OnlineMeter, created before the first of
    /// their tests and disposed after the last; the assembly attribute also stops tests from
    /// running in parallel.
    /// </summary>
    [CollectionDefinition("meter")]
    public class MeterCollection : ICollectionFixture<OnlineMeter>
    {
    }

    /// <summary>
    /// The sample PMC-53A package with the audit record of AuditRecord.xml (and PMC-53W made from the
    /// sample, see RegisterFaultRecord.xml) installed in a
    /// fresh program data folder (%LOCALAPPDATA%, XDG_DATA_HOME under Mono) and a Modbus TCP stand-in
    /// holding the package's measurements and records, brought online the way OnlineConfig.Connect
    /// does. The ConnectedDevice is made without its tree (view models of the WPF main window) and
    /// handed to OnlineConfigService, where the readers find it.
    /// </summary>
    public sealed class OnlineMeter : IDisposable
    {
        /// <summary>Starts an asynchronous read and waits for its completion event (30 s at most).</summary>
        internal static AsyncCompletedEventArgs Wait(Action<EventHandler<AsyncCompletedEventArgs>> subscribe, Action start)
        {
            // Subscribes before starting, so a completion raised inside start is not missed; the
            // handler keeps the event args and releases the wait, and a missing completion fails
            // the test after 30 s instead of hanging.
            AsyncCompletedEventArgs result = null;
            var done = new ManualResetEventSlim();
            subscribe((s, e) => { result = e; done.Set(); });
            start();
            Assert.True(done.Wait(30000), "no completion");
            return result;
        }

        /// <summary>
        /// Five levels up from the test output folder to the sample packages, which hold one
        /// subfolder per package.
        /// </summary>
        public static readonly string Samples = Path.GetFullPath(Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory, "../../../../../006_GARDERADRALAVIAEasyConfig/SupportPackage"));

        /// <summary>The model of the package that reads fault recordings from registers.</summary>
        public const string RegisterWaveModel = "PMC-53W";

        public OnlineMeter()
        {
            // InstallPackages sets XDG_DATA_HOME before it reads
            // AppConfig.SupportPackageDirectory, and the packages must be in place before Connect
            // looks up the model's default options.
            _home = InstallPackages();

            Slave = SamplePackageModel.Apply(new ModbusSlave(1) { Log = TextWriter.Null });
            Meter = new SampleMeter(Slave);
            Server = new ModbusDeviceServer(Slave, 0, 0);
            Server.Start();
            // Settings is built after Start from the server's TcpPort, with DeviceId 1 to match
            // the slave created with 1.
            Device = Connect(Settings(Server), "PMC-53A");
        }

        private static CommunicationSettings Settings(ModbusDeviceServer server)
        {
            return new CommunicationSettings
            {
                CommunicationType = CommType.ModbusTcp,
                DeviceId = (byte)1,
                ReadTimeout = 2000,
                WriteTimeout = 2000,
                EthernetConfig = new EthernetSettings { IpAddr = "127.0.0.1", Port = server.TcpPort }
            };
        }

        /// <summary>
        /// Another device of that model on its own stand-in, brought online the same way; the meter
        /// stays the device OnlineConfigService knows.
        /// </summary>
        public OnlineDevice ConnectOther(ModbusDeviceServer server, string model)
        {
            // Connect overwrites OnlineConfigService's static _onlineConfig, so the field is saved
            // first and put back afterwards; the caller gets the other device while the first
            // meter stays the service's device.
            var field = typeof(OnlineConfigService).GetField("_onlineConfig", BindingFlags.NonPublic | BindingFlags.Static);
            object online = field.GetValue(null);
            var device = Connect(Settings(server), model);
            field.SetValue(null, online);
            return device;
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
            // Single throws unless exactly one group has that name.
            return Device.FunctionGroupDict.Single(g => g.Value.GroupName == groupName).Key;
        }

        public T Group<T>(string groupName) where T : class, IDeviceFunctionGroup
        {
            return (T)Device.FindFunctionGroupByUri(GroupUri(groupName));
        }

        public void Dispose()
        {
            // Stops the device's communication service before the server goes away, then removes
            // the temporary data home.
            Device.Device.DevCommService.Stop();
            Server.Dispose();
            Directory.Delete(_home, true);
        }

        private static string InstallPackages()
        {
            var home = Path.Combine(Path.GetTempPath(), "record-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            string root = AppConfig.SupportPackageDirectory;
            var audit = XElement.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../AuditRecord.xml"));
            foreach (var package in Directory.GetDirectories(Samples))
            {
                string name = Path.GetFileName(package);
                foreach (var file in Directory.GetFiles(package))
                {
                    // Only the sample model's Modbus package gets the audit record; every other
                    // file is copied byte for byte.
                    byte[] content = name == SamplePackageModel.Model + "_Modbus" ? AddAuditRecord(file, audit) : File.ReadAllBytes(file);
                    Install(root, name, Path.GetFileName(file), content);
                }
            }
            var change = XElement.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../RegisterFaultRecord.xml"));
            foreach (var file in Directory.GetFiles(Path.Combine(Samples, "PMC-53A_Modbus")))
            {
                string fileName = Path.GetFileName(file);
                // The derived package comes from replacing every occurrence of the sample model's
                // name in the file text, then adding the register region to reg.xml and swapping
                // its FaultRecord for the one from RegisterFaultRecord.xml.
                var doc = XDocument.Parse(File.ReadAllText(file).Replace(SamplePackageModel.Model, RegisterWaveModel));
                if (fileName == "reg.xml")
                {
                    doc.Root.Add(change.Element("RegisterRegion"));
                }
                if (fileName == "recorddatainfo.xml")
                {
                    // recorddatainfo.xml must contain a FaultRecord element; otherwise Element
                    // returns null and ReplaceWith throws.
                    doc.Root.Element("FaultRecord").ReplaceWith(change.Element("FaultRecord"));
                }
                // doc.ToString() leaves out any XML declaration, and the text is written as UTF-8
                // without a byte order mark.
                Install(root, RegisterWaveModel + "_Modbus", fileName, System.Text.Encoding.UTF8.GetBytes(doc.ToString()));
            }
            return home;
        }

        /// <summary>The audit record of AuditRecord.xml added to a file of the PMC-53A package.</summary>
        private static byte[] AddAuditRecord(string file, XElement audit)
        {
            // Only reg.xml, model.xml and recorddatainfo.xml are changed; any other file comes
            // back unchanged.
            string fileName = Path.GetFileName(file);
            var doc = XDocument.Load(file);
            if (fileName == "reg.xml")
            {
                doc.Root.Add(audit.Element("RegisterRegion"));
            }
            else if (fileName == "model.xml")
            {
                // The audit page goes under the one Config named Records, and Single throws if
                // there is none or more than one.
                doc.Root.Elements("Config").Single(c => (string)c.Attribute("Name") == "Records").Add(audit.Element("Page"));
            }
            else if (fileName == "recorddatainfo.xml")
            {
                doc.Root.Add(audit.Element("AuditRecord"));
            }
            else
            {
                return File.ReadAllBytes(file);
            }
            // LINQ to XML copies an element that already has a parent when it is added, so the
            // same loaded audit elements can be added for each file.
            return System.Text.Encoding.UTF8.GetBytes(doc.ToString());
        }

        private static void Install(string root, string package, string fileName, byte[] content)
        {
            // The file goes under root/package; the folder is created if needed, and an existing
            // file is overwritten.
            string dir = Path.Combine(root, package);
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, fileName), content);
            // 014 joins package paths with '\': on a '/' system the files also stand under the names
            // those joins give.
            if (Path.DirectorySeparatorChar != '\\')
            {
                // For package P and file reg.xml this also writes root/P/\reg.xml, a name that
                // starts with a backslash, and root/P\reg.xml, a single name in root, which are
                // the paths a '\'-joined lookup resolves to here.
                File.WriteAllBytes(Path.Combine(dir, "\\" + fileName), content);
                File.WriteAllBytes(Path.Combine(root, package + "\\" + fileName), content);
            }
        }

        /// <summary>The steps of OnlineConfig.ConnectInternal, in its order, up to the ConnectedDevice.</summary>
        private static OnlineDevice Connect(CommunicationSettings settings, string deviceModel)
        {
            // Connect order: start communication, read the device's identity into model and info,
            // check it against the requested model, choose the package, log in, then switch the
            // options.
            var service = CommService.BuildCommService(settings, string.Empty);
            service.Start(2000);
            var business = BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>();
            var model = new DeviceModel(business.QueryDevDefaultOptionsInfo(deviceModel));
            var info = new DeviceInfo();
            var querior = DeviceInfoQuerior.BuildQuerior(service);
            querior.ObtainDeviceInfo(model, info, CancellationToken.None);
            // The type the device reports must match the requested model under the device-type
            // match rules; the reported type becomes the failure message.
            Assert.True(AdvancedConfigManager.DevTypeMatchConfig.DevTypeMatches(deviceModel, model.Model), model.Model);
            // The requested model replaces the reported one, so the package chosen is the
            // requested model's even when the device reports a related type.
            model.Model = deviceModel;
            string packageId = business.LoadCompatibleSupportPackage(model.Model, model.Protocol, model.ProtocolVersion);
            var modelInfo = new DeviceModelInfo(model, packageId);
            info.DevSessionManager = SessionManager.BuildSessionManager(service, modelInfo);
            info.DevSessionManager.LogIn();

            var device = new OnlineDevice(modelInfo, info);
            device.SwitchDeviceOptions();

            // GetUninitializedObject skips ConnectedDevice's constructor, so none of its tree is
            // built; only the OnlineDevice property's backing field is set.
            var connected = (ConnectedDevice)FormatterServices.GetUninitializedObject(typeof(ConnectedDevice));
            SetField(connected, "<OnlineDevice>k__BackingField", device);
            var online = new OnlineConfig();
            // OnlineConfig is built normally, and its Device backing field is set to that shell
            // before it goes into the service's static field.
            SetField(online, "<Device>k__BackingField", connected);
            typeof(OnlineConfigService).GetField("_onlineConfig", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, online);
            return device;
        }

        private static void SetField(object target, string name, object value)
        {
            // GetField returns null for a name that does not exist, so a renamed field shows up
            // here as a NullReferenceException.
            target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }
    }
}
