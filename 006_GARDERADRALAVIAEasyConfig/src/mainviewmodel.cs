/*
 * MainViewModel backs the main window, turning events from OnlineConfigService, CommStateService,
 * OfflineConfigService and DockerMangerService into the connection state, the status bar entries,
 * the send and receive indicator flags and the main window title. Most handlers marshal their work
 * onto the main window's thread through ThreadTransform. It also runs a modal shade dialog that
 * stays up for at least 500 ms, and a progress overlay switched by two flags. The shade methods
 * share _shadeView and _timer, so CloseShade needs an earlier ShowShade, because it reads the
 * stopwatch that ShowShade starts.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using GARDERA.DRALAVIA.EasyConfig.Properties;
using GARDERA.ZENRIREX.Framework.Presentation;
using GARDERA.DRALAVIA.Toolkits;

namespace GARDERA.DRALAVIA.EasyConfig
{
  /// <summary>
  /// 主菜单视图的视图模型
  /// </summary>
  public class MainViewModel : BaseViewModel
  {
    #region 构造函数
    /// <summary>
    /// The indicator timers are created before any event is subscribed, because OnCommDataSent and
    /// OnCommDataReceived start them.
    /// </summary>
    public MainViewModel()
    {
      _progressViewModel = new ProgressFrmViewModel();
      _isShowProgress = false;
      _currentState = CommState.Idle;
      _sendState = false;
      _receiveState = false;
      StatusBarCollection = new ObservableCollection<StatusBarItem>();
      InitialStateTimer();
      OnlineConfigService.CommStateChanged += OnCommStateChanged;
      OnlineConfigService.ConnectCompleted += OnConnectCompleted;
      OnlineConfigService.DisconnectCompleted += OnDisconnectCompleted;
      // The online and offline config services share one title handler, so whichever raises last
      // sets the title.
      OnlineConfigService.SelectedConfigChangd += OnSelectedConfigChangd;
      CommStateService.CommDataSent += OnCommDataSent;
      CommStateService.CommDataReceived += OnCommDataReceived;
      CommStateService.ConnectDeviceInfoChanged += OnConnectDeviceInfoChanged;
      OfflineConfigService.SelectedConfigChangd += OnSelectedConfigChangd;
      DockerMangerService.ViewSelectedChanged += OnViewSelectedChanged;
    }
    #endregion

    #region 属性
    /// <summary>
    /// Set true by ShowShade when the main window owns the shade, and by ShowProgress. Like every
    /// setter here, it raises Notify only when the value actually changes.
    /// </summary>
    public bool IsShowShadeBackground
    {
      get { return _isShowShadeBackground; }
      set
      {
        if (_isShowShadeBackground != value)
        {
          _isShowShadeBackground = value;
          Notify("IsShowShadeBackground");
        }
      }
    }
    public bool IsShowProgress
    {
      get { return _isShowProgress; }
      set
      {
        if (_isShowProgress != value)
        {
          _isShowProgress = value;
          Notify("IsShowProgress");
        }
      }
    }
    public CommState CurrentState
    {
      get { return _currentState; }
      set
      {
        if (_currentState != value)
        {
          _currentState = value;
          Notify("CurrentState");
        }
      }
    }
    /// <summary>
    /// Set true by each data-sent event and flipped back by _sendStateTimer about 200 ms later.
    /// </summary>
    public bool SendState
    {
      get { return _sendState; }
      set
      {
        if (_sendState != value)
        {
          _sendState = value;
          Notify("SendState");
        }
      }
    }
    public bool ReceiveState
    {
      get { return _receiveState; }
      set
      {
        if (_receiveState != value)
        {
          _receiveState = value;
          Notify("ReceiveState");
        }
      }
    }
    /// <summary>
    /// Filled with four lines in turn: device model, protocol type, protocol version and software
    /// version, all read from the connected device that matches AppConfig.CommSettings.
    /// </summary>
    public ObservableCollection<StatusBarItem> StatusBarCollection { get; set; }
    /// <summary>
    /// The progress overlay's view model, driven by ShowProgress, SetProgress and CloseProgress.
    /// </summary>
    public ProgressFrmViewModel ProgressViewModel
    {
      get { return _progressViewModel; }
    }
    #endregion

    #region 方法
    /// <summary>
    /// Does nothing while a shade is already open. The background shading is turned on only when no
    /// parent is given and the main window is a MainWindow. If neither holds, the shade has no
    /// owner.
    /// </summary>
    public void ShowShade(Window parent = null, string msg = "", CancellationTokenSource source = null)
    {
      if (_shadeView == null)
      {
        // Started before the dialog opens, so that CloseShade can measure how long the shade has
        // been visible.
        _timer = Stopwatch.StartNew();
        _shadeView = new ShadeView(msg, source);
        if (parent == null)
        {
          MainWindow window = WorkbenchSingleton.MainWindow as MainWindow;
          if (window != null)
          {
            IsShowShadeBackground = true;
            _shadeView.Owner = window;
          }
        }
        else
        {
          _shadeView.Owner = parent;
        }
        // ShowDialog blocks this caller until the shade is closed, so CloseShade has to come from
        // another thread or from a dispatcher callback.
        _shadeView.ShowDialog();
      }
    }
    /// <summary>
    /// Same flow as the overload above, but the shade gets a cancel callback instead of a
    /// CancellationTokenSource.
    /// </summary>
    public void ShowShade(Window parent = null, string msg = "", Action cancelMethod = null)
    {
      if (_shadeView == null)
      {
        _timer = Stopwatch.StartNew();
        _shadeView = new ShadeView(msg, cancelMethod);
        if (parent == null)
        {
          MainWindow window = WorkbenchSingleton.MainWindow as MainWindow;
          if (window != null)
          {
            IsShowShadeBackground = true;
            _shadeView.Owner = window;
          }
        }
        else
        {
          _shadeView.Owner = parent;
        }
        _shadeView.ShowDialog();
      }
    }
    /// <summary>
    /// Does nothing when no shade is open.
    /// </summary>
    public void RefreshShadeMsg(string msg)
    {
      if (_shadeView != null)
      {
        _shadeView.SetMessage(msg);
      }
    }
    /// <summary>
    /// Keeps the shade up for at least 500 ms. For example, closing after 120 ms makes a pool
    /// thread sleep 380 ms and then close the shade on the main window's thread. At 500 ms or more,
    /// the shade closes at once on the calling thread. actionAfterClosed runs only if a shade was
    /// still open when it closed.
    /// </summary>
    public void CloseShade(Action actionAfterClosed = null)
    {
      _timer.Stop();
      long elapsedTime = _timer.ElapsedMilliseconds;
      if (elapsedTime < 500)
      {
        // uiCulture captures CurrentCulture and culture captures CurrentUICulture. Each is written
        // back to the same property below, so the pool thread and the UI callback run with the
        // caller's cultures.
        CultureInfo uiCulture = Thread.CurrentThread.CurrentCulture;
        CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
        ThreadPool.QueueUserWorkItem(o =>
        {
          Thread.CurrentThread.CurrentCulture = uiCulture;
          Thread.CurrentThread.CurrentUICulture = culture;
          // The result is always positive, because this branch is entered only when elapsedTime is
          // below 500.
          Thread.Sleep(TimeSpan.FromMilliseconds(500 - elapsedTime));
          ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, new Action(() =>
          {
            Thread.CurrentThread.CurrentCulture = uiCulture;
            Thread.CurrentThread.CurrentUICulture = culture;
            // The shade may already have been closed during the wait, for example by
            // CloseShadeImmediately. In that case nothing happens, and the after-close action is
            // skipped too.
            if (_shadeView != null)
            {
              _shadeView.Close();
              _shadeView = null;
              IsShowShadeBackground = false;
              if (actionAfterClosed != null)
              {
                actionAfterClosed();
              }
            }
          }), true);
        });
      }
      else if (_shadeView != null)
      {
        _shadeView.Close();
        _shadeView = null;
        IsShowShadeBackground = false;
        if (actionAfterClosed != null)
        {
          actionAfterClosed();
        }
      }
    }
    /// <summary>
    /// Closes without the 500 ms minimum and never runs an after-close action. It checks both
    /// fields for null, so it can be called when no shade was ever shown.
    /// </summary>
    public void CloseShadeImmediately()
    {
      if (_timer != null)
      {
        _timer.Stop();
      }
      if (_shadeView != null)
      {
        _shadeView.Close();
        _shadeView = null;
        IsShowShadeBackground = false;
      }
    }
    /// <summary>
    /// Both flags are set before the progress view model starts, so SetProgress calls that follow
    /// are forwarded.
    /// </summary>
    public void ShowProgress(string message, CancellationTokenSource source, double max, bool isShow = true)
    {
      IsShowShadeBackground = true;
      IsShowProgress = true;
      _progressViewModel.Start(message, source, max, isShow);
    }
    public void SetProgress(double value, double max)
    {
      // Updates that arrive after CloseProgress, or while the shade background is off, are
      // dropped.
      if (_isShowShadeBackground && _isShowProgress)
      {
        _progressViewModel.SetProgress(value, max);
      }
    }
    /// <summary>
    /// Only hides the overlay. It does not reset _progressViewModel, and it clears the shade
    /// background flag even if a shade dialog set it.
    /// </summary>
    public void CloseProgress()
    {
      IsShowShadeBackground = false;
      IsShowProgress = false;
    }
    public override void RefreshView()
    {
      
    }
    #endregion

    #region 私有方法
    /// <summary>
    /// An interval of 20000 * 100 ticks is 2,000,000 × 100 ns, which is 200 ms. Each timer fires
    /// once and then stops itself, so an indicator lit by a data event goes dark about 200 ms
    /// later.
    /// </summary>
    private void InitialStateTimer()
    {
      _sendStateTimer = new DispatcherTimer();
      _sendStateTimer.Interval = new TimeSpan(20000 * 100);  // Time interval
      _sendStateTimer.Tick += (sender, args) =>
        {
          // Toggling rather than assigning false works because the data handler set the flag true
          // just before starting the timer.
          SendState = !_sendState;
          _sendStateTimer.Stop();
        };
      _receiveStateTimer = new DispatcherTimer();
      _receiveStateTimer.Interval = new TimeSpan(20000 * 100);  // Time interval
      _receiveStateTimer.Tick += (sender, args) =>
      {
        ReceiveState = !_receiveState;
        _receiveStateTimer.Stop();
      };
    }

    /// <summary>
    /// Runs asynchronously on the main window's thread. The status bar is cleared and rebuilt only
    /// for the Normal, Exception and Idle states, and both branches add the same four lines. Any
    /// other state, a missing CommSettings or no matching device leaves the bar empty.
    /// </summary>
    private void OnCommStateChanged(object sender, CommStateChangedEventArgs arg)
    {
      ThreadTransform.BeginInvoke(WorkbenchSingleton.MainWindow, new Action(() =>
        {
          CurrentState = arg.State;
          StatusBarCollection.Clear();
          CommunicationSettings commSettings = AppConfig.CommSettings;
          if (commSettings != null)
          {
            ConnectedDevice connectedDevice = OnlineConfigService.GetConnectedDeviceByCommPara(commSettings);
            if (connectedDevice != null)
            {
              DeviceModelInfo modelInfo = connectedDevice.OnlineDevice.ModelInfo;
              DeviceInfo deviceInfo = connectedDevice.OnlineDevice.Device;
              if (arg.State == CommState.Normal)
              {
                StatusBarCollection.Add(new StatusBarItem { Content = string.Format(Resources.Main_Status_Dev, modelInfo.Model) });
                StatusBarCollection.Add(new StatusBarItem { Content = string.Format(Resources.Main_Status_ProtocolType, modelInfo.Protocol) });
                StatusBarCollection.Add(new StatusBarItem { Content = string.Format(Resources.Main_Status_ProtocolVer, modelInfo.ProtocolVersion) });
                StatusBarCollection.Add(new StatusBarItem { Content = string.Format(Resources.Main_Status_SoftVer, deviceInfo.SoftwareVersion) });
              }
              else if (arg.State == CommState.Exception || arg.State == CommState.Idle)
              {
                StatusBarCollection.Add(new StatusBarItem { Content = string.Format(Resources.Main_Status_Dev, modelInfo.Model) });
                StatusBarCollection.Add(new StatusBarItem { Content = string.Format(Resources.Main_Status_ProtocolType, modelInfo.Protocol) });
                StatusBarCollection.Add(new StatusBarItem { Content = string.Format(Resources.Main_Status_ProtocolVer, modelInfo.ProtocolVersion) });
                StatusBarCollection.Add(new StatusBarItem { Content = string.Format(Resources.Main_Status_SoftVer, deviceInfo.SoftwareVersion) });
              }
            }
          }
        }), true);
    }
    /// <summary>
    /// Acts only on a connection that succeeded and was not cancelled. Any other outcome leaves the
    /// state and the bar unchanged. Lines are added without clearing the bar first.
    /// </summary>
    private void OnConnectCompleted(object sender, AsyncCompletedEventArgs arg)
    {
      ThreadTransform.BeginInvoke(WorkbenchSingleton.MainWindow, new Action(() =>
      {
        if (!arg.Cancelled && arg.Error == null)
        {
          CurrentState = CommState.Normal;
          CommunicationSettings commSettings = AppConfig.CommSettings;
          if (commSettings != null)
          {
            ConnectedDevice connectedDevice = OnlineConfigService.GetConnectedDeviceByCommPara(commSettings);
            if (connectedDevice != null)
            {
              DeviceModelInfo modelInfo = connectedDevice.OnlineDevice.ModelInfo;
              DeviceInfo deviceInfo = connectedDevice.OnlineDevice.Device;
              StatusBarCollection.Add(new StatusBarItem { Content = string.Format(Resources.Main_Status_Dev, modelInfo.Model) });
              StatusBarCollection.Add(new StatusBarItem { Content = string.Format(Resources.Main_Status_ProtocolType, modelInfo.Protocol) });
              StatusBarCollection.Add(new StatusBarItem { Content = string.Format(Resources.Main_Status_ProtocolVer, modelInfo.ProtocolVersion) });
              StatusBarCollection.Add(new StatusBarItem { Content = string.Format(Resources.Main_Status_SoftVer, deviceInfo.SoftwareVersion) });
            }
          }
        }
      }), true);
    }
    /// <summary>
    /// Resets the state and empties the bar whether or not the disconnect reported an error.
    /// </summary>
    private void OnDisconnectCompleted(object sender, AsyncCompletedEventArgs arg)
    {
      ThreadTransform.BeginInvoke(WorkbenchSingleton.MainWindow, new Action(() =>
      {
        CurrentState = CommState.Idle;
        StatusBarCollection.Clear();
      }), true);
    }
    /// <summary>
    /// Uses synchronous Invoke, unlike the other handlers. An empty path shows only the software
    /// name. If UserState is not a string, filepath is null, which does not equal string.Empty, so
    /// the title becomes " - " followed by the name.
    /// </summary>
    private void OnSelectedConfigChangd(object sender, AsyncCompletedEventArgs arg)
    {
      string filepath = arg.UserState as string;
      if (filepath == string.Empty)
      {
        ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, new Action(() =>
        {
          WorkbenchSingleton.MainWindow.Title = Resources.Main_SoftName;
        }), true);
      }
      else
      {
        ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, new Action(() =>
        {
          WorkbenchSingleton.MainWindow.Title = filepath + " - " + Resources.Main_SoftName;
        }), true);
      }
    }
    /// <summary>
    /// The device view is checked first. An online device gives the title "name - model" and an
    /// offline file gives "path - name", with the bare name as the fallback. If neither view is
    /// selected, the title is left as it was.
    /// </summary>
    private void OnViewSelectedChanged(object sender, EventArgs arg)
    {
      if (DockerMangerService.GetDeviceViewSelected())
      {
        ThreadTransform.BeginInvoke(WorkbenchSingleton.MainWindow, new Action(() =>
        {
          Uri fileUri = OnlineConfigService.GetCurrentNodeUri();
          if (fileUri != null)
          {
            ConnectedDevice connectedDevice = OnlineConfigService.GetConnectedDeviceByUri(fileUri);
            if (connectedDevice != null)
            {
              WorkbenchSingleton.MainWindow.Title = Resources.Main_SoftName + " - " + connectedDevice.OnlineDevice.ModelInfo.Model;
            }
            else
            {
              WorkbenchSingleton.MainWindow.Title = Resources.Main_SoftName;
            }
          }
          else
          {
            WorkbenchSingleton.MainWindow.Title = Resources.Main_SoftName;
          }
        }), true);
      }
      else if (DockerMangerService.GetConfigViewSelected())
      {
        ThreadTransform.BeginInvoke(WorkbenchSingleton.MainWindow, new Action(() =>
        {
          Uri fileUri = OfflineConfigService.GetCurrentNodeUri();
          if (fileUri != null)
          {
            OpenedConfigFile configFile = OfflineConfigService.GetConfigFileByUri(fileUri);
            if (configFile != null)
            {
              WorkbenchSingleton.MainWindow.Title = configFile.OfflineDevice.FilePath + " - " + Resources.Main_SoftName;
            }
            else
            {
              WorkbenchSingleton.MainWindow.Title = Resources.Main_SoftName;
            }
          }
          else
          {
            WorkbenchSingleton.MainWindow.Title = Resources.Main_SoftName;
          }
        }), true);
      }
    }
    /// <summary>
    /// The timer starts only if it is not already running, so a burst of events keeps the indicator
    /// lit for about 200 ms after the first event, not the last one.
    /// </summary>
    private void OnCommDataReceived(object sender, EventArgs eventArgs)
    {
      ReceiveState = true;
      if (!_receiveStateTimer.IsEnabled)
      {
        _receiveStateTimer.Start();
      }
    }
    private void OnCommDataSent(object sender, EventArgs eventArgs)
    {
      SendState = true;
      if (!_sendStateTimer.IsEnabled)
      {
        _sendStateTimer.Start();
      }
    }
    /// <summary>
    /// Rebuilds the status bar from the current device without looking at the connection state.
    /// </summary>
    private void OnConnectDeviceInfoChanged(object sender, EventArgs eventArgs)
    {
      ThreadTransform.BeginInvoke(WorkbenchSingleton.MainWindow, new Action(() =>
      {
        StatusBarCollection.Clear();
        CommunicationSettings commSettings = AppConfig.CommSettings;
        if (commSettings != null)
        {
          ConnectedDevice connectedDevice = OnlineConfigService.GetConnectedDeviceByCommPara(commSettings);
          if (connectedDevice != null)
          {
            DeviceModelInfo modelInfo = connectedDevice.OnlineDevice.ModelInfo;
            DeviceInfo deviceInfo = connectedDevice.OnlineDevice.Device;
            StatusBarCollection.Add(new StatusBarItem { Content = string.Format(Resources.Main_Status_Dev, modelInfo.Model) });
            StatusBarCollection.Add(new StatusBarItem { Content = string.Format(Resources.Main_Status_ProtocolType, modelInfo.Protocol) });
            StatusBarCollection.Add(new StatusBarItem { Content = string.Format(Resources.Main_Status_ProtocolVer, modelInfo.ProtocolVersion) });
            StatusBarCollection.Add(new StatusBarItem { Content = string.Format(Resources.Main_Status_SoftVer, deviceInfo.SoftwareVersion) });
          }
        }
      }), true);
    }
    #endregion

    #region 字段
    /// <summary>
    /// Not null exactly while a shade is open. ShowShade uses it to refuse a second shade, and
    /// CloseShade and CloseShadeImmediately reset it to null.
    /// </summary>
    private ShadeView _shadeView;
    /// <summary>
    /// Null until the first ShowShade call and not cleared afterwards. CloseShade reads it without
    /// checking for null.
    /// </summary>
    private Stopwatch _timer;
    private bool _isShowShadeBackground;
    private bool _isShowProgress;
    private CommState _currentState;
    private bool _sendState;
    private bool _receiveState;
    private ProgressFrmViewModel _progressViewModel;
    private DispatcherTimer _sendStateTimer;
    private DispatcherTimer _receiveStateTimer;
    #endregion
  }
}
