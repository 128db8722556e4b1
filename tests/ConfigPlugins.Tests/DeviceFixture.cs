using System;
using System.Collections.Generic;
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

namespace ConfigPlugins.Tests
{
    [CollectionDefinition("Device")]
    public class DeviceCollection : ICollectionFixture<DeviceFixture>
    {
    }

    /// <summary>
    /// The sample package installed in the program's support package folder (under a fresh
    /// XDG_DATA_HOME) and a PMC-53A stand-in on 127.0.0.1 that the program is online with, as
    /// OnlineConfig.Connect leaves it. Connect itself can't run under Mono: the connected device
    /// builds its WPF tree node, so the device is joined here step by step (the package, the link,
    /// the session, the online device) and handed to OnlineConfigService.
    /// </summary>
    public sealed class DeviceFixture : IDisposable
    {
        public const string Model = "PMC-53A";

        private readonly string _dataHome;

        public DeviceFixture()
        {
            _dataHome = Path.Combine(Path.GetTempPath(), "config-plugins-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dataHome);
            InstallSamplePackage(AppConfig.SupportPackageDirectory);

            // The setup, control and session areas, the device-information block, the logic chart
            // files and the file that takes the clearing commands, as the sample package describes them.
            Slave = SamplePackageModel.Apply(new ModbusSlave(1) { Log = TextWriter.Null }, Model);
            Server = new ModbusDeviceServer(Slave, 0, 0);
            Server.Start();

            var settings = new CommunicationSettings
            {
                CommunicationType = CommType.ModbusTcp,
                EthernetConfig = new EthernetSettings { IpAddr = "127.0.0.1", Port = Server.TcpPort },
                DeviceId = (byte)1,
                ReadTimeout = 2000,
                WriteTimeout = 2000
            };
            CommService commService = CommService.BuildCommService(settings, "");
            commService.Start(2000);

            // OnlineConfig.Connect: the model read from the device, its package, the session.
            var business = BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>();
            var devModel = new DeviceModel(business.QueryDevDefaultOptionsInfo(Model));
            var deviceInfo = new DeviceInfo();
            DeviceInfoQuerior.BuildQuerior(commService).ObtainDeviceInfo(devModel, deviceInfo, CancellationToken.None);
            Assert.Equal(Model, devModel.Model);
            string packageId = business.LoadCompatibleSupportPackage(devModel.Model, devModel.Protocol, devModel.ProtocolVersion);
            var modelInfo = new DeviceModelInfo(devModel, packageId);
            deviceInfo.DevSessionManager = SessionManager.BuildSessionManager(commService, modelInfo);
            deviceInfo.DevSessionManager.LogIn();

            // Log-in may have written to the command area; the tests start from a quiet device.
            foreach (ushort coil in Slave.Coils.Keys.ToList())
            {
                Slave.Coils[coil] = false;
            }

            Device = new OnlineDevice(modelInfo, deviceInfo);
            Device.SwitchDeviceOptions();
            DeviceFunction.PropertyChanged += Device.ConfigValueChangedHandler;

            var connected = (ConnectedDevice)FormatterServices.GetUninitializedObject(typeof(ConnectedDevice));
            typeof(ConnectedDevice).GetProperty("OnlineDevice").SetValue(connected, Device, null);
            var onlineConfig = new OnlineConfig();
            typeof(OnlineConfig).GetProperty("Device").SetValue(onlineConfig, connected, null);
            typeof(OnlineConfigService).GetField("_onlineConfig", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, onlineConfig);
            Connected = connected;
        }

        public ModbusSlave Slave { get; private set; }

        public ModbusDeviceServer Server { get; private set; }

        public OnlineDevice Device { get; private set; }

        public ConnectedDevice Connected { get; private set; }

        /// <summary>
        /// The online group named by its page, e.g. "Characters".
        /// </summary>
        public T Group<T>(string name) where T : class, IDeviceFunctionGroup
        {
            return Device.FunctionGroupDict.Values.OfType<T>().Single(g => g.GroupName == name);
        }

        /// <summary>
        /// Runs an OnlineConfigService operation that reports through a completed event and waits
        /// for that event; returns its error, or null.
        /// </summary>
        public static Exception RunAndWait(Action<EventHandler<System.ComponentModel.AsyncCompletedEventArgs>> subscribe,
            Action<EventHandler<System.ComponentModel.AsyncCompletedEventArgs>> unsubscribe, Action operation)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                EventHandler<System.ComponentModel.AsyncCompletedEventArgs> handler = (s, e) =>
                {
                    error = e.Error;
                    done.Set();
                };
                subscribe(handler);
                try
                {
                    operation();
                    Assert.True(done.Wait(10000), "the operation did not complete");
                }
                finally
                {
                    unsubscribe(handler);
                }
            }
            return error;
        }

