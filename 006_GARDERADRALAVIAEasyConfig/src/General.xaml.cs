/*
 * A plain property bag describing a data grid column header: its text, column width and header
 * font width. The text defaults to null and both widths default to zero.
 */
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.AvalonDock.Layout;
using GARDERA.DRALAVIA.EasyConfig;
using Microsoft.Win32;
using System.Windows.Media.Effects;
using System.Windows.Controls.Primitives;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class DatagridHeader
    {
        public string HeaderDesc
        {
            get;
            set;
        }
        public int ColumnWidth
        {
            get;
            set;
        }

        public int HeaderFontWidth
        {
            get;
            set;
        }
    }
}
