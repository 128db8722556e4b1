/*
 * Sets the clock of devices on a serial Modbus RTU line by writing four time registers, either as
 * a broadcast or to one device address. BuildCommunicationSettings prepares the link settings that
 * the caller places in a TimeBroadcastingParam. BeginBroadcast and BeginTiming then hand the work
 * to a TaskExecutor, whose task first checks that no connected device holds the same serial port.
 * The task then opens a fresh communication service, writes the registers and stops the service
 * even on failure. Completion is reported through BroadcastCompleted or TimingCompleted, as passed
 * to the executor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.ComponentModel;

using GARDERA.ZENRIREX.Modbus;

using GARDERA.DRALAVIA.EasyConfig.Properties;


namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 对时广播服务
    /// </summary>
    public class TimeBroadcastingService
    {
        /// <summary>
        /// 任务执行器
        /// </summary>
        private readonly TaskExecutor _taskExecutor;

        /// <summary>
        /// 广播完成事件
        /// </summary>
        public event EventHandler<AsyncCompletedEventArgs> BroadcastCompleted;

        /// <summary>
        /// 对时完成事件
        /// </summary>
        public event EventHandler<AsyncCompletedEventArgs> TimingCompleted;

        /// <summary>
        /// 初始化<see cref="TimeBroadcastingService"/>类的新实例
        /// </summary>
        public TimeBroadcastingService()
        {
            // The executor is created once, receives this instance, and is shared by both
            // operations.
            _taskExecutor = new TaskExecutor(this);
        }

        /// <summary>
        /// 构造广播通讯参数
        /// </summary>
        /// <param name="portName">串口名</param>
        /// <param name="baudrate">串口波特率</param>
        /// <param name="validation">校验</param>
        /// <returns></returns>
        public CommunicationSettings BuildCommunicationSettings(string portName, int baudrate, string validation)
        {
            // For broadcast the device id is 0, the Modbus broadcast address; timeouts come from
            // the application's communication settings.
            CommunicationSettings communicationSettings = new CommunicationSettings();
            communicationSettings.CommunicationType = CommType.ModbusRtu;
            communicationSettings.SerialConfig = new SerialSettings();
            communicationSettings.SerialConfig.PortName = portName;
            communicationSettings.SerialConfig.Baudrate = baudrate;
            communicationSettings.SerialConfig.SetDataFormat(validation);
            communicationSettings.DeviceId = (byte)0;
            communicationSettings.ReadTimeout = AppConfig.CommSettings.ReadTimeout;
            communicationSettings.WriteTimeout = AppConfig.CommSettings.WriteTimeout;

            return communicationSettings;
        }

        /// <summary>
        /// 构造对时通讯参数
        /// </summary>
        /// <param name="portName">串口名</param>
        /// <param name="baudrate">串口波特率</param>
        /// <param name="validation">校验</param>
        /// <param name="devId">设备Id</param>
        /// <returns></returns>
        public CommunicationSettings BuildCommunicationSettings(string portName, int baudrate, string validation, string devId)
        {
            CommunicationSettings communicationSettings = new CommunicationSettings();
            communicationSettings.CommunicationType = CommType.ModbusRtu;
            communicationSettings.SerialConfig = new SerialSettings();
            communicationSettings.SerialConfig.PortName = portName;
            communicationSettings.SerialConfig.Baudrate = baudrate;
            communicationSettings.SerialConfig.SetDataFormat(validation);
            // Convert.ToByte throws on non-numeric text or on values over 255, so a bad id fails
            // here before any task starts; a null string gives 0, the broadcast address.
            communicationSettings.DeviceId = Convert.ToByte(devId);
            communicationSettings.ReadTimeout = AppConfig.CommSettings.ReadTimeout;
            communicationSettings.WriteTimeout = AppConfig.CommSettings.WriteTimeout;

            return communicationSettings;
        }

        /// <summary>
        /// 开始对时广播
        /// </summary>
        /// <param name="param"></param>
        public void BeginBroadcast(TimeBroadcastingParam param)
        {
            // The caller's cultures are captured here and reapplied on the worker, so the resource
            // text of a thrown exception, such as the occupied-port message, uses the caller's
            // language.
            CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
            CultureInfo currentUiCulture = Thread.CurrentThread.CurrentUICulture;

            // The value of BroadcastCompleted is read at this call, so handlers attached
            // afterwards are not passed to the executor for this run.
            _taskExecutor.BeginExecute(() =>
            {
                Thread.CurrentThread.CurrentCulture = currentCulture;
                Thread.CurrentThread.CurrentUICulture = currentUiCulture;

                ValidateCommLink(param.CommSettings);
                Broadcast(param);
            }, BroadcastCompleted);
        }

        /// <summary>
        /// Same flow as BeginBroadcast, but writes to the single device id in the settings and
        /// reports through TimingCompleted.
        /// </summary>
        public void BeginTiming(TimeBroadcastingParam param)
        {
            CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
            CultureInfo currentUiCulture = Thread.CurrentThread.CurrentUICulture;

            _taskExecutor.BeginExecute(() =>
            {
                Thread.CurrentThread.CurrentCulture = currentCulture;
                Thread.CurrentThread.CurrentUICulture = currentUiCulture;

                ValidateCommLink(param.CommSettings);
                Timing(param);
            }, TimingCompleted);
        }

        #region 内部实现

        /// <summary>
        /// 检查通讯参数是否与其他建立连接的连接参数冲突
        /// </summary>
        /// <param name="settings">通讯参数</param>
        private void ValidateCommLink(CommunicationSettings settings)
        {
            // Only a connected device found for these settings that is itself on Modbus RTU is
            // checked; devices on other link types never block the port.
            ConnectedDevice connectedDevice = OnlineConfigService.GetConnectedDeviceByCommPara(settings);

            if (connectedDevice != null
                && connectedDevice.OnlineDevice.Device.DevCommService.CommunicationType == CommType.ModbusRtu)
            {
                // The cast holds because the link type was checked as ModbusRtu just above; only
                // the port name is compared, not the baud rate or data format.
                SerialSettings serialSettings = ((SerialCommService)connectedDevice.OnlineDevice.Device.DevCommService).Settings;
                if (serialSettings.PortName == settings.SerialConfig.PortName)
                {
                    // 指定的串口已被其他被访问中的设备占用
                    throw new DevCommException(string.Format(Resources.Exception_SerialPortIsOccupied, settings.SerialConfig.PortName, connectedDevice.OnlineDevice.ModelInfo.Model));
                }
            }
        }

        /// <summary>
        /// 广播时间
        /// </summary>
        /// <param name="param">对时参数</param>
        private void Broadcast(TimeBroadcastingParam param)
        {
            // A new service is built per run, separate from any connected device's service, which
            // is why the port conflict check runs before this.
            var commService = CommService.BuildCommService(param.CommSettings, "");

            try
            {
                commService.Start(2000);

                WriteTimeRegister((ModbusService)commService.RegCommService, param);

            }
            finally
            {
                // Stop runs in finally, so the service is stopped even when Start or the write
                // throws; the exception still reaches the executor.
                commService.Stop();
            }
        }

        private void Timing(TimeBroadcastingParam param)
        {
            var commService = CommService.BuildCommService(param.CommSettings, "");

            try
            {
                commService.Start(2000);

                WriteSingleTimeRegister((ModbusService)commService.RegCommService, param);

            }
            finally
            {
                commService.Stop();
            }
        }

        /// <summary>
        /// 写对时寄存器
        /// </summary>
        /// <param name="service"></param>
        /// <param name="param"></param>
        private void WriteTimeRegister(ModbusService service, TimeBroadcastingParam param)
        {
            var bufferReg = BuildTimeRegister(param);
            // Under Modbus no device answers a broadcast, so the broadcast write is used here
            // instead of the normal addressed write.
            service.BroadcastWriteMultipleRegisters(bufferReg.StartAddress, bufferReg.Data.ToArray());
        }

        private void WriteSingleTimeRegister(ModbusService service, TimeBroadcastingParam param)
        {
            var bufferReg = BuildTimeRegister(param);
            // The same four registers are written with a normal addressed request to the device id
            // in the settings.
            service.WriteMultipleRegisters(bufferReg.StartAddress, bufferReg.Data.ToArray());
        }

        /// <summary>
        /// 构造对时寄存器
        /// </summary>
        /// <param name="param">对时参数</param>
        /// <returns>ModbusReg</returns>
        private ModbusReg BuildTimeRegister(TimeBroadcastingParam param)
        {
            var modbusReg = new ModbusReg();
            modbusReg.StartAddress = param.TimeRegStartAddr;
            // Each register packs two fields, high byte first: years since 2000 with month, day
            // with hour, and minute with second. Twenty-three years past 2000 with month 5 gives
            // 23*256+5 = 5893. Only years 2000 to 2255 fit the high byte.
            var bufferRegVal0 = (ushort)(((param.Time.Year-2000)*256) + param.Time.Month);
            var bufferRegVal1 = (ushort)((param.Time.Day * 256) + param.Time.Hour);
            var bufferRegVal2 = (ushort)((param.Time.Minute*256) + param.Time.Second);
            // The fourth register carries the milliseconds (0–999) as a plain value, so four
            // consecutive registers from TimeRegStartAddr are written.
            modbusReg.Data.AddRange(new []
                                        {
                                            bufferRegVal0,
                                            bufferRegVal1,
                                            bufferRegVal2,
                                            (ushort)param.Time.Millisecond
                                        });

            return modbusReg;
        }

        #endregion
    }
}
