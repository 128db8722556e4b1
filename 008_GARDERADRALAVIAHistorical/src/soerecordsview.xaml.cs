/*
 * Code-behind for the SOE records user control; the constructor only loads the XAML-defined
 * layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace GARDERA.DRALAVIA.Historical
{
    /// <summary>
    /// SoeRecordsView.xaml 的交互逻辑
    /// </summary>
    public partial class SoeRecordsView : UserControl
    {
        public SoeRecordsView()
        {
            InitializeComponent();
        }
    }
}
