using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI.WebControls;
using GARDERA.DRALAVIA.DLT645Config;
using GARDERA.DRALAVIA.SupportPackage.Interface;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 支持包数据的转换工具类
    /// </summary>
    internal static class PackageDataConverter
    {
        /// <summary>
        /// Process-wide cache used by every method here. ReloadPackageData fills each value in
        /// place. While that happens, the value is also searched by instance (AddAll645Configs) and
        /// by Uri (PackageIdDict), so an entry must be present before its tree is walked.
        /// </summary>
        private static Dictionary<string, PackageData> _loadedPackage = new Dictionary<string, PackageData>(); //加载的支持包数据，Key值用于标识支持包，可以是支持包名称等唯一标识

        /// <summary>
        /// 获取支持包ID字典
        /// </summary>
        public static Dictionary<Uri, string> PackageIdDict
        {
            // Builds a new inverse map on every read, from each loaded package's Uri back to its
            // ID, so editing the returned dictionary does not change the cache. If two loaded
            // packages had the same Uri, Add would throw ArgumentException.
            get
            {
                Dictionary<Uri, string> ret = new Dictionary<Uri, string>();
                foreach (string key in _loadedPackage.Keys)
                {
                    ret.Add(_loadedPackage[key].Uri, key);
                }
                return ret;
            }
        }

        /// <summary>
        /// 加载支持包的数据，如果该支持包的数据已经被加载到了内存中则不会重复执行
        /// </summary>
        /// <param name="packageId">支持包ID，是支持包加载模块中的唯一标识</param>
        /// <param name="rootNode">支持包的配置描述根节点</param>
        public static void LoadPackageData(string packageId, TNode rootNode)
        {
            // The empty PackageData is stored before ReloadPackageData runs for two reasons:
            // ReloadPackageData does nothing for an unknown ID, and the DLT645, font and logic
            // builders look up the package ID from the PackageData instance during the walk. A
            // second call with an already loaded ID leaves the cached data as it is, even if
            // rootNode differs.
            if (!_loadedPackage.ContainsKey(packageId))
            {
                _loadedPackage.Add(packageId, new PackageData());
                ReloadPackageData(packageId, rootNode);
            }
        }

        /// <summary>
        /// 重新加载支持包的数据
        /// </summary>
        /// <param name="packageId">支持包ID，是支持包加载模块中的唯一标识</param>
        /// <param name="rootNode">支持包的配置描述根节点</param>
        public static void ReloadPackageData(string packageId, TNode rootNode)
        {
            // Unknown IDs are ignored, so LoadPackageData must run first. The existing PackageData
            // instance is cleared rather than replaced. This lets the instance-based ID lookups
            // made during the walk still find it, and GroupProperties.Add, which has no duplicate
            // check, starts from an empty collection.
            if (_loadedPackage.ContainsKey(packageId))
            {
                _loadedPackage[packageId].FunctionGroups.Clear();
                _loadedPackage[packageId].GroupProperties.Clear();
                _loadedPackage[packageId].Registers.Clear();
                _loadedPackage[packageId].Commands.Clear();
                _loadedPackage[packageId].Expressions.Clear();
                // The walk starts from an empty Uri, and each level below the root appends its
                // child's name. Every stored key is therefore built only from the names of the
                // nodes on the path from the root.
                AddAllFunctionGroups(rootNode, new Uri(""), _loadedPackage[packageId]);
            }
        }

        /// <summary>
        /// 卸载支持包的数据
        /// </summary>
        /// <param name="packageId">支持包ID，是支持包加载模块中的唯一标识</param>
        public static void UnloadPackageData(string packageId)
        {
            // Removing an ID that is not loaded does nothing; Dictionary.Remove returns false
            // without throwing.
            _loadedPackage.Remove(packageId);
        }

        /// <summary>
        /// 将IPackageExpress的功能模块列表转换为功能模块类对象列表
        /// </summary>
        /// <typeparam name="T">目标功能模块类类型</typeparam>
        /// <param name="packageId">支持包ID，是支持包加载模块中的唯一标识</param>
        /// <param name="host">目标功能模块类所指定的资源Uri的Host</param>
        /// <param name="functionGroups">功能模块类对象列表</param>
        public static void ConvertToFunctionGroup<T>(string packageId, UriHost host, IList<T> functionGroups)
            where T : class, IDeviceFunctionGroup
        {
            // An unknown package ID leaves functionGroups unchanged instead of throwing.
            if (!_loadedPackage.ContainsKey(packageId))
            {
                return;
            }

            // Only cached groups whose runtime type is T, or derives from it, are taken. Relocate
            // is called on the object Clone returns, not on the cached group, so the cached
            // template keeps its Uris and each caller can move its copies to another host. The
            // target list is appended to, not cleared.
            foreach (IDeviceFunctionGroup group in _loadedPackage[packageId].FunctionGroups)
            {
                if (group is T)
                {
                    T newGroup = group.Clone() as T;
                    newGroup.Relocate(host);
                    functionGroups.Add(newGroup);
                }
            }
        }

        /// <summary>
        /// 添加所有功能模块对象
        /// </summary>
        /// <param name="node">配置描述节点</param>
        /// <param name="nodeUri">配置描述节点所对应的资源Uri</param>
        /// <param name="packageData">所添加的目标PackageData实例</param>
        private static void AddAllFunctionGroups(TNode node, Uri nodeUri, PackageData packageData)
        {
            // Only leaf nodes become function groups; inner nodes just add their names to the Uri.
            // For example, a root with child Param, whose child Basic is a leaf, yields one group
            // at the Uri extended with Param and then Basic.
            if (node.ChildrenNodes.Count == 0)
            {
                AddFunctionGroup(node, nodeUri, packageData);
            }
            else
            {
                foreach (TNode child in node.ChildrenNodes)
                {
                    Uri childUri = nodeUri.CreateUriBasedSelf(child.Name);
                    AddAllFunctionGroups(child, childUri, packageData);
                }
            }
        }

        /// <summary>
        /// 查找配置关联的配置项键值对
        /// </summary>
        /// <param name="packageId">支持包ID，是支持包加载模块中的唯一标识</param>
        /// <param name="configUri">配置Uri</param>
        /// <returns>配置项键值对</returns>
        public static Dictionary<long, string> GetConfigRelatedDict(string packageId, Uri configUri)
        {
            if (_loadedPackage.ContainsKey(packageId))
            {
                // The host is removed before the search, so the lookup depends only on the path
                // part of configUri and a Uri relocated to a device finds the same entry.
                configUri = configUri.ReplaceHost(null);
                IDeviceResource resource = _loadedPackage[packageId].FindFunctionResource(configUri);
                // Only enumerable, extended enumerable and state configs carry a value-to-text
                // table. Any other resource, an unknown Uri or an unloaded package falls through
                // to a new empty dictionary, so callers never get null.
                if (resource is EnumerableConfig)
                {
                    return (resource as EnumerableConfig).Candidates;
                }
                else if (resource is ExtendEnumerableConfig)
                {
                    return (resource as ExtendEnumerableConfig).Candidates;
                }
                else if(resource is StateConfig)
                {
                    // For a state config the table maps bit index to the bit's function name, as
                    // BuildStateConfig filled it.
                    return (resource as StateConfig).BitFunction;
                }
            }
            return new Dictionary<long, string>();
        }
        
        /// <summary>
        /// 查找组和配置关联的下位机数据
        /// </summary>
        /// <param name="packageId">支持包ID，是支持包加载模块中的唯一标识</param>
        /// <param name="configUris">配置Uri列表，会被转换为无Host的Uri再做查询</param>
        /// <returns>组和配置关联的下位机数据</returns>
        public static Dictionary<Uri, ModbusReg> FindConfigRelatedRegisters(string packageId, IList<Uri> configUris)
        {
            // The result is keyed by the caller's original Uri, host included, while the search
            // uses the host-free form. Uris with no register are left out, and a repeated Uri
            // overwrites the same entry.
            Dictionary<Uri, ModbusReg> registers = new Dictionary<Uri, ModbusReg>();

            if (_loadedPackage.ContainsKey(packageId))
            {
                foreach (Uri uri in configUris)
                {
                    Uri convertedUri = uri.ReplaceHost(null);
                    if (_loadedPackage[packageId].Registers.ContainsKey(convertedUri))
                    {
                        registers[uri] = _loadedPackage[packageId].Registers[convertedUri];
                    }
                }
            }

            return registers;
        }

        /// <summary>
        /// 查找组关联的下位机数据
        /// </summary>
        /// <param name="packageId">支持包ID，是支持包加载模块中的唯一标识</param>
        /// <param name="configUri">配置Uri，会被转换为无Host的Uri再做查询</param>
        /// <returns>关联的下位机数据，没有关联数据时返回null</returns>
        public static ModbusReg FindRegister(string packageId, Uri configUri)
        {
            // The ModbusReg returned is the instance held in the cache, so changes the caller
            // makes to it are seen by later lookups.
            if (_loadedPackage.ContainsKey(packageId))
            {
                Uri convertedUri = configUri.ReplaceHost(null);
                if (_loadedPackage[packageId].Registers.ContainsKey(convertedUri))
                {
                    return _loadedPackage[packageId].Registers[convertedUri];
                }
            }
            return null;
        }

        /// <summary>
        /// 查找资源指向的下位机命令
        /// </summary>
        /// <param name="packageId">支持包ID，是支持包加载模块中的唯一标识</param>
        /// <param name="resUri">资源Uri</param>
        /// <returns>下位机命令</returns>
        public static string FindCommand(string packageId, Uri resUri)
        {
            // A missing package or Uri gives an empty string rather than null. Commands are stored
            // only when non-blank, so an empty result always means no command.
            if (_loadedPackage.ContainsKey(packageId))
            {
                Uri convertedUri = resUri.ReplaceHost(null);
                if (_loadedPackage[packageId].Commands.ContainsKey(convertedUri))
                {
                    return _loadedPackage[packageId].Commands[convertedUri];
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取功能模块组的标签
        /// </summary>
        /// <param name="packageId">支持包ID，是支持包加载模块中的唯一标识</param>
        /// <param name="groupUri">功能模块组的Uri（不可替换Host部分）</param>
        /// <returns>功能模块组的标签</returns>
        public static string GetGroupTag(string packageId, Uri groupUri)
        {
            // The tag comes from the group's FunctionGroupProperty. AddGroupProperties creates one
            // only for nodes with an Attribute or menu items; for other groups an empty string is
            // returned.
            if (_loadedPackage.ContainsKey(packageId))
            {
                Uri convertedUri = groupUri.ReplaceHost(null);
                if (_loadedPackage[packageId].GroupProperties.ContainsKey(convertedUri))
                {
                    return _loadedPackage[packageId].GroupProperties[convertedUri].Tag;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取功能模块组所关联的功能的列表
        /// </summary>
        /// <param name="packageId">支持包ID，是支持包加载模块中的唯一标识</param>
        /// <param name="groupUri">功能模块组的Uri（不可替换Host部分）</param>
        /// <returns>功能模块组所关联的功能的列表</returns>
        public static IList<string> GetGroupAttachedFunctions(string packageId, Uri groupUri)
        {
            // Returns the stored menu list when present and a new empty list otherwise, so callers
            // never receive null.
            if (_loadedPackage.ContainsKey(packageId))
            {
                Uri convertedUri = groupUri.ReplaceHost(null);
                if (_loadedPackage[packageId].GroupProperties.ContainsKey(convertedUri))
                {
                    return _loadedPackage[packageId].GroupProperties[convertedUri].AttachedFunctions;
                }
            }
            return new List<string>();
        }
        
        /// <summary>
        /// 查找资源关联的表达式
        /// </summary>
        /// <param name="packageId">支持包ID，是支持包加载模块中的唯一标识</param>
        /// <param name="resUri">资源Uri</param>
        /// <returns>表达式</returns>
        public static string FindExpression(string packageId, Uri resUri)
        {
            // Only vector components (RatedValue) get expressions, through
            // AddComponentExpressions; any other Uri gives an empty string.
            if (_loadedPackage.ContainsKey(packageId))
            {
                Uri convertedUri = resUri.ReplaceHost(null);
                if (_loadedPackage[packageId].Expressions.ContainsKey(convertedUri))
                {
                    return _loadedPackage[packageId].Expressions[convertedUri];
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 添加功能模块对象
        /// </summary>
        /// <param name="groupNode">配置描述节点</param>
        /// <param name="groupUri">配置描述节点所对应的资源Uri</param>
        /// <param name="packageData">所添加的目标PackageData实例</param>
        private static void AddFunctionGroup(TNode groupNode, Uri groupUri, PackageData packageData)
        {
            // A leaf without a ConfigType produces no group, no group properties and no commands.
            if (groupNode.ConfigType == null)
            {
                return;
            }

            // Cases are tried in order on the lower-cased type, so a pattern case below only sees
            // types that no earlier exact label matched. The FunctionType strings for history
            // groups still use the original casing of ConfigType.
            switch (groupNode.ConfigType.ToLowerInvariant())
            {
                case "parameter":
                case "font":
                case "logic":
                    //参数配置类型
                    ParamConfigGroup pGroup = new ParamConfigGroup(groupUri, groupNode.Name);
                    pGroup.FunctionType = "ParameterConfig";
                    pGroup.MultiCircuitType = groupNode.MultiCircuitType;
                    pGroup.MultiCircuitAddress = groupNode.MultiCircuitAddress;
                    switch (groupNode.ConfigType.ToLowerInvariant())
                    {
                        case "parameter":
                            // Packages whose root node name contains DLT645 get their configs from
                            // the DLT645 support service, not from the node's content list.
                            if (groupNode.RootNode.Name.Contains("DLT645"))
                            {
                                AddAll645Configs(groupNode, pGroup.Uri, pGroup.ParameterConfigData, packageData);
                            }
                            else
                            {
                                AddAllConfigs(groupNode, pGroup.Uri, pGroup.ParameterConfigData, packageData);
                            }
                            break;
                        case "font":
                            // Font and logic items come from the package services, not from the
                            // node's content.
                            AddAllCustomizedCharacterConfigs(groupNode, pGroup, packageData);
                            break;
                        case "logic":
                            AddAllLogicChartConfigs(groupNode, pGroup, packageData);
                            break;
                    }
                    
                    //过滤没有任何配置项的组对象
                    if (pGroup.ParameterConfigData.Count > 0)
                    {
                        pGroup.Description = groupNode.Desc;
                        pGroup.Tag         = groupNode.Attribute;
                        packageData.FunctionGroups.Add(pGroup);
                    }
                    break;
                case "realtime":
                    //实时数据类型
                    RealtimeDataGroup rGroup = new RealtimeDataGroup(groupUri, groupNode.Name);
                    // The display style is appended to the function type; for example, a
                    // ConfigDispStyle of Table gives RealtimeData.Table.
                    rGroup.FunctionType      = "RealtimeData." + groupNode.ConfigDispStyle;
                    rGroup.MultiCircuitType  = groupNode.MultiCircuitType;
                    rGroup.MultiCircuitAddress = groupNode.MultiCircuitAddress;
                    if (groupNode.RootNode.Name.Contains("DLT645"))
                    {
                        AddAll645Configs(groupNode, rGroup.Uri, rGroup.DataItemCollection, packageData);
                    }
                    else
                    {
                        AddAllConfigs(groupNode, rGroup.Uri, rGroup.DataItemCollection, packageData);
                    }
                    rGroup.Description       = groupNode.Desc;
                    rGroup.Tag               = groupNode.Attribute;
                    // Unlike parameter groups, realtime, control and history groups are added even
                    // when they end up with no items.
                    packageData.FunctionGroups.Add(rGroup);
                    break;
                case "control":
                    //设备控制类型
                    DeviceControlGroup dcGroup = new DeviceControlGroup(groupUri, groupNode.Name);
                    dcGroup.FunctionType       = "DeviceControl";
                    // DLT645 packages again take their control commands from the service; other
                    // packages build them from the node's content list.
                    if (groupNode.RootNode.Name.Contains("DLT645"))
                    {
                        AddAll645DeviceControls(groupNode, dcGroup, packageData);
                    }
                    else
                    {
                        AddAllDeviceControls(groupNode, dcGroup, packageData);
                    }
                    dcGroup.Description = groupNode.Desc;
                    dcGroup.Tag = groupNode.Attribute;
                    packageData.FunctionGroups.Add(dcGroup);
                    break;
                // The condition parses as demand OR (log AND not pqlog). So demandx and mylog
                // match here, while pqlog falls through to the record case below. An exact logic
                // was already taken by the parameter case, but longer names that contain log land
                // here.
                case string a when a.Contains("demand") || a.Contains("log") && a != "pqlog":
                    //统计数据类型
                    StatisticalDataGroup sGroup = new StatisticalDataGroup(groupUri, groupNode.Name);
                    // Statistical groups take their data items from the node contents and their
                    // column names from HeadlineLst.
                    AddAllConfigs(groupNode, sGroup.Uri, sGroup.DataItemCollection, packageData);
                    sGroup.DataPropertyName = groupNode.HeadlineLst;
                    
                    sGroup.FunctionType     = "HistoricData." + groupNode.ConfigType;
                    sGroup.Description      = groupNode.Desc;
                    sGroup.Tag              = groupNode.Attribute;
                    packageData.FunctionGroups.Add(sGroup);
                    break;
                case "soe":
                // Any type containing 550soe is a record group, as are the exact values soe,
                // auditrecord and pqlog listed next to it.
                case string a when a.Contains("550soe"):
                case "auditrecord":
                case "pqlog":
                    //事件记录类型
                    RecordDataGroup recGroup = new RecordDataGroup(groupUri, groupNode.Name);
                    // Record groups get no data items from the node; only column names, sorting
                    // and filtering are set.
                    recGroup.DataPropertyName  = groupNode.HeadlineLst;
                    // Sort and filter lists lose their first entry, so a list holding a single
                    // name gives no sortable or filterable property.
                    recGroup.PropertiesCanSort = GetListElementsExceptFirst(groupNode.SortLst);
                    recGroup.PropertiesCanFilter = GetListElementsExceptFirst(groupNode.FilterLst);
                    // NoSort turns default sorting off. Any other order that is not Descend sorts
                    // ascending.
                    recGroup.NeedSortByDefault = groupNode.SortOrder != OrderType.NoSort;
                    recGroup.DefaultSortDirection = groupNode.SortOrder == OrderType.Descend ? SortDirection.Descending : SortDirection.Ascending;

                    recGroup.FunctionType      = "HistoricData." + groupNode.ConfigType;
                    recGroup.Description       = groupNode.Desc;
                    recGroup.Tag               = groupNode.Attribute;
                    packageData.FunctionGroups.Add(recGroup);
                    break;
                case string a when a.Contains("frozendata"):
                    //冻结数据类型
                    StorageReuseRecordDataGroup freGroup = new StorageReuseRecordDataGroup(groupUri, groupNode.Name);
                    AddAllConfigs(groupNode, freGroup.Uri, freGroup.DataItemCollection, packageData);
                    freGroup.PropertiesCanSort = GetListElementsExceptFirst(groupNode.SortLst);
                    freGroup.PropertiesCanFilter = GetListElementsExceptFirst(groupNode.FilterLst);
                    freGroup.NeedSortByDefault = groupNode.SortOrder != OrderType.NoSort;
                    freGroup.DefaultSortDirection = groupNode.SortOrder == OrderType.Descend ? SortDirection.Descending : SortDirection.Ascending;
                    freGroup.InitPropertyNames();

                    freGroup.FunctionType      = "HistoricData." + groupNode.ConfigType;
                    freGroup.Description       = groupNode.Desc;
                    freGroup.Tag               = groupNode.Attribute;
                    packageData.FunctionGroups.Add(freGroup);
                    break;
                default:
                    //历史数据类型
                    ConfigurableHistoricDataGroup hGroup = new ConfigurableHistoricDataGroup(groupUri, groupNode.Name);
                    hGroup.FunctionType   = "HistoricData." + groupNode.ConfigType;
                    hGroup.Description    = groupNode.Desc;
                    hGroup.Tag            = groupNode.Attribute;
                    packageData.FunctionGroups.Add(hGroup);
                    break;
            }

            //添加组的属性
            AddGroupProperties(groupNode, groupUri, packageData);
            //添加组相关的命令
            AddGroupRelatedCommand(packageData, groupUri, groupNode);
        }

        /// <summary>
        /// 添加所有的配置项（仅限DLT645配置项，用于兼容cer文件中dlt645虚拟下位机的类型）
        /// </summary>
        /// <param name="node">配置描述节点</param>
        /// <param name="groupUri">配置所属的组所对应的资源Uri</param>
        /// <param name="configSet">组所包含的配置项列表</param>
        /// <param name="packageData">所添加的目标PackageData实例</param>
        private static void AddAll645Configs(TNode node, Uri groupUri, List<ParameterConfig> configSet, PackageData packageData)
        {
            // The package ID is found by searching the cache for this PackageData instance. First
            // throws if the instance is absent, which is why LoadPackageData stores the entry
            // before walking the tree. The node supplies only its name to the DLT645 service.
            string packageId = _loadedPackage.First(o => o.Value == packageData).Key;
            List<ParameterConfig> configs = BusinessInstanceCreator.Instance<IDlt645SupportService>().BuildParameterConfigs(packageId, node.Name);
            configSet.AddRange(configs);
        }
        /// <summary>
        ///  添加所有DLT645的设备控制命令
        /// </summary>
        /// <param name="node">配置描述节点</param>
        /// <param name="group">设备控制命令所属的组对象</param>
        /// <param name="packageData">所添加的目标PackageData实例</param>
        private static void AddAll645DeviceControls(TNode node, DeviceControlGroup group, PackageData packageData)
        {
            // Uses the same instance-based package ID lookup as AddAll645Configs.
            string packageId = _loadedPackage.First(o => o.Value == packageData).Key;
            List<DLT645CommandInfo> commands = BusinessInstanceCreator.Instance<IDlt645SupportService>().BuildCommandConfigs(packageId, node.Name);
            foreach (var command in commands)
            {
                // Each command sits directly under the group Uri, named by its CommandName. A
                // non-null CommandParameter makes it a parameter-writing command; otherwise it is
                // a plain control command.
                Uri commandUri = group.Uri.CreateUriBasedSelf(command.CommandName);
                if (null != command.CommandParameter)
                {
                    WriteParameterCommand wCommand = new WriteParameterCommand(commandUri);
                    wCommand.CommandName = command.CommandName;
                    wCommand.ControlCommand = command.ControlCommand;
                    wCommand.CommandParameter = command.CommandParameter;
                    group.DeviceControlCommandData.Add(wCommand);
                }
                else
                {
                    DeviceControlCommand kCommand = new DeviceControlCommand(commandUri);
                    kCommand.CommandName = command.CommandName;
                    kCommand.ControlCommand = command.ControlCommand;
                    group.DeviceControlCommandData.Add(kCommand);
                }
            }
        }

        /// <summary>
        /// 获取列表的除去首个元素的部分组成的新列表
        /// </summary>
        /// <param name="elements">列表</param>
        /// <returns>列表的除去首个元素的部分</returns>
        private static List<string> GetListElementsExceptFirst(List<string> elements)
        {
            // For example, a list Time, Value, Desc gives Value, Desc. Null, empty and one-element
            // lists all give a new empty list.
            if (elements == null || elements.Count <= 1)
            {
                return new List<string>();
            }

            // GetRange returns a new list, so later changes to the result do not alter the node's
            // list.
            return elements.GetRange(1, elements.Count - 1);
        }

        /// <summary>
        /// 添加组的属性
        /// </summary>
        /// <param name="groupNode">配置描述节点</param>
        /// <param name="groupUri">功能模块组所对应的资源Uri</param>
        /// <param name="packageData">所添加的目标PackageData实例</param>
        private static void AddGroupProperties(TNode groupNode, Uri groupUri, PackageData packageData)
        {
            // Nothing is stored when there is neither a tag nor a menu item, so GetGroupTag and
            // GetGroupAttachedFunctions return their empty results for such groups.
            if (groupNode.Attribute == null && (groupNode.MenuItemLst == null || groupNode.MenuItemLst.Count == 0))
            {
                return;
            }

            FunctionGroupProperty groupProperty = new FunctionGroupProperty();
            groupProperty.Tag = groupNode.Attribute;
            if (groupNode.MenuItemLst == null)
            {
                groupProperty.AttachedFunctions = new List<string>();
            }
            else
            {
                // The menu items are copied into a new list so the stored property does not share
                // the node's list.
                groupProperty.AttachedFunctions = new List<string>(groupNode.MenuItemLst);
            }

            // Add throws ArgumentException if a group is already registered at this Uri.
            packageData.GroupProperties.Add(groupUri, groupProperty);
        }
        
        /// <summary>
        /// 添加所有的配置项
        /// </summary>
        /// <param name="node">配置描述节点</param>
        /// <param name="groupUri">配置所属的组所对应的资源Uri</param>
        /// <param name="configSet">组所包含的配置项列表</param>
        /// <param name="packageData">所添加的目标PackageData实例</param>
        private static void AddAllConfigs(TNode node, Uri groupUri, IList<ParameterConfig> configSet, PackageData packageData)
        {
            IList<ConfigContentBase> childrenLst = node.ConfigContentLst;

            // A list whose only item is a datagrid is replaced by that datagrid's children, so a
            // table wrapper adds no extra config level. A datagrid that sits among other items is
            // kept.
            if (childrenLst != null && childrenLst.Count == 1)
            {
                //如果配置集合的唯一配置项是表类型的配置，那么拿掉此表类型配置
                if (childrenLst[0] is DatagridConfigContent)
                {
                    childrenLst = childrenLst[0].ChildrenLst;
                }
            }

            // A node with no content list, or a lone datagrid without children, yields no configs.
            if (childrenLst == null)
            {
                return;
            }

            foreach (var content in childrenLst)
            {
                // Items the builder does not recognise come back null and are skipped.
                ParameterConfig config = BuildParameterConfig(groupUri, content, packageData);
                if (config != null)
                {
                    configSet.Add(config);
                }
            }
        }

        /// <summary>
        /// 构建配置类型对象
        /// </summary>
        /// <param name="baseUri">配置类型对象的资源Uri的基准部分</param>
        /// <param name="content">配置描述节点</param>
        /// <param name="packageData">所添加的目标PackageData实例</param>
        /// <returns>配置类型对象</returns>
        private static ParameterConfig BuildParameterConfig(Uri baseUri, ConfigContentBase content, PackageData packageData)
        {
            //构建配置类型对象
            RegisterBase reg = GetRelatedRegister(content);
            // A config is named after its register group when it has a register, otherwise after
            // the content. Two contents mapped to the same register group therefore share one Uri.
            // The register, command and expression of the first one stay stored, because each
            // helper keeps the first entry for a Uri.
            string resName = reg != null ? reg.RegGroupName : content.Name;
            Uri configUri = baseUri.CreateUriBasedSelf(resName);

            //添加关联的下位机数据和命令
            AddConfigRelatedReg(packageData, configUri, content, reg);
            // Vector groups store one register per component below this Uri; other contents add
            // nothing here.
            AddComponentRegs(packageData, configUri, content);
            AddRelatedCommand(packageData, configUri, content.Command);
            //添加组的子元素关联的表达式
            AddComponentExpressions(packageData, configUri, content);

            // Registers and commands are stored before the config is built. InitConfigBasicInfo,
            // which the builders call, resolves the register again to set the access rights.
            ParameterConfig configInst = BuildParameterConfig(configUri, content);

            //组类型配置遍历其子元素构建子配置
            if (configInst is GroupConfig && !CanIgnoreSubContent(content))
            {
                // Only plain groups recurse. Struct, vector and polynomial groups and childless
                // contents are excluded by CanIgnoreSubContent, since their own builders already
                // read the children. Sub-configs get Uris under the group's Uri, so nesting in the
                // tree is mirrored in the paths.
                GroupConfig gConfigInst = configInst as GroupConfig;
                foreach (ConfigContentBase subContent in content.ChildrenLst)
                {
                    ParameterConfig subConfigInst = BuildParameterConfig(gConfigInst.Uri, subContent, packageData);
                    if (subConfigInst != null)
                    {
                        gConfigInst.SubConfigs.Add(subConfigInst);
                    }
                }
            }

            return configInst;
        }

        /// <summary>
        /// 获取配置关联的下位机数据
        /// </summary>
        /// <param name="content">配置节点</param>
        /// <returns>配置关联的下位机数据</returns>
        private static RegisterBase GetRelatedRegister(ConfigContentBase content)
        {
            // Split bit and split byte items address part of a register shared with their parent,
            // so they have no register of their own here.
            if (content is SplitBitConfigContent || content is SplitBitEnumerableConfigContent || 
                content is SplitByteConfigContent || content is SplitByteEnumerableConfigContent)
            {
                return null;
            }
            
            if (content is GroupContent)
            {
                GroupContent groupContent = content as GroupContent;
                if (IsStructConfigContent(groupContent))
                {
                    // A struct with no children falls back to the group's own register.
                    if (groupContent.ChildrenLst == null || groupContent.ChildrenLst.Count == 0)
                    {
                        return groupContent.Reg;
                    }

                    // The struct's register starts at the lowest child address. For example,
                    // children at 102, 100 and 101 give a copy of the register of the child at
                    // 100. The format then overrides RegDataType, which InitModbusReg turns into
                    // the ModbusReg format.
                    Register minAddrReg = groupContent.ChildrenLst[0].Reg as Register;//取第一个子节点的地址做假设，后续进行比較，取最小地址
                    for (int i = 1; i < content.ChildrenLst.Count; i++)
                    {
                        Register nextReg = content.ChildrenLst[i].Reg as Register;
                        if (nextReg.Addr < minAddrReg.Addr)
                        {
                            minAddrReg = nextReg;
                        }
                    }
                    Register reg = minAddrReg.Clone() as Register; //复制地址对象，避免不规范的配置项配置修改了下位机数据对象或有多个配置引用了相同下位机数据对象的引用指向问题
                    //根据结构类型覆盖寄存器数据类型
                    if (groupContent.Format == "DATETIME")
                    {
                        reg.RegDataType = VarType.DATETIME;
                    }
                    if (groupContent.Format == "DATETIMENOMS")
                    {
                        reg.RegDataType = VarType.DATETIMENOMS;
                    }
                    if (groupContent.Format == "DATETIMENOMIN")
                    {
                        reg.RegDataType = VarType.DATETIMENOMIN;
                    }
                    // An IP struct built from numerical children is read as one 64-bit value. With
                    // split byte children, the data type of the lowest-address child is kept.
                    if (groupContent.Format == "IP" && groupContent.ChildrenLst[0] is NumericalConfigContent)
                    {
                        reg.RegDataType = VarType.UINT64;
                    }
                    return reg;
                }
                else if (IsPolynomialGroupContent(groupContent))
                {
                    // A polynomial group reports its first child's register here.
                    // AddConfigRelatedReg stores the full chain of child registers instead.
                    return groupContent.ChildrenLst[0].Reg;
                }
                else
                {
                    // A plain group owns the group's register only when every child is a split bit
                    // or split byte item of that register. One ordinary child makes it a container
                    // with no register. A group without children also keeps its own register.
                    if (content.ChildrenLst != null && content.ChildrenLst.Count > 0)
                    {
                        foreach (ConfigContentBase item in content.ChildrenLst)
                        {
                            if (!(item is SplitBitConfigContent) && !(item is SplitBitEnumerableConfigContent) && !(item is SplitByteConfigContent) && !(item is SplitByteEnumerableConfigContent))
                            {
                                return null;
                            }
                        }
                    }
                    
                }
            }
            
            return content.Reg;
        }

        /// <summary>
        /// 添加配置关联的下位机数据
        /// </summary>
        /// <param name="packageData">所添加的目标PackageData实例</param>
        /// <param name="uri">配置Uri</param>
        /// <param name="content">配置节点</param>
        /// <param name="reg">配置关联的下位机数据</param>
        private static void AddConfigRelatedReg(PackageData packageData, Uri uri, ConfigContentBase content, RegisterBase reg)
        {
            GroupContent groupContent = content as GroupContent;
            // A polynomial group maps its Uri to a linked chain of every child register, so a
            // reader gets the registers of all coefficients from one entry. The first registration
            // for a Uri wins.
            if (groupContent != null && IsPolynomialGroupContent(groupContent))
            {
                if (!packageData.Registers.ContainsKey(uri))
                {
                    packageData.Registers.Add(uri, BuildModbusRegLinkedList(groupContent));
                }
            }
            else
            {
                AddRelatedReg(packageData, uri, reg);
            }
        }

        /// <summary>
        /// 构建Modbus寄存器链表
        /// </summary>
        /// <param name="groupContent">组的配置描述节点</param>
        /// <returns>Modbus寄存器链表的头节点</returns>
        private static ModbusReg BuildModbusRegLinkedList(GroupContent groupContent)
        {
            ModbusLinkedReg head = null;
            ModbusLinkedReg cur = null;
            // Children without a register are skipped. For children with registers A, none and B,
            // the chain is A then B. If no child has a register, a single-node chain is built from
            // the group's own register.
            for (int i = 0; i < groupContent.ChildrenLst.Count; i++)
            {
                if (groupContent.ChildrenLst[i].Reg != null)
                {
                    if (head == null)
                    {
                        head = new ModbusLinkedReg();
                        cur = head;
                    }
                    else
                    {
                        cur.NextReg = new ModbusLinkedReg();
                        cur = cur.NextReg;
                    }
                    InitModbusReg(cur, groupContent.ChildrenLst[i].Reg);
                }
            }
            
            if (head == null)
            {
                head = new ModbusLinkedReg();
                InitModbusReg(head, groupContent.Reg);
            }
 
            return head;
        }

        /// <summary>
        /// 添加与资源关联的下位机数据
        /// </summary>
        /// <param name="packageData">所添加的目标PackageData实例</param>
        /// <param name="uri">资源Uri</param>
        /// <param name="reg">关联的下位机数据</param>
        private static void AddRelatedReg(PackageData packageData, Uri uri, RegisterBase reg)
        {
            // Null registers and Uris already mapped are ignored, so the first register stored for
            // a Uri is kept.
            if (reg != null && !packageData.Registers.ContainsKey(uri))
            {
                AddRelatedReg(packageData, uri, ConvertToModbusReg(reg));
            }
        }

        /// <summary>
        /// 添加与资源关联的下位机数据
        /// </summary>
        /// <param name="packageData">所添加的目标PackageData实例</param>
        /// <param name="uri">资源Uri</param>
        /// <param name="reg">关联的下位机数据</param>
        private static void AddRelatedReg(PackageData packageData, Uri uri, ModbusReg reg)
        {
            // Called directly with registers from the font and logic services, which already
            // supply ModbusReg objects; the same keep-first rule applies.
            if (reg != null && !packageData.Registers.ContainsKey(uri))
            {
                packageData.Registers.Add(uri, reg);
            }
        }

        /// <summary>
        /// 添加组的子元素关联的下位机数据
        /// </summary>
        /// <param name="packageData">所添加的目标PackageData实例</param>
        /// <param name="uri">组资源Uri</param>
        /// <param name="content">组配置描述节点</param>
        private static void AddComponentRegs(PackageData packageData, Uri uri, ConfigContentBase content)
        {
            if (content is GroupContent)
            {
                GroupContent groupContent = content as GroupContent;
                if (IsVectorGroupContent(groupContent))
                {
                    foreach (ConfigContentBase subContent in groupContent.ChildrenLst)
                    {
                        VectorContent vectorContent = subContent as VectorContent;
                        if (vectorContent != null)
                        {
                            // Each component Uri is the group Uri, then the register group name,
                            // then Amplitude or Angle. This is the same path BuildVectorConfig
                            // gives the matching component config, so config and register share a
                            // key.
                            Uri vectorUri = uri.CreateUriBasedSelf(vectorContent.Reg.RegGroupName);
                            //幅值
                            AddRelatedReg(packageData, vectorUri.CreateUriBasedSelf("Amplitude"), vectorContent.Reg);
                            //角度
                            AddRelatedReg(packageData, vectorUri.CreateUriBasedSelf("Angle"), vectorContent.AngleReg);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 添加组关联的下位机命令
        /// </summary>
        /// <param name="packageData">所添加的目标PackageData实例</param>
        /// <param name="groupUri">组资源Uri</param>
        /// <param name="groupNode">组的配置描述节点</param>
        private static void AddGroupRelatedCommand(PackageData packageData, Uri groupUri, TNode groupNode)
        {
            if (!string.IsNullOrWhiteSpace(groupNode.ReadCommand))
            {
                // Group commands sit under the fixed child names BeforeReading and BeforeWriting;
                // blank commands are not stored.
                AddRelatedCommand(packageData, groupUri.CreateUriBasedSelf("BeforeReading"), groupNode.ReadCommand);
            }

            if (!string.IsNullOrWhiteSpace(groupNode.WriteCommand))
            {
                AddRelatedCommand(packageData, groupUri.CreateUriBasedSelf("BeforeWriting"), groupNode.WriteCommand);
            }
        }

        /// <summary>
        /// 添加与资源关联的下位机命令
        /// </summary>
        /// <param name="packageData">所添加的目标PackageData实例</param>
        /// <param name="uri">资源Uri</param>
        /// <param name="command">关联的下位机命令</param>
        private static void AddRelatedCommand(PackageData packageData, Uri uri, string command)
        {
            // Blank commands are dropped and the first command for a Uri is kept.
            if (!string.IsNullOrWhiteSpace(command) && !packageData.Commands.ContainsKey(uri))
            {
                packageData.Commands.Add(uri, command);
            }
        }

        /// <summary>
        /// 添加与资源关联的表达式
        /// </summary>
        /// <param name="packageData">所添加的目标PackageData实例</param>
        /// <param name="uri">资源Uri</param>
        /// <param name="expression">关联的表达式</param>
        private static void AddRelatedExpression(PackageData packageData, Uri uri, string expression)
        {
            // Blank expressions are dropped and the first expression for a Uri is kept.
            if (!string.IsNullOrWhiteSpace(expression) && !packageData.Expressions.ContainsKey(uri))
            {
                packageData.Expressions.Add(uri, expression);
            }
        }

        /// <summary>
        /// 添加组的子元素关联的表达式
        /// </summary>
        /// <param name="packageData">所添加的目标PackageData实例</param>
        /// <param name="uri">组资源Uri</param>
        /// <param name="content">组配置描述节点</param>
        private static void AddComponentExpressions(PackageData packageData, Uri uri, ConfigContentBase content)
        {
            if (content is GroupContent)
            {
                GroupContent groupContent = content as GroupContent;
                if (IsVectorGroupContent(groupContent))
                {
                    foreach (ConfigContentBase subContent in groupContent.ChildrenLst)
                    {
                        VectorContent vectorContent = subContent as VectorContent;
                        if (vectorContent != null)
                        {
                            // RatedValue has only an expression; unlike Amplitude and Angle it
                            // gets no register.
                            Uri vectorUri = uri.CreateUriBasedSelf(vectorContent.Reg.RegGroupName);
                            //额定值表达式
                            AddRelatedExpression(packageData, vectorUri.CreateUriBasedSelf("RatedValue"), vectorContent.RatedValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 构建配置类型对象
        /// </summary>
        /// <param name="configUri">配置类型对象的资源Uri的完整部分</param>
        /// <param name="content">配置描述节点</param>
        /// <returns>配置类型对象</returns>
        private static ParameterConfig BuildParameterConfig(Uri configUri, ConfigContentBase content)
        {
            // The type checks run in this order, so a class that passes more than one test takes
            // the first branch. Unknown content types return null, which AddAllConfigs skips and
            // AddAllDeviceControls treats as a plain command.
            if (content is NumericalConfigContent)
            {
                return BuildNumericalConfig(configUri, content as NumericalConfigContent);
            }
            else if (content is SplitBitConfigContent)
            {
                return BuildBitsConfig(configUri, content as SplitBitConfigContent);
            }
            else if (content is SplitByteConfigContent)
            {
                return BuildByteConfig(configUri, content as SplitByteConfigContent);
            }
            else if (content is EnumerableConfigContent)
            {
                /*当配置项是枚举类型且存在子项时，是扩展枚举类型配置项*/
                if (content.ChildrenLst == null || content.ChildrenLst.Count == 0)
                {
                    return BuildEnumerableConfig(configUri, content as EnumerableConfigContent);
                }

                return BuildExtendEnumerableConfig(configUri, content as EnumerableConfigContent);
            }
            else if (content is SplitByteEnumerableConfigContent)
            {
                return BuildByteEnumerableConfig(configUri, content as SplitByteEnumerableConfigContent);
            }
            else if (content is SplitBitEnumerableConfigContent)
            {
                return BuildBitsEnumerableConfig(configUri, content as SplitBitEnumerableConfigContent);
            }
            else if (content is StateConfigContent)
            {
                return BuildStateConfig(configUri, content as StateConfigContent);
            }
            else if (content is GroupContent)
            {
                return BuildGroupConfig(configUri, content as GroupContent);
            }
            else if (content is StringContent)
            {
                /*当配置类型为字符串类型时，根据编码方式匹配不同的配置类型*/
                var str = content as StringContent;
                // Only the exact, upper-case code ASCII gives a text config. Any other code, null
                // included, gives a numeric-string config.
                if (str.Code == "ASCII")
                {
                    return BuildStringConfig(configUri, str);
                }
                else
                {
                    return BuildNumStringConfig(configUri, str);
                }
            }

            return null;
        }

        /// <summary>
        /// 构建数值类型的配置类型对象
        /// </summary>
        /// <param name="configUri">配置类型对象的资源Uri</param>
        /// <param name="content">配置描述节点</param>
        /// <returns>配置类型对象</returns>
        private static NumericalConfig BuildNumericalConfig(Uri configUri, NumericalConfigContent content)
        {
            // Value starts equal to DefaultValue, as in every builder below.
            NumericalConfig configInst = new NumericalConfig(configUri);
            configInst.Format          = content.Format;
            configInst.Min             = Convert.ToDouble(content.MinVal);
            configInst.Max             = Convert.ToDouble(content.MaxVal);
            configInst.Multiplicator   = Convert.ToDouble(content.Mag);
            configInst.Step            = Convert.ToDouble(content.Step);
            configInst.Unit            = content.Unit;
            if (content.DataType == VarType.FP32 || content.DataType == VarType.FP64)//寄存器数据类型为浮点数时均为正常值
            {
                configInst.DefaultValue = NumericalConfig.FormatNumber(Convert.ToDouble(content.DefaultVal), typeof(double), configInst.Format);
            }
            else
            {
                // Other register types parse the default as a whole number; for example, a
                // DefaultVal of 250 with format %d is formatted from the long 250.
                configInst.DefaultValue = NumericalConfig.FormatNumber(Convert.ToInt64(content.DefaultVal), typeof(long), configInst.Format);
            }
            configInst.Value           = configInst.DefaultValue;
            InitConfigBasicInfo(content, configInst);

            return configInst;
        }

        /// <summary>
        /// 构建位数值类型的配置类型对象
        /// </summary>
        /// <param name="configUri">配置类型对象的资源Uri</param>
        /// <param name="content">配置描述节点</param>
        /// <returns>配置类型对象</returns>
        private static ByteConfig BuildByteConfig(Uri configUri, SplitByteConfigContent content)
        {
            ByteConfig configInst = new ByteConfig(configUri);
            configInst.Index      = (int)content.Index;
            configInst.Min        = Convert.ToDouble(content.MinVal);
            configInst.Max        = Convert.ToDouble(content.MaxVal);
            configInst.Multiplicator = Convert.ToDouble(content.Mag);
            configInst.Unit       = content.Unit;
            // The default is kept as the text of the content's value, without formatting.
            configInst.DefaultValue  = content.DefaultVal.ToString();
            configInst.Value      = configInst.DefaultValue;
            InitConfigBasicInfo(content, configInst);

            return configInst;
        }

        /// <summary>
        /// 构建枚举类型的配置类型对象
        /// </summary>
        /// <param name="configUri">配置类型对象的资源Uri</param>
        /// <param name="content">配置描述节点</param>
        /// <returns>配置类型对象</returns>
        private static EnumerableConfig BuildEnumerableConfig(Uri configUri, EnumerableConfigContent content)
        {
            EnumerableConfig configInst = new EnumerableConfig(configUri);
            // ValDict maps label to value and is inverted here into value to label. For example,
            // Off=0 and On=1 give 0:Off and 1:On, and a DefaultVal of 1 gives DefaultValue On. If
            // two labels share a value, the later label is kept; a DefaultVal not among the values
            // makes the indexer throw KeyNotFoundException.
            foreach (string valKey in content.ValDict.Keys)
            {
                configInst.Candidates[content.ValDict[valKey]] = valKey;
            }
            configInst.Unit = content.Unit;
            // NeedGrouping is set only for the config mode dialog, compared case-insensitively.
            configInst.NeedGrouping = content.ConfigMode.ToLowerInvariant() == "dialog";
            configInst.DefaultValue = configInst.Candidates[content.DefaultVal];
            configInst.Value        = configInst.DefaultValue;
            InitConfigBasicInfo(content, configInst);

            return configInst;
        }

        /// <summary>
        /// 构建位枚举类型的配置类型对象
        /// </summary>
        /// <param name="configUri">配置类型对象的资源Uri</param>
        /// <param name="content">配置描述节点</param>
        /// <returns>配置类型对象</returns>
        private static ByteEnumerableConfig BuildByteEnumerableConfig(Uri configUri, SplitByteEnumerableConfigContent content)
        {
            ByteEnumerableConfig configInst = new ByteEnumerableConfig(configUri);
            foreach (string valKey in content.ValDict.Keys)
            {
                configInst.Candidates[content.ValDict[valKey]] = valKey;
            }
            configInst.Index = (int)content.Index;
            configInst.Unit = content.Unit;
            configInst.NeedGrouping = content.ConfigMode.ToLowerInvariant() == "dialog";
            // DefaultVal is converted to long first to match the Candidates key type.
            configInst.DefaultValue = configInst.Candidates[Convert.ToInt64(content.DefaultVal)];
            configInst.Value        = configInst.DefaultValue;
            InitConfigBasicInfo(content, configInst);

            return configInst;
        }

        /// <summary>
        /// 构建位域类型的配置类型对象
        /// </summary>
        /// <param name="configUri">配置类型对象的资源Uri</param>
        /// <param name="content">配置描述节点</param>
        /// <returns>配置类型对象</returns>
        private static BitsConfig BuildBitsConfig(Uri configUri, SplitBitConfigContent content)
        {
            BitsConfig configInst = new BitsConfig(configUri);
            configInst.StartIndex = (int)content.StartIndex;
            configInst.EndIndex   = (int)content.EndIndex;
            configInst.Min        = Convert.ToDouble(content.MinVal);
            configInst.Max        = Convert.ToDouble(content.MaxVal);
            configInst.Multiplicator  = 0;
            configInst.Unit       = content.Unit;
            configInst.DefaultValue   = content.DefaultVal.ToString();
            configInst.Value      = configInst.DefaultValue;
            InitConfigBasicInfo(content, configInst);

            return configInst;
        }

        /// <summary>
        /// 构建位域枚举类型的配置类型对象
        /// </summary>
        /// <param name="configUri">配置类型对象的资源Uri</param>
        /// <param name="content">配置描述节点</param>
        /// <returns>配置类型对象</returns>
        private static BitsEnumerableConfig BuildBitsEnumerableConfig(Uri configUri, SplitBitEnumerableConfigContent content)
        {
            BitsEnumerableConfig configInst = new BitsEnumerableConfig(configUri);
            foreach (string valKey in content.ValDict.Keys)
            {
                configInst.Candidates[content.ValDict[valKey]] = valKey;
            }
            // Uses the same value-to-label inversion and default lookup as the byte enumeration,
            // with a bit range in place of a byte index.
            configInst.StartIndex = (int)content.StartIndex;
            configInst.EndIndex = (int)content.EndIndex;
            configInst.Unit = content.Unit;
            configInst.NeedGrouping = content.ConfigMode.ToLowerInvariant() == "dialog";
            configInst.DefaultValue = configInst.Candidates[Convert.ToInt64(content.DefaultVal)];
            configInst.Value        = configInst.DefaultValue;
            InitConfigBasicInfo(content, configInst);

            return configInst;
        }

        /// <summary>
        /// 构建扩展枚举类型的配置类型对象
        /// </summary>
        /// <param name="configUri">配置类型对象的资源Uri</param>
        /// <param name="content">配置描述节点</param>
        /// <returns>配置类型对象</returns>
        private static ExtendEnumerableConfig BuildExtendEnumerableConfig(Uri configUri, EnumerableConfigContent content)
        {
            ExtendEnumerableConfig configInst = new ExtendEnumerableConfig(configUri);
            foreach (string valKey in content.ValDict.Keys)
            {
                configInst.Candidates[content.ValDict[valKey]] = valKey;
            }
            configInst.EnableSubConfigKey = content.InvalidValue;
            configInst.Unit = content.Unit;
            configInst.NeedGrouping = content.ConfigMode.ToLowerInvariant() == "dialog";
            // The default lookup follows the same rule as BuildEnumerableConfig: a default not
            // among the values throws KeyNotFoundException.
            configInst.DefaultValue = configInst.Candidates[content.DefaultVal];
            configInst.Value        = configInst.DefaultValue;
            InitConfigBasicInfo(content, configInst);

            return configInst;
        }

        /// <summary>
        /// 构建状态量配置类型的配置类型对象
        /// </summary>
        /// <param name="configUri">配置类型对象的资源Uri</param>
        /// <param name="content">配置描述节点</param>
        /// <returns>配置类型对象</returns>
        private static StateConfig BuildStateConfig(Uri configUri, StateConfigContent content)
        {
            StateConfig configInst = new StateConfig(configUri);
            // StateDesc must hold at least two texts: index 0 describes the off state and index 1
            // the on state.
            configInst.StateOffDesc = content.StateDesc[0];
            configInst.StateOnDesc  = content.StateDesc[1];
            // BitDict maps function name to bit index and is inverted into BitFunction, which maps
            // bit index to name.
            foreach (string bitKey in content.BitDict.Keys)
            {
                configInst.BitFunction[content.BitDict[bitKey]] = bitKey;
            }
            StringBuilder displayBuf = new StringBuilder();
            // The default is a string with one character per bit, from 0 to MaxBitIndex. Bits with
            // a function take the next DefaultVal entry in turn; other bits, and bits past the end
            // of DefaultVal, get 0. For example, functions at bits 0 and 2, MaxBitIndex 2 and
            // DefaultVal 1, 1 give 101.
            for (long i=0,k=0;i<=configInst.MaxBitIndex;i++)
            {
                if (configInst.BitFunction.ContainsKey(i) && k<content.DefaultVal.Count)
                {
                    displayBuf.Append(content.DefaultVal[(int)k++]);
                }
                else
                {
                    displayBuf.Append(0);
                }
            }
            configInst.DisplayStyle = content.DisplayMode.ToString();
            configInst.DefaultValue = displayBuf.ToString();
            configInst.Value        = configInst.DefaultValue;
            InitConfigBasicInfo(content, configInst);

            return configInst;
        }

        /// <summary>
        /// 构建组类型的配置类型对象
        /// </summary>
        /// <param name="configUri">配置类型对象的资源Uri</param>
        /// <param name="content">配置描述节点</param>
        /// <returns>配置类型对象</returns>
        private static ParameterConfig BuildGroupConfig(Uri configUri, GroupContent content)
        {
            // Struct formats are checked before vector style and polynomial format, so a node
            // matching more than one builds the first. Anything else becomes a plain group.
            if (IsStructConfigContent(content))
            {
                return BuildStructConfig(configUri, content);
            }
            else if (IsVectorGroupContent(content))
            {
                return BuildVectorConfig(configUri, content);
            }
            else if (IsPolynomialGroupContent(content))
            {
                return BuildPolynomialConfig(configUri, content);
            }

            // A plain group starts empty; the recursive BuildParameterConfig adds its sub-configs.
            GroupConfig configInst = new GroupConfig(configUri);
            InitConfigBasicInfo(content, configInst);

            return configInst;
        }

        /// <summary>
        /// 构建结构类型的配置类型对象
        /// </summary>
        /// <param name="configUri">配置类型对象的资源Uri</param>
        /// <param name="content">配置描述节点</param>
        /// <returns>配置类型对象</returns>
        private static StructConfig BuildStructConfig(Uri configUri, GroupContent content)
        {
            StructConfig configInst = new StructConfig(configUri);
            configInst.StructType   = content.Format;
            // DATETIME keeps milliseconds in the default text and DATETIMENOMS drops them; both
            // format strings come from the resource file. An unrecognised struct type gets an
            // empty default.
            if (configInst.StructType == "DATETIME")
            {
                configInst.DefaultValue = ParseContentDateTime(content.ChildrenLst).ToString(Properties.Resources.Format_DateTimeWithMs);
            }
            else if (configInst.StructType == "DATETIMENOMS")
            {
                configInst.DefaultValue = ParseContentDateTime(content.ChildrenLst).ToString(Properties.Resources.Format_DateTime);
            }
            else if (configInst.StructType == "IP")
            {
                configInst.DefaultValue = ParseContentIp(content.ChildrenLst);
            }
            else
            {
                configInst.DefaultValue = string.Empty;
            }
            configInst.Value        = configInst.DefaultValue;
            InitConfigBasicInfo(content, configInst);

            return configInst;
        }

        /// <summary>
        /// 解析配置描述节点中的日期时间默认值
        /// </summary>
        /// <param name="contents">配置描述节点</param>
        /// <returns>配置描述节点中的日期时间默认值</returns>
        private static DateTime ParseContentDateTime(IList<ConfigContentBase> contents)
        {
            List<int> lst = new List<int>();
            for (int i = 0; i < contents.Count; i++)
            {
                NumericalConfigContent subContent = contents[i] as NumericalConfigContent;
                if (subContent != null)
                {
                    // DefaultVal must fit in an int.
                    int val = Convert.ToInt32(subContent.DefaultVal);
                    // Children before position 3 each pack two fields, high byte then low byte.
                    // The child at position 3 holds one whole field, and parsing stops after it.
                    // Non-numerical children add nothing but still advance the position.
                    if (i != 3)
                    {
                        lst.Add(val / 256 % 256);
                        lst.Add(val % 256);
                        continue;
                    }
                    else
                    {
                        lst.Add(val);
                        break;
                    }
                }
            }

            // Three packed children give six fields; adding the fourth gives seven, the last being
            // milliseconds. The first field is a year offset from 2000. For example, 0x0102,
            // 0x0304, 0x0506 and 7 give new DateTime(2001, 2, 3, 4, 5, 6, 7). Any other count
            // falls back to the fixed value below.
            if (lst.Count == 6)
            {
                return new DateTime(2000 + lst[0], lst[1], lst[2], lst[3], lst[4], lst[5]);
            }
            else if (lst.Count == 7)
            {
                return new DateTime(2000 + lst[0], lst[1], lst[2], lst[3], lst[4], lst[5], lst[6]);
            }
            else
            {
                return new DateTime(2000, 1, 1, 0, 0, 0);
            }
        }

        /// <summary>
        /// 解析配置描述节点中的IP默认值
        /// </summary>
        /// <param name="contents">配置描述节点</param>
        /// <returns>配置描述节点中的IP默认值</returns>
        private static string ParseContentIp(IList<ConfigContentBase> contents)
        {
            StringBuilder ipBuf = new StringBuilder();
            // Reads exactly the first four children, so contents must hold at least four. Split
            // byte and numerical children add their default; other types leave that octet empty.
            // For example, 192, 168, 1 and 10 give 192.168.1.10.
            for (int i = 0; i < 4; i++)
            {
                if (i != 0)
                {
                    ipBuf.Append('.');
                }

                if (contents[i] is SplitByteConfigContent)
                {
                    ipBuf.Append((contents[i] as SplitByteConfigContent).DefaultVal);
                }

                if (contents[i] is NumericalConfigContent)
                {
                    ipBuf.Append((contents[i] as NumericalConfigContent).DefaultVal);
                }
            }
            return ipBuf.ToString();
        }

        /// <summary>
        /// 构建矢量类型的配置类型对象
        /// </summary>
        /// <param name="configUri">配置类型对象的资源Uri</param>
        /// <param name="content">配置描述节点</param>
        /// <returns>配置类型对象</returns>
        private static VectorConfig BuildVectorConfig(Uri configUri, GroupContent content)
        {
            VectorConfig configInst = new VectorConfig(configUri);
            // Children that are not VectorContent are skipped.
            foreach (ConfigContentBase subContent in content.ChildrenLst)
            {
                VectorContent vectorContent = subContent as VectorContent;
                if (vectorContent != null)
                {
                    // The three parallel arrays describe one component each. RatedValue reuses the
                    // amplitude's format, magnification and unit.
                    string[] keys = { "Amplitude", "Angle", "RatedValue" };
                    string[] formats = { vectorContent.Format, vectorContent.AngleFormat, vectorContent.Format };
                    double[] mults = { Convert.ToDouble(vectorContent.Mag), Convert.ToDouble(vectorContent.AngleMag), Convert.ToDouble(vectorContent.Mag) };
                    string[] units = { vectorContent.Unit, vectorContent.AngleUnit, vectorContent.Unit };
                    // Each vector gets a sub-group Uri named after its register group name. This
                    // matches the Uris AddComponentRegs and AddComponentExpressions use for its
                    // registers and rated-value expression.
                    GroupConfig vecConfig = new GroupConfig(configUri.CreateUriBasedSelf(vectorContent.Reg.RegGroupName));
                    InitConfigBasicInfo(vectorContent, vecConfig);

                    for (int i = 0; i < keys.Length; i++)
                    {
                        Uri comCon = vecConfig.Uri.CreateUriBasedSelf(keys[i]);
                        ComponentNumericalConfig numConfig = new ComponentNumericalConfig(comCon);
                        numConfig.Format = formats[i];
                        numConfig.Multiplicator = mults[i];
                        numConfig.Unit = units[i];
                        // Components start at zero, formatted as a double.
                        numConfig.DefaultValue = numConfig.FormatNumericalValue(0, typeof(double));
                        numConfig.Value = numConfig.DefaultValue;
                        // InitConfigBasicInfo copies the vector's name, hide flag and register
                        // rights. Name is then overwritten with the component key, and State is
                        // forced to Enable, so components are visible even when the vector is
                        // hidden.
                        InitConfigBasicInfo(vectorContent, numConfig);
                        numConfig.Name = keys[i];
                        numConfig.State = ConfigableState.Enable;
                        vecConfig.SubConfigs.Add(numConfig);
                    }
                    if (vecConfig.SubConfigs.Count > 0)
                    {
                        configInst.SubConfigs.Add(vecConfig);
                    }
                }
            }

            // The outer vector config takes its name and rights from the group content itself.
            InitConfigBasicInfo(content, configInst);

            return configInst;
        }

        /// <summary>
        /// 构建ascii字符串类型的配置类型对象
        /// </summary>
        /// <param name="configUri">配置类型对象的资源Uri</param>
        /// <param name="content">配置描述节点</param>
        /// <returns>配置类型对象</returns>
        private static StringConfig BuildStringConfig(Uri configUri, StringContent content)
        {
            StringConfig configInst = new StringConfig(configUri);
            configInst.MaxLen       = content.MaxLen;
            configInst.MaxByteLen   = content.MaxByteLen;
            configInst.ValidCharacters = content.ValidCharacters;
            configInst.IllegalCharacters = content.IllegalCharacters;
            configInst.PaddingCharacter = content.PaddingCharacter;
            configInst.CharactersPerReg = content.CharactersPerReg;
            configInst.Encoding     = content.Encode;
            configInst.DefaultValue = content.DefaultValue;
            configInst.Value        = configInst.DefaultValue;
            InitConfigBasicInfo(content, configInst);

            return configInst;
        }

        /// <summary>
        /// 构建数值字符串类型的配置类型对象
        /// </summary>
        /// <param name="configUri">配置类型对象的资源Uri</param>
        /// <param name="content">配置描述节点</param>
        /// <returns>配置类型对象</returns>
        private static NumStringConfig BuildNumStringConfig(Uri configUri, StringContent content)
        {
            // Numeric strings keep only length, padding and characters per register. The
            // character-set and byte-length limits of the ASCII variant are not set.
            NumStringConfig configInst = new NumStringConfig(configUri);
            configInst.MaxLen       = content.MaxLen;
            configInst.PaddingCharacter = content.PaddingCharacter;
            configInst.CharactersPerReg = content.CharactersPerReg;
            configInst.DefaultValue = content.DefaultValue;
            configInst.Value        = configInst.DefaultValue;
            InitConfigBasicInfo(content, configInst);

            return configInst;
        }

        /// <summary>
        /// 构建多项式类型的配置类型对象
        /// </summary>
        /// <param name="configUri">配置类型对象的资源Uri</param>
        /// <param name="content">配置描述节点</param>
        /// <returns>配置类型对象</returns>
        private static PolynomialConfig BuildPolynomialConfig(Uri configUri, GroupContent content)
        {
            PolynomialConfig configInst = new PolynomialConfig(configUri);
            double defaultVal = 0;
            // Format and unit come from the first child only. A non-numerical first child gets
            // format %d, which also makes the default be formatted as a whole number.
            for (int i = 0; i < content.ChildrenLst.Count; i++)
            {
                if (i==0)
                {
                    if (content.ChildrenLst[0] is NumericalConfigContent)
                    {
                        NumericalConfigContent numContent = (NumericalConfigContent) content.ChildrenLst[0];
                        configInst.Format = numContent.Format;
                    }
                    else
                    {
                        configInst.Format = "%d";
                    }
                    configInst.Unit = GetPropertyValue<string>(content.ChildrenLst[0], "Unit");
                }
                // Split byte children use their Index; other children use their position in the
                // list.
                if (content.ChildrenLst[i] is SplitByteConfigContent)
                {
                    configInst.Indices.Add((int)(content.ChildrenLst[i] as SplitByteConfigContent).Index);
                }
                else
                {
                    configInst.Indices.Add(i);
                }
                // Each child's Mag is its coefficient, and the default is the sum of DefaultVal
                // times Mag. For example, defaults 3 and 2 with Mag 1 and 65536 give 3 + 131072 =
                // 131075.
                double mag = GetPropertyValue<double>(content.ChildrenLst[i], "Mag");
                configInst.Coefficients.Add(mag);

                double subDefaultVal = GetPropertyValue<double>(content.ChildrenLst[i], "DefaultVal");
                defaultVal += subDefaultVal * mag;
            }
            // Format %d formats the sum as a long; any other format formats it as a double.
            configInst.DefaultValue = NumericalConfig.FormatNumber(defaultVal, configInst.Format == "%d" ? typeof(long) : typeof(double), configInst.Format);
            configInst.Value = configInst.DefaultValue;
            InitConfigBasicInfo(content, configInst);

            return configInst;
        }

        /// <summary>
        /// 从对象中获取指定名称的属性的值
        /// </summary>
        /// <typeparam name="T">值类型</typeparam>
        /// <param name="obj">目标对象</param>
        /// <param name="propertyName">属性名</param>
        /// <returns>指定名称的属性的值</returns>
        private static T GetPropertyValue<T>(object obj, string propertyName)
        {
            Type type = obj.GetType();
            // Reflection lets the polynomial read Unit, Mag and DefaultVal from any child type.
            // Each child type must expose a public property with that name whose value
            // Convert.ChangeType can turn into T.
            T val = (T)Convert.ChangeType(type.GetProperty(propertyName).GetValue(obj, null), typeof(T));

            return val;
        }

        /// <summary>
        /// 初始化配置类型对象的基本属性
        /// </summary>
        /// <param name="content">配置描述节点</param>
        /// <param name="config">目标配置类型对象</param>
        private static void InitConfigBasicInfo(ConfigContentBase content, ParameterConfig config)
        {
            // Every builder calls this after setting its own fields; name and remark come from the
            // content.
            config.Name    = content.Name;
            config.Remark  = content.Desc;
            // The register is resolved again here so the access rights match the one chosen in
            // GetRelatedRegister. A read/write register, or no register at all, gives Authority
            // ReadWrite.
            RegisterBase relatedReg = GetRelatedRegister(content);
            if (relatedReg != null)
            {
                switch ((relatedReg as Register).RwType)
                {
                    case RWType.RO:
                        config.Authority = AccessAuthority.ReadOnly;
                        break;
                    case RWType.WO:
                        config.Authority = AccessAuthority.WriteOnly;
                        break;
                    default:
                        config.Authority = AccessAuthority.ReadWrite;
                        break;
                }
            }
            else
            {
                config.Authority = AccessAuthority.ReadWrite;
            }
            // Only configs still in Enable state take the Hide flag. A state set before this call,
            // such as Disable, is kept as it is.
            if (config.State == ConfigableState.Enable)
            {
                config.State   = content.Hide != 0 ? ConfigableState.Hidden : ConfigableState.Enable;
            }
            config.Priority = content.Priority;
            config.DisplayPath = content.DisplayPath;
        }

        /// <summary>
        /// 判断当前配置描述节点是否可以忽略其子项
        /// </summary>
        /// <param name="content">配置描述节点</param>
        /// <returns>当前配置描述节点是否可以忽略其子项</returns>
        private static bool CanIgnoreSubContent(ConfigContentBase content)
        {
            // Null or empty children leave nothing to recurse into.
            if (content.ChildrenLst == null)
            {
                return true;
            }

            if (content.ChildrenLst.Count == 0)
            {
                return true;
            }

            // Struct, vector and polynomial groups use their children in their own builders, so
            // the generic recursion in BuildParameterConfig must not add them again.
            if (content is GroupContent)
            {
                GroupContent groupContent = content as GroupContent;
                if (IsStructConfigContent(groupContent))
                {
                    return true;
                }

                if (IsVectorGroupContent(groupContent))
                {
                    return true;
                }

                if (IsPolynomialGroupContent(groupContent))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 判断是否是结构类型的组配置描述节点
        /// </summary>
        /// <param name="groupContent">组配置描述节点</param>
        /// <returns>是否是结构类型的组配置描述节点</returns>
        private static bool IsStructConfigContent(GroupContent groupContent)
        {
            // Formats are compared case-sensitively, so only upper-case DATETIME, DATETIMENOMS and
            // IP count.
            return groupContent.Format == "DATETIME" || groupContent.Format == "DATETIMENOMS" || groupContent.Format == "IP";
        }

        /// <summary>
        /// 判断是否是矢量类型的组配置描述节点
        /// </summary>
        /// <param name="groupContent">组配置描述节点</param>
        /// <returns>是否是矢量类型的组配置描述节点</returns>
        private static bool IsVectorGroupContent(GroupContent groupContent)
        {
            // DispStyle is compared case-insensitively and must not be null.
            return groupContent.DispStyle.ToLowerInvariant() == "vector";
        }

        /// <summary>
        /// 判断是否是多项式类型的组配置描述节点
        /// </summary>
        /// <param name="groupContent">组配置描述节点</param>
        /// <returns>是否是多项式类型的组配置描述节点</returns>
        private static bool IsPolynomialGroupContent(GroupContent groupContent)
        {
            // A polynomial needs at least one child, which lets the polynomial helpers read
            // ChildrenLst[0] directly.
            if (groupContent.Format == "POLYNOMIAL" && groupContent.ChildrenLst != null && groupContent.ChildrenLst.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 将寄存器配置转换为Modbus寄存器配置
        /// </summary>
        /// <param name="reg">寄存器配置</param>
        /// <returns>Modbus寄存器配置</returns>
        public static ModbusReg ConvertToModbusReg(RegisterBase reg)
        {
            // Public entry point used for every register conversion here. The result holds zeroed
            // data words, sized by reg.RegCount().
            ModbusReg modReg = new ModbusReg();
            InitModbusReg(modReg, reg);
            return modReg;
        }

        /// <summary>
        /// 初始化Modbus寄存器配置
        /// </summary>
        /// <param name="mReg">Modbus寄存器配置</param>
        /// <param name="reg">寄存器配置</param>
        private static void InitModbusReg(ModbusReg mReg, RegisterBase reg)
        {
            try
            {
                // If the register is not a Register, or its address is outside 0 to 65535, the
                // conversion throws and the start address falls back to 0.
                mReg.StartAddress = Convert.ToUInt16((reg as Register).Addr);
            }
            catch (Exception)
            {
                mReg.StartAddress = 0;
            }
            
            // Communication features other than these three leave RegType at its ModbusReg
            // default.
            switch (reg.CommFeature)
            {
                case RegCommFeature.NORMAL: mReg.RegType = ModbusRegType.Normal; break;
                case RegCommFeature.SECRET: mReg.RegType = ModbusRegType.Secret; break;
                case RegCommFeature.COMMAND:   mReg.RegType = ModbusRegType.Coil; break;
            }
            // ForcedStart and ProhibitEnd only set their own flag; other merge types leave both
            // flags at their defaults.
            if (reg.RegMergeType == MergeType.ForcedStart) { mReg.MustBeInFront = true; }
            if (reg.RegMergeType == MergeType.ProhibitEnd) { mReg.MustNotBeInEnd = true; }
            mReg.Format = ConvertVarTypeToDataFormat(reg.RegDataType);
            // Data receives RegCount() zero words, giving a zeroed buffer with one ushort per
            // register.
            mReg.Data.AddRange(new ushort[reg.RegCount()]);
        }

        /// <summary>
        /// 将下位机数据类型转换为可被Modbus配置描述识别的数据格式
        /// </summary>
        /// <param name="varType">下位机数据类型</param>
        /// <returns>可被Modbus配置描述识别的下位机数据类型</returns>
        public static DataFormat ConvertVarTypeToDataFormat(VarType varType)
        {
            // Types with no Modbus numeric format, such as the DATETIME variants, map to Section.
            switch (varType)
            {
                case VarType.UINT16: return DataFormat.Uint16;

                case VarType.INT16: return DataFormat.Int16;

                case VarType.UINT32: return DataFormat.Uint32;

                case VarType.INT32: return DataFormat.Int32;

                case VarType.UINT64: return DataFormat.Uint64;

                case VarType.INT64: return DataFormat.Int64;

                case VarType.FP32: return DataFormat.Fp32;
                
                case VarType.FP64: return DataFormat.Fp64;
            }

            return DataFormat.Section;
        }

        /// <summary>
        /// 将下位机功能码转换为Modbus寄存器类型
        /// </summary>
        /// <param name="code">下位机功能码</param>
        /// <returns>Modbus寄存器类型</returns>
        public static ModbusRegType ConvertFuncCodeToModbusRegType(CommCode code)
        {
            // Codes not listed fall back to Normal, the same result as kO3H and k10H.
            switch (code)
            {
                case CommCode.kO3H:
                case CommCode.k10H: return ModbusRegType.Normal;

                case CommCode.k05H: return ModbusRegType.Coil;

                case CommCode.k14H: return ModbusRegType.File;

                case CommCode.k46H:
                case CommCode.k47H: return ModbusRegType.Secret;
            }
            return ModbusRegType.Normal;
        }

        /// <summary>
        /// 获取某个数据类型所占的寄存器数量（按照字计算，一个Modbus寄存器占两字节即一个字）
        /// </summary>
        /// <param name="dataType">数据类型</param>
        /// <returns>该数据类型所占的寄存器数量</returns>
        private static int GetDataTypeWordCount(VarType dataType)
        {
            // Sizes are counted in 16-bit registers; for example, FP32 takes 2 and DATETIMENOMS
            // takes 3. Unlisted types count 0, so read rules of those types add no width to a
            // record and get an empty data buffer.
            switch (dataType)
            {
                case VarType.UINT16:
                case VarType.INT16: return 1;

                case VarType.UINT32:
                case VarType.INT32:
                case VarType.FP32: return 2;
                case VarType.DATETIMENOMS:
                case VarType.DATETIMENOMIN: return 3;

                case VarType.INT64:
                case VarType.UINT64:
                case VarType.DATETIME:
                case VarType.FP64: return 4;
            }

            return 0;
        }

        /// <summary>
        /// 添加所有的自定义字符配置类型对象
        /// </summary>
        /// <param name="node">配置描述节点</param>
        /// <param name="group">自定义字符配置类型对象所属的组对象</param>
        /// <param name="packageData">待添加对象所隶属的PackageData类对象</param>
        private static void AddAllCustomizedCharacterConfigs(TNode node, ParamConfigGroup group, PackageData packageData)
        {
            // The package ID is found by rebuilding PackageIdDict from the cache and indexing it
            // with packageData.Uri. The entry must be cached and its Uri must be unique among
            // loaded packages.
            string packageId = PackageIdDict[packageData.Uri];
            ISupportPackageCustomizedCharacter service = BusinessInstanceCreator.Instance<ISupportPackageCustomizedCharacter>();
            // The service reports how many characters the package defines under the font key. Each
            // index i gets the Uri Character{i}, a config and its register, all stored under that
            // same Uri.
            int count = service.QueryCustomizedCharactersCount(packageId, "font");
            for (int i = 0; i < count; i++)
            {
                Uri configUri = group.Uri.CreateUriBasedSelf(string.Format("Character{0}", i));
                CustomizedCharacterInfo info = service.QueryCustomizedCharacterInfo(packageId, "font", i);
                group.ParameterConfigData.Add(BuildCustomizedCharacterConfig(configUri, info));

                ModbusReg reg = service.QueryModbusRegOfCustomizedCharacterConfig(packageId, "font", i);
                AddRelatedReg(packageData, configUri, reg);
            }
        }

        /// <summary>
        /// 构建自定义字符配置类型对象
        /// </summary>
        /// <param name="configUri">配置类型对象的资源Uri</param>
        /// <param name="info">自定义字符信息</param>
        /// <returns>配置类型对象</returns>
        private static CustomizedCharacterConfig BuildCustomizedCharacterConfig(Uri configUri, CustomizedCharacterInfo info)
        {
            CustomizedCharacterConfig configInst = new CustomizedCharacterConfig(configUri);
            configInst.Index = info.Index;
            // Characters start invalid, with empty text and a zeroed dot-matrix buffer sized by
            // MatrixBytesCount. The display name counts from 1, so index 0 is shown as the first
            // character.
            configInst.IsValid = false;
            configInst.Character = string.Empty;
            configInst.MatrixBytes = new byte[info.Matrix.MatrixBytesCount];
            configInst.Value = configInst.Character;
            configInst.DefaultValue = configInst.Value;
            configInst.Name = string.Format(Properties.Resources.CustomizedCharacterName, info.Index + 1);
            configInst.Remark = configInst.Name;
            configInst.Authority = AccessAuthority.ReadWrite;
            configInst.State = ConfigableState.Enable;

            return configInst;
        }

        /// <summary>
        /// 添加所有的自定义逻辑图配置类型对象
        /// </summary>
        /// <param name="node">配置描述节点</param>
        /// <param name="group">自定义逻辑图配置类型对象所属的组对象</param>
        /// <param name="packageData">待添加对象所隶属的PackageData类对象</param>
        private static void AddAllLogicChartConfigs(TNode node, ParamConfigGroup group, PackageData packageData)
        {
            // Uses the same Uri-based package ID lookup as the font path.
            string packageId = PackageIdDict[packageData.Uri];
            ISupportPackageLogicChart service = BusinessInstanceCreator.Instance<ISupportPackageLogicChart>();
            int count = service.QueryLogicChartsCount(packageId, "logic");
            // One LogicChartInfo is read once and shared by every chart; the charts differ only by
            // index.
            LogicChartInfo info = service.QueryLogicChartInfo(packageId, "logic");
            for (int i = 0; i < count; i++)
            {
                Uri configUri = group.Uri.CreateUriBasedSelf(string.Format("LogicChart{0}", i));
                group.ParameterConfigData.Add(BuildLogicChartConfig(configUri, info, i));

                ModbusReg reg = service.QueryModbusRegOfLogicChartData(packageId, "logic", i);
                AddRelatedReg(packageData, configUri, reg);
            }
        }

        /// <summary>
        /// 构建自定义逻辑图配置类型对象
        /// </summary>
        /// <param name="configUri">配置类型对象的资源Uri</param>
        /// <param name="chartInfo">逻辑图信息</param>
        /// <param name="index">逻辑图索引</param>
        /// <returns>配置类型对象</returns>
        private static LogicChartConfig BuildLogicChartConfig(Uri configUri, LogicChartInfo chartInfo, int index)
        {
            LogicChartConfig configInst = new LogicChartConfig(configUri);
            configInst.Index = index;
            configInst.IsValid = true;
            // ChartName counts from 1 (index 0 gives PMCLogic1), while Name and the Uri count from
            // 0 (LogicChart0).
            configInst.ChartName = string.Format("PMCLogic{0}", index + 1);
            // The chart file buffer is FileLength bytes, with the fixed header copied to the front
            // and the rest left zero. The header must not be longer than FileLength, or Array.Copy
            // throws. RenameLogicChartFileName then receives the buffer and the chart name.
            configInst.ChartFileBytes = new byte[chartInfo.FileLength];
            Array.Copy(chartInfo.FixedFileHeader, configInst.ChartFileBytes, chartInfo.FixedFileHeader.Length);
            chartInfo.RenameLogicChartFileName(configInst.ChartFileBytes, configInst.ChartName);
            configInst.Value = configInst.ChartName;
            configInst.DefaultValue = configInst.Value;
            configInst.Name = string.Format("LogicChart{0}", index);
            configInst.Remark = configInst.Name;
            configInst.Authority = AccessAuthority.ReadWrite;
            configInst.State = ConfigableState.Enable;

            return configInst;
        }

        /// <summary>
        /// 添加所有的设备控制配置类型对象
        /// </summary>
        /// <param name="node">配置描述节点</param>
        /// <param name="group">设备控制配置类型对象所属的组对象</param>
        /// <param name="packageData">待添加对象所隶属的PackageData类对象</param>
        private static void AddAllDeviceControls(TNode node, DeviceControlGroup group, PackageData packageData)
        {
            // Every content is first tried as a parameter, and a buildable one becomes a
            // write-parameter command. Its registers and commands are stored under the config Uri
            // inside BuildParameterConfig, which can differ from commandUri when the content has a
            // register group name.
            foreach (ConfigContentBase content in node.ConfigContentLst)
            {
                // commandUri is the group Uri plus the content name; bit outputs replace it below.
                Uri commandUri = group.Uri.CreateUriBasedSelf(content.Name);

                ParameterConfig commandParameter = BuildParameterConfig(group.Uri, content, packageData);
                if (commandParameter != null)
                {
                    WriteParameterCommand wCommand = new WriteParameterCommand(commandUri);
                    wCommand.CommandName           = content.Name;
                    wCommand.CommandParameter      = commandParameter;
                    group.DeviceControlCommandData.Add(wCommand);
                }
                else
                {
                    // Contents that build no parameter are checked for bit outputs and plain
                    // commands separately. A content that is neither adds no control object, but
                    // its register and command are still stored below.
                    if (content is CommandBitConfigContent)
                    {
                        // Bit outputs sit one level deeper, under the register group name and then
                        // the content name, so several bits of one register get distinct Uris.
                        commandUri = group.Uri.CreateUriBasedSelf(content.Reg.RegGroupName).CreateUriBasedSelf(content.Name);
                        CommandBitConfigContent cbcc = content as CommandBitConfigContent;
                        DigitalOutput dOutput      = new DigitalOutput(commandUri);
                        dOutput.DoName             = cbcc.Name;
                        dOutput.BitIndex           = cbcc.Index;
                        // Closing is the active command and opening is the return command.
                        // IsNormallyOpen is true for any non-zero value.
                        dOutput.ActiveCommand      = cbcc.CommandClose;
                        dOutput.ReturnCommand      = cbcc.CommandOpen;
                        dOutput.IsNormallyOpen     = cbcc.IsNormallyOpen != 0;
                        group.DigitalOutputData.Add(dOutput);
                    }
                    if (content is CommandConfigContent)
                    {
                        CommandConfigContent ccc        = content as CommandConfigContent;
                        DeviceControlCommand dCommand = new DeviceControlCommand(commandUri);
                        dCommand.CommandName          = ccc.Name;
                        dCommand.ControlCommand       = ccc.Command;
                        group.DeviceControlCommandData.Add(dCommand);
                    }

                    // The register and command use commandUri, which for bit outputs is the deeper
                    // path set above.
                    AddRelatedReg(packageData, commandUri, content.Reg);
                    AddRelatedCommand(packageData, commandUri, content.Command);
                }
            }
        }

        /// <summary>
        /// 将一组AbstractParsedRawData类型对象转换为RecordData对象
        /// </summary>
        /// <param name="propertyNames">属性名称</param>
        /// <param name="parsedRawDatas">AbstractParsedRawData类型对象</param>
        /// <param name="recordDatas">转换结果</param>
        /// <remarks>外部应保证parsedRawDatas不为null</remarks>
        public static void ConvertToRecordData(IList<string> propertyNames, IList<IParsedRawData> parsedRawDatas, IList<RecordData> recordDatas)
        {
            // Audit items and SOE items each add one row, and a null item adds an empty
            // placeholder row. Items of any other type add nothing, so the output can be shorter
            // than the input. The SOE path may append names to propertyNames, and later items then
            // see them.
            for (int i = 0; i < parsedRawDatas.Count; i++)
            {
                if(parsedRawDatas[i] is ParsedRawAudit)
                    recordDatas.Add(ConvertAuditToRecordData(propertyNames, (ParsedRawAudit)parsedRawDatas[i]));
                if(parsedRawDatas[i] is ParsedRawSOE)
                    recordDatas.Add(ConvertToRecordData(propertyNames, (ParsedRawSOE)parsedRawDatas[i]));
                if (parsedRawDatas[i] == null)
                {
                    //此处为冻结数据，当拿回数据为空时，同样需要将uri对应的记录列表数量置为0
                    recordDatas.Add(ConvertToRecordData(propertyNames, (ParsedRawSOE)null));
                }
            }
        }

        /// <summary>
        /// 将SOE类对象转换为RecordData类对象
        /// </summary>
        /// <param name="propertyNames">属性名称</param>
        /// <param name="soe">SOE类对象</param>
        /// <returns>RecordData类对象</returns>
        private static RecordData ConvertToRecordData(IList<string> propertyNames, ParsedRawSOE soe)
        {
            if (soe == null)
            {
                // With only one name, nothing is left after the first is dropped, so the
                // placeholder is marked invalid. Otherwise it is an empty row with the remaining
                // names.
                if (propertyNames.Count <= 1)
                {
                    return new RecordData() { IsInvalid = true };
                }
                else
                {
                    IList<string> newPropertyNames = new List<string>(propertyNames);
                    newPropertyNames.RemoveAt(0);
                    return new RecordData(newPropertyNames);
                }
            }
            //省协议冻结数据无描述，所以此处需添加描述和对应的属性名称
            if (string.IsNullOrWhiteSpace(soe.Desc))
            {
                // When the caller's list holds only one name, the value descriptions of this first
                // record are appended to it. The same list passed for later records already has
                // them, so it is not extended again.
                if (propertyNames.Count == 1)
                {
                    for (int i = 0; i < soe.ValLst.Count; i++)
                    {
                        propertyNames.Add(soe.ValLst[i].Desc);
                    }
                }
                RecordData recordData = new RecordData();
                foreach (RecordValue value in soe.ValLst)
                {
                    // Time is set again for every value, always to the same stamp; a record with
                    // no values keeps its default Time.
                    recordData.Time = soe.StampTime;
                    //记录ToString后的值，主要解决数据组的条件搜索问题
                    recordData.Properties.Add(value.Desc, ParseRecordValue(value));
                    //记录RecordValue的值，主要解决一个RecordValue多个属性问题
                    recordData.AdditionalProperties.Add(value.Desc, value);
                }
                // The empty-string key stores the value descriptions in record order, next to the
                // per-description entries.
                recordData.AdditionalProperties.Add("", soe.ValLst.Select(e => e.Desc).ToList());
                return recordData;
            }
            // The first name is dropped and the rest are filled in order. Only 3, 4 or 6 remaining
            // names fill properties; any other count yields a row holding only Time.
            IList<string> newPropertyName = new List<string>(propertyNames);
            newPropertyName.RemoveAt(0);
            RecordData record = new RecordData();
            record.Time = soe.StampTime;
            if (newPropertyName.Count == 3)
            {
                record.Properties.Add(newPropertyName[0], soe.Type);
                record.Properties.Add(newPropertyName[1], soe.Desc);
                record.Properties.Add(newPropertyName[2], BuildRecordValueString(soe.ValLst));
            }
            if (newPropertyName.Count == 4)
            {
                record.Properties.Add(newPropertyName[0], soe.Type);
                record.Properties.Add(newPropertyName[1], soe.Desc);
                record.Properties.Add(newPropertyName[2], soe.AlarmLevelDesc);
                record.Properties.Add(newPropertyName[3], BuildRecordValueString(soe.ValLst));
            }
            if (newPropertyName.Count == 6)
            {
                record.Properties.Add(newPropertyName[0], soe.Type);
                record.Properties.Add(newPropertyName[1], soe.Desc);
                record.Properties.Add(newPropertyName[2], BuildRecordValueString(soe.ValLst));
                record.Properties.Add(newPropertyName[3], soe.ProtectType ?? string.Empty);
                record.Properties.Add(newPropertyName[4], soe.ProtectDesc ?? string.Empty);
                // Missing protection fields become empty strings, so all six columns are present.
                record.Properties.Add(newPropertyName[5], soe.ProtectValLst != null ? BuildRecordValueString(soe.ProtectValLst) : string.Empty);
            }
            return record;
        }

        /// <summary>
        /// 将记录值对象列表构建为字符串
        /// </summary>
        /// <param name="recordValues">记录值对象列表</param>
        /// <returns>构建后的字符串</returns>
        private static string BuildRecordValueString(IList<RecordValue> recordValues)
        {
            // Entries are joined by single spaces, each written as description, colon and parsed
            // value; a blank description or a null value drops that part. For example, Ia with
            // value 5 and unit A, followed by a blank description with value 3, gives Ia:5A :3.
            StringBuilder buf = new StringBuilder();
            for (int i = 0; i < recordValues.Count; i++)
            {
                if (i != 0)
                {
                    buf.Append(' ');
                }
                if (!string.IsNullOrWhiteSpace(recordValues[i].Desc))
                {
                    buf.Append(recordValues[i].Desc);
                }
                if (recordValues[i].Value != null)
                {
                    buf.Append(':');
                    buf.Append(ParseRecordValue(recordValues[i]));
                }
            }

            return buf.ToString();
        }

        /// <summary>
        /// 解析记录值(解析过程和计算配置的显示值过程类似)
        /// </summary>
        /// <param name="recordValue">记录值对象</param>
        /// <returns>解析后的记录值</returns>
        private static string ParseRecordValue(RecordValue recordValue)
        {
            // Without a format, the raw value and unit are concatenated; for example, 12 and V
            // give 12V.
            if (String.IsNullOrEmpty(recordValue.Format))
            {
                return recordValue.Value + recordValue.Unit;
            }

            // A temporary NumericalConfig does the scaling and formatting. A format containing d
            // or x, in either case, is formatted as long; all other formats as float.
            NumericalConfig valueConfig = new NumericalConfig(new Uri("temp"));
            valueConfig.Multiplicator = recordValue.Mag;
            valueConfig.Format = recordValue.Format;
            valueConfig.Unit = recordValue.Unit;

            Type typeOfValue = typeof(float);
            string lowerFormat = valueConfig.Format.ToLowerInvariant();
            if (lowerFormat.Contains("d") || lowerFormat.Contains("x"))
            {
                typeOfValue = typeof(long);
            }
            
            valueConfig.Value = valueConfig.FormatNumericalValue2(recordValue.Value, typeOfValue);
            // When an enum table exists, the formatted text is compared with each key's ToString
            // and the label replaces the number. For example, format %d, value 1 and an entry 1
            // Trip give Trip plus the unit.
            if (recordValue.EnumList.Count > 0)
            {
                valueConfig.Value = recordValue.EnumList.Find(x => x.Key.ToString() == valueConfig.Value).Value;
            }
            return valueConfig.Value + valueConfig.Unit;
        }

        /// <summary>
        /// 将Audit类对象转换为RecordData类对象
        /// </summary>
        /// <param name="propertyNames">属性名称</param>
        /// <param name="audit">Audit类对象</param>
        /// <returns>RecordData类对象</returns>
        private static RecordData ConvertAuditToRecordData(IList<string> propertyNames, ParsedRawAudit audit)
        {
            // Six or more names are needed: the first is dropped, and the next five receive record
            // number, task code, user, result and parameters.
            if (propertyNames.Count <= 5)
            {
                return new RecordData() { IsInvalid = true };
            }

            IList<string> pNames = new List<string>(propertyNames);
            pNames.RemoveAt(0);

            RecordData record      = new RecordData();
            record.Time            = audit.StampTime;
            record.Properties.Add(pNames[0], audit.RecodeNum);
            record.Properties.Add(pNames[1], audit.OperateTaskCode);
            record.Properties.Add(pNames[2], audit.UserName);
            record.Properties.Add(pNames[3], audit.IsSuccess ? Properties.Resources.Success : Properties.Resources.Failure);
            record.Properties.Add(pNames[4], BuildParametersList(audit.ParamValLst));

            return record;
        }

        /// <summary>
        /// 构建参数名称列表或参数值列表
        /// </summary>
        /// <param name="parameters">参数名称列表或参数值列表</param>
        /// <returns>构建后的字符串</returns>
        private static string BuildParametersList(List<string> parameters)
        {
            // All returns true on an empty list, so an empty list also gives an empty string.
            // Otherwise blank entries are kept; for example, a, blank, b gives a, two spaces, b.
            if (parameters.All(string.IsNullOrWhiteSpace))
            {
                return string.Empty;
            }

            StringBuilder buf = new StringBuilder();
            for (int i = 0; i < parameters.Count; i++)
            {
                if (i != 0)
                {
                    buf.Append(" ");
                }
                buf.Append(parameters[i]);
            }

            return buf.ToString();
        }

        /// <summary>
        /// 构建支持循环记录配置信息
        /// </summary>
        /// <param name="configInfo">配置信息基类</param>
        /// <param name="groupIndex">配置分组索引</param>
        /// <returns>构建的支持循环记录配置信息</returns>
        public static ConfigurableRecordsGroupInfo BuildConfigurableRecordsGroupInfo(DataRecorderConfigInfo configInfo, int groupIndex)
        {
            ConfigurableRecordsGroupInfo groupInfo;
            // File code k14H gives the file kind. Otherwise, a write-capable first or last read
            // rule gives the write-index kind, and anything else gives the base kind.
            // InitConfigurableRecordsGroupInfo depends on this choice, since a kIndex rule casts
            // to the write-index kind.
            if (configInfo.Code == CommCode.k14H)
            {
                groupInfo = new FileConfigurableRecordsGroupInfo();
            }
            else if (ConfigurableRecordsNeedWriteIndex(configInfo))
            {
                groupInfo = new WriteIndexConfigurableRecordsGroupInfo();
            }
            else
            {
                groupInfo = new ConfigurableRecordsGroupInfo();
            }

            InitConfigurableRecordsGroupInfo(configInfo, groupIndex, groupInfo);

            return groupInfo;
        }

        /// <summary>
        /// 构建支持循环记录配置信息（新的设计规范）
        /// </summary>
        /// <param name="configInfo">配置信息基类</param>
        /// <param name="groupIndex">配置分组索引</param>
        /// <returns>构建的支持循环记录配置信息</returns>
        public static ConfigurableRecordsGroupInfo BuildConfigurableRecordsGroupInfo(RecordBasicInfo configInfo, int groupIndex)
        {
            // The newer description always yields the write-index kind, with every field read
            // directly from configInfo; AddrStart is cast straight to ushort.
            var groupInfo = new WriteIndexConfigurableRecordsGroupInfo
                                {
                                    FrequencyExp = string.IsNullOrWhiteSpace(configInfo.Frequency) ? null : configInfo.Frequency, 
                                    RecordsMaxCountExp = configInfo.RecordTotal.ToString(),
                                    TotalCountPointerReg = ConvertToModbusReg(configInfo.TotalPointerReg),
                                    IntervalExp = configInfo.Interval,
                                    IntervalUnit = configInfo.IntervalUnit,
                                    WordCountPerRecord = configInfo.RegNumPerRecord, 
                                    RecordIndex = ConvertToModbusReg(configInfo.WritePointerReg), 
                                    RecordCountInBuffer = configInfo.BufferCount, 
                                    BufferStartAddr = (ushort) configInfo.AddrStart
                                };
            return groupInfo;
        }
        /// <summary>
        /// 判断配置是否需要写记录索引
        /// </summary>
        /// <param name="info">配置信息基类</param>
        /// <returns>配置是否需要写记录索引</returns>
        private static bool ConfigurableRecordsNeedWriteIndex(DataRecorderConfigInfo info)
        {
            // Only the first and last read rules are checked: the lower-cased enum name of
            // AccessType must contain w. An empty rule list means no write index.
            return info.ReadRuleLst.Count > 0 && 
                (info.ReadRuleLst[0].AccessType.ToString().ToLowerInvariant().Contains("w") || 
                info.ReadRuleLst[info.ReadRuleLst.Count - 1].AccessType.ToString().ToLowerInvariant().Contains("w"));
        }

        /// <summary>
        /// 初始化支持循环记录配置
        /// </summary>
        /// <param name="configInfo">配置信息基类</param>
        /// <param name="groupIndex">配置分组索引</param>
        /// <param name="groupInfo">支持循环记录配置</param>
        private static void InitConfigurableRecordsGroupInfo(DataRecorderConfigInfo configInfo, int groupIndex, ConfigurableRecordsGroupInfo groupInfo)
        {
            // A blank frequency becomes null, so no frequency expression is used.
            groupInfo.FrequencyExp = string.IsNullOrWhiteSpace(configInfo.Frequency) ? null : configInfo.Frequency;
            groupInfo.RecordByteOrder = configInfo.Endianness;
            groupInfo.RecordStructuralAlignment = configInfo.VarOptional;
            groupInfo.RecordsMaxCountExp = configInfo.GroupLst[groupIndex].RecordNum;
            groupInfo.TotalCountPointerReg = ConvertToModbusReg(configInfo.GroupLst[groupIndex].TotalPointerReg);
            groupInfo.IntervalExp = configInfo.GroupLst[groupIndex].Interval;
            groupInfo.IntervalUnit = configInfo.GroupLst[groupIndex].IntervalUnit;
            groupInfo.VariablesMaxCount = configInfo.VarTotalPerGroup;
            groupInfo.RecordVariableCountExp = configInfo.GroupLst[groupIndex].VarNumPointer;
            for (int i = 0; i < configInfo.GroupLst[groupIndex].VarRegLst.Count; i++)
            {
                groupInfo.VariableIdRegs.Add(ConvertToModbusReg(configInfo.GroupLst[groupIndex].VarRegLst[i]));
            }
            // A negative group start address is clamped to 0. All rule addresses are offsets from
            // this start.
            ushort startAddr = (ushort)(configInfo.GroupLst[groupIndex].AddrStart < 0 ? 0 : configInfo.GroupLst[groupIndex].AddrStart);
            for (int i = 0; i < configInfo.ReadRuleLst.Count; i++)
            {
                ReadRuleInfo ruleInfo = configInfo.ReadRuleLst[i];
                // wordCount is 0 for types GetDataTypeWordCount does not list.
                int wordCount = GetDataTypeWordCount(ruleInfo.DataType);
                // Every rule widens the record, including kNoRule rules that build no register.
                groupInfo.WordCountPerRecord += wordCount;
                if (ruleInfo.RuleProperty == ReadRuleProperty.kNoRule)
                {
                    continue;
                }
                else if (ruleInfo.RuleProperty == ReadRuleProperty.kIndex)
                {
                    // This cast assumes a kIndex rule only occurs when the info was built as
                    // a write-index kind.
                    WriteIndexConfigurableRecordsGroupInfo wInfo = (WriteIndexConfigurableRecordsGroupInfo)groupInfo;
                    // The record index register sits at the group start plus the rule's offset,
                    // and the buffer starts at the group start.
                    wInfo.RecordIndex = BuildModbusRegFromReadRuleInfo(ruleInfo, startAddr);
                    wInfo.RecordCountInBuffer = configInfo.BufferCount;
                    wInfo.BufferStartAddr = startAddr;
                }
                else if (ruleInfo.RuleProperty != ReadRuleProperty.kVar)
                {
                    //时间寄存器的起始地址只设置一次
                    if (groupInfo.TimeReg == null)
                    {
                        groupInfo.TimeReg = new ModbusReg();
                        groupInfo.TimeReg.StartAddress = (ushort)(startAddr + ruleInfo.Addr);
                    }
                    // The time register starts at the first time rule's address, and every time
                    // rule, the first included, appends its words. For example, rules at offset 0
                    // (UINT32) and offset 2 (UINT16) from start 100 give address 100 and three
                    // words.
                    groupInfo.TimeReg.Data.AddRange(new ushort[wordCount]);
                }
                else
                {
                    // Each variable rule becomes its own register, kept in rule order in
                    // VariableValueRegs.
                    ModbusReg reg = BuildModbusRegFromReadRuleInfo(ruleInfo, startAddr);
                    groupInfo.VariableValueRegs.Add(reg);
                }
            }

            // Only the file kind takes the group's Number as its file number, cast to ushort.
            if (groupInfo is FileConfigurableRecordsGroupInfo)
            {
                (groupInfo as FileConfigurableRecordsGroupInfo).FileNum = (ushort)configInfo.GroupLst[groupIndex].Number;
            }
        }

        /// <summary>
        /// 从读规则信息构建Modbus寄存器配置
        /// </summary>
        /// <param name="readRuleInfo">读规则信息</param>
        /// <param name="startAddr">起始地址</param>
        /// <returns>Modbus寄存器配置</returns>
        private static ModbusReg BuildModbusRegFromReadRuleInfo(ReadRuleInfo readRuleInfo, ushort startAddr)
        {
            ModbusReg reg = new ModbusReg();
            // The absolute address is the start plus the rule's offset; for example, 100 and 6
            // give 106. The buffer has one zero word per register of the data type.
            reg.StartAddress = (ushort)(startAddr + readRuleInfo.Addr);
            reg.Format = ConvertVarTypeToDataFormat(readRuleInfo.DataType);
            reg.Data.AddRange(new ushort[GetDataTypeWordCount(readRuleInfo.DataType)]);
            return reg;
        }

        /// <summary>
        /// 转换数据记录支持包中的变量到参数类型配置对象
        /// </summary>
        /// <param name="recorderVar">数据记录支持包中的变量</param>
        /// <param name="dataFormat">数据格式</param>
        /// <returns>参数类型配置对象</returns>
        public static NumericalConfig ConvertDataRecorderVarToParameterConfig(DataRecorderVar recorderVar, out DataFormat dataFormat)
        {
            // The returned config is not stored in any package cache. An Invalid of 0 means
            // enabled and any other value means disabled. The matching Modbus data format is
            // returned through dataFormat.
            NumericalConfig configInst = new NumericalConfig(new Uri(string.Empty));
            configInst.Name = recorderVar.Name;
            configInst.Format = recorderVar.Format;
            configInst.Multiplicator = recorderVar.Mag;
            configInst.Unit = recorderVar.Unit;
            configInst.State = recorderVar.Invalid == 0 ? ConfigableState.Enable : ConfigableState.Disable;
            dataFormat = ConvertVarTypeToDataFormat(recorderVar.DataType);

            return configInst;
        }
    }
}
