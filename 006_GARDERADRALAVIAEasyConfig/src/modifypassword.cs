/*
 * Password-change window for the user on the connected device: the new password is first checked
 * against the device's support-package rules, then the change runs asynchronously through
 * UserManagementService. While a change is running, both buttons are disabled and the window
 * refuses to close; the completion handler re-enables them and closes the window on success or
 * shows the error and stays open on failure.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using GARDERA.DRALAVIA.EasyConfig.Properties;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// ModifyPassword.xaml 的交互逻辑
    /// </summary>
    public partial class ModifyPassword : Window
    {
        private readonly ISupportPackageUserManagement _supportPackageUserManagement;
        private readonly String _packageId;
        private readonly UserManagementService _userManagementService;
        
        // ReSharper disable once FieldCanBeMadeReadOnly.Local
        private volatile bool _isModifying;

        public ModifyPassword()
        {
            this.InitializeComponent();
            this.SetWindowStartLocationCenterOwner();
            // Passing null takes the connected device without naming comm parameters; the
            // constructor uses its OnlineDevice and its support package id.
            ConnectedDevice connectedDevice = OnlineConfigService.GetConnectedDeviceByCommPara(null);
            _userManagementService = UserManagementService.BuildUserManagementService(connectedDevice.OnlineDevice);
            // Subscribed before any change can start, so no completion is missed.
            _userManagementService.ModifyPasswordCompleted += OnModifyPasswordCompleted;
            _supportPackageUserManagement = BusinessInstanceCreator.Instance<ISupportPackageUserManagement>();
            _packageId = connectedDevice.OnlineDevice.ModelInfo.SupportPackageId;
            Closing += OnClosing;
            ConfirmButton.Click += ConfirmButtonOnClick;
            CancelButton.Click += CancelButtonOnClick; 
        }
        
        protected override void OnSourceInitialized(EventArgs e)
        {
            WindowHelper.SetWindowIconVisibility(this, false);
            base.OnSourceInitialized(e);
        }

        private void OnClosing(object sender, CancelEventArgs args)
        {
            // Cancelling the close while a change is in flight also stops the window-frame close
            // button from ending the dialog.
            args.Cancel = _isModifying;
        }

        private void ConfirmButtonOnClick(object sender, RoutedEventArgs args)
        {
            // Only the new password is validated here; the original password is checked by the
            // device service.
            if (ValidPassword() == false)
            {
                PromptService.ShowMessageBox(Properties.Resources.Prompt_Info, Properties.Resources.InvalidPassword, MessageBoxButton.OK, MessageImage.Information);
                return;
            }
            ConfirmButton.IsEnabled = false;
            CancelButton.IsEnabled = false;
            // Set before the asynchronous call starts, so a close attempt right after the click is
            // already blocked.
            _isModifying = true;
            _userManagementService.BeginModifyCurrentUserPassword(OriginalPasswordTextBox.Text, NewPasswordTextBox.Text);
        }

        private void CancelButtonOnClick(object sender, RoutedEventArgs args)
        {
            this.Close();
        }

        private void OnModifyPasswordCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // The completion event may arrive off the UI thread; Dispatcher.Invoke runs the
            // control updates on the window's thread.
            Dispatcher.Invoke(new Action(() =>
            {
                _isModifying = false;
                ConfirmButton.IsEnabled = true;
                CancelButton.IsEnabled = true;
                if (args.Error != null)
                {
                    // On failure the window stays open with the buttons enabled again, so the user
                    // can retry.
                    PromptService.ShowMessageBox(Properties.Resources.Prompt_Info, args.Error.Message, MessageBoxButton.OK, MessageImage.Information);
                    return;
                }
                this.Close();
            }));
        }

        /// <summary>
        /// 修改密码合法性监测
        /// </summary>
        /// <returns></returns>
        private bool ValidPassword()
        {
            // Rules come from the support package of the connected device's model, looked up by
            // its package id.
            return _supportPackageUserManagement.ValidatePassword(_packageId, NewPasswordTextBox.Text);
        }


    }
}
