/*
 * Code-behind for the timed-record extraction window. The constructor loads a control library,
 * builds the XAML, parents the window to the main window and locks a named function extension. It
 * then attaches the view model and fills labels from localized resources. Closing is refused while
 * the Shadow overlay is visible, and the lock is released only when a close goes through.
 */
using System;
using System.Windows;
using System.Reflection;
using GARDERA.DRALAVIA.EasyConfig;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;
using GARDERA.DRALAVIA.TimerRecord.Properties;
using GARDERA.ZENRIREX.Framework.Presentation;

namespace GARDERA.DRALAVIA.TimerRecord
{
    /// <summary>
    /// 暂录数据提取窗体
    /// </summary>
    public partial class TimerRecordView
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="dataType">数据类型</param>
        /// <param name="title">窗口名称</param>
        /// <param name="devUri">该窗口所属设备URI地址</param>
        public TimerRecordView(string dataType, string title, Uri devUri)
        {
            // Loaded by name before InitializeComponent, so the assembly is present when the XAML
            // is parsed.
            Assembly.Load("GARDERA.DRALAVIA.ControlLibrary");
            InitializeComponent();
            Title = title;
            Owner = WorkbenchSingleton.MainWindow;
            Closing += OnClosing;
            // The lock taken here is released only in OnClosing. A cancelled close keeps it held.
            LockFuncExtension(true);

            TimerRecordViewModel vm = new TimerRecordViewModel(this, dataType, title, devUri);
            DataContext = vm;
            // SelectView gets the view model's AllSelectViewModel instead of inheriting the
            // window's DataContext.
            SelectView.DataContext = vm.AllSelectViewModel;

            RecordMessageTextBlock.Text = Properties.Resources.Record_Message;
            RefreshButton.Content = Properties.Resources.Refresh;
            Prompt.Text = Properties.Resources.Index_Range_Invalid;
            SaveTypeTextBlock.Text = Properties.Resources.Save_Type;
            SaveNameTextBlock.Text = Properties.Resources.Save_FileName;
            SavePathTextBlock.Text = Properties.Resources.Save_Path;
            BrowsButton.Content = Properties.Resources.Browsring;
            SaveButton.Content = Properties.Resources.Save;
            CancelButton.Content = Properties.Resources.Cancel;
        }
        /// <summary>
        /// 当遮罩层可见时取消关闭窗口，否则解除功能扩展锁定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs arg)
        {
            // While Shadow is shown, the close is cancelled and the lock stays held.
            if (Shadow.Visibility == Visibility.Visible)
            {
                arg.Cancel = true;
                return;
            }
            LockFuncExtension(false);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // Runs once the native window has been created, which is when OnSourceInitialized
            // fires.
            WindowHelper.SetWindowIconVisibility(this, false);
            base.OnSourceInitialized(e);
        }

        /// <summary>
        /// 锁定功能扩展
        /// </summary>
        /// <param name="isLock"></param>
        private void LockFuncExtension(bool isLock)
        {

            // Lock and unlock use the same key string, so a change here affects both calls.
            SurportMangerService.LockFuncExtension("GARDERA.DRALAVIA.EasyConfig.TimerRecord", isLock);
        }
    }
}
