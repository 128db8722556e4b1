/*
 * Code-behind for the vector realtime view, plus a template selector that picks how a grid row's
 * second cell is drawn from the view model type of that cell.
 */
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows;
using System.Threading;

namespace GARDERA.DRALAVIA.Realtime
{
    internal partial class VectorRealtimeView : UserControl
    {
        public VectorRealtimeView()
        {
            InitializeComponent();
            System.Globalization.CultureInfo ci = Thread.CurrentThread.CurrentUICulture;
        }
    }

    public class Column4Selector : DataTemplateSelector
    {
        /// <summary>
        /// Any template left unset makes its matching case return null.
        /// </summary>
        public DataTemplate TextBlockTemplate { get; set; }
        public DataTemplate LinkTemplate { get; set; }
        public DataTemplate GraphStateTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            GARDERA.DRALAVIA.ControlLibrary.RowDataViewModel dataItem = item as GARDERA.DRALAVIA.ControlLibrary.RowDataViewModel;
            if (dataItem != null)
            {
                // A row with fewer than two cells has no index 1 to inspect, so no template is
                // chosen; items that are not RowDataViewModel also get null.
                if (dataItem.CellCollection.Count < 2)
                    return null;

                if (dataItem.CellCollection[1] is GARDERA.DRALAVIA.ControlLibrary.LinkViewModel)
                {
                    return LinkTemplate;
                }
                else if (dataItem.CellCollection[1] is GARDERA.DRALAVIA.ControlLibrary.GraphicalStateViewModel)
                {
                    return GraphStateTemplate;
                }
                else
                {
                    // 默认情况下处理为TextBlock类型
                    return TextBlockTemplate;
                }
            }
            return null;
        }
    }
}
