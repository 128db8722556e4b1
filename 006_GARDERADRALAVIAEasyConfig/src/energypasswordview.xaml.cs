/*
 * Dialog that writes energy password values to the connected device over Modbus. The constructor
 * uses the device model string to decide whether the user-group field or the negative-energy field
 * is shown, and only visible fields become registers. On confirm, the values are packed into a
 * list of Secret registers. A thread-pool job then switches the shared DLT645 communication
 * settings to the matching Modbus type and station id, reads two key registers to compute the
 * first register's data, writes the merged registers, and restores the settings. A shade covers
 * the window meanwhile and is removed on the UI thread when the job ends.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using GARDERA.DRALAVIA.DLT645Config;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// EnergyPassword.xaml 的交互逻辑
    /// </summary>
    public partial class EnergyPasswordView : Window, IComponentConnector
    {
        string _millisecond;

        public EnergyPasswordView()
        {
            InitializeComponent();
            this.SetWindowStartLocationCenterOwner();
            Loaded += OnLoaded;
            Closing += OnClosing;
            ConfirmButton.Click += ConfigureChangeClick;
            CancelButton.Click += CancelButtonOnClick;

            // The current online device is found through GetConnectedDeviceByCommPara(null), here
            // and again in the worker. The model comparison ignores case because of
            // ToLowerInvariant.
            var connectedDevice = OnlineConfigService.GetConnectedDeviceByCommPara(null);
            var onlineDevice = connectedDevice.OnlineDevice;

            string model = onlineDevice.ModelInfo.Model;
            if (model.ToLowerInvariant().Contains("pmc-336"))
            {
                NegativeEnTextBox.Visibility = Visibility.Collapsed;
            }
            else
            {
                UserGroupTextBox.Visibility = Visibility.Collapsed;
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            WindowHelper.SetWindowIconVisibility(this, false);
            base.OnSourceInitialized(e);
        }

        private void OnLoaded(object sender, RoutedEventArgs args)
        {
            // Default field values. ConfigureChangeClick refuses to continue while any of the four
            // boxes reports IsError, including the hidden one.
            ModbusIdTextBox.Text = "1";
            UserGroupTextBox.Text = "1";
            PositiveEnTextBox.Text = "0";
            NegativeEnTextBox.Text = "0";
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs args)
        {
        }

        private void ConfigureChangeClick(object sender, RoutedEventArgs args)
        {
            if (ModbusIdTextBox.IsError ||
                UserGroupTextBox.IsError ||
                PositiveEnTextBox.IsError ||
                NegativeEnTextBox.IsError
                )
            {
                return;
            }
            ExecCommand();
        }

        private void CancelButtonOnClick(object sender, RoutedEventArgs args)
        {
            Cancel();
        }


        private void Cancel()
        {
            Close();
        }

        private void ExecCommand()
        {
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            List<ModbusReg> regs = new List<ModbusReg>();

            // Register 65510 (four registers, Uint64) is always at index 0 of regs. Its data is
            // filled in later by the worker, which relies on that position.
            ModbusReg register = new ModbusReg(65510, 4);
            register.RegType = ModbusRegType.Secret;
            register.Format = DataFormat.Uint64;
            regs.Add(register);
            if (UserGroupTextBox.Visibility == Visibility.Visible)
            {
                ModbusReg index = new ModbusReg((ushort)65525, 1);
                index.RegType = ModbusRegType.Secret;
                index.Format = DataFormat.Int16;
                index.StoreRegData(Int16.Parse(UserGroupTextBox.Text));
                regs.Add(index);
            }
            if (PositiveEnTextBox.Visibility == Visibility.Visible)
            {
                ModbusReg meter = new ModbusReg((ushort)65526, 2);
                meter.RegType = ModbusRegType.Secret;
                meter.Format = DataFormat.Int32;
                // The text is parsed as a decimal in the current culture, scaled by 100 and
                // truncated to int; for example, 12.345 becomes 1234.
                meter.StoreRegData((int)(decimal.Parse(PositiveEnTextBox.Text) * 100));
                regs.Add(meter);
            }
            if (NegativeEnTextBox.Visibility == Visibility.Visible)
            {
                ModbusReg port = new ModbusReg((ushort)65528, 2);
                port.RegType = ModbusRegType.Secret;
                port.Format = DataFormat.Int32;
                port.StoreRegData((int)(decimal.Parse(NegativeEnTextBox.Text) * 100));
                regs.Add(port);
            }
            // All inputs are parsed on the UI thread, so the worker captures only plain values.
            byte moddbusId = Byte.Parse(ModbusIdTextBox.Text);

            // Captured so the worker thread can run with the same culture and UI culture as the UI
            // thread.
            CultureInfo cultureInfo = Thread.CurrentThread.CurrentCulture;
            CultureInfo uiCultureInfo = Thread.CurrentThread.CurrentUICulture;

            ThreadPool.QueueUserWorkItem(_ =>
            {
                Thread.CurrentThread.CurrentCulture = cultureInfo;
                Thread.CurrentThread.CurrentUICulture = uiCultureInfo;
                ConnectedDevice connectedDevice = OnlineConfigService.GetConnectedDeviceByCommPara(null);
                OnlineDevice onlineDevice = connectedDevice.OnlineDevice;
                DeviceDataAccessor dataAccessor = DeviceDataAccessor.BuildConfigAccessor(onlineDevice.ModelInfo.SupportPackageId, onlineDevice.Device.DevCommService);
                // The write happens only for a DLT645 Modbus accessor; any other accessor goes
                // straight to closing the window.
                if (dataAccessor is DLT645DeviceDataModbusAccessor)
                {
                    CommService service = (dataAccessor as DLT645DeviceDataModbusAccessor).GetCommService();
                    //设置从机站地址，然后读取数据，之后恢复原来的站地址
                    CommunicationSettings commSetting = service.CommSettings;
                    // commSetting is the service's own settings object and is changed in place, so
                    // the original station id and communication type are saved here and restored
                    // after both success and failure.
                    object oldStationAddr = commSetting.DeviceId;
                    CommType oldCommType = commSetting.CommunicationType;
                    object transport = service.DLT645CommService.GetCommTransport();
                    // Force modbus read busno.
                    commSetting.DeviceId = moddbusId;
                    CommService modbusSvr = null;
                    // Each DLT645 communication type maps to its Modbus counterpart, and the new
                    // service reuses the existing transport object (serial port, TCP client or
                    // MQTT client). For any other type modbusSvr stays null, so the first read
                    // inside the try throws and ends in the catch.
                    if (commSetting.CommunicationType == CommType.Dlt645Rtu)
                    {
                        commSetting.CommunicationType = CommType.ModbusRtu;
                        modbusSvr = CommService.BuildCommService(commSetting, "Modbus");
                        // Only the serial variant receives the cancellation token.
                        modbusSvr.RegCommService.ConfigTransport(transport as System.IO.Ports.SerialPort, cancellationTokenSource.Token);
                    }
                    else if (commSetting.CommunicationType == CommType.Dlt645TcpRtu)
                    {
                        commSetting.CommunicationType = CommType.ModbusTcp;
                        modbusSvr = CommService.BuildCommService(commSetting, "Modbus");
                        modbusSvr.RegCommService.ConfigTransport(transport as System.Net.Sockets.TcpClient);
                    }
                    else if (commSetting.CommunicationType == CommType.Dlt645RemoteRtu)
                    {
                        commSetting.CommunicationType = CommType.RemoteRtu;
                        modbusSvr = CommService.BuildCommService(commSetting, "Modbus");
                        modbusSvr.RegCommService.ConfigTransport(transport as ZENRIREX.Modbus.RcMqttClient);
                    }
                    try
                    {
                    // 获取四字节密钥
                    ModbusReg keyReg = new ModbusReg(65001, 2);
                    keyReg.RegType = ModbusRegType.Secret;
                    keyReg.Format = DataFormat.Uint32;
                    modbusSvr.RegCommService.ReadRegisters(keyReg);
                    object ret = keyReg.ParseRegData();
                    // The value read from 65001 is converted to a ulong through its string form
                    // and copied into both 32-bit halves; 0x12345678 gives 0x1234567812345678.
                    ulong key_if = (ulong.Parse(ret.ToString()));
                    ulong x = ((key_if << 32) | (key_if));

                    cancellationTokenSource.Token.ThrowIfCancellationRequested();
                    ModbusReg keyReg2 = new ModbusReg(65514, 4);
                    keyReg2.RegType = ModbusRegType.Secret;
                    keyReg2.Format = DataFormat.Uint64;
                    modbusSvr.RegCommService.ReadRegisters(keyReg2);

                    ulong key_id = (ulong)keyReg2.ParseRegData();

                    // The doubled key is XORed with the 64-bit value read from 65514, and the
                    // result becomes the data of regs[0], which is register 65510.
                    ulong r = x ^ key_id;

                    regs[0].StoreRegData(r);

                    // 合并寄存器
                    var totalRegs = ModbusRegBuilder.MergeRegs(regs);

                        for (int i = 0; i < totalRegs.Count; i++)
                        {
                            cancellationTokenSource.Token.ThrowIfCancellationRequested();
                            Thread.Sleep(AppConfig.CommSettings.ModbusFrameInterval);
                            modbusSvr.RegCommService.WriteRegisters(totalRegs[i]);
                            Thread.Sleep(100);
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception, including cancellation, shows the failure message on the
                        // UI thread and restores the settings; the dialog stays open.
                        ThreadTransform.Invoke(this, () =>
                        {
                            ShowShade(false);
                            PromptService.ShowMessageBox(this, "警告", "写入电能密码失败！", MessageBoxButton.OK, MessageImage.Warn);
                        });
                        commSetting.DeviceId = oldStationAddr;
                        commSetting.CommunicationType = oldCommType;
                        return;
                    }
                    //恢复原来的站地址，包括通讯方式
                    commSetting.DeviceId = oldStationAddr;
                    commSetting.CommunicationType = oldCommType;
                }
                // Reached on success and also when the accessor is not the DLT645 Modbus kind: the
                // shade is removed and the dialog closes.
                ThreadTransform.Invoke(this, () =>
                {
                    ShowShade(false);
                    Close();
                });
            });
            // The shade is shown after the job is queued and is given the token source that the
            // job checks.
            ShowShade(true, "正在写入...", cancellationTokenSource);
        }

        public void ShowShade(bool isShow, string msg = "", CancellationTokenSource source = null)
        {
            // The window's own Shade element and the PromptService shade are always switched
            // together.
            if (isShow)
            {
                Shade.Visibility = Visibility.Visible;
                PromptService.ShowShade(this, msg, source);
            }
            else
            {
                Shade.Visibility = Visibility.Collapsed;
                PromptService.CloseShade();
            }
        }
    }
}
