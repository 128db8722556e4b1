/*
 * Window owned by the main workbench window. Its DataContext is a LinkFrmViewModel given this
 * window, the config Uri and the read-only flag.
 */
using System;
using System.Windows;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.ZENRIREX.Framework.Presentation;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.ControlLibrary
{
    /// <summary>
    /// Description of LinkFrmView.
    /// </summary>
    public partial class LinkFrmView : Window
    {
        public LinkFrmView(Uri configUri, bool isreadonly)
        {
            InitializeComponent();

            this.Owner = WorkbenchSingleton.MainWindow;
            this.DataContext = new LinkFrmViewModel(this, configUri, isreadonly);
        }

        /// <summary>
        /// The native handle that WindowHelper needs exists from this point.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            WindowHelper.SetWindowIconVisibility(this, false);
            base.OnSourceInitialized(e);
        }
    }
}
