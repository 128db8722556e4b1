using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Net.Sockets;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.ZENRIREX.Modbus;

namespace GARDERA.DRALAVIA.DLT645Config {
    /// <summary>
    /// 遵循DLT 645通讯规约的通讯服务接口，以实现与仪表的通讯
    /// </summary>
    public interface IDLT645CommService {
        /// <summary>
        /// 事件成员，当链路活动表现为异常时报告
        /// </summary>
        event EventHandler<CommLinkEventArgs> LinkEventOccurred;

        /// <summary>
        /// 当传输实例发送数据包时触发事件
        /// </summary>
        event EventHandler PacketsSent;
        /// <summary>
        /// 当传输实例接收数据包时触发事件
        /// </summary>
        event EventHandler PacketsReceived;

        /// <summary>
        /// 获取或设置需要通讯的设备的表号地址
        /// </summary>
        ulong DeviceId { get; set; }

        /// <summary>
        /// 返回在使用中的通讯链接
        /// </summary>
        object GetCommTransport();

        /// <summary>
        /// 配置串口传输端口
        /// </summary>
        void ConfigTransport(SerialPort serialPort);

        /// <summary>
        /// 配置TCPClient
        /// </summary>
        void ConfigTransport(TcpClient tcpClient);

        /// <summary>
        /// 配置MQTT
        /// </summary>
        void ConfigTransport(RcMqttClient rcMqttClient);

        /// <summary>
        /// This event reports traffic in both directions, alongside the separate PacketsSent and
        /// PacketsReceived events.
        /// </summary>
        event EventHandler<PacketsTransferredEventArgs> PacketsTransferred;

        /// <summary>
        /// 读取设备型号并返回
        /// </summary>
        /// <param name="token">继续或终止任务</param>
        /// <returns>设备型号</returns>
        string ReadDeviceModel(CancellationToken token);
        /// <summary>
        /// 读取协议版本并返回
        /// </summary>
        /// <returns>读取的协议版本编号</returns>
        string ReadProtocolVersion(CancellationToken token);
        /// <summary>
        /// 读取软件版本并返回
        /// </summary>
        /// <returns>读取的版本编号</returns>
        string ReadSoftwareVersion(CancellationToken token);

        /// <summary>
        /// 读取设备数据
        /// </summary>
        void ReadDeviceData(IList<DataParam> groupConfigs, CancellationToken token, Int32 interval);

        /// <summary>
        /// 写设备数据
        /// </summary>
        void WriteDeviceData(IList<DataParam> groupConfigs, CancellationToken token, Int32 interval);

        /// <summary>
        /// 执行简单控制
        /// </summary>
        void ExecuteCommand(String commandId);

        /// <summary>
        /// 根据新参数 执行简单控制
        /// </summary>
        void ExecuteCommand(String commandId, IList<DataParam> groupConfigs, CancellationToken token, Int32 interval);

        /// <summary>
        /// 广播校时
        /// </summary>
        void BroadcastTiming(DateTime time);

        /// <summary>
        /// 广播冻结
        /// </summary>
        void BroadcastFreezing(Byte month, Byte day, Byte hour, Byte minute);

        /// <summary>
        /// 读取表号，并返回
        /// </summary>
        /// <returns>表号</returns>
        String ReadCommAddress();

        /// <summary>
        /// 写表号
        /// </summary>
        /// <param name="newAddress">新表号</param>
        void WriteCommAddress(UInt64 newAddress);

        /// <summary>
        /// 当用户修改了载波模式时，设备上任务的通讯连接需要改变时调用此方法
        /// </summary>
        void NotifyIntervalChange(Int32 interval);
    }
}
