/*
 * Builds the right-click menu for a branch node in the device tree by choosing a menu path from
 * the group's type and styling the items created from it. Only parameter-configuration and
 * real-time-data groups get items, and any other group leaves the node with an empty menu.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    #region using

    using System.Windows;
    using System.Windows.Controls;
    using GARDERA.ZENRIREX.Framework;
    using GARDERA.ZENRIREX.Framework.Presentation;

    #endregion

    /// <summary>
    /// 树分支节点
    /// </summary>
    public class BranchItemViewModel : TreeItemViewModel
    {
        /// <summary>
        /// 树分支节点构造函数
        /// </summary>
        /// <param name="node">节点对象</param>
        /// <param name="level">节点层级</param>
        /// <param name="type">节点类型</param>
        public BranchItemViewModel(TreeNode node, int level, string type = "")
            : base(node, level, type)
        {
        }

        /// <summary>
        /// 创建节点快捷菜单
        /// </summary>
        public override void CreateContextMenu(IDeviceFunctionGroup group)
        {
            // The menu is replaced before the group check, so for an unsupported group the node
            // ends up with an empty menu rather than an older one.
            this.ShortCutMenu = new ContextMenu();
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
            else
            {
                return;
            }

            var menuItems = MenuService.CreateMenuItems((EasyConfigWorkbench)ZENRIREX.Framework.Presentation.WorkbenchSingleton.Workbench, this, rootPath, null, true);
            // Only the top-level items get the shared MenuItemStyle, and their sub-items keep the
            // default style.
            foreach (var oitem in menuItems)
            {
                MenuItem menuItem = oitem as MenuItem;
                if (menuItem != null)
                {
                    menuItem.Style = ZENRIREX.Framework.Presentation.WorkbenchSingleton.MainWindow.Resources["MenuItemStyle"] as Style;
                }
            }
            // Just the first item created from the path is shown on a branch node.
            this.ShortCutMenu.Items.Add(menuItems[0]);
        }
    }
}
