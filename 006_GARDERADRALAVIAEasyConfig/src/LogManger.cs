/*
 * Connects the operation-log and debug-log views to new view models and sends log writes and
 * clears to those view models. The two Initial methods must run before the other calls, because
 * each of those calls reads a view-model field that only these methods set. Writes and the clear
 * are passed as actions to ThreadTransform.BeginInvoke with the main window rather than run in
 * place.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using System;

    /// <summary>
    /// 日志管理类
    /// </summary>
    internal class LogManger
    {
        /// <summary>
        /// 操作日志对象
        /// </summary>
        private OperateView _operateView;

        /// <summary>
        /// 操作日志视图模型
        /// </summary>
        private OperateViewModel _operateViewModel;

        /// <summary>
        /// 调试日志对象
        /// </summary>
        private DebugView _debugView;

        /// <summary>
        /// 调试日志视图模型
        /// </summary>
        private DebugViewModel _debugViewModel;

        /// <summary>
        /// 初始化日志管理类
        /// </summary>
        public LogManger()
        {
        }

        /// <summary>
        /// 初始化操作日志
        /// </summary>
        /// <param name="view">操作日志</param>
        public void InitialOperateLog(OperateView view)
        {
            _operateView = view;
            // The view model gets the view itself and is then set as its DataContext, so bindings
            // in the view read from this model.
            _operateViewModel = new OperateViewModel(view);
            _operateView.DataContext = _operateViewModel;
        }

        /// <summary>
        /// 初始化调试日志
        /// </summary>
        /// <param name="view">调试日志</param>
        public void InitialDebugLog(DebugView view)
        {
            _debugView = view;
            _debugViewModel = new DebugViewModel(view);
            _debugView.DataContext = _debugViewModel;
        }

        /// <summary>
        /// 改变操作日志时间显示方式
        /// </summary>
        /// <param name="format">时间格式</param>
        public void ChangeOperateTimeFormat(string format)
        {
            // This runs directly on the caller's thread, unlike the write methods, and needs
            // InitialOperateLog to have run first.
            _operateViewModel.ChangeTimeFormat(format);
        }

        /// <summary>
        /// 写操作日志
        /// </summary>
        /// <param name="operateTime">时间</param>
        /// <param name="operate">操作内容</param>
        public void WriteOperateLog(DateTime operateTime, string operate)
        {
            // The view model field is read inside the action, so the action uses whichever model
            // is set when it runs, not when the write was called.
            ThreadTransform.BeginInvoke(ZENRIREX.Framework.Presentation.WorkbenchSingleton.MainWindow, new Action(() =>
             {
                 _operateViewModel.AddLog(operateTime, operate);
             }), true);
        }

        /// <summary>
        /// 写操作日志
        /// </summary>
        /// <param name="operateTime">时间字符串表示</param>
        /// <param name="operate">操作内容</param>
        public void WriteOperateLog(string operateTime, string operate)
        {
            // This works like the DateTime overload, but the time arrives as text and is passed to
            // AddLog unchanged.
            ThreadTransform.BeginInvoke(ZENRIREX.Framework.Presentation.WorkbenchSingleton.MainWindow, new Action(() =>
            {
                _operateViewModel.AddLog(operateTime, operate);
            }), true);
        }

        /// <summary>
        /// 写调试日志
        /// </summary>
        /// <param name="operateTime">时间</param>
        /// <param name="operate">操作内容</param>
        public void WriteDebugLog(DateTime operateTime, string operate)
        {
            // Debug entries go to the debug view model, which InitialDebugLog must have created.
            ThreadTransform.BeginInvoke(ZENRIREX.Framework.Presentation.WorkbenchSingleton.MainWindow, new Action(() =>
            {
                _debugViewModel.AddLog(operateTime, operate);
            }), true);
        }

        /// <summary>
        /// 写调试日志
        /// </summary>
        /// <param name="operateTime">时间字符串表示</param>
        /// <param name="operate">操作内容</param>
        public void WriteDebugLog(string operateTime, string operate)
        {
            ThreadTransform.BeginInvoke(ZENRIREX.Framework.Presentation.WorkbenchSingleton.MainWindow, new Action(() =>
            {
                _debugViewModel.AddLog(operateTime, operate);
            }), true);
        }

        /// <summary>
        /// 清除操作日志
        /// </summary>
        public void ClearOperateLog()
        {
            ThreadTransform.BeginInvoke(ZENRIREX.Framework.Presentation.WorkbenchSingleton.MainWindow, new Action(() =>
            {
                // Clearing reuses the view model's ClearCommand, executed with a null parameter,
                // instead of calling a separate clear method.
                _operateViewModel.ClearCommand.Execute(null);
            }), true);
        }
    }
}
