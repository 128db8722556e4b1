/*
 * Writes register parameters to many devices at once and reports every step through events. The
 * constructor expands the download setting into one transport setting per device and looks up the
 * device model whose register table supplies parameter names. Download runs Write for each setting
 * in parallel. Write calls WriteSingle, which starts the communication service, builds a Modbus
 * RTU master over the device's client, writes each parameter through WriteWithMethod with retries
 * and stops the service. Write then turns WriteSingle's numeric result into a final status.
 * Status, detail text and log lines are keyed by the device's position in the setting list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GARDERA.ZENRIREX.Modbus;
using GARDERA.ZENRIREX.Modbus.Common.Exception;
using Newtonsoft.Json;
using GARDERA.ZENRIREX.Modbus.Base;

namespace GARDERA.DRALAVIA.BatchMultyDownload
{
    public class BatchMultyDownloadMaster
    {
        /// <summary>
        /// One transport setting per device. Its order defines the device index used in every
        /// progress event, and the parallel writers read it concurrently; this class never modifies
        /// it after construction.
        /// </summary>
        readonly List<TransportMasterSetting> _batchConfigses;
        readonly BatchMultyCommSetting _commSetting;
        readonly DeviceModel _deviceModel;

        public BatchMultyDownloadMaster(BatchMultyDownloadSetting setting, BatchMultyCommSetting commSetting)
        {
            this._batchConfigses = setting.GenerateCommSetting(commSetting);
            this._commSetting = commSetting;
            // This model's register table is used only to turn start addresses into display names.
            // GetModel exposes the same lookup statically.
            _deviceModel = DeviceModelFactory.GetInstance().GetModel(setting.DeviceModelName);
        }

        /// <summary>
        /// 获取设备型号
        /// </summary>
        /// <param name="deviceModelName"></param>
        /// <returns></returns>
        public static DeviceModel GetModel(string deviceModelName)
        {
            return DeviceModelFactory.GetInstance().GetModel(deviceModelName);
        }

        /// <summary>
        /// 遥控升级
        /// </summary>
        public void Download(CancellationToken token)
        {
            // Set on any exception, including cancellation, and passed to Finished in the finally
            // block, so Finished fires once per Download call whatever the outcome.
            bool hasError = false;
            try
            {
                // MaxDegreeOfParallelism caps how many devices are written at the same time. The
                // token lets Parallel.ForEach stop starting new devices once cancellation is
                // requested.
                ParallelOptions options = new ParallelOptions()
                {
                    MaxDegreeOfParallelism = _commSetting.MaxDegreeOfParallelism,
                    CancellationToken = token
                };
                // Each body call runs on a worker thread, so every notify event in this class can
                // be raised concurrently from several threads.
                Parallel.ForEach(this._batchConfigses, options, config => this.Write(config, token));
            }
            catch (Exception ex)
            {
                // Cancellation, wrapped or not, is only logged and swallowed; other errors are
                // logged and rethrown. Either way Finished reports an error.
                hasError = true;
                //处理异常信息，并抛出合适的错误类型
                if (ex is AggregateException)
                {
                    // Exceptions thrown by Write bodies arrive wrapped in AggregateException, and
                    // only the first inner exception decides what is logged and rethrown.
                    Exception innerException = ex.InnerException;
                    if (innerException is OperationCanceledException)
                    {
                        //取消传输
                        NotifyLogServiceInvoked($"{"取消下载任务"}", "INFO");
                    }
                    else if (innerException is BatchMultyDownloadException)
                    {
                        if (innerException is CommServiceException)
                        {
                            NotifyLogServiceInvoked($"{"通信错误: "}{ex}", "ERROR");
                        }
                        else
                        {
                            NotifyLogServiceInvoked($"{"其他错误: "}{ex}", "ERROR");
                        }

                        // The inner exception is rethrown instead of the aggregate, so callers see
                        // the per-device error type.
                        throw innerException;
                    }
                    else
                    {
                        NotifyLogServiceInvoked($"{"执行升级任务时出错 :"}{ex}", "ERROR");
                        throw innerException;
                    }
                }
                else if (ex is OperationCanceledException)
                {
                    //取消传输
                    NotifyLogServiceInvoked($"{"取消下载任务"}", "INFO");
                }
                else
                {
                    NotifyLogServiceInvoked($"{"执行升级任务时出错 :"}{ex}", "ERROR");
                    throw;
                }
            }
            finally
            {
                // The third argument of RunWorkerCompletedEventArgs is its Cancelled flag, so
                // subscribers read hasError from Cancelled, not from Error.
                NotifyDownloadFinished(hasError);
            }
        }

        /// <summary>
        /// 执行单个设备的遥控升级
        /// </summary>
        /// <param name="config"></param>
        private void Write(TransportMasterSetting config, CancellationToken token)
        {
            // A null entry is skipped without sending any status event.
            if (config == null)
            {
                return;
            }

            List<ulong> serialNumbers = this._batchConfigses.Select(o => o.SerialNumber).ToList();
            // The index is found by serial number, so if two settings share a serial number, both
            // report under the first one's index.
            int deviceIndex = serialNumbers.IndexOf(config.SerialNumber);


            // write
            string errMsg = "";
            var ret = WriteSingle(config, token, out errMsg);
            // 0 maps to Success and 2 to Cancel. For 1, no final status is sent here and the last
            // status from WriteSingle stays. Any other code, such as 3 for a failed parameter or
            // -2 for an unexpected error, reports Fail with errMsg as the detail.
            if (ret == 0)
            {
                NotifyDownloadStatusInfo(deviceIndex, DownloadStatus.Success);
                NotifyDeviceDetailInfo(deviceIndex, "下载成功");
            }
            else if (ret == 2)
            {
                NotifyDownloadStatusInfo(deviceIndex, DownloadStatus.Cancel);
                NotifyDeviceDetailInfo(deviceIndex, "用户取消下载");
            }
            else if (ret != 1)
            {
                NotifyDownloadStatusInfo(deviceIndex, DownloadStatus.Fail);
                NotifyDeviceDetailInfo(deviceIndex, errMsg);
                
            }
        }

        //用于执行单个设备的写入
        //返回值：0- 全部下载成功；3- 有参数下载失败；2- 主动取消下载；-2 - 其他异常
        private int WriteSingle(TransportMasterSetting config, CancellationToken token, out string errMsg)
        {
            errMsg = "";
            // Start runs first on this service; if it throws, no register is written.
            Rc350MqttCommService commService =new Rc350MqttCommService(config.CommClient);

            // Initialise
            List<ulong> serialNumbers = this._batchConfigses.Select(o => o.SerialNumber).ToList();
            int deviceIndex = serialNumbers.IndexOf(config.SerialNumber);

            //每次循环都检查是否取消任务
            if (token.IsCancellationRequested)
            {
                // This check sits before the try, so an early cancel skips both Start and the Stop
                // in the finally block.
                return 2;
            }

            NotifyLogServiceInvoked(config.SerialNumber, $@"SN:{config.SerialNumber}开始下载...", "INFO");
            try
            {
                NotifyDeviceDetailInfo(deviceIndex, "开始与远程服务器通信...");
                NotifyDownloadStatusInfo(deviceIndex, DownloadStatus.Idle);
                // A Start failure arrives here as CommServiceException. The catch below reports
                // Fail and rethrows it, so it reaches Download instead of becoming a return code.
                ExecuteAndNotifyCommError(commService.Start, config.SerialNumber, "初始化通信失败,无法连接远程服务器");
                NotifyLogServiceInvoked(config.SerialNumber, "与远程服务器通信成功", "INFO");
                // The master sends RTU frames through the same client the service has just
                // started.
                IModbusMaster master = ModbusSerialMaster.CreateRtu(config.CommClient);
                // This adds the delegate that PackageTransferred holds right now, not the event
                // itself. Handlers attached to PackageTransferred after this point are therefore
                // never called for this device.
                master.Transport.PacketsTransferred += PackageTransferred;
                // The second handler tags each packet message with the serial number and sends it
                // to the log event.
                master.Transport.PacketsTransferred += (s, a) =>
                {
                    NotifyPackageMsgToLog(config.SerialNumber, a.PacketMessage);
                };

                //升级
                NotifyDeviceDetailInfo(deviceIndex, "开始参数写入");
                NotifyDownloadStatusInfo(deviceIndex, DownloadStatus.Downloading);
                {
                    List<string> toDownload = new List<string>();
                    // An empty name stands for an address missing from the model. This list only
                    // feeds the log line below.
                    config.RegisterParams.ForEach(param =>
                    {
                        ModbusRegister reg = this._deviceModel.Registers.FirstOrDefault(o => o.Address == param.StartAddress);
                        toDownload.Add(reg != null ? reg.Name : "");
                    });
                    NotifyLogServiceInvoked(config.SerialNumber, $@"待写入的参数：[{string.Join(",",toDownload)}]", "INFO");
                    // The lambda captures these flags. A return inside it ends only the current
                    // parameter, so the flags are what make the remaining parameters skip.
                    bool paramError = false;//任何一个参数下载出问题，则退出
                    bool canceled = false;
                    string commErrMsg = "";
                    config.RegisterParams.ForEach(param =>
                    {
                        if (paramError)
                        {
                            return;
                        }

                        if (token.IsCancellationRequested)
                        {
                            canceled = true;
                            return;
                        }
                        // The counter starts one above the configured retry count, drops after
                        // each failed attempt and gives up once negative. With
                        // SingleParamMaxRetryNum = 2 it starts at 3, and failures take it to 2, 1,
                        // 0 and -1, so the fourth failed attempt ends the parameter.
                        int retryNum = this._commSetting.SingleParamMaxRetryNum + 1;
                        while (true)
                        {
                            ModbusRegister reg = this._deviceModel.Registers.FirstOrDefault(o => o.Address == param.StartAddress);
                            NotifyDeviceDetailInfo(deviceIndex, $"下载：{reg.Name}");
                            NotifyDownloadStatusInfo(deviceIndex, DownloadStatus.Downloading);
                            // commErrMsg is overwritten on every attempt, so after the loop it
                            // holds the message of the last failure.
                            int ret = this.WriteWithMethod(master, param, config.CommId, config.SerialNumber, out commErrMsg);

                            if (ret == 0)
                            {
                                return;
                            }

                            retryNum--;

                            // Code 2 means the register type has no write method, which no retry
                            // can change.
                            if (ret == 2)
                            {
                                //写参数出错，重试没有意义
                                paramError = true;
                                return;
                            }

                            // Checked right after a failure, so a cancel does not sit through
                            // another retry wait.
                            if (token.IsCancellationRequested)
                            {
                                canceled = true;
                                return;
                            }

                            if (retryNum < 0)
                            {
                                NotifyDownloadStatusInfo(deviceIndex, DownloadStatus.Fail);
                                NotifyDeviceDetailInfo(deviceIndex, "已达到最大下载重试次数");
                                NotifyLogServiceInvoked(config.SerialNumber, $"已达到最大升级重试次数{commErrMsg}", "INFO");
                                paramError = true;
                                return;
                            }

                            //重试之前查看是否取消
                            NotifyDownloadStatusInfo(deviceIndex, DownloadStatus.WaitRetry);
                            NotifyDeviceDetailInfo(deviceIndex, string.Format("下载失败，等待重试"));

                            // Waits in one-second slices and returns early on cancel without
                            // throwing. The next pass then writes again, and the cancel is noticed
                            // after that attempt fails or at the next parameter.
                            this.SleepIfNotCancelled(_commSetting.IntervalAfterParamFailed, token, false);
                        }
                    });
                    if (paramError)
                    {
                        errMsg = commErrMsg;
                        // Write reports 3 as Fail, using errMsg as the detail; all later
                        // parameters were skipped.
                        return 3;
                    }

                    if (canceled)
                    {
                        return 2;
                    }

                    // Every parameter was either written or skipped as empty.
                    return 0;
                }
            }
            catch (Exception ex)
            {
                //处理错误
                NotifyDownloadStatusInfo(deviceIndex, DownloadStatus.Fail);
                NotifyDeviceDetailInfo(deviceIndex, $"下载失败");
                
                // Communication and download exceptions are rethrown after the status update so
                // Download can log them and end the parallel run. Any other exception is logged
                // and turned into -2.
                if (ex is CommServiceException)
                {
                    NotifyDeviceDetailInfo(deviceIndex, $"通信失败");
                    throw;
                }
                else if (ex is BatchMultyDownloadException)
                {
                    NotifyDeviceDetailInfo(deviceIndex, ex.Message);
                    throw;
                }
                else
                {
                    NotifyLogServiceInvoked(config.SerialNumber, $"{ex.Message}", "ERROR");
                    return -2;
                }
            }
            finally
            {
                NotifyLogServiceInvoked(config.SerialNumber, "下载结束", "INFO");
                // Stop runs on every exit from the try, including returns and rethrows. A Stop
                // failure becomes a CommServiceException thrown from this finally block.
                ExecuteAndNotifyCommError(commService.Stop, config.SerialNumber, "关闭远程服务器连接异常！");
            }
        }

        private int WriteWithMethod(IModbusMaster master, RegisterParam param, byte id, ulong sn, out string errMsg)
        {
            errMsg = "";
            ModbusRegister reg = this._deviceModel.Registers.FirstOrDefault(o => o.Address == param.StartAddress);
            try
            {
                // Missing or empty data counts as success, so the parameter is neither written nor
                // retried.
                if (param.Data == null || param.Data.Length == 0)
                {
                    NotifyLogServiceInvoked(sn, $"{reg.Name}: is empty, skip!", "INFO");
                    return 0;
                }

                // All three supported types go through the same WriteMultipleRegisters call.
                // RegisterType must match these upper-case names exactly, because Equals is
                // case-sensitive.
                if (param.RegisterType.Equals("NUMERIC"))
                {
                    master.WriteMultipleRegisters(id, param.StartAddress, param.Data);
                }
                else if (param.RegisterType.Equals("STRING"))
                {
                    //设置为相应数值
                    master.WriteMultipleRegisters(id, param.StartAddress, param.Data);
                }
                else if (param.RegisterType.Equals("FLOAT"))
                {
                    //设置为相应数值
                    master.WriteMultipleRegisters(id, param.StartAddress, param.Data);
                }
                else
                {
                    errMsg=string.Format("支持包错误！参数没有对应的写方法：{0}",param.RegisterType);
                    NotifyLogServiceInvoked(sn, errMsg, "INFO");
                    return 2; //参数类型错误
                }

                return 0;
            }
            catch (Exception)
            {
                // Any exception from the write returns 1, which WriteSingle treats as retryable.
                errMsg = string.Format("{0} 写入失败", reg.Name);
                return 1;
            }
        }

        /// <summary>
        /// 按刷新时间间隔分段休眠，每段之前检查是否已取消
        /// </summary>
        /// <param name="sleepMilliSeconds">休眠毫秒数</param>
        /// <param name="token">取消令牌</param>
        /// <param name="throwWhenCancelled">当令牌被取消时是否抛出异常</param>
        /// <param name="loopIntervalMilliSeconds">刷新时间间隔，默认1000毫秒</param>
        private void SleepIfNotCancelled(int sleepMilliSeconds, CancellationToken token, bool throwWhenCancelled = true, int loopIntervalMilliSeconds = 1000)
        {
            // Integer division drops the remainder. 2500 ms with the default 1000 ms slice gives 2
            // slices and 2000 ms of sleep, and anything under 1000 ms gives no sleep at all.
            int loopNum = sleepMilliSeconds / loopIntervalMilliSeconds;
            for (int i = loopNum; i > 0; i--)
            {
                // Cancellation is checked before each slice, so a cancel is noticed within one
                // slice at most.
                if (throwWhenCancelled)
                {
                    token.ThrowIfCancellationRequested();
                }
                else
                {
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }
                }
                Thread.Sleep(loopIntervalMilliSeconds);
            }
        }

        /// <summary>
        /// Runs the action and logs any exception. Unless ignoreError is set, it then throws a
        /// BatchMultyDownloadException carrying message, with the original as inner exception.
        /// </summary>
        private void ExecuteAndNotifyError(Action action, ulong serialNumber, string message, bool ignoreError = false)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                NotifyLogServiceInvoked($@"设备异常，序列号为：{serialNumber}: {ex}", "ERROR");
                if (ignoreError)
                {
                    return;
                }
                throw new BatchMultyDownloadException(message, ex);
            }
        }

        /// <summary>
        /// Layers on ExecuteAndNotifyError: the BatchMultyDownloadException thrown there is logged
        /// a second time and rethrown as CommServiceException with the same message.
        /// </summary>
        private void ExecuteAndNotifyCommError(Action action, ulong serialNumber, string message, bool ignoreError = false)
        {
            try
            {
                ExecuteAndNotifyError(action, serialNumber, message, ignoreError);
            }
            catch (BatchMultyDownloadException ex)
            {
                NotifyLogServiceInvoked($@"设备异常，序列号为：{serialNumber}: {ex}", "ERROR");
                if (ignoreError)
                {
                    return;
                }
                throw new CommServiceException(message, ex);
            }
            catch (MqttServiceException ex)
            {
                NotifyLogServiceInvoked($@"设备异常，序列号为：{serialNumber}: {ex}", "ERROR");
                if (ignoreError)
                {
                    return;
                }

                // Builds a three-level chain: the outer message, then the Mqtt exception's
                // message, then a fixed initialisation-failure message with no inner exception.
                throw new CommServiceException(message,
                    new CommServiceException(ex.Message, new CommServiceException("初始化服务器通信失败！", null)));
            }
        }

        #region 进度信息汇报

        /// <summary>
        /// ProgressPercentage carries the device index and UserState the detail string.
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> DeviceDetailsChanged;
        /// <summary>
        /// ProgressPercentage carries the device index and UserState the DownloadStatus value.
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> DownloadProgressChanged;        
        /// <summary>
        /// Raised directly by each device's RTU transport; see WriteSingle for when handlers must
        /// be attached.
        /// </summary>
        public event EventHandler<GARDERA.ZENRIREX.Modbus.Src.IO.ModbusTransportPacketEventArg> PackageTransferred;
        public event EventHandler<RunWorkerCompletedEventArgs> Finished;
        /// <summary>
        /// Receives a type such as INFO or ERROR plus a line stamped with local time to the
        /// millisecond.
        /// </summary>
        public event EventHandler<DownloadLogEventArgs> LogServiceHandler;

        private void NotifyDownloadStatusInfo(int index, DownloadStatus status)
        {
            DownloadProgressChanged?.Invoke(this, new ProgressChangedEventArgs(index, status));
        }

        private void NotifyDeviceDetailInfo(int index, string msg)
        {
            DeviceDetailsChanged?.Invoke(this, new ProgressChangedEventArgs(index, msg));
        }

        /// <summary>
        /// 将消息通过事件传递出去
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="type"></param>
        private void NotifyLogServiceInvoked(string msg, string type = "INFO")
        {
            // The stamp uses local time in yy-MM-dd HH:mm:ss.fff form.
            string send = $"[{DateTime.Now:yy-MM-dd HH:mm:ss.fff}] {msg}";
            LogServiceHandler?.Invoke(this, new DownloadLogEventArgs(type, send));
        }

        private void NotifyLogServiceInvoked(ulong sn, string msg, string type = "INFO")
        {
            // Uses the same stamp with the serial number prefixed, for per-device lines.
            string send = $"[{DateTime.Now:yy-MM-dd HH:mm:ss.fff}] SN :{sn}- {msg}";
            LogServiceHandler?.Invoke(this, new DownloadLogEventArgs(type, send));
        }

        private void NotifyDownloadFinished(bool state)
        {
            Finished?.Invoke(this, new RunWorkerCompletedEventArgs(null, null, state));
        }

        private void NotifyPackageMsgToLog(ulong sn, string msg)
        {
            // Packet messages are always logged as INFO.
            string type = "INFO";
            string newMsg = $@"[{DateTime.Now:yy-MM-dd HH:mm:ss.fff}]-sn: {sn}-msg:{msg}";
            LogServiceHandler?.Invoke(this, new DownloadLogEventArgs(type, newMsg));
        }

        #endregion
    }
}
