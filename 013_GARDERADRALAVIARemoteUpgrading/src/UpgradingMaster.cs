/*
 * Runs a remote firmware upgrade over MQTT for every serial number in the settings, and reports
 * timestamped log lines and per-device status through one progress event. UpgradeDevices parses
 * the firmware package, opens one shared RcMqttClient for all devices, then upgrades up to 50
 * devices in parallel. Each worker repeats Upgrade until it succeeds, the package proves
 * incompatible, the task is cancelled or the retry budget is used up, and then closes that
 * device's connection. Upgrade reads the device version, checks compatibility, negotiates the
 * packet size and resume point, streams the file packet by packet, waits for the reboot and reads
 * the version again. Notifications identify a device by its position in Settings.DeviceSns, and -1
 * marks messages about the whole task.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GARDERA.ZENRIREX.Framework;

namespace GARDERA.DRALAVIA.RemoteUpgrading
{
    public class UpgradingMaster
    {
        /// <summary>
        /// Set only by the constructor; every step reads the device list, retry counts, timeouts
        /// and firmware path from here.
        /// </summary>
        public UpgradingSettings Settings
        {
            get;
            private set;
        }

        public UpgradingMaster(UpgradingSettings upgradingSettings)
        {
            Settings = upgradingSettings;
        }

        /// <summary>
        /// Carries both log lines and device status changes, and is raised from parallel worker
        /// threads, so handlers can be called concurrently.
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> UpgradingProgressChanged;
        /// <summary>
        /// 注意：一次升级任务有且仅触发一次
        /// </summary>
        public event EventHandler Finished;

        /// <summary>
        /// Blocks until every device has finished. Cancellation through the token ends with a
        /// cancel log instead of an exception, while any other error is reported and rethrown;
        /// Finished is raised in the finally block in both cases.
        /// </summary>
        public void UpgradeDevices(CancellationToken token)
        {
            try
            {
                LoggingService.Debug("解析远程升级消息失败！：");
                var firmwareInfo = ObtainFirmwareInfo();
                // Runs at most 50 devices at once; with the token attached, Parallel.ForEach stops
                // starting new devices and throws OperationCanceledException, which the catch
                // below turns into a cancel notice.
                var parallelOption = new ParallelOptions {MaxDegreeOfParallelism = 50, CancellationToken = token};
                // Detaches the handler from a client left by an earlier call, so its status
                // messages are not reported a second time after the field is replaced.
                if (_rcMqttClient!=null)
                {
                    _rcMqttClient.UpgradingStatusChanged -= OnUpgradingStatusChanged;
                }
                // One client serves all devices and every worker uses it through this field; if it
                // fails to open, the error is reported and thrown as UpgradingException before any
                // device starts.
                _rcMqttClient = InitClient(Settings.DeviceSns);
                Parallel.ForEach(Settings.DeviceSns, parallelOption, sn => UpgradeOneDevice(sn, firmwareInfo, token));
            }
            catch (Exception ex)
            {
                if (ex is OperationCanceledException)
                {
                    NotifyProgressInfo("取消升级任务");
                }
                else
                {
                    NotifyError("执行升级任务时出错", ex);
                    throw;
                }
            }
           finally
            {
                NotifyUpgradingTaskFinished();
            }
        }

        /// <summary>
        /// 获取升级包信息
        /// </summary>
        /// <returns></returns>
        private FirmwareInfo ObtainFirmwareInfo()
        {
            return ExecuteAndNotifyError(() =>
            {
                NotifyProgressInfo("解析升级包");
                var info = new FirmwareInfo(Settings.FirmwarePath);
                NotifyProgressInfo($"升级包版本：{info.DestinationVersion}");
                NotifyProgressInfo($"升级包兼容装置版本：{info.CompatibleDeviceVersionsDesc}");
                return info;
            }, -1, "解析升级包内容失败");
        }

        /// <summary>
        /// 升级一台装置
        /// </summary>
        private void UpgradeOneDevice(string sn, FirmwareInfo firmwareInfo, CancellationToken token)
        {
            //获取装置的索引下标
            int deviceIndex = Settings.DeviceSns.IndexOf(sn);
            // The budget counts attempts, not retries: with UpgradingFailedRetryTimes = 2 a device
            // gets 3 attempts.
            int tryTimes = Settings.UpgradingFailedRetryTimes + 1;
            do
            {
                NotifyDeviceStatus(DeviceStatus.Upgrading, deviceIndex);
                var result = Upgrade(sn, firmwareInfo, token);
                if (result == UpgradingResult.Success)
                {
                    NotifyDeviceStatus(DeviceStatus.Success, deviceIndex);
                    CloseClient(sn);
                    return;
                }

                // Cancel covers both cancellation and an incompatible package, and neither is
                // retried.
                if (result == UpgradingResult.Cancel)
                {
                    NotifyDeviceStatus(DeviceStatus.Fail, deviceIndex);
                    CloseClient(sn);
                    return;
                }

                //失败时需要重试的结果则进行重试
                --tryTimes;
                // Only FailWait results use up an attempt; with 3 attempts, the third FailWait
                // brings the count to 0 here and the device is marked failed.
                if (tryTimes <= 0)
                {
                    NotifyProgressInfo("已达到最大升级重试次数", deviceIndex);
                    NotifyDeviceStatus(DeviceStatus.Fail, deviceIndex);
                    CloseClient(sn);
                    return;
                }
                NotifyProgressInfo($"剩余升级重试次数：{tryTimes}", deviceIndex);
                NotifyDeviceStatus(DeviceStatus.WaitRetry, deviceIndex);
                // Passes false so cancellation does not throw: the sleep returns early and the
                // while condition ends the loop, so the device is still marked failed and closed.
                SleepIfNotCancelled(deviceIndex, Settings.UpgradingFailedRetryInterval, token, false);
            } while (!token.IsCancellationRequested);
            // Reached only when cancellation ends the retry loop.
            NotifyDeviceStatus(DeviceStatus.Fail, deviceIndex);
            NotifyProgressInfo("取消升级", deviceIndex);
            CloseClient(sn);
        }

        /// <summary>
        /// 远程升级一台装置
        /// </summary>
        private UpgradingResult Upgrade(string sn, FirmwareInfo firmwareInfo, CancellationToken token)
        {
            // The device's position in Settings.DeviceSns labels every notification; it is -1 if
            // the serial is not in the list, and duplicate serials all map to the first position.
            int deviceIndex = Settings.DeviceSns.IndexOf(sn);
            try
            {
                // 1.初始化通信连接
                NotifyProgressInfo("初始化通信连接", deviceIndex);
                // 2.读取装置的当前软件版本号
                var deviceVersion = FectchDeviceVersion(sn);
                // 2.1.检查当前版本是否与待升级的版本一致
                if (!Settings.ForceUpgrading && IsSameWithFirmwareVersion(firmwareInfo, deviceVersion))
                {
                    NotifyProgressInfo("装置当前版本与升级包版本一致", deviceIndex);
                    return UpgradingResult.Success;
                }
                // Cancellation checks between steps raise OperationCanceledException, which the
                // catch below turns into Cancel.
                token.ThrowIfCancellationRequested();
                // 3.检查升级包中的压缩包是否与当前装置的版本匹配
                NotifyProgressInfo("校验升级包版本是否匹配", deviceIndex);
                // An incompatible device returns Cancel, so UpgradeOneDevice stops without
                // retrying.
                if (!IsDeviceCompatible(deviceVersion, firmwareInfo.CompatibleDeviceVersions))
                {
                    NotifyProgressInfo($"当前升级包与装置（{sn}）的版本不兼容", deviceIndex);
                    return UpgradingResult.Cancel;
                }
                token.ThrowIfCancellationRequested();
                // 4.启动升级，获取升级包数据帧信息（单个数据包字节数、需要从第几个数据包开始传输）
                NotifyProgressInfo("启动升级", deviceIndex);
                // The device answers with the packet size to use and the 1-based packet number to
                // resume from.
                var packInfo = FetchFirmwarePacketInfo(sn, firmwareInfo);
                // 5.传输升级包
                NotifyProgressInfo("传输升级包", deviceIndex);
                // Uses the token overload, which checks for cancellation before each packet and
                // rethrows it unwrapped so it reaches the OperationCanceledException catch.
                SendFirmware(sn, firmwareInfo, packInfo, token);
                // 6.等待装置重启
                NotifyProgressInfo("等待装置重启", deviceIndex);
                // Waits the full RebootTimeout, rounded down to whole seconds, and throws if
                // cancelled.
                SleepIfNotCancelled(deviceIndex, Settings.RebootTimeout, token);
                // 7.再次检查软件版本号，看是否与待升级版本一致
                NotifyProgressInfo("检查装置重启后的版本号", deviceIndex);
                var newVersion = FectchDeviceVersion(sn);
                var success = IsSameWithFirmwareVersion(firmwareInfo, newVersion);
                if (success)
                {
                    NotifyProgressInfo("装置当前版本与升级包版本一致", deviceIndex);
                    return UpgradingResult.Success;
                }
                NotifyProgressInfo("版本号与升级包不相同，升级失败，等待重试", deviceIndex);
                // A version mismatch after the reboot is retried in the same way as a
                // communication error.
                return UpgradingResult.FailWait;
            }
            catch (OperationCanceledException)
            {
                // Reached from the token checks, the token-aware transfer and the reboot wait.
                NotifyProgressInfo("取消升级", deviceIndex);
                return UpgradingResult.Cancel;
            }
            catch (System.Exception)
            {
                // Any other error, including the UpgradingException that the helper calls throw
                // after reporting the cause, leads to a retry.
                NotifyProgressInfo("升级失败，等待重试", deviceIndex);
                // 出现失败后将重试
                return UpgradingResult.FailWait;
            }
        }

        /// <summary>
        /// Handles status messages that the client pushes during an upgrade, and finds the device
        /// index by looking up DeviceClientId in the serial list.
        /// </summary>
        private void OnUpgradingStatusChanged(object sender, UpgradingStatusChangedEventArgs args)
        {
            var client = sender as RcMqttClient;
            if (client == null)
            {
                return;
            }
            int deviceIndex = ObtainDeviceIndex(args.DeviceClientId);
            var log = ParseUpgradingStatus(args.Status);
            NotifyProgressInfo(log, deviceIndex);
        }

        private string ParseUpgradingStatus(UpgradingStatus status)
        {
            return $"状态码：{status.State}，结果码：{status.ResultCode}，附加参数：{status.Appendix}";
        }

        /// <summary>
        /// Shared by all parallel workers and replaced on each UpgradeDevices call.
        /// </summary>
        private RcMqttClient _rcMqttClient;
        private RcMqttClient InitClient(List<string> devSns)
        {
            return ExecuteAndNotifyError(() =>
            {
                ClientSettings cs = new ClientSettings(Settings.CommSettings, false);
                RcMqttClient rcMqttClient = new RcMqttClient(cs, devSns);
                // Subscribes to status messages before the connection is opened.
                rcMqttClient.UpgradingStatusChanged +=OnUpgradingStatusChanged;
                rcMqttClient.Open();
                return rcMqttClient;
            }, -1, "初始化通信服务时出错");       
        }
        /// <summary>
        /// Closes only this serial's connection on the shared client; errors are reported and
        /// swallowed (ignoreError true), so a failed close never changes the device's result.
        /// </summary>
        private void CloseClient(string sn)
        {
            var deviceIndex = -1;
            ExecuteAndNotifyError(() =>
            {
                if (_rcMqttClient != null)
                {
                    deviceIndex = ObtainDeviceIndex(sn);
                    _rcMqttClient.Close(sn);
                }
            }, deviceIndex, "停止通信服务时出错", true);
        }

        /// <summary>
        /// 获取装置的当前软件版本号
        /// </summary>
        string FectchDeviceVersion(string sn)
        {
            int deviceIndex = ObtainDeviceIndex(sn);
            return ExecuteAndNotifyError(() =>
            {
                // The device reports its version as an integer; a timeout that lasts through every
                // retry is thrown and wrapped below.
                var deviceVersion = ObtainDeviceVersion(sn, Settings.TimeoutRetryTimes);
                // Splits the integer into major, two-digit minor and two-digit patch: 10203 gives
                // 10203/10000 = 1, 102 % 100 = 2 and 3, so "v1.02.03".
                var versionStr = $"v{deviceVersion / 10000}.{deviceVersion / 100 % 100:D2}.{deviceVersion % 100:D2}";
                NotifyProgressInfo($"装置当前版本为：{versionStr}", deviceIndex);
                return versionStr;
            }, deviceIndex, "获取装置当前版本失败");
        }

        /// <summary>
        /// 检查版本完全一致
        /// </summary>
        private bool IsSameWithFirmwareVersion(FirmwareInfo firmwareInfo, string version)
        {
            // Invariant, case-insensitive comparison, so "V1.02.03" matches "v1.02.03".
            return string.Equals(firmwareInfo.DestinationVersion, version,
                StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// 检查装置版本是否兼容
        /// </summary>
        private bool IsDeviceCompatible(string deviceVersion, List<string> compatibleVersions)
        {
            // 兼容性版本检查,不区分大小写
            return compatibleVersions.Any(v => v.ToLowerInvariant() == deviceVersion);
        }

        /// <summary>
        /// 启动升级--获取升级包传输信息
        /// </summary>
        private FirmwarePacketInfo FetchFirmwarePacketInfo(string sn, FirmwareInfo firmwareInfo)
        {
            int deviceIndex = ObtainDeviceIndex(sn);
            // A timeout left after all retries, or any other error, is reported for this device
            // and rethrown as UpgradingException.
            return ExecuteAndNotifyError(() =>
            {
                return ObtainFirmwarePacketInfo(sn, firmwareInfo, Settings.TimeoutRetryTimes);
            }, deviceIndex, "启动升级失败，未能获取升级包传输信息");
        }
        /// <summary>
        /// 传输升级包
        /// </summary>
        private void SendFirmware(string sn, FirmwareInfo firmwareInfo, FirmwarePacketInfo packetInfo)
        {
            int deviceIndex=ObtainDeviceIndex(sn);
            // Same transfer as the token overload below, but with no cancellation check between
            // packets, and cancellation is wrapped like any other error.
            ExecuteAndNotifyError(() =>
            {
                var packetTotalCount = (ushort) (firmwareInfo.Size%packetInfo.PacketSize == 0
                        ? firmwareInfo.Size/packetInfo.PacketSize
                        : firmwareInfo.Size/packetInfo.PacketSize + 1);
                var lastPacketSize = (uint) (firmwareInfo.Size%packetInfo.PacketSize == 0
                        ? packetInfo.PacketSize
                        : firmwareInfo.Size%packetInfo.PacketSize);
                using (var fileStream = firmwareInfo.FileInfo.OpenRead())
                {
                    if (packetInfo.StartPacketNum < 1)
                    {
                        throw new DeliverFirmwarePacketsException(
                            $"装置回复无效的断点续传序号：{packetInfo.StartPacketNum}");
                    }
                    if (packetInfo.StartPacketNum > packetTotalCount)
                    {
                        throw new DeliverFirmwarePacketsException(
                            $"装置的断点续传序号{packetInfo.StartPacketNum}大于总帧数{packetTotalCount}");
                    }
                    fileStream.Seek((packetInfo.StartPacketNum - 1)*packetInfo.PacketSize, SeekOrigin.Begin);
                    var dataBuf = new byte[packetInfo.PacketSize];
                    for (var index = packetInfo.StartPacketNum - 1; index < packetTotalCount; index++)
                    {
                        var packetData = new FirmwarePacketData();
                        packetData.PacketTotalCount = packetTotalCount;
                        packetData.PacketNum = (ushort) (index + 1);
                        if (index == packetTotalCount - 1)
                        {
                            packetData.PacketSize = lastPacketSize;
                            dataBuf = new byte[lastPacketSize];
                        }
                        else
                        {
                            packetData.PacketSize = packetInfo.PacketSize;
                            Array.Clear(dataBuf, 0, dataBuf.Length);
                        }
                        fileStream.Read(dataBuf, 0, dataBuf.Length);
                        packetData.PacketsData = dataBuf;
                        DeliverFirmwarePackets(sn, packetData, Settings.TimeoutRetryTimes);
                    }
                }
            }, deviceIndex, "发送升级包失败", false);
        }

        /// <summary>
        /// 传输升级包
        /// </summary>
        private void SendFirmware(string sn, FirmwareInfo firmwareInfo, FirmwarePacketInfo packetInfo,
            CancellationToken token)
        {
            int deviceIndex=ObtainDeviceIndex(sn);
            ExecuteAndNotifyErrorWithToken(() =>
            {
                // Rounds up to whole packets: Size 1000 with PacketSize 256 gives 1000 % 256 =
                // 232, so 3 + 1 = 4 packets; Size 1024 gives exactly 4. The cast to ushort
                // requires the count to stay within 65535. A PacketSize of 0 throws
                // DivideByZeroException, which is wrapped below.
                var packetTotalCount = (ushort) (firmwareInfo.Size%packetInfo.PacketSize == 0
                        ? firmwareInfo.Size/packetInfo.PacketSize
                        : firmwareInfo.Size/packetInfo.PacketSize + 1);
                // The final packet carries the remainder, or a full packet when the size divides
                // evenly: 232 bytes for Size 1000, 256 bytes for Size 1024.
                var lastPacketSize = (uint) (firmwareInfo.Size%packetInfo.PacketSize == 0
                        ? packetInfo.PacketSize
                        : firmwareInfo.Size%packetInfo.PacketSize);
                using (var fileStream = firmwareInfo.FileInfo.OpenRead())
                {
                    // The resume number is 1-based and must lie between 1 and the packet count.
                    if (packetInfo.StartPacketNum < 1)
                    {
                        throw new DeliverFirmwarePacketsException(
                            $"装置回复无效的断点续传序号：{packetInfo.StartPacketNum}");
                    }
                    if (packetInfo.StartPacketNum > packetTotalCount)
                    {
                        throw new DeliverFirmwarePacketsException(
                            $"装置的断点续传序号{packetInfo.StartPacketNum}大于总帧数{packetTotalCount}");
                    }
                    // Skips the packets the device already holds: StartPacketNum 3 with PacketSize
                    // 256 seeks to byte 512.
                    fileStream.Seek((packetInfo.StartPacketNum - 1)*packetInfo.PacketSize, SeekOrigin.Begin);
                    var dataBuf = new byte[packetInfo.PacketSize];
                    // The loop index is 0-based while PacketNum is 1-based, so resuming at 3 sends
                    // packet numbers 3 to packetTotalCount.
                    for (var index = packetInfo.StartPacketNum - 1; index < packetTotalCount; index++)
                    {
                        token.ThrowIfCancellationRequested();
                        var packetData = new FirmwarePacketData();
                        packetData.PacketTotalCount = packetTotalCount;
                        packetData.PacketNum = (ushort) (index + 1);
                        // The last packet gets a fresh buffer of its exact size; earlier packets
                        // reuse one full-size buffer, cleared before each read.
                        if (index == packetTotalCount - 1)
                        {
                            packetData.PacketSize = lastPacketSize;
                            dataBuf = new byte[lastPacketSize];
                        }
                        else
                        {
                            packetData.PacketSize = packetInfo.PacketSize;
                            Array.Clear(dataBuf, 0, dataBuf.Length);
                        }
                        fileStream.Read(dataBuf, 0, dataBuf.Length);
                        packetData.PacketsData = dataBuf;
                        // Each packet is retried on timeout; see DeliverFirmwarePackets for how
                        // the final packet is treated.
                        DeliverFirmwarePackets(sn, packetData, Settings.TimeoutRetryTimes);
                    }
                }
            }, deviceIndex, "发送升级包失败", false);
        }

        private int ObtainDeviceVersion(string sn, int retryTimes = 3)
        {
            int version = 0;
            // The predicate is always true, so if every attempt times out a TimeoutException
            // reaches the caller.
            RetryIfTimeout(() => version = _rcMqttClient.FectchDeviceVersion(sn), () => true, retryTimes);
            return version;
        }

        private FirmwarePacketInfo ObtainFirmwarePacketInfo(string sn, FirmwareInfo firmwareInfo, int retryTimes = 3)
        {
            FirmwarePacketInfo info = null;
            // Only TimeoutException is retried and the predicate is always true, so info is set
            // whenever execution reaches the notice below.
            RetryIfTimeout(() => info = _rcMqttClient.StartUpgrading(sn, (uint) firmwareInfo.Size, firmwareInfo.Crc),
                () => true, retryTimes);
            int deviceIndex=ObtainDeviceIndex(sn);
            
            NotifyProgressInfo($"与装置协商传输升级包单包大小：{info.PacketSize}字节，起始包序号：{info.StartPacketNum}",deviceIndex);
            return info;
        }

        private void DeliverFirmwarePackets(string sn, FirmwarePacketData data, int retryTimes = 3)
        {
            RetryIfTimeout(() =>
            {
                _rcMqttClient.DeliverFirmwarePackets(sn, data);
                int deviceIndex = ObtainDeviceIndex(sn);
                NotifyProgressInfo($"升级包共{data.PacketTotalCount}帧，已传输{data.PacketNum}帧",deviceIndex);
            }, () => data.PacketNum < data.PacketTotalCount, retryTimes);
        }

        private void RetryIfTimeout(Action action, Func<bool> timeoutPredicate, int retryTimes)
        {
            // Calls action up to retryTimes + 1 times (3 gives 4 calls) and retries only on
            // TimeoutException; any other exception propagates at once.
            var tryTimes = retryTimes + 1;
            while (tryTimes > 0)
            {
                try
                {
                    action();
                    break;
                }
                catch (TimeoutException)
                {
                }
                tryTimes--;
            }
            // tryTimes reaches 0 only when every call timed out, because a success breaks out of
            // the loop while tryTimes is still positive.
            if (tryTimes <= 0 && timeoutPredicate())
            {
                throw new TimeoutException();
            }
        }

        private void SleepIfNotCancelled(int sleepMilliSeconds, CancellationToken token, bool throwWhenCancelled = true,
            int loopMilliSeconds = 1000)
        {
            // Sleeps in whole slices by integer division: 2500 ms gives 2 slices of 1000 ms, and
            // anything below 1000 ms does not sleep at all.
            var loopTimes = sleepMilliSeconds/loopMilliSeconds;
            for (var index = loopTimes; index > 0; index--)
            {
                // Cancellation is checked before each slice, so a cancel takes effect within one
                // slice.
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
                Thread.Sleep(loopMilliSeconds);
            }
        }

        /// <summary>
        /// Same slicing as the overload above; deviceIndex is accepted alongside the other
        /// arguments.
        /// </summary>
        private void SleepIfNotCancelled(int deviceIndex,int sleepMilliSeconds, CancellationToken token, bool throwWhenCancelled = true,
            int loopMilliSeconds = 1000)
        {
            var loopTimes = sleepMilliSeconds / loopMilliSeconds;
            for (var index = loopTimes; index > 0; index--)
            {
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
                Thread.Sleep(loopMilliSeconds);
            }
        }

        private int ObtainDeviceIndex(string sn)
        {
            // Returns -1 when the serial is not listed, which then reads as a task-level message.
            return Settings.DeviceSns.IndexOf(sn);
        }

        /// <summary>
        /// Reports the error for the device before acting on it; with ignoreError the error stops
        /// here, otherwise it is rethrown wrapped in UpgradingException with the same message.
        /// </summary>
        private void ExecuteAndNotifyError(Action action, int deviceIndex, string message, bool ignoreError = false)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                NotifyError(message, ex, deviceIndex);
                if (ignoreError)
                {
                    return;
                }
                throw new UpgradingException(message, ex);
            }
        }

        /// <summary>
        /// Differs from ExecuteAndNotifyError only in rethrowing OperationCanceledException
        /// unwrapped, so Upgrade can tell a cancel from a failure; the cancel is still reported
        /// first.
        /// </summary>
        private void ExecuteAndNotifyErrorWithToken(Action action, int deviceIndex, string message, bool ignoreError = false)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                NotifyError(message, ex, deviceIndex);
                if (ignoreError)
                {
                    return;
                }
                if (ex is OperationCanceledException)
                {
                    throw;
                }
                throw new UpgradingException(message, ex);
            }
        }

        /// <summary>
        /// The value-returning form has no ignore option: every error is reported and then wrapped
        /// in UpgradingException.
        /// </summary>
        private T ExecuteAndNotifyError<T>(Func<T> func, int deviceIndex, string message)
        {
            try
            {
                return func();
            }
            catch (Exception ex)
            {
                NotifyError(message, ex, deviceIndex);
                throw new UpgradingException(message, ex);
            }
        }

        private void NotifyError(string message, Exception error, int deviceIndex = -1)
        {
            // Appends the exception's message to the context message, e.g. "发送升级包失败：" followed by
            // the cause.
            NotifyProgressInfo($"{message}：{error.Message}", deviceIndex);
        }

        /// <summary>
        /// deviceIndex defaults to -1, which marks a message about the whole task rather than one
        /// device.
        /// </summary>
        private void NotifyProgressInfo(string info, int deviceIndex = -1)
        {
            var fullLog = BuildLog(info);
            UpgradingProgressChanged?.Invoke(this, new ProgressChangedEventArgs(deviceIndex, fullLog));
        }

        private string BuildLog(string info)
        {
            // Adds a local-time prefix with two-digit year and milliseconds.
            return $"[{DateTime.Now:yy-MM-dd HH:mm:ss.fff}] {info}";
        }

        private void NotifyDeviceStatus(DeviceStatus status, int deviceIndex)
        {
            // Uses the same event as the log lines but passes a DeviceStatus instead of text.
            UpgradingProgressChanged?.Invoke(this, new ProgressChangedEventArgs(deviceIndex, status));
        }

        private void NotifyUpgradingTaskFinished()
        {
            // Called only from the finally block in UpgradeDevices, so it fires exactly once per
            // UpgradeDevices call.
            Finished?.Invoke(this, EventArgs.Empty);
        }
    }
}
