/*
 * Represents one connected device: it keeps the model and communication info, loads four kinds of
 * function groups (parameter configuration, realtime data, historic data, device control) from the
 * support package, and indexes them by Uri. Lookups by Uri first find the owning group through
 * FunctionGroupDict, then the config, control or data item inside it. Device-side behavior runs
 * through the support-package business service with a register accessor built from this instance:
 * package commands run before a group is read or written and whenever a config Value under this
 * device changes. Export and report reads go through a DeviceDataAccessor chosen by the
 * communication service, and Dispose detaches the group handlers and stops that service.
 */
using System;
using System.Collections.Generic;
using GARDERA.DRALAVIA.Toolkits.Interface;
using System.Windows;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig.Src;
using GARDERA.DRALAVIA.EasyConfig.Src.Converter;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
	/// 和在线设备的通信信息
	/// </summary>

    public class OnlineDevice
    {
        /// <summary>
        /// 根Uri
        /// </summary>
        public Uri Uri { get; set; }

        /// <summary>
        /// 型号信息
        /// </summary>
        public DeviceModelInfo ModelInfo { get; set; }

        /// <summary>
        /// 与设备之间建立联系(网关、串口
        /// 等)的服务
        /// </summary>
        public DeviceInfo Device { get; set; }

        /// <summary>
        /// 设备的数据缓存
        /// </summary>
        public IDictionary<string, object> DeviceDataBuffer { get; private set; }

        /// <summary>
        /// Uri key + Value
        /// </summary>
        public Dictionary<Uri, IDeviceFunctionGroup> FunctionGroupDict { get; private set; }

        /// <summary>
        /// 参数配置组
        /// </summary>
        private List<ParamConfigGroup> ParamConfig { get; set; }

        /// <summary>
        /// 实时数据组
        /// </summary>
        private List<RealtimeDataGroup> RealtimeData { get; set; }

        /// <summary>
        /// 历史数据组
        /// </summary>
        private List<HistoricDataGroup> HistoricData { get; set; }

        /// <summary>
        /// 设备控制组
        /// </summary>
        private List<DeviceControlGroup> DeviceControl { get; set; }

        /// <summary>
        /// 构造器
        /// </summary>
        private OnlineDevice()
        {
            // The root Uri is created first because the public constructor passes Uri.Host to
            // every LoadDefaultFunction call, and each group list must already exist, empty,
            // before it is filled there.
            Uri = new Uri(new UriHost(Uri.UriHostKind.OnlineDevice)); 
            DeviceDataBuffer = new Dictionary<string, object>();
            FunctionGroupDict = new Dictionary<Uri, IDeviceFunctionGroup>();
            ParamConfig = new List<ParamConfigGroup>();
            RealtimeData = new List<RealtimeDataGroup>();
            HistoricData = new List<HistoricDataGroup>();
            DeviceControl = new List<DeviceControlGroup>();
        }

        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="modelInfo">设备的型号信息</param>
        /// <param name="deviceInfo">设备的通信信息</param>
        public OnlineDevice(DeviceModelInfo modelInfo, DeviceInfo deviceInfo)
            : this()
        {
            ModelInfo = modelInfo;
            Device = deviceInfo;

            // The four loads fill the private group lists from the support package named by
            // SupportPackageId, under this device's host; the dictionary and handlers below are
            // built from these lists, so they must stay after the loads.
            IDeviceSupportPackageBusiness business = BusinessInstanceCreator.Instance<IDeviceSupportPackageBusiness>();
            business.LoadDefaultFunction(modelInfo.SupportPackageId, Uri.Host, ParamConfig);
            business.LoadDefaultFunction(modelInfo.SupportPackageId, Uri.Host, RealtimeData);
            business.LoadDefaultFunction(modelInfo.SupportPackageId, Uri.Host, HistoricData);
            business.LoadDefaultFunction(modelInfo.SupportPackageId, Uri.Host, DeviceControl);

            // GenerateConfigDict must come before AddFunctionGroupPreparingHandler, which walks
            // FunctionGroupDict.Values; in the reverse order no handler would be attached.
            GenerateConfigDict();
            AddFunctionGroupPreparingHandler();
        }

        /// <summary>
        /// 配置值发生改变的方法
        /// </summary>
        /// <param name="sender">发生改变的配置元素</param>
        /// <param name="args">参数改变的相关信息</param>
        public void ConfigValueChangedHandler(object sender, ConfigPropertyChangedEventArgs args)
        {
            // Only changes to the Value property of configs whose Uri lies under this device's
            // root are acted on; changes on other devices or to other properties are ignored.
            if (this.Uri.IsBaseOf(args.ConfigUri) && args.PropertyName == "Value")
            {
                // 若为相量配置值改变，更新其相关信息
                if (sender is VectorConfig)
                {
                    // A vector change first updates its angle sub-configs; the command and trigger
                    // steps below then run for every Value change, vector or not.
                    UpdateVectorFigureParameter((VectorConfig)sender);
                }

                // The changed config's own Uri is passed as the command Uri; then the package
                // commands whose TriggerVar names the changed register run.
                ExecuteCommand(args.ConfigUri);
                // A new register accessor is built for the trigger call, separate from the one
                // ExecuteCommand builds.
                BusinessInstanceCreator.Instance<IDeviceSupportPackageBusiness>()
                                       .RunRelatedTrigger(ModelInfo.SupportPackageId, args.ConfigUri, DevRegAccessor.BuildDevRegAccessor(this));
            }
        }

        /// <summary>
        /// 增加各功能组准备前冻结寄存器的函数
        /// </summary>
        private void AddFunctionGroupPreparingHandler()
        {
            // Subscribes each group by the interfaces it implements: a group that is both readable
            // and writable gets both handlers.
            foreach (IDeviceFunctionGroup groups in FunctionGroupDict.Values)
            {
                IReadableFunctionGroup readableGroup = groups as IReadableFunctionGroup;
                if (readableGroup != null)
                {
                    readableGroup.PrepareForReading += OnPrepareForReadingGroup;
                }

                IWritableFunctionGroup writableGroup = groups as IWritableFunctionGroup;
                if (writableGroup != null)
                {
                    writableGroup.PrepareForWriting += OnPrepareForWritingGroup;
                }
            }
        }

        /// <summary>
        /// Detaches only from the groups now in FunctionGroupDict, so the dictionary must hold the
        /// same groups it held when the handlers were attached.
        /// </summary>
        private void RemoveFunctionGroupPreparingHandler()
        {
            foreach (IDeviceFunctionGroup groups in FunctionGroupDict.Values)
            {
                IReadableFunctionGroup readableGroup = groups as IReadableFunctionGroup;
                if (readableGroup != null)
                {
                    readableGroup.PrepareForReading -= OnPrepareForReadingGroup;
                }

                IWritableFunctionGroup writableGroup = groups as IWritableFunctionGroup;
                if (writableGroup != null)
                {
                    writableGroup.PrepareForWriting -= OnPrepareForWritingGroup;
                }
            }
        }

        /// <summary>
        /// 读取功能组之前发出执行CommandBeforeReading命令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnPrepareForReadingGroup(object sender, EventArgs args)
        {
            // Senders that are not function groups are ignored; for a group, the command Uri is
            // derived from the group's own Uri and the name BeforeReading, and the package decides
            // which commands that Uri selects.
            IDeviceFunctionGroup group = sender as IDeviceFunctionGroup;
            if (group != null)
            {
                ExecuteCommand(group.Uri.CreateUriBasedSelf("BeforeReading"));
            }
        }

        /// <summary>
        /// 写入功能组之前发出执行CommandBeforeWriting命令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnPrepareForWritingGroup(object sender, EventArgs args)
        {
            // Same as the reading hook, with the name BeforeWriting.
            IDeviceFunctionGroup group = sender as IDeviceFunctionGroup;
            if (group != null)
            {
                ExecuteCommand(group.Uri.CreateUriBasedSelf("BeforeWriting"));
            }
        }

        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="commandUri">命令Uri</param>
        private void ExecuteCommand(Uri commandUri)
        {
            // 构造命令执行器
            IRegisterAccessor regAccessor = DevRegAccessor.BuildDevRegAccessor(this);

            // The package id selects whose commands are looked up for commandUri; they run against
            // the device registers through regAccessor.
            IDeviceSupportPackageBusiness business = BusinessInstanceCreator.Instance<IDeviceSupportPackageBusiness>();
            business.ExecuteCommand(ModelInfo.SupportPackageId, commandUri, regAccessor);
        }

        /// <summary>
        /// 更新相量图配置信息
        /// </summary>
        private void UpdateVectorFigureParameter(VectorConfig vectorConfig)
        {
            // One business instance and one register accessor serve every angle evaluated in this
            // call.
            IDeviceSupportPackageBusiness business = BusinessInstanceCreator.Instance<IDeviceSupportPackageBusiness>();
            IRegisterAccessor regAccessor = DevRegAccessor.BuildDevRegAccessor(this);

            //补偿后的单位值
            Dictionary<string, string> unitDict = new Dictionary<string, string>();

            // A sub-config counts as a winding only if it is a GroupConfig with at least three
            // sub-configs; its third entry, index 2, is used as the angle when it is a
            // ComponentNumericalConfig, and anything else is skipped.
            foreach (ParameterConfig parameterConfig in vectorConfig.SubConfigs)
            {
                GroupConfig windingParameter = parameterConfig as GroupConfig;

                if (windingParameter != null && windingParameter.SubConfigs.Count >= 3)
                {
                    ComponentNumericalConfig angleConfig = windingParameter.SubConfigs[2] as ComponentNumericalConfig;
                    
                    if (angleConfig != null)
                    {
                        // unitDict caches one formatted value per Unit string for this call: if
                        // windings A and B both have angle Unit U, A's expression is computed and
                        // formatted, and B gets A's string without a second evaluation.
                        if (unitDict.ContainsKey(angleConfig.Unit))
                        {
                            angleConfig.Value = unitDict[angleConfig.Unit];
                        }
                        else
                        {
                            // The angle's own Uri selects the expression in the support package;
                            // the config formats the numeric result itself, with double passed as
                            // the value type.
                            double numvalue = business.ComputeExpression(ModelInfo.SupportPackageId, angleConfig.Uri, true, regAccessor);
                            angleConfig.Value = angleConfig.FormatNumericalValue(numvalue, numvalue.GetType());

                            unitDict.Add(angleConfig.Unit, angleConfig.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 用于等精度和非等精度功能中型号选项的切换
        /// </summary>
        public void SwitchDeviceOptions()
        {
            // Re-initializes the options of the connected model through the package management
            // business, passing the model name, package id, an OnlineDevRegAccessor over this
            // device and ModelInfo.
            ISupportPackageManagementBusiness business = BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>();
            business.InitConnectedDeviceOptions(this.ModelInfo.Model, this.ModelInfo.SupportPackageId, new OnlineDevRegAccessor(this),this.ModelInfo );
        }

        /// <summary>
        /// 生成在线设备的树
        /// </summary>
        public TreeNode GenerateOnlineDeviceTree()
        {
            // The root node carries the device Uri and shows the model name; each group Uri then
            // adds its path below it, in the order GetAllFunctionGroups gives: parameter configs,
            // realtime data, historic data, device controls.
            TreeNode root = new TreeNode(Uri);
            root.NodeText = ModelInfo.Model;

            IList<IDeviceFunctionGroup> deviceGroups = GetAllFunctionGroups();
            for(int i = 0;i < deviceGroups.Count;i++)
            {
                root.GenerateDescendants(deviceGroups[i].Uri);
            }
            return root;
        }

        /// <summary>
        /// 根据Uri设备历史数据分组的信息
        /// </summary>
        public IDeviceFunctionGroup FindFunctionGroupByUri(Uri groupUri)
        {
            // Linear scan that returns the group of the first key, in dictionary enumeration
            // order, whose Uri is a base of groupUri, so a config Uri deep inside a group resolves
            // to that group; returns null when no key matches.
            foreach (Uri uri in FunctionGroupDict.Keys)
            {
                if (uri.IsBaseOf(groupUri))
                {
                    return FunctionGroupDict[uri];
                }
            }
            return null;
        }

        /// <summary>
        /// 根据Uri获得设备的ParameterConfig
        /// </summary>
        /// <param name="configUri">设备参数配置的浏览位置</param>
        /// <returns>期望的设备参数配置</returns>
        public ParameterConfig FindConfigByUri(Uri configUri)
        {
            // 获得功能组
            IDeviceFunctionGroup functionGroup = FindFunctionGroupByUri(configUri);

            // Only parameter-configuration and device-control groups are searched for a
            // ParameterConfig; a realtime or historic group, or no group at all, gives null.
            if (functionGroup is ParamConfigGroup)
            {
                // 若为配置参数组
                ParamConfigGroup configGroup = (ParamConfigGroup)functionGroup;
                return ParameterConfig.FindConfig(configGroup.ParameterConfigData, configUri);
            }
            else if (functionGroup is DeviceControlGroup)
            {
                DeviceControlGroup controlGroup = (DeviceControlGroup)functionGroup;
                return controlGroup.FindConfig(configUri);
            }

            return null;
        }

        /// <summary>
        /// 根据Uri获得设备的ParameterConfig
        /// </summary>
        /// <param name="resUri">设备参数配置的浏览位置</param>
        /// <returns>设备资源集合的资源</returns>
        public IDeviceResource FindDeviceResourceByUri(Uri resUri)
        {
            // 获得功能组
            IDeviceFunctionGroup functionGroup = FindFunctionGroupByUri(resUri);

            // The type tests run in this order and the first match wins: parameter configs, then
            // any group exposing a data item collection, then device controls; otherwise null.
            if (functionGroup is ParamConfigGroup)
            {
                // 若为配置参数组
                ParamConfigGroup configGroup = (ParamConfigGroup)functionGroup;
                return ParameterConfig.FindConfig(configGroup.ParameterConfigData, resUri);
            }
            else if (functionGroup is IDataItemCollection)
            {
                IDataItemCollection itemGroup = (IDataItemCollection)functionGroup;
                return ParameterConfig.FindConfig(itemGroup.DataItemCollection, resUri);
            }
            else if (functionGroup is DeviceControlGroup)
            {
                DeviceControlGroup controlGroup = (DeviceControlGroup)functionGroup;
                return controlGroup.FindControl(resUri);
            }
            return null;
        }
        
        /// <summary>
        /// 根据device配置组数据集合进行读取
        /// </summary>
        private void ReadConfigsFromDevice(IList<ParamConfigGroup> configGroups, CancellationToken token)
        {
            // One accessor, chosen from the communication service, is shared by every group in
            // this call.
            DeviceDataAccessor dataAccessor = DeviceDataAccessor.BuildConfigAccessor(ModelInfo.SupportPackageId, Device.DevCommService);

            foreach (ParamConfigGroup pGroup in configGroups)
            {
                // Cancellation is checked before each group; groups read before the token fires
                // are not undone here, and the OperationCanceledException goes to the caller.
                token.ThrowIfCancellationRequested();
                pGroup.ReadFromDevice(dataAccessor, token);
            }
        }

        /// <summary>
        /// 导出设备的配置信息到文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="token">取消导出的结束信号</param>
        public void ExportConfigToFile(string filePath, CancellationToken token)
        {
            // All parameter-config groups are read from the device first, so the file written
            // below holds the device's current values; a cancellation during this read throws
            // before the writer is created.
            ReadConfigsFromDevice(ParamConfig, token);

            XmlConfigFileWriter writer = new XmlConfigFileWriter(filePath, ModelInfo.SupportPackageId);
            writer.WriteToFile(ModelInfo, ParamConfig);
        }

        /// <summary>
        /// 生成配置信息报表
        /// </summary>
        /// <param name="groupUris">参数组Uri组</param>
        /// <param name="reportPath">配置报表路径</param>
        /// <param name="token">取消的终止信号</param>
        public void GenerateConfigReport(string reportPath, IList<Uri> groupUris, CancellationToken token)
        {
            // If init fails it throws before the try block, so the finally release only runs for a
            // report that was initialized.
            DeviceDataAccessor dataAccessor = DeviceDataAccessor.BuildConfigAccessor(ModelInfo.SupportPackageId, Device.DevCommService);

            IReportService reportService = BusinessInstanceCreator.Instance<IReportService>();
            string result;
            if (!reportService.InitConfigReport(reportPath, out result))
            {
                throw new ReportSheetException(Uri, result);
            }

            try
            {
                // 读取文件
                for (int i = 0; i < groupUris.Count; i++)
                {
                    // Cancellation is checked per group, and the resulting exception still passes
                    // through the finally block.
                    token.ThrowIfCancellationRequested();
                    // A Uri is skipped unless its group is both exportable and readable; each
                    // selected group is read, converted on its own as a one-item list, and written
                    // with the closing flag false.
                    IExportableFunctionGroup paramGroup = FindFunctionGroupByUri(groupUris[i]) as IExportableFunctionGroup;
                    if (paramGroup != null && paramGroup is IReadableFunctionGroup)
                    {
                        // 读取数据
                        ((IReadableFunctionGroup)paramGroup).ReadFromDevice(dataAccessor, token);

                        // 创建配置表
                        var configData = ConfigReportConverter.ParamGroupConvertToReportData(new List<IExportableFunctionGroup>() { paramGroup }, ModelInfo);

                        // 写入数据
                        if (!reportService.WriteDataToConfigReport(configData, out result, false))
                        {
                            throw new ReportSheetException(Uri, result);
                        }
                    }
                }
            }
            finally
            {
                // 最终必须释放文档
               if (!reportService.WriteDataToConfigReport(new List<GARDERA.DRALAVIA.Toolkits.Src.Entity.SheetConfig>(), out result, true))
                {
                    // The closing write passes an empty sheet list with the flag true; if it
                    // fails, the ReportSheetException thrown here replaces any exception already
                    // leaving the try block, as C# does for exceptions thrown in finally.
                    throw new ReportSheetException(Uri, result);
                }
            }
        }

        /// <summary>
        /// 释放所占用的资源
        /// </summary>
        public void Dispose()
        {
            // The handlers are removed while FunctionGroupDict still holds the groups, and then
            // the communication service is stopped. The shown class declaration does not implement
            // IDisposable, so callers must call this themselves.
            RemoveFunctionGroupPreparingHandler();
            Device.DevCommService.Stop();
        }

        /// <summary>
        /// 生成Uri到功能组的词典
        /// </summary>
        private void GenerateConfigDict()
        {
            // The dictionary is rebuilt from the four lists; two groups whose Uris compare equal
            // would make Dictionary.Add throw an ArgumentException.
            FunctionGroupDict.Clear();
            IList<IDeviceFunctionGroup> functionGroups = GetAllFunctionGroups();

            foreach (IDeviceFunctionGroup functionGroup in functionGroups)
            {
                FunctionGroupDict.Add(functionGroup.Uri, functionGroup);
            }
        }

        /// <summary>
        /// 获得所有的功能组
        /// </summary>
        private IList<IDeviceFunctionGroup> GetAllFunctionGroups()
        {
            // A new list is returned on each call, so callers can change it without touching the
            // stored lists; the order is fixed as parameter configs, realtime data, historic data,
            // device controls.
            List <IDeviceFunctionGroup> functionGroups = new List<IDeviceFunctionGroup>();
            functionGroups.AddRange(ParamConfig);
            functionGroups.AddRange(RealtimeData);
            functionGroups.AddRange(HistoricData);
            functionGroups.AddRange(DeviceControl);
            return functionGroups;
        }
    }
}
