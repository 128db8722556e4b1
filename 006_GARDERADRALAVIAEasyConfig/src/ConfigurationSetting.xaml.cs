using System;
using System.Windows;
using GARDERA.ZENRIREX.Framework.Presentation;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Edits the communication settings kept across links: read and write timeouts, the Modbus
    /// frame interval and the serial DTR/RTS lines. They are saved with the application settings.
    /// </summary>
    public partial class ConfigurationSetting : Window
    {
        public ConfigurationSetting()
        {
            InitializeComponent();
            Owner = WorkbenchSingleton.MainWindow;
            CommunicationSettings settings = AppConfig.CommSettings;
            ReadTimeoutBox.Text = settings.ReadTimeout.ToString();
            WriteTimeoutBox.Text = settings.WriteTimeout.ToString();
            FrameIntervalBox.Text = settings.ModbusFrameInterval.ToString();
            DtrBox.IsChecked = settings.DtrOn;
            RtsBox.IsChecked = settings.RtsOn;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            this.SetWindowIconVisibility(false);
            base.OnSourceInitialized(e);
        }

        private void OnConfirmClick(object sender, RoutedEventArgs e)
        {
            int readTimeout, writeTimeout, frameInterval;
            // Timeouts must be positive and the frame interval not negative, as the settings file
            // loader expects.
            if (!int.TryParse(ReadTimeoutBox.Text.Trim(), out readTimeout) || readTimeout <= 0
                || !int.TryParse(WriteTimeoutBox.Text.Trim(), out writeTimeout) || writeTimeout <= 0
                || !int.TryParse(FrameIntervalBox.Text.Trim(), out frameInterval) || frameInterval < 0)
            {
                PromptService.ShowMessageBox(Properties.Resources.Prompt_Warn, Properties.Resources.Setting_Timeout_Error,
                    MessageBoxButton.OK, MessageImage.Warn);
                return;
            }

            CommunicationSettings settings = AppConfig.CommSettings;
            settings.ReadTimeout = readTimeout;
            settings.WriteTimeout = writeTimeout;
            settings.ModbusFrameInterval = frameInterval;
            settings.DtrOn = DtrBox.IsChecked == true;
            settings.RtsOn = RtsBox.IsChecked == true;
            DialogResult = true;
            Close();
        }
    }
}
