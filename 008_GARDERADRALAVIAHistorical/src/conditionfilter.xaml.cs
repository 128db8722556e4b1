/*
 * Code-behind for a user control that adds no logic of its own. The constructor only loads the
 * layout defined in XAML.
 */
using System.Windows.Controls;
using GARDERA.DRALAVIA.Historical.Properties;
using GARDERA.DRALAVIA.Toolkits.Interface;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.EasyConfig.Src.Converter;


namespace GARDERA.DRALAVIA.Historical
{
    /// <summary>
    /// Interaction logic for ConditionFilter.xaml
    /// </summary>
    public partial class ConditionFilter : UserControl
    {
        public ConditionFilter()
        {
            InitializeComponent();
        }
    }
}
