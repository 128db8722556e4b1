/*
 * Dialog view model for going online with a device: it loads the supported device models, picks
 * the last used model if it is still supported and otherwise the first, and sets up the
 * communication parameters for that model. Confirm checks the view's parameters for the chosen
 * communication type, stores the settings in AppConfig, logs the attempt, starts the connection
 * and shows a cancellable progress shade. Cancel closes the dialog with a false result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig.Properties;
using GARDERA.ZENRIREX.Framework.Presentation;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 联机界面VM
    /// </summary>
    public class ConnectViewModel : DialogBaseViewModel
    {
        #region Fields

        private readonly ConnectView _view;
        /// <summary>
        /// Written directly by LoadDeviceInfo; only the Device setter calls
        /// ChangeProtocolWithDevice.
        /// </summary>
        private string _device;

        /// <summary>
        /// 支持设备集合
        /// </summary>
        public List<string> DeviceCollection
        {
            get;
            set;
        }

        /// <summary>
        /// 当前设备
        /// </summary>
        public string Device
        {
            get
            {
                return _device;
            }
            set
            {
                if (_device != value)
                {
                    _device = value;
                    // Keeps the protocol in step with the chosen model when a user picks another
                    // device.
                    if (CommData != null)
                    {
                        CommData.ChangeProtocolWithDevice(_device);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 通信参数VM
        /// </summary>
        public CommDataViewModel CommData
        {
            get;
            private set;
        }

        /// <summary>
        /// 通信参数集合
        /// </summary>
        public CommunicationSettings CommParam
        {
            get
            {
                // Built fresh from CommData each time it is read.
                return CommData.GetCommParam();
            }
        }

        /// <summary>
        /// 取消进度条token
        /// </summary>
        public CancellationTokenSource Cancellation
        {
            get;
            private set;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="view"></param>
        public ConnectViewModel(ConnectView view)
        {
            _view = view;
            CommData = new CommDataViewModel();
            LoadDeviceInfo();
        }
        /// <summary>
        /// 加载设备信息
        /// </summary>
        private void LoadDeviceInfo()
        {
            // If no business instance is returned, DeviceCollection keeps its earlier value and no
            // protocol is set up.
            var business = BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>();
            if (business != null)
            {
                //UX已知设备加载空白
                DeviceCollection = business.GetSupportDeviceModels();
                if (DeviceCollection.Count == 0)
                {
                    // An empty model list throws from the constructor, so the dialog cannot be
                    // built.
                    throw new Exception(Resources.Prompt_NoDevice);
                }
                else if (DeviceCollection.Count > 0)
                {
                    var lastDeviceModel = AppConfig.DeviceModel;
                    // Example: with last model "A" and supported models ["B","A"], "A" is chosen;
                    // if the last model is empty or no longer listed, "B" is chosen.
                    if (!string.IsNullOrEmpty(lastDeviceModel.Model) && DeviceCollection.Contains(lastDeviceModel.Model))
                    {
                        _device = lastDeviceModel.Model;
                    }
                    else
                    {
                        _device = DeviceCollection[0];
                    }
                    // Sets the protocol here, as the setter is bypassed above.
                    CommData.InitialProtocol(_device, string.Empty);
                }
            }
        }

        /// <summary>
        /// 检查配置是否合法
        /// </summary>
        /// <returns></returns>
        private bool CheckValide()
        {
            CommType commType = CommData.CommEnum;
            switch (commType)
            {
                case CommType.ModbusTcp:
                    return !_view.CheckNetParamValidate();
                case CommType.TcpRtu:
                case CommType.Dlt645TcpRtu:
                    {
                        // The dlt645 protocol on the 1380 terminal link has its own parameter check.
                        if (CommData.Protocol.ProtocolType.ToLowerInvariant() == "dlt645")
                        {
                            return !_view.Check1380Param645Validate();
                        }
                        return !_view.Check1380ParamValidate();
                    }
                case CommType.RemoteRtu:
                case CommType.Dlt645RemoteRtu:
                case CommType.Cloud:
                    return !_view.CheckRcMqttParamValidate();
                case CommType.QualatiaRtu:
                    return !_view.CheckQualatiaParamValidate();
                case CommType.SocketBridgeModbusTcp:
                    return !_view.CheckSocketBridgeModbusTcpParamValidate();
                case CommType.SocketBridgeRtu:
                    return !_view.CheckSocketBridgeRtuParamValidate();
                case CommType.RcMqtt350Modbus:
                    return !_view.CheckRc350MqttTransValidate();
                case CommType.PqMqttModbusTcp:
                    return !_view.CheckPqMqttTransValidate();
                default:
                    return !_view.CheckSerialParamValidate();
            }
        }

        /// <summary>
        /// 校验网关状态
        /// </summary>
        /// <param name="gatewayDescription"></param>
        /// <returns></returns>
        public Boolean VerifyGateway(String gatewayDescription)
        {
            // Hands the view the token from the latest Confirm so gateway checks can be cancelled
            // along with the progress shade.
            return _view.VerifyGateway(gatewayDescription, Cancellation);
        }

        #region Overrides

        protected override void Confirm(object o)
        {
            // Moving focus to the button lets a text box whose binding updates on lost focus push
            // its value before the check.
            _view.ConfirmBtn.Focus();
            if (!CheckValide())
            {
                return;
            }
            // Checked after parameter validation, so an empty communication-type list shows its
            // own prompt.
            if (CommData.CommTypeCollection.Count <= 0)
            {
                PromptService.ShowMessageBox(Resources.Prompt_Info, Resources.Connect_NullCommType, MessageBoxButton.OK, MessageImage.Information);
                return;
            }

            //记录参数
            AppConfig.CommSettings = CommParam;
            AppConfig.DeviceModel.Model = Device;
            Cancellation = new CancellationTokenSource();
            // One timestamp is shared by the debug log and the communication log, so both entries
            // match.
            var date = DateTime.Now;
            var message = String.Format(Resources.Log_Connecting, Device);
            LogMangerService.WriteDebugLog(date, message);
            CommLogFileManager.Write($"[{date.ToString(Resources.Format_DateTime)}] {message}");
            OnlineConfigService.Connect(this);
            // The dialog stays open behind the shade, and the shade gets the same token that was
            // created above.
            _view.ShowShade(true, Resources.Connect_ing, Cancellation);
        }

        protected override void Cancel(object o)
        {
            _view.DialogResult = false;
            _view.Close();
        }

        /// <summary>
        /// Re-runs the full validation each time the command system asks whether Confirm can
        /// execute.
        /// </summary>
        protected override bool CanConfirmExcute(object o)
        {
            return CheckValide();
        }

        #endregion
    }
}
