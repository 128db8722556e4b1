#region using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

using GARDERA.DRALAVIA.EasyConfig;
using Microsoft.Win32;
using Forms = System.Windows.Forms;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.TimerRecord.Properties;
using GARDERA.DRALAVIA.Toolkits.Src.Service;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;
#endregion

namespace GARDERA.DRALAVIA.TimerRecord
{
    /// <summary>
    /// Interaction logic for TimerRecordMultiView.xaml
    /// </summary>
    public partial class TimerRecordMultiView : Window
    {
        public TimerRecordMultiView(List<string> dataTypes, string title, Uri devUri)
        {
            // Loads the control library first, since the XAML refers to its controls and
            // InitializeComponent needs them.
            Assembly.Load("GARDERA.DRALAVIA.ControlLibrary");
            InitializeComponent();
            this.Title = title;

            // Owned by the main window, so it centers on it and stays above it while shown as a
            // dialog.
            this.Owner = ZENRIREX.Framework.Presentation.WorkbenchSingleton.MainWindow;
            this.Closing += OnClosing;

            // The lock taken here is released in OnClosing.
            LockFuncExtension(true);

            // The view model gets the window itself along with the record types, one per recorder.
            TimerRecordMultiViewModel viewModel = new TimerRecordMultiViewModel(this, dataTypes, title, devUri);
            DataContext = viewModel;
            this.RecordMessageTextBlock.Text = Properties.Resources.Record_Message;
            this.RefreshButton.Content = Properties.Resources.Refresh;
            this.Prompt.Text = Properties.Resources.Index_Range_Invalid;
            this.SaveTypeTextBlock.Text = Properties.Resources.Save_Type;
            this.SaveNameTextBlock.Text = Properties.Resources.Save_FileName;
            this.SavePathTextBlock.Text = Properties.Resources.Save_Path;
            this.BrowsButton.Content = Properties.Resources.Browsring;
            this.SaveButton.Content = Properties.Resources.Save;
            this.CancelButton.Content = Properties.Resources.Cancel;
        }

        /// <summary>
        /// While the Shadow overlay is visible, closing is cancelled. The unlock below runs only
        /// when the close goes ahead.
        /// </summary>
        void OnClosing(object sender, CancelEventArgs arg)
        {
            if (Shadow.Visibility == Visibility.Visible)
            {
                arg.Cancel = true;
                return;
            }

            LockFuncExtension(false);
        }

        /// <summary>
        /// Tells the view model that another recorder's tab was chosen; SelectIndex is already
        /// updated by its binding. Selection changes of the grid inside the tab bubble up here
        /// too and are left alone.
        /// </summary>
        private void OnRecordSelectionChanged(object sender, SelectionChangedEventArgs arg)
        {
            var viewModel = DataContext as TimerRecordMultiViewModel;
            if (arg.OriginalSource == RecordControl && viewModel != null)
            {
                viewModel.SelectedChanged.Execute(null);
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // Hides the window icon. This needs the native handle, which exists only from
            // OnSourceInitialized onward.
            WindowHelper.SetWindowIconVisibility(this, false);
            base.OnSourceInitialized(e);

        }

        private void LockFuncExtension(bool isLock)
        {
            SurportMangerService.LockFuncExtension("GARDERA.DRALAVIA.EasyConfig.TimerRecord", isLock);
        }
    }
}
