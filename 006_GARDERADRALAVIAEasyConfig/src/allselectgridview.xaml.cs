/*
 * Code-behind for a user control that only loads its markup.
 */
using System.Windows.Controls;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public partial class AllSelectGridView : UserControl
    {
        public AllSelectGridView()
        {
            InitializeComponent();
        }
    }
}
