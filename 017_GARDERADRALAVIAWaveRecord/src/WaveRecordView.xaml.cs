/*
 * Code-behind of the modal wave-record dialog, owned by the main window, with a
 * WaveRecordViewModel as its data context. While the dialog is open it locks the wave-record
 * function extension and unlocks it only when closing goes ahead. Closing is refused while the
 * Shadow overlay is visible, which the view model shows during reads and exports, so the window
 * cannot close in the middle of an operation.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;

using GARDERA.ZENRIREX.Framework.Presentation;

using GARDERA.DRALAVIA.EasyConfig;

using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.WaveRecord
{
    /// <summary>
    /// WaveRecordView类
    /// </summary>
    public partial class WaveRecordView
    {
        /// <summary>
        /// 录波功能视图构建方法
        /// </summary>
        /// <param name="dataType">录波类型</param>
        /// <param name="title">标题</param>
        /// <param name="devUri">设备对应的URI</param>
        public WaveRecordView(string dataType, string title, Uri devUri)
        {
            // The control library is loaded before InitializeComponent parses the XAML.
            Assembly.Load("GARDERA.DRALAVIA.ControlLibrary");
            InitializeComponent();
            Title = title;
            Owner = WorkbenchSingleton.MainWindow;
            Closing += OnClosing;
            // This lock is held from construction until OnClosing lets the window close, where it
            // is released.
            LockFuncExtension(true);
            var viewModel = new WaveRecordViewModel(this, dataType, title, devUri);
            DataContext = viewModel;
            // The selection grid gets its own data context, the view model's AllSelectViewModel,
            // not the dialog's view model.
            SelectView.DataContext = viewModel.AllSelectViewModel;
        }

        /// <summary>
        /// 窗体关闭时方法
        /// </summary>
        /// <param name="sender">视图事件的发送者</param>
        /// <param name="arg">视图事件的参数</param>
        private void OnClosing(object sender, CancelEventArgs arg)
        {
            // The Shadow overlay is visible while an operation runs, so the close is cancelled and
            // the lock stays in place; closing works again once the view model hides the overlay.
            if (Shadow.Visibility == Visibility.Visible)
            {
                arg.Cancel = true;
                return;
            }
            // This is reached only when the close really proceeds, so lock and unlock happen once
            // each.
            LockFuncExtension(false);
        }

        /// <summary>
        /// Called when the underlying HWND is created.
        /// </summary>
        /// <param name="e">事件参数</param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // Hides the window icon once the native window handle exists.
            WindowHelper.SetWindowIconVisibility(this, false);
            base.OnSourceInitialized(e);
        }

        /// <summary>
        /// 锁定功能扩展列表
        /// </summary>
        /// <param name="isLock">是否锁定</param>
        private void LockFuncExtension(bool isLock)
        {
            SurportMangerService.LockFuncExtension("GARDERA.DRALAVIA.EasyConfig.WaveRecord", isLock);
        }
    }
}
