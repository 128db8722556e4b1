using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 串口设置
    /// </summary>
    public class SerialSettings
    {
        public string PortName { get; set; }
        public int Baudrate { get; set; }
        public Parity Parity { get; set; }
        public int DataBits { get; set; }
        public StopBits StopBits { get; set; }

        /// <summary>
        /// 设置数据格式
        /// </summary>
        /// <param name="format">格式字符串，数据位 + 校验 + 停止位，如：8N1 = 8个数据位 无校验 1个停止位</param>
        public void SetDataFormat(string format)
        {
            // Exactly three characters: one data-bit digit, one parity letter, one stop-bit digit,
            // as in "8N1".
            if (format.Length != 3)
            {
                throw new ArgumentException();
            }

            int nDataBits;
            // A single digit, so only 0 to 9 can be parsed here; the value is not checked against
            // what a serial port accepts.
            if (!int.TryParse(format.Substring(0, 1), out nDataBits))
            {
                throw new ArgumentException();
            }
            DataBits = nDataBits;

            // The order must match the Parity enum values (None, Odd, Even, Mark, Space), because
            // the list index is cast to Parity. Only upper-case letters are accepted.
            List<char> lstValidParity = new List<char>() { 'N', 'O', 'E', 'M', 'S' };
            if (!lstValidParity.Contains(format[1]))
            {
                throw new ArgumentException();
            }
            // Example: 'E' has index 2, which gives Parity.Even.
            Parity = (Parity)lstValidParity.IndexOf(format[1]);

            int nStopBits;
            // The digit is cast straight to StopBits, so any value up to OnePointFive passes, 0
            // (None) included. "1.5" cannot be given because only one character is left.
            if (!int.TryParse(format.Substring(2), out nStopBits) || nStopBits > (int)StopBits.OnePointFive)
            {
                throw new ArgumentException();
            }
            StopBits = (StopBits)nStopBits;
        }
    }

    /// <summary>
    /// TCP/IP 以太网设置
    /// </summary>
    public class EthernetSettings
    {
        public string IpAddr { get; set; }
        public int Port { get; set; }
    }

    /// <summary>
    /// RCMQTT之MQTT协议的设置
    /// </summary>
    public class RcMqttSettings
    {
        public string ServerAddress { get; set; }
        public ushort ServerPort { get; set; }

        public string SmartGateClientId { get; set; }
        public string CommDevType { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool SslEnabled { get; set; }

        public int ConnectionTimeout { get; set; }
        public int KeepAlivePeriod { get; set; }

        public byte ChannelIndex { get; set; }
    }

    /// <summary>
    /// 扩展类型 QUALATIA 连接参数
    /// </summary>
    public class QualatiaSettings
    {
        public ushort ServicePort { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string DeviceQualatiaId { get; set; }
    }

    /// <summary>
    /// 监视器的设置
    /// </summary>
    public class SocketBridgeSettings
    {
        /// <summary>
        /// 可能是公网IP地址
        /// </summary>
        public string IpAddr { get; set; }

        /// <summary>
        /// 监视器的TCP监听端口
        /// 用以被转发的数据在外网和内网之间流动
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// 注册码
        /// 用于识别外网设备和监视器的一一对应
        /// 内网设备的连接由配置文件本身完成
        /// 用于数据流动之前的验证
        /// 即外网设备的连接确保使用了正确的注册码 监视器才会转发数据
        /// </summary>
        public string RegistrationCode { get; set; }
    }

    /// <summary>
    /// 与通信设备连接所需的设置
    /// </summary>
    public class CommunicationSettings
    {
        /// <summary>
        /// 连接类型
        /// </summary>
        public CommType CommunicationType { get; set; }

        /// <summary>
        /// 如果CommunicationType为Serial，则需要此设置
        /// 序列信息，包括 端口名 波特率 数据格式
        /// </summary>
        public SerialSettings SerialConfig { get; set; }

        /// <summary>
        /// 如果CommunicationType为Ethernet，则需要此设置
        /// 以太网信息，包括 IP地址 端口号
        /// </summary>
        public EthernetSettings EthernetConfig { get; set; }

        /// <summary>
        /// 如果CommunicationType为EthernetMQTT，则需要此设置
        /// </summary>
        public RcMqttSettings RcMqttConfig { get; set; }

        /// <summary>
        /// 如果CommunicationType为SGCCPROT，则需要此设置
        /// </summary>
        public QualatiaSettings QualatiaConfig { get; set; }

        /// <summary>
        /// 设置与监视器的SocketBridgeChannel的连接
        /// </summary>
        public SocketBridgeSettings SocketBridgeConfig { get; set; }

        /// <summary>
        /// 设备标识，如果是ICCID-Mqtt通道的设备就用ICCID-Mqtt通道的标识之外还要添加自己的标识
        /// </summary>
        public object DeviceId { get; set; }

        /// <summary>
        /// 读取数据最长等待时间(毫秒)
        /// </summary>
        public int ReadTimeout { get; set; }

        /// <summary>
        /// 写入数据最长等待时间(毫秒)
        /// </summary>
        public int WriteTimeout { get; set; }

        /// <summary>
        /// Modbus帧之间的间隔(毫秒)
        /// </summary>
        public int ModbusFrameInterval { get; set; }

        /// <summary>
        /// 附加消息。可用于记录额外信息。
        /// </summary>
        public object AdditionalInfo { get; set; }

        /// <summary>
        /// 数据终端设备数据准备好的标识位
        /// </summary>
        public bool DtrOn { set; get; }

        /// <summary>
        /// 数据终端设备请求发送标识位
        /// </summary>
        public bool RtsOn { set; get; }

        /// <summary>
        /// 串口数据编码方式 
        /// </summary>
        public int SerialEncoding { set; get; }
        /// <summary>
        /// ParameterConnectionChannel是否需要ACL协议提供访问控制功能（默认为false）
        /// </summary>
        public bool DevAclEnable { get; set; }
    }
}
