/*
 * Backs the realtime parameter-settings command: running it opens a modal settings dialog. When
 * the dialog is confirmed while the page is active, the shared auto-refresher is stopped and
 * restarted with a value read from configuration. The activation flag starts false and changes
 * only through Active, so nothing restarts until Active(true) has been called.
 */
using GARDERA.DRALAVIA.EasyConfig;
using System.Windows.Input;

namespace GARDERA.DRALAVIA.Realtime
{
    /// <summary>
    /// 实时监控参数设置弹窗的视图模型类
    /// </summary>
    public class ParameterSettingsViewModel
    {
        private readonly FunctionGroupAutoRefresher _autoRefresher;
        private bool _isActive;
        private DelegateCommand _rtParamCmd;                                          // 参数设置命令
        /// <summary>
        /// 参数设置命令
        /// </summary>
        public ICommand RtParamCmd { get { return _rtParamCmd; } }
        /// <summary>
        /// 实时监控参数设置弹窗的视图模型类
        /// </summary>
        /// <param name="autoRefresher">自动刷新</param>
        public ParameterSettingsViewModel(FunctionGroupAutoRefresher autoRefresher)
        {
            _autoRefresher = autoRefresher;
            _rtParamCmd = new DelegateCommand(RtParamSet);
        }
        /// <summary>
        /// 界面参数设置
        /// </summary>
        /// <param name="o"></param>
        private void RtParamSet(object o)
        {
            RealtimeSettingView window = new RealtimeSettingView();
            bool? result = window.ShowDialog();
            if (result == true)
            {
                if (_isActive)
                {
                    // 重置定时刷新
                    _autoRefresher.Stop();
                    // The configured value arrives as a string, and int.Parse throws if it is not
                    // a whole number, so a bad setting fails here after the dialog has closed.
                    _autoRefresher.Start(int.Parse(OnlineConfigService.GetRealtimeParam()));
                }
            }
        }
        public void Active(bool isActive)
        {
            this._isActive = isActive;
        }
    }
}
