/*
 * Code-behind for a progress display user control, whose constructor only loads its XAML-defined
 * content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 显示进度条窗口
    /// </summary>
    public partial class ProgressFrmView : UserControl
    {
        /// <summary>
        /// 显示进度条窗口
        /// </summary>
        public ProgressFrmView()
        {
            InitializeComponent();
        }
    }
}
