/*
 * Runs a grid row's own command when that row is double-clicked, so each row view model decides
 * what a double-click does.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace GARDERA.DRALAVIA.ControlLibrary
{
    /// <summary>
    ///     Interaction logic for BaseGridView.xaml
    /// </summary>
    public partial class BaseGridView : UserControl
    {
        public BaseGridView()
        {
            InitializeComponent();
        }

        private void OnRowDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Items that are not a RowDataViewModel, and rows with no command, are ignored. The
            // command runs with a null parameter.
            var row = ((DataGridRow)sender).Item as RowDataViewModel;
            if (row != null && row.DoubleClickCommand != null)
            {
                row.DoubleClickCommand.Execute(null);
            }
        }
    }
}
