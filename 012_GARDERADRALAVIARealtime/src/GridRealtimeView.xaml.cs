using System.Windows.Controls;
using System.Windows.Media.Animation;
using GARDERA.DRALAVIA.ControlLibrary;

namespace GARDERA.DRALAVIA.Realtime
{
    /// <summary>
    /// GridRealtimeView.xaml 的交互逻辑
    /// </summary>
    internal partial class GridRealtimeView : UserControl
    {
        /// <summary>
        /// The XAML holds the refresh-period settings and the shared BaseGrid, which the view
        /// model binds to its own models.
        /// </summary>
        public GridRealtimeView()
        {
            this.InitializeComponent();
        }
    }
}
