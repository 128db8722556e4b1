/*
 * Keeps four docking panes of the main workbench in step with four static visibility flags, and
 * saves or restores the docking layout as an XML file. The panes have the ContentId values
 * "online", "offline", "operate" and "debug", and the flags begin true in the static constructor.
 * Each public method first casts WorkbenchSingleton.Workbench to EasyConfigWorkbench and does
 * nothing, or returns null or false, when that cast fails. FindAnchorable locates a pane by its
 * ContentId anywhere in the AvalonDock layout tree, and every toggle, selection and query goes
 * through it. After RecoverLayout or DefaultView rebuilds the layout, MonitorVisibilityChanged
 * reattaches the handlers that copy pane visibility back into the flags. Create, open, save-as and
 * connect completions from the offline and online services select the matching pane.
 */
using GARDERA.ZENRIREX.Framework.Presentation;
using Xceed.Wpf.AvalonDock;
using Xceed.Wpf.AvalonDock.Layout;
using System;
using System.IO;
using Xceed.Wpf.AvalonDock.Layout.Serialization;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 窗口管理服务
    /// </summary>
    public static class DockerMangerService
    {
        /// <summary>
        /// 当前窗口激活改变
        /// </summary>
        public static event EventHandler ViewSelectedChanged;

        /// <summary>
        /// 设备在线窗口显示
        /// </summary>
        public static bool IsDeviceViewShow
        {
            // Follows the "online" pane: ShowDeviceView flips it, and the IsVisibleChanged handler
            // set up in MonitorVisibilityChanged copies it back from the pane.
            get;
            private set;
        }

        /// <summary>
        /// 项目编辑窗口显示
        /// </summary>
        public static bool IsConfigViewShow
        {
            // Follows the "offline" pane in the same way, through ShowConfigView and its
            // IsVisibleChanged handler.
            get;
            private set;
        }

        /// <summary>
        /// 设备操作窗口显示
        /// </summary>
        public static bool IsOperateViewShow
        {
            // Follows the "operate" pane; ShowOperateView flips it and calls Hide or Show on the
            // pane.
            get;
            private set;
        }

        /// <summary>
        /// 通信日志窗口显示
        /// </summary>
        public static bool IsDebugViewShow
        {
            // Follows the "debug" pane; ShowDebugView flips it and calls Hide or Show on the pane.
            get;
            private set;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        static DockerMangerService()
        {
            // Until MonitorVisibilityChanged reads the real layout, every pane is treated as
            // visible.
            IsDeviceViewShow = true;
            IsConfigViewShow = true;
            IsOperateViewShow = true;
            IsDebugViewShow = true;

            // A static constructor runs once per application domain, so the service completion
            // handlers are attached only once.
            MonitorEvent();
        }

        /// <summary>
        /// Monitor visibility change
        /// </summary>
        private static void MonitorVisibilityChanged()
        {
            // When no EasyConfigWorkbench is available, no handlers are attached and all four
            // flags keep their previous values.
            var workbench = WorkbenchSingleton.Workbench as EasyConfigWorkbench;

            if (workbench != null)
            {
                var manger = workbench.MainDockingManager;

                //设备窗口状态改变
                LayoutAnchorable devWin = FindAnchorable("online", manger);
                if (devWin != null)
                {
                    // Read the current state first, so the flag is right even if no change event
                    // ever fires, for example after a restored layout hid this pane.
                    IsDeviceViewShow = devWin.IsVisible;
                    devWin.IsVisibleChanged += (a, b) =>
                    {
                        IsDeviceViewShow = devWin.IsVisible;
                    };
                    // Only the online and offline panes raise ViewSelectedChanged, with null
                    // sender and null args; selection changes on the operate and debug panes raise
                    // nothing.
                    devWin.IsSelectedChanged += (sender, args) =>
                    {
                        if (ViewSelectedChanged != null)
                        {
                            ViewSelectedChanged(null, null);
                        }
                    };
                }

                //配置窗口状态改变
                LayoutAnchorable configWin = FindAnchorable("offline", manger);
                // Same steps for the project editing pane: copy its visibility now, follow later
                // changes, and forward selection changes.
                if (configWin != null)
                {
                    IsConfigViewShow = configWin.IsVisible;
                    configWin.IsVisibleChanged += (sender, args) =>
                    {
                        IsConfigViewShow = configWin.IsVisible;
                    };
                    configWin.IsSelectedChanged += (sender, args) =>
                    {
                        if (ViewSelectedChanged != null)
                        {
                            ViewSelectedChanged(null, null);
                        }
                    };
                }

                //设备操作窗口状态改变
                LayoutAnchorable operateWin = FindAnchorable("operate", manger);
                // The operate pane only has its visibility followed; its selection is not
                // forwarded.
                if (operateWin != null)
                {
                    IsOperateViewShow = operateWin.IsVisible;
                    operateWin.IsVisibleChanged += (sender, args) =>
                    {
                        IsOperateViewShow = operateWin.IsVisible;
                    };
                }

                //通信日志窗口状态改变
                LayoutAnchorable debugWin = FindAnchorable("debug", manger);
                // The debug pane also only has its visibility followed.
                if (debugWin != null)
                {
                    IsDebugViewShow = debugWin.IsVisible;
                    debugWin.IsVisibleChanged += (sender, args) =>
                    {
                        IsDebugViewShow = debugWin.IsVisible;
                    };
                }
            }
        }

        /// <summary>
        /// 恢复默认布局
        /// </summary>
        public static void DefaultView()
        {
            var workbench = WorkbenchSingleton.Workbench as EasyConfigWorkbench;
            if (workbench != null)
            {
                var manger = workbench.MainDockingManager;
                // The serializer is created here but used only after the two toggles below.
                var serializer = new DockerLayoutSerializer(manger);

                // ShowDebugView toggles, so a true flag makes this call hide the debug pane and
                // set the flag to false; a pane already marked hidden is left alone.
                if (IsDebugViewShow)
                {
                    ShowDebugView();
                }

                // The operate pane gets the same treatment: it is hidden only if its flag is
                // currently true.
                if (IsOperateViewShow)
                {
                    ShowOperateView();
                }

                serializer.ResetDefault();

                // All flags are forced to true no matter what ResetDefault produced; the
                // MonitorVisibilityChanged call below then overwrites each flag from the IsVisible
                // of any pane it finds.
                IsDeviceViewShow = true;
                IsConfigViewShow = true;
                IsOperateViewShow = true;
                IsDebugViewShow = true;

                //监听布局变化
                MonitorVisibilityChanged();
            }
        }

        /// <summary>
        /// 保存布局
        /// </summary>
        public static void SaveLayout()
        {
            var workbench = WorkbenchSingleton.Workbench as EasyConfigWorkbench;
            if (workbench != null)
            {
                var manger = workbench.MainDockingManager;
                // Serialize writes to AppConfig.AppLayoutFilePath. Nothing is caught here, so a
                // write failure reaches the caller.
                if (manger != null)
                {
                    var serializer = new XmlLayoutSerializer(manger);
                    serializer.Serialize(AppConfig.AppLayoutFilePath);
                }
            }
        }

        /// <summary>
        /// 恢复布局
        /// </summary>
        public static void RecoverLayout()
        {
            var workbench = WorkbenchSingleton.Workbench as EasyConfigWorkbench;
            if (workbench != null)
            {
                var manger = workbench.MainDockingManager;
                // The layout is loaded only if the file exists; otherwise the current layout is
                // kept unchanged.
                if (manger != null && File.Exists(AppConfig.AppLayoutFilePath))
                {
                    var serializer = new XmlLayoutSerializer(manger);
                    serializer.Deserialize(AppConfig.AppLayoutFilePath);
                }
            }

            // This runs even when no workbench was found or no file was loaded, so the flags are
            // always read again from whatever layout is present.
            MonitorVisibilityChanged();
        }

        /// <summary>
        /// 设备视图显示或隐藏
        /// </summary>
        public static void ShowDeviceView(bool isShow = false)
        {
            // The isShow argument is not read; each call toggles based on IsDeviceViewShow.
            var workbench = WorkbenchSingleton.Workbench as EasyConfigWorkbench;
            if (workbench != null)
            {
                var manger = workbench.MainDockingManager;
                var devWin = FindAnchorable("online", manger);
                if (devWin != null)
                {
                    // The direction comes from the flag, not from the pane's state. If the flag is
                    // true, it becomes false, the pane is deselected and IsVisible is set false.
                    // If it is false, it becomes true and IsVisible is set true.
                    if (IsDeviceViewShow)
                    {
                        IsDeviceViewShow = false;
                        devWin.IsSelected = false;
                    }
                    else
                    {
                        IsDeviceViewShow = true;
                    }
                    // The pane's visibility is set from the flag after the branch, so the flag and
                    // the pane agree even when the pane was out of step before the call.
                    devWin.IsVisible = IsDeviceViewShow;
                }
            }
        }

        /// <summary>
        /// 激活设备窗口
        /// </summary>
        public static void ActiveDeviceView()
        {
            // The selection is queued to the main window through ThreadTransform.BeginInvoke, and
            // the workbench and pane are looked up when the queued action runs.
            ThreadTransform.BeginInvoke(WorkbenchSingleton.MainWindow, () =>
            {
                var workbench = WorkbenchSingleton.Workbench as EasyConfigWorkbench;
                if (workbench != null)
                {
                    var manger = workbench.MainDockingManager;
                    var devWin = FindAnchorable("online", manger);
                    if (devWin != null)
                    {
                        // Setting IsSelected raises IsSelectedChanged, and through the handler
                        // from MonitorVisibilityChanged that raises ViewSelectedChanged.
                        devWin.IsSelected = true;
                    }
                }
            }, true);
        }

        /// <summary>
        /// 配置视图显示或隐藏
        /// </summary>
        public static void ShowConfigView(bool isShow = false)
        {
            // This works like ShowDeviceView but on the "offline" pane. The isShow argument is
            // ignored here as well.
            var workbench = WorkbenchSingleton.Workbench as EasyConfigWorkbench;
            if (workbench != null)
            {
                DockingManager manger = workbench.MainDockingManager;
                LayoutAnchorable configWin = FindAnchorable("offline", manger);
                if (configWin != null)
                {
                    // When the pane is hidden it is deselected first, then IsVisible is set from
                    // the new flag value.
                    if (IsConfigViewShow)
                    {
                        IsConfigViewShow = false;
                        configWin.IsSelected = false;
                    }
                    else
                    {
                        IsConfigViewShow = true;
                    }
                    configWin.IsVisible = IsConfigViewShow;
                }
            }
        }

        /// <summary>
        /// 激活配置窗口
        /// </summary>
        public static void ActiveConfigView()
        {
            // Queued the same way as ActiveDeviceView; the pane lookup happens on the main
            // window's thread.
            ThreadTransform.BeginInvoke(WorkbenchSingleton.MainWindow, () =>
            {
                var workbench = WorkbenchSingleton.Workbench as EasyConfigWorkbench;
                if (workbench != null)
                {
                    var manger = workbench.MainDockingManager;
                    var configWin = FindAnchorable("offline", manger);
                    if (configWin != null)
                    {
                        configWin.IsSelected = true;
                    }
                }
            }, true);
        }

        /// <summary>
        /// 通信日志视图显示或隐藏
        /// </summary>
        public static void ShowDebugView(bool isShow = false)
        {
            // The debug and operate toggles call Hide and Show instead of setting IsVisible.
            var workbench = WorkbenchSingleton.Workbench as EasyConfigWorkbench;
            if (workbench != null)
            {
                var manger = workbench.MainDockingManager;
                var debugWin = FindAnchorable("debug", manger);
                if (debugWin != null)
                {
                    // In AvalonDock, Hide moves the anchorable into Layout.Hidden, which is the
                    // first place FindAnchorable searches, so later toggles still find it.
                    if (IsDebugViewShow)
                    {
                        IsDebugViewShow = false;
                        debugWin.Hide();
                    }
                    else
                    {
                        IsDebugViewShow = true;
                        debugWin.Show();

                    }
                }
            }
        }

        /// <summary>
        /// 激活通信日志窗口
        /// </summary>
        public static void ActiveDebugView()
        {
            // Queued through ThreadTransform.BeginInvoke like the other Active methods; it only
            // sets IsSelected on the debug pane.
            ThreadTransform.BeginInvoke(WorkbenchSingleton.MainWindow, () =>
            {
                var workbench = WorkbenchSingleton.Workbench as EasyConfigWorkbench;
                if (workbench != null)
                {
                    var manger = workbench.MainDockingManager;
                    var debugWin = FindAnchorable("debug", manger);
                    if (debugWin != null)
                    {
                        debugWin.IsSelected = true;
                    }
                }
            }, true);
        }

        /// <summary>
        /// 设备操作视图显示或隐藏
        /// </summary>
        public static void ShowOperateView(bool isShow = false)
        {
            // Toggles the operate pane with Hide and Show, using the same flag logic as
            // ShowDebugView.
            var workbench = WorkbenchSingleton.Workbench as EasyConfigWorkbench;
            if (workbench != null)
            {
                var manger = workbench.MainDockingManager;
                var operateWin = FindAnchorable("operate", manger);
                if (operateWin != null)
                {
                    if (IsOperateViewShow)
                    {
                        IsOperateViewShow = false;
                        operateWin.Hide();
                    }
                    else
                    {
                        IsOperateViewShow = true;
                        operateWin.Show();
                    }
                }
            }
        }

        /// <summary>
        /// 激活设备操作窗口
        /// </summary>
        public static void ActiveOperateView()
        {
            // Queued selection of the operate pane, looked up by its ContentId "operate" when the
            // action runs.
            ThreadTransform.BeginInvoke(WorkbenchSingleton.MainWindow, () =>
            {
                var workbench = WorkbenchSingleton.Workbench as EasyConfigWorkbench;
                if (workbench != null)
                {
                    var manger = workbench.MainDockingManager;
                    var operateWin = FindAnchorable("operate", manger);
                    if (operateWin != null)
                    {
                        operateWin.IsSelected = true;
                    }
                }
            }, true);
        }

        /// <summary>
        /// 获得当前节点的Uri
        /// </summary>
        public static Uri GetCurrentSelectedNode()
        {
            // The online pane is checked first, so if both panes are visible and selected, the
            // online service's node Uri is returned.
            var workbench = WorkbenchSingleton.Workbench as EasyConfigWorkbench;
            if (workbench != null)
            {
                var manger = workbench.MainDockingManager;
                var devWin = FindAnchorable("online", manger);
                var configWin = FindAnchorable("offline", manger);

                // A pane counts only if it exists, is visible and is selected; a hidden pane that
                // still has IsSelected set is skipped.
                if (devWin != null && devWin.IsVisible && devWin.IsSelected)
                {
                    return OnlineConfigService.GetCurrentNodeUri();
                }

                if (configWin != null && configWin.IsVisible && configWin.IsSelected)
                {
                    return OfflineConfigService.GetCurrentNodeUri();
                }
            }
            // Returned when there is no workbench or neither pane meets all three conditions.
            return null;
        }

        /// <summary>
        /// 获得设备操作窗口当前节点的Uri
        /// </summary>
        public static Uri GetOnlineCurrentSelectedNode()
        {
            var workbench = WorkbenchSingleton.Workbench as EasyConfigWorkbench;
            if (workbench != null)
            {
                var manger = workbench.MainDockingManager;
                var devWin = FindAnchorable("online", manger);
                // Unlike GetCurrentSelectedNode, this does not check IsVisible; selection alone is
                // enough.
                if (devWin != null && devWin.IsSelected)
                {
                    return OnlineConfigService.GetCurrentNodeUri();
                }
            }
            return null;
        }

        /// <summary>
        /// 判断设备视图是不是选中窗口
        /// </summary>
        public static bool GetDeviceViewSelected()
        {
            var workbench = WorkbenchSingleton.Workbench as EasyConfigWorkbench;
            if (workbench != null)
            {
                var manger = workbench.MainDockingManager;
                var devWin = FindAnchorable("online", manger);
                // A missing pane yields false, and so does a missing workbench below.
                return devWin != null && devWin.IsSelected;
            }
            return false;
        }

        /// <summary>
        /// 获得项目编辑窗口当前节点的Uri
        /// </summary>
        public static Uri GetOfflineCurrentSelectedNode()
        {
            var workbench = WorkbenchSingleton.Workbench as EasyConfigWorkbench;
            if (workbench != null)
            {
                var manger = workbench.MainDockingManager;
                var configWin = FindAnchorable("offline", manger);

                // Like the online check, this needs only IsSelected and not IsVisible.
                if (configWin != null && configWin.IsSelected)
                {
                    return OfflineConfigService.GetCurrentNodeUri();
                }
            }

            return null;
        }

        /// <summary>
        /// 判断是不是激活配置视图
        /// </summary>
        public static bool GetConfigViewSelected()
        {
            var workbench = WorkbenchSingleton.Workbench as EasyConfigWorkbench;
            if (workbench != null)
            {
                var manger = workbench.MainDockingManager;
                var configWin = FindAnchorable("offline", manger);
                // Returns true only when the "offline" pane exists and has IsSelected set.
                return configWin != null && configWin.IsSelected;
            }

            return false;
        }

        /// <summary>
        /// 激活主界面显示的项目或设备
        /// </summary>
        public static void ActivedTab(Uri tabUri)
        {
            // tabUri must not be null. Host kinds other than OnlineDevice and ConfigFile are ignored.
            if (tabUri.HostKind == Uri.UriHostKind.OnlineDevice)
            {
                // Any host kind other than OnlineDevice or ConfigFile falls through both branches,
                // so nothing is activated.
                ActiveDeviceView();
                OnlineConfigService.ActivedNode(tabUri);
            }
            else if (tabUri.HostKind == Uri.UriHostKind.ConfigFile)
            {
                // A configuration file Uri selects the project editing pane and passes the Uri to
                // OfflineConfigService.ActivedNode.
                ActiveConfigView();
                OfflineConfigService.ActivedNode(tabUri);
            }
        }

        /// <summary>
        /// 查找指定ContentId的锚定窗口
        /// </summary>
        private static LayoutAnchorable FindAnchorable(string contentId, DockingManager manger)
        {
            // The search order is: hidden panes, floating windows, the left, top, right and bottom
            // auto-hide sides, then the root panel. The first match wins, so a duplicated
            // ContentId resolves to the earliest place in this order. Null is returned if nothing
            // matches.
            foreach (var hiddenElement in manger.Layout.Hidden)
            {
                if (hiddenElement != null && hiddenElement.ContentId == contentId)
                {
                    return hiddenElement;
                }
            }

            foreach (var floatingWindow in manger.Layout.FloatingWindows)
            {
                // Only anchorable floating windows are searched; document floating windows fail
                // this cast and are skipped.
                var tmpFloatWin = floatingWindow as LayoutAnchorableFloatingWindow;
                if (tmpFloatWin != null)
                {
                    var result = FindAnchorableInGroup(contentId, tmpFloatWin.RootPanel);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }

            // Each side is checked in turn, and the first non-null result is returned at once.
            LayoutAnchorable anchorable = FindAnchorableInSide(contentId, manger.Layout.LeftSide);
            if (anchorable != null)
            {
                return anchorable;
            }

            anchorable = FindAnchorableInSide(contentId, manger.Layout.TopSide);
            if (anchorable != null)
            {
                return anchorable;
            }

            anchorable = FindAnchorableInSide(contentId, manger.Layout.RightSide);
            if (anchorable != null)
            {
                return anchorable;
            }

            anchorable = FindAnchorableInSide(contentId, manger.Layout.BottomSide);
            if (anchorable != null)
            {
                return anchorable;
            }

            // The root panel is searched last, and its result, which may be null, becomes the
            // result of the whole lookup.
            return FindAnchorableInRootPanel(contentId, manger.Layout.RootPanel);
        }

        /// <summary>
        /// 在根节点搜索
        /// </summary>
        private static LayoutAnchorable FindAnchorableInRootPanel(string contentId, LayoutPanel rootpanel)
        {
            // The search goes only to a fixed depth. It checks panes directly under the root,
            // panes inside a group directly under the root, and within a LayoutPanel directly
            // under the root, its pane groups, panes and document pane groups. Anything nested
            // deeper is not reached.
            foreach (var rootpanelChild in rootpanel.Children)
            {
                // An anchorable pane placed directly in the root panel.
                if (rootpanelChild is LayoutAnchorablePane)
                {
                    var layoutAnchorablePane = rootpanelChild as LayoutAnchorablePane;
                    foreach (var layoutAnchorable in layoutAnchorablePane.Children)
                    {
                        if (layoutAnchorable.ContentId == contentId)
                        {
                            return layoutAnchorable;
                        }
                    }
                }
                else if (rootpanelChild is LayoutAnchorablePaneGroup)
                {
                    // A pane group directly under the root. Only its LayoutAnchorablePane children
                    // are checked, and nested groups are not searched.
                    var layoutAnchorablePaneGroup = rootpanelChild as LayoutAnchorablePaneGroup;
                    foreach (var layoutAnchorablePane in layoutAnchorablePaneGroup.Children)
                    {
                        if (layoutAnchorablePane is LayoutAnchorablePane)
                        {
                            var anchorablePane = layoutAnchorablePane as LayoutAnchorablePane;
                            foreach (var layoutAnchorable in anchorablePane.Children)
                            {
                                if (layoutAnchorable.ContentId == contentId)
                                {
                                    return layoutAnchorable;
                                }
                            }
                        }
                    }
                }
                else if (rootpanelChild is LayoutPanel)
                {
                    // A nested LayoutPanel. Only its direct children are checked, and each kind of
                    // child is handled in its own branch.
                    var panel = rootpanelChild as LayoutPanel;
                    foreach (var panelChild in panel.Children)
                    {
                        if (panelChild is LayoutAnchorablePaneGroup)
                        {
                            var paneGroup = panelChild as LayoutAnchorablePaneGroup;
                            foreach (var anchorablePane in paneGroup.Children)
                            {
                                if (anchorablePane is LayoutAnchorablePane)
                                {
                                    var layoutAnchorablePane = anchorablePane as LayoutAnchorablePane;
                                    foreach (var layoutAnchorable in layoutAnchorablePane.Children)
                                    {
                                        if (layoutAnchorable.ContentId == contentId)
                                        {
                                            return layoutAnchorable;
                                        }
                                    }
                                }
                            }
                        }
                        else if (panelChild is LayoutAnchorablePane)
                        {
                            var anchorablePane = panelChild as LayoutAnchorablePane;
                            foreach (var anchorable in anchorablePane.Children)
                            {
                                if (anchorable.ContentId == contentId)
                                {
                                    return anchorable;
                                }
                            }
                        }
                        else if (panelChild is LayoutDocumentPaneGroup)
                        {
                            // An anchorable docked into the document area sits in a
                            // LayoutDocumentPane next to ordinary documents.
                            var layoutDocumentPaneGroup = panelChild as LayoutDocumentPaneGroup;
                            foreach (var layoutDocumentPane in layoutDocumentPaneGroup.Children)
                            {
                                if (layoutDocumentPane is LayoutDocumentPane)
                                {
                                    var documentPane = layoutDocumentPane as LayoutDocumentPane;
                                    foreach (var layoutContent in documentPane.Children)
                                    {
                                        // Entries that are LayoutDocument rather than
                                        // LayoutAnchorable become null here and are skipped.
                                        var layoutAnchorable = layoutContent as LayoutAnchorable;
                                        if (layoutAnchorable != null && layoutAnchorable.ContentId == contentId)
                                        {
                                            return layoutAnchorable;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached when no checked pane holds a matching ContentId.
            return null;
        }

        /// <summary>
        /// 在边缘搜索
        /// </summary>
        private static LayoutAnchorable FindAnchorableInSide(string contentId, LayoutAnchorSide side)
        {
            // The children of a side are anchor groups, and the anchorables inside them are the
            // panes shown as auto-hidden tabs on that edge. Null groups and null entries are
            // skipped.
            foreach (var child in side.Children)
            {
                if (child != null)
                {
                    foreach (var child1 in child.Children)
                    {
                        if (child1 != null && child1.ContentId == contentId)
                        {
                            return child1;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 在不同面搜索
        /// </summary>
        private static LayoutAnchorable FindAnchorableInGroup(string contentId, LayoutAnchorablePaneGroup group)
        {
            // The search is depth-first, in child order, so the first match in a nested group is
            // found before any later sibling pane is checked.
            foreach (var child in group.Children)
            {
                // A child is either a LayoutAnchorablePane or a nested LayoutAnchorablePaneGroup,
                // which is searched recursively.
                var nestedGroup = child as LayoutAnchorablePaneGroup;
                if (nestedGroup != null)
                {
                    var nestedResult = FindAnchorableInGroup(contentId, nestedGroup);
                    if (nestedResult != null)
                    {
                        return nestedResult;
                    }
                    continue;
                }
                // Any child that is not a group is treated as a LayoutAnchorablePane.
                var pane = child as LayoutAnchorablePane;
                foreach (var child1 in pane.Children)
                {
                    if (child1.ContentId == contentId)
                    {
                        return child1;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 监测配置窗口事件
        /// </summary>
        private static void MonitorEvent()
        {
            //From offline
            OfflineConfigService.CreateCompleted += CreateConfigCompleted;
            // Both file opening and project opening lead to the same handler, which selects the
            // project editing pane.
            OfflineConfigService.OpenCompleted += OpenConfigCompleted;
            OfflineConfigService.SaveAsCompleted += SaveAsConfigCompleted;

            //From project
            OfflineConfigService.CreateProjectCompleted += CreateConfigCompleted;
            // Project creation and opening reuse the file handlers, so both also select the
            // project editing pane.
            OfflineConfigService.OpenProjectCompleted += OpenConfigCompleted;

            //From online
            OnlineConfigService.ConnectCompleted += ConnectCompleted;
        }

        /// <summary>
        /// 项目或设备新建完成时执行
        /// </summary>
        private static void CreateConfigCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs args)
        {
            // A failed or cancelled operation leaves the current pane selection unchanged.
            if (args.Error == null && !args.Cancelled)
            {
                ActiveConfigView();
            }
        }

        /// <summary>
        /// 项目或设备打开完成时执行
        /// </summary>
        private static void OpenConfigCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs args)
        {
            // Only a successful, uncancelled open selects the project editing pane.
            if (args.Error == null && !args.Cancelled)
            {
                ActiveConfigView();
            }
        }

        /// <summary>
        /// 项目另存为完成时执行
        /// </summary>
        private static void SaveAsConfigCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs args)
        {
            // Only a successful, uncancelled save-as selects the project editing pane.
            if (args.Error == null && !args.Cancelled)
            {
                ActiveConfigView();
            }
        }

        /// <summary>
        /// 连接完成时执行
        /// </summary>
        private static void ConnectCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs args)
        {
            // A failed or cancelled connection does not select the device pane.
            if (args.Error == null && !args.Cancelled)
            {
                ActiveDeviceView();
            }
        }
    }
}
