/*
 * Code-behind for the debug view; after loading its XAML it passes itself to
 * LogMangerService.InitialDebugLog.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// 调试视图
    /// </summary>
    public partial class DebugView : UserControl
    {
        public DebugView()
        {
            InitializeComponent();
            LogMangerService.InitialDebugLog(this);
        }
    }
}
