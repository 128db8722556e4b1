using System.Windows;
using System.Windows.Controls;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.FontConfig
{
    /// <summary>
    ///     Interaction logic for OfflineFontView.xaml
    /// </summary>
    public partial class OfflineFontView
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="OfflineFontView" /> class.
        /// </summary>
        public OfflineFontView()
        {
            // The view gets its DataContext from OfflineFontConfig after construction, not here.
            InitializeComponent();
        }
    }
}
