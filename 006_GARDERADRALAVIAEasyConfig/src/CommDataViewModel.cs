/*
 * Holds the communication settings a user edits for a device and turns them into a
 * CommunicationSettings object. InitialProtocol fetches the protocols the device supports and
 * picks one that matches the saved AppConfig.CommSettings. It then builds the link list with
 * LoadCommType, fills the baud rate and data-format lists, and copies the saved values into the
 * bound properties through InitialCommParam. The selected protocol and link text together give the
 * CommType from QueryCommEnum, and GetCommParam uses that type to decide which settings group to
 * copy out. Serial ports keep their own baud rate, data format and address in arrays indexed like
 * the port names read once in the constructor, and changing the protocol or link rebuilds the list
 * and resets the device address.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig.Properties;
using AdvancedConfigManager;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 通讯数据ViewModel
    /// </summary>
    public class CommDataViewModel : BaseViewModel
    {
        /// <summary>
        /// The PQ device entry of the link types (PQ device over MQTT).
        /// </summary>
        public const string PqCommType = "PQ装置远程透传";

        /// <summary>
        /// Network settings behind IpAddrNet and PortNet; GetCommParam copies them only for the
        /// ModbusTcp result.
        /// </summary>
        private EthernetSettings _ethernetInfos;
        /// <summary>
        /// A separate EthernetSettings for the 1380 link, so its IP and port are kept apart from
        /// the plain network link; GetCommParam copies it for both TcpRtu and Dlt645TcpRtu.
        /// </summary>
        private EthernetSettings _1380Infos;
        /// <summary>
        /// One MQTT settings object serves every MQTT link (RemoteRtu, Dlt645RemoteRtu,
        /// RcMqtt350Modbus and PqMqttModbusTcp), so switching between them keeps the same server,
        /// port and credentials.
        /// </summary>
        private RcMqttSettings _rcMqttInfos;
        private QualatiaSettings _qualatiaInfos;
        /// <summary>
        /// One SocketBridgeSettings serves both socket-bridge links; the ModbusTcp and Rtu
        /// properties read and write the same fields, so values entered for one appear in the
        /// other.
        /// </summary>
        private SocketBridgeSettings _socketBridgeInfos;
        /// <summary>
        /// Per-port serial settings at the same index as systemComs; null until LoadCommType runs.
        /// </summary>
        private SerialSettings[] _serialInfos;
        /// <summary>
        /// Serial settings of the current link; Baudrate reads and writes it and GetCommParam takes
        /// the baud rate from it.
        /// </summary>
        private SerialSettings _currentSerialInfo;
        /// <summary>
        /// Data-format text per serial port, at the same index as systemComs.
        /// </summary>
        private string[] _parityTypes;
        private string _currentParityType;
        /// <summary>
        /// Stored address per serial port, at the same index as systemComs.
        /// </summary>
        private ulong[] _deviceIds;
        private ulong _currentDeviceId;
        /// <summary>
        /// The entry selected from the link list: either a label from Resources or PqCommType, or a
        /// serial port name. QueryCommEnum and QueryComIndex both compare against this text.
        /// </summary>
        private string _commType;
        /// <summary>
        /// Unfiltered link list; CommTypeCollection exposes a filtered copy and
        /// OrigionCommTypeCollection the list itself.
        /// </summary>
        public List<String> commTypeCollection;
        /// <summary>
        /// Device model last passed to InitialProtocol or ChangeProtocolWithDevice; GetCommParam
        /// sends it as AdditionalInfo for fixed-header Modbus.
        /// </summary>
        private String _device;
        private ProtocolInfo _protocol;
        /// <summary>
        /// Port names read once by SerialPort.GetPortNames in the constructor; ports that appear
        /// later are not seen by this instance.
        /// </summary>
        private String[] systemComs;

        /// <summary>
        /// Protocols the current device supports, as built by InitialProtocol or
        /// ChangeProtocolWithDevice.
        /// </summary>
        private List<ProtocolInfo> protocolTypeCollection;

        /// <summary>
        /// 通讯端口集合
        /// </summary>
        public List<String> CommTypeCollection
        {
            get
            {
                // Returns a new list on each read and leaves out entries for which
                // CommTypeHideConfig.HideCommType returns true, so positions here can differ from
                // the full list when something is hidden.
                return commTypeCollection.FindAll(o => !CommTypeHideConfig.HideCommType(o));
            }
            set
            {
                // Compares list references, so assigning a different list with the same items
                // still notifies. The setter replaces the whole backing list, hidden entries
                // included.
                if (commTypeCollection != value)
                {
                    commTypeCollection = value;
                    Notify("CommTypeCollection");
                }
            }
        }

        /// <summary>
        /// 通讯端口集合
        /// </summary>
        public List<String> OrigionCommTypeCollection
        {
            get
            {
                // The full list with hidden entries; QueryCommEnum indexes this one, so its
                // positions follow the order LoadCommType and ProtocolChanged build.
                return commTypeCollection;
            }
            set
            {
                if (commTypeCollection != value)
                {
                    commTypeCollection = value;
                    // Raises the CommTypeCollection notification because both properties share one
                    // backing list.
                    Notify("CommTypeCollection");
                }
            }
        }

        /// <summary>
        /// 设备支持的协议列表
        /// </summary>
        public List<ProtocolInfo> ProtocolTypeCollection
        {
            get
            {
                return protocolTypeCollection;
            }
            set
            {
                // Reference comparison again; ChangeProtocolWithDevice and InitialProtocol always
                // pass a new list, so the notification fires.
                if (protocolTypeCollection != value)
                {
                    protocolTypeCollection = value;
                    Notify("ProtocolTypeCollection");
                }
            }
        }

        /// <summary>
        /// 波特率集合
        /// </summary>
        public ObservableCollection<Int32> BaudrateCollection { get; private set; }

        /// <summary>
        /// 校验方式集合
        /// </summary>
        public ObservableCollection<String> ParityCollection { get; private set; }

        /// <summary>
        /// 网络 IP地址
        /// </summary>
        public String IpAddrNet
        {
            get
            {
                return _ethernetInfos.IpAddr;
            }
            set
            {
                if (_ethernetInfos.IpAddr != value)
                {
                    _ethernetInfos.IpAddr = value;
                    Notify("IpAddrNet");
                }
            }
        }

        /// <summary>
        /// 网络端口
        /// </summary>
        public String PortNet
        {
            get
            {
                // The port is shown as text; the setter parses it back.
                return _ethernetInfos.Port.ToString();
            }
            set
            {
                Int32 portValue;
                // Accepts 0 through 65535: "502" stores 502, while "70000" or "abc" throws and the
                // stored port stays unchanged.
                if (!Int32.TryParse(value, out portValue) || portValue < 0 || portValue > 65535)
                {
                    // 设备端口非数字非法值时将异常抛给界面
                    throw new FormatException();
                }

                // No notification when the same port is entered again.
                if (_ethernetInfos.Port != portValue)
                {
                    _ethernetInfos.Port = portValue;
                    Notify("PortNet");
                }
            }
        }

        /// <summary>
        /// Modbus slave address for the plain network link, kept as a byte and written to the
        /// result only for ModbusTcp.
        /// </summary>
        private byte _netDeviceId;

        /// <summary>
        /// 从机地址
        /// </summary>
        public String NetDeviceId
        {
            get { return _netDeviceId.ToString(); }
            set
            {
                Byte deviceIdValueNet;
                // && binds before ||, so a value is rejected when it fails to parse, or when it is
                // above 247 and not 255. "250" or "x" becomes 1, while "0", "247" and "255" are
                // kept.
                if (!Byte.TryParse(value, out deviceIdValueNet) || deviceIdValueNet > 247 && deviceIdValueNet != 255)
                {
                    // Unlike the port setters, bad input falls back to address 1 instead of
                    // throwing.
                    deviceIdValueNet = 1;
                }

                if (_netDeviceId != deviceIdValueNet)
                {
                    _netDeviceId = deviceIdValueNet;
                    Notify("NetDeviceId");
                }
            }
        }

        /// <summary>
        /// 国网1380 IP地址
        /// </summary>
        public String IpAddr1380
        {
            get
            {
                return _1380Infos.IpAddr;
            }
            set
            {
                // Plain text; it is not checked here as an address.
                if (_1380Infos.IpAddr != value)
                {
                    _1380Infos.IpAddr = value;
                    Notify("IpAddr1380");
                }
            }
        }

        /// <summary>
        /// 国网1380 端口
        /// </summary>
        public String Port1380
        {
            get
            {
                return _1380Infos.Port.ToString();
            }
            set
            {
                Int32 portValue;
                // Same 0–65535 check as PortNet, applied to the 1380 settings.
                if (!Int32.TryParse(value, out portValue) || portValue < 0 || portValue > 65535)
                {
                    // 设备端口非数字非法值时将异常抛给界面
                    throw new FormatException();
                }

                if (_1380Infos.Port != portValue)
                {
                    _1380Infos.Port = portValue;
                    Notify("Port1380");
                }
            }
        }

        /// <summary>
        /// 国网1380 从机地址
        /// </summary>
        public String DeviceId1380 { get; set; }

        /// <summary>
        /// 控制中心Mqtt服务器
        /// </summary>
        public String ServerAddress
        {
            get
            {
                return _rcMqttInfos.ServerAddress;
            }
            set
            {
                if (_rcMqttInfos.ServerAddress != value)
                {
                    _rcMqttInfos.ServerAddress = value;
                    Notify("ServerAddress");
                }
            }
        }

        /// <summary>
        /// 控制中心Mqtt端口
        /// </summary>
        public String ServerPort
        {
            get
            {
                // ServerPort is held as a UInt16 and shown as text.
                return _rcMqttInfos.ServerPort.ToString();
            }
            set
            {
                Int32 portValue;
                // Same 0–65535 check; "18084" passes, "-1" throws.
                if (!Int32.TryParse(value, out portValue) || portValue < 0 || portValue > 65535)
                {
                    // 设备端口非数字非法值时将异常抛给界面
                    throw new FormatException();
                }

                if (_rcMqttInfos.ServerPort != portValue)
                {
                    // The range check above keeps the value inside UInt16, so the cast loses
                    // nothing.
                    _rcMqttInfos.ServerPort = (UInt16)portValue;
                    Notify("ServerPort");
                }
            }
        }
        /// <summary>
        /// 智能网关客户端编号
        /// </summary>
        public String SmartGateClientId
        {
            get
            {
                return _rcMqttInfos.SmartGateClientId;
            }
            set
            {
                if (_rcMqttInfos.SmartGateClientId != value)
                {
                    _rcMqttInfos.SmartGateClientId = value;
                    Notify("SmartGateClientId");
                }
            }
        }

        /// <summary>
        /// 通讯设备类型集合
        /// </summary>
        public IList<String> CommDevTypeCollection
        {
            get
            {
                // Built again on each read: the device types from
                // MqttTopicConfig.ObtainDeviceTypes, each mapped through
                // OemConfig.ObtainMappingDevType, so the list follows those configs at the time of
                // the call.
                return MqttTopicConfig.ObtainDeviceTypes().ConvertAll(OemConfig.ObtainMappingDevType);
            }
        }

        /// <summary>
        /// 通讯设备类型
        /// </summary>
        public String CommDevType
        {
            get
            {
                return _rcMqttInfos.CommDevType;
            }
            set
            {
                if (_rcMqttInfos.CommDevType != value)
                {
                    _rcMqttInfos.CommDevType = value;
                    Notify("CommDevType");
                }
            }
        }

        /// <summary>
        /// 用户名
        /// </summary>
        public String UserName
        {
            get
            {
                return _rcMqttInfos.UserName;
            }
            set
            {
                if (_rcMqttInfos.UserName != value)
                {
                    _rcMqttInfos.UserName = value;
                    Notify("UserName");
                }
            }
        }

        /// <summary>
        /// 密码
        /// </summary>
        public String Password
        {
            get
            {
                return _rcMqttInfos.Password;
            }
            set
            {
                if (_rcMqttInfos.Password != value)
                {
                    _rcMqttInfos.Password = value;
                    Notify("Password");
                }
            }
        }

        /// <summary>
        ///  采集通道
        /// </summary>
        public String ChannelIndex
        {
            get
            {
                // Stored zero-based and shown one-based: a stored 0 reads as "1".
                return (_rcMqttInfos.ChannelIndex + 1).ToString();
            }
            set
            {
                Int32 channelIndex;
                // Accepts 1 to 256 so that the zero-based value fits in a byte: "256" stores 255,
                // while "0" or "257" throws FormatException.
                if(!Int32.TryParse(value, out channelIndex) || channelIndex <1 || channelIndex > 256)
                {
                    throw new FormatException();
                }

                // Compared in zero-based form, so entering the current channel again does not
                // notify.
                if(_rcMqttInfos.ChannelIndex != channelIndex -1)
                {
                    _rcMqttInfos.ChannelIndex = (Byte)(channelIndex - 1);
                    Notify("ChannelIndex");
                }
            }
        }

        /// <summary>
        ///  设备编号
        /// </summary>
        public String DeviceIdRcMqtt { get; set; }

        /// <summary>
        /// 国网配变终端备案 端口
        /// </summary>
        public String PortQualatia
        {
            get
            {
                // ServicePort is held as a UInt16 and shown as text.
                return _qualatiaInfos.ServicePort.ToString();
            }
            set
            {
                Int32 portValue;
                // Same 0–65535 check; the value is then stored as UInt16.
                if (!Int32.TryParse(value, out portValue) || portValue < 0 || portValue > 65535)
                {
                    // 设备端口非数字非法值时将异常抛给界面
                    throw new FormatException();
                }

                if (_qualatiaInfos.ServicePort != portValue)
                {
                    _qualatiaInfos.ServicePort = (UInt16)portValue;
                    Notify("PortQualatia");
                }
            }
        }

        /// <summary>
        /// 国网配变终端备案 用户名
        /// </summary>
        public String UserNameQualatia
        {
            get
            {
                return _qualatiaInfos.UserName;
            }
            set
            {
                if (_qualatiaInfos.UserName != value)
                {
                    _qualatiaInfos.UserName = value;
                    Notify("UserNameQualatia");
                }
            }
        }

        /// <summary>
        /// 国网配变终端备案 密码
        /// </summary>
        public String PasswordQualatia
        {
            get
            {
                return _qualatiaInfos.Password;
            }
            set
            {
                if (_qualatiaInfos.Password != value)
                {
                    _qualatiaInfos.Password = value;
                    Notify("PasswordQualatia");
                }
            }
        }

        /// <summary>
        /// 国网配变终端备案 设备编号
        /// </summary>
        public String DeviceIdQualatia { get; set; }

        /// <summary>
        /// 套接字透传模块 (modbustcp) IP地址
        /// </summary>
        public String IpAddrSocketBridgeModbusTcp
        {
            get
            {
                // Shares _socketBridgeInfos with IpAddrSocketBridgeRtu, so both properties show
                // the same address.
                return _socketBridgeInfos.IpAddr;
            }
            set
            {
                if (_socketBridgeInfos.IpAddr != value)
                {
                    _socketBridgeInfos.IpAddr = value;
                    Notify("IpAddrSocketBridgeModbusTcp");
                }
            }
        }

        /// <summary>
        /// 套接字透传模块 (modbustcp) 端口
        /// </summary>
        public String PortSocketBridgeModbusTcp
        {
            get
            {
                // Same port field as PortSocketBridgeRtu.
                return _socketBridgeInfos.Port.ToString();
            }
            set
            {
                Int32 portValue;
                if (!Int32.TryParse(value, out portValue) || portValue < 0 || portValue > 65535)
                {
                    // 设备端口非数字非法值时将异常抛给界面
                    throw new FormatException();
                }

                if (_socketBridgeInfos.Port != portValue)
                {
                    _socketBridgeInfos.Port = portValue;
                    Notify("PortSocketBridgeModbusTcp");
                }
            }
        }

        /// <summary>
        /// 套接字透传模块 (modbustcp) 注册包
        /// </summary>
        public String RegisterBytesSocketBridgeModbusTcp
        {
            get
            {
                // Same registration text as RegisterBytesSocketBridgeRtu; the constructor's
                // default is "30".
                return _socketBridgeInfos.RegistrationCode;
            }
            set
            {
                if (_socketBridgeInfos.RegistrationCode != value)
                {
                    _socketBridgeInfos.RegistrationCode = value;
                    Notify("RegisterBytesSocketBridgeModbusTcp");
                }
            }
        }

        /// <summary>
        /// 套接字透传模块 (modbusRTU) IP地址
        /// </summary>
        public String IpAddrSocketBridgeRtu
        {
            get
            {
                // Same field as IpAddrSocketBridgeModbusTcp; only the notification name differs.
                return _socketBridgeInfos.IpAddr;
            }
            set
            {
                if (_socketBridgeInfos.IpAddr != value)
                {
                    _socketBridgeInfos.IpAddr = value;
                    Notify("IpAddrSocketBridgeRtu");
                }
            }
        }

        /// <summary>
        /// 套接字透传模块 (modbusRTU) 端口
        /// </summary>
        public String PortSocketBridgeRtu
        {
            get
            {
                return _socketBridgeInfos.Port.ToString();
            }
            set
            {
                Int32 portValue;
                // Unlike the other port setters, this one returns without an exception: "abc"
                // leaves the stored port as it was and nothing reaches the caller.
                if (!Int32.TryParse(value, out portValue) || portValue < 0 || portValue > 65535)
                {
                    return;
                }

                if (_socketBridgeInfos.Port != portValue)
                {
                    _socketBridgeInfos.Port = portValue;
                    Notify("PortSocketBridgeRtu");
                }
            }
        }

        /// <summary>
        /// 套接字透传模块 (modbusRTU) 注册包
        /// </summary>
        public String RegisterBytesSocketBridgeRtu
        {
            get
            {
                // Same field as RegisterBytesSocketBridgeModbusTcp.
                return _socketBridgeInfos.RegistrationCode;
            }
            set
            {
                if (_socketBridgeInfos.RegistrationCode != value)
                {
                    _socketBridgeInfos.RegistrationCode = value;
                    Notify("RegisterBytesSocketBridgeRtu");
                }
            }
        }

        /// <summary>
        /// 套接字透传模块 (modbusRTU) 设备编号
        /// </summary>
        public String DeviceIdSocketBridgeRtu { get; set; }

        /// <summary>
        /// 串口波特率
        /// </summary>
        public Int32 Baudrate
        {
            get
            {
                // Reads the current serial settings, which hold the constructor's default object
                // until LoadCommType and LoadBaudrate run.
                return _currentSerialInfo.Baudrate;
            }
            set
            {
                if (_currentSerialInfo.Baudrate != value)
                {
                    _currentSerialInfo.Baudrate = value;
                    Notify("Baudrate");
                    // Mirrors the new rate into the slot of the selected port, so switching away
                    // and back through CommTypeChanged brings it back. For a non-port link the
                    // index is -1 and only _currentSerialInfo changes.
                    Int32 selectedIndex = QueryComIndex();
                    if (selectedIndex >= 0)
                    {
                        _serialInfos[selectedIndex].Baudrate = value;
                    }
                }
            }
        }

        /// <summary>
        /// 串口校验方式
        /// </summary>
        public String ParityType
        {
            get
            {
                return _currentParityType;
            }
            set
            {
                if (_currentParityType != value)
                {
                    _currentParityType = value;
                    Notify("ParityType");

                    // Same per-port mirroring as Baudrate, into _parityTypes.
                    Int32 selectedIndex = QueryComIndex();
                    if (selectedIndex >= 0)
                    {
                        _parityTypes[selectedIndex] = value;
                    }
                }
            }
        }

        /// <summary>
        /// 设备地址
        /// </summary>
        public String DeviceId
        {
            get { return _currentDeviceId.ToString(); }
            set
            {
                UInt64 deviceIdValue;
                // The accepted range depends on the selected protocol, so Protocol must be set
                // before this setter runs; the constructor creates _protocol before its call.
                if (Protocol.ProtocolType.ToLowerInvariant().Equals("dlt645"))
                {
                    // DLT645 addresses may have up to twelve decimal digits, such as
                    // "123456789012"; a longer or non-numeric value throws.
                    if (!UInt64.TryParse(value, out deviceIdValue) || deviceIdValue > 999999999999)
                    {
                        // dlt645设备地址非数字非法值时将异常抛给界面
                        throw new FormatException();
                    }
                }
                else if (Protocol.ProtocolType.ToLowerInvariant().Equals("modbus"))
                {
                    // Modbus accepts 0 to 255; any other input quietly becomes 1.
                    if (!UInt64.TryParse(value, out deviceIdValue) || deviceIdValue > 255)
                    {
                        deviceIdValue = 1;
                    }
                }
                else
                {
                    // For the remaining protocols 0–247 and 255 are kept, and anything else, such
                    // as "248", becomes 1.
                    if (!UInt64.TryParse(value, out deviceIdValue) || deviceIdValue > 247 && deviceIdValue != 255)
                    {
                        deviceIdValue = 1;
                    }
                }

                if (_currentDeviceId != deviceIdValue)
                {
                    _currentDeviceId = deviceIdValue;
                    Notify("DeviceId");

                    // Also stores the address for the selected serial port; a non-port link gives
                    // -1, and then only _currentDeviceId changes.
                    Int32 selectedIndex = QueryComIndex();
                    if (selectedIndex >= 0)
                    {
                        _deviceIds[selectedIndex] = deviceIdValue;
                    }
                }
            }
        }

        /// <summary>
        /// 通讯端口
        /// </summary>
        public String CommTypeStr
        {
            get
            {
                return _commType;
            }
            set
            {
                if (_commType != value)
                {
                    _commType = value;
                    Notify("CommTypeStr");
                    // CommEnum is derived from _commType, so its notification goes out as well.
                    Notify("CommEnum");
                    // Restores the per-port serial values and resets the address for the new
                    // entry.
                    CommTypeChanged();
                }
            }
        }

        /// <summary>
        /// 当前设备支持的协议类型
        /// </summary>
        public ProtocolInfo Protocol
        {
            get
            {
                return _protocol;
            }
            set
            {
                // Reference comparison: assigning the same ProtocolInfo instance does nothing,
                // while a new instance with equal content still rebuilds the link list.
                if (Object.ReferenceEquals(_protocol, value))
                {
                    return;
                }

                // Null is replaced with an empty ProtocolInfo, so the
                // ProtocolType.ToLowerInvariant calls across this class still have an object.
                _protocol = value ?? new ProtocolInfo("", "");
                Notify("Protocol");
                Notify("CommEnum");
                // Rebuilds the link list for the new protocol and resets CommTypeStr and DeviceId.
                ProtocolChanged();
            }
        }

        /// <summary>
        /// 串口通讯方式
        /// </summary>
        public CommType CommEnum
        {
            get
            {
                // Computed on every read from the protocol and the selected link; no value is
                // stored.
                return QueryCommEnum();
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public CommDataViewModel()
        {
            // Only the ports present now are used for the per-port arrays and the link lists.
            systemComs = SerialPort.GetPortNames();

            _ethernetInfos = new EthernetSettings();
            _1380Infos = new EthernetSettings();

            _rcMqttInfos = new RcMqttSettings();
            _qualatiaInfos = new QualatiaSettings();
            _socketBridgeInfos = new SocketBridgeSettings();
            _currentSerialInfo = new SerialSettings();

            protocolTypeCollection = new List<ProtocolInfo>();
            // Created before the DeviceId = "1" call below, because the DeviceId setter reads
            // Protocol.ProtocolType.
            _protocol = new ProtocolInfo("", "");
            commTypeCollection = new List<string>();
            // The selection starts empty, so QueryComIndex finds no port, and the setters called
            // below leave the per-port arrays alone while they are still null.
            _commType = "";

            _ethernetInfos.IpAddr = "192.168.1.100";
            _ethernetInfos.Port = 502;
            // Goes through the setter, which checks "1" and notifies.
            NetDeviceId = "1";

            _1380Infos.IpAddr = "192.168.1.100";
            _1380Infos.Port = 502;
            DeviceId1380 = "1";

            _rcMqttInfos.ServerAddress = "broker.example";
            _rcMqttInfos.ServerPort = 18084;
            _rcMqttInfos.SmartGateClientId = String.Empty;
            // The first mapped device type, or null when the list is empty.
            _rcMqttInfos.CommDevType = CommDevTypeCollection.FirstOrDefault();
            _rcMqttInfos.UserName = String.Empty;
            _rcMqttInfos.Password = String.Empty;
            _rcMqttInfos.SslEnabled = true;
            // Timeout, keep-alive and SSL have no bound property here; they go into every MQTT
            // result unless InitialCommParam replaces them with saved values.
            _rcMqttInfos.ConnectionTimeout = 180000;
            _rcMqttInfos.KeepAlivePeriod = 30000;
            // Zero-based, so ChannelIndex reads "1".
            _rcMqttInfos.ChannelIndex = 0;
            DeviceIdRcMqtt = "1";

            _qualatiaInfos.ServicePort = 9000;
            _qualatiaInfos.UserName = "";
            _qualatiaInfos.Password = "";
            DeviceIdQualatia = "1";

            _socketBridgeInfos.IpAddr = "192.168.0.100";
            _socketBridgeInfos.Port = 8000;
            _socketBridgeInfos.RegistrationCode = "30";
            DeviceIdSocketBridgeRtu = "1";

            // Runs last, after _protocol exists; with the empty protocol the setter takes its
            // general branch and stores 1.
            DeviceId = "1";
        }

        #region 通讯参数

        /// <summary>
        /// 加载通信类型
        /// </summary>
        private void LoadCommType()
        {
            // The three arrays are sized to the port count and share indices with systemComs,
            // which QueryComIndex relies on.
            _serialInfos = new SerialSettings[systemComs.Count()];
            _parityTypes = new String[systemComs.Count()];
            _deviceIds = new UInt64[systemComs.Count()];
            // 初始化
            for (Int32 i = 0; i < systemComs.Count(); i++)
            {
                _serialInfos[i] = new SerialSettings();
                _parityTypes[i] = "";
                // Each port starts at address 1.
                _deviceIds[i] = 1;
            }

            if (systemComs.Any())
            {
                // With no ports, _currentSerialInfo keeps the object made in the constructor.
                _currentSerialInfo = _serialInfos[0];
            }

            // The first three branches append to the existing commTypeCollection, while the last
            // branch builds a new list.
            if (_protocol.ProtocolType.ToLowerInvariant().Equals("profibus")
                || _protocol.ProtocolType.ToLowerInvariant().Equals("fixedheadermodbus"))
            {
                // Profibus或固定头协议通讯方式限制为COM口
                for (Int32 i = 0; i < systemComs.Length; i++)
                {
                    commTypeCollection.Add(systemComs[i]);
                }
            }
            else if (_protocol.ProtocolType.ToLowerInvariant().Equals("sgccmodbusrtu"))
            {
                // A single entry, which QueryCommEnum maps to QualatiaRtu whatever is selected.
                commTypeCollection.Add(Resources.Connect_VoltDetector);
            }
            else if (_protocol.ProtocolType.ToLowerInvariant().Equals("dlt645"))
            {
                // 国网1380规
                commTypeCollection.Add(Resources.Connect_1380);
                // For DLT645, QueryCommEnum maps the first two entries to Dlt645TcpRtu and
                // Dlt645RemoteRtu; every entry after them is a serial port and maps to Dlt645Rtu.
                commTypeCollection.Add(Resources.Connect_Remote);
                for (Int32 i = 0; i < systemComs.Length; i++)
                {
                    commTypeCollection.Add(systemComs[i]);
                }
            }
            else
            {
                // Positions 0 and 1 are what QueryCommEnum treats as ModbusTcp and TcpRtu, so this
                // order must stay.
                commTypeCollection = new List<string> {
                    Resources.Connect_Net,
                    Resources.Connect_1380
                };
                // Compares the full culture name, so only a culture named exactly "en" leaves out
                // the extra links; "en-US" still gets them.
                if(!Thread.CurrentThread.CurrentCulture.Name.Equals("en"))
                {
                    // The order here fixes positions 2 to 6. InitialCommParam selects index 5 for
                    // RcMqtt350Modbus and index 6 for PqMqttModbusTcp from the filtered list,
                    // which matches only while no earlier entry is hidden.
                    commTypeCollection.Add(Resources.Connect_Remote);
                    commTypeCollection.Add(Resources.Connect_SocketBridgeModbusTcp);
                    commTypeCollection.Add(Resources.Connect_SocketBridgRtu);
                    commTypeCollection.Add(Resources.Connect_350mqtt);
                    commTypeCollection.Add(PqCommType);
                }

                for (Int32 i = 0; i < systemComs.Length; i++)
                {
                    commTypeCollection.Add(systemComs[i]);
                }
            }

            if (commTypeCollection.Count > 0)
            {
                // Assigned to the field, not through CommTypeStr, so nothing is notified and
                // CommTypeChanged does not run; InitialCommParam sets the property afterwards when
                // saved settings exist.
                _commType = commTypeCollection[0];
            }
        }

        /// <summary>
        /// 加载波特率信息
        /// </summary>
        private void LoadBaudrate()
        {
            // Index 3, which is 9600, is the default used throughout this class.
            BaudrateCollection = new ObservableCollection<Int32>
            {
                1200,
                2400,
                4800,
                9600,
                19200,
                38400,
                57600
            };

            // 初始化
            for (Int32 i = 0; i < _serialInfos.Count(); i++)
            {
                // Every port starts at 9600.
                _serialInfos[i].Baudrate = BaudrateCollection[3];
            }
            _currentSerialInfo.Baudrate = BaudrateCollection[3];
        }

        /// <summary>
        /// 加载数据格式
        /// </summary>
        private void LoadParityType()
        {
            // Each entry reads as data bits, parity letter and stop bits: "8E1" means 8 data bits,
            // even parity and 1 stop bit. Index 0, "8E1", is the default.
            ParityCollection = new ObservableCollection<String>
            {
                "8E1", "8E2", "8O1", "8O2", "8N1", "8N2"
            };

            // 初始化
            for (Int32 i = 0; i < _parityTypes.Count(); i++)
            {
                // Every port starts at "8E1".
                _parityTypes[i] = ParityCollection[0];
            }
            _currentParityType = ParityCollection[0];
        }

        /// <summary>
        /// 初始化通讯参数
        /// </summary>
        private void InitialCommParam()
        {
            // Saved settings from AppConfig; without them the defaults from the constructor and
            // the Load methods stay.
            CommunicationSettings currentSetting = AppConfig.CommSettings;
            if (null == currentSetting)
            {
                return;
            }

            // For these two protocols only the serial branch applies, whatever CommunicationType
            // was saved.
            if (_protocol.ProtocolType.ToLowerInvariant().Equals("profibus")
                || _protocol.ProtocolType.ToLowerInvariant().Equals("fixedheadermodbus"))
            {
                // profibus/固定头modbus通讯参数目前只需要COM口
                if (currentSetting.SerialConfig != null && CommTypeCollection.Contains(currentSetting.SerialConfig.PortName))
                {
                    // 通讯端口
                    CommTypeStr = currentSetting.SerialConfig.PortName;
                    // 波特率
                    if (BaudrateCollection.Contains(currentSetting.SerialConfig.Baudrate))
                    {
                        // Set through the property after CommTypeStr, so the rate is also stored
                        // in the slot of the port just selected.
                        Baudrate = currentSetting.SerialConfig.Baudrate;
                    }
                    else
                    {
                        Baudrate = BaudrateCollection[3];
                    }

                    // 串口数据格式
                    var parityList = new List<Char> { 'N', 'O', 'E', 'M', 'S' };
                    // Builds text in the same form as ParityCollection: the data bits, then the
                    // letter at the parity's numeric value (0 N, 1 O, 2 E, 3 M, 4 S), then the
                    // stop bits as a number. For 8 data bits, parity value 2 and stop bits 1 the
                    // result is "8E1".
                    String dataParityString = currentSetting.SerialConfig.DataBits.ToString() + parityList[(Int32) currentSetting.SerialConfig.Parity] + (Int32) currentSetting.SerialConfig.StopBits;
                    // Formats not in the list, such as "8M1", fall back to "8E1".
                    if(ParityCollection.Contains(dataParityString))
                    {
                        ParityType = dataParityString;
                    }
                    else
                    {
                        ParityType = ParityCollection[0];
                    }

                    // 从机地址
                    if (CommEnum == CommType.DevModelInHeaderWithFixedAddrModbusRtu)
                    {
                        // 固定头modbus默认为255
                        DeviceId = "255";
                    }
                    else if ((Byte)currentSetting.DeviceId == 0xFF)
                    {
                        // A saved address of 0xFF is shown as 1.
                        DeviceId = "1";
                    }
                    else
                    {
                        // Any other saved address passes through the DeviceId range check for the
                        // current protocol.
                        DeviceId = currentSetting.DeviceId.ToString();
                    }
                }
                else if(systemComs.Length > 0)
                {
                    // 通讯端口
                    CommTypeStr = systemComs[0];
                    // 波特率
                    Baudrate = BaudrateCollection[3];
                    // 串口数据格式
                    ParityType = ParityCollection[0];
                    // 从机地址
                    DeviceId = _protocol.ProtocolType.ToLowerInvariant().Equals("profibus") ? "1" : "255";
                }
            }
            else if (currentSetting.CommunicationType == CommType.ModbusTcp ||
                (systemComs.Length == 0 && currentSetting.CommunicationType == CommType.ModbusRtu))
            {
                // ModbusTCP
                CommTypeStr = Resources.Connect_Net;
                // Reached for saved ModbusTcp, and also for saved ModbusRtu when the machine has
                // no serial ports; without saved Ethernet settings the constructor's defaults are
                // written back.
                if (null == currentSetting.EthernetConfig)
                {
                    // 设备IP
                    IpAddrNet = "192.168.1.100";
                    // 设备端口
                    PortNet = "502";
                    // 从机地址
                    NetDeviceId = "1";
                }
                else
                {
                    // 设备IP
                    IpAddrNet = currentSetting.EthernetConfig.IpAddr;
                    // 设备端口
                    PortNet = currentSetting.EthernetConfig.Port.ToString();
                    // 从机地址
                    NetDeviceId = currentSetting.DeviceId.ToString();
                }
            }
            else if (currentSetting.CommunicationType == CommType.TcpRtu ||
                currentSetting.CommunicationType == CommType.Dlt645TcpRtu)
            {
                // 国网1380Net
                if (null != currentSetting.EthernetConfig)
                {
                    // 通讯类型
                    CommTypeStr = Resources.Connect_1380;
                    
                    if (null == currentSetting.EthernetConfig)
                    {
                        // 设备IP
                        IpAddrNet = "192.168.1.100";
                        // 设备端口
                        PortNet = "502";
                        // 从机地址
                        DeviceId1380 = "1";
                    }
                    else
                    {
                        // 设备IP
                        IpAddr1380 = currentSetting.EthernetConfig.IpAddr;
                        // 设备端口
                        Port1380 = currentSetting.EthernetConfig.Port.ToString();
                        // A DLT645 address goes to DeviceId, whose range allows twelve digits; a
                        // Modbus address is kept as text in DeviceId1380 and parsed to a byte by
                        // GetCommParam.
                        if(_protocol.ProtocolType.ToLowerInvariant().Equals("dlt645"))
                        {
                            DeviceId = currentSetting.DeviceId.ToString();
                        }
                        else
                        {
                            DeviceId1380 = currentSetting.DeviceId.ToString();
                        }
                        
                    }
                }
            }
            else if (currentSetting.CommunicationType == CommType.ModbusRtu ||
                currentSetting.CommunicationType == CommType.Dlt645Rtu)
            {
                // 串口modbus
                if (null != currentSetting.SerialConfig)
                {
                    // The saved port must still be present; otherwise the else branch selects the
                    // first port found now.
                    if (currentSetting.SerialConfig != null && CommTypeCollection.Contains(currentSetting.SerialConfig.PortName))
                    {
                        // 通讯端口
                        CommTypeStr = currentSetting.SerialConfig.PortName;
                        // 波特率
                        if (BaudrateCollection.Contains(currentSetting.SerialConfig.Baudrate))
                        {
                            // Set after CommTypeStr, so the rate is also stored for that port.
                            Baudrate = currentSetting.SerialConfig.Baudrate;
                        }
                        else
                        {
                            Baudrate = BaudrateCollection[3];
                        }
                                
                        // 串口数据格式
                        var parityList = new List<Char> { 'N', 'O', 'E', 'M', 'S' };
                        // Same text form as the profibus branch above, for example "8N1" for no
                        // parity and one stop bit.
                        String dataParityStr = currentSetting.SerialConfig.DataBits.ToString() + parityList[(Int32)currentSetting.SerialConfig.Parity] + (Int32)currentSetting.SerialConfig.StopBits;
                        if (ParityCollection.Contains(dataParityStr))
                        {
                            ParityType = dataParityStr;
                        }
                        else
                        {
                            ParityType = ParityCollection[0];
                        }

                        // 从机地址
                        if (!(currentSetting.DeviceId is Byte) || (Byte)currentSetting.DeviceId == 0xFF)
                        {
                            // 老的modbus设备协议修改从机设备地址由255 改为1，故此处的判断需保持不变
                            if (_protocol.ProtocolType.ToLowerInvariant().Equals("dlt645"))
                            {
                                // DLT645 keeps a saved UInt64 address other than UInt64.MaxValue,
                                // such as 123456789012; a byte 0xFF or any other type gives 1.
                                if (currentSetting.DeviceId is UInt64 
                                    && (UInt64)currentSetting.DeviceId != UInt64.MaxValue)
                                {
                                    DeviceId = currentSetting.DeviceId.ToString();
                                }
                                else
                                {
                                    DeviceId = "1";
                                }
                            }
                            else
                            {
                                // For Modbus, a saved 0xFF or an address that is not a byte is
                                // shown as 1.
                                DeviceId = "1";
                            }
                            
                        }
                        else
                        {
                            // Any other byte address is used as saved and passes through the
                            // DeviceId range check.
                            DeviceId = currentSetting.DeviceId.ToString();
                        }
                    }
                    else if(systemComs.Length > 0)
                    {
                        // 通讯端口
                        CommTypeStr = systemComs[0];
                        // 波特率
                        Baudrate = BaudrateCollection[3];
                        // 串口数据格式
                        ParityType = ParityCollection[0];
                        // 从机地址
                        DeviceId = "1";
                    }
                }
            }
            else if (currentSetting.CommunicationType == CommType.Dlt645RemoteRtu ||
                currentSetting.CommunicationType == CommType.RemoteRtu)
            {
                // 控制中心Mqtt
                if (null != currentSetting.RcMqttConfig)
                {
                    // 主机地址
                    CommTypeStr = Resources.Connect_Remote;
                    // 服务器
                    ServerAddress = currentSetting.RcMqttConfig.ServerAddress;
                    // 端口
                    ServerPort = currentSetting.RcMqttConfig.ServerPort.ToString();
                    // 客户端编号
                    SmartGateClientId = currentSetting.RcMqttConfig.SmartGateClientId;
                    // 设备类型
                    var commDevTypeCollection = CommDevTypeCollection;
                    // A saved device type no longer in the mapped list falls back to the first
                    // mapped type.
                    if (commDevTypeCollection.Contains(currentSetting.RcMqttConfig.CommDevType))
                    {
                        CommDevType = currentSetting.RcMqttConfig.CommDevType;
                    }
                    else
                    {
                        CommDevType = commDevTypeCollection[0];
                    }
                    // 用户名
                    UserName = currentSetting.RcMqttConfig.UserName;
                    // 密码
                    Password = currentSetting.RcMqttConfig.Password;
                    // ssl加密
                    _rcMqttInfos.SslEnabled = currentSetting.RcMqttConfig.SslEnabled;
                    // 超时时间
                    _rcMqttInfos.ConnectionTimeout = currentSetting.RcMqttConfig.ConnectionTimeout;
                    // 活动时限
                    _rcMqttInfos.KeepAlivePeriod = currentSetting.RcMqttConfig.KeepAlivePeriod;
                    // 采集通道
                    ChannelIndex = (currentSetting.RcMqttConfig.ChannelIndex + 1).ToString();
                    // 从机地址
                    if (_protocol.ProtocolType.ToLowerInvariant().Equals("dlt645"))
                    {
                        // DLT645 keeps its full address in DeviceId; the Modbus remote link keeps
                        // it as text in DeviceIdRcMqtt, which GetCommParam parses to a byte.
                        DeviceId = currentSetting.DeviceId.ToString();
                    }
                    else
                    {
                        DeviceIdRcMqtt = currentSetting.DeviceId.ToString();
                    }
                    
                }
            }
            else if (currentSetting.CommunicationType == CommType.QualatiaRtu)
            {
                // 国网配变终端备案
                if (null != currentSetting.QualatiaConfig)
                {
                    // 通讯类型
                    CommTypeStr = CommTypeCollection[0]; // 配变专用端口固定为每个电压测试仪仪表
                    // 设备端口
                    PortQualatia = currentSetting.QualatiaConfig.ServicePort.ToString();
                    // 从机地址
                    DeviceIdQualatia = currentSetting.DeviceId.ToString();
                }
            }
            else if (currentSetting.CommunicationType == CommType.SocketBridgeModbusTcp)
            {
                // 套接字透传（modbustcp服务器）
                if (null != currentSetting.SocketBridgeConfig)
                {
                    // 通讯类型
                    CommTypeStr = Resources.Connect_SocketBridgeModbusTcp;
                    // 设备IP
                    IpAddrSocketBridgeModbusTcp = currentSetting.SocketBridgeConfig.IpAddr;
                    // 设备端口
                    PortSocketBridgeModbusTcp = currentSetting.SocketBridgeConfig.Port.ToString();
                    // 注册包
                    RegisterBytesSocketBridgeModbusTcp = currentSetting.SocketBridgeConfig.RegistrationCode;
                }
            }
            else if (currentSetting.CommunicationType == CommType.SocketBridgeRtu)
            {
                // 套接字透传（modbus rtu服务器）
                if (null != currentSetting.SocketBridgeConfig)
                {
                    // 通讯类型
                    CommTypeStr = Resources.Connect_SocketBridgRtu;
                    // 设备IP
                    IpAddrSocketBridgeModbusTcp = currentSetting.SocketBridgeConfig.IpAddr;
                    // 设备端口
                    PortSocketBridgeModbusTcp = currentSetting.SocketBridgeConfig.Port.ToString();
                    // 注册包
                    RegisterBytesSocketBridgeModbusTcp = currentSetting.SocketBridgeConfig.RegistrationCode;
                    // 设备编号
                    DeviceIdSocketBridgeRtu = currentSetting.DeviceId.ToString();
                }
            }
            else if (currentSetting.CommunicationType== CommType.RcMqtt350Modbus)
            {
                // 350mqtt+modbus从机模拟（modbusrtu服务器）
                if (null != currentSetting.RcMqttConfig)
                {
                    // 通讯类型
                    CommTypeStr = CommTypeCollection[5];
                    // 服务器
                    ServerAddress = currentSetting.RcMqttConfig.ServerAddress;
                    // 端口
                    ServerPort = currentSetting.RcMqttConfig.ServerPort.ToString();
                    // 用户名
                    UserName = currentSetting.RcMqttConfig.UserName;
                    // 密码
                    Password = currentSetting.RcMqttConfig.Password;
                    // ssl加密
                    _rcMqttInfos.SslEnabled = currentSetting.RcMqttConfig.SslEnabled;
                    // 超时时间
                    _rcMqttInfos.ConnectionTimeout = currentSetting.RcMqttConfig.ConnectionTimeout;
                    // 活动时限
                    _rcMqttInfos.KeepAlivePeriod = currentSetting.RcMqttConfig.KeepAlivePeriod;
                    // 客户端编号
                    _rcMqttInfos.SmartGateClientId = currentSetting.RcMqttConfig.SmartGateClientId;
                    // 采集通道
                    _rcMqttInfos.ChannelIndex = 0;
                    // 设备编号
                    DeviceIdRcMqtt = currentSetting.DeviceId.ToString();
                }
            }
            else if(currentSetting.CommunicationType == CommType.PqMqttModbusTcp)
            {
                // PQ装置（设备监控终端）
                if (null != currentSetting.RcMqttConfig)
                {
                    // 通讯类型
                    CommTypeStr = CommTypeCollection[6];
                    // 服务器
                    ServerAddress = currentSetting.RcMqttConfig.ServerAddress;
                    // 端口
                    ServerPort = currentSetting.RcMqttConfig.ServerPort.ToString();
                    // 用户名
                    UserName = currentSetting.RcMqttConfig.UserName;
                    // 密码
                    Password = currentSetting.RcMqttConfig.Password;
                    // ssl加密
                    _rcMqttInfos.SslEnabled = currentSetting.RcMqttConfig.SslEnabled;
                    // 超时时间
                    _rcMqttInfos.ConnectionTimeout = currentSetting.RcMqttConfig.ConnectionTimeout;
                    // 活动时限
                    _rcMqttInfos.KeepAlivePeriod = currentSetting.RcMqttConfig.KeepAlivePeriod;
                    // 客户端编号
                    _rcMqttInfos.SmartGateClientId = currentSetting.RcMqttConfig.SmartGateClientId;
                    // 采集通道
                    _rcMqttInfos.ChannelIndex = 0;
                    // 设备编号
                    DeviceIdRcMqtt = currentSetting.DeviceId.ToString();
                }
            }
          
        }

        /// <summary>
        /// 通讯方式变更
        /// </summary>
        private void CommTypeChanged()
        {
            // Gives -1 for label entries, so only a serial port selection changes anything here.
            Int32 selectedIndex = QueryComIndex();
            if (selectedIndex >= 0)
            {
                // Goes through the properties, which write the same values back into this port's
                // slots.
                Baudrate = _serialInfos[selectedIndex].Baudrate;
                ParityType = _parityTypes[selectedIndex];
                DeviceId = _deviceIds[selectedIndex].ToString();
                if (_protocol.ProtocolType.ToLowerInvariant().Equals("fixedheadermodbus"))
                {
                    // Fixed-header Modbus always ends at address 255.
                    DeviceId = "255";
                    return;
                }
                // Every other protocol ends at address 1 after a serial port is selected.
                DeviceId = "1";
            }
        }

        /// <summary>
        /// 设备协议类型变化
        /// </summary>
        private void ProtocolChanged()
        {
            // A fresh list, assigned through CommTypeCollection so that the full backing list is
            // replaced.
            var commTypeList = new List<String>();
            if (_protocol.ProtocolType.ToLowerInvariant().Equals("profibus")
                || _protocol.ProtocolType.ToLowerInvariant().Equals("fixedheadermodbus"))
            {
                // profibus/固定头modbus通讯参数目前只需要COM口
                commTypeList.AddRange(systemComs);
                // Only serial port names, matching what LoadCommType builds for these protocols.
                CommTypeCollection = commTypeList;
                // With no serial ports the selection becomes an empty string, and QueryCommEnum
                // still returns from the protocol alone.
                if (commTypeList.Count > 0)
                {
                    // Setting CommTypeStr runs CommTypeChanged, which restores that port's baud
                    // rate and data format.
                    CommTypeStr = commTypeList[0];
                }
                else
                {
                    // 空列表
                    CommTypeStr = "";
                }
            }
            else if (_protocol.ProtocolType.ToLowerInvariant().Equals("sgccmodbusrtu"))
            {
                // A single entry; QueryCommEnum returns QualatiaRtu for this protocol whatever is
                // selected.
                commTypeList.Add(Resources.Connect_VoltDetector);

                CommTypeCollection = commTypeList;
                CommTypeStr = commTypeList[0];
            }
            else if(_protocol.ProtocolType.ToLowerInvariant().Equals("dlt645"))
            {
                // 国网1380规
                commTypeList.Add(Resources.Connect_1380);
                commTypeList.Add(Resources.Connect_Remote);
                for (Int32 i = 0; i < systemComs.Length; i++)
                {
                    commTypeList.Add(systemComs[i]);
                }
                CommTypeCollection = commTypeList;
                // Starts on the 1380 entry, which QueryCommEnum maps to Dlt645TcpRtu.
                CommTypeStr = commTypeList[0];
            }
            else
            {
                // This branch adds only the network, 1380 and serial entries; the remote,
                // socket-bridge, 350mqtt and PQ labels that LoadCommType adds are not in this
                // list.
                commTypeList.Add(Resources.Connect_Net);
                commTypeList.Add(Resources.Connect_1380);
                for (Int32 i = 0; i < systemComs.Length; i++)
                {
                    commTypeList.Add(systemComs[i]);
                }

                CommTypeCollection = commTypeList;
                // Starts on the network entry, which maps to ModbusTcp.
                CommTypeStr = commTypeList[0];
            }

            // Done after CommTypeStr, so this address replaces whatever CommTypeChanged left.
            if (_protocol.ProtocolType.ToLowerInvariant().Equals("fixedheadermodbus"))
            {
                DeviceId = "255";
            }
            else
            {
                DeviceId = "1";
            }

            // 更新通讯参数
            Notify("CommTypeStr");
            // Raised every time, because CommTypeStr notifies only when the text changes, while
            // CommEnum can change with the protocol alone.
            Notify("CommEnum");
        }

        /// <summary>
        /// 获取通讯方式
        /// </summary>
        /// <returns></returns>
        private CommType QueryCommEnum()
        {
            // Protocol checks come first; for profibus, fixed-header Modbus and sgccmodbusrtu the
            // selected entry plays no part.
            if (_protocol.ProtocolType.ToLowerInvariant().Equals("profibus"))
            {
                return CommType.Profibus;
            }
            if (_protocol.ProtocolType.ToLowerInvariant().Equals("fixedheadermodbus"))
            {
                return CommType.DevModelInHeaderWithFixedAddrModbusRtu;
            }
            if (_protocol.ProtocolType.ToLowerInvariant().Equals("sgccmodbusrtu"))
            {
                return CommType.QualatiaRtu;
            }
            if (_protocol.ProtocolType.ToLowerInvariant().Equals("dlt645"))
            {
                // Relies on the DLT645 list starting with the 1380 and remote entries, as both
                // LoadCommType and ProtocolChanged build it.
                if (_commType == OrigionCommTypeCollection[0])
                {
                    return CommType.Dlt645TcpRtu;
                }
                if (_commType == OrigionCommTypeCollection[1])
                {
                    return CommType.Dlt645RemoteRtu;
                }
                // Any other DLT645 entry is a serial port.
                return CommType.Dlt645Rtu;
            }

            // Guards the index access. The entries LoadCommType adds after the first two are told by
            // their names; anything else is taken to be a serial port.
            if (OrigionCommTypeCollection.Count >= 2)
            {
                if (_commType == OrigionCommTypeCollection[0])
                {
                    return CommType.ModbusTcp;
                }
                if (_commType == OrigionCommTypeCollection[1])
                {
                    return CommType.TcpRtu;
                }
            }
            // Compared by text, so these labels must match the Resources strings LoadCommType
            // added.
            if (_commType == Resources.Connect_Remote)
            {
                return CommType.RemoteRtu;
            }
            if (_commType == Resources.Connect_SocketBridgeModbusTcp)
            {
                return CommType.SocketBridgeModbusTcp;
            }
            if (_commType == Resources.Connect_SocketBridgRtu)
            {
                return CommType.SocketBridgeRtu;
            }
            if (_commType == Resources.Connect_350mqtt)
            {
                return CommType.RcMqtt350Modbus;
            }
            if (_commType == PqCommType)
            {
                return CommType.PqMqttModbusTcp;
            }

            // Anything not matched, such as a port name like "COM3", is treated as serial Modbus.
            return CommType.ModbusRtu;
        }

        /// <summary>
        /// 获取串口序号
        /// </summary>
        /// <returns></returns>
        protected Int32 QueryComIndex()
        {
            // Index into systemComs and the per-port arrays, or -1 for entries that are not ports.
            return Array.IndexOf(systemComs, _commType);
        }

        /// <summary>
        /// 获取通讯参数
        /// </summary>
        /// <returns></returns>
        public CommunicationSettings GetCommParam()
        {
            // Each branch below fills only the settings group that belongs to this type and builds
            // new settings objects from the view model's fields.
            var result = new CommunicationSettings
            {
                // 通讯参数
                CommunicationType = QueryCommEnum()
            };
            if (result.CommunicationType == CommType.ModbusTcp)
            {
                // ModbusTCP通讯参数
                result.EthernetConfig = new EthernetSettings
                {
                    // IP地址
                    IpAddr = _ethernetInfos.IpAddr,
                    // 端口
                    Port = _ethernetInfos.Port,
                };
                // The network link's address is already a byte.
                result.DeviceId = _netDeviceId;
            }
            else if (result.CommunicationType == CommType.ModbusRtu
                || result.CommunicationType == CommType.Profibus
                || result.CommunicationType == CommType.DevModelInHeaderWithFixedAddrModbusRtu)
            {
                // 串口modbus通讯参数
                result.SerialConfig = new SerialSettings
                {
                    // 串口名
                    PortName = _commType,
                    // 波特率
                    Baudrate = _currentSerialInfo.Baudrate
                };
                // The data-format text chosen in ParityType, such as "8E1", goes to SetDataFormat.
                result.SerialConfig.SetDataFormat(_currentParityType);
                result.SerialConfig.PortName = _commType;
                // Serial Modbus, profibus and fixed-header results carry the address as a Byte,
                // while the DLT645 branches keep the full UInt64.
                Byte deviceId = (Byte) _currentDeviceId;
                result.DeviceId = deviceId;
                if(result.CommunicationType == CommType.DevModelInHeaderWithFixedAddrModbusRtu)
                {
                    // Only fixed-header Modbus sends the device model from _device.
                    result.AdditionalInfo = _device;
                }
            }
            else if(result.CommunicationType == CommType.Dlt645Rtu)
            {
                // 标准645规约
                result.SerialConfig = new SerialSettings
                {
                    // 串口名
                    PortName = _commType,
                    // 波特率
                    Baudrate = _currentSerialInfo.Baudrate
                };
                result.SerialConfig.SetDataFormat(_currentParityType);
                result.SerialConfig.PortName = _commType;
                // Kept as UInt64, the type InitialCommParam checks for a DLT645 address on reload;
                // InitialProtocol also reads an address above 255 as DLT645.
                result.DeviceId = _currentDeviceId;
            }
            else if (result.CommunicationType == CommType.TcpRtu)
            {
                // 国网1380终端通讯规范(Modbus)
                result.EthernetConfig = new EthernetSettings
                {
                    // IP地址
                    IpAddr = _1380Infos.IpAddr,
                    // 端口
                    Port = _1380Infos.Port,
                };
                Byte deviceId;
                // The text address is parsed as a Byte; "300" or an empty string gives 1.
                result.DeviceId = Byte.TryParse(DeviceId1380, out deviceId) ? deviceId : (Byte)1;
            }
            else if (result.CommunicationType == CommType.Dlt645TcpRtu)
            {
                // 国网1380终端通讯规范(645)
                result.EthernetConfig = new EthernetSettings
                {
                    // IP地址
                    IpAddr = _1380Infos.IpAddr,
                    // 端口
                    Port = _1380Infos.Port,
                };
                // The DLT645 1380 link keeps the full UInt64 address.
                result.DeviceId = _currentDeviceId;
            }
            else if (result.CommunicationType == CommType.RemoteRtu)
            {
                // 控制中心Rc.MP3.50Mqtt通讯参数
                result.RcMqttConfig = new RcMqttSettings
                {
                    // 服务器
                    ServerAddress = _rcMqttInfos.ServerAddress,
                    // 端口
                    ServerPort = _rcMqttInfos.ServerPort,
                    // 客户端编号
                    SmartGateClientId = _rcMqttInfos.SmartGateClientId,
                    // 设备类型
                    CommDevType = _rcMqttInfos.CommDevType,
                    // 用户名
                    UserName = _rcMqttInfos.UserName,
                    // 密码
                    Password = _rcMqttInfos.Password,
                    // ssl加密
                    SslEnabled =  _rcMqttInfos.SslEnabled,
                    // 超时时间
                    ConnectionTimeout = _rcMqttInfos.ConnectionTimeout,
                    // 活动时限
                    KeepAlivePeriod = _rcMqttInfos.KeepAlivePeriod,
                    // 采集通道
                    ChannelIndex = _rcMqttInfos.ChannelIndex
                };
                Byte deviceId;
                // Same Byte parse with a fallback to 1 as the 1380 Modbus link.
                result.DeviceId = Byte.TryParse(DeviceIdRcMqtt, out deviceId) ? deviceId : (Byte)1;
            }
            else if (result.CommunicationType == CommType.Dlt645RemoteRtu)
            {
                // 控制中心Rc.MP6.06Mqtt通讯参数
                result.RcMqttConfig = new RcMqttSettings
                {
                    // 服务器
                    ServerAddress = _rcMqttInfos.ServerAddress,
                    // 端口
                    ServerPort = _rcMqttInfos.ServerPort,
                    // 客户端编号
                    SmartGateClientId = _rcMqttInfos.SmartGateClientId,
                    // 设备类型
                    CommDevType = _rcMqttInfos.CommDevType,
                    // 用户名
                    UserName = _rcMqttInfos.UserName,
                    // 密码
                    Password = _rcMqttInfos.Password,
                    // ssl加密
                    SslEnabled = _rcMqttInfos.SslEnabled,
                    // 超时时间
                    ConnectionTimeout = _rcMqttInfos.ConnectionTimeout,
                    // 活动时限
                    KeepAlivePeriod = _rcMqttInfos.KeepAlivePeriod,
                    // 采集通道
                    ChannelIndex = _rcMqttInfos.ChannelIndex
                };
                // The DLT645 remote link keeps the full UInt64 address.
                result.DeviceId = _currentDeviceId;
            }
            else if (result.CommunicationType == CommType.QualatiaRtu)
            {
                // 国网配变终端备案
                result.QualatiaConfig = new QualatiaSettings
                {
                    // 设备端口
                    ServicePort = _qualatiaInfos.ServicePort,
                    // 用户名
                    UserName = _qualatiaInfos.UserName,
                    // 密码
                    Password = _qualatiaInfos.Password
                };
                Byte deviceId;
                // "0" to "255" pass the parse; anything else gives 1.
                result.DeviceId = Byte.TryParse(DeviceIdQualatia, out deviceId) ? deviceId : (Byte)1;
            }
            else if (result.CommunicationType == CommType.SocketBridgeModbusTcp)
            {
                // 套接字透传（modbustcp服务器）
                result.SocketBridgeConfig = new SocketBridgeSettings
                {
                    // IP地址
                    IpAddr = _socketBridgeInfos.IpAddr,
                    // 端口
                    Port = _socketBridgeInfos.Port,
                    // 注册包
                    RegistrationCode = _socketBridgeInfos.RegistrationCode
                };
                // The Modbus TCP socket bridge always sends address 0.
                result.DeviceId = (Byte)0;
            }
            else if (result.CommunicationType == CommType.SocketBridgeRtu)
            {
                // 套接字透传（modbusrtu服务器）
                result.SocketBridgeConfig = new SocketBridgeSettings
                {
                    // IP地址
                    IpAddr = _socketBridgeInfos.IpAddr,
                    // 端口
                    Port = _socketBridgeInfos.Port,
                    // 注册包
                    RegistrationCode = _socketBridgeInfos.RegistrationCode
                };
                Byte deviceId;
                // Only the RTU socket bridge carries a parsed address, falling back to 1.
                result.DeviceId = Byte.TryParse(DeviceIdSocketBridgeRtu, out deviceId) ? deviceId : (Byte)1;
            }
            else if (result.CommunicationType == CommType.RcMqtt350Modbus)
            {
                // 350Mqtt+modbus通讯参数
                result.RcMqttConfig = new RcMqttSettings
                {
                    // 服务器
                    ServerAddress = _rcMqttInfos.ServerAddress,
                    // 端口
                    ServerPort = _rcMqttInfos.ServerPort,
                    // 设备类型
                    CommDevType = _rcMqttInfos.CommDevType,
                    // 用户名
                    UserName = _rcMqttInfos.UserName,
                    // 密码
                    Password = _rcMqttInfos.Password,
                    // ssl加密
                    SslEnabled = _rcMqttInfos.SslEnabled,
                    // 超时时间
                    ConnectionTimeout = _rcMqttInfos.ConnectionTimeout,
                    // 活动时限
                    KeepAlivePeriod = _rcMqttInfos.KeepAlivePeriod,
                    // 采集通道
                    ChannelIndex = 0,
                    // 客户端编号
                    SmartGateClientId = _rcMqttInfos.SmartGateClientId
                };
                Byte deviceId;
                // ChannelIndex is fixed at 0 above, whatever ChannelIndex holds; the address comes
                // from DeviceIdRcMqtt.
                result.DeviceId = Byte.TryParse(DeviceIdRcMqtt, out deviceId) ? deviceId : (Byte)1;
            }
            else if (result.CommunicationType == CommType.PqMqttModbusTcp)
            {
                // PQ装置Mqtt+modbus通讯参数
                result.RcMqttConfig = new RcMqttSettings
                {
                    // 服务器
                    ServerAddress = _rcMqttInfos.ServerAddress,
                    // 端口
                    ServerPort = _rcMqttInfos.ServerPort,
                    // 设备类型
                    CommDevType = _rcMqttInfos.CommDevType,
                    // 用户名
                    UserName = _rcMqttInfos.UserName,
                    // 密码
                    Password = _rcMqttInfos.Password,
                    // ssl加密
                    SslEnabled = _rcMqttInfos.SslEnabled,
                    // 超时时间
                    ConnectionTimeout = _rcMqttInfos.ConnectionTimeout,
                    // 活动时限
                    KeepAlivePeriod = _rcMqttInfos.KeepAlivePeriod,
                    // 采集通道
                    ChannelIndex = 0,
                    // 客户端编号
                    SmartGateClientId = _rcMqttInfos.SmartGateClientId
                };
                // The PQ link always sends address 255, and its channel is fixed at 0.
                result.DeviceId = (Byte)255;
            }
            return result;
        }

        /// <summary>
        /// 根据设备型号检测通讯参数（当用户在界面修改设备型号后刷新通讯范围）
        /// </summary>
        /// <param name="device"></param>
        public void ChangeProtocolWithDevice(string device)
        {
            // Kept for the AdditionalInfo that GetCommParam sends.
            _device = device;
            var protocols = new List<ProtocolInfo>();
            // When no business instance is returned, only _device changes and the protocol list
            // and selection stay as they were.
            var business = BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>();
            if (business != null)
            {
                List<String> monitorProtocols = business.GetSupportProtocols(device);
                for (Int32 i = 0; i < monitorProtocols.Count; i++)
                {
                    // Each entry pairs the text from ProtocolTypeToStr with the raw protocol name.
                    protocols.Add(new ProtocolInfo(ProtocolInfo.ProtocolTypeToStr(monitorProtocols[i]), monitorProtocols[i]));
                }

                ProtocolTypeCollection = protocols;
                if (ProtocolTypeCollection.Count > 0)
                {
                    // The Protocol setter runs ProtocolChanged only when the instance differs; the
                    // explicit call rebuilds the link list in either case, so it can run twice.
                    Protocol = protocols[0];
                    ProtocolChanged();
                }
                else
                {
                    // A device with no protocols gets an empty protocol, which takes the general
                    // branch of ProtocolChanged.
                    Protocol = new ProtocolInfo("", "");
                    ProtocolChanged();
                }
            }
        }

        /// <summary>
        /// 读取设备支持的协议列表，并保存用户正在使用的参
        /// </summary>
        /// <param name="device">设备类型</param>
        public void InitialProtocol(string device, string protocolType = "")
        {
            // Kept for the AdditionalInfo that GetCommParam sends.
            _device = device;
            var protocols = new List<ProtocolInfo>();
            var business = BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>();
            if (business != null)
            {
                List<String> monitorProtocols = business.GetSupportProtocols(device);
                for (Int32 i = 0; i < monitorProtocols.Count; i++)
                {
                    protocols.Add(
                        new ProtocolInfo(ProtocolInfo.ProtocolTypeToStr(monitorProtocols[i]), monitorProtocols[i]));
                }

                // The notification goes out here, before the protocol and link list are chosen
                // below.
                ProtocolTypeCollection = protocols;

                // Stays true unless protocol matching below fails; when false, the saved values
                // are not copied into the properties.
                Boolean hasInitialComm = true;

                // 读取通讯参数并检测合法性
                CommunicationSettings commSetting = AppConfig.CommSettings;
                if (null != commSetting)
                {
                    String typeStr = "";
                    if (commSetting.CommunicationType == CommType.ModbusRtu
                        || commSetting.CommunicationType == CommType.ModbusTcp
                        || commSetting.CommunicationType == CommType.TcpRtu
                        || commSetting.CommunicationType == CommType.RemoteRtu
                        || commSetting.CommunicationType == CommType.SocketBridgeModbusTcp
                        || commSetting.CommunicationType == CommType.SocketBridgeRtu
                        || commSetting.CommunicationType == CommType.RcMqtt350Modbus
                        || commSetting.CommunicationType == CommType.PqMqttModbusTcp)
                    {
                        // The saved Modbus-style types map to the "modbus" protocol unless the
                        // address says otherwise.
                        typeStr = "modbus";
                        UInt64 deviceIdValue;
                        // A saved Modbus serial, 1380 or remote type with an address above 255
                        // must hold a DLT645 address: ModbusRtu with address 123456 gives
                        // "dlt645".
                        if ((commSetting.CommunicationType == CommType.TcpRtu
                             || commSetting.CommunicationType == CommType.RemoteRtu
                             || commSetting.CommunicationType == CommType.ModbusRtu)
                            && UInt64.TryParse(commSetting.DeviceId.ToString(), out deviceIdValue)
                            && deviceIdValue > 255)
                        {
                            // 使用1380终端、控制中心Modbus或串口modbus并且地址大于255则默认645规约
                            typeStr = "dlt645";
                        }
                    }
                    else if (commSetting.CommunicationType == CommType.DevModelInHeaderWithFixedAddrModbusRtu)
                    {
                        typeStr = "fixedheadermodbus";
                    }
                    else if (commSetting.CommunicationType == CommType.Profibus)
                    {
                        typeStr = "profibus";
                    }
                    else if (commSetting.CommunicationType == CommType.QualatiaRtu)
                    {
                        typeStr = "sgccmodbusrtu";
                    }
                    else if (commSetting.CommunicationType == CommType.Dlt645Rtu
                        || commSetting.CommunicationType == CommType.Dlt645TcpRtu
                        || commSetting.CommunicationType == CommType.Dlt645RemoteRtu)
                    {
                        typeStr = "dlt645";
                    }

                    // A non-empty protocol given by the caller wins over the inferred one; both
                    // sides are compared in lower case.
                    if (protocolType.ToLower() != typeStr && !String.IsNullOrEmpty(protocolType))
                    {
                        typeStr = protocolType.ToLower();
                    }
                    // 检测协议匹配
                    if (protocols.Count > 0)
                    {
                        // Matched case-insensitively against each protocol's ProtocolType.
                        ProtocolInfo findProtocol = protocols.Find(protocol => protocol.ProtocolType.ToLowerInvariant().Equals(typeStr));
                        if (null == findProtocol)
                        {
                            // 找不到使用默认协议
                            findProtocol = protocols.Find(
                                protocol => protocol.ProtocolType.ToLowerInvariant().Equals("dlt645"));
                            // 对于串口modbus其配置文件中不会支持DLT645协议的，如设备配置文件未作修改时选中modbus时不能默认到645保持原状
                            if (commSetting.CommunicationType == CommType.ModbusRtu
                                || commSetting.CommunicationType == CommType.TcpRtu
                                || commSetting.CommunicationType == CommType.RemoteRtu)
                            {
                                // Serial, 1380 and remote Modbus still load the saved values even
                                // when the fallback ends up on DLT645.
                                hasInitialComm = true;
                            }
                            else
                            {
                                hasInitialComm = false;
                            }
                        }

                        if (null == findProtocol)
                        {
                            // With no match and no DLT645 entry, the first protocol is used and
                            // the saved values are skipped.
                            _protocol = protocols[0];
                            hasInitialComm = false;
                        }
                        else
                        {
                            // Assigned to the field, not to Protocol, so ProtocolChanged does not
                            // run; LoadCommType builds the link list instead.
                            _protocol = findProtocol;
                        }
                    }
                }
                else if (ProtocolTypeCollection.Count > 0)
                {
                    // Without saved settings the first supported protocol is used and the defaults
                    // are kept.
                    _protocol = protocols[0];
                    hasInitialComm = false;
                }

                // 读取通讯端口
                LoadCommType();
                // 读取波特率
                LoadBaudrate();
                // 读取数据格式
                LoadParityType();

                // 初始化通讯参数
                if (hasInitialComm)
                {
                    // Runs after the Load steps, since it checks saved values against the link
                    // list, BaudrateCollection and ParityCollection they fill.
                    InitialCommParam();
                }
            }
        }

        /// <summary>
        /// 刷新界面
        /// </summary>
        public override void RefreshView()
        {
        }

        #endregion


    }
}
