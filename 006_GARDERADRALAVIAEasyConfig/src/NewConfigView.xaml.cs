using System;
using GARDERA.ZENRIREX.Framework.Presentation;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    ///     Interaction logic for NewConfigView.xaml
    /// </summary>
    internal partial class NewConfigView
    {
        /// <summary>
        /// The file is proposed in the default config file folder.
        /// </summary>
        public NewConfigView()
        {
            this.InitializeComponent();
            this.Owner = WorkbenchSingleton.MainWindow;
            this.Title = Properties.Resources.NewConfig_Tittle;
            this.DataContext = new NewConfigViewModel(this);
        }

        /// <summary>
        /// The file is proposed in the given folder, such as a folder of the open project.
        /// </summary>
        public NewConfigView(string directory)
            : this()
        {
            ((NewConfigViewModel)this.DataContext).FilePath = directory;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            WindowHelper.SetWindowIconVisibility(this, false);
            base.OnSourceInitialized(e);
        }
    }
}
