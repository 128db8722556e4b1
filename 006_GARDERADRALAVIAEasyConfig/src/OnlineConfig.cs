/*
 * Opens a connection to a device and keeps it as the current connected device until Disconnect
 * runs. Connecting builds and starts a comm service and optionally checks the gateway.
 * ConnectInternal then reads device info, checks the model, loads the matching support package,
 * logs in a session and records a package reference. Disconnect undoes these steps in reverse
 * order. An expired session closes secondary windows through the main window and disconnects
 * through OnlineConfigService.
 */
using System;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig.Properties;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class OnlineConfig
    {
        /// <summary>
        /// Null before a successful connect and after Disconnect, and Disconnect needs it set.
        /// </summary>
        public ConnectedDevice Device
        {
            get; private set;
        }

        public void Connect(CommunicationSettings settings, string deviceModel, int timeout = 2000)
        {
            CommService commService = CommService.BuildCommService(settings, "");

            try
            {
                commService.Start(timeout);
                ConnectInternal(commService, deviceModel, CancellationToken.None);
            }
            catch (Exception)
            {
                // Any failure after the service was built stops that service before the original
                // exception is rethrown.
                commService.Stop();

                throw;
            }
        }

        public void Connect(CommunicationSettings settings, Predicate<string> isGatewayValid, string deviceModel, ProtocolInfo protocol, CancellationToken token)
        {
            CommService commService = CommService.BuildCommService(settings, protocol.ProtocolType);

            try
            {
                commService.Start(token);

                token.ThrowIfCancellationRequested();

                //拓扑发现，验证网关
                VerifyGateway(commService, isGatewayValid);

                token.ThrowIfCancellationRequested();

                ConnectInternal(commService, deviceModel, token);

                // If cancellation arrives after connecting has completed, Disconnect undoes the
                // login, the device connection and the package reference before the cancel is
                // reported.
                if (token.IsCancellationRequested)
                {
                    Disconnect();

                    throw new OperationCanceledException();
                }
            }
            catch (Exception)
            {
                commService.Stop();

                // When the token was cancelled, the caller sees OperationCanceledException instead
                // of whatever failure occurred.
                token.ThrowIfCancellationRequested();

                throw;
            }
        }

        private void VerifyGateway(CommService commService, Predicate<string> isValid)
        {
            // Only RcMqtt services are checked, and only when a predicate is given. A rejected
            // gateway is reported as a cancellation.
            if (commService is RcMqttCommService && isValid != null)
            {
                string gatewayDescription = ((RcMqttCommService)commService).ObtainGatewayDescription();
                if (!isValid(gatewayDescription))
                {
                    throw new OperationCanceledException();
                }
            }
        }

        private void ConnectInternal(CommService commService, string deviceModel, CancellationToken token)
        {
            //获取终端默认信息：型号、支持规约、版本号、版本日期
            ISupportPackageManagementBusiness supportPackageBusiness = BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>();
            var devDefaultOptions = supportPackageBusiness.QueryDevDefaultOptionsInfo(deviceModel);
            var devModel = new DeviceModel(devDefaultOptions);

            //读取终端信息：名称、序列号、版本号、版本日期
            DeviceInfo devInfo = new DeviceInfo();
            DeviceInfoQuerior devInfoQuerior = DeviceInfoQuerior.BuildQuerior(commService);
            devInfoQuerior.ObtainDeviceInfo(devModel, devInfo, token);

            //检查设备型号与配置软件中指定型号是否一致
            if (!AdvancedConfigManager.DevTypeMatchConfig.DevTypeMatches(deviceModel, devModel.Model))
            {
                //抛出：设备型号不匹配
                throw new DevCommException(String.Format(Resources.Exception_DeviceTypeNotMatch, deviceModel));
            }
            // Once the type check passes, the model read from the device is replaced by the
            // configured model name, so the later package and serial-number lookups use that name.
            devModel.Model = deviceModel;

            //装载支持规约包并创建终端关联规约对象
            var supportPackageId = supportPackageBusiness.LoadCompatibleSupportPackage(devModel.Model, devModel.Protocol, devModel.ProtocolVersion);

            //加载序列号定义信息并获取序列号
            var serialNumreInfo = supportPackageBusiness.QuerySerialNumberRegInfo(devModel.Model, devModel.Protocol, devModel.ProtocolVersion);
            // Without serial-number register info, the serial-number read is skipped.
            if (serialNumreInfo != null)
            {
                //获取设备序列号
                devInfoQuerior.ObtianDeviceSerialNumber(supportPackageId, serialNumreInfo, devInfo);
            }

            //型号信息
            DeviceModelInfo deviceModelInfo = new DeviceModelInfo(devModel, supportPackageId);

            //构造会话对象
            devInfo.DevSessionManager = SessionManager.BuildSessionManager(commService, deviceModelInfo);
            // OnSessionExpired closes the dialogs and disconnects when this session expires.
            devInfo.DevSessionManager.SessionExpired += OnSessionExpired;
            devInfo.DevSessionManager.LogIn();

            //会话保持定时器处理：有发送（不管是否能够收到回复）就重置
            commService.Sent += (object sender, EventArgs args) => { devInfo.DevSessionManager.ResetTimer(); };

            // Device is set only after login has succeeded, so a failure at any earlier step
            // leaves the previous value in place.
            Device = new ConnectedDevice(deviceModelInfo, devInfo);

            //添加支持包引用以便标识
            supportPackageBusiness.AddPackageReference(supportPackageId);
        }

        public void Disconnect()
        {
            // Logs out first, while the session and the channel still exist, and only then
            // disconnects the device.
            Device.OnlineDevice.Device.DevSessionManager.LogOut();

            Device.Disconnect();

            //移除支持包引用
            BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>().RemovePackageReference(Device.OnlineDevice.ModelInfo.SupportPackageId);

            //销毁对象
            Device = null;

            //显式触发垃圾回收
            GC.Collect();
        }

        /// <summary>
        /// The window and message-box work is handed to ThreadTransform.Invoke with the main window
        /// as its target.
        /// </summary>
        private void OnSessionExpired(object sender, EventArgs args)
        {
            //断开会话
            ThreadTransform.Invoke(GARDERA.ZENRIREX.Framework.Presentation.WorkbenchSingleton.MainWindow, () =>
            {
                //关闭全部对话框
                foreach (System.Windows.Window window in System.Windows.Application.Current.Windows)
                {
                    // Every window except the main window is closed before the message is shown.
                    if (!window.Equals(GARDERA.ZENRIREX.Framework.Presentation.WorkbenchSingleton.MainWindow))
                    {
                        window.Close();
                    }
                }

                PromptService.ShowMessageBox(GARDERA.ZENRIREX.Framework.Presentation.WorkbenchSingleton.MainWindow, Resources.Prompt, Resources.SessionExpired, System.Windows.MessageBoxButton.OK, MessageImage.Information);

                //断开连接
                OnlineConfigService.Disconnect();
            }, true);
        }
    }
}
