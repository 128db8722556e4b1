/*
 * A window that reads or writes a device communication address through ReadCommAddress645Service
 * or WriteCommAddress645Service. Item 0 of the port list is a network entry that uses IP and port;
 * the remaining items are serial ports that use a baud rate and a framing string. Reading and
 * Writing disable the inputs, set _isProcessing (which blocks closing), build parameters from the
 * controls and start an asynchronous broadcast. The completion handlers unsubscribe, re-enable the
 * controls on the UI thread, log the outcome and prompt on error. A read also raises
 * CommAddressCompleted, whose handler puts the returned address into the address box.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using GARDERA.DRALAVIA.EasyConfig.Properties;
using GARDERA.ZENRIREX.Framework;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public partial class AddressSetting645 : Window
    {
        /// <summary>
        /// True from PrepareForProcessing until EndProcessing runs; OnClosing vetoes closing while
        /// it is set.
        /// </summary>
        private volatile bool _isProcessing;
        private DLT645CommAddressParam _addressParam;

        public AddressSetting645()
        {
            InitializeComponent();

            this.SetWindowStartLocationCenterOwner();

            this._isProcessing = false;

            PortNameComboBox.SelectionChanged += PortNameComboBoxOnSelectionChanged;
            Loaded += OnLoaded;
            Closing += OnClosing;
            CancelButton.Click += CancelButtonOnClick;
            // The command system re-evaluates the CanExecute delegates to enable or disable the
            // buttons.
            ReadButton.Command = new DelegateCommand(ReadExecute, ReadCanExecute);
            WriteButton.Command = new DelegateCommand(WriteExecute, WriteCanExecute);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            this.SetWindowIconVisibility(false);
            base.OnSourceInitialized(e);
        }

        private void PortNameComboBoxOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Item 0 is the network entry added in InitPortNames; it shows the IP/port panel and
            // hides the baud and framing panels, and any serial port does the reverse.
            if (e.AddedItems[0]==PortNameComboBox.Items[0])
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
            InitAddrParam();
        }

        private void OnClosing(object sender, CancelEventArgs args)
        {
            args.Cancel = this._isProcessing;
        }

        private bool ReadCanExecute(object obj)
        {
            bool IpPortValidation = true;
            // In network mode, IP and port must pass their own validation; in serial mode this
            // check always allows the operation.
            if (PortNameComboBox.SelectedIndex == 0)//PortNameComboBox个数需与选择对应 
            {
                IpPortValidation = !NetIp.IsError && !NetPort.IsError;
            }
            return IpPortValidation;
        }

        private void ReadExecute(object obj)
        {
            this.Reading();
        }

        private bool WriteCanExecute(object obj)
        {
            bool IpPortValidation = true;
            if (PortNameComboBox.SelectedIndex == 0)//PortNameComboBox个数需与选择对应 
            {
                IpPortValidation = !NetIp.IsError && !NetPort.IsError;
            }
            // Writing additionally needs a non-empty address that passes its validation.
            return IpPortValidation && !CommAddr.IsError && !string.IsNullOrEmpty(CommAddr.Text);
        }

        private void WriteExecute(object obj)
        {
            this.Writing();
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
            // Added first so the network entry is always index 0; every SelectedIndex == 0 check
            // here depends on this.
            this.PortNameComboBox.Items.Add(Properties.Resources.Connect_1380);

            try
            {
                string[] namesOfPort = SerialPort.GetPortNames();
                for (int i = 0; i < namesOfPort.Length; i++)
                {
                    PortNameComboBox.Items.Add(namesOfPort[i]);
                }
            }
            catch
            {
                // If port enumeration throws, Read and Write are disabled, but the network entry
                // still stays in the list.
                this.ReadButton.IsEnabled = false;
                this.WriteButton.IsEnabled = false;
            }

            // Selecting index 0 raises SelectionChanged, so the network panel is shown initially.
            this.PortNameComboBox.SelectedIndex = 0;
        }

        private void InitBaudrates()
        {
            int[] baudrates = new int[] { 1200, 2400, 4800, 9600, 19200, 38400, 57600 };
            for (int i = 0; i < baudrates.Length; i++)
            {
                this.BaudrateComboBox.Items.Add(baudrates[i]);
            }
            // Index 3 in the list above selects 9600.
            this.BaudrateComboBox.SelectedIndex = 3;
        }

        private void InitValidations()
        {
            string[] validations = new string[] { "8E1", "8E2", "8O1", "8O2", "8N1", "8N2" };
            for (int i = 0; i < validations.Length; i++)
            {
                this.ValidationComboBox.Items.Add(validations[i]);
            }
            // Index 0 selects "8E1".
            this.ValidationComboBox.SelectedIndex = 0;
        }

        private void InitAddrParam()
        {
            this.NetIp.Text = "192.168.1.100";
            this.NetPort.Text = "502";
            this.CommAddr.Text = "0";
        }

        /// <summary>
        /// Handlers are attached before BeginBroadcast so no completion event can be missed.
        /// </summary>
        private void Reading()
        {
            PrepareForProcessing();

            ReadCommAddress645Service service = new ReadCommAddress645Service();
            service.BroadcastCompleted += this.OnReadCompleted;
            service.CommAddressCompleted += this.ServiceOnCommAddressCompleted;

            this._addressParam = BuildAddressParam(service);
            service.BeginBroadcast(this._addressParam);
        }

        private void Writing()
        {
            PrepareForProcessing();

            WriteCommAddress645Service service = new WriteCommAddress645Service();
            service.BroadcastCompleted += this.OnWriteCompleted;

            this._addressParam = BuildAddressParam(service);
            service.BeginBroadcast(this._addressParam);
        }

        private void Cancel()
        {
            this.Close();
        }

        /// <summary>
        /// Detaches itself so this handler runs once per service instance, then restores the
        /// controls before logging and prompting.
        /// </summary>
        private void OnReadCompleted(object sender, AsyncCompletedEventArgs args)
        {
            ReadCommAddress645Service service = sender as ReadCommAddress645Service;
            if (service != null)
            {
                service.BroadcastCompleted -= this.OnReadCompleted;

                EndProcessing();
                if (args.Error != null)
                {
                    LogMangerService.WriteOperateLog(Properties.Resources.Log_ReadAddressFailed);
                    PromptError(args.Error.Message);
                    return;
                }

                LogMangerService.WriteOperateLog(Properties.Resources.Log_ReadAddressSucceeded);
            }
        }

        /// <summary>
        /// Converts the reported address to text and writes it into the address box on the UI
        /// thread with a synchronous Invoke.
        /// </summary>
        private void ServiceOnCommAddressCompleted(object sender, DLT645CommAddressEventArgs e)
        {
            ReadCommAddress645Service service = sender as ReadCommAddress645Service;
            if (service != null)
            {
                service.CommAddressCompleted -= ServiceOnCommAddressCompleted;
                string commId = e.CommAddress.ToString();
                this.Dispatcher.Invoke((Action) delegate
                                                    {
                                                        this.CommAddr.Text = commId;
                });
            }
        }

        private void OnWriteCompleted(object sender, AsyncCompletedEventArgs args)
        {
            WriteCommAddress645Service service = sender as WriteCommAddress645Service;
            if (service != null)
            {
                service.BroadcastCompleted -= this.OnWriteCompleted;

                EndProcessing();
                if (args.Error != null)
                {
                    LogMangerService.WriteOperateLog(Properties.Resources.Log_WriteAddressFailed);
                    PromptError(args.Error.Message);
                    return;
                }

                LogMangerService.WriteOperateLog(Properties.Resources.Log_WriteAddressSucceeded);
            }
        }

        private void ExecuteInUiThread(Action action)
        {
            this.Dispatcher.Invoke(action);
        }

        private void PrepareForProcessing()
        {
            this.SetControlEnableState(false);
            this._isProcessing = true;
        }

        private void PromptError(string errorMessage)
        {
            PromptService.ShowMessageBox(Properties.Resources.Prompt_Info, errorMessage, MessageBoxButton.OK,
                                         MessageImage.Information);
        }

        /// <summary>
        /// Runs on the UI thread and sleeps there for 500 ms before clearing the flag and
        /// re-enabling the controls, so the window is unresponsive for that half second.
        /// </summary>
        private void EndProcessing()
        {
            ExecuteInUiThread(
                () =>
                    {
                        Thread.Sleep(500);
                        this._isProcessing = false;
                        this.SetControlEnableState(true);
                    });
        }

        /// <summary>
        /// Labels are dimmed to 0.4 opacity instead of being disabled, while the inputs and buttons
        /// are disabled.
        /// </summary>
        private void SetControlEnableState(bool state)
        {
            SetControlEnableStateByChangingOpacity(this.PortNameTextBlock, state);
            this.PortNameComboBox.IsEnabled = state;

            SetControlEnableStateByChangingOpacity(this.BaudrateTextBlock, state);
            this.BaudrateComboBox.IsEnabled = state;

            SetControlEnableStateByChangingOpacity(this.ValidationTextBlock, state);
            this.ValidationComboBox.IsEnabled = state;

            SetTimeControlEnableState(state);
            this.CancelButton.IsEnabled = state;
        }

        private void SetTimeControlEnableState(bool state)
        {
            this.CommAddr.IsEnabled = state;
            this.ReadButton.IsEnabled = state;
            this.WriteButton.IsEnabled = state;
        }

        private void SetControlEnableStateByChangingOpacity(UIElement element, bool state)
        {
            element.Opacity = state ? 1d : 0.4;
        }

        /// <summary>
        /// Network mode uses the IP text and the port parsed with int.Parse, which throws on
        /// non-numeric text. Serial mode passes the port name, the parsed baud rate and the framing
        /// string.
        /// </summary>
        private DLT645CommAddressParam BuildAddressParam(ReadCommAddress645Service service)
        {
            DLT645CommAddressParam addressParam = new DLT645CommAddressParam();
            string portName = this.PortNameComboBox.SelectedItem.ToString();
            if (PortNameComboBox.SelectedIndex == 0)//PortNameComboBox个数需与选择对应 
            {
                string hostIp = this.NetIp.Text;
                int port = int.Parse(this.NetPort.Text);
                addressParam.CommSettings = service.BuildCommunicationSettings(hostIp, port);
            }
            else
            {
                string baudrate = this.BaudrateComboBox.SelectedItem.ToString();
                string validation = this.ValidationComboBox.SelectedItem.ToString();
                addressParam.CommSettings = service.BuildCommunicationSettings(portName, int.Parse(baudrate), validation);
            }

            return addressParam;
        }

        private DLT645CommAddressParam BuildAddressParam(WriteCommAddress645Service service)
        {
            DLT645CommAddressParam addressParam = new DLT645CommAddressParam();
            string portName = this.PortNameComboBox.SelectedItem.ToString();
            if (PortNameComboBox.SelectedIndex == 0)//PortNameComboBox个数需与选择对应 
            {
                string hostIp = this.NetIp.Text;
                int port = int.Parse(this.NetPort.Text);
                addressParam.CommSettings = service.BuildCommunicationSettings(hostIp, port);
            }
            else
            {
                string baudrate = this.BaudrateComboBox.SelectedItem.ToString();
                string validation = this.ValidationComboBox.SelectedItem.ToString();
                addressParam.CommSettings = service.BuildCommunicationSettings(portName, int.Parse(baudrate), validation);
            }
            // Unlike the read overload, this one also parses the target address as ulong, e.g. "0"
            // gives 0; non-numeric text throws FormatException.
            addressParam.CommAddress = ulong.Parse(this.CommAddr.Text);

            return addressParam;
        }
    }
}
