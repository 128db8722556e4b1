/*
 * Realtime panes for online devices. Two display bindings accept a device URI when its
 * function-group type, lowercased, names realtime data plus either a vector or a data-grid layout,
 * and each returns its matching pane. VectorRealtime pairs a VectorRealtimeView with its view
 * model behind the BaseRealTime contract. GridRealtimeViewModel drives the grid view: it binds the
 * shared grid and the refresh-period settings to their own view models, listens to device-wide
 * configuration and communication events filtered to its URI, and starts or stops an
 * auto-refresher as the tab is activated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.ZENRIREX.Framework.Presentation;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.Realtime
{
    /// <summary>
    /// Contract for a realtime tab: the host asks for the page control, pushes data groups through
    /// LoadGrid, switches activity with ActiveTab and calls FireEvent when done with it.
    /// </summary>
    internal abstract class BaseRealTime
    {
        protected Uri _uri;
  
        public abstract System.Windows.Controls.Control CreatPageControl(Uri tabUri);

        public abstract void LoadGrid(RealtimeDataGroup dataGroup); // 刷新显示内容

        public abstract void FireEvent();

        public abstract void RefreshData();

        public abstract void ActiveTab(bool isActive);
    }


    internal class VectorRealtime : BaseRealTime
    {
        private readonly VectorRealtimeView _realtimeView;
        private readonly VectorRealtimeViewModel _realtimeViewModel;

        /// <summary>
        /// The view is built once in the constructor, so every call returns the same control
        /// whatever tabUri is passed.
        /// </summary>
        public override System.Windows.Controls.Control CreatPageControl(Uri tabUri)
        {
            return _realtimeView;
        }

        public override void LoadGrid(RealtimeDataGroup dataGroup)
        {
            _realtimeViewModel.FillDataGridHeader(dataGroup.DataPropertyName);

            _realtimeViewModel.FillDataGridContent(dataGroup.DataItemCollection);
        }

        public override void FireEvent()
        {
            _realtimeViewModel.FireEvent();
        }

        public override void RefreshData()
        {

        }

        public override void ActiveTab(bool isActive)
        {
            _realtimeViewModel.Active(isActive);
        }

        /// <summary>
        /// The view model takes the view at construction, so the view is created first and then
        /// receives the view model as its DataContext.
        /// </summary>
        public VectorRealtime(Uri tabUri)
        {
            _realtimeView = new VectorRealtimeView();
            _realtimeViewModel = new VectorRealtimeViewModel(_realtimeView, tabUri);
            _realtimeView.DataContext = _realtimeViewModel;
        }
    }

    public class VectorRealTimeDisplayBinding : IDisplayBinding
    {
        public bool CanCreateViewContent(GARDERA.DRALAVIA.EasyConfig.Uri uri)
        {
            // Only online-device URIs qualify; a type such as "RealtimeData_Vector" lowercases to
            // contain both "realtimedata" and "vector" and is accepted, while a missing function
            // group yields false.
            var uriHostKind = uri.HostKind;
            if (uriHostKind == Uri.UriHostKind.OnlineDevice)
            {
                var functionGroup = OnlineConfigService.GetFunctionGroupData(uri);
                if (functionGroup != null)
                {
                    var type = functionGroup.FunctionType.ToLowerInvariant();
                    if (type.Contains("realtimedata")
                        && type.Contains("vector"))
                        return true;
                }
            }
            return false;
        }

        public IViewContent CreateViewContent(GARDERA.DRALAVIA.EasyConfig.Uri uri)
        {
            return new VercotRealTimePane(uri);
        }
    }

    internal class GridRealtimeViewModel
    {
        private GridRealtimeView _realtimeView;
        private Uri _realtimeUri;
        private readonly FunctionGroupAutoRefresher _autoRefresher;
        private readonly RealtimeGridViewModel _baseViewModel;
        private readonly ParameterSettingsViewModel _settingsViewModel;
        /// <summary>
        /// False until the first Active call; that first call only sets it, leaving the refresher's
        /// first start to OnAnalysisComplete.
        /// </summary>
        private bool _hasInitialed;

        public GridRealtimeViewModel(GridRealtimeView view, EasyConfig.Uri uri)
        {
            _realtimeView = view;
            _realtimeUri = uri;
            _hasInitialed = false;
            _baseViewModel = new RealtimeGridViewModel(view.BaseGrid, uri);
            view.BaseGrid.DataContext = _baseViewModel;
            _baseViewModel.AnalysisComplete += OnAnalysisComplete;
            // The refresher is built before the settings view model because it is passed to that
            // view model's constructor.
            _autoRefresher = OnlineConfigService.BuildAutoRefresher(uri);
            _settingsViewModel = new ParameterSettingsViewModel(_autoRefresher);
            view.Settings.DataContext = _settingsViewModel;
            // Subscribes to static events, so FireEvent has to be called when the tab goes away,
            // or this instance stays referenced and keeps handling them.
            HireEvent();
        }

        /// <summary>
        /// 填充界面表头
        /// </summary>
        public void FillDataGridHeader(List<string> headList)
        {
            // Each header string becomes a DatagridHeader with only HeaderDesc set; e.g.
            // ["Name","Value"] gives two headers in that order, passed on with a null second
            // argument.
            var headerList = headList.Select<string, DatagridHeader>(headStr =>
                                                                     new DatagridHeader() { HeaderDesc = headStr })
                .ToList();
            _baseViewModel.FillDataGridHeader(headerList, null);
        }

        /// <summary>
        /// 填充界面内容
        /// </summary>
        public void FillDataGridContent(List<ParameterConfig> contentList)
        {
            _baseViewModel.FillDataGridContent(contentList);
        }


        public void Active(bool isActive)
        {
            _settingsViewModel.Active(isActive);
            if (_hasInitialed)
            {
                // The period comes from GetRealtimeParam as a string and goes through int.Parse,
                // which throws FormatException when it is not a whole number.
                if (isActive)
                    _autoRefresher.Start(int.Parse(OnlineConfigService.GetRealtimeParam()));
                else
                    _autoRefresher.Stop();
                // After starting or stopping, the grid is reset to defaults or current values from
                // the device's present communication state.
                CheckCommState();
            }
            _hasInitialed = true;
        }

        public void FireEvent()
        {
            DeviceFunction.PropertyChanged -= ParameterConfigChanged;
            OnlineConfigService.CommStateChanged -= OnCommStateChanged;
        }

        /// <summary>
        /// 参数配置改变处理
        /// </summary>
        private void ParameterConfigChanged(object sender, ConfigPropertyChangedEventArgs arg)
        {
            // IsBaseOf keeps only changes whose config URI lies under this tab's URI, so
            // parameters of other devices are ignored.
            if (_realtimeUri.IsBaseOf(arg.ConfigUri))
            {
                _baseViewModel.ParameterConfigChanged(sender, arg);
            }
        }

        private void HireEvent()
        {
            DeviceFunction.PropertyChanged += ParameterConfigChanged;
            OnlineConfigService.CommStateChanged += OnCommStateChanged;
        }

        private void OnCommStateChanged(object sender, CommStateChangedEventArgs arg)
        {
            // Only the tab currently in front reacts; a hidden tab catches up through
            // CheckCommState when it is activated again.
            if (TabMangerService.CurrentActiveTab == _realtimeUri)
            {
                if (arg.State == CommState.Exception)
                    _baseViewModel.ResetDefault();
                else if (arg.State == CommState.Normal)
                    _baseViewModel.ResetCurrentValue();
            }
        }

        private void CheckCommState()
        {
            var device = OnlineConfigService.GetConnectedDeviceByUri(_realtimeUri).OnlineDevice;
            if (device != null)
            {
                // Idle and Exception both show defaults; any other state shows current values, and
                // a null device leaves the grid unchanged.
                if (device.Device.DevCommState == CommState.Idle || device.Device.DevCommState == CommState.Exception)
                    _baseViewModel.ResetDefault();
                else
                    _baseViewModel.ResetCurrentValue();
            }
        }

        private void OnAnalysisComplete(object sender, EventArgs arg)
        {
            PromptService.CloseShade(null);
            _autoRefresher.Start(int.Parse(OnlineConfigService.GetRealtimeParam()));
            CheckCommState();
        }   
    }

    public class GridRealTimeDisplayBinding : IDisplayBinding
    {
        public bool CanCreateViewContent(Uri uri)
        {
            var uriHostKind = uri.HostKind;
            if (uriHostKind == Uri.UriHostKind.OnlineDevice)
            {
                var functionGroup = OnlineConfigService.GetFunctionGroupData(uri);
                if (functionGroup != null)
                {
                    var type = functionGroup.FunctionType.ToLowerInvariant();
                    // Same rule as the vector binding but requires "datagrid"; a type containing
                    // "realtimedata", "vector" and "datagrid" together would satisfy both
                    // bindings.
                    if (type.Contains("realtimedata")
                        && type.Contains("datagrid"))
                        return true;
                }
            }
            return false;
        }

        public IViewContent CreateViewContent(Uri uri)
        {
            return new GridRealTimePane(uri);
        }
    }
}
