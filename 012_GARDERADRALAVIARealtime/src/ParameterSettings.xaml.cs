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
        /// The XAML is an empty grid with no bindings yet.
        /// </summary>
        public ParameterSettings()
        {
            InitializeComponent();
        }
    }
}
