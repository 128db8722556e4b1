/*
 * Code-behind for the offline tree view. It hands the view to the offline configuration service
 * and stops the tree's context menu on nodes that have none.
 */
using System.Windows.Controls;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// OfflineView.xaml 的交互逻辑
    /// </summary>
    public partial class OfflineView
    {
        public OfflineView()
        {
            InitializeComponent();
            // InitializeComponent must run first so the named OfflineTree control exists before
            // the service receives the wrapping tree.
            OfflineConfigService.Initialize(new OfflineTree(this));    
        }
       
        /// <summary>
        /// 返回鼠标右键所选结点
        /// </summary>
        /// <returns></returns>
        public TreeItemViewModel GetCurentSelectedNode()
        {
            // Returns null when nothing is selected. A selected item that is not a
            // TreeItemViewModel makes the cast throw.
            return (TreeItemViewModel)this.OfflineTree.SelectedItem;
        }

        /// <summary>
        /// 树没有右键菜单时禁用右键菜单功能
        /// </summary>
        private void OnContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
            System.Windows.FrameworkElement element = e.OriginalSource as System.Windows.FrameworkElement;
            if (element != null)
            {
                // Climbs from the clicked element to its TreeViewItem. Clicks outside any item
                // leave the event untouched, so the menu opens as usual.
                TreeViewItem treeiViewItem = element.VisualUpwardSearch<TreeViewItem>();

                if (treeiViewItem != null)
                {
                    TreeItemViewModel itemVm = treeiViewItem.DataContext as TreeItemViewModel;
                    if (itemVm != null)
                    {
                        if (itemVm.ShortCutMenu == null)
                        {
                            e.Handled = true;
                        }
                        else
                        {
                            // The menu's commands act on the selected node, so the node clicked
                            // on is selected first.
                            itemVm.IsSelected = true;
                        }
                    }
                }
            }
        }
    }
}
