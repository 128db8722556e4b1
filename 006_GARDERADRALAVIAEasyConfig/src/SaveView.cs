/*
 * Save dialog window, owned by the main workbench window, that shows the files passed to it
 * through a SaveViewModel.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using GARDERA.ZENRIREX.Framework.Presentation;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 保存界面
    /// </summary>
    public partial class SaveView : Window
    {
        /// <summary>
        /// Plain settable flag with no change notification.
        /// </summary>
        public bool Result
        {
            get;
            set;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public SaveView()
        {
            this.InitializeComponent();
            this.Owner = WorkbenchSingleton.MainWindow;
        }

        public SaveView(List<SaveFileInfo> fileInfos)
        {
            this.InitializeComponent();
            Owner = WorkbenchSingleton.MainWindow;

            var viewModel = new SaveViewModel(this, fileInfos);
            this.DataContext = viewModel;
            // The nested selection control binds to the view model's DataViewModel rather than to
            // the dialog's own view model.
            SelectView.DataContext = viewModel.DataViewModel;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // Runs at source initialisation, once the window has a native handle to change.
            WindowHelper.SetWindowIconVisibility(this, false);
            base.OnSourceInitialized(e);
        }
    }
}
