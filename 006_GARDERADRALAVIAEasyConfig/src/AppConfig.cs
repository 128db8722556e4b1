/*
 * Keeps the editor's settings in static properties, read from an XML file under the user's local
 * application data folder when AppConfig is first used, and written back by SaveAppConfig. The
 * static constructor builds the paths, then either loads the file or fills in defaults; if loading
 * fails, the loader falls back to the full default set. Loading and saving go section by section:
 * the confirmation flag, the device model, the communication parameters with one subsection per
 * transport, the realtime refresh entries and the recent file and project lists. The file history
 * is not kept in memory here; callers pass it to SaveAppConfig and read it back with
 * LoadRecentFileRecord.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public static class AppConfig
    {
        /// <summary>
        /// Fallback for the read and write timeouts, used both as the starting value and whenever
        /// the file holds a value of zero or less.
        /// </summary>
        private const int DefaultTimeout = 5000;

        public const string AdvancedConfigPath = ".\\AdvancedOptions.dll";

        /// <summary>
        /// Set only in the static constructor; every load and save goes to this one file,
        /// appConfig.xml inside AppDataPath.
        /// </summary>
        private static readonly string AppConfigFilePath;

        public static string AppDataPath { get; private set; }

        public static string AppLayoutFilePath { get; private set; }

        public static string SupportPackageDirectory { get; private set; }

        /// <summary>
        /// This directory and DefaultReportDirectory are reset to the documents folder at each
        /// start and are never written to the XML file, so a change lasts only while the process
        /// runs.
        /// </summary>
        public static string DefaultConfigFileDirectory { get; set; }

        public static string DefaultReportDirectory { get; set; }

        public static string Language { get; private set; }

        public static bool EnableConfirmation { get; private set; }

        public static DeviceModel DeviceModel { get; private set; }

        private static CommunicationSettings _commSettings;

        public static CommunicationSettings CommSettings
        {
            get { return _commSettings; }

            set
            {
                // When one settings object replaces another, the new one takes over the old
                // timeouts, frame interval, DTR/RTS flags and serial encoding, so those six values
                // survive the swap. The first assignment, or assigning null, copies nothing, and
                // fields such as DeviceId or the transport subsections are never carried over.
                if (_commSettings != null && value != null)
                {
                    value.ReadTimeout = _commSettings.ReadTimeout;
                    value.WriteTimeout = _commSettings.WriteTimeout;
                    value.ModbusFrameInterval = _commSettings.ModbusFrameInterval;
                    value.DtrOn = _commSettings.DtrOn;
                    value.RtsOn = _commSettings.RtsOn;
                    value.SerialEncoding = _commSettings.SerialEncoding;
                }

                _commSettings = value;
            }
        }

        public static List<RealtimeInfoSetting> RealtimeInfoSettings { get; set; }

        /// <summary>
        /// Runs once, on the first access to any AppConfig member; the paths must be built before
        /// loading because LoadAppConfig reads AppConfigFilePath.
        /// </summary>
        static AppConfig()
        {
            // The folder name comes from AdvancedConfigManager.OemConfig with "PMC-EasyConfig" as
            // input, giving LocalApplicationData\<base dir>\<app name>.
            var appName = AdvancedConfigManager.OemConfig.ObtainNewAppName("PMC-EasyConfig");

            AppDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                       AdvancedConfigManager.OemConfig.GetBaseDirName(), appName);
            AppConfigFilePath = Path.Combine(AppDataPath, "appConfig.xml");
            AppLayoutFilePath = Path.Combine(AppDataPath, "appLayout.xml");
            SupportPackageDirectory = Path.Combine(AppDataPath, "SupportPackage");

            // A missing file goes straight to the defaults; a file that exists but cannot be read
            // reaches the same defaults through the catch in LoadAppConfig.
            if (File.Exists(AppConfigFilePath))
            {
                LoadAppConfig();
            }
            else
            {
                InitDefaultValue();
            }

            // Runs on both branches, so the two default directories always start from the
            // documents folder.
            InitDefaultPath();
        }

        /// <summary>
        /// Rebuilds the whole file from the current static values plus the given history, replacing
        /// all earlier content. openedHistory must not be null because its Files and Projects lists
        /// are read.
        /// </summary>
        public static void SaveAppConfig(OpenedHistory openedHistory)
        {
            var xDoc = new XDocument(new XDeclaration("1.0", "utf-8", string.Empty));
            // Language is stored as an attribute on the root element, and the child sections
            // follow in the order they are added below.
            xDoc.Add(new XElement("AppConfig", new XAttribute("Language", Language)));

            SaveEnableConfirmation(xDoc.Root);
            SaveDeviceModel(xDoc.Root);
            SaveCommPara(xDoc.Root);
            SaveRealtimePara(xDoc.Root);

            // An empty list adds no element, and LoadRecentFileRecord reads an absent section back
            // as an empty list.
            SaveFileHistory(xDoc.Root, "FileRecord", openedHistory.Files);
            SaveFileHistory(xDoc.Root, "ProjectRecord", openedHistory.Projects);

            string appConfigFolder = Path.GetDirectoryName(AppConfigFilePath);

            // XDocument.Save does not create missing folders, so the data folder has to exist
            // before the first save.
            if (appConfigFolder != null && !Directory.Exists(appConfigFolder))
            {
                Directory.CreateDirectory(appConfigFolder); // 文件夹不存在就新建
            }

            xDoc.Save(AppConfigFilePath);
        }

        /// <summary>
        /// Reads the file again on every call. A missing or malformed file, or any other exception,
        /// is swallowed and leaves the history empty. If the failure comes after the file list was
        /// added, that list is kept.
        /// </summary>
        public static OpenedHistory LoadRecentFileRecord()
        {
            var openedHistory = new OpenedHistory();

            try
            {
                var xDoc = XDocument.Load(AppConfigFilePath);

                if (xDoc.Root != null)
                {
                    openedHistory.Files.AddRange(LoadRecentFileRecord(xDoc.Root, "FileRecord"));
                    openedHistory.Projects.AddRange(LoadRecentFileRecord(xDoc.Root, "ProjectRecord"));
                }
            }

            catch (Exception)
            {
            }

            return openedHistory;
        }

        /// <summary>
        /// Collects the FilePath attribute of each Record child under the named section, in
        /// document order; a missing section gives an empty list.
        /// </summary>
        private static List<string> LoadRecentFileRecord(XElement rootElement, string fileType)
        {
            var recentFiles = new List<string>();
            var fileHistory = rootElement.Element(fileType);

            if (fileHistory != null)
            {
                foreach (var record in fileHistory.Elements("Record"))
                {
                    recentFiles.Add(record.ObtainStringAttribute("FilePath"));
                }
            }

            return recentFiles;
        }

        /// <summary>
        /// Each Load* helper first resets its own target and then reads from the XML, so a section
        /// missing from the file keeps its default while the sections present are taken from the
        /// file.
        /// </summary>
        private static void LoadAppConfig()
        {
            try
            {
                // Any exception raised below, such as malformed XML or a DevId that is not a
                // number, ends the load. Values already assigned are then all replaced by
                // InitDefaultValue.
                var xDoc = XDocument.Load(AppConfigFilePath);

                // 读取界面语种
                AppConfig.Language = xDoc.Root.ObtainStringAttribute("Language");
                AppConfig.LoadEnableConfirmation(xDoc);

                // 读取设备型号
                AppConfig.LoadDeviceModel(xDoc);

                // 读取通信参数
                AppConfig.LoadCommPara(xDoc);

                // 读取实时性设置参数
                AppConfig.LoadRealtimePara(xDoc);
            }
            catch (Exception)
            {
                AppConfig.InitDefaultValue(); // 文件格式错误则处理初始化
            }
        }

        /// <summary>
        /// Both directories start at the user's documents folder (SpecialFolder.Personal).
        /// </summary>
        private static void InitDefaultPath()
        {
            DefaultConfigFileDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            DefaultReportDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);   
        }

        /// <summary>
        /// Resets every persisted section together, so a failed load never leaves file values mixed
        /// with defaults.
        /// </summary>
        private static void InitDefaultValue()
        {
            Language = "zh-CHS";
            EnableConfirmation = true;
            DeviceModel = new DeviceModel();
            InitDefualtCommSettings();
            AppConfig.RealtimeInfoSettings = new List<RealtimeInfoSetting>();
        }

        /// <summary>
        /// Order matters: the basic step creates a new CommunicationSettings, and the transport
        /// steps then attach their subsections to that object.
        /// </summary>
        private static void InitDefualtCommSettings()
        {
            InitDefaultCommBasicSettings();
            InitDefaultSerialSettings();
            InitDefaultEthernetSettings();
            InitDefaultRcMqttSettings();
            InitDefaultQualatiaSettings();
            InitDefaultSocketBridgeSettings();
        }

        private static void InitDefaultCommBasicSettings()
        {
            // If an object is already present, the setter first copies its timeouts and flags onto
            // the new one; the assignments below overwrite them, so the defaults win.
            CommSettings = new CommunicationSettings();
            CommSettings.DeviceId = 1;
            CommSettings.CommunicationType = CommType.ModbusRtu;
            CommSettings.ReadTimeout = DefaultTimeout;
            CommSettings.WriteTimeout = DefaultTimeout;
            CommSettings.ModbusFrameInterval = 5;
            CommSettings.DtrOn = true;
            CommSettings.RtsOn = true;
            CommSettings.SerialEncoding = 0;
            CommSettings.DevAclEnable = false;
        }

        private static void InitDefaultEthernetSettings()
        {
            CommSettings.EthernetConfig = new EthernetSettings();
            CommSettings.EthernetConfig.IpAddr = "192.168.0.100";
            CommSettings.EthernetConfig.Port = 502;
        }

        private static void InitDefaultSerialSettings()
        {
            CommSettings.SerialConfig = new SerialSettings();
            CommSettings.SerialConfig.PortName = "COM1";
            CommSettings.SerialConfig.Baudrate = 9600;
            CommSettings.SerialConfig.DataBits = 8;
            CommSettings.SerialConfig.Parity = Parity.Even;
            CommSettings.SerialConfig.StopBits = StopBits.One;
        }

        private static void InitDefaultRcMqttSettings()
        {
            CommSettings.RcMqttConfig = new RcMqttSettings();
            CommSettings.RcMqttConfig.ServerAddress = "broker.example";
            CommSettings.RcMqttConfig.ServerPort = 18084;
            CommSettings.RcMqttConfig.SmartGateClientId = string.Empty;
            CommSettings.RcMqttConfig.CommDevType = "iSmartGate3";
            CommSettings.RcMqttConfig.UserName = string.Empty;
            CommSettings.RcMqttConfig.Password = string.Empty;
            // This default is true, whereas an RcMqtt element that lacks an SslEnabled attribute
            // loads as false.
            CommSettings.RcMqttConfig.SslEnabled = true;
            // 3 * 60 * 1000 evaluates to 180000 and 30 * 1000 to 30000.
            CommSettings.RcMqttConfig.ConnectionTimeout = 3 * 60 * 1000;
            CommSettings.RcMqttConfig.KeepAlivePeriod = 30 * 1000;
            CommSettings.RcMqttConfig.ChannelIndex = 0x00;
        }

        private static void InitDefaultQualatiaSettings()
        {
            CommSettings.QualatiaConfig = new QualatiaSettings();
            CommSettings.QualatiaConfig.ServicePort = 9000;
        }

        private static void InitDefaultSocketBridgeSettings()
        {
            CommSettings.SocketBridgeConfig = new SocketBridgeSettings();
            CommSettings.SocketBridgeConfig.IpAddr = "192.168.0.100";
            CommSettings.SocketBridgeConfig.Port = 8000;
            CommSettings.SocketBridgeConfig.RegistrationCode = "30"; //通讯字
        }

        /// <summary>
        /// Confirmation stays enabled unless the file has a Confirmation element, and its IsEnabled
        /// attribute also falls back to true.
        /// </summary>
        private static void LoadEnableConfirmation(XDocument xDoc)
        {
            EnableConfirmation = true;
            if (xDoc.Root == null)
            {
                return;
            }

            var confirmationSetting = xDoc.Root.Element("Confirmation");
            if (confirmationSetting == null)
            {
                return;
            }

            EnableConfirmation = confirmationSetting.ObtainBoolAttribute("IsEnabled", true);
        }

        /// <summary>
        /// A fresh DeviceModel is created before any check, so a file without a DeviceModel element
        /// gives an empty model.
        /// </summary>
        private static void LoadDeviceModel(XDocument xDoc)
        {
            DeviceModel = new DeviceModel();
            if (xDoc.Root == null)
            {
                return;
            }

            var deviceModelPara = xDoc.Root.Element("DeviceModel");
            if (deviceModelPara == null)
            {
                return;
            }

            DeviceModel.Model = deviceModelPara.ObtainStringAttribute("DevType");
            DeviceModel.Protocol = deviceModelPara.ObtainStringAttribute("Protocol");
            DeviceModel.ProtocolVersion = deviceModelPara.ObtainStringAttribute("Version");

            var options = deviceModelPara.ObtainStringAttribute("Options");

            // Options holds comma-separated key:value pairs, the format SaveDeviceModel writes;
            // "A:1,B:2" adds A with 1 and B with 2.
            var optionArray = options.Split(',');
            foreach (var option in optionArray)
            {
                var kv = option.Split(':');
                // A piece without a colon, such as the single empty piece from an empty Options
                // string, is skipped; for "a:b:c" only a and b are used.
                if (kv.Length >= 2)
                {
                    DeviceModel.Options.Add(kv[0], kv[1]);
                }
            }
        }

        /// <summary>
        /// A missing root or CommPara element gives the full default set. Otherwise each transport
        /// subsection is read on its own; a missing one falls back to its default while the rest
        /// still come from the file.
        /// </summary>
        private static void LoadCommPara(XDocument xDoc)
        {
            CommSettings = new CommunicationSettings();
            if (xDoc.Root == null)
            {
                InitDefualtCommSettings();
                return;
            }

            var commParaPara = xDoc.Root.Element("CommPara");
            if (commParaPara == null)
            {
                InitDefualtCommSettings();
                return;
            }

            CommSettings.CommunicationType = commParaPara.ObtainEnumAttribute<CommType>("Type");

            var devId = commParaPara.ObtainStringAttribute("DevId");
            byte result;

            // DevId is tried as a byte first and only then as ulong. "1" gives 1 through the byte
            // path, and "300" fails the byte parse and gives 300 through ulong.Parse. Text that is
            // not a non-negative number throws, which sends LoadAppConfig to its defaults.
            if (byte.TryParse(devId, out result))
            {
                CommSettings.DeviceId = result;
            }
            else
            {
                CommSettings.DeviceId = ulong.Parse(devId);
            }

            // A stored value of 0 or below becomes 5000: ReadTimeout="0" loads as 5000, while
            // "1500" stays 1500.
            var tReadTimeout = commParaPara.ObtainIntAttribute("ReadTimeout");
            CommSettings.ReadTimeout = tReadTimeout > 0 ? tReadTimeout : DefaultTimeout;

            var tWriteTimeout = commParaPara.ObtainIntAttribute("WriteTimeout");
            CommSettings.WriteTimeout = tWriteTimeout > 0 ? tWriteTimeout : DefaultTimeout;

            // Unlike the timeouts, the frame interval has no lower bound here, so 0 is kept as it
            // is.
            var tModbusFrameTimeout = commParaPara.ObtainIntAttribute("ModbusFrameInterval");
            CommSettings.ModbusFrameInterval = tModbusFrameTimeout;

            CommSettings.DtrOn = commParaPara.ObtainBoolAttribute("DTR", true);
            CommSettings.RtsOn = commParaPara.ObtainBoolAttribute("RTS", true);
            CommSettings.SerialEncoding = commParaPara.ObtainIntAttribute("SerialEncoding");
            CommSettings.DevAclEnable = commParaPara.ObtainBoolAttribute("DevAclEnable", false);

            // When present, Serial is rebuilt entirely from the file, with no per-field defaults
            // from InitDefaultSerialSettings.
            var serialSetting = commParaPara.Element("Serial");
            if (serialSetting == null)
            {
                InitDefaultSerialSettings();
            }
            else
            {
                CommSettings.SerialConfig = new SerialSettings();
                CommSettings.SerialConfig.PortName = serialSetting.ObtainStringAttribute("PortName");
                CommSettings.SerialConfig.Baudrate = serialSetting.ObtainIntAttribute("Baudrate");
                CommSettings.SerialConfig.DataBits = serialSetting.ObtainIntAttribute("DataBits");
                CommSettings.SerialConfig.Parity = serialSetting.ObtainEnumAttribute<Parity>("Parity");
                CommSettings.SerialConfig.StopBits = serialSetting.ObtainEnumAttribute<StopBits>("StopBits");
            }

            var ethernetSetting = commParaPara.Element("Ethernet");
            if (ethernetSetting == null)
            {
                InitDefaultEthernetSettings();
            }
            else
            {
                CommSettings.EthernetConfig = new EthernetSettings();
                CommSettings.EthernetConfig.IpAddr = ethernetSetting.ObtainStringAttribute("IpAddr");
                CommSettings.EthernetConfig.Port = ethernetSetting.ObtainIntAttribute("Port");
            }

            var rcMqttSetting = commParaPara.Element("RcMqtt");
            if (rcMqttSetting == null)
            {
                InitDefaultRcMqttSettings();
            }
            else
            {
                CommSettings.RcMqttConfig = new RcMqttSettings();
                CommSettings.RcMqttConfig.ServerAddress = rcMqttSetting.ObtainStringAttribute("ServerAddress");
                // The int is cast to ushort here, and ChannelIndex below to byte. In an unchecked
                // context, out-of-range values wrap: ServerPort 70000 becomes 4464 and
                // ChannelIndex 256 becomes 0.
                CommSettings.RcMqttConfig.ServerPort = (ushort) rcMqttSetting.ObtainIntAttribute("ServerPort");
                CommSettings.RcMqttConfig.SmartGateClientId = rcMqttSetting.ObtainStringAttribute("SmartGateClientId");
                CommSettings.RcMqttConfig.CommDevType = rcMqttSetting.ObtainStringAttribute("CommDevType");
                CommSettings.RcMqttConfig.UserName = rcMqttSetting.ObtainStringAttribute("UserName");
                CommSettings.RcMqttConfig.Password = rcMqttSetting.ObtainStringAttribute("Password");
                CommSettings.RcMqttConfig.SslEnabled = rcMqttSetting.ObtainBoolAttribute("SslEnabled", false);
                CommSettings.RcMqttConfig.ConnectionTimeout = rcMqttSetting.ObtainIntAttribute("ConnectionTimeout");
                CommSettings.RcMqttConfig.KeepAlivePeriod = rcMqttSetting.ObtainIntAttribute("KeepAlivePeriod");
                CommSettings.RcMqttConfig.ChannelIndex = (byte) rcMqttSetting.ObtainIntAttribute("ChannelIndex");
            }

            var qualatiaSetting = commParaPara.Element("Qualatia");
            if (qualatiaSetting == null)
            {
                InitDefaultQualatiaSettings();
            }
            else
            {
                CommSettings.QualatiaConfig = new QualatiaSettings();
                CommSettings.QualatiaConfig.ServicePort = (ushort) qualatiaSetting.ObtainIntAttribute("ServicePort");
            }

            // SocketBridge is read last, so its early return skips nothing else.
            var socketBridgeSetting = commParaPara.Element("SocketBridge");
            if (socketBridgeSetting == null)
            {
                InitDefaultSocketBridgeSettings();
                return;
            }
            CommSettings.SocketBridgeConfig = new SocketBridgeSettings();
            CommSettings.SocketBridgeConfig.IpAddr = socketBridgeSetting.ObtainStringAttribute("IpAddr");
            CommSettings.SocketBridgeConfig.Port = socketBridgeSetting.ObtainIntAttribute("Port");
            var registrationCodeStr = socketBridgeSetting.ObtainStringAttribute("RegistrationCode");
            // A registration code that fails HexStringVerify is replaced with the same value that
            // InitDefaultSocketBridgeSettings sets.
            var verify = new HexStringVerify();
            if (verify.CheckValidation(registrationCodeStr))
            {
                CommSettings.SocketBridgeConfig.RegistrationCode = registrationCodeStr;
            }
            else
            {
                CommSettings.SocketBridgeConfig.RegistrationCode = "30";
            }
        }

        /// <summary>
        /// Each para element becomes one RealtimeInfoSetting, in file order, with RefreshPeriod
        /// kept as a string. The list is recreated first, so a missing section gives an empty list.
        /// </summary>
        private static void LoadRealtimePara(XDocument xDoc)
        {
            AppConfig.RealtimeInfoSettings = new List<RealtimeInfoSetting>();
            if (xDoc.Root == null)
            {
                return;
            }

            var realtimeList = xDoc.Root.Element("RealtimePara");
            if (realtimeList == null)
            {
                return;
            }

            var paras = realtimeList.Elements("para");
            foreach (var para in paras)
            {
                var info = new RealtimeInfoSetting();
                info.Protocol = para.ObtainStringAttribute("Protocol");
                info.Version = para.ObtainStringAttribute("Version");
                info.RefreshPeriod = para.ObtainStringAttribute("RefreshPeriod");
                AppConfig.RealtimeInfoSettings.Add(info);
            }
        }

        /// <summary>
        /// Written with bool.ToString(), so the stored text is "True" or "False".
        /// </summary>
        private static void SaveEnableConfirmation(XElement xRoot)
        {
            var ele = new XElement("Confirmation");
            ele.SetAttributeValue("IsEnabled", EnableConfirmation.ToString());
            xRoot.Add(ele);
        }

        /// <summary>
        /// No DeviceModel element is written when the model is null; loading then creates an empty
        /// model.
        /// </summary>
        private static void SaveDeviceModel(XElement xRoot)
        {
            var model = AppConfig.DeviceModel;
            if (model == null)
            {
                return;
            }

            var sb = new StringBuilder();

            // Joins the options into the list that LoadDeviceModel splits: {A:1, B:2} gives
            // "A:1,B:2". A key or value that contains ',' or ':' splits differently on load.
            foreach (var kv in model.Options)
            {
                var s = string.Format("{0}:{1}", kv.Key, kv.Value);
                if (sb.Length == 0)
                {
                    sb.Append(s);
                }
                else
                {
                    sb.AppendFormat(",{0}", s);
                }
            }

            var deviceModelElement = new XElement("DeviceModel");
            deviceModelElement.SetAttributeValue("DevType", model.Model);
            deviceModelElement.SetAttributeValue("Protocol", model.Protocol);
            deviceModelElement.SetAttributeValue("Version", model.ProtocolVersion);
            deviceModelElement.SetAttributeValue("Options", sb.ToString());

            xRoot.Add(deviceModelElement);
        }

        /// <summary>
        /// Each non-null transport subsection becomes a child of CommPara. LoadCommPara finds
        /// children by name, so their order is not relied on.
        /// </summary>
        private static void SaveCommPara(XElement xRoot)
        {
            // The base attributes are written here, DevAclEnable and SerialEncoding included.
            var commParaElement = new XElement("CommPara",
                                               new XAttribute("Type", CommSettings.CommunicationType.ToString()),
                                               new XAttribute("DevId", CommSettings.DeviceId.ToString()),
                                               new XAttribute("ReadTimeout", CommSettings.ReadTimeout.ToString()),
                                               new XAttribute("WriteTimeout", CommSettings.WriteTimeout.ToString()),
                                               new XAttribute("ModbusFrameInterval",
                                                              CommSettings.ModbusFrameInterval),
                                               new XAttribute("DTR", CommSettings.DtrOn),
                                               new XAttribute("RTS", CommSettings.RtsOn),
                                               new XAttribute("SerialEncoding", CommSettings.SerialEncoding),
                                               new XAttribute("DevAclEnable", CommSettings.DevAclEnable)
                                                       );

            // 串口通信参数
            if (CommSettings.SerialConfig != null)
            {
                // Nothing has been added to commParaElement yet, so AddFirst places Serial where
                // Add would; the children end up as Serial, Ethernet, RcMqtt, Qualatia,
                // SocketBridge.
                commParaElement.AddFirst(new XElement("Serial",
                                                      new XAttribute("PortName", CommSettings.SerialConfig.PortName),
                                                      new XAttribute("Baudrate", CommSettings.SerialConfig.Baudrate),
                                                      new XAttribute("DataBits", CommSettings.SerialConfig.DataBits),
                                                      new XAttribute("Parity", CommSettings.SerialConfig.Parity),
                                                      new XAttribute("StopBits", CommSettings.SerialConfig.StopBits)
                                                              ));
            }

            // 以太网通信参数
            if (CommSettings.EthernetConfig != null)
            {
                commParaElement.Add(new XElement("Ethernet",
                                                 new XAttribute("IpAddr", CommSettings.EthernetConfig.IpAddr),
                                                 new XAttribute("Port", CommSettings.EthernetConfig.Port)
                                         ));
            }

            // 阿波罗通信参数
            if (CommSettings.RcMqttConfig != null)
            {
                commParaElement.Add(new XElement("RcMqtt",
                                                 new XAttribute("ServerAddress", CommSettings.RcMqttConfig.ServerAddress),
                                                 new XAttribute("ServerPort", CommSettings.RcMqttConfig.ServerPort),
                                                 new XAttribute("SmartGateClientId", CommSettings.RcMqttConfig.SmartGateClientId),
                                                 new XAttribute("CommDevType", CommSettings.RcMqttConfig.CommDevType),
                                                 new XAttribute("UserName", CommSettings.RcMqttConfig.UserName),
                                                 new XAttribute("Password", CommSettings.RcMqttConfig.Password),
                                                 new XAttribute("SslEnabled", CommSettings.RcMqttConfig.SslEnabled.ToString()),
                                                 new XAttribute("ConnectionTimeout", CommSettings.RcMqttConfig.ConnectionTimeout),
                                                 new XAttribute("KeepAlivePeriod", CommSettings.RcMqttConfig.KeepAlivePeriod),
                                                 new XAttribute("ChannelIndex", CommSettings.RcMqttConfig.ChannelIndex)
                                         ));
            }

            if (CommSettings.QualatiaConfig != null)
            {
                commParaElement.Add(new XElement("Qualatia",
                                         new XAttribute("ServicePort", CommSettings.QualatiaConfig.ServicePort)
                                         ));
            }

            if (CommSettings.SocketBridgeConfig != null)
            {
                commParaElement.Add(new XElement("SocketBridge",
                                        new XAttribute("IpAddr", CommSettings.SocketBridgeConfig.IpAddr),
                                        new XAttribute("Port", CommSettings.SocketBridgeConfig.Port),
                                        new XAttribute("RegistrationCode", CommSettings.SocketBridgeConfig.RegistrationCode)
                                        ));
            }

            
            // Attributes alone do not count. If every subsection is null, CommPara is left out,
            // and the next load falls back to default communication settings, base values
            // included.
            if (commParaElement.Elements().Any())
            {
                xRoot.Add(commParaElement);
            }        
        }

        /// <summary>
        /// The RealtimePara element is always written, even with no entries. RealtimeInfoSettings
        /// must be a list, which every load and default path assigns.
        /// </summary>
        private static void SaveRealtimePara(XElement xRoot)
        {
            var realtimeListElement = new XElement("RealtimePara");
            foreach (var item in RealtimeInfoSettings)
            {
                var paraInfo = new XElement("para");
                paraInfo.SetAttributeValue("Protocol", item.Protocol);
                paraInfo.SetAttributeValue("Version", item.Version);
                paraInfo.SetAttributeValue("RefreshPeriod", item.RefreshPeriod);
                realtimeListElement.Add(paraInfo);
            }
            xRoot.Add(realtimeListElement);
        }

        /// <summary>
        /// Skips empty lists so that no empty section is written; entries keep list order, each as
        /// a Record with a FilePath attribute.
        /// </summary>
        private static void SaveFileHistory(XElement xRoot, string fileType, IList<string> recentFiles)
        {
            if (recentFiles.Count <= 0)
            {
                return;
            }

            var recentFile = new XElement(fileType);

            for (var i = 0; i < recentFiles.Count; i++)
            {
                recentFile.Add(new XElement("Record", new XAttribute("FilePath", recentFiles[i])));
            }

            xRoot.Add(recentFile);
        }
    }
}
