/*
 * A window that sends a chosen date and time over a serial port through TimeBroadcastingService.
 * It either broadcasts without a device ID or writes to one device ID. OnLoaded fills the port,
 * baud and parity lists and the default values, then copies the text boxes into _regAddr, _time
 * and _millisecond. Those fields hold each box's last valid text, and the MakeXValid methods
 * restore a box from them whenever its text fails a parse check, both on focus loss and before
 * sending. While the sync box is checked, _actionTimer drives UpdateTimeToCurrentSecond to keep
 * the time boxes current. Timing locks the controls and sets _isTiming, which blocks closing until
 * a completion handler calls EndTiming.
 */
using System;
using System.Globalization;
using System.IO.Ports;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 时间广播/校准
    /// </summary>
    public partial class TimeBroadcasting
    {
        /// <summary>
        /// 是否正广播时间
        /// </summary>
        private volatile bool _isTiming;

        /// <summary>
        /// 操作动作定时器
        /// </summary>
        private readonly UiActionTimer _actionTimer;

        /// <summary>
        /// 初始化 <see cref="TimeBroadcasting"/> 窗体的新实例。
        /// </summary>
        public TimeBroadcasting()
        {
            InitializeComponent();
            ControlExtensionMethods.SetWindowStartLocationCenterOwner(this);

            _isTiming = false;
            _actionTimer = new UiActionTimer(1000, UpdateTimeToCurrentSecond);

            // These act as fallbacks until OnLoaded copies the real box contents. _devId is not
            // re-read there, so "1" stays its fallback until a valid ID is entered.
            _devId = "1";
            _regAddr = "60000";

            Loaded += OnLoaded;
            Closing += OnClosing;
            // Input is filtered in two layers. Key-down and text-input filters reject stray
            // characters as they are typed, but they cannot catch out-of-range numbers or
            // malformed times. Those are checked against the whole text when each box loses
            // keyboard focus.
            RegAddrTextBox.PreviewKeyDown += OnPreviewKeyDown;
            TimeTextBox.PreviewKeyDown += OnPreviewKeyDown;
            MillisecondTextBox.PreviewKeyDown += OnPreviewKeyDown;
            DevIdTextBox.PreviewKeyDown += OnPreviewKeyDown;
            RegAddrTextBox.PreviewTextInput += NumberTextBoxOnPreviewTextInput;
            TimeTextBox.PreviewTextInput += TimeTextBoxOnPreviewTextInput;
            MillisecondTextBox.PreviewTextInput += NumberTextBoxOnPreviewTextInput;
            DevIdTextBox.PreviewTextInput += NumberTextBoxOnPreviewTextInput;
            RegAddrTextBox.LostKeyboardFocus += RegAddrTextBoxOnLostKeyboardFocus;
            TimeTextBox.LostKeyboardFocus += TimeTextBoxOnLostKeyboardFocus;
            MillisecondTextBox.LostKeyboardFocus += MillisecondTextBoxOnLostKeyboardFocus;
            DevIdTextBox.LostKeyboardFocus += DevIdTextBoxOnLostKeyboardFocus;
            SynCheckBox.Checked += SynCheckBoxOnChecked;
            SynCheckBox.Unchecked += SynCheckBoxOnUnchecked;
            TimingButton.Click += TimingButtonOnClick;
            CancelButton.Click += CancelButtonOnClick;
        }
        protected override void OnSourceInitialized(EventArgs e)
        {
            // Runs here because the native window handle exists from OnSourceInitialized onward.
            WindowHelper.SetWindowIconVisibility(this, false);
            base.OnSourceInitialized(e);
        }
        #region 重载方法

        /// <summary>
        /// 窗体加载时执行的操作。
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs args)
        {
            // The order matters. InitTimingParam writes the default texts, and only after that are
            // they copied into the fallback fields. Copying first would leave the fields holding
            // empty or stale text.
            InitCommParam();
            InitTimingParam();

            _regAddr = RegAddrTextBox.Text;
            _time = TimeTextBox.Text;
            _millisecond = MillisecondTextBox.Text;
        }

        /// <summary>
        /// 窗体关闭时执行的操作。
        /// </summary>
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs args)
        {
            // Keeps the window open while a broadcast or timing run is in progress, so the
            // completion handler still has its controls to re-enable.
            args.Cancel = _isTiming;
        }

        #endregion

        #region 私有事件

        /// <summary>
        /// 预览键盘按下事件。
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs args)
        {
            // Swallowing Space at key-down keeps it out of all four boxes, alongside the
            // per-character text filters.
            if (args.Key == Key.Space)
            {
                args.Handled = true;
            }
        }

        /// <summary>
        /// 数字文本框预览文本输入事件。
        /// </summary>
        private void NumberTextBoxOnPreviewTextInput(object sender, TextCompositionEventArgs args)
        {
            // Accepts only input text that parses as an unsigned integer, so a typed '-', '+',
            // letter or ':' is dropped.
            if (!uint.TryParse(args.Text, out _))
            {
                args.Handled = true;
            }
        }

        /// <summary>
        /// 时间文本框预览文本输入事件。
        /// </summary>
        private void TimeTextBoxOnPreviewTextInput(object sender, TextCompositionEventArgs args)
        {
            // Same digit filter as the number boxes, plus ':' so HH:mm:ss can be typed.
            if (!uint.TryParse(args.Text, out _) && args.Text != ":")
            {
                args.Handled = true;
            }
        }

        /// <summary>
        /// 寄存器地址文本框失去键盘焦点事件。
        /// </summary>
        private void RegAddrTextBoxOnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs args)
        {
            MakeRegAddrValid();
        }

        /// <summary>
        /// 时间文本框失去键盘焦点事件。
        /// </summary>
        private void TimeTextBoxOnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs args)
        {
            MakeTimeValid();
        }

        /// <summary>
        /// 毫秒文本框失去键盘焦点事件。
        /// </summary>
        private void MillisecondTextBoxOnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs args)
        {
            MakeMillisecondValid();
        }

        /// <summary>
        /// 设备 ID 文本框失去键盘焦点事件。
        /// </summary>
        private void DevIdTextBoxOnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs args)
        {
            MakeDevIdValid();
        }

        /// <summary>
        /// 同步当前时间复选框被选中事件。
        /// </summary>
        private void SynCheckBoxOnChecked(object sender, RoutedEventArgs args)
        {
            ToggleSyncTime();
        }

        /// <summary>
        /// 同步当前时间复选框取消选中事件。
        /// </summary>
        private void SynCheckBoxOnUnchecked(object sender, RoutedEventArgs args)
        {
            ToggleSyncTime();
        }

        /// <summary>
        /// 校准按钮单击事件。
        /// </summary>
        private void TimingButtonOnClick(object sender, RoutedEventArgs args)
        {
            Timing();
        }

        /// <summary>
        /// 取消按钮单击事件。
        /// </summary>
        private void CancelButtonOnClick(object sender, RoutedEventArgs args)
        {
            Cancel();
        }

        #endregion

        #region 控件初始化与验证

        /// <summary>
        /// 初始化窗体的通信参数。
        /// </summary>
        private void InitCommParam()
        {
            InitPortNames();
            InitBaudrates();
            InitValidations();
        }

        /// <summary>
        /// 初始化串口名称。
        /// </summary>
        private void InitPortNames()
        {
            try
            {
                // If enumeration throws or finds no ports, the send button is disabled. That keeps
                // the Build*Param methods, which call ToString on SelectedItem, from being reached
                // through the button without a port.
                string[] portNames = SerialPort.GetPortNames();
                for (int i = 0; i < portNames.Length; i++)
                {
                    PortNameComboBox.Items.Add(portNames[i]);
                }

                if (portNames.Length == 0)
                {
                    TimingButton.IsEnabled = false;
                }
            }
            catch (Exception)
            {
                TimingButton.IsEnabled = false;
            }

            PortNameComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// 初始化串口波特率。
        /// </summary>
        private void InitBaudrates()
        {
            int[] baudrates = { 1200, 2400, 4800, 9600, 19200, 38400, 57600 };
            for (int i = 0; i < baudrates.Length; i++)
            {
                BaudrateComboBox.Items.Add(baudrates[i]);
            }

            // Index 3 selects 9600 from the list above.
            BaudrateComboBox.SelectedIndex = 3;
        }

        /// <summary>
        /// 初始化串口校验。
        /// </summary>
        private void InitValidations()
        {
            string[] validations = { "8E1", "8E2", "8O1", "8O2", "8N1", "8N2" };
            for (int i = 0; i < validations.Length; i++)
            {
                ValidationComboBox.Items.Add(validations[i]);
            }

            // Index 0 selects the first entry. These strings are passed unchanged to
            // BuildCommunicationSettings.
            ValidationComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// 初始化窗体的校准参数。
        /// </summary>
        private void InitTimingParam()
        {
            // Same register address as the constructor's default for _regAddr.
            RegAddrTextBox.Text = "60000";
            // Fills the date picker, the HH:mm:ss box and the millisecond box from the current
            // time.
            UpdateTime(DateTime.Now);
            SynCheckBox.IsChecked = false;
        }

        /// <summary>
        /// 是所有参数均有效。
        /// </summary>
        private void MakeAllParamValid()
        {
            // Each check is independent, so the order does not matter. PrepareForTiming calls this
            // so the int.Parse, ushort.Parse and ParseExact calls in the Build*Param methods see
            // text that has passed these checks.
            MakeRegAddrValid();
            MakeDevIdValid();
            MakeTimeValid();
            MakeMillisecondValid();
        }

        /// <summary>
        /// 是寄存器起始地址参数有效。
        /// </summary>
        private void MakeRegAddrValid()
        {
            // The address must fit a ushort (0 to 65535). For example, "70000" fails and the box
            // reverts to the last valid text, such as "60000".
            if (!ushort.TryParse(RegAddrTextBox.Text, out _))
            {
                RegAddrTextBox.Text = _regAddr;
                return;
            }

            _regAddr = RegAddrTextBox.Text;
        }

        /// <summary>
        /// 是设备 ID 参数有效。
        /// </summary>
        private void MakeDevIdValid()
        {
            // Parsing as a byte rejects negatives and values above 255. The range check then
            // narrows the ID to 1 through 247: "0" and "248" revert, while "247" is kept.
            if (!byte.TryParse(DevIdTextBox.Text, out var value))
            {
                DevIdTextBox.Text = _devId;
                return;
            }

            if (value <= 0 || value > 247)
            {
                DevIdTextBox.Text = _devId;
                return;
            }

            _devId = DevIdTextBox.Text;
        }

        /// <summary>
        /// 是时间参数有效。
        /// </summary>
        private void MakeTimeValid()
        {
            try
            {
                // ParseExact throws on any mismatch with HH:mm:ss. For example, "25:00:00" fails
                // on the hour and the box reverts to _time.
                DateTime.ParseExact(TimeTextBox.Text, "HH:mm:ss", CultureInfo.InvariantCulture);
                _time = TimeTextBox.Text;
            }
            catch (Exception)
            {
                TimeTextBox.Text = _time;
            }
        }

        /// <summary>
        /// 是毫秒参数有效。
        /// </summary>
        private void MakeMillisecondValid()
        {
            // Milliseconds must be 0 to 999. For example, "999" is kept and "1000" reverts to
            // _millisecond.
            if (!uint.TryParse(MillisecondTextBox.Text, out var value) || value >= 1000)
            {
                MillisecondTextBox.Text = _millisecond;
                return;
            }

            _millisecond = MillisecondTextBox.Text;
        }
        #endregion
        #region 同步时间

        /// <summary>
        /// 切换同步时间。
        /// </summary>
        private void ToggleSyncTime()
        {
            // IsChecked is a nullable bool, so the indeterminate state counts as unchecked.
            if (SynCheckBox.IsChecked ?? false)
            {
                // Manual time entry is locked while the timer overwrites those boxes.
                SetTimeControlEnableState(false);
                _actionTimer.Start();
            }
            else
            {
                // The timer stops before the boxes are re-enabled, so a pending tick cannot
                // overwrite what the user starts typing.
                _actionTimer.Stop();
                SetTimeControlEnableState(true);
            }
        }

        /// <summary>
        /// 更新并显示时间到界面。
        /// </summary>
        private void UpdateTime(DateTime time)
        {
            DatePicker.SelectedDate = time;
            TimeTextBox.Text = time.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
            MillisecondTextBox.Text = time.Millisecond.ToString();
        }

        /// <summary>
        /// 将时间更新到当前实际时间的秒部分。
        /// </summary>
        private void UpdateTimeToCurrentSecond()
        {
            var now = DateTime.Now;
            // Milliseconds are dropped, so each tick shows a millisecond value of 0. For example,
            // 10:15:42.731 is displayed as 10:15:42 with 0.
            UpdateTime(new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second));
        }

        #endregion

        /// <summary>
        /// 广播/校准时间。
        /// </summary>
        private void Timing()
        {
            // Validates every box and locks the UI before any parameters are built from the text
            // boxes.
            PrepareForTiming();

            if (BroadcastingCheckbox != null)
            {
                // When checked, the time is broadcast with parameters built without a device ID.
                // Otherwise it is written to the single ID in DevIdTextBox.
                if (BroadcastingCheckbox.IsChecked ?? false)
                {
                    var service = new TimeBroadcastingService();
                    // The handler is attached before Begin* is called so the completion is not
                    // missed. The handler detaches itself when it runs.
                    service.BroadcastCompleted += OnBroadcastCompleted;
                    var param = BuildTimeBroadcastingParam(service);
                    service.BeginBroadcast(param);
                }
                else
                {
                    var service = new TimeBroadcastingService();
                    service.TimingCompleted += OnTimingCompleted;
                    var param = BuildTimingParam(service);
                    service.BeginTiming(param);
                }
            }
        }

        /// <summary>
        /// 取消广播/校准。
        /// </summary>
        private void Cancel()
        {
            Close();
        }

        /// <summary>
        /// 广播时间完毕后执行的操作。
        /// </summary>
        private void OnBroadcastCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs args)
        {
            // The service is recovered from the sender so this handler can be detached from that
            // same instance.
            if (sender is TimeBroadcastingService service)
            {
                service.BroadcastCompleted -= OnBroadcastCompleted;
                // EndTiming runs before the error check, so the controls come back and closing is
                // allowed on both success and failure.
                EndTiming();

                if (args.Error != null)
                {
                    LogMangerService.WriteOperateLog(Properties.Resources.Log_TimeBroadcastFailed);
                    PromptError(args.Error.Message);
                    return;
                }
                LogMangerService.WriteOperateLog(Properties.Resources.Log_TimeBroadcastSucceeded);
            }
        }
        /// <summary>
        /// 校准时间完毕后执行的操作。
        /// </summary>
        private void OnTimingCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs args)
        {
            if (sender is TimeBroadcastingService service)
            {
                // Mirrors OnBroadcastCompleted for the single-device timing path.
                service.TimingCompleted -= OnTimingCompleted;
                EndTiming();

                if (args.Error != null)
                {
                    LogMangerService.WriteOperateLog(Properties.Resources.Log_TimingFailed);
                    PromptError(args.Error.Message);
                    return;
                }
                LogMangerService.WriteOperateLog(Properties.Resources.Log_TimingSucceeded);
            }
        }

        /// <summary>
        /// 在界面线程中执行操作。
        /// </summary>
        /// <param name="action">要执行的操作。</param>
        private void ExecuteInUiThread(Action action)
        {
            // Dispatcher.Invoke runs the action on the UI thread and blocks the caller until it
            // has finished.
            Dispatcher.Invoke(action);
        }

        /// <summary>
        /// 将准备开始广播/校准时间。
        /// </summary>
        private void PrepareForTiming()
        {
            // _isTiming is set only after validation and locking, so a close attempt during a run
            // is refused.
            MakeAllParamValid();
            SetControlEnableState(false);
            _isTiming = true;
        }

        /// <summary>
        /// 弹出错误提示窗口。
        /// </summary>
        /// <param name="errorMessage">错误消息。</param>
        private void PromptError(string errorMessage)
        {
            PromptService.ShowMessageBox(Properties.Resources.Prompt_Info, errorMessage, System.Windows.MessageBoxButton.OK, MessageImage.Information);
        }

        /// <summary>
        /// 广播/校准时间结束。
        /// </summary>
        private void EndTiming()
        {
            ExecuteInUiThread(() =>
            {
                // The 500 ms pause runs on the UI thread inside Invoke, so the window stays
                // unresponsive for that time before the controls are re-enabled.
                Thread.Sleep(500);
                _isTiming = false;
                SetControlEnableState(true);
            });
        }

        #region 控件使能
        /// <summary>
        /// 设置控件状态。
        /// </summary>
        private void SetControlEnableState(bool state)
        {
            // Each label is dimmed through its opacity while its matching input is disabled.
            SetControlEnableStateByChangingOpacity(PortNameTextBlock, state);
            PortNameComboBox.IsEnabled = state;

            SetControlEnableStateByChangingOpacity(BaudrateTextBlock, state);
            BaudrateComboBox.IsEnabled = state;

            SetControlEnableStateByChangingOpacity(ValidationTextBlock, state);
            ValidationComboBox.IsEnabled = state;

            SetControlEnableStateByChangingOpacity(RegAddrTextBlock, state);
            RegAddrTextBox.IsEnabled = state;

            SynCheckBox.IsEnabled = state;
            SetControlEnableStateByChangingOpacity(DateTimeTextBlock, state);
            // The time boxes are only touched when sync is unchecked, so ending a run does not
            // re-enable boxes the sync timer is feeding. A null IsChecked also skips this block.
            if (SynCheckBox.IsChecked == false)
            {
                DatePicker.IsEnabled = state;
                TimeTextBox.IsEnabled = state;
                MillisecondTextBox.IsEnabled = state;
            }

            SetControlEnableStateByChangingOpacity(BroadcastingTextBlock, state);
            BroadcastingCheckbox.IsEnabled = state;
            SetControlEnableStateByChangingOpacity(DevIdTextBlock, state);
            // The device ID box is left alone unless broadcasting is unchecked, matching the
            // BroadcastingCheckbox handlers below.
            if (BroadcastingCheckbox.IsChecked == false)
            {
                DevIdTextBox.IsEnabled = state;
            }
            TimingButton.IsEnabled = state;
            CancelButton.IsEnabled = state;
        }

        /// <summary>
        /// 设置时间控件状态。
        /// </summary>
        private void SetTimeControlEnableState(bool state)
        {
            DatePicker.IsEnabled = state;
            TimeTextBox.IsEnabled = state;
            MillisecondTextBox.IsEnabled = state;
        }

        /// <summary>
        /// 设置控件状态（通过改变透明度（影响视觉效果））。
        /// </summary>
        private void SetControlEnableStateByChangingOpacity(UIElement element, bool state)
        {
            // 0.4 opacity marks a disabled control; full opacity marks an enabled one.
            element.Opacity = state ? 1 : 0.4;
        }
        #endregion

        /// <summary>
        /// 构建时间广播参数。
        /// </summary>
        /// <param name="service">时间广播服务。。</param>
        /// <returns>构建出来的时间广播参数。</returns>
        private TimeBroadcastingParam BuildTimeBroadcastingParam(TimeBroadcastingService service)
        {
            var param = new TimeBroadcastingParam();

            var portName = PortNameComboBox.SelectedItem.ToString();
            var baudrate = BaudrateComboBox.SelectedItem.ToString();
            var validation = ValidationComboBox.SelectedItem.ToString();
            // The baud item is a boxed int from InitBaudrates, so ToString followed by int.Parse
            // returns the same number.
            param.CommSettings = service.BuildCommunicationSettings(portName, int.Parse(baudrate), validation);
            param.TimeRegStartAddr = ushort.Parse(RegAddrTextBox.Text);
            // In sync mode the time is read at build time, so it carries the current milliseconds
            // rather than the 0 that is displayed.
            if (SynCheckBox.IsChecked ?? false)
            {
                param.Time = DateTime.Now;
            }
            else
            {
                // Falls back to today's date when no date is picked.
                var date = DatePicker.SelectedDate ?? DateTime.Now;
                // D3 pads the milliseconds to match "fff". For example, "5" becomes
                // "12:30:00.005", whereas "12:30:00.5" would not match.
                var time = DateTime.ParseExact(
                    $"{TimeTextBox.Text}.{int.Parse(MillisecondTextBox.Text):D3}",
                    "HH:mm:ss.fff",
                    CultureInfo.InvariantCulture);
                // The year, month and day come from the picker. The time of day comes from the
                // parsed string, whose own date is discarded.
                param.Time = new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second, time.Millisecond);
            }

            return param;
        }

        /// <summary>
        /// 构建时间校准参数。
        /// </summary>
        /// <param name="service">时间广播服务。</param>
        /// <returns>构建出来的时间广播参数。</returns>
        private TimeBroadcastingParam BuildTimingParam(TimeBroadcastingService service)
        {
            // Same as BuildTimeBroadcastingParam, except that it also passes the device ID to
            // BuildCommunicationSettings.
            var param = new TimeBroadcastingParam();

            var portName = PortNameComboBox.SelectedItem.ToString();
            var baudrate = BaudrateComboBox.SelectedItem.ToString();
            var validation = ValidationComboBox.SelectedItem.ToString();
            // MakeDevIdValid has already limited this text to 1 through 247. It is passed on as a
            // string.
            var devId = DevIdTextBox.Text.Trim();
            param.CommSettings = service.BuildCommunicationSettings(portName, int.Parse(baudrate), validation, devId);
            param.TimeRegStartAddr = ushort.Parse(RegAddrTextBox.Text);
            if (SynCheckBox.IsChecked ?? false)
            {
                param.Time = DateTime.Now;
            }
            else
            {
                var date = DatePicker.SelectedDate ?? DateTime.Now;
                var time = DateTime.ParseExact(
                    $"{TimeTextBox.Text}.{int.Parse(MillisecondTextBox.Text):D3}",
                    "HH:mm:ss.fff",
                    CultureInfo.InvariantCulture);
                param.Time = new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second, time.Millisecond);
            }

            return param;
        }

        private void BroadcastingCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            // The null checks skip the update when either element is not yet assigned. The device
            // ID box is enabled exactly when broadcasting is unchecked.
            if(BroadcastingCheckbox != null && DevIdTextBox != null)
            {
                DevIdTextBox.IsEnabled = BroadcastingCheckbox.IsChecked == false;
            }
        }

        private void BroadcastingCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (BroadcastingCheckbox != null && DevIdTextBox != null)
            {
                // Identical to the Checked handler, so either event sets the state from the
                // current IsChecked value.
                DevIdTextBox.IsEnabled = BroadcastingCheckbox.IsChecked == false;
            }
        }

        #region 私有字段

        /// <summary>
        /// Each field holds the last text that passed its MakeXValid check and is used to restore
        /// that box when new text fails.
        /// </summary>
        private string _regAddr;
        private string _devId;
        private string _time;
        private string _millisecond;

        #endregion
    }
}
