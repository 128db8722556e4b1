/*
 * Rebuilds the docking window layout to a fixed default while keeping the open documents.
 * ResetDefault places the work between the base serializer's start and end deserialization calls,
 * builds a fresh tree, lets the base fix it up and then installs it on the docking manager. While
 * the tree is built, the existing document group is looked up in the current layout, cleared of
 * anchorable panes docked inside it, given the documents from floating document windows, and moved
 * into the new tree. Failures are shown to the user and logged instead of being thrown.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    #region using

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using GARDERA.ZENRIREX.Framework;
    using Xceed.Wpf.AvalonDock;
    using Xceed.Wpf.AvalonDock.Controls;
    using Xceed.Wpf.AvalonDock.Layout;
    using Xceed.Wpf.AvalonDock.Layout.Serialization;
    #endregion

    /// <summary>
    /// 布局序列化
    /// </summary>
    internal class DockerLayoutSerializer : XmlLayoutSerializer
    {
        #region construction

        /// <summary>
        /// 构造并初始化默认布局序列化对象
        /// </summary>
        /// <param name="manager">容器管理器</param>
        public DockerLayoutSerializer(DockingManager manager)
            : base(manager)
        {

        }

        /// <summary>
        /// 重置布局
        /// </summary>
        public void ResetDefault()
        {
            try
            {
                // The base start call must come before building and assigning the layout, and the
                // matching end call sits in finally so it runs even when building throws.
                base.StartDeserialization();
                // This is built before Manager.Layout is replaced, so GetDocumentGroup still reads
                // the current layout and can carry its document group over.
                LayoutRoot layoutRoot = CreatDefaultLayout();
                this.FixupLayout(layoutRoot);
                this.Manager.Layout = layoutRoot;
            }
            catch (Exception exception)
            {
                // If anything throws before the assignment above, the manager keeps its previous
                // layout object. The user sees a warning with the message, and only the stack
                // trace is logged.
                PromptService.ShowExceptionMessageBox(DRALAVIA.EasyConfig.Properties.Resources.Prompt_Warn, exception.Message, MessageBoxButton.OK, MessageImage.Warn);
                GARDERA.ZENRIREX.Framework.LoggingService.Warn(exception.StackTrace);
            }
            finally
            {
                base.EndDeserialization();
            }
        }

        /// <summary>
        /// 构建一个缺省的布局
        /// </summary>
        /// <returns>缺省布局</returns>
        private LayoutRoot CreatDefaultLayout()
        {
            // The default tree is a horizontal root panel with a 200-wide navigation group on the
            // left (minimum 160) and, on the right, a vertical panel with the document area above
            // a 240-high group of tool panes.
            LayoutRoot layoutRoot = new LayoutRoot();
            LayoutPanel mainPanel = new LayoutPanel();
            layoutRoot.RootPanel = mainPanel;
            LayoutAnchorablePaneGroup firstGroup = new LayoutAnchorablePaneGroup()
            {
                DockWidth = new GridLength(200),
                DockMinWidth = 160,
            };
            mainPanel.Children.Add(firstGroup);
            LayoutAnchorablePane navigateContainer = new LayoutAnchorablePane()
            {
                Name = "NavigateContainer",
            };
            firstGroup.Children.Add(navigateContainer);
            // The online and offline views cannot be closed, floated, hidden or auto-hidden, so
            // the navigation pane keeps both; offline is the tab selected first.
            LayoutAnchorable onlineView = new LayoutAnchorable() //在线视图
            {
                ContentId = "online",
                Title = DRALAVIA.EasyConfig.Properties.Resources.Docker_Online,
                AutoHideWidth = 240,
                CanClose = false,
                CanFloat = false,
                CanHide = false,
                CanAutoHide = false,
            };
            navigateContainer.Children.Add(onlineView);
            LayoutAnchorable offlineView = new LayoutAnchorable()//离线视图
            {
                ContentId = "offline",
                Title = DRALAVIA.EasyConfig.Properties.Resources.Docker_Offline,
                AutoHideWidth = 240,
                CanClose = false,
                CanFloat = false,
                CanHide = false,
                CanAutoHide = false,
                IsSelected = true,
            };
            navigateContainer.Children.Add(offlineView);
            LayoutPanel panel = new LayoutPanel()
            {
                Orientation = Orientation.Vertical,
            };
            mainPanel.Children.Add(panel);
            // The document group from the current layout is reused so open documents survive the
            // reset, and a new group with one empty pane is made only when none is found.
            LayoutDocumentPaneGroup dockGroup = GetDocumentGroup();
            if (dockGroup == null)
            {
                dockGroup = new LayoutDocumentPaneGroup()
                {
                    Orientation = Orientation.Horizontal,
                };
                LayoutDocumentPane documentPane = new LayoutDocumentPane();
                dockGroup.Children.Add(documentPane);
            }
            // Anchorables that were docked among documents are removed here and are not added
            // anywhere else in the default tree.
            this.RemoveAnchorableWindow(dockGroup);
            this.AddFloatingDocument(dockGroup);
            panel.Children.Add(dockGroup);
            LayoutAnchorablePaneGroup dockContainer = new LayoutAnchorablePaneGroup()
            {
                DockHeight = new GridLength(240),
            };
            panel.Children.Add(dockContainer);
            LayoutAnchorablePane operateContainer = new LayoutAnchorablePane()
            {
                Name = "OperateContainer",
            };
            dockContainer.Children.Add(operateContainer);
            // Unlike the navigation views, the operate and debug panes may be closed, floated,
            // hidden and auto-hidden; operate is selected first.
            LayoutAnchorable operatebar = new LayoutAnchorable()  //操作面板
            {
                ContentId = "operate",
                Title = DRALAVIA.EasyConfig.Properties.Resources.Docker_Operate,
                AutoHideHeight = 200,
                CanClose = true,
                CanFloat = true,
                CanHide = true,
                CanAutoHide = true,
                IsSelected = true,
            };
            operateContainer.Children.Add(operatebar);
            LayoutAnchorable debugbar = new LayoutAnchorable() //调试信息
            {
                ContentId = "debug",
                Title = DRALAVIA.EasyConfig.Properties.Resources.Docker_Debug,
                AutoHideHeight = 200,
                CanClose = true,
                CanFloat = true,
                CanHide = true,
                CanAutoHide = true,
            };
            operateContainer.Children.Add(debugbar);
            return layoutRoot;
        }

        /// <summary>
        /// 获取默认的布局文档组
        /// </summary>
        /// <returns>返回默认的伸缩文档组</returns>
        private LayoutDocumentPaneGroup GetDocumentGroup()
        {
            // Only the first LayoutPanel child decides the result: its search result is returned
            // even when it is null, and later children are not checked.
            foreach (ILayoutElement element in this.Manager.Layout.Children)
            {
                if (element is LayoutPanel)
                {
                    LayoutPanel panel = element as LayoutPanel;
                    return FindGroupLayoutPanel(panel);
                }
                else if (element is LayoutDocumentPaneGroup)
                {
                    return (LayoutDocumentPaneGroup)element;
                }
            }
            return null;
        }

        /// <summary>
        /// 寻找文档组嵌套的文档组
        /// </summary>
        /// <param name="panel">文档组</param>
        /// <returns>返回嵌套的文档组</returns>
        private LayoutDocumentPaneGroup FindGroupLayoutPanel(LayoutPanel panel)
        {
            // This is a depth-first search; a nested panel without a document group is passed over
            // and later siblings are checked.
            foreach (ILayoutPanelElement element in panel.Children)
            {
                if (element is LayoutDocumentPaneGroup)
                {
                    return (LayoutDocumentPaneGroup)element;
                }
                else if (element is LayoutPanel)
                {
                    LayoutPanel nextPanel = element as LayoutPanel;
                    LayoutDocumentPaneGroup found = FindGroupLayoutPanel(nextPanel);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 删除伸缩窗口
        /// </summary>
        /// <param name="documentGroup">文档组</param>
        private void RemoveAnchorableWindow(LayoutDocumentPaneGroup documentGroup)
        {
            // Recurses through nested groups so that every plain document pane at any depth is
            // cleaned.
            foreach (ILayoutDocumentPane documentPane in documentGroup.Children)
            {
                if (documentPane is LayoutDocumentPaneGroup)
                {
                    this.RemoveAnchorableWindow((LayoutDocumentPaneGroup)documentPane);
                }
                else if (documentPane is LayoutDocumentPane)
                {
                    this.RemoveAnchorableWindow((LayoutDocumentPane)documentPane);
                }
            }
        }

        /// <summary>
        /// 删除伸缩窗口
        /// </summary>
        /// <param name="documentPane">文档窗格</param>
        private void RemoveAnchorableWindow(LayoutDocumentPane documentPane)
        {
            int index = 0;
            // The index only moves forward when nothing is removed, because RemoveAt shifts the
            // next child into the same slot. For children [anchorable, anchorable, document],
            // index 0 removes twice, then the document sits at 0, index becomes 1 and the loop
            // ends.
            while (index < documentPane.Children.Count)
            {
                if (documentPane.Children[index] is LayoutAnchorable)
                {
                    documentPane.Children.RemoveAt(index);
                }
                else
                {
                    index++;
                }
            }
        }

        /// <summary>
        /// 添加浮动文档到默认布局
        /// </summary>
        /// <param name="documentGroup">默认布局中的文档可视区</param>
        private void AddFloatingDocument(LayoutDocumentPaneGroup documentGroup)
        {
            // The loop runs over a copied list, so it works on a fixed set of windows even if
            // moving documents changes the manager's floating window collection.
            List<LayoutFloatingWindowControl> floatingWindows = new List<LayoutFloatingWindowControl>(this.Manager.FloatingWindows);
            for (int i = 0; i < floatingWindows.Count; i++)
            {
                // Anchorable floating windows are skipped, and only document floating windows are
                // handled.
                LayoutDocumentFloatingWindowControl floatingWindow = floatingWindows[i] as LayoutDocumentFloatingWindowControl;
                if (floatingWindow != null)
                {
                    LayoutDocumentFloatingWindow floatingDocument = (LayoutDocumentFloatingWindow)floatingWindow.Model;
                    AvalonDocumentWindow document = (AvalonDocumentWindow)floatingDocument.RootDocument;
                    if (document != null)
                    {
                        LayoutDocumentPane documentPane = null;
                        // The first plain pane found in the group, at any depth, is used.
                        foreach (LayoutDocumentPane element in documentGroup.Descendents().OfType<LayoutDocumentPane>())
                        {
                            documentPane = element;
                            break;
                        }
                        // If the group has no plain pane, the floating document stays where it is.
                        if (documentPane != null)
                        {
                            documentPane.Children.Add(document);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
