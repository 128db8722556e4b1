/*
 * Code-behind for the edit-config window: it builds the markup, makes the workbench main window
 * its owner, uses a new EditConfigViewModel bound to this window as its data context, and hides
 * the window icon.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using GARDERA.ZENRIREX.Framework.Presentation;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    ///     Interaction logic for EditConfigView.xaml
    /// </summary>
    internal partial class EditConfigView
    {
        public EditConfigView()
        {
            this.InitializeComponent();
            this.Owner = WorkbenchSingleton.MainWindow;
            this.DataContext = new EditConfigViewModel(this);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            WindowHelper.SetWindowIconVisibility(this, false);
            base.OnSourceInitialized(e);
        }
    }
}
