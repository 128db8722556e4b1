using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Collections.Generic;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.ZENRIREX.Framework.Presentation;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.WaveRecord
{
    public partial class WaveRecordMutiView
    {
        public WaveRecordMutiView(List<string> dataTypes, string title, Uri devUri)
        {
            // The control library is loaded before InitializeComponent so the XAML can resolve its
            // types.
            Assembly.Load("GARDERA.DRALAVIA.ControlLibrary");
            InitializeComponent();
            Title = title;
            Owner = WorkbenchSingleton.MainWindow;
            Closing += OnClosing;
            // The wave-record function extension stays locked while this dialog is open and is
            // released in OnClosing.
            LockFuncExtension(true);
            WaveRecordMultiViewModel viewModel = new WaveRecordMultiViewModel(this, dataTypes, title, devUri);
            DataContext = viewModel;
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs arg)
        {
            // Closing is refused while the shade shows a running read or export. The lock is kept
            // on that refused attempt.
            if (Shadow.Visibility == Visibility.Visible)
            {
                arg.Cancel = true;
                return;
            }
            LockFuncExtension(false);
        }
        /// <summary>
        /// Tells the view model that another record type's tab was chosen; SelectIndex is already
        /// updated by its binding. Selection changes of the grid inside the tab bubble up here
        /// too and are left alone.
        /// </summary>
        private void OnRecordSelectionChanged(object sender, SelectionChangedEventArgs arg)
        {
            var viewModel = DataContext as WaveRecordMultiViewModel;
            if (arg.OriginalSource == RecordControl && viewModel != null)
            {
                viewModel.SelectedChanged.Execute(null);
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            WindowHelper.SetWindowIconVisibility(this, false);
            base.OnSourceInitialized(e);
        }

        private void LockFuncExtension(bool isLock)
        {
            SurportMangerService.LockFuncExtension("GARDERA.DRALAVIA.EasyConfig.WaveRecord", isLock);
        }
    }
}
