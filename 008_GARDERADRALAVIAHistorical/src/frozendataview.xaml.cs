using System.Windows.Controls;

namespace GARDERA.DRALAVIA.Historical
{
    /// <summary>
    /// Interaction logic for FrozenDataView.xaml
    /// </summary>
    public partial class FrozenDataView : UserControl
    {
        /// <summary>
        /// The layout is declared entirely in FrozenDataView.xaml.
        /// </summary>
        public FrozenDataView()
        {
            InitializeComponent();
        }
    }
}
