using System.Windows.Controls;

namespace GARDERA.DRALAVIA.Historical
{
    /// <summary>
    /// Interaction logic for MaxMinRecordsView.xaml
    /// </summary>
    public partial class MaxMinRecordsView : UserControl
    {
        /// <summary>
        /// The layout is declared entirely in MaxMinRecordsView.xaml.
        /// </summary>
        public MaxMinRecordsView()
        {
            InitializeComponent();
        }
    }
}
