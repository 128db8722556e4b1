/*
 * Code-behind for the online parameter page. It only loads the XAML, and OnlineConfigViewModel
 * wires the grid and search box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace GARDERA.DRALAVIA.ParamConfig
{
    /// <summary>
    /// Interaction logic for OnlineConfigView.xaml
    /// </summary>
    public partial class OnlineConfigView : UserControl
    {
        #region Constructor Summary

        /// <summary>
        /// Parameter Configuration
        /// </summary>
        public OnlineConfigView()
        {
            // Must run before the view model reads ConfigGrid and SearchTextBox.
            this.InitializeComponent();
        }

        #endregion Constructor Summary
    }
}
