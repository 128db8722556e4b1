/*
 * Handles a double-click on a navigation tree node. A node with children only toggles its
 * expansion. A leaf node is navigated to, and the view that then shows its Uri is attached as a
 * tab to its owner. The owner is the offline config file for config-file nodes and the connected
 * device for all others. Project nodes and config-file nodes whose file isn't open are ignored.
 * The tab cap of 100 is checked before any navigation happens.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GARDERA.ZENRIREX.Framework.Presentation;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    ///     双击树项目后响应的操作
    /// </summary>
    public class DoubleClickItemCommand : ICommand
    {
        #region ICommand Members

        public void Execute(object parameter)
        {
            // Parameters that aren't a TreeItemViewModel, including null, are silently ignored.
            var item = parameter as TreeItemViewModel;
            if (item == null)
            {
                return;
            }

            if (item.Children.Count <= 0)
            {
                // Project and folder nodes are not openable items.
                if (item.NodeId.HostKind == Uri.UriHostKind.Project)
                {
                    return;
                }

                // Config file nodes are offline files; a node whose file is not open is ignored.
                if (item.NodeId.HostKind == Uri.UriHostKind.ConfigFile)
                {
                    if (OfflineConfigService.GetConfigFileByUri(item.NodeId) == null)
                    {
                        return;
                    }
                }

                // The cap is checked before NavigateTo, so once 100 tabs are open, nothing is
                // navigated and no tab is added. The same literal 100 is formatted into the
                // message.
                if (TabMangerService.TabCount >= 100)
                {
                    PromptService.ShowMessageBox(Properties.Resources.Prompt_Info,
                                                 string.Format(Properties.Resources.Prompt_TabExceed, 100),
                                                 MessageBoxButton.OK, MessageImage.Information);
                    return;
                }

                // The view search below runs after navigation, so it sees the views that exist
                // once NavigateTo has returned. If no view's UriForView equals the node id, no tab
                // is attached.
                TreeNavigationService.NavigateTo(item.NodeId);
                if (item.NodeId.HostKind == Uri.UriHostKind.ConfigFile)
                {
                    OpenedConfigFile file = OfflineConfigService.GetConfigFileByUri(item.NodeId);
                    var window = WorkbenchSingleton.Workbench as EasyConfigWorkbench;
                    IViewContent viewContent = null;
                    if (window != null)
                    {
                        foreach (IViewContent content in window.ViewContents)
                        {
                            // Each workbench view is cast to AbstractViewContent to read its Uri.
                            // A view of another type would make this cast throw.
                            Uri uri = ((AbstractViewContent) content).UriForView;
                            if (uri != item.NodeId)
                            {
                                continue;
                            }

                            viewContent = content;
                            break;
                        }
                    }
                    if (viewContent != null)
                    {
                        file.AddFileTab(viewContent);
                    }
                }
                else
                {
                    // Non-config-file leaves are treated as online device nodes, and the matching
                    // view goes to that device's tabs.
                    ConnectedDevice device = OnlineConfigService.GetConnectedDeviceByUri(item.NodeId);
                    var window = WorkbenchSingleton.Workbench as EasyConfigWorkbench;
                    IViewContent viewContent = null;
                    if (window != null)
                    {
                        foreach (IViewContent content in window.ViewContents)
                        {
                            Uri uri = ((AbstractViewContent)content).UriForView;
                            if (uri != item.NodeId)
                            {
                                continue;
                            }

                            viewContent = content;
                            break;
                        }
                    }
                    if (viewContent != null)
                    {
                        device.AddFileTab(viewContent);
                    }
                }
            }
            else
            {
                item.IsExpanded = !item.IsExpanded;
            }
        }

        /// <summary>
        /// The command is always enabled, and CanExecuteChanged is never raised.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        #endregion
    }
}
