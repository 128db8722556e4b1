using System.Windows;
using System.Windows.Controls;

namespace GARDERA.DRALAVIA.Realtime
{
    /// <summary>
    /// Interaction logic for ParameterSettings.xaml
    /// </summary>
    internal partial class ParameterSettings : UserControl
    {
        /// <summary>
        /// Holds the refresh-period button; its DataContext is the realtime pane's
        /// ParameterSettingsViewModel.
        /// </summary>
        public ParameterSettings()
        {
            InitializeComponent();
        }
    }
}
