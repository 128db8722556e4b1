/*
 * Text box for renaming a tree item in place. Its visibility changes start and end its part in an
 * edit. It ends an edit by clearing the bound item's IsEditing on Enter, on Escape, on losing
 * focus, or on a mouse press elsewhere in the window. While shown for an editing item it listens
 * to the window's PreviewMouseDown. _isMouseWithin, kept by mouse enter and leave, stops a click
 * inside the box from ending the edit.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class TreeViewItemEditBox : TextBox
    {
        private string _originalText;
        private bool _isMouseWithin;

        public TreeViewItemEditBox()
        {
            IsVisibleChanged += OnIsVisibleChanged;
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            // If VisualUpwardSearch finds no enclosing Window, nothing is subscribed or written
            // back.
            var window = this.VisualUpwardSearch<Window>();
            if (window == null) return;
            if ((bool)args.NewValue)
            {
                var viewModel = DataContext as TreeItemViewModel;
                // Only when it is shown for an item already in edit mode does the box save the
                // starting text for Escape, take focus and select all, so typing replaces the
                // name.
                if (viewModel == null || !viewModel.IsEditing) return;

                _originalText = Text;
                Focus();
                SelectAll();
                window.PreviewMouseDown += ParentWindowOnPreviewMouseDown;
            }
            else
            {
                // Removing a handler that was never added does nothing, so this is harmless when
                // the box was shown without editing.
                window.PreviewMouseDown -= ParentWindowOnPreviewMouseDown;
                // A box hidden while focused gets no LostFocus, so the edited text is written to
                // the bound name here (after Escape it is the original text, which changes nothing).
                var binding = GetBindingExpression(TextProperty);
                if (binding != null)
                {
                    binding.UpdateSource();
                }
            }
        }

        /// <summary>
        /// PreviewMouseDown tunnels down from the window, so it fires for a click anywhere, such as
        /// on another tree item, before that element handles it.
        /// </summary>
        private void ParentWindowOnPreviewMouseDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            var viewModel = DataContext as TreeItemViewModel;
            if (viewModel != null && viewModel.IsEditing && !_isMouseWithin)
            {
                viewModel.IsEditing = false;
            }
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);

            var viewModel = DataContext as TreeItemViewModel;
            // Covers focus leaving by keyboard, such as Tab, which the mouse handler does not see.
            if (viewModel != null && viewModel.IsEditing && !_isMouseWithin)
            {
                viewModel.IsEditing = false;
            }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            _isMouseWithin = true;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            _isMouseWithin = false;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            var viewModel = DataContext as TreeItemViewModel;

            if (viewModel != null && viewModel.IsEditing)
            {
                // Enter keeps the typed text as it is.
                if (e.Key == Key.Return)
                {
                    viewModel.IsEditing = false;
                }
                if (e.Key == Key.Escape)
                {
                    // The text saved when the box appeared is put back before the edit ends.
                    Text = _originalText;
                    viewModel.IsEditing = false;
                }
            }
        }
    }
}
