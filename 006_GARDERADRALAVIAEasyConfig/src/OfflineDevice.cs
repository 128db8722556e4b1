/*
 * Holds the device of one offline config file. It keeps the parameter groups being edited, keyed
 * by group Uri, and a cloned snapshot of those groups and of the model options as last saved or
 * opened. Both public constructors end in GenerateConfigDict, which fills the editing groups and
 * takes the snapshot. SaveConfig retakes the snapshot after writing, so the dirty checks compare
 * each editing parameter with its snapshot copy. Option switches and value changes run support
 * package commands through a register accessor built over this device.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig.Src.Converter;
using GARDERA.DRALAVIA.Toolkits.Interface;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 离线配置文件对应的设备：编辑中的参数配置组，以及最近一次保存时的副本（用于判断是否被编辑过）
    /// </summary>
    public class OfflineDevice
    {
        /// <summary>
        /// 最近一次保存（或打开）时的参数配置组
        /// </summary>
        private Dictionary<Uri, ParamConfigGroup> _savedConfigDict;

        /// <summary>
        /// 最近一次保存（或打开）时的型号选项
        /// </summary>
        private IDictionary<string, string> _savedOptions;

        /// <summary>
        /// Sets up the root Uri on a config-file host and the empty collections before either
        /// public constructor fills them.
        /// </summary>
        private OfflineDevice()
        {
            Uri = new Uri(new UriHost(Uri.UriHostKind.ConfigFile));
            DeviceDataBuffer = new Dictionary<string, object>();
            EditingConfigDict = new Dictionary<Uri, ParamConfigGroup>();
            _savedConfigDict = new Dictionary<Uri, ParamConfigGroup>();
            _savedOptions = new Dictionary<string, string>();
        }

        /// <summary>
        /// 由支持包的默认参数新建配置文件的设备；文件在第一次保存时写入
        /// </summary>
        /// <param name="modelInfo">型号信息，其支持包已加载</param>
        /// <param name="filePath">配置文件路径</param>
        public OfflineDevice(DeviceModelInfo modelInfo, string filePath)
            : this()
        {
            // ModelInfo must be set before GenerateConfigDict, because the snapshot copies its
            // OptionType.
            ModelInfo = modelInfo;
            FilePath = filePath;

            var configGroups = new List<ParamConfigGroup>();
            // The support package fills configGroups with its default groups for this device's
            // host.
            BusinessInstanceCreator.Instance<IDeviceSupportPackageBusiness>()
                                   .LoadDefaultFunction(modelInfo.SupportPackageId, Uri.Host, configGroups);
            GenerateConfigDict(configGroups);
        }

        /// <summary>
        /// 打开已有的配置文件：校验文件、加载其型号的支持包并读出各参数配置组
        /// </summary>
        /// <param name="filePath">配置文件路径</param>
        public OfflineDevice(string filePath)
            : this()
        {
            FilePath = filePath;

            var reader = new XmlConfigFileReader(filePath);
            // The model is parsed first, because its support package must be loaded to get the id
            // that parsing the parameters needs.
            DeviceModel deviceModel = reader.ParseModelInfo();
            string supportPackageId = BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>()
                                      .LoadSupportPackage(deviceModel.Model, deviceModel.Protocol, deviceModel.ProtocolVersion);
            ModelInfo = new DeviceModelInfo(deviceModel, supportPackageId);

            var configGroups = new List<ParamConfigGroup>();
            reader.ParseParameterConfig(supportPackageId, Uri, configGroups);
            GenerateConfigDict(configGroups);
        }

        /// <summary>根Uri</summary>
        public Uri Uri { get; private set; }

        /// <summary>型号信息</summary>
        public DeviceModelInfo ModelInfo { get; private set; }

        /// <summary>配置文件路径</summary>
        public string FilePath { get; private set; }

        /// <summary>离线寄存器访问器使用的数据缓存</summary>
        public IDictionary<string, object> DeviceDataBuffer { get; private set; }

        /// <summary>编辑中的参数配置组：组Uri + 组</summary>
        public Dictionary<Uri, ParamConfigGroup> EditingConfigDict { get; private set; }

        /// <summary>文件自最近一次保存后是否被编辑过</summary>
        public bool IsDirty
        {
            get { return IsConfigDirty(Uri); }
        }

        /// <summary>
        /// uri下的参数（uri为文件Uri时包括型号选项）自最近一次保存后是否被编辑过
        /// </summary>
        public bool IsConfigDirty(Uri uri)
        {
            // The option comparison applies only when uri is the device root; a group or parameter
            // uri compares parameters alone.
            if (uri == Uri && !ModelInfo.OptionsEqual(_savedOptions))
            {
                return true;
            }

            foreach (var group in EditingConfigDict.Values)
            {
                // Unrelated groups are skipped. A group counts if it lies under uri or contains
                // it, so a uri deep inside one group still reaches that group's parameters.
                if (!uri.IsBaseOf(group.Uri) && !group.Uri.IsBaseOf(uri))
                {
                    continue;
                }

                var configUris = new List<Uri>();
                // Every access authority is passed, so no parameter is left out because of its
                // authority.
                ParameterConfig.FindAllConfigUri(group.ParameterConfigData, AllAuthorities(), configUris, false);
                foreach (var configUri in configUris)
                {
                    if (!uri.IsBaseOf(configUri))
                    {
                        continue;
                    }
                    var savedConfig = FindSavedConfigByUri(configUri);
                    // A parameter with no saved counterpart counts as edited, as does one whose
                    // saved copy differs.
                    if (savedConfig == null || !savedConfig.EqualsTo(FindConfigByUri(configUri)))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 参数取value时是否与最近一次保存的值不同
        /// </summary>
        public bool IsConfigDirty(Uri configUri, string value)
        {
            var savedConfig = FindSavedConfigByUri(configUri);
            // Only Value is compared, and a parameter with no saved copy always counts as
            // different.
            return savedConfig == null || savedConfig.Value != value;
        }

        /// <summary>
        /// 包含uri的参数配置组；没有时为null
        /// </summary>
        public ParamConfigGroup FindConfigGroupByUri(Uri uri)
        {
            foreach (var pair in EditingConfigDict)
            {
                // The first group whose Uri is a base of uri is returned, in dictionary
                // enumeration order.
                if (pair.Key.IsBaseOf(uri))
                {
                    return pair.Value;
                }
            }
            return null;
        }

        /// <summary>编辑中的参数</summary>
        public ParameterConfig FindConfigByUri(Uri configUri)
        {
            // FindConfig searches the editing groups here and the snapshot groups below, which
            // lets the dirty checks pair each parameter with its saved copy.
            return ParamConfigGroup.FindConfig(EditingConfigDict.Values.ToList(), configUri);
        }

        /// <summary>最近一次保存时的参数</summary>
        public ParameterConfig FindSavedConfigByUri(Uri configUri)
        {
            return ParamConfigGroup.FindConfig(_savedConfigDict.Values.ToList(), configUri);
        }

        /// <summary>
        /// 将编辑中的参数写入文件，此后文件路径为filePath，且当前状态即为已保存状态
        /// </summary>
        public void SaveConfig(string filePath)
        {
            var writer = new XmlConfigFileWriter(filePath, ModelInfo.SupportPackageId);
            writer.WriteToFile(ModelInfo, EditingConfigDict.Values.ToList());
            FilePath = filePath;
            // The snapshot and the path are updated only after the write returns, so a failed
            // write leaves the device dirty and FilePath unchanged.
            TakeSavedSnapshot();
        }

        /// <summary>
        /// 文件已在磁盘上被移动或改名后，更新其路径
        /// </summary>
        public void UpdateFilePath(string filePath)
        {
            // Only the stored path changes; unlike MoveConfig, nothing happens on disk.
            FilePath = filePath;
        }

        /// <summary>
        /// 将配置文件移动（改名）到filePath
        /// </summary>
        public void MoveConfig(string filePath)
        {
            if (FilePath != filePath)
            {
                // File.Move throws if the target already exists, and FilePath then keeps the old
                // path.
                File.Move(FilePath, filePath);
                FilePath = filePath;
            }
        }

        /// <summary>
        /// 切换型号选项：执行支持包中的选项切换命令，命令作用于编辑中的参数
        /// </summary>
        public void SwitchDeviceOptions(IDictionary<string, string> options)
        {
            ModelInfo.SwitchOptions(options, DevRegAccessor.BuildDevRegAccessor(this));
        }

        /// <summary>
        /// 参数值改变时执行支持包中与该参数关联的命令
        /// </summary>
        public void ConfigValueChangedHandler(object sender, ConfigPropertyChangedEventArgs args)
        {
            // Commands run only for Value changes of parameters under this device. The command
            // runs before the related triggers, and each gets its own accessor.
            if (this.Uri.IsBaseOf(args.ConfigUri) && args.PropertyName == "Value")
            {
                var business = BusinessInstanceCreator.Instance<IDeviceSupportPackageBusiness>();
                business.ExecuteCommand(ModelInfo.SupportPackageId, args.ConfigUri, DevRegAccessor.BuildDevRegAccessor(this));
                business.RunRelatedTrigger(ModelInfo.SupportPackageId, args.ConfigUri, DevRegAccessor.BuildDevRegAccessor(this));
            }
        }

        /// <summary>
        /// 生成文件的树：根节点为文件名，各参数配置组的路径为其下的节点
        /// </summary>
        public TreeNode GenerateOfflineDeviceTree()
        {
            TreeNode root = new TreeNode(Uri);
            // The root shows the file name without folder or extension; for example, Meter.xml
            // gives Meter.
            root.NodeText = Path.GetFileNameWithoutExtension(FilePath);
            foreach (var groupUri in EditingConfigDict.Keys)
            {
                root.GenerateDescendants(groupUri);
            }
            return root;
        }

        /// <summary>
        /// 将编辑中的参数配置组写入配置清册
        /// </summary>
        public void GenerateConfigReport(string reportPath, IList<Uri> groupUris, CancellationToken token)
        {
            IReportService reportService = BusinessInstanceCreator.Instance<IReportService>();
            string result;
            if (!reportService.InitConfigReport(reportPath, out result))
            {
                // A failed start throws before any group is written, and carries the service's
                // message.
                throw new ReportSheetException(Uri, result);
            }

            try
            {
                for (int i = 0; i < groupUris.Count; i++)
                {
                    // Cancellation is checked once per group, and Uris with no matching group are
                    // skipped.
                    token.ThrowIfCancellationRequested();
                    ParamConfigGroup group = FindConfigGroupByUri(groupUris[i]);
                    if (group != null)
                    {
                        var configData = ConfigReportConverter.ParamGroupConvertToReportData(new List<IExportableFunctionGroup>() { group }, ModelInfo);
                        if (!reportService.WriteDataToConfigReport(configData, out result, false))
                        {
                            throw new ReportSheetException(Uri, result);
                        }
                    }
                }
            }
            finally
            {
                // An empty sheet list with true closes the report, and the finally block runs this
                // even after a cancellation or a failed write. If this call fails, its exception
                // replaces the one already in flight.
                if (!reportService.WriteDataToConfigReport(new List<GARDERA.DRALAVIA.Toolkits.Src.Entity.SheetConfig>(), out result, true))
                {
                    throw new ReportSheetException(Uri, result);
                }
            }
        }

        /// <summary>
        /// 复制出一个新的设备（新的Uri），其编辑中的和已保存的参数均与本设备相同
        /// </summary>
        public OfflineDevice Clone()
        {
            var clone = new OfflineDevice();
            clone.ModelInfo = ModelInfo.Clone();
            clone.FilePath = FilePath;
            foreach (var pair in DeviceDataBuffer)
            {
                // Entries are added one by one; the object values are shared with the clone, not
                // cloned.
                clone.DeviceDataBuffer.Add(pair.Key, pair.Value);
            }
            foreach (var group in EditingConfigDict.Values)
            {
                var groupClone = (ParamConfigGroup)group.Clone();
                // Each cloned group is moved onto the clone's host and keyed by its new Uri, so
                // lookups on the clone find it.
                groupClone.Relocate(clone.Uri.Host);
                clone.EditingConfigDict.Add(groupClone.Uri, groupClone);
            }
            foreach (var group in _savedConfigDict.Values)
            {
                var groupClone = (ParamConfigGroup)group.Clone();
                groupClone.Relocate(clone.Uri.Host);
                clone._savedConfigDict.Add(groupClone.Uri, groupClone);
            }
            // Copying the snapshot as well makes the clone exactly as dirty as this device.
            clone._savedOptions = new Dictionary<string, string>(_savedOptions);
            return clone;
        }

        private void GenerateConfigDict(IEnumerable<ParamConfigGroup> configGroups)
        {
            // Clearing first makes the dictionary hold only the given groups. Add throws if two
            // groups share a Uri.
            EditingConfigDict.Clear();
            foreach (var group in configGroups)
            {
                EditingConfigDict.Add(group.Uri, group);
            }
            TakeSavedSnapshot();
        }

        private void TakeSavedSnapshot()
        {
            // The groups are cloned, so later edits to the editing groups do not reach the
            // snapshot.
            _savedConfigDict = new Dictionary<Uri, ParamConfigGroup>();
            foreach (var group in EditingConfigDict.Values)
            {
                _savedConfigDict.Add(group.Uri, (ParamConfigGroup)group.Clone());
            }
            _savedOptions = new Dictionary<string, string>(ModelInfo.OptionType);
        }

        private static IList<AccessAuthority> AllAuthorities()
        {
            return Enum.GetValues(typeof(AccessAuthority)).Cast<AccessAuthority>().ToList();
        }
    }
}
