using System.Windows.Controls;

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
    }
}
