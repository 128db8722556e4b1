/*
 * Runs operations for the one device held by OnlineConfig: connect, disconnect, group read and
 * write, control commands, clearing logic charts and customized characters, export, report
 * generation and config copy. Initialize must run first, because it creates the OnlineConfig,
 * hooks the tree's selection event and subscribes the handlers that close the shade and show
 * messages. Each operation goes through BeginAsyncTask, which records the caller's
 * SynchronizationContext in _uiContext, then runs BeginSyncTask on a pool thread. BeginSyncTask
 * turns the outcome into AsyncCompletedEventArgs for that operation's completed event. A URI
 * resolves to the device only when the device URI is a base of it.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using GARDERA.DRALAVIA.Toolkits;
using GARDERA.ZENRIREX.Framework.Presentation;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using GARDERA.DRALAVIA.EasyConfig.Properties;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public static class OnlineConfigService
    {
        /// <summary>
        /// Replaced by every BeginAsyncTask and Disconnect call with the calling thread's context,
        /// so it holds the context of the most recent caller; handlers running on pool threads Send
        /// UI work through it.
        /// </summary>
        static SynchronizationContext _uiContext;
        /// <summary>
        /// Created in Initialize and never replaced; its Device is null while nothing is connected.
        /// </summary>
        static OnlineConfig _onlineConfig;
        static OnlineTree _onlineTree;



        /// <summary>
        /// Throws if read before Initialize, since it dereferences _onlineConfig without a check.
        /// </summary>
        public static bool HasOnlineDevice
        {
            get { return _onlineConfig.Device != null; }
        }


        #region Events
        public static event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> ConnectCompleted;
        public static event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> DisconnectCompleted;
        public static event EventHandler<CommStateChangedEventArgs> CommStateChanged;
        public static event EventHandler<AsyncCompletedEventArgs> ReadFromDeviceCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> WriteToDeviceCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> SendControlCommandCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> ClearLogicChartsCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> ClearCustomizeCharactersCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> ExportConfigCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> GenerateReportSheetCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> ExportRealtimeDataCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> CopyConfigCompleted;
        /// <summary>
        /// Raised by OnSelectedNodeChanged with the selected device's model name as UserState, or
        /// an empty string.
        /// </summary>
        public static event EventHandler<AsyncCompletedEventArgs> SelectedConfigChangd;
        #endregion

        #region Public Interface

        /// <summary>
        /// Only ReadFromDeviceCompleted is left unwired here; its subscribers are swapped in
        /// OnConnectCompleted and DisconnectInternal. A second call would subscribe every handler
        /// again, so each completion would then be handled twice.
        /// </summary>
        public static void Initialize(OnlineTree tree)
        {
            _onlineConfig = new OnlineConfig();
            _onlineTree = tree;
            _onlineTree.SelectedNodeChanged += OnSelectedNodeChanged;
            ConnectCompleted += OnConnectCompleted;
            DisconnectCompleted += OnDisconnectCompleted;
            WriteToDeviceCompleted += OnOperationCompleted;
            ExportConfigCompleted += OnOperationCompleted;
            GenerateReportSheetCompleted += OnOperationCompleted;
            ExportRealtimeDataCompleted += OnOperationCompleted;
            CopyConfigCompleted += OnOperationCompleted;
            ClearLogicChartsCompleted += OnOperationCompleted;
            ClearCustomizeCharactersCompleted += OnOperationCompleted;
            SendControlCommandCompleted += OnSendControlCommandCompleted;
        } 

        #region 实时数据

        /// <summary>
        /// Needs a connected device. A saved setting whose Protocol and Version match the device
        /// model wins; otherwise the support package business supplies the refresh period.
        /// </summary>
        public static string GetRealtimeParam()
        {
            var model = _onlineConfig.Device.OnlineDevice.ModelInfo;
            var find = AppConfig.RealtimeInfoSettings.Exists(x => x.Protocol == model.Protocol &&
                x.Version == model.ProtocolVersion);
            if (find)
                return AppConfig.RealtimeInfoSettings.Find(x => x.Protocol == model.Protocol &&
                    x.Version == model.ProtocolVersion).RefreshPeriod;
            var service = BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>();
            return service.QuerySupportRealtimeInfo(model);
        } 

        /// <summary>
        /// Updates the matching protocol/version entry in place or appends a new one, so there is
        /// at most one entry per pair when only this method adds them.
        /// </summary>
        public static void SetRealtimeParam(string period)
        {
            var model = _onlineConfig.Device.OnlineDevice.ModelInfo;
            var find = AppConfig.RealtimeInfoSettings.Exists(x => x.Protocol == model.Protocol &&
                x.Version == model.ProtocolVersion);
            if (find)
                AppConfig.RealtimeInfoSettings.Find(x => x.Protocol == model.Protocol &&
                    x.Version == model.ProtocolVersion).RefreshPeriod = period;
            else
            {
                var realtimeSetting = new RealtimeInfoSetting
                {
                    Protocol = model.Protocol,
                    Version = model.ProtocolVersion,
                    RefreshPeriod = period
                };

                AppConfig.RealtimeInfoSettings.Add(realtimeSetting);
            } 
            // Persists at once; the recent-file record is reloaded and handed to the save call
            // together with the settings.
            AppConfig.SaveAppConfig(AppConfig.LoadRecentFileRecord());
        }

        #endregion
         
        /// <summary>
        /// The settings argument is ignored; the result is simply the current device, or null.
        /// </summary>
        public static ConnectedDevice GetConnectedDeviceByCommPara(CommunicationSettings settings)
        {
            return _onlineConfig.Device;
        }
        /// <summary>
        /// Null-safe at each step. Any node URI beneath the device URI (the group and resource URIs
        /// built under it) resolves to the device; everything else gets null.
        /// </summary>
        public static ConnectedDevice GetConnectedDeviceByUri(Uri uri)
        {
            if (_onlineConfig != null && _onlineConfig.Device != null && _onlineConfig.Device.DeviceUri.IsBaseOf(uri))
                return _onlineConfig.Device;
            return null;
        }

        /// <summary>
        /// Returns null when the URI is not under the connected device; otherwise the device's own
        /// lookup decides.
        /// </summary>
        public static IDeviceFunctionGroup GetFunctionGroupData(Uri uri)
        {
            ConnectedDevice device = GetConnectedDeviceByUri(uri);
            if (device != null)
            {
                return device.OnlineDevice.FindFunctionGroupByUri(uri);
            }
            return null;
        }

        /// <summary>
        /// Same resolution as GetFunctionGroupData, but returns a single parameter config.
        /// </summary>
        public static ParameterConfig GetConfigData(Uri uri)
        {
            ConnectedDevice device = GetConnectedDeviceByUri(uri);
            if (device != null)
            {
                return device.OnlineDevice.FindConfigByUri(uri);
            }
            return null;
        }

        /// <summary>
        /// Used by OnSendControlCommandCompleted to find the output or command that a control URI
        /// points to.
        /// </summary>
        public static IDeviceResource GetDeviceResource(Uri uri)
        {
            ConnectedDevice device = GetConnectedDeviceByUri(uri);
            if (device != null)
            {
                return device.OnlineDevice.FindDeviceResourceByUri(uri);
            }
            return null;
        }
        /// <summary>
        /// Asks the device's support package whether it defines the record type; false when the URI
        /// is not under the connected device.
        /// </summary>
        public static bool RecordTypeExists(Uri uri, string recordType)
        {
            var onlineDevice = GetConnectedDeviceByUri(uri);
            if (onlineDevice != null)
            {
                var packageId = onlineDevice.OnlineDevice.ModelInfo.SupportPackageId;
                var deviceBusiness = BusinessInstanceCreator.Instance<IDeviceSupportPackageBusiness>();
                return deviceBusiness.RecordTypeExist(packageId, recordType);
            }
            return false;
        }

        /// <summary>
        /// Returns an empty list rather than null when no device matches, so callers can enumerate
        /// the result directly.
        /// </summary>
        public static List<string> SameTypeRecords(Uri uri, string recordTypeFormat)
        {
            var onlineDevice = GetConnectedDeviceByUri(uri);
            if (onlineDevice != null )
            {
                var packageId = onlineDevice.OnlineDevice.ModelInfo.SupportPackageId;
                var deviceBusiness = BusinessInstanceCreator.Instance<IDeviceSupportPackageBusiness>();
                return deviceBusiness.SameTypeRecords(packageId, recordTypeFormat);
            }
            return new List<string>(0);
        }
        /// <summary>
        /// The device fills the fresh list; it stays empty when the URI is not under the connected
        /// device.
        /// </summary>
        public static List<IDeviceFunctionGroup> GetFunctionGroupsWithSameTag(Uri uri)
        {
            List<IDeviceFunctionGroup> funcGroups = new List<IDeviceFunctionGroup>();
            ConnectedDevice device = GetConnectedDeviceByUri(uri);
            if (device != null)
            {
                device.FindFunctionGroupsWithSameTag(uri, funcGroups);
            }
            return funcGroups;
        }

        /// <summary>
        /// Null before Initialize has set the tree.
        /// </summary>
        public static Uri GetCurrentNodeUri()
        {
            if (_onlineTree != null)
            {
                return _onlineTree.CurrentNode();
            }
            return null;
        }

        #endregion

        #region Connect Member

        /// <summary>
        /// The view model's Device becomes the UserState of ConnectCompleted, which
        /// OnConnectCompleted handles because Initialize subscribed it.
        /// </summary>
        public static void Connect(ConnectViewModel viewModel)
        {
            BeginAsyncTask(ConnectInternal, viewModel, viewModel.Device, ConnectCompleted);
        }

        private static void ConnectInternal(object connectArg)
        {
            ConnectViewModel connectViewModel = (ConnectViewModel)connectArg;
            // Passes the view model's cancellation token; an OperationCanceledException raised
            // through it reaches the handlers as Cancelled rather than as an Error.
            _onlineConfig.Connect(connectViewModel.CommParam, connectViewModel.VerifyGateway,
                connectViewModel.Device, connectViewModel.CommData.Protocol,connectViewModel.Cancellation.Token);
        }

        /// <summary>
        /// Runs on the pool thread that ran the connect, whose culture BeginAsyncTask set to the
        /// caller's. That culture is captured here so the read handler below can restore it on
        /// whatever thread later raises ReadFromDeviceCompleted.
        /// </summary>
        private static void OnConnectCompleted(object sender, AsyncCompletedEventArgs args)
        {
            var currentCulture = Thread.CurrentThread.CurrentCulture;
            var currentUiCulture = Thread.CurrentThread.CurrentUICulture;

            // Command availability is re-queried on the UI context whether the connect succeeded,
            // failed or was cancelled.
            _uiContext.Send(_ => { CommandManager.InvalidateRequerySuggested(); }, null);
            if (args.Error == null && !args.Cancelled)
            {
                SendOrPostCallback method;
                var device = _onlineConfig.Device;
               
                if (device != null)
                {
                    // Unsubscribed again in DisconnectInternal, so state changes are forwarded
                    // only while connected.
                    device.OnlineDevice.Device.DevCommService.CommStateChanged += OnCommStateChanged;
                    // Removes the shade-only handler left by a previous disconnect before adding
                    // the logging and prompting handlers, so a read is not handled by both sets.
                    ReadFromDeviceCompleted -= OnNonePromptOperateComplete;
                    // This lambda can't be removed by reference, which is why DisconnectInternal
                    // clears the whole invocation list.
                    ReadFromDeviceCompleted += (s, a) =>
                    {
                        Thread.CurrentThread.CurrentCulture = currentCulture;
                        Thread.CurrentThread.CurrentUICulture = currentUiCulture;
                        LogMangerService.ReadFromDeviceCompleted(s, a);
                    };
                    ReadFromDeviceCompleted += OnOperationCompleted;
                    // Adds the device node and shows the device view if hidden, all inside one
                    // synchronous Send to the UI context.
                    _uiContext.Send(method = (o) =>
                        {
                            _onlineTree.AddNode(device.DeviceNode);
                            if (!DockerMangerService.IsDeviceViewShow)
                            {
                                DockerMangerService.ShowDeviceView(false);
                                DockerMangerService.ActiveDeviceView();
                            }
                        }, null);
                }
            }
        }
        #endregion

        #region Disconnect Member

        /// <summary>
        /// Runs synchronously on the calling thread. The context is captured here because
        /// BeginSyncTask does not do it, and DisconnectInternal needs it for its Send.
        /// </summary>
        public static void Disconnect()
        {
            var uri = _onlineConfig.Device.DeviceUri;
            _uiContext = SynchronizationContext.Current;
            BeginSyncTask(DisconnectInternal, uri, _onlineConfig.Device.OnlineDevice.ModelInfo.Model, DisconnectCompleted);
        }

        /// <summary>
        /// Same work as Disconnect on a pool thread; BeginAsyncTask captures the context. Both
        /// throw at once if no device is connected.
        /// </summary>
        public static void DisconnectAsync()
        {
            var uri = _onlineConfig.Device.DeviceUri;
            BeginAsyncTask(DisconnectInternal, uri, _onlineConfig.Device.OnlineDevice.ModelInfo.Model, DisconnectCompleted);
        }

        /// <summary>
        /// Does nothing if the URI no longer resolves, for example after an earlier disconnect.
        /// </summary>
        private static void DisconnectInternal(object disconnectArg)
        {
            var deviceUri = (Uri)disconnectArg;
            var device = GetConnectedDeviceByUri(deviceUri);
            if (device != null)
            {
                device.OnlineDevice.Device.DevCommService.CommStateChanged -= OnCommStateChanged;

                // Walks the invocation list and drops every subscriber, including the
                // culture-restoring lambda added on connect; the named removals that follow have
                // nothing left to remove.
                var tables = ReadFromDeviceCompleted.GetInvocationList();
                foreach (var item in tables)
                {
                    ReadFromDeviceCompleted -= item as EventHandler<AsyncCompletedEventArgs>;
                }
                ReadFromDeviceCompleted -= LogMangerService.ReadFromDeviceCompleted;
                ReadFromDeviceCompleted -= OnOperationCompleted;
                // Removing before adding leaves exactly one shade-closing handler, so reads that
                // finish after disconnect close the shade without prompting.
                ReadFromDeviceCompleted -= OnNonePromptOperateComplete;
                ReadFromDeviceCompleted += OnNonePromptOperateComplete;
                // The device is disconnected before its node is removed from the tree on the UI
                // context.
                _onlineConfig.Disconnect();
                _uiContext.Send(_ => { _onlineTree.RemoveNode(deviceUri); }, null);
            }
        }

        /// <summary>
        /// Only errors produce a warning; success and cancellation just refresh command state.
        /// </summary>
        private static void OnDisconnectCompleted(object sender, AsyncCompletedEventArgs args)
        {
            _uiContext.Send(_ => { CommandManager.InvalidateRequerySuggested(); }, null);
            if(args.Error != null)
            {
                _uiContext.Send(_ =>
                    {
                        PromptService.ShowExceptionMessageBox(Resources.Prompt_Warn, args.Error.Message,
                            MessageBoxButton.OK, MessageImage.Warn);
                    }, null);
            }
        }

        #endregion

        #region Notify Members

        /// <summary>
        /// Runs on whatever thread the communication service raises from. The device state is
        /// updated before listeners are told, so they see the new state.
        /// </summary>
        private static void OnCommStateChanged(object sender, CommStateChangedEventArgs args)
        {
            _onlineConfig.Device.CommStateChanged(args.State);
            EventNotifier.NotifyEvent(CommStateChanged, args);
        }

        #endregion

        #region Read Member

        /// <summary>
        /// If the device or the group does not resolve, nothing is queued and no completion event
        /// fires. UserState is the model name and group name. A failed authority check raises
        /// UserManagementException, which reaches the handlers as args.Error.
        /// </summary>
        public static void ReadGroupDataFromDevice(Uri uri, CancellationToken token)
        {
            ConnectedDevice device = GetConnectedDeviceByUri(uri);
            IDeviceFunctionGroup group = GetFunctionGroupData(uri);
            if (device != null && group != null)
            {
                // The value of ReadFromDeviceCompleted is read at this call, so the handlers are
                // the set installed by the latest connect or disconnect.
                BeginAsyncTask(_ =>
                    {
                        ValiateAuthority(device, AuthorityOnDevice.ReadConfig);
                        device.ReadGroupDataFromDevice(group, token);
                        device.OnlineDevice.Device.DevSessionManager.ExportConfig();
                    }, null, new[] { device.OnlineDevice.ModelInfo.Model, group.GroupName }, ReadFromDeviceCompleted);
            }
        }

        /// <summary>
        /// Mirrors the read, but checks write authority and calls ImportConfig after the write
        /// instead of ExportConfig.
        /// </summary>
        public static void WriteGroupDataToDevice(Uri uri, CancellationToken token)
        {
            ConnectedDevice device = GetConnectedDeviceByUri(uri);
            IDeviceFunctionGroup group = GetFunctionGroupData(uri);
            if (device != null && group != null)
            {
                BeginAsyncTask(_ =>
                    {
                        ValiateAuthority(device, AuthorityOnDevice.WriteConfig);
                        device.WriteGroupDataToDevice(group, token);
                        device.OnlineDevice.Device.DevSessionManager.ImportConfig();
                    }, null, new[] { device.OnlineDevice.ModelInfo.Model, group.GroupName }, WriteToDeviceCompleted);
                // The shade is shown on the calling thread after the task is queued.
                // OnOperationCompleted closes it through OperateComplete.
                PromptService.ShowShade(null, Resources.Prompt_WritingParam, null);
            }
        }

        #endregion

        #region RemoteControl Member

        /// <summary>
        /// Acts only when the URI's group is a DeviceControlGroup. The URI itself is the UserState,
        /// so OnSendControlCommandCompleted can find the output or command it targeted. No shade is
        /// shown.
        /// </summary>
        public static void SendControlCommand(Uri uri, object commandParameter)
        {
            var device = GetConnectedDeviceByUri(uri);
            var group = GetFunctionGroupData(uri);
            if (device != null && group is DeviceControlGroup)
            {
                var controlGroup = (DeviceControlGroup)group;
                var executor = new RemoteControlCommandExecutor(device.OnlineDevice);
                BeginAsyncTask(_ =>
                    {
                        ValiateAuthority(device, AuthorityOnDevice.WriteConfig);
                        controlGroup.ExecuteCommand(uri, executor, commandParameter);
                    }, null, uri, SendControlCommandCompleted);
            }
        }
        #endregion

        /// <summary>
        /// Needs a resolved device and a ParamConfigGroup, or it returns silently. Any entry marked
        /// SkipToWrite turns a full clear into a clear by index. Example: entries {LogicChart index
        /// 1, skipped entry, LogicChart index 3} give clearAll false and indexes [1, 3]. With no
        /// skipped entries every chart in the device is cleared and the collected indexes are
        /// ignored.
        /// </summary>
        public static void ClearLogicCharts(Uri uri)
        {
            var device = GetConnectedDeviceByUri(uri);
            var configGrp = GetFunctionGroupData(uri) as ParamConfigGroup;
            if (device == null || configGrp == null)
                return;

            BeginAsyncTask(o =>
            {
                ValiateAuthority(device, AuthorityOnDevice.WriteConfig);
                var clearAll = true;
                var indexes = new List<int>();
                for (int i = 0; i < configGrp.ParameterConfigData.Count; i++)
                {
                    if (configGrp.ParameterConfigData[i].SkipToWrite)
                    {
                        clearAll = false;
                    }
                    else if (configGrp.ParameterConfigData[i] is LogicChartConfig logicChartCfg)
                    {
                        indexes.Add(logicChartCfg.Index);
                    }
                }
                var lcService = new LogicChartService(device.OnlineDevice.ModelInfo);
                if (clearAll)
                {
                    lcService.ClearAllLogicChartsInDevice(device.OnlineDevice);
                }
                else
                {
                    lcService.ClearLogicChartsInDevice(device.OnlineDevice, indexes);
                }
                // Runs after the clear, as the write path does after writing a group.
                device.OnlineDevice.Device.DevSessionManager.ImportConfig();
            }, null, new[] { device.OnlineDevice.ModelInfo.Model, configGrp.GroupName }, ClearLogicChartsCompleted);
            PromptService.ShowShade(null, Resources.Prompt_ClearLogicChart, null);
        }

        /// <summary>
        /// Always clears by index: each non-skipped CustomizedCharacterConfig contributes its
        /// Index, and the list may be empty.
        /// </summary>
        public static void ClearCustomizedCharacters(Uri uri)
        {
            var device = GetConnectedDeviceByUri(uri);
            var configGrp = GetFunctionGroupData(uri) as ParamConfigGroup;
            if (device == null || configGrp == null)
                return;

            BeginAsyncTask(o =>
            {
                ValiateAuthority(device, AuthorityOnDevice.WriteConfig);
                var indexes = new List<int>();
                for (int i = 0; i < configGrp.ParameterConfigData.Count; i++)
                {
                    if (!configGrp.ParameterConfigData[i].SkipToWrite)
                    {
                        var customizedCfg = configGrp.ParameterConfigData[i] as CustomizedCharacterConfig;
                        if (customizedCfg != null)
                        {
                            indexes.Add(customizedCfg.Index);
                        }
                    }
                }
                var ccService = new CustomizedCharacterService(device.OnlineDevice.ModelInfo);
                ccService.ClearCustomizedCharactersInDevice(device.OnlineDevice, indexes);
                device.OnlineDevice.Device.DevSessionManager.ImportConfig();
            }, null, new[] { device.OnlineDevice.ModelInfo.Model, configGrp.GroupName }, ClearCustomizeCharactersCompleted);
            PromptService.ShowShade(null, Resources.Prompt_ClearCustomizedCharacter, null);
        }

        /// <summary>
        /// Uses the device of the selected tree node. It returns without queuing anything when no
        /// connected device is selected or the save dialog is cancelled. The chosen directory is
        /// remembered before the export starts, even if the export later fails.
        /// </summary>
        public static void ExportDeviceConfig(CancellationToken token)
        {
            string exportPath = string.Empty;
            ConnectedDevice device = GetSelectedDevice();
            if (device == null)
                return;

            if(!PromptService.SaveFile(AppConfig.DefaultConfigFileDirectory, out exportPath, "ecfg"))
                return;
            AppConfig.DefaultConfigFileDirectory = System.IO.Path.GetDirectoryName(exportPath);
            BeginAsyncTask(o =>
            {
                ValiateAuthority(device, AuthorityOnDevice.ReadConfig);
                device.OnlineDevice.ExportConfigToFile(exportPath, token);
                device.OnlineDevice.Device.DevSessionManager.ExportConfig();
            }, null, device.OnlineDevice.ModelInfo.Model, ExportConfigCompleted);
            PromptService.ShowShade(null, Resources.Prompt_ExportingConfig, null);
        }

        /// <summary>
        /// The report covers the given group URIs of the selected device; it needs read authority
        /// and shows a shade closed by OperateComplete.
        /// </summary>
        public static void GenerateConfigReport(string reportPath, IList<Uri> groupUris, CancellationToken token)
        {
            ConnectedDevice device = GetSelectedDevice();
            if (device == null)
                return;

            BeginAsyncTask(o =>
            {
                ValiateAuthority(device, AuthorityOnDevice.ReadConfig);
                device.OnlineDevice.GenerateConfigReport(reportPath, groupUris, token);
                device.OnlineDevice.Device.DevSessionManager.ExportConfig();
            }, null, device.OnlineDevice.ModelInfo.Model, GenerateReportSheetCompleted);
            PromptService.ShowShade(null, Resources.Prompt_GeneratingConfig, null);
        }

        /// <summary>
        /// Writes through GenerateConfigReport with the given path and groups. The realtime tab is
        /// deactivated during the write and reactivated in finally, so failure or cancellation
        /// restores it. An authority failure is thrown before the tab is touched.
        /// </summary>
        public static void ExportRealtimeData(string path, IList<Uri> groupUris, CancellationToken token)
        {
            ConnectedDevice device = GetSelectedDevice();
            if (device == null)
                return;
            BeginAsyncTask(o =>
            {
                ValiateAuthority(device, AuthorityOnDevice.ReadConfig);
                _uiContext.Send(_ =>
                    {
                        TabMangerService.ActiveRealTimeTab(false);
                    }, null); 
                try
                {
                    device.OnlineDevice.GenerateConfigReport(path, groupUris, token);
                }
                finally
                {
                    _uiContext.Send(_ =>
                        {
                            TabMangerService.ActiveRealTimeTab(true);
                        }, null);
                }
            }, null, device.OnlineDevice.ModelInfo.Model, ExportRealtimeDataCompleted);
            PromptService.ShowShade(null, Resources.Prompt_ExportingRealtimeData, null);
        }

        /// <summary>
        /// Never checks for a connected device; it only requires that the source resolves to a
        /// ParamConfigGroup. UserState is the source URI followed by the destinations.
        /// </summary>
        public static void CopyConfig(Uri srcGroupUri, List<Uri> destGroupUris)
        {
            var srcConfigGroup = GetFunctionGroupData(srcGroupUri) as ParamConfigGroup;
            if (srcConfigGroup == null)
                return;
            var groupArgs = new List<Uri> { srcGroupUri };
            groupArgs.AddRange(destGroupUris);
            BeginAsyncTask(o =>
            {
                // Destinations are resolved on the worker thread, and any that do not resolve to a
                // ParamConfigGroup are skipped without an error.
                for (int i = 0; i < destGroupUris.Count; i++)
                {
                    var destConfigGroup = GetFunctionGroupData(destGroupUris[i]) as ParamConfigGroup;
                    if(destConfigGroup != null)
                    {
                        ParamConfigGroup.CopyConfigs(srcConfigGroup.ParameterConfigData, destConfigGroup.ParameterConfigData);
                    }
                }
            }, null, groupArgs, CopyConfigCompleted);
            PromptService.ShowShade(null, Resources.Prompt_CopingParam, null);
        }

        /// <summary>
        /// Null when nothing is selected or the selected node is not under the connected device.
        /// </summary>
        private static ConnectedDevice GetSelectedDevice()
        {
            Uri nodeUri = _onlineTree.CurrentNode();
            if (nodeUri == null)
            {
                return null;
            }
            else
            {
                return GetConnectedDeviceByUri(nodeUri);
            }
        }

        /// <summary>
        /// Selects the tree node that matches a tab URI, which raises SelectedNodeChanged when the
        /// selection changes.
        /// </summary>
        public static void ActivedNode(Uri tabUri)
        {
            _onlineTree.SelectedNode(tabUri);
        }

        /// <summary>
        /// Returns null unless the URI's group is an IReadableFunctionGroup. The accessor is built
        /// from the device's support package and its communication service.
        /// </summary>
        public static FunctionGroupAutoRefresher BuildAutoRefresher(Uri uri)
        {
            var device = GetConnectedDeviceByUri(uri);
            if (device != null)
            {
                var group = device.OnlineDevice.FindFunctionGroupByUri(uri) as IReadableFunctionGroup;
                if (group != null)
                {
                    var accessor = DeviceDataAccessor.BuildConfigAccessor(
                        device.OnlineDevice.ModelInfo.SupportPackageId, device.OnlineDevice.Device.DevCommService);
                    return new FunctionGroupAutoRefresher(group, accessor);
                }
            }
            return null;
        }

        /// <summary>
        /// False when no connected device matches; otherwise the device session manager decides.
        /// </summary>
        public static bool HasAuthorityOnDevice(Uri devUri, AuthorityOnDevice operation)
        {
            var device = GetConnectedDeviceByUri(devUri);
            return device == null ? false : device.OnlineDevice.Device.DevSessionManager.HasAuthority(operation);
        }

        #region Private members
        /// <summary>
        /// Marshals to the main window and closes the shade; the callback then picks the message.
        /// The branches are tested in order: a timeout or Modbus inner exception, or an outer
        /// NullReferenceException or ModbusException, shows ex.Message. An
        /// InvalidOperationException or SocketException inner exception shows the link message, and
        /// anything else shows the generic communication message. A null ex only closes the shade.
        /// </summary>
        private static void OperateComplete(Exception ex)
        {
            ThreadTransform.BeginInvoke(WorkbenchSingleton.MainWindow, () =>
                PromptService.CloseShade(() =>
                {
                    if (ex != null)
                    {
                        if (ex.InnerException is TimeoutException || ex.InnerException is ModbusException ||
                            ex is NullReferenceException || ex is ModbusException)
                        {
                            PromptService.ShowExceptionMessageBox(Resources.Prompt_Warn,
                                ex.Message, MessageBoxButton.OK, MessageImage.Warn);
                        }
                        else if (ex.InnerException is InvalidOperationException || ex.InnerException is SocketException)
                        {
                            PromptService.ShowExceptionMessageBox(Resources.Prompt_Warn,
                              Resources.Abnormal_communication_link, MessageBoxButton.OK, MessageImage.Warn);
                        }
                        else
                        {
                            PromptService.ShowExceptionMessageBox(Resources.Prompt_Warn,
                             Resources.Abnormal_communication_message, MessageBoxButton.OK, MessageImage.Warn);
                        }
                    }
                })
            , true);
        }

        /// <summary>
        /// Runs on the current thread. OperationCanceledException becomes Cancelled true with no
        /// Error, any other exception becomes Error, and finally raises the event with eventInfo as
        /// UserState. The handler is the delegate value the caller passed, so subscribers added
        /// after the call are not notified.
        /// </summary>
        private static void BeginSyncTask(Action<object> taskFunc, object funcArg,
            object eventInfo, EventHandler<AsyncCompletedEventArgs> completedHandler)
        {
            AsyncCompletedEventArgs args = null;
            try
            {
                taskFunc(funcArg);
                args = new AsyncCompletedEventArgs(null, false, eventInfo);
            }
            catch (OperationCanceledException)
            {
                args = new AsyncCompletedEventArgs(null, true, eventInfo);
            }
            catch (Exception ex)
            {
                args = new AsyncCompletedEventArgs(ex, false, eventInfo);
            }
            finally
            {
                EventNotifier.NotifyEvent(completedHandler, args);
            }
        }

        /// <summary>
        /// Shared handler that closes the shade and turns args.Error into a message box.
        /// </summary>
        private static void OnOperationCompleted(object sender, AsyncCompletedEventArgs args)
        {
            OperateComplete(args.Error);
        }

        /// <summary>
        /// Installed on ReadFromDeviceCompleted while disconnected; it only closes the shade and
        /// never reports errors.
        /// </summary>
        private static void OnNonePromptOperateComplete(object sender, AsyncCompletedEventArgs args)
        {
            ThreadTransform.BeginInvoke(WorkbenchSingleton.MainWindow, () => PromptService.CloseShade(null), true);
        }

        /// <summary>
        /// Culture and context are read on the calling thread before queuing, because the pool
        /// thread has neither. The pool thread copies both cultures so resources and formatting
        /// match the caller.
        /// </summary>
        private static void BeginAsyncTask(Action<object> taskFunc, object funcArg,
            object eventInfo, EventHandler<AsyncCompletedEventArgs> completedHandler)
        {
            var currentCulture = Thread.CurrentThread.CurrentCulture;
            var currentUiCulture = Thread.CurrentThread.CurrentUICulture;
            _uiContext = SynchronizationContext.Current;
            ThreadPool.QueueUserWorkItem((o) =>
                {
                    Thread.CurrentThread.CurrentCulture = currentCulture;
                    Thread.CurrentThread.CurrentUICulture = currentUiCulture;
                    BeginSyncTask(taskFunc, funcArg, eventInfo, completedHandler);
                });
        }

        /// <summary>
        /// Uses a synchronous Invoke on the main window. A failed DigitalOutput is reported by
        /// DoName and a failed DeviceControlCommand by CommandName; success, other resources and a
        /// non-Uri UserState produce no message.
        /// </summary>
        private static void OnSendControlCommandCompleted(object sender, AsyncCompletedEventArgs arg)
        {
            ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () =>
            {
                Uri uri = arg.UserState as Uri;
                if (uri != null)
                {
                    var resource = GetDeviceResource(uri);
                    var output = resource as DigitalOutput;
                    if (output != null)
                    {
                        if (arg.Error != null)
                            PromptService.ShowMessageBox(Resources.Prompt, string.Format(Resources.Log_RemoteControl_Failed, output.DoName,
                                arg.Error.Message), MessageBoxButton.OK, MessageImage.Information);
                    }
                    else
                    {
                        var command = resource as DeviceControlCommand;
                        if (command != null && arg.Error != null)
                            PromptService.ShowMessageBox(Resources.Prompt, string.Format(Resources.Log_DeviceOperate_Failed, command.CommandName,
                            arg.Error.Message), MessageBoxButton.OK, MessageImage.Information);
                    }
                }
            }, true);
        }

        /// <summary>
        /// The payload is an empty string when nothing is selected or the node is not under the
        /// connected device, otherwise the device model name.
        /// </summary>
        private static void OnSelectedNodeChanged(object sender, EventArgs eventArgs)
        {
            Uri uri = _onlineTree.CurrentNode();
            var device = "";
            if (uri != null)
            {
                var connectedDevice = GetConnectedDeviceByUri(uri);
                if (connectedDevice != null)
                {
                    device = connectedDevice.OnlineDevice.ModelInfo.Model;
                }
            }
            EventNotifier.NotifyEvent(SelectedConfigChangd, new AsyncCompletedEventArgs(null, false, device));
        }


        /// <summary>
        /// Throws UserManagementException with the unauthorized text. Inside a queued task this
        /// aborts the remaining steps and reaches the handlers as args.Error.
        /// </summary>
        private static void ValiateAuthority(ConnectedDevice device, AuthorityOnDevice operation)
        {
            if (!device.OnlineDevice.Device.DevSessionManager.HasAuthority(operation))
            {
                throw new UserManagementException(Resources.Unauthorized);
            }
        }
        #endregion
    }
}
