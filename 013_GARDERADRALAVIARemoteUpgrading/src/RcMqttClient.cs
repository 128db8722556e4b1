/*
 * Wraps an MQTT service so that a central controller upgrade can be driven for a set of devices. A
 * client is built from settings and a list of device serial numbers. Open starts the service for
 * all of them, and Close releases them one serial at a time until the last one stops the service.
 * Each request method publishes one message to a device and then blocks until the service returns
 * the reply type it expects from that device. Every operation runs through one wrapper that turns
 * MQTT library exceptions into MqttServiceException, while status reports pushed by devices are
 * raised as UpgradingStatusChanged events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.RemoteUpgrading.Properties;
using uPLibrary.Networking.M2Mqtt.Exceptions;

namespace GARDERA.DRALAVIA.RemoteUpgrading
{
    /// <summary>
    /// MQTT 客户端，集中控制器升级使用。
    /// </summary>
    public class RcMqttClient
    {
        /// <summary>
        /// Serial numbers still served by this client. The whole list is handed to Start, and Close
        /// shrinks it until it is empty.
        /// </summary>
        private List<string> _devicesSn;
        private readonly RcMqttService _service;
        /// <summary>
        /// Returns the service's own settings object, so changes made through it, ReadTimeout or
        /// WriteTimeout act on the running service directly.
        /// </summary>
        public ClientSettings Settings
        {
            get { return _service.Settings; }
        }

        /// <summary>
        /// 获取或设置一个值，该值确定在启动读取消息并引发超时异常之前等待从发送方接收数据的毫秒数。
        /// </summary>
        /// <returns>
        /// 在因缺少消息而引发超时异常之前等待消息的毫秒数。
        /// </returns>
        public int ReadTimeout
        {
            get { return _service.Settings.ReceiveTimeout; }
            set { _service.Settings.ReceiveTimeout = value; }
        }

        /// <summary>
        /// 获取或设置一个值，该值确定在启动写入操作并引发超时异常之前等待发送方发送消息的毫秒数。
        /// </summary>
        /// <returns>
        /// 在因消息无法写入而引发超时异常之前等待写入操作完成的毫秒数。
        /// </returns>
        public int WriteTimeout
        {
            get { return _service.Settings.PublishTimeout; }
            set { _service.Settings.PublishTimeout = value; }
        }

        /// <summary>
        /// The null check only matters while the constructor is still running, since _service is
        /// readonly and assigned there.
        /// </summary>
        public bool IsOpen
        {
            get { return _service != null && _service.HasStarted; }
        }

        public RcMqttClient(ClientSettings settings, List<string> deviceSns)
        {
            _service = new RcMqttService(settings);
            // A copy, so Close removes devices from this client only and the task's list (whose
            // order gives the devices' rows) stays whole.
            _devicesSn = new List<string>(deviceSns);
        }

        public void Open()
        {
            // The handler is attached before Start, so status reports that arrive while the
            // service is starting are not missed.
            RunWithErrorHandler(() =>
                {
                    _service.MessageReceived += OnMessageReceived;
                    _service.Start(_devicesSn);
                }, HandleError);
        }

        /// <summary>
        /// Like Open, but the caller can abandon the start. It blocks until either the token is
        /// cancelled or the start finishes, whichever comes first.
        /// </summary>
        public void Open(CancellationToken token)
        {
            RunWithErrorHandler(() =>
            {
                ManualResetEvent timeoutEvent = null;
                try
                {
                    timeoutEvent = new ManualResetEvent(false);
                    // Cancellation and completion both release the same wait. Both callbacks check
                    // for null because the finally block clears the captured variable after the
                    // wait, so a late callback skips Set.
                    token.Register(() =>
                        {
                            if (timeoutEvent != null)
                            {
                                timeoutEvent.Set();
                            }
                        });
                    Exception error = null;
                    _service.MessageReceived += OnMessageReceived;
                    var executor = new TaskExecutor(this);
                    // The completion callback keeps any error from Start so it can be rethrown on
                    // this thread after the wait.
                    executor.BeginExecute(() => { _service.Start(_devicesSn); }, (sender, args) =>
                        {
                            error = args.Error;
                            if (timeoutEvent != null)
                            {
                                timeoutEvent.Set();
                            }
                        });
                    timeoutEvent.WaitOne();
                    // Cancellation wins even if the start also finished. Otherwise a service that
                    // did not report HasStarted raises the start's error, or
                    // OperationCanceledException if there was none.
                    token.ThrowIfCancellationRequested();
                    if (!IsOpen)
                    {
                        if (error != null)
                        {
                            throw error;
                        }
                        throw new OperationCanceledException();
                    }
                }
                finally
                {
                    if (timeoutEvent != null)
                    {
                        timeoutEvent.Close();
                        timeoutEvent = null;
                    }
                }
            }, HandleError);
        }

        /// <summary>
        /// Releases one device. For an unknown serial, Remove changes nothing, and if other devices
        /// remain, that serial is still unsubscribed.
        /// </summary>
        public void Close(string sn)
        {
            RunWithErrorHandler(() =>
                {
                    _devicesSn.Remove(sn);
                    // Only the last device stops the service. Detaching the handler first means a
                    // later Open on the same client does not subscribe it twice.
                    if (_devicesSn.Count > 0)
                    {
                        _service.Unsubscribe(sn);
                    }
                    else
                    {
                        _service.MessageReceived -= OnMessageReceived;
                        _service.Stop();
                    }
                }, HandleError);
        }

        /// <summary>
        /// Returns 0 when the device's report has no entry whose Type is 0. Failures surface as
        /// exceptions, not as 0.
        /// </summary>
        public int FectchDeviceVersion(string deviceClientId)
        {
            int version = 0;
            RunWithErrorHandler(() =>
                {
                    _service.Pubish(deviceClientId, new FectchDeviceVersionMessage());
                    var response = _service.Receive<ReportDeviceVersionMessage>(deviceClientId);
                    // For example, a report holding entries (Type 1, Version 5) and (Type 0,
                    // Version 12) yields 12.
                    var deviceInfo = response.VersionInfos.FirstOrDefault(v => v.Type == 0);
                    if (deviceInfo != null)
                    {
                        version = deviceInfo.Version;
                    }
                }, HandleError);

            return version;
        }
        /// <summary>
        /// Sends the firmware size and CRC, then reads back the packet size and starting packet
        /// number the device reports in its reply.
        /// </summary>
        public FirmwarePacketInfo StartUpgrading(string deviceClientId, uint firmwareSize, uint firmwareCrc)
        {
            FirmwarePacketInfo info = null;
            RunWithErrorHandler(() =>
                {
                    _service.Pubish(deviceClientId, new StartUpgradingMessage(firmwareSize, firmwareCrc));
                    var response = _service.Receive<ReportFirmwarePacketInfoMessage>(deviceClientId);
                    info = new FirmwarePacketInfo(response.PacketSize, response.StartPacketNum);
                }, HandleError);
            return info;
        }

        public void DeliverFirmwarePackets(string deviceClientId, FirmwarePacketData data)
        {
            RunWithErrorHandler(() =>
                {
                    _service.Pubish(deviceClientId, new DeliverFirmwarePacketMessage(data));
                    var ack = _service.Receive<DeviceFirmwarePacketAckMessage>(deviceClientId);
                    // The device must echo both the total packet count and this packet's number.
                    // For example, sending packet 7 of 20 and getting back 6 of 20 throws. That
                    // exception is not an MQTT type, so HandleError passes it through unchanged.
                    if (ack.TotalPacketCount != data.PacketTotalCount || ack.ReceivedPacketNum != data.PacketNum)
                    {
                        throw new DeliverFirmwarePacketsException(string.Format("写入固件包失败，分段序号：{0}。",
                            data.PacketNum));
                    }
                }, HandleError);
        }

        public void DiscardInBuffer()
        {
            RunWithErrorHandler(() => _service.DiscardReceivedInBuffer(), HandleError);
        }

        /// <summary>
        /// Every public operation goes through here, so callers only ever see what errorHandler
        /// returns.
        /// </summary>
        private void RunWithErrorHandler(Action action, Func<Exception, Exception> errorHandler)
        {
            try
            {
                action.Invoke();
            }
            catch (Exception error)
            {
                throw errorHandler.Invoke(error);
            }
        }

        /// <summary>
        /// Maps MQTT library failures to MqttServiceException with a localized message and keeps
        /// the original as the inner exception. Any other exception is returned as is.
        /// </summary>
        private Exception HandleError(Exception error)
        {
            if (error is MqttClientException)
            {
                return new MqttServiceException(Resources.Mqtt_ClientError, error);
            }
            if (error is MqttCommunicationException)
            {
                return new MqttServiceException(CombineInnerExceptionMessage(Resources.Mqtt_CommunicateWithServerError, error), error);
            }
            if (error is MqttConnectionException)
            {
                return new MqttServiceException(CombineInnerExceptionMessage(Resources.Mqtt_ConnectServerError, error), error);
            }
            if (error is MqttTimeoutException)
            {
                return new MqttServiceException(Resources.Mqtt_ServerResponseTimeout, error);
            }
            // Codes 1 to 5 follow the MQTT 3.1.1 CONNACK return codes. Any other code is formatted
            // into the generic connection-refused message.
            if (error is ConnectMqttServerException)
            {
                byte errorCode = ((ConnectMqttServerException)error).ErrorCode;
                switch (errorCode)
                {
                    case 1:
                        return new MqttServiceException(Resources.Mqtt_UnsupportableProtocolVersion, error);
                    case 2:
                        return new MqttServiceException(Resources.Mqtt_InvalidClientId, error);
                    case 3:
                        return new MqttServiceException(Resources.Mqtt_ServiceUnavailable, error);
                    case 4:
                        return new MqttServiceException(Resources.Mqtt_InvalidUserNameOrPassword, error);
                    case 5:
                        return new MqttServiceException(Resources.Mqtt_Unauthorized, error);
                    default:
                        return new MqttServiceException(string.Format(Resources.Mqtt_ConnAckError, errorCode), error);
                }
            }
            return error;
        }

        /// <summary>
        /// Appends the inner exception's message after a full-width comma, giving "prefix，inner
        /// message", or returns the prefix alone when the inner message is missing or blank.
        /// </summary>
        private string CombineInnerExceptionMessage(string messagePrefix, Exception ex)
        {
            if (ex.InnerException != null && !string.IsNullOrWhiteSpace(ex.InnerException.Message))
            {
                return string.Format(messagePrefix + "，{0}", ex.InnerException.Message);
            }
            return messagePrefix;
        }

        #region 处理接收到的消息

        public event EventHandler<UpgradingStatusChangedEventArgs> UpgradingStatusChanged;

        /// <summary>
        /// Every other message type is ignored here, because request replies are read through
        /// Receive instead.
        /// </summary>
        private void OnMessageReceived(object sender, MessageReceivedEventArgs args)
        {
            if (!(args.Message is ReportUpgradingStatusMessage))
            {
                return;
            }
            // Copying the event to a local means the null check and the call see the same delegate
            // even if a subscriber leaves in between.
            EventHandler<UpgradingStatusChangedEventArgs> handler = this.UpgradingStatusChanged;
            if (handler != null)
            {
                var message = (ReportUpgradingStatusMessage)args.Message;
                UpgradingStatus status = new UpgradingStatus(message.State, message.ResultCode, message.Appendix);
                handler(this, new UpgradingStatusChangedEventArgs(args.DeviceClientId, status));
            }
        }

        #endregion
    }

    /// <summary>
    /// One entry of a device's version report. FectchDeviceVersion reads the Version of the entry
    /// whose Type is 0.
    /// </summary>
    public class DeviceVersionInfo
    {
        /// <summary>
        /// 获取或设置设备类型。
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 获取或设置设备版本号。
        /// </summary>
        public int Version { get; set; }
    }

    /// <summary>
    /// Immutable snapshot of a status report, copied field for field from
    /// ReportUpgradingStatusMessage.
    /// </summary>
    public class UpgradingStatus
    {
        public byte State { get; private set; }

        public int ResultCode { get; private set; }

        public int Appendix { get; private set; }

        public UpgradingStatus(byte state, int code, int appendix)
        {
            State = state;
            ResultCode = code;
            Appendix = appendix;
        }
    }
}
