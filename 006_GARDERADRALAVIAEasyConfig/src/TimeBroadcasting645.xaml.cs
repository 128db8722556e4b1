/*
 * Drives a WPF dialog that sends a time broadcast over either a network endpoint or a serial port.
 * OnLoaded fills the port, baud and parity lists and sets the default address and time; the
 * selected port entry decides which settings panel shows and which communication settings are
 * built. When the sync box is checked, a UI timer keeps the date and time fields on the current
 * second. Timing validates the time text, locks the controls, sets _isTiming and starts an
 * asynchronous TimeBroadcasting645Service broadcast. OnBroadcastCompleted unlocks the dialog
 * through the dispatcher and logs the outcome, and _isTiming blocks closing the window until then.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO.Ports;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using GARDERA.DRALAVIA.Toolkits;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// TimeBroadcasting645.xaml 的交互逻辑
    /// </summary>
    public partial class TimeBroadcasting645
    {
        #region Fields

        /// <summary>
        /// Set by PrepareForTiming and cleared inside EndTiming's dispatcher call; OnClosing reads
        /// it to refuse closing while a broadcast is running.
        /// </summary>
        private volatile bool _isTiming;
        /// <summary>
        /// Built with 1000 and UpdateTimeToCurrentSecond; ToggleSyncTime starts and stops it as the
        /// sync box changes.
        /// </summary>
        private readonly UiActionTimer _actionTimer;
        /// <summary>
        /// Last time text that parsed as HH:mm:ss; MakeTimeValid restores it when the user leaves
        /// invalid text, and OnLoaded seeds it with the time shown at load.
        /// </summary>
        private string _time;

        #endregion

        #region CtorAndDtor

        public TimeBroadcasting645()
        {
            InitializeComponent();

            this.SetWindowStartLocationCenterOwner();

            _isTiming = false;
            _actionTimer = new UiActionTimer(1000, UpdateTimeToCurrentSecond);

            PortNameComboBox.SelectionChanged += PortNameComboBoxOnSelectionChanged;

            Loaded += OnLoaded;
            Closing += OnClosing;

            TimeTextBox.PreviewKeyDown += OnPreviewKeyDown;
            TimeTextBox.PreviewTextInput += TimeTextBoxOnPreviewTextInput;
            TimeTextBox.LostKeyboardFocus += TimeTextBoxOnLostKeyboardFocus;
            SynCheckBox.Checked += SynCheckBoxOnChecked;
            SynCheckBox.Unchecked += SynCheckBoxOnUnchecked;
            CancelButton.Click += CancelButtonOnClick;

            // TimingCanExecute decides whether the command may run, so an invalid IP or port
            // disables the button while the network entry is selected.
            TimingButton.Command = new DelegateCommand(TimingExecute, TimingCanExecute);
        }

        #endregion

        #region CallBack

        protected override void OnSourceInitialized(EventArgs e)
        {
            // OnSourceInitialized runs once the window handle exists, which is when the icon can
            // be hidden.
            WindowHelper.SetWindowIconVisibility(this, false);

            base.OnSourceInitialized(e);
        }

        private void PortNameComboBoxOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 is always the network entry added first by InitPortNames, so picking it
            // shows the IP/port panel and hides the serial baud and parity panels.
            if (e.AddedItems[0] == PortNameComboBox.Items[0])
            {
                NetportPanel.Visibility = Visibility.Visible;
                BaudPanel.Visibility = Visibility.Collapsed;
                ValidPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                NetportPanel.Visibility = Visibility.Collapsed;
                BaudPanel.Visibility = Visibility.Visible;
                ValidPanel.Visibility = Visibility.Visible;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs args)
        {
            InitCommParam();
            InitTimingParam();

            _time = TimeTextBox.Text;
        }

        private void OnClosing(object sender, CancelEventArgs args)
        {
            // While a broadcast is running, the close request is cancelled, so the Cancel button
            // and the window's close box do nothing until EndTiming clears the flag.
            args.Cancel = _isTiming;
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs args)
        {
            if (args.Key == Key.Space)
            {
                // Swallows the Space key at key level so no space can be typed into the time box;
                // the text-input filter below covers the other characters.
                args.Handled = true;
            }
        }

        private void NumberTextBoxOnPreviewTextInput(object sender, TextCompositionEventArgs args)
        {
            uint result;
            // Any input that is not an unsigned integer is rejected, e.g. "7" passes while "a" or
            // "-" is blocked.
            if (!uint.TryParse(args.Text, out result))
            {
                args.Handled = true;
            }
        }

        private void TimeTextBoxOnPreviewTextInput(object sender, TextCompositionEventArgs args)
        {
            uint result;
            // Digits and ':' are allowed, so "12:30:45" can be typed, but letters are blocked;
            // impossible values such as "99:99:99" are caught later by MakeTimeValid.
            if (!uint.TryParse(args.Text, out result) && args.Text != ":")
            {
                args.Handled = true;
            }
        }

        private void TimeTextBoxOnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs args)
        {
            MakeTimeValid();
        }

        private void SynCheckBoxOnChecked(object sender, RoutedEventArgs args)
        {
            ToggleSyncTime();
        }

        private void SynCheckBoxOnUnchecked(object sender, RoutedEventArgs args)
        {
            ToggleSyncTime();
        }

        private bool TimingCanExecute(object obj)
        {
            // Serial ports (any index other than 0) always allow timing; the network entry needs
            // both the IP and the port box to be free of errors.
            return PortNameComboBox.SelectedIndex != 0 ||
                   !NetIp.IsError && !NetPort.IsError;
        }

        private void TimingExecute(object obj)
        {
            Timing();
        }

        private void CancelButtonOnClick(object sender, RoutedEventArgs args)
        {
            Cancel();
        }

        #endregion

        #region InitControl

        private void InitCommParam()
        {
            InitPortNames();
            InitBaudrates();
            InitValidations();
        }

        private void InitPortNames()
        {
            // The network entry goes in before the serial port names so it stays at index 0, which
            // the rest of the class relies on.
            PortNameComboBox.Items.Add(GARDERA.DRALAVIA.EasyConfig.Properties.Resources.Connect_1380);
            try
            {
                string[] portNames = SerialPort.GetPortNames();
                for (int i = 0; i < portNames.Length; i++)
                {
                    PortNameComboBox.Items.Add(portNames[i]);
                }
            }
            catch
            {
                // If the serial ports cannot be listed, only the network entry remains and the
                // timing button is disabled.
                TimingButton.IsEnabled = false;
            }
            // Selecting index 0 raises SelectionChanged, so the dialog opens showing the network
            // panel.
            PortNameComboBox.SelectedIndex = 0;
        }

        private void InitBaudrates()
        {
            int[] baudRates = new int[]
                                  {
                                      1200, 2400, 4800, 9600, 19200, 38400, 57600
                                  };
            for (int i = 0; i < baudRates.Length; i++)
            {
                BaudrateComboBox.Items.Add(baudRates[i]);
            }
            BaudrateComboBox.SelectedIndex = 3;  // default baudrate 9600
        }

        private void InitValidations()
        {
            // Each entry reads as data bits, parity (E even, O odd, N none) and stop bits; index 0
            // makes 8E1 the default.
            string[] validations = new[]
                                       {
                                           "8E1",
                                           "8E2",
                                           "8O1",
                                           "8O2",
                                           "8N1",
                                           "8N2"
                                       };
            for (int i = 0; i < validations.Length; i++)
            {
                ValidationComboBox.Items.Add(validations[i]);
            }
            ValidationComboBox.SelectedIndex = 0;
        }

        private void InitTimingParam()
        {
            NetIp.Text = "192.168.1.100";
            NetPort.Text = "502";
            UpdateTime(DateTime.Now);
            SynCheckBox.IsChecked = false;
        }

        #endregion

        #region Helper

        private void MakeAllParamValid()
        {
            MakeTimeValid();
        }

        private void MakeTimeValid()
        {
            try
            {
                // On success the text becomes the new fallback; on failure, e.g. "25:00:00", the
                // box is reset to the last good value such as "12:30:45".
                DateTime.ParseExact(TimeTextBox.Text, "HH:mm:ss", CultureInfo.InvariantCulture);
                _time = TimeTextBox.Text;
            }
            catch
            {
                TimeTextBox.Text = _time;
            }
        }

        private void ToggleSyncTime()
        {
            if (SynCheckBox.IsChecked == true)
            {
                // In sync mode the date and time fields are locked because the timer overwrites
                // them every time it fires.
                SetTimeControlEnableState(false);
                _actionTimer.Start();
            }
            else
            {
                _actionTimer.Stop();
                SetTimeControlEnableState(true);
            }
        }

        private void UpdateTime(DateTime time)
        {
            DatePicker.SelectedDate = time;
            TimeTextBox.Text = time.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
        }

        private void UpdateTimeToCurrentSecond()
        {
            DateTime now = DateTime.Now;

            // Rebuilding the DateTime drops the milliseconds, e.g. 12:30:45.678 becomes
            // 12:30:45.000, before the picker and text box are updated.
            UpdateTime(new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second));
        }

        private void Timing()
        {
            // Runs first so the time text is valid before BuildTimeBroadcastingParam parses it
            // with ParseExact.
            PrepareForTiming();

            var service = new TimeBroadcasting645Service();
            // Subscribed before BeginBroadcast so the completion cannot be missed;
            // OnBroadcastCompleted unsubscribes it again.
            service.BroadcastCompleted += OnBroadcastCompleted;
            TimeBroadcastingParam param = BuildTimeBroadcastingParam(service);
            service.BeginBroadcast(param);
        }

        private void Cancel()
        {
            Close();
        }

        private void OnBroadcastCompleted(object sender, AsyncCompletedEventArgs args)
        {
            var service = sender as TimeBroadcasting645Service;
            if (service != null)
            {
                // Unsubscribing keeps the finished service from holding a reference to this
                // window.
                service.BroadcastCompleted -= OnBroadcastCompleted;

                // EndTiming re-enables the controls before the outcome is logged and any error
                // message is shown.
                EndTiming();

                if (args.Error != null)
                {
                    LogMangerService.WriteOperateLog(Properties.Resources.Log_TimeBroadcastFailed);
                    PromptError(args.Error.Message);
                }
                else
                {
                    LogMangerService.WriteOperateLog(Properties.Resources.Log_TimeBroadcastSucceeded);
                }
            }
        }

        private void ExecuteInUiThread(Action action)
        {
            // Dispatcher.Invoke runs the action on the window's UI thread and waits for it, so
            // completion code from the service can touch the controls.
            Dispatcher.Invoke(action);
        }

        #region TimingUi

        private void PrepareForTiming()
        {
            MakeAllParamValid();
            SetControlEnableState(false);
            _isTiming = true;
        }

        private void PromptError(string errorMessage)
        {
            PromptService.ShowMessageBox(Properties.Resources.Prompt_Info, errorMessage, MessageBoxButton.OK,
                                               MessageImage.Information);
        }

        private void EndTiming()
        {
            ExecuteInUiThread(() =>
                                  {
                                      // The sleep runs on the UI thread, so the dialog stays
                                      // frozen for half a second before the flag clears and the
                                      // controls return.
                                      Thread.Sleep(500);
                                      _isTiming = false;
                                      SetControlEnableState(true);
                                  });
        }

        private void SetControlEnableState(bool state)
        {
            // Labels get their enabled look only through opacity (1.0 on, 0.4 off), while the
            // input controls are switched with IsEnabled.
            SetControlEnableStateByChangingOpacity(PortNameTextBlock, state);
            PortNameComboBox.IsEnabled = state;
            SetControlEnableStateByChangingOpacity(BaudrateTextBlock, state);
            BaudrateComboBox.IsEnabled = state;
            SetControlEnableStateByChangingOpacity(ValidationTextBlock, state);
            ValidationComboBox.IsEnabled = state;
            SetTimeControlEnableState(state);
            SynCheckBox.IsEnabled = state;

            TimingButton.IsEnabled = state;
            CancelButton.IsEnabled = state;
        }

        private void SetTimeControlEnableState(bool state)
        {
            SetControlEnableStateByChangingOpacity(DateTimeTextBlock, state);
            DatePicker.IsEnabled = state;
            TimeTextBox.IsEnabled = state;
        }

        private void SetControlEnableStateByChangingOpacity(UIElement element, bool state)
        {
            element.Opacity = state ? 1.0 : 0.4;
        }

        #endregion

        private TimeBroadcastingParam BuildTimeBroadcastingParam(TimeBroadcasting645Service service)
        {
            var param = new TimeBroadcastingParam();

            // Only used on the serial branch; on the network branch it is the network entry's
            // display text.
            string portName = PortNameComboBox.SelectedItem.ToString();

            if (PortNameComboBox.SelectedIndex == 0) // net port
            {
                string ip = NetIp.Text;
                // The port text is parsed with int.Parse, so it must already pass the NetPort
                // check that TimingCanExecute requires.
                int port = int.Parse(NetPort.Text);
                param.CommSettings = service.BuildCommunicationSettings(ip, port);
            }
            else
            {
                string baudrate = BaudrateComboBox.SelectedItem.ToString();
                string validation = ValidationComboBox.SelectedItem.ToString();
                param.CommSettings = service.BuildCommunicationSettings(
                    portName, int.Parse(baudrate), validation);
            }

            // if sync with current time, use current time
            if (SynCheckBox.IsChecked == true)
            {
                // In sync mode the time is read when the parameters are built, milliseconds
                // included, not taken from the displayed field.
                param.Time = DateTime.Now;
            }
            else // use custom time
            {
                // With no date picked, today's date is used.
                DateTime date = DatePicker.SelectedDate.GetValueOrDefault(DateTime.Now);
                DateTime time = DateTime.ParseExact(
                    string.Format("{0}", TimeTextBox.Text),
                    "HH:mm:ss", CultureInfo.InvariantCulture);
                // The date comes from the picker and only the clock part from the text, e.g.
                // "08:15:30" gives 8:15:30 on the picked day; Millisecond is always 0 because the
                // format has no fraction.
                param.Time = new DateTime(
                    date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second, time.Millisecond);
            }

            return param;
        }

        #endregion
    }
}
