/*
 * Window that sends a firmware file to the connected device and shows progress. The constructor
 * takes the connected device from OnlineConfigService and subscribes to its QualatiaCommService
 * progress event, and OnClosed unsubscribes. Each progress report is moved to the UI thread: a
 * non-negative percentage updates the bar, every report is logged with a time, a negative
 * percentage unlocks the UI, and 100 triggers a re-read of the device info before unlocking.
 * _isUpgrading refuses closing while the UI is locked.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    
    using GARDERA.DRALAVIA.EasyConfig.Properties;

    public partial class UpgradeDevice : Window
    {
        private readonly OnlineDevice _device;

        private readonly QualatiaCommService _commService;

        private string _firmwarePath;

        private volatile bool _isUpgrading;

        public UpgradeDevice()
        {
            this.InitializeComponent();
            this.SetWindowStartLocationCenterOwner();

            // A connected device is required here; a null result throws NullReferenceException,
            // and a comm service of another type throws InvalidCastException at the cast.
            var connectedDevice = OnlineConfigService.GetConnectedDeviceByCommPara(null);            
            _device = connectedDevice.OnlineDevice;
            _commService = (QualatiaCommService)_device.Device.DevCommService;
            // Detached again in OnClosed, so the service stops calling into this window once it
            // closes.
            _commService.UpgradeProgressChanged += OnUpgradeProgressChanged;
            InitControl();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            this.SetWindowIconVisibility(false);
            base.OnSourceInitialized(e);
        }

        private void OnUpgradeProgressChanged(object sender, ProgressChangedEventArgs args)
        {
            // Runs on the thread that raised the event, before the UI work, on every report.
            this._device.Device.DevSessionManager.ResetTimer();
            this.Dispatcher.Invoke(
                new Action(
                    () =>
                        {
                            // A negative percentage carries no progress value, so the bar keeps
                            // its last value, the message is still logged and the UI is unlocked.
                            if (args.ProgressPercentage >= 0)
                            {
                                this.RefreshProgress(args.ProgressPercentage);
                            }

                            var time = DateTime.Now.ToString(Properties.Resources.Format_DateTime);
                            // Each entry looks like "[time] message" followed by a newline, with
                            // the time in the resource format.
                            this.UpgradeLogTextBox.AppendText(string.Format("[{0}] {1}\n", time, args.UserState));
                            this.UpgradeLogTextBox.ScrollToEnd();
                            if (args.ProgressPercentage < 0)
                            {
                                this.SetUiEnableState(true);
                            }

                            // At 100 the UI stays locked until RefreshDeviceInfo's callback
                            // unlocks it.
                            if (args.ProgressPercentage == 100)
                            {
                                this.RefreshDeviceInfo();
                            }
                        }));
        }

        private void InitControl()
        {
            this.Closing += OnClosing;
            this.Closed += OnClosed;            
            this.DeviceInfoTextBlock.Text = string.Format("{0}（{1}）", _device.ModelInfo.Model, _commService.ConnectedDeviceId);
            this.FirmwareBrowseButton.Click += FirmwareBrowseButtonOnClick;
            // Stays disabled until a firmware path is chosen.
            this.UpgradeButton.IsEnabled = false;
            this.UpgradeButton.Click += UpgradeButtonOnClick;
        }

        private void OnClosing(object sender, CancelEventArgs args)
        {
            args.Cancel = this._isUpgrading;
        }

        private void OnClosed(object sender, EventArgs eventArgs)
        {
            this._commService.UpgradeProgressChanged -= OnUpgradeProgressChanged;
        }

        private void FirmwareBrowseButtonOnClick(object sender, RoutedEventArgs args)
        {
            // The out parameter overwrites _firmwarePath even when the dialog is cancelled, so the
            // else branch restores it from the text box.
            if (PromptService.SelectFile(Properties.Resources.UpgradeDevice_BrowseFirmware, Properties.Resources.UpgradeDevice_FirmwareFilter, out _firmwarePath))
            {
                this.FirmwareTextBox.Text = _firmwarePath;
                this.UpgradeButton.IsEnabled = true;
            }
            else
            {
                this._firmwarePath = this.FirmwareTextBox.Text;
                // Only a non-blank path enables the button; whether the file exists is checked at
                // click time.
                this.UpgradeButton.IsEnabled = string.IsNullOrWhiteSpace(this._firmwarePath) == false;
            }
        }

        private void UpgradeButtonOnClick(object sender, RoutedEventArgs args)
        {
            if (File.Exists(_firmwarePath) == false)
            {
                PromptService.ShowMessageBox(Properties.Resources.Prompt_Info, Properties.Resources.UpgradeDevice_Firmware_Not_Exists);
                return;
            }

            // The progress bar and log are reset and the UI locked before StartUpgrade, so the
            // first progress report lands on a cleared view.
            this.ResetUpgradeStatus();
            this.SetUiEnableState(false);
            _commService.StartUpgrade(this._firmwarePath);
        }

        private void ResetUpgradeStatus()
        {
            this.RefreshProgress(0);
            this.UpgradeLogTextBox.Clear();
        }

        /// <summary>
        /// _isUpgrading mirrors the lock, and OnClosing reads it to keep the window open during an
        /// upgrade.
        /// </summary>
        private void SetUiEnableState(bool enable)
        {
            if (enable)
            {
                this._isUpgrading = false;
                this.FirmwareBrowseButton.IsEnabled = true;
                this.UpgradeButton.IsEnabled = true;
            }
            else
            {
                this.FirmwareBrowseButton.IsEnabled = false;
                this.UpgradeButton.IsEnabled = false;
                this._isUpgrading = true;
            }
        }

        private void RefreshProgress(int percentage)
        {
            this.ProgressTextBlock.Text = string.Format("{0}%", percentage);            
            this.ProgressBar.Value = percentage;
        }

        private void RefreshDeviceInfo()
        {
            var taskExecutor = new TaskExecutor(this);
            // The completion callback always unlocks the UI through the dispatcher; on error it
            // first has CommStateService.ChangeDeviceInfo run on the UI thread.
            taskExecutor.BeginExecute(
                this.ObtainDeviceInfo,
                (sender, args) =>
                    {
                        if (args.Error != null)
                        {
                            this.Dispatcher.Invoke(new Action(CommStateService.ChangeDeviceInfo));
                        }
                        
                        this.Dispatcher.Invoke(
                            new Action(
                                () =>
                                    {
                                        SetUiEnableState(true);
                                    }));
                    });
        }

        private void ObtainDeviceInfo()
        {
            // The serial number is saved before the query and written back after it. Only
            // ProtocolVersion is copied from the fresh DeviceModel into ModelInfo.
            var sn = _device.Device.SerialNumber;
            var deviceInfoQuerior = DeviceInfoQuerior.BuildQuerior(_commService);
            var deviceModel = new DeviceModel();
            deviceInfoQuerior.ObtainDeviceInfo(deviceModel, _device.Device, CancellationToken.None);
            _device.ModelInfo.ProtocolVersion = deviceModel.ProtocolVersion;
            _device.Device.SerialNumber = sn;
        }
    }
}
