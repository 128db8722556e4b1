namespace GARDERA.DRALAVIA.EasyConfig
{
    using System.ComponentModel;
    using System.Windows.Threading;
    using System.Windows.Controls;
    using System.Windows;

    /// <summary>
    /// ConnectView.xaml 的交互逻辑
    /// </summary>
    public partial class ConnectView
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectView"/> class.
        /// </summary>
        public ConnectView()
        {
            // The window is owned by the main window, so it stays in front of it and closes with
            // it.
            this.InitializeComponent();

            this.Owner = GARDERA.ZENRIREX.Framework.Presentation.WorkbenchSingleton.MainWindow;
            this.DataContext = new ConnectViewModel(this);
        }

        #endregion

        #region Overrides of Window

        /// <summary>
        /// Handles the <see cref="E:SourceInitialized" /> event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnSourceInitialized(System.EventArgs e)
        {
            // Changing the title-bar icon needs the native window handle, which first exists once
            // the source is initialized.
            WindowHelper.SetWindowIconVisibility(this, false);
            base.OnSourceInitialized(e);
        }

        #endregion

        /// <summary>
        /// Called when [connect completed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="arg">The <see cref="AsyncCompletedEventArgs" /> instance containing the event data.</param>
        public void OnConnectCompleted(object sender, AsyncCompletedEventArgs arg)
        {
            // Runs through ThreadTransform.Invoke because it touches controls. CloseShade
            // collapses Shade before the callback runs. This order matters: Window_Closing refuses
            // to close while Shade is visible, so an earlier Close would be cancelled.
            ThreadTransform.Invoke(this, () => this.CloseShade(() =>
            {
                // A cancelled outcome does nothing in either branch. The window stays open and no
                // message is shown.
                if (arg.Error == null)
                {
                    if (!arg.Cancelled)
                    {
                        this.Close();
                    }
                }
                else
                {
                    if (!arg.Cancelled)
                    {
                        PromptService.ShowMessageBox(
                            this,
                            GARDERA.DRALAVIA.EasyConfig.Properties.Resources.Prompt_Info,
                            arg.Error.Message,
                            MessageBoxButton.OK,
                            MessageImage.Information);
                    }
                }
            }), true);
        }

        /// <summary>
        /// Shows the shade.
        /// </summary>
        /// <param name="isShow">if set to <c>true</c> [is show].</param>
        /// <param name="msg">The MSG.</param>
        /// <param name="source">The source.</param>
        public void ShowShade(bool isShow, string msg = "", System.Threading.CancellationTokenSource source = null)
        {
            // Hiding passes no follow-up action to PromptService, unlike CloseShade.
            if (isShow)
            {
                this.Shade.Visibility = Visibility.Visible;
                PromptService.ShowShade(this, msg, source);
            }
            else
            {
                this.Shade.Visibility = Visibility.Collapsed;
                PromptService.CloseShade(null);
            }
        }

        /// <summary>
        /// Closes the shade.
        /// </summary>
        /// <param name="actionAfterClosed">The action after closed.</param>
        private void CloseShade(System.Action actionAfterClosed)
        {
            this.Shade.Visibility = Visibility.Collapsed;
            PromptService.CloseShade(actionAfterClosed);
        }

        /// <summary>
        /// Checks the net param validate.
        /// </summary>
        /// <returns>
        /// True: invalid, false: valid.
        /// </returns>
        public bool CheckNetParamValidate()
        {
            // Every Check* method returns true for invalid input. A missing field counts as
            // invalid, just like a field in error.
            bool result = false;

            if (this.NetIp != null && this.NetPort != null && this.NetDeviceId != null)
            {
                result = this.NetIp.IsError || this.NetPort.IsError || this.NetDeviceId.IsError;
            }
            else
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Checks the 1380 param validate.
        /// </summary>
        /// <returns>
        /// True: invalid, false: valid.
        /// </returns>
        public bool Check1380ParamValidate()
        {
            // When the IP or port field is absent, only DeviceId1380 decides, and a missing
            // DeviceId1380 is invalid.
            if (this.Ip1380 != null && this.Port1380 != null && this.DeviceId1380 != null)
            {
                return this.Ip1380.IsError
                      || this.Port1380.IsError
                      || this.DeviceId1380.IsError;
            }
            else
            {
                return this.DeviceId1380 == null || this.DeviceId1380.IsError;
            }
        }

        /// <summary>
        /// Checks the 1380 param645 validate.
        /// </summary>
        /// <returns>
        /// True: invalid, false: valid.
        /// </returns>
        public bool Check1380Param645Validate()
        {
            // Only the address and port are checked here. No device id field takes part.
            return this.Ip1380 == null
                || this.Port1380 == null
                || this.Ip1380.IsError
                || this.Port1380.IsError;
        }

        /// <summary>
        /// Checks the serial param validate.
        /// </summary>
        /// <returns>
        /// True: invalid, false: valid.
        /// </returns>
        public bool CheckSerialParamValidate()
        {
            // The first visible id field decides, in this order: SerialDeviceId, then
            // SpecialSerialDeviceId, then Serial645DeviceId. If none of them is present and
            // visible, the result is invalid.
            if (this.SerialDeviceId != null && this.SerialDeviceId.Visibility == Visibility.Visible)
            {
                return this.SerialDeviceId.IsError;
            }
            else if (this.SpecialSerialDeviceId != null && this.SpecialSerialDeviceId.Visibility == Visibility.Visible)
            {
                return this.SpecialSerialDeviceId.IsError;
            }
            else
            {
                return this.Serial645DeviceId == null
                    || this.Serial645DeviceId.Visibility != Visibility.Visible
                    || this.Serial645DeviceId.IsError;
            }
        }

        /// <summary>
        /// Checks the rc MQTT param validate.
        /// </summary>
        /// <returns>
        /// True: invalid, false: valid.
        /// </returns>
        public bool CheckRcMqttParamValidate()
        {
            // All eight fields must exist, even though only one of the two device id fields is
            // checked.
            if (this.ServerAddress != null
                && this.ServerPort != null
                && this.SmartGateClientId != null
                && this.UserName != null
                && this.Password != null
                && this.ChannelIndex != null
                && this.DeviceIdRcMqtt != null
                && this.Rcmqtt645DeviceId != null)
            {
                // The visibility of DeviceIdRcMqtt picks which id field is checked. When it is
                // visible, it is checked; otherwise Rcmqtt645DeviceId is checked.
                if (this.DeviceIdRcMqtt.Visibility == Visibility.Visible)
                {
                    return this.ServerAddress.IsError
                        || this.ServerPort.IsError
                        || this.SmartGateClientId.IsError
                        || this.UserName.IsError
                        || this.Password.IsError
                        || this.ChannelIndex.IsError
                        || this.DeviceIdRcMqtt.IsError;
                }
                else
                {
                    return this.ServerAddress.IsError
                        || this.ServerPort.IsError
                        || this.SmartGateClientId.IsError
                        || this.UserName.IsError
                        || this.Password.IsError
                        || this.ChannelIndex.IsError
                        || this.Rcmqtt645DeviceId.IsError;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Checks the QUALATIA param validate.
        /// </summary>
        /// <returns>
        /// True: invalid, false: valid.
        /// </returns>
        public bool CheckQualatiaParamValidate()
        {
            return this.PortQualatia == null
                 || this.UserNameQualatia == null
                 || this.PasswordQualatia == null
                 || this.DeviceIdQualatia == null
                 || this.PortQualatia.IsError
                 || this.UserNameQualatia.IsError
                 || this.PasswordQualatia.IsError
                 || this.DeviceIdQualatia.IsError;
        }

        /// <summary>
        /// Checks the socket bridge modbus TCP param validate.
        /// </summary>
        /// <returns>True: invalid, false: valid.</returns>
        public bool CheckSocketBridgeModbusTcpParamValidate()
        {
            return this.SocketBridgeModbusTcpIp == null
                || this.SocketBridgeModbusTcpPort == null
                || this.SocketBridgeModbusTcpRegisterBytes == null
                || this.SocketBridgeModbusTcpIp.IsError
                || this.SocketBridgeModbusTcpPort.IsError
                || this.SocketBridgeModbusTcpRegisterBytes.IsError;
        }

        public bool CheckRc350MqttTransValidate()
        {
            return this.DevServerAddress == null
                 || this.DevServerPort == null
                 || this.DevUserName == null
                 || this.DevPassword == null
                 || this.DevDeviceIdRcMqtt == null
                 || this.DevDeviceSnRcMqtt == null
                 || this.DevServerAddress.IsError
                 || this.DevServerPort.IsError
                 || this.DevUserName.IsError
                 || this.DevPassword.IsError
                 || this.DevDeviceIdRcMqtt.IsError
                 || this.DevDeviceSnRcMqtt.IsError;
        }
        /// <summary>
        /// Reads the Dev* fields, like CheckRc350MqttTransValidate, but leaves out
        /// DevDeviceIdRcMqtt.
        /// </summary>
        public bool CheckPqMqttTransValidate()
        {
            return this.DevServerAddress == null
                 || this.DevServerPort == null
                 || this.DevUserName == null
                 || this.DevPassword == null
                 || this.DevDeviceSnRcMqtt == null
                 || this.DevServerAddress.IsError
                 || this.DevServerPort.IsError
                 || this.DevUserName.IsError
                 || this.DevPassword.IsError
                 || this.DevDeviceSnRcMqtt.IsError;
        }

        /// <summary>
        /// Checks the socket bridge RTU param validate.
        /// </summary>
        /// <returns>True: invalid, false: valid.</returns>
        public bool CheckSocketBridgeRtuParamValidate()
        {
            return this.SocketBridgeRtuIp == null
                || this.SocketBridgeRtuPort == null
                || this.SocketBridgeRtuId == null
                || this.SocketBridgeRtuRegisterBytes == null
                || this.SocketBridgeRtuIp.IsError
                || this.SocketBridgeRtuPort.IsError
                || this.SocketBridgeRtuId.IsError
                || this.SocketBridgeRtuRegisterBytes.IsError;
        }

        /// <summary>
        /// Verifies the gateway.
        /// </summary>
        /// <param name="gatewayDescription">The gateway description.</param>
        /// <param name="source">The source.</param>
        /// <returns>True: confirmed, false: cancelled.</returns>
        public bool VerifyGateway(string gatewayDescription, System.Threading.CancellationTokenSource source)
        {
            // The busy overlay is removed at once, without waiting, before the user is asked.
            PromptService.CloseShadeImmediately();
            var result = PromptService.ShowMessageBox(
                     this,
                     GARDERA.DRALAVIA.EasyConfig.Properties.Resources.Prompt_Info,
                     string.Format(GARDERA.DRALAVIA.EasyConfig.Properties.Resources.ConfirmGatewayDescription, gatewayDescription),
                     MessageBoxButton.OKCancel,
                     MessageImage.Information);
            if (result.HasValue && result.Value)
            {
                // On confirm, the overlay comes back with the connecting text and the same
                // cancellation source.
                PromptService.BeginShowShade(this, GARDERA.DRALAVIA.EasyConfig.Properties.Resources.Connect_ing, source);
                return true;
            }
            else
            {
                // A dismissed dialog (null result) counts as cancel, and the overlay stays down.
                return false;
            }
        }

        #region window event

        /// <summary>
        /// Handles the Closing event of the Window control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="CancelEventArgs"/> instance containing the event data.</param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing is refused while the connect overlay is up. OnConnectCompleted collapses it
            // before calling Close.
            if (this.Shade.Visibility == Visibility.Visible)
            {
                e.Cancel = true;
                return;
            }
            
            // Detaches from the static service event so it no longer references this window. This
            // runs only when the close goes ahead.
            OnlineConfigService.ConnectCompleted -= this.OnConnectCompleted;
        }

        #endregion

    }
}
