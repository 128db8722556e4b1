/*
 * Dialog that collects the link settings (a network IP and port, or a serial port with a baud rate
 * and a framing entry) plus month, day, hour and minute values, and passes them to a
 * FreezeBroadcasting645Service to start an asynchronous broadcast. When the window loads, the
 * combo boxes and default values are filled, and the Freeze command is allowed only while the
 * relevant input boxes report no error. Freezing locks the controls, sets _isFreezing, builds the
 * parameter object and calls BeginBroadcast. The BroadcastCompleted handler detaches itself,
 * unlocks the controls on the UI thread, and writes a success or failure log entry. Closing is
 * refused while _isFreezing is true.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using System;
    using System.ComponentModel;
    using System.IO.Ports;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;

    using GARDERA.DRALAVIA.EasyConfig.Properties;

    public partial class FreezeBroadcasting645 : Window
    {
        /// <summary>
        /// Set by PrepareForFreezing and cleared inside EndFreezing; OnClosing copies it into
        /// Cancel, so the window cannot be closed while a broadcast is in flight.
        /// </summary>
        private volatile bool _isFreezing;

        public FreezeBroadcasting645()
        {
            this.InitializeComponent();
            this.SetWindowStartLocationCenterOwner();

            this._isFreezing = false;
            PortNameComboBox.SelectionChanged += PortNameComboBoxOnSelectionChanged;
            this.Loaded += OnLoaded;
            this.Closing += this.OnClosing;
            this.CancelButton.Click += CancelButtonOnClick;
            // The button's command pairs FreezingExecute with FreezingCanExecute, so whether the
            // command may run depends on the error state of the input boxes.
            this.FreezeButton.Command = new DelegateCommand(FreezingExecute, FreezingCanExecute);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            this.SetWindowIconVisibility(false);
            base.OnSourceInitialized(e);
        }

        private void PortNameComboBoxOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Item 0 is the network entry that InitPortNames adds first; picking it shows the
            // IP/port panel and hides the baud and framing panels, and any serial port name does
            // the reverse.
            if (e.AddedItems[0] == PortNameComboBox.Items[0])
            {
                NetportPanel.Visibility = Visibility.Visible;
                BaudPanel.Visibility = Visibility.Hidden;
                ValidPanel.Visibility = Visibility.Hidden;
            }
            else
            {
                NetportPanel.Visibility = Visibility.Hidden;
                BaudPanel.Visibility = Visibility.Visible;
                ValidPanel.Visibility = Visibility.Visible;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs args)
        {
            // InitCommParam sets SelectedIndex to 0, which fires the SelectionChanged handler
            // attached in the constructor, so the panels start in the network layout.
            this.InitCommParam();
            this.InitTimingParam();
        }

        private void OnClosing(object sender, CancelEventArgs args)
        {
            args.Cancel = this._isFreezing;
        }

        private bool FreezingCanExecute(object obj)
        {
            var bPort = true;

            // The IP and port boxes only matter in network mode (index 0); with a serial port
            // selected, only the four time boxes decide.
            if (PortNameComboBox.SelectedIndex == 0)
            {
                bPort = (!this.NetIp.IsError && !this.NetPort.IsError);
            }
            
            return bPort && (!this.TimeMonth.IsError && !this.TimeDay.IsError && !this.TimeHour.IsError && !this.TimeMin.IsError);
        }

        private void FreezingExecute(object obj)
        {
            this.Freezing();
        }
        
        private void CancelButtonOnClick(object sender, RoutedEventArgs args)
        {
            this.Cancel();
        }

        private void InitCommParam()
        {
            this.InitPortNames();
            this.InitBaudrates();
            this.InitValidations();
        }

        private void InitPortNames()
        {
            // Added before any serial port, so everywhere else SelectedIndex 0 means network mode.
            PortNameComboBox.Items.Add(Properties.Resources.Connect_1380);
            try
            {
                var portNames = SerialPort.GetPortNames();

                for (var i = 0; i < portNames.Length; i++)
                {
                    PortNameComboBox.Items.Add(portNames[i]);
                }
            }
            catch
            {
                // If listing serial ports throws, the Freeze button is disabled, but the network
                // entry is still in the list.
                this.FreezeButton.IsEnabled = false;
            }

            PortNameComboBox.SelectedIndex = 0;
        }

        private void InitBaudrates()
        {
            var baudrates = new[] { 1200, 2400, 4800, 9600, 19200, 38400, 57600 };

            for (var i = 0; i < baudrates.Length; i++)
            {
                BaudrateComboBox.Items.Add(baudrates[i]);
            }

            // Index 3 selects 9600 from the array above.
            BaudrateComboBox.SelectedIndex = 3;
        }

        private void InitValidations()
        {
            var validations = new[] { "8E1", "8E2", "8O1", "8O2", "8N1", "8N2" };

            for (var i = 0; i < validations.Length; i++)
            {
                ValidationComboBox.Items.Add(validations[i]);
            }
            
            // Index 0 selects "8E1", the first entry.
            ValidationComboBox.SelectedIndex = 0;
        }

        private void InitTimingParam()
        {
            this.NetIp.Text = "192.168.1.100";
            this.NetPort.Text = "502";
            this.UpdateTime();
        }

        /// <summary>
        /// The direct casts assume each time box's VerifyMethod is a NumberWithExpectVerify; any
        /// other type throws InvalidCastException.
        /// </summary>
        private void UpdateTime()
        {
            ((NumberWithExpectVerify)this.TimeMonth.VerifyMethod).ExpectNumberStr = "99";
            ((NumberWithExpectVerify)this.TimeDay.VerifyMethod).ExpectNumberStr = "99";
            ((NumberWithExpectVerify)this.TimeHour.VerifyMethod).ExpectNumberStr = "99";
            ((NumberWithExpectVerify)this.TimeMin.VerifyMethod).ExpectNumberStr = "99";

            this.TimeMonth.Text = "1";
            this.TimeDay.Text = "1";
            this.TimeHour.Text = "0";
            this.TimeMin.Text = "0";
        }

        /// <summary>
        /// Controls are locked and the flag set before the service starts, and the completion
        /// handler is attached before BeginBroadcast so that it sees the completion event.
        /// </summary>
        private void Freezing()
        {
            this.PrepareForFreezing();

            var service = new FreezeBroadcasting645Service();
            service.BroadcastCompleted += OnBroadcastCompleted;

            // The service is passed in because it builds the communication settings object.
            var param = this.BuildFreezeBroadcastingParam(service);
            service.BeginBroadcast(param);
        }

        private void Cancel()
        {
            this.Close();
        }

        private void OnBroadcastCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // If the sender is not a FreezeBroadcasting645Service, nothing runs and the controls
            // stay locked.
            var service = sender as FreezeBroadcasting645Service;
            if (service != null)
            {
                service.BroadcastCompleted -= OnBroadcastCompleted;

                // EndFreezing runs before the error prompt, so the controls are unlocked before
                // the message box appears.
                this.EndFreezing();
                if (args.Error != null)
                {
                    LogMangerService.WriteOperateLog(Properties.Resources.Log_FreezeBroadcastFailed);
                    this.PromptError(args.Error.Message);
                }
                else
                {
                    LogMangerService.WriteOperateLog(Properties.Resources.Log_FreezeBroadcastSucceeded);
                }
            }
        }

        private void ExecuteInUiThread(Action action)
        {
            // Dispatcher.Invoke runs the action on the UI thread and blocks the caller until it
            // finishes, so the completion handler can touch controls whichever thread raises it.
            this.Dispatcher.Invoke(action);
        }

        private void PrepareForFreezing()
        {
            this.SetControlEnableState(false);
            this._isFreezing = true;
        }

        private void PromptError(string errorMessage)
        {
            PromptService.ShowMessageBox(Properties.Resources.Prompt_Info, errorMessage);
        }

        private void EndFreezing()
        {
            this.ExecuteInUiThread(() =>
                                       {
                                           // The whole block, including this 500 ms pause, runs on
                                           // the UI thread while the calling thread waits.
                                           Thread.Sleep(500);
                                           this._isFreezing = false;
                                           this.SetControlEnableState(true);
                                       });
        }

        /// <summary>
        /// Labels are dimmed through opacity rather than disabled; the combo boxes, time boxes and
        /// both buttons get IsEnabled.
        /// </summary>
        private void SetControlEnableState(bool state)
        {
            this.SetControlEnableStateByChangingOpacity(PortNameTextBlock, state);
            PortNameComboBox.IsEnabled = state;
            this.SetControlEnableStateByChangingOpacity(BaudrateTextBlock, state);
            BaudrateComboBox.IsEnabled = state;
            this.SetControlEnableStateByChangingOpacity(ValidationTextBlock, state);
            ValidationComboBox.IsEnabled = state;

            this.SetTimeControlEnableState(state);

            this.FreezeButton.IsEnabled = state;
            this.CancelButton.IsEnabled = state;
        }

        private void SetTimeControlEnableState(bool state)
        {
            this.TimeMonth.IsEnabled = state;
            this.TimeDay.IsEnabled = state;
            this.TimeHour.IsEnabled = state;
            this.TimeMin.IsEnabled = state;
        }

        private void SetControlEnableStateByChangingOpacity(UIElement element, bool state)
        {
            // 1 when enabled, 0.4 when disabled.
            element.Opacity = state ? 1 : 0.4;
        }

        private FreezeBroadcastingParam BuildFreezeBroadcastingParam(FreezeBroadcasting645Service service)
        {
            var param = new FreezeBroadcastingParam();

            // Used only in the serial branch.
            var selectedPortName = PortNameComboBox.SelectedItem.ToString();

            if (PortNameComboBox.SelectedIndex == 0)
            {
                var ip = NetIp.Text;
                // int.Parse throws FormatException on text that is not an integer, so this depends
                // on the NetPort error check in FreezingCanExecute.
                var port = int.Parse(NetPort.Text);
                param.CommSettings = service.BuildCommunicationSettings(ip, port);
            }
            else
            {
                // The combo items are the ints added in InitBaudrates, so for example 9600 becomes
                // "9600" and is parsed back to 9600.
                var buadrate = BaudrateComboBox.SelectedItem.ToString();
                var validation = ValidationComboBox.SelectedItem.ToString();

                param.CommSettings = service.BuildCommunicationSettings(selectedPortName, int.Parse(buadrate), validation);
            }

            // Parsed the same way; these boxes were checked for errors by FreezingCanExecute
            // before the command could run.
            param.TimeMonth = int.Parse(TimeMonth.Text);
            param.TimeDay = int.Parse(TimeDay.Text);
            param.TimeHour = int.Parse(TimeHour.Text);
            param.TimeMinute = int.Parse(TimeMin.Text);

            return param;
        }
    }
}