        /// <summary>
        /// The sample package with the pages the tests open added to its model: a date and time
        /// parameter and a command that writes a parameter (and the role register read at log-in). DevSupportServiceImpl joins paths with
        /// '\', so on a '/' system each file is also written under the names its joins produce.
        /// </summary>
        private static void InstallSamplePackage(string root)
        {
            string sampleDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SamplePackage");
            const string packageName = "PMC-53A_Modbus";
            string dir = Path.Combine(root, packageName);
            Directory.CreateDirectory(dir);
            foreach (string path in Directory.GetFiles(sampleDir, "*.xml"))
            {
                string name = Path.GetFileName(path);
                XDocument doc = XDocument.Load(path);
                if (name == "model.xml")
                {
                    XElement basic = doc.Root.Elements("Config").Single(e => (string)e.Attribute("Name") == "Parameter").Element("Page");
                    basic.Add(new XElement("GroupSet", new XAttribute("Name", "Clock"), new XAttribute("RegName", "Setup.ClockTime"), new XAttribute("Format", "DATETIME")));
                    XElement commands = doc.Root.Elements("Config").Single(e => (string)e.Attribute("Name") == "Control").Element("Page");
                    commands.Add(new XElement("NumericalSet", new XAttribute("Name", "Relay Pulse"), new XAttribute("RegName", "Setup.RelayPulse"),
                        new XAttribute("Format", "%d"), new XAttribute("Min", "0"), new XAttribute("Max", "1000"), new XAttribute("DefaultValue", "10")));
                }
                // The value the control commands write (ON), where the sample leaves it unset.
                if (name == "commandinfo.xml")
                {
                    foreach (XElement command in doc.Root.Elements("Command").Where(c => new[] { "ClearEnergy", "RelayOn", "RelayOff" }.Contains((string)c.Attribute("Name"))))
                    {
                        XElement write = command.Element("WriteRegSet");
                        if (command.Element("SetVarUint") == null)
                        {
                            write.AddBeforeSelf(new XElement("SetVarUint", new XAttribute("Var", "Reg(Control." + (string)write.Attribute("RegStart") + ")"),
                                new XAttribute("Value", "65280"), new XAttribute("Msg", "On")));
                        }
                    }
                }
                // The role read at log-in, where the sample names none.
                if (name == "RoleDataInfo.xml" && !doc.Root.Elements("Command").Any(e => (string)e.Attribute("Type") == "LogInUserAuthority"))
                {
                    doc.Root.Add(new XElement("Command", new XAttribute("Type", "LogInUserAuthority"), new XAttribute("Reg", "Reg(User.Role)")));
                }
                if (name == "reg.xml" && !doc.Root.Elements("RegisterRegion").Any(e => (string)e.Attribute("Name") == "User"))
                {
                    doc.Root.Add(new XElement("RegisterRegion", new XAttribute("Name", "User"), new XAttribute("AddrStart", "9710"), new XAttribute("Type", "normal"),
                        new XElement("Reg", new XAttribute("RW", "RO"), new XAttribute("Type", "uint16"), new XAttribute("Addr", "9710"), "Role")));
                }
                if (name == "reg.xml")
                {
                    XElement setup = doc.Root.Elements("RegisterRegion").Single(e => (string)e.Attribute("Name") == "Setup");
                    setup.Add(new XElement("Reg", new XAttribute("RW", "RW"), new XAttribute("Type", "uint16"), new XAttribute("Addr", "6180"), "RelayPulse"));
                }
                doc.Save(Path.Combine(dir, name));
                if (Path.DirectorySeparatorChar != '\\')
                {
                    doc.Save(Path.Combine(dir, "\\" + name));
                    doc.Save(Path.Combine(root, packageName + "\\" + name));
                }
            }
        }

        public void Dispose()
        {
            DeviceFunction.PropertyChanged -= Device.ConfigValueChangedHandler;
            Device.Device.DevCommService.Stop();
            Server.Dispose();
            try
            {
                Directory.Delete(_dataHome, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
