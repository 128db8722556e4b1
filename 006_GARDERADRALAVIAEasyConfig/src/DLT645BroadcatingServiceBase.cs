/*
 * Base for DLT645 broadcast operations. A caller builds CommunicationSettings for a serial or TCP
 * link with a BuildCommunicationSettings overload, puts them in a parameter object and calls
 * BeginBroadcast. The TaskExecutor then runs a delegate that restores the caller's culture, checks
 * the serial port against devices already connected, and calls the subclass's Broadcast. The
 * outcome is reported through the BroadcastCompleted event, which is handed to the executor
 * together with the delegate.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using System;
    using System.ComponentModel;
    using System.Threading;

    /// <summary>
    /// 广播命令
    /// </summary>
    public abstract class DLT645BroadcatingServiceBase<T> where T : BroadcastingParamBase
    {
        /// <summary>
        /// 广播任务执行器
        /// </summary>
        private readonly TaskExecutor _taskExecutor;

        /// <summary>
        /// 广播完成事件
        /// </summary>
        public event EventHandler<AsyncCompletedEventArgs> BroadcastCompleted;

        #region constructor

        /// <summary>
        /// 构造函数
        /// </summary>
        protected DLT645BroadcatingServiceBase()
        {
            // One executor is created per service instance and given this service; every
            // BeginBroadcast call is routed through it.
            _taskExecutor = new TaskExecutor(this);
        }

        #endregion

        #region private methods

        /// <summary>
        /// 广播命令
        /// </summary>
        /// <param name="param">广播参数</param>
        protected abstract void Broadcast(T param);
        #endregion

        /// <summary>
        /// 生成通讯参数
        /// </summary>
        /// <param name="portName">串口号</param>
        /// <param name="baudrate">波特率</param>
        /// <param name="validation">校验方式</param>
        /// <returns>通讯参数</returns>
        public CommunicationSettings BuildCommunicationSettings(string portName, int baudrate, string validation)
        {
            CommunicationSettings commsetting = new CommunicationSettings();
            commsetting.CommunicationType = CommType.Dlt645Rtu;
            commsetting.SerialConfig = new SerialSettings();
            commsetting.SerialConfig.PortName = portName;
            commsetting.SerialConfig.Baudrate = baudrate;
            // The validation string goes unchanged to SerialSettings.SetDataFormat, which decides
            // how it is interpreted.
            commsetting.SerialConfig.SetDataFormat(validation);
            // Both overloads set the same fixed DeviceId, so serial and TCP settings built here
            // address the device identically.
            commsetting.DeviceId = 999999999999ul;
            // Timeouts are read from the application-wide AppConfig.CommSettings each time
            // settings are built.
            commsetting.ReadTimeout = AppConfig.CommSettings.ReadTimeout;
            commsetting.WriteTimeout = AppConfig.CommSettings.WriteTimeout;

            return commsetting;
        }

        /// <summary>
        /// 生成通讯参数
        /// </summary>
        /// <param name="ip">ip地址</param>
        /// <param name="port">端口</param>
        /// <returns>通讯参数</returns>
        public CommunicationSettings BuildCommunicationSettings(string ip, int port)
        {
            CommunicationSettings commsetting = new CommunicationSettings();
            commsetting.CommunicationType = CommType.Dlt645TcpRtu;
            commsetting.EthernetConfig = new EthernetSettings();
            commsetting.EthernetConfig.IpAddr = ip;
            commsetting.EthernetConfig.Port = port;
            commsetting.DeviceId = 999999999999ul;
            commsetting.ReadTimeout = AppConfig.CommSettings.ReadTimeout;
            commsetting.WriteTimeout = AppConfig.CommSettings.WriteTimeout;

            return commsetting;
        }

        /// <summary>
        /// 开始广播
        /// </summary>
        /// <param name="param">广播参数</param>
        public void BeginBroadcast(T param)
        {
            // The culture is captured on the calling thread and reapplied inside the delegate, so
            // formatting and resource lookups during the broadcast, such as the port-occupied
            // message, follow the caller's culture even when the executor runs the delegate on
            // another thread.
            var oldculture = Thread.CurrentThread.CurrentCulture;
            var oldUiCulture = Thread.CurrentThread.CurrentUICulture;

            _taskExecutor.BeginExecute(() =>
            {
                Thread.CurrentThread.CurrentCulture = oldculture;
                Thread.CurrentThread.CurrentUICulture = oldUiCulture;

                // The link check comes first: if it throws DevCommException, Broadcast is never
                // reached.
                ValidateCommLink(param.CommSettings);

                Broadcast(param);
            }, BroadcastCompleted);
        }

        /// <summary>
        /// 检验链路的完整性
        /// </summary>
        /// <param name="settings">通讯设置</param>
        private void ValidateCommLink(CommunicationSettings settings)
        {
            ConnectedDevice connectedDevice = OnlineConfigService.GetConnectedDeviceByCommPara(settings);
            if (connectedDevice != null)
            {
                // Only a connected device on a serial DLT645 link is compared; devices on other
                // link types do not block the broadcast.
                if (connectedDevice.OnlineDevice.Device.DevCommService.CommunicationType == CommType.Dlt645Rtu)
                {
                    SerialSettings serialSettings = ((SerialCommService)connectedDevice.OnlineDevice.Device.DevCommService).Settings;
                    // A clash is detected by port name alone, and the message names the port and
                    // the connected device's model.
                    if (serialSettings.PortName == settings.SerialConfig.PortName)
                    {
                        throw new DevCommException(
                            string.Format(Properties.Resources.Exception_SerialPortIsOccupied,
                                                    settings.SerialConfig.PortName,
                                                    connectedDevice.OnlineDevice.ModelInfo.Model));
                    }
                }
            }
        }
    }
}
