/*
 * Represents one device after connection: it wraps an OnlineDevice, builds a tree of view models
 * from the device's function tree, and tracks the document tabs opened for the device. Each leaf
 * gets an enabled state from the session's authorities. Each branch gets its icon and context menu
 * from the function group of the node reached by always following the first child. Reads and
 * writes of function-group data use a config accessor built per call from the device's support
 * package and communication service. Disconnect undoes the constructor: it drops the config-change
 * subscription, closes this device's tabs on the main window's thread and disposes the
 * OnlineDevice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GARDERA.ZENRIREX.Framework.Presentation;
using ThreadTransform = GARDERA.ZENRIREX.Framework.Presentation.ThreadTransform;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 已连接的设备
    /// </summary>
    public class ConnectedDevice
    {
        /// <summary>
        /// 开启的文档标签页
        /// </summary>
        private readonly List<IViewContent> _fileTabs;

        /// <summary>
        /// 联机设备
        /// </summary>
        public OnlineDevice OnlineDevice { get; private set; }

        /// <summary>
        /// Root view model of the device tree; it is assigned inside the delegate that
        /// CreateTreeNode hands to ThreadTransform.Invoke, and CommStateChanged later switches its
        /// icon.
        /// </summary>
        public TreeItemViewModel DeviceNode { get; private set; }


        /// <summary>
        /// 获取设备的唯一标识
        /// </summary>
        public Uri DeviceUri
        {
            // Reads through OnlineDevice, so it works once the constructor's first statement has
            // run.
            get { return OnlineDevice.Uri; }
        }

        /// <summary>
        /// 连接过来的设备
        /// </summary>
        /// <param name="modelInfo">设备型号信息</param>
        /// <param name="deviceInfo">设备信息</param>
        public ConnectedDevice(DeviceModelInfo modelInfo, DeviceInfo deviceInfo)
        {
            // The OnlineDevice must exist before CreateTreeNode, because the tree is generated
            // from it and each leaf looks up its function group through it.
            OnlineDevice = new OnlineDevice(modelInfo, deviceInfo);
            OnlineDevice.SwitchDeviceOptions();
            _fileTabs = new List<IViewContent>();
            CreateTreeNode();
            // Subscribes the device's handler to DeviceFunction.PropertyChanged; Disconnect is the
            // only place in this class that removes it again.
            DeviceFunction.PropertyChanged += OnlineDevice.ConfigValueChangedHandler;
        }

        /// <summary>
        /// 创建设备树形节点
        /// </summary>
        private void CreateTreeNode()
        {
            // The tree is built inside a delegate run through ThreadTransform.Invoke against the
            // main window, with true as the last argument; DeviceNode is set only when that
            // delegate runs.
            ThreadTransform.Invoke(WorkbenchSingleton.MainWindow
                            ,
                            () =>
                            {
                                DeviceNode =
                                    AnsysTreeNode(OnlineDevice.GenerateOnlineDeviceTree(), 0,
                                                  OnlineDevice.ModelInfo.Model);
                            }, true);
        }

        /// <summary>
        /// 当装置在工作过程中某参数变化时，通知节点发生了变化
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="configPropertyChangedEventArgs">事件t参数</param>
        private void ParameterChanged(object sender, ConfigPropertyChangedEventArgs configPropertyChangedEventArgs)
        {
        }

        /// <summary>
        /// 解析已连接成功的设备的功能信息
        /// </summary>
        /// <param name="node">树节点</param>
        /// <param name="level">第几级节点</param>
        /// <param name="device">装置</param>
        /// <returns></returns>
        private TreeItemViewModel AnsysTreeNode(TreeNode node, int level, string device = "")
        {
            // Builds the view model for node and, recursively, for its children; a null node
            // yields null, which the caller skips. The kind of view model follows position: level
            // 0 is the device root, a node without children is a leaf, and any other node is a
            // branch.
            TreeItemViewModel treeItem = null;
            if (node != null)
            {
                if (level == 0) //根节点
                {
                    // Only the root receives the device name; recursive calls pass no third
                    // argument, so deeper nodes get the default empty string.
                    treeItem = new DeviceItemViewModel(node, level, device);
                    treeItem.IsSelected = true;
                    treeItem.Icon = "pack://application:,,,/GARDERA.DRALAVIA.EasyConfig;component/Src/UI/Icon/Tree/devconnect.png";
                    // The root's context menu is built with no function group.
                    treeItem.CreateContextMenu(null);
                }
                else
                {
                    if (node.Children.Count == 0) //树叶节点
                    {
                        treeItem = new LeafItemViewModel(node, level, device);
                        // A leaf whose id maps to no group gets no context menu and is disabled by
                        // InitTreeNodeEnableState.
                        var group = OnlineDevice.FindFunctionGroupByUri(node.NodeId);
                        // Only parameter-configuration and realtime-data leaves get a context
                        // menu; historic-data and device-control leaves get none, but their
                        // enabled state is still set.
                        if (group is ParamConfigGroup || group is RealtimeDataGroup)
                        {
                            treeItem.CreateContextMenu(OnlineDevice.FindFunctionGroupByUri(node.NodeId));
                        }
                        InitTreeNodeEnableState((LeafItemViewModel)treeItem, group);
                    }
                    else
                    {
                        treeItem = new BranchItemViewModel(node, level, device);
                    }
                }
                //树的前两层展开
                if (level < 2)
                {
                    // Levels 0 and 1 start expanded, so the root and its direct children show open
                    // while deeper branches stay collapsed.
                    treeItem.IsExpanded = true;
                }
                // Children are built before the branch icon is chosen, because that choice
                // inspects the branch's built descendants.
                foreach (var subNode in node.Children)
                {
                    // Children are created one level deeper, and a null result is not added.
                    var childNode = AnsysTreeNode(subNode, level + 1);
                    if (childNode != null)
                        treeItem.AddSubNode(childNode);
                }

                if (treeItem is BranchItemViewModel)
                {
                    // 如果节点是分支节点，用它下面的子节点判断它的功能类型，从而设置不同的树节点图标
                    var temp = treeItem;
                    // Walks down by always taking the first child until it reaches a node with no
                    // children; if a branch ended up with no children, temp stays the branch
                    // itself. Example: Params -> Protection -> Delay ends at the leaf Delay, and
                    // Delay's group decides the menu and icon for both branches.
                    while (temp.Children.Count != 0)
                    {
                        foreach (var child in temp.Children)
                        {
                            temp = child;
                            break;
                        }
                    }

                    // The branch takes the menu and icon of that single descendant's group, so a
                    // branch that mixes group types is judged by its first descendant only.
                    var group = OnlineDevice.FindFunctionGroupByUri(temp.NodeId);
                    if (group is ParamConfigGroup)
                    {
                        treeItem.CreateContextMenu(group);
                        // Icons are set only at level 1, the top category under the device root;
                        // deeper branches keep the icon their view model gives them but still get
                        // the context menu.
                        if (treeItem.Level == 1)//树最上层节点设置图标
                            treeItem.Icon = "pack://application:,,,/GARDERA.DRALAVIA.EasyConfig;component/Src/UI/Icon/Tree/paramconfig.png";
                    }
                    else if (group is RealtimeDataGroup)
                    {
                        treeItem.CreateContextMenu(group);
                        if (treeItem.Level == 1)//树最上层节点设置图标
                            treeItem.Icon = "pack://application:,,,/GARDERA.DRALAVIA.EasyConfig;component/Src/UI/Icon/Tree/realtime.png";
                    }
                    else if (group is HistoricDataGroup)
                    {
                        // Historic-data and device-control branches get an icon at level 1 but no
                        // context menu.
                        if (treeItem.Level == 1)//树最上层节点设置图标
                            treeItem.Icon = "pack://application:,,,/GARDERA.DRALAVIA.EasyConfig;component/Src/UI/Icon/Tree/historical.png";
                    }
                    else if (group is DeviceControlGroup)
                    {
                        if (treeItem.Level == 1)//树最上层节点设置图标
                            treeItem.Icon = "pack://application:,,,/GARDERA.DRALAVIA.EasyConfig;component/Src/UI/Icon/Tree/devicecontrol.png";
                    }
                }
            }
            return treeItem;
        }

        /// <summary>
        /// 根据模块管理器的会话情况初始化树叶子节点的使能状态
        /// </summary>
        /// <param name="leaf">叶子节点</param>
        /// <param name="group">功能组</param>
        private void InitTreeNodeEnableState(LeafItemViewModel leaf, IDeviceFunctionGroup group)
        {
            // A leaf with no function group is disabled, and the session is not consulted.
            if (group == null)
            {
                leaf.IsEnabled = false;
                return;
            }
            SessionManager sesMger = OnlineDevice.Device.DevSessionManager;
            if (group is HistoricDataGroup)
            {
                // Removes every occurrence of "HistoricData." and compares in lower case. For
                // example, a FunctionType of HistoricData.AuditRecord becomes auditrecord and
                // needs ReadAuditLog, while any other historic type needs ReadConfig.
                bool isAuditRecord =
                    (((HistoricDataGroup)group).FunctionType.Replace("HistoricData.", string.Empty).ToLowerInvariant() == "auditrecord");
                leaf.IsEnabled = (isAuditRecord && sesMger.HasAuthority(AuthorityOnDevice.ReadAuditLog)) ||
                                 (!isAuditRecord && sesMger.HasAuthority(AuthorityOnDevice.ReadConfig));
            }
            else if (group is DeviceControlGroup)
            {
                // Device-control leaves always need WriteConfig, and they also need ReadConfig
                // when the group has at least one digital output entry. Example: with WriteConfig
                // but without ReadConfig, a group with no digital outputs is enabled, while one
                // with two is disabled.
                bool isContainsYkCommand = ((DeviceControlGroup)group).DigitalOutputData.Count > 0;
                leaf.IsEnabled = (!isContainsYkCommand || sesMger.HasAuthority(AuthorityOnDevice.ReadConfig)) &&
                                 sesMger.HasAuthority(AuthorityOnDevice.WriteConfig);
            }
            else
            {
                // Every other group type, including parameter and realtime groups, needs only
                // ReadConfig.
                leaf.IsEnabled = sesMger.HasAuthority(AuthorityOnDevice.ReadConfig);
            }
        }

        /// <summary>
        /// 将设备的功能组的数据从设备读取，然后反序列化，更新到功能组中的数据
        /// </summary>
        /// <param name="group">功能组</param>
        /// <param name="token">中止读取设备的指令</param>
        public void ReadGroupDataFromDevice(IDeviceFunctionGroup group, CancellationToken token)
        {
            // Groups that do not implement IReadableFunctionGroup are ignored without error.
            var readableGroup = group as IReadableFunctionGroup;
            if (readableGroup != null)
            {
                // A new accessor is built on every call from the model's support package id and
                // the device's communication service; the token is passed on to the group's own
                // read.
                var accessor = DeviceDataAccessor.BuildConfigAccessor(OnlineDevice.ModelInfo.SupportPackageId, OnlineDevice.Device.DevCommService);
                readableGroup.ReadFromDevice(accessor, token);
            }
        }

        /// <summary>
        /// 将功能组的数据下载到设备，前提是该类功能的数据是可写的。
        /// </summary>
        /// <param name="group">功能组</param>
        /// <param name="token">中止发送到设备的指令</param>
        public void WriteGroupDataToDevice(IDeviceFunctionGroup group, CancellationToken token)
        {
            // Works like ReadGroupDataFromDevice: a group that is not an IWritableFunctionGroup is
            // skipped silently, and a fresh accessor is built per call.
            var writableGroup = group as IWritableFunctionGroup;
            if (writableGroup != null)
            {
                var accessor = DeviceDataAccessor.BuildConfigAccessor(OnlineDevice.ModelInfo.SupportPackageId, OnlineDevice.Device.DevCommService);
                writableGroup.WriteToDevice(accessor, token);
            }
        }

        /// <summary>
        /// 断开与联机设备的连接
        /// </summary>
        public void Disconnect()
        {
            // Removes the handler added in the constructor before anything else is torn down.
            DeviceFunction.PropertyChanged -= OnlineDevice.ConfigValueChangedHandler;
            ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () =>
            {
                // The active tab is left for last, so the loop below closes every other tab of
                // this device first.
                var currUri = TabMangerService.CurrentActiveTab;
                var i = 0;
                // i does not advance after a close. The loop relies on the closed tab leaving
                // _fileTabs through the Closed handler attached in AddFileTab, so the next tab
                // moves into index i. Tabs that are not AbstractViewContent, the active tab, and
                // tabs without a window are stepped over and stay in the list.
                while (i < _fileTabs.Count)
                {
                    var fileTab = _fileTabs[i] as AbstractViewContent;
                    if (fileTab == null)
                    {
                        i++;
                        continue;
                    }
                    if (fileTab.UriForView != currUri)
                    {
                        if (fileTab.WorkbenchWindow != null)
                            fileTab.WorkbenchWindow.CloseWindow(true);
                        else
                            i++;
                    }
                    else
                        i++;
                }
                // If exactly one tab remains, it is closed too. Example: tabs [A (active), B, C]
                // leave [A] after the loop, and then A is closed; if the active tab belongs to
                // another device, the loop closes every tab and this step finds an empty list.
                if (_fileTabs.Count == 1)//关闭此设备的最后一个窗口
                {
                    var fileTab = _fileTabs[0] as AbstractViewContent;
                    if (fileTab != null && fileTab.WorkbenchWindow != null)
                        fileTab.WorkbenchWindow.CloseWindow(true);
                }

            }, true);
            // The OnlineDevice is disposed last, after the UI delegate has been handed to
            // ThreadTransform.Invoke.
            OnlineDevice.Dispose();
        }

        /// <summary>
        /// 查找具有相同Tag的功能组
        /// </summary>
        /// <param name="uri">当前功能组</param>
        /// <param name="sameTagGroups">具有相同Tag的功能组</param>
        public void FindFunctionGroupsWithSameTag(Uri uri, IList<IDeviceFunctionGroup> sameTagGroups)
        {
            var group = OnlineDevice.FindFunctionGroupByUri(uri);
            // The group for uri is not checked for null; an unknown uri fails when its Tag is
            // read. A group without a Tag has no same-tag groups.
            if (string.IsNullOrEmpty(group.Tag))
                return;
            // The caller's list is only appended to and never cleared; the check below excludes
            // the group for uri itself.
            foreach (var groupUri in OnlineDevice.FunctionGroupDict.Keys)
            {
                if (groupUri == uri)
                    continue;
                // Tags are matched with string equality, which is case-sensitive.
                if (OnlineDevice.FunctionGroupDict[groupUri].Tag == group.Tag)
                    sameTagGroups.Add(OnlineDevice.FunctionGroupDict[groupUri]);
            }
        }

        /// <summary>
        /// 添加已连接设备的功能组的文档集合
        /// </summary>
        /// <param name="content">文档</param>
        public void AddFileTab(IViewContent content)
        {
            // Adding the same content twice does nothing.
            if (_fileTabs.Contains(content))
                return;
            _fileTabs.Add(content);
            // Only an AvalonDocumentWindow gets a Closed handler; this class never removes other
            // tabs from _fileTabs.
            var doc = content.WorkbenchWindow as AvalonDocumentWindow;
            if (doc != null)
                doc.Closed += (sender, args) => _fileTabs.Remove(content);

        }

        /// <summary>
        /// 获取已连接的设备里，参数中有错误的参数信息。
        /// </summary>
        /// <param name="configList">参数树节点列表</param>
        public void GetErrorInfo(IList<string> configList)
        {
            // Adds one empty string for each AbstractViewContent tab whose HasError result is
            // non-null and non-empty, so the caller learns how many tabs report errors but not
            // which parameters.
            foreach (var content in _fileTabs)
            {
                var tabItem = content as AbstractViewContent;
                if (tabItem == null)
                    continue;
                var errors = tabItem.HasError();
                if (errors != null && errors.Count > 0)
                    configList.Add(string.Empty);
            }
        }

        /// <summary>
        /// 标记错误,从错误URI转换到当前报错空间的绝对URI.然后将路径添加到List<string>里面
        /// </summary>
        /// <param name="configList"></param>
        /// <param name="tabUri">绝对URI</param>
        public void GetErrorInfo(IList<string> configList,Uri tabUri)
        {
            // Only the tab whose UriForView equals tabUri is examined, and only if tabUri resolves
            // to a ParamConfigGroup; each error URI then becomes a path of configuration names
            // added to configList.
            foreach (var content in _fileTabs)
            {
                var tabItem = content as AbstractViewContent;
                if (tabItem == null || tabItem.UriForView != tabUri)
                    continue;
                var errors = tabItem.HasError();

                var paramGroup = OnlineDevice.FindFunctionGroupByUri(tabUri) as ParamConfigGroup;
                if (null != paramGroup)
                {
                    if (errors.Count > 0)
                    {
                        foreach (var uri in errors)
                        {
                            var configName = "";

                            // Picks the top-level config whose Uri is a base of the error URI,
                            // meaning the error lies at or below that config.
                            var res = paramGroup.ParameterConfigData.FirstOrDefault(config =>
                                config.Uri.IsBaseOf(uri));
                            var extend = res as ExtendEnumerableConfig;
                            // Errors under an extended enumerable config whose sub configs are
                            // disabled are dropped and add nothing to the list.
                            if (extend != null && !extend.IsSubConfigEnabled)
                            {
                                continue;
                            }
                            else
                            {
                                // Descends through nested GroupConfig levels, appending each
                                // group's name and the platform directory separator. Example:
                                // groups Protection and Zone1 holding item Delay give
                                // Protection\Zone1\Delay on Windows.
                                while (res is GroupConfig)
                                {
                                    configName += res.Name + Path.DirectorySeparatorChar;
                                    var group = (GroupConfig) res;
                                    res = group.SubConfigs.FirstOrDefault(config =>
                                        config.Uri.IsBaseOf(uri));
                                }
                            }

                            

                            // If a level has no matching sub config, res becomes null and the path
                            // ends with a separator; if no top-level config matches, an empty
                            // string is added.
                            if (res != null)
                                configName += res.Name;


                            configList.Add(configName);
                        }
                    }
                }
            }
        }

        #region 私有方法

        /// <summary>
        /// 通讯状态改变处理方法
        /// </summary>
        /// <param name="state"></param>
        public void CommStateChanged(CommState state)
        {
            // Only the root device node changes icon; for any other DeviceNode type the call has
            // no effect.
            if(DeviceNode is DeviceItemViewModel)
            {
                // Exception and Idle both show the device as disconnected; every other state shows
                // it as connected.
                if (state == CommState.Exception||state==CommState.Idle)
                {
                    DeviceNode.Icon = "pack://application:,,,/GARDERA.DRALAVIA.EasyConfig;component/Src/UI/Icon/Tree/devunconnect.png";
                    return;
                }
                DeviceNode.Icon = "pack://application:,,,/GARDERA.DRALAVIA.EasyConfig;component/Src/UI/Icon/Tree/devconnect.png";
            }
        }

        #endregion
    }
}
