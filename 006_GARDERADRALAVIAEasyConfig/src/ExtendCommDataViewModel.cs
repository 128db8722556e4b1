/*
 * Holds the bounds of the address and device-id ranges edited in the UI, and expands one base
 * communication setting into a list of settings, one per address or device id. GetCommParams reads
 * the template from GetCommParam and picks an expansion by CommunicationType. Modbus TCP walks the
 * last IP octet, ModbusRtu walks the serial device ids, TcpRtu and RemoteRtu walk their own id
 * ranges. The setters validate and store the bounds as ints, and the Organnize methods read those
 * fields directly, so a bound that was rejected never reaches an expansion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.IO.Ports;

namespace GARDERA.DRALAVIA.EasyConfig
{
    class ExtendCommDataViewModel : CommDataViewModel
    {
        /// <summary>
        /// First address of the Modbus TCP range. Only its last octet varies when the range is
        /// expanded, and it must share the first three octets with EndIpNet or nothing is produced.
        /// </summary>
        private string _startIpNet;
        public string StartIpNet { 
            get { return _startIpNet; }
            set
            {
                if (_startIpNet != value)
                {
                    _startIpNet = value;
                    Notify("StartIpNet");
                }
            } 
        }

        private string _endIpNet;
        public string EndIpNet {
            get { return _endIpNet; }
            set
            {
                if (_endIpNet != value)
                {
                    _endIpNet = value;
                    Notify("EndIpNet");
                }
            } 
        }

        /// <summary>
        /// Start of the TCP-RTU device id range, exposed as text for binding but kept as an int so
        /// OrgannizeTcpRtuParams can loop over it directly.
        /// </summary>
        private int _startDeviceId1380;
        public string StartDeviceId1380 {
            get{return _startDeviceId1380.ToString();}
            set
            {
                int iValue;
                // Only integers 1 to 247 are accepted. Anything else, including null or empty
                // text, throws FormatException and leaves both the stored value and listeners
                // untouched.
                if (!Int32.TryParse(value, out iValue) || iValue < 1 || iValue > 247)
                {
                    throw new FormatException();
                }

                // Notify fires only on a real change, so entering the same number again raises no
                // property change.
                if (_startDeviceId1380 != iValue)
                {
                    _startDeviceId1380 = iValue;
                    Notify("StartDeviceId1380");
                }
            }
        }

        private int _endDeviceId1380;
        public string EndDeviceId1380
        {
            get { return _endDeviceId1380.ToString(); }
            set
            {
                int iValue;
                if (!Int32.TryParse(value, out iValue) || iValue < 1 || iValue > 247)
                {
                    throw new FormatException();
                }

                if (_endDeviceId1380 != iValue)
                {
                    _endDeviceId1380 = iValue;
                    Notify("EndDeviceId1380");
                }
            }
        }

        /// <summary>
        /// Bounds of the id range that OrgannizeRemoteRtuParams expands for the RemoteRtu type;
        /// they follow the same 1 to 247 rule.
        /// </summary>
        private int _startDeviceIdRcMqtt;
        public string StartDeviceIdRcMqtt
        {
            get { return _startDeviceIdRcMqtt.ToString(); }
            set
            {
                int iValue;
                if (!Int32.TryParse(value, out iValue) || iValue < 1 || iValue > 247)
                {
                    throw new FormatException();
                }

                if (_startDeviceIdRcMqtt != iValue)
                {
                    _startDeviceIdRcMqtt = iValue;
                    Notify("StartDeviceIdRcMqtt");
                }
            }
        }

        private int _endDeviceIdRcMqtt;
        public string EndDeviceIdRcMqtt
        {
            get { return _endDeviceIdRcMqtt.ToString(); }
            set
            {
                int iValue;
                if (!Int32.TryParse(value, out iValue) || iValue < 1 || iValue > 247)
                {
                    throw new FormatException();
                }

                if (_endDeviceIdRcMqtt != iValue)
                {
                    _endDeviceIdRcMqtt = iValue;
                    Notify("EndDeviceIdRcMqtt");
                }
            }
        }

        /// <summary>
        /// One start and one end id per serial port name, in the order GetPortNames returned them
        /// when the view model was built.
        /// </summary>
        private int[] _startDeviceIdsSerial;
        private int[] _endDeviceIdsSerial;

        private int _currentStartDeviceIdsSerial;
        public string CurrentStartDeviceIdsSerial
        {
            get { return _currentStartDeviceIdsSerial.ToString(); }
            set
            {
                int iValue;
                if (!Int32.TryParse(value, out iValue) || iValue < 1 || iValue > 247)
                {
                    throw new FormatException();
                }

                if (_currentStartDeviceIdsSerial != iValue)
                {
                    _currentStartDeviceIdsSerial = iValue;
                    Notify("CurrentStartDeviceIdsSerial");

                    // A negative index leaves only the current value changed. Otherwise the value
                    // is also written to that port's slot in the arrays sized at construction.
                    int comIndex = QueryComIndex();
                    if (comIndex >= 0)
                    {
                        _startDeviceIdsSerial[comIndex] = iValue;
                    }                    
                }
            }
        }

        private int _currentEndDeviceIdsSerial;
        public string CurrentEndDeviceIdsSerial {
            get { return _currentEndDeviceIdsSerial.ToString(); }
            set
            {
                int iValue;
                if (!Int32.TryParse(value, out iValue) || iValue < 1 || iValue > 247)
                {
                    throw new FormatException();
                }

                if (_currentEndDeviceIdsSerial != iValue)
                {
                    _currentEndDeviceIdsSerial = iValue;
                    Notify("CurrentEndDeviceIdsSerial");

                    int comIndex = QueryComIndex();
                    if (comIndex >= 0)
                    {
                        _endDeviceIdsSerial[comIndex] = iValue;
                    }  
                }
            }
        }

        /// <summary>
        /// The defaults give the range 1 to 100 for every id kind and .1 to .100 for the IP range,
        /// so a fresh instance already expands to 100 entries.
        /// </summary>
        public ExtendCommDataViewModel()
        {
            _startIpNet = "192.168.1.1";
            _endIpNet = "192.168.1.100";

            _startDeviceId1380 = 1;
            _endDeviceId1380 = 100;

            _startDeviceIdRcMqtt = 1;
            _endDeviceIdRcMqtt = 100;

            _currentStartDeviceIdsSerial = 1;
            _currentEndDeviceIdsSerial = 100;

            _currentStartDeviceIdsSerial = 1;
            _currentEndDeviceIdsSerial = 100;

            LoadSerialDevIds();

            // This runs after the defaults are set because it reads _startIpNet. It writes fields
            // directly, so no change notifications fire during construction.
            InitailStartEndParams();
        }

        //Load data
        private void LoadSerialDevIds()
        {
            // Every port starts with both ids set to 1. An empty port list gives zero-length
            // arrays.
            string[] strPortNames = SerialPort.GetPortNames();
            _startDeviceIdsSerial = new int[strPortNames.Count()];
            _endDeviceIdsSerial = new int[strPortNames.Count()];
            for (int i = 0; i < strPortNames.Count(); i++)
            {
                _startDeviceIdsSerial[i] = 1;
                _endDeviceIdsSerial[i] =1;
            }
        }

        private void InitailStartEndParams()
        {
            CommunicationSettings basicComm = AppConfig.CommSettings;
            if (basicComm.CommunicationType == CommType.ModbusTcp)
            {
                string[] ipDigits = _startIpNet.Trim().Split('.');
                if (ipDigits.Length == 4)
                {
                    _startIpNet = string.Format("{0}.{1}.{2}.{3}", ipDigits[0], ipDigits[1], ipDigits[2], "1");
                    _endIpNet = string.Format("{0}.{1}.{2}.{3}", ipDigits[0], ipDigits[1], ipDigits[2], "100");
                }
            }
        }

        private void OrgannizeNetParams(CommunicationSettings basicComm, List<CommunicationSettings> container)
        {
            string[] startIpDigites = _startIpNet.Trim().Split('.');
            string[] endIpDigites = _endIpNet.Trim().Split('.');
            // Octets are compared as text, not as numbers, so prefixes 192.168.001 and 192.168.1
            // count as different and the range is dropped.
            if (startIpDigites.Count() != 4 || endIpDigites.Count() != 4)
            {
                return;
            }

            //the first three network segments must be the same
            if (startIpDigites[0] != endIpDigites[0] ||
                startIpDigites[1] != endIpDigites[1] ||
                startIpDigites[2] != endIpDigites[2]
                )
            {
                return;
            }

            // Non-numeric text or a last octet outside 0..255 adds nothing.
            int lowVal;
            int highVal;
            // Only the low end of the start and the high end of the end are tested. With the start
            // <= end check below, that is enough to hold both octets within 0 to 255.
            if (!Int32.TryParse(startIpDigites[3], out lowVal) || !Int32.TryParse(endIpDigites[3], out highVal)
                || lowVal < 0 || highVal > 255)
            {
                return;
            }
            //the start value must be less than the end value
            if (lowVal > highVal)
            {
                return;
            }

            // Equal bounds produce a single entry. A range such as .0 to .255 produces 256
            // entries.
            for (int i = lowVal; i <= highVal; i++)
            {
                // byte.Parse(NetDeviceId) runs once for each address, so text that is not a valid
                // byte throws on the first iteration, before anything is added.
                CommunicationSettings commParam = new CommunicationSettings()
                {
                    CommunicationType = basicComm.CommunicationType,
                    EthernetConfig = new EthernetSettings()
                    {
                        Port = basicComm.EthernetConfig.Port,
                        IpAddr = string.Format("{0}.{1}.{2}.{3}", startIpDigites[0], startIpDigites[1], startIpDigites[2], i.ToString())
                    },
                    DeviceId = byte.Parse(NetDeviceId)
                };
                container.Add(commParam);
            }
        }

        /// <summary>
        /// TCP-RTU keeps the base IP and port for every entry and varies only the device id. The
        /// setters' 1 to 247 limit keeps Convert.ToByte in range.
        /// </summary>
        private void OrgannizeTcpRtuParams(CommunicationSettings basicComm, List<CommunicationSettings> container)
        {
            if (_startDeviceId1380 > _endDeviceId1380)
            {
                return;
            }

            for (int i = _startDeviceId1380; i <= _endDeviceId1380; i++)
            {
                CommunicationSettings commParam = new CommunicationSettings()
                {
                    CommunicationType = basicComm.CommunicationType,
                    EthernetConfig = new EthernetSettings()
                    {
                        Port = basicComm.EthernetConfig.Port,
                        IpAddr = basicComm.EthernetConfig.IpAddr
                    },
                    DeviceId = Convert.ToByte(i)
                };
                container.Add(commParam);
            }
        }

        /// <summary>
        /// The remote RTU expansion gives each entry its own RcMqttSettings object, with every
        /// field copied from the base, so assigning a property on one entry's config does not
        /// change another's.
        /// </summary>
        private void OrgannizeRemoteRtuParams(CommunicationSettings basicComm, List<CommunicationSettings> container)
        {
            if (_startDeviceIdRcMqtt > _endDeviceIdRcMqtt)
            {
                return;
            }

            for (int i = _startDeviceIdRcMqtt; i <= _endDeviceIdRcMqtt; i++)
            {
                CommunicationSettings commParam = new CommunicationSettings()
                {
                    CommunicationType = basicComm.CommunicationType,
                    RcMqttConfig = new RcMqttSettings()
                    {
                        ServerAddress = basicComm.RcMqttConfig.ServerAddress,
                        ServerPort = basicComm.RcMqttConfig.ServerPort,
                        SmartGateClientId = basicComm.RcMqttConfig.SmartGateClientId,
                        CommDevType = basicComm.RcMqttConfig.CommDevType,
                        UserName = basicComm.RcMqttConfig.UserName,
                        Password = basicComm.RcMqttConfig.Password,
                        SslEnabled = basicComm.RcMqttConfig.SslEnabled,
                        ConnectionTimeout = basicComm.RcMqttConfig.ConnectionTimeout,
                        KeepAlivePeriod = basicComm.RcMqttConfig.KeepAlivePeriod,
                        ChannelIndex = basicComm.RcMqttConfig.ChannelIndex
                    },
                    DeviceId = Convert.ToByte(i)
                };
                container.Add(commParam);
            }
        }

        /// <summary>
        /// The serial expansion uses the current start and end values, not the per-port arrays. All
        /// entries share the base port name and line settings and differ only in DeviceId.
        /// </summary>
        private void OrgannizeSerialParams(CommunicationSettings basicComm, List<CommunicationSettings> container)
        {
            if (_currentStartDeviceIdsSerial > _currentEndDeviceIdsSerial)
            {
                return;
            }

            for (int i = _currentStartDeviceIdsSerial; i <= _currentEndDeviceIdsSerial; i++)
            {
                CommunicationSettings commParam = new CommunicationSettings()
                {
                    CommunicationType = basicComm.CommunicationType,
                    SerialConfig = new SerialSettings()
                    {
                        PortName = basicComm.SerialConfig.PortName,
                        Baudrate = basicComm.SerialConfig.Baudrate,
                        DataBits = basicComm.SerialConfig.DataBits,
                        Parity = basicComm.SerialConfig.Parity,
                        StopBits = basicComm.SerialConfig.StopBits
                    },
                    DeviceId = Convert.ToByte(i)
                };
                container.Add(commParam);
            }
        }

        /// <summary>
        /// Returns a new list on every call. ModbusRtu maps to the serial expansion. A type outside
        /// the four handled ones, or a range that fails its checks, yields an empty list rather
        /// than null.
        /// </summary>
        public List<CommunicationSettings> GetCommParams()
        {
            List<CommunicationSettings> container = new List<CommunicationSettings>();

            CommunicationSettings basicComm = GetCommParam();
            if (basicComm.CommunicationType == CommType.ModbusTcp)
            {
                OrgannizeNetParams(basicComm, container);
            }
            else if (basicComm.CommunicationType == CommType.ModbusRtu)
            {
                OrgannizeSerialParams(basicComm, container);
            }

            else if (basicComm.CommunicationType == CommType.TcpRtu)
            {
                OrgannizeTcpRtuParams(basicComm, container);
            }
            else if (basicComm.CommunicationType == CommType.RemoteRtu)
            {
                OrgannizeRemoteRtuParams(basicComm, container);
            }
            return container;
        }
    }
}
