/*
 * Code-behind for the enumeration picker window. It centres on its owner and hides the window
 * icon. On load it scrolls to the preselected row, and it swallows double clicks that do not land
 * on a candidate row.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.ParamConfig
{
    public partial class EnumerableConfigDialog : Window
    {
        #region Constructor Summary/Dispose

        public EnumerableConfigDialog()
        {
            InitializeComponent();
            this.SetWindowStartLocationCenterOwner();
            Loaded += OnLoaded;
            ItemDataGrid.PreviewMouseDoubleClick += ItemDataGridOnPreviewMouseDoubleClick;
        }

        #endregion
        protected override void OnSourceInitialized(EventArgs e)
        {
            WindowHelper.SetWindowIconVisibility(this, false);
            base.OnSourceInitialized(e);
        }
        private void OnLoaded(object sender, RoutedEventArgs args)
        {
            // The view model may already have set a selection before the window loads, so the grid
            // scrolls to that row and takes focus. With no selection it does neither.
            object item = ItemDataGrid.SelectedItem;
            if (item != null)
            {
                ItemDataGrid.ScrollIntoView(item);
                ItemDataGrid.Focus();
            }
        }

        private void ItemDataGridOnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs args)
        {
            // A double click elsewhere in the grid has a DataContext that is not a candidate.
            // Marking it handled stops it from reaching later handlers.
            if (args.OriginalSource is FrameworkElement && !(((FrameworkElement)args.OriginalSource).DataContext is EnumGridItemViewModel))
            {
                args.Handled = true;
            }
        }
    }
}
