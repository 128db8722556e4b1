/*
 * Dialog window for batch download. The constructor makes the main window its owner and creates a
 * view model bound to this window and the given settings. IsValidateSuccess reports failure while
 * either the address or the port error indicator is visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GARDERA.DRALAVIA.BatchMultyDownload;
using GARDERA.ZENRIREX.Framework.Presentation;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// BatchMultyDownloadView.xaml 的交互逻辑
    /// </summary>
    public partial class BatchMultyDownloadView : Window
    {
        public BatchMultyDownloadView(BatchMultyCommSetting setting)
        {
            InitializeComponent();
            Owner = WorkbenchSingleton.MainWindow;
            // The view model is kept only in a local variable; it receives this window and the
            // settings.
            BatchMultyDownloadViewModel ViewModel = new BatchMultyDownloadViewModel(this,setting);       
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // Runs once the window handle exists, which hiding the title-bar icon needs.
            WindowHelper.SetWindowIconVisibility(this, false);
            base.OnSourceInitialized(e);
        }

        public bool IsValidateSuccess()
        {
            if (addrErr.Visibility == Visibility.Visible || 
                portErr.Visibility == Visibility.Visible)
            {
                return false;
            }

            return true;
        }
    }
}
