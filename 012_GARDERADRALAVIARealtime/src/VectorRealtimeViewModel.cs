/*
 * Drives the vector realtime page: a parameter list goes to a plain grid view model, and the first
 * VectorConfig in it is turned into a list of channels (amplitude, angle, rated value) that the
 * vector graph redraws from. The shared _vectorInfo channel list is rebuilt when the vector config
 * changes or communication becomes normal, and its values are blanked when communication fails or
 * the device is idle. HireEvent attaches handlers to static events in the constructor, and they
 * stay attached, holding this object, until FireEvent removes them. Auto-refresh first starts when
 * the grid's analysis completes and afterwards follows tab activation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARDERA.DRALAVIA.EasyConfig;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.Realtime
{
    internal class VectorRealtimeViewModel
    {
        private readonly VectorRealtimeView _realtimeView;
        private VectorGraphView _vectorGraph;

        private Uri _realtimeUri;
        /// <summary>
        /// TransformVectorData appends to this list, so callers that rebuild it clear it first.
        /// </summary>
        private VectorInfo _vectorInfo { get; set; }
        private readonly RealtimeGridViewModel _baseViewModel;
        private FunctionGroupAutoRefresher _autoRefresher;
        private readonly ParameterSettingsViewModel _settingsViewModel;
        /// <summary>
        /// Lets the first Active call pass without touching the refresher, because
        /// OnAnalysisComplete starts it.
        /// </summary>
        private bool _hasInitialed;

        public VectorRealtimeViewModel(VectorRealtimeView view, Uri uri)
        {
            _realtimeView = view;
            _vectorGraph = view.VectorGraph;
            _realtimeUri = uri;
            _hasInitialed = false;
            // 基本列表显示
            _baseViewModel = new RealtimeGridViewModel(view.BaseGrid, uri);
            view.BaseGrid.DataContext = _baseViewModel;
            // The refresher is first started from this handler, once the grid view model reports
            // its analysis complete.
            _baseViewModel.AnalysisComplete += new EventHandler(OnAnalysisComplete);
            // 添加定时器
            _autoRefresher = OnlineConfigService.BuildAutoRefresher(uri);
            // The settings view model gets the same refresher instance that Active and
            // OnAnalysisComplete start and stop.
            _settingsViewModel = new ParameterSettingsViewModel(_autoRefresher);
            view.Settings.DataContext = _settingsViewModel;
            _vectorInfo = new VectorInfo();
            HireEvent();
        }

        /// <summary>
        /// Each header string becomes a DatagridHeader with only HeaderDesc set; null is passed as
        /// the second argument.
        /// </summary>
        public void FillDataGridHeader(List<string> headList)
        {
            List<DatagridHeader> tmpList = headList.Select(headStr => new DatagridHeader() { HeaderDesc = headStr }).ToList();
            _baseViewModel.FillDataGridHeader(tmpList, null);
        }

        public void FillDataGridContent(List<ParameterConfig> contentList)
        {
            // Only the first VectorConfig is drawn; without one the graph's visibility is left as
            // it was and only the grid is filled.
            var vectorConfig = contentList.OfType<VectorConfig>().FirstOrDefault();
            if (vectorConfig != null)
            {
                _vectorGraph.Visibility = System.Windows.Visibility.Visible;
                TransformVectorData(vectorConfig);
                _vectorGraph.RefreshData(_vectorInfo);
            }
            _baseViewModel.FillDataGridContent(contentList);
        }

        public void Active(bool isActive)
        {
            _settingsViewModel.Active(isActive);
            // Trace: the first call, Active(true), only activates the settings model and sets the
            // flag; a later Active(false) stops the refresher, a later Active(true) restarts it,
            // and both then run CheckCommState.
            if (_hasInitialed)
            {
                if (isActive)
                {
                    // int.Parse throws if the realtime parameter is not an integer string.
                    _autoRefresher.Start(int.Parse(OnlineConfigService.GetRealtimeParam()));
                }
                else
                {
                    _autoRefresher.Stop();
                }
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
        /// Builds one ExtendChannelInfo for each enabled GroupConfig child with exactly three
        /// sub-configs, matching NumericalConfig names after ToLowerInvariant against amplitude,
        /// angle and ratedvalue. Example: amplitude "57.7", angle "-120", ratedvalue "57.7" gives
        /// Value 57.7, Angle -120, RatedValue 57.7 and the channel is appended; if angle were "--",
        /// TryParse fails, the loop breaks and the channel is dropped. Sub-configs whose names
        /// match none of the three are ignored, so such a group is still added with whatever fields
        /// it did get.
        /// </summary>
        private void TransformVectorData(VectorConfig config)
        {
            foreach (var child in config.SubConfigs)
            {
                GroupConfig vectorGroup = child as GroupConfig;
                if ((vectorGroup != null) && (vectorGroup.SubConfigs.Count == 3) && vectorGroup.State == ConfigableState.Enable)
                {
                    bool isValid = true;
                    ExtendChannelInfo info = new ExtendChannelInfo(vectorGroup.Uri);
                    info.ChannelStr = vectorGroup.Name;
                    foreach (var value in vectorGroup.SubConfigs)
                    {
                        NumericalConfig numerialConfig = value as NumericalConfig;
                        if (numerialConfig != null)
                        {
                            if (numerialConfig.Name.ToLowerInvariant() == "amplitude")
                            {
                                info.ValueStr = numerialConfig.Value;
                                info.ValueUnit = numerialConfig.Unit;
                                double amp;
                                if (double.TryParse(numerialConfig.Value, out amp))
                                {
                                    info.Value = amp;
                                }
                                else
                                {
                                    isValid = false;
                                    break;
                                }
                            }
                            else if (numerialConfig.Name.ToLowerInvariant() == "angle")
                            {
                                info.AngleStr = numerialConfig.Value;
                                info.AngleUnit = numerialConfig.Unit;
                                double angle;
                                if (double.TryParse(numerialConfig.Value, out angle))
                                {
                                    info.Angle = angle;
                                }
                                else
                                {
                                    isValid = false;
                                    break;
                                }
                            }
                            else if (numerialConfig.Name.ToLowerInvariant() == "ratedvalue")
                            {
                                // Rated value stores only the parsed number, with no text or unit.
                                double rated;
                                if (double.TryParse(numerialConfig.Value, out rated))
                                {
                                    info.RatedValue = rated;
                                }
                                else
                                {
                                    isValid = false;
                                    break;
                                }
                            }
                        }
                    }
                    if (isValid)
                    {
                        _vectorInfo.ChannelList.Add(info);
                    }
                }
            }
        }

        private void ParameterConfigChanged(object sender, ConfigPropertyChangedEventArgs arg)
        {
            // Only changes under this view's Uri are handled; a VectorConfig rebuilds and redraws
            // the graph, while any other result, null included, goes to the grid view model.
            if (_realtimeUri.IsBaseOf(arg.ConfigUri))
            {
                var config = OnlineConfigService.GetDeviceResource(arg.ConfigUri) as ParameterConfig;
                if (config is VectorConfig)
                {
                    // 重新刷新图形
                    _vectorInfo.ChannelList.Clear();
                    TransformVectorData(config as VectorConfig);
                    _vectorGraph.RefreshData(_vectorInfo);
                }
                else
                {
                    // 基本列表刷新
                    _baseViewModel.ParameterConfigChanged(sender, arg);
                }
            }
        }

        private void HireEvent()
        {
            DeviceFunction.PropertyChanged += this.ParameterConfigChanged;
            OnlineConfigService.CommStateChanged += this.OnCommStateChanged;
        }

        /// <summary>
        /// States other than Exception and Normal are ignored here.
        /// </summary>
        private void OnCommStateChanged(object sender, CommStateChangedEventArgs arg)
        {
            // 当前通讯异常
            if (arg.State == CommState.Exception)
            {
                // 重置默认值
                _baseViewModel.ResetDefault();
                // Each channel's Value becomes 0 and both display strings take the resource
                // default; Angle and RatedValue keep their numbers.
                foreach (var channelInfo in _vectorInfo.ChannelList)
                {
                    
                    // 无效制为0
                    channelInfo.Value = 0;
                    channelInfo.ValueStr = Properties.Resources.DefaultValue;
                    channelInfo.AngleStr = Properties.Resources.DefaultValue;
                }
                _vectorGraph.RefreshData(_vectorInfo);
            }
            else if (arg.State == CommState.Normal)  // 当前通讯成功
            {
                // 新一次通讯之后首先清空当前实时值
                _baseViewModel.ResetCurrentValue();
                // 重新从模型中取数据
                var functionData = (RealtimeDataGroup)OnlineConfigService.GetFunctionGroupData(_realtimeUri);
                // When group data is found, the list is cleared even if there is no VectorConfig,
                // so the graph redraws empty; a null result leaves the graph as it was.
                if (functionData != null)
                {
                    var vectorConfig = functionData.DataItemCollection.OfType<VectorConfig>().FirstOrDefault();
                    // 重新刷新图形
                    _vectorInfo.ChannelList.Clear();
                    if (vectorConfig != null)
                        TransformVectorData(vectorConfig);
                    _vectorGraph.RefreshData(_vectorInfo);
                }
            }
        }

        private void CheckCommState()
        {
            var onlineDevice = OnlineConfigService.GetConnectedDeviceByUri(_realtimeUri).OnlineDevice;
            if (onlineDevice != null)
            {
                // Idle is treated like Exception: the grid returns to its defaults and the
                // channels are blanked as in OnCommStateChanged; any other state only clears the
                // grid's current values and leaves the graph untouched.
                if ((onlineDevice.Device.DevCommState == CommState.Idle) || (onlineDevice.Device.DevCommState == CommState.Exception))
                {
                    // 重置默认值
                    _baseViewModel.ResetDefault();
                    foreach (var channelInfo in _vectorInfo.ChannelList)
                    {
                        // 无效制为0
                        channelInfo.Value = 0;
                        channelInfo.ValueStr = Properties.Resources.DefaultValue;
                        channelInfo.AngleStr = Properties.Resources.DefaultValue;
                    }
                    _vectorGraph.RefreshData(_vectorInfo);
                }
                else
                {
                    // 重置当前数值
                    _baseViewModel.ResetCurrentValue();
                }
            }
        }

        /// <summary>
        /// This is where the refresher first starts, because Active ignores its first call; the
        /// current communication state is then applied to the grid and graph.
        /// </summary>
        private void OnAnalysisComplete(object sender, EventArgs arg)
        {
            PromptService.CloseShade(null);
            _autoRefresher.Start(int.Parse(OnlineConfigService.GetRealtimeParam()));
            // 根据通讯状态设置更新列表
            CheckCommState();
        }
    }
}
