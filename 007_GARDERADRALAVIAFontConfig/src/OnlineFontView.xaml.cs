using System.Windows;
using System.Windows.Controls;

namespace GARDERA.DRALAVIA.FontConfig
{
    /// <summary>
    ///     Interaction logic for OnlineFontView.xaml
    /// </summary>
    public partial class OnlineFontView
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="OnlineFontView" /> class.
        /// </summary>
        public OnlineFontView()
        {
            // Builds the grid declared in the markup. The pane has no rows until its owner fills
            // them.
            InitializeComponent();
        }
    }
}
