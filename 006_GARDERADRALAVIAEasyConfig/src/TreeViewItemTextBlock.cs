/*
 * A tree item label that starts a rename when a single left click lands on an item that was
 * already selected before the click. The flag set on mouse enter, and refreshed after each click,
 * separates a first click that selects an item from a second click that renames it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class TreeViewItemTextBlock : TextBlock
    {
        /// <summary>
        /// True once the pointer is over this label while its item counts as selected. The rename
        /// check in OnMouseLeftButtonUp reads it.
        /// </summary>
        private bool _isMouseWithinSelectedItem;

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            TreeItemViewModel itemViewModel = this.DataContext as TreeItemViewModel;
            if (itemViewModel == null)
            {
                return;
            }

            if (itemViewModel.IsSelected)
            {
                // Entering an item that is already selected arms the rename for the next click.
                // Entering an unselected one leaves the flag as it was.
                _isMouseWithinSelectedItem = true;
            }

        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            TreeItemViewModel itemViewModel = this.DataContext as TreeItemViewModel;
            if (itemViewModel == null)
            {
                return;
            }

            if (itemViewModel.IsSelected)
            {
                _isMouseWithinSelectedItem = false;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            // Only interested in the left mouse button
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            // Double clicks and further clicks in a quick series are ignored, so they never start
            // a rename.
            if (e.ClickCount > 1)
            {
                return;
            }

            TreeItemViewModel itemViewModel = this.DataContext as TreeItemViewModel;
            if (itemViewModel == null)
            {
                return;
            }

            if (itemViewModel.CanEdit && _isMouseWithinSelectedItem)
            {
                RenameProjectItemCommand cmd = new RenameProjectItemCommand();
                cmd.Run();
            }

            // This is set after the rename check, so the click that selects an item does not
            // rename it but arms the next single click.
            if (itemViewModel.IsSelected)
            {
                _isMouseWithinSelectedItem = true;
            }

        }

    }
}
