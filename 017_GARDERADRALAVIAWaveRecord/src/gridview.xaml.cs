/*
 * Code-behind for a user control that only loads its XAML-defined layout.
 */
namespace GARDERA.DRALAVIA.WaveRecord
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;

    public partial class GridView : UserControl
    {
        public GridView()
        {
            InitializeComponent();
        }
    }
}
