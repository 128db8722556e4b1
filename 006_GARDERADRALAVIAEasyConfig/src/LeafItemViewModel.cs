/*
 * Builds the right-click menu for a leaf node in the device tree from the group's type and from
 * where the group lives. Items are created from a menu path chosen by group type and then styled.
 * The menu is then filled by host kind: online groups get the first item, and offline
 * parameter-configuration groups get the first item plus the second when the support package lists
 * a copy function for the group.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using GARDERA.ZENRIREX.Framework;
    using GARDERA.ZENRIREX.Framework.Presentation;

    /// <summary>
    /// 树叶节点类型
    /// </summary>
    public class LeafItemViewModel : TreeItemViewModel
    {
        /// <summary>
        /// 树叶节点初始化
        /// </summary>
        /// <param name="node">节点对象</param>
        /// <param name="level">节点层级</param>
        /// <param name="type">节点类型</param>
        public LeafItemViewModel(TreeNode node, int level, string type = "")
            : base(node, level, type)
        {
        }

        /// <summary>
        /// 创建节点右键菜单
        /// </summary>
        public override void CreateContextMenu(IDeviceFunctionGroup group)
        {
            // A null group returns before anything changes, so the node keeps whatever menu it
            // had.
            if (group == null) return;
            string rootPath = string.Empty;

            //数据模型，数据采集，参数配置三个节点右键功能相同
            if (group is ParamConfigGroup)
            {
                rootPath = "/WorkSpace/AllContextMenu";
            }
            //实时数据节点右键功能比上述节点右键功能少一个撤销操作
            else if (group is RealtimeDataGroup)
            {
                rootPath = "/WorkSpace/RealtimeDataNode";
            }

            var menuItems = MenuService.CreateMenuItems((EasyConfigWorkbench)ZENRIREX.Framework.Presentation.WorkbenchSingleton.Workbench, this, rootPath, null, true);
            foreach (var oitem in menuItems)
            {
                MenuItem menuItem = oitem as MenuItem;
                if (menuItem != null)
                {
                    // Both the item and its child containers get MenuItemStyle, so submenu entries
                    // are styled too.
                    menuItem.Style = ZENRIREX.Framework.Presentation.WorkbenchSingleton.MainWindow.Resources["MenuItemStyle"] as Style;
                    menuItem.ItemContainerStyle = ZENRIREX.Framework.Presentation.WorkbenchSingleton.MainWindow.Resources["MenuItemStyle"] as Style;
                }
            }

            //HTTP类型不允许操作
            if (group.Uri.HostKind == Uri.UriHostKind.OnlineDevice)
            {
                this.ShortCutMenu = new ContextMenu();
                this.ShortCutMenu.Items.Add(menuItems[0]);
            }
            //离线组
            else if (group.Uri.HostKind == Uri.UriHostKind.ConfigFile)
            {
                // An offline group that is not for parameter configuration keeps its earlier menu.
                if (group is ParamConfigGroup)
                {
                    this.ShortCutMenu = new ContextMenu();
                    this.ShortCutMenu.Items.Add(menuItems[0]);

                    //支持组添加扩展菜单
                    var businessService = BusinessInstanceCreator.Instance<IDeviceSupportPackageBusiness>();
                    if (businessService != null)
                    {
                        // The group's URI is mapped back to its opened config file to get the
                        // device model's support package id, which the query below needs.
                        OpenedConfigFile configFile = OfflineConfigService.GetConfigFileByUri(group.Uri);
                        if (configFile != null)
                        {
                            //获取组支持的扩展功能
                            IList<string> supportedFunctions
                                = businessService.QueryGroupAttachedFunctions(configFile.OfflineDevice.ModelInfo.SupportPackageId, group.Uri);
                            foreach (var function in supportedFunctions)
                            {
                                // Function names are compared after lowercasing, so "Copy" and
                                // "COPY" both add the second item.
                                if (function.ToLowerInvariant() == "copy")
                                {
                                    this.ShortCutMenu.Items.Add(menuItems[1]);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
