/*
 * Modal dialog that chooses a folder and name for a new project. On confirm it builds the path
 * folder/name/name.eproj, asks before overwriting an existing file, then exposes the directory,
 * name and path through its properties and returns DialogResult true.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using GARDERA.DRALAVIA.EasyConfig.Properties;

    public partial class NewProject : Window
    {
        /// <summary>
        /// The three properties are set only on confirm and stay null when the dialog is cancelled.
        /// </summary>
        public string ProjectDirectory { get; private set; }
        public string ProjectName { get; private set; }

        public string ProjectFilePath { get; private set; }

        public NewProject()
        {
            this.InitializeComponent();
            this.SetWindowStartLocationCenterOwner();

            this.DirectoryTextBox.Text = AppConfig.DefaultConfigFileDirectory;
            // The default name is computed once from the starting directory; browsing to another
            // folder later does not recompute it.
            this.NameTextBox.Text = Project.GenerateDefaultFolderName(this.DirectoryTextBox.Text, "Project");
            this.BrowseButton.Click += BrowseButtonOnClick;
            this.ConfirmButton.Click += ConfirmButtonOnClick;
            this.CancelButton.Click += CancelButtonOnClick;
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            this.SetWindowIconVisibility(false);
            base.OnSourceInitialized(e);
        }

        private void BrowseButtonOnClick(object sender, RoutedEventArgs args)
        {
            string path;
            // The text box changes only when a folder is chosen, and the current text is used as
            // the starting folder.
            if (PromptService.SelectFolder(Properties.Resources.SelectProjectSaveFolder, this.DirectoryTextBox.Text, out path))
            {
                this.DirectoryTextBox.Text = path;
            }
        }

        private void ConfirmButtonOnClick(object sender, RoutedEventArgs args)
        {
            // For example, directory C:\Work and name Demo give C:\Work\Demo\Demo.eproj.
            var filePath = Path.Combine(this.DirectoryTextBox.Text, this.NameTextBox.Text, this.NameTextBox.Text + ".eproj");
            if (File.Exists(filePath))
            {
                var result = PromptService.ShowMessageBox(
                    this,
                    Properties.Resources.Prompt_Warn,
                    string.Format(Properties.Resources.CreateProject_OverwriteFile, filePath),
                    MessageBoxButton.OKCancel,
                    MessageImage.Warn);
                if (result == false)
                {
                    // Declining the overwrite leaves the dialog open with no properties set.
                    return;
                }
            }

            this.ProjectDirectory = this.DirectoryTextBox.Text;
            this.ProjectName = this.NameTextBox.Text;
            this.ProjectFilePath = filePath;
            // Setting DialogResult is only allowed on a window shown with ShowDialog.
            this.DialogResult = true;
            Close();
        }

        private void CancelButtonOnClick(object sender, RoutedEventArgs args)
        {
            this.DialogResult = false;
            Close();
        }
    }
}
