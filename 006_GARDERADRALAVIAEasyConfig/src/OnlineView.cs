/*
 * User control holding the online device tree. The constructor hands an OnlineTree wrapping this
 * control to OnlineConfigService.Initialize. The context menu handler suppresses the menu for
 * nodes that have no ShortCutMenu.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using System.Windows;
    using System.Windows.Controls;
    
    public partial class OnlineView : UserControl
    {
        public OnlineView()
        {
            this.InitializeComponent();
            OnlineConfigService.Initialize(new OnlineTree(this));
        }

        public TreeItemViewModel GetCurentSelectedNode()
        {
            // The direct cast throws if the selected item is not a TreeItemViewModel; null is
            // returned when nothing is selected.
            return (TreeItemViewModel)OnlineTree.SelectedItem;
        }

        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var element = e.OriginalSource as FrameworkElement;
            if (element != null)
            {
                // OriginalSource is often an inner text or border element, so the search walks up
                // the visual tree to the TreeViewItem that contains it.
                var treeViewItem = element.VisualUpwardSearch<TreeViewItem>();
                if (treeViewItem != null)
                {
                    var item = treeViewItem.DataContext as TreeItemViewModel;
                    if (item != null && item.ShortCutMenu == null)
                    {
                        // Marking the event handled stops the menu from opening for a node without
                        // a ShortCutMenu.
                        e.Handled = true;
                    }
                    else if (item != null)
                    {
                        // The menu's commands act on the selected node, so the node clicked on is
                        // selected first.
                        item.IsSelected = true;
                    }
                }
            }
        }
    }
}
