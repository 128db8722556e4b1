namespace GARDERA.DRALAVIA.EasyConfig
{
    using System.Windows.Controls;

    /// <summary>
    /// 操作日志视图
    /// </summary>
    public partial class OperateView : UserControl
    {
        public OperateView()
        {
            InitializeComponent();
            // Registers this view as the operate log target, as DebugView does for the debug log.
            LogMangerService.InitialOperateLog(this);
        }
    }
}
