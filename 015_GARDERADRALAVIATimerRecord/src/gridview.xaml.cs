/*
 * Code-behind for a user control that only loads its XAML markup and holds no state or logic of
 * its own.
 */
#region using directives

using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using GARDERA.ZENRIREX.Framework;

#endregion

namespace GARDERA.DRALAVIA.TimerRecord
{
    /// <summary>
    /// Description of GridView
    /// </summary>
    public partial class GridView : UserControl
    {
        #region Constructor
        public GridView()
        {
            InitializeComponent();
        }
        #endregion
	}
}
