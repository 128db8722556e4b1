/*
 * Read-only log window. ShowContent loads a list of lines and opens the window modally, and
 * AddContent appends one line at a time; both keep the text scrolled to the newest line.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using System.Collections.Generic;
    using System.Windows;

    public partial class LogView : Window
    {
        public LogView()
        {
            this.InitializeComponent();
            this.SetWindowStartLocationCenterOwner();

            // Scrolling on Loaded makes the last lines visible when the window opens.
            this.Loaded += (sender, args) =>
                           {
                               LogContent.ScrollToEnd();
                           };
        }

        public void ShowContent(List<string> contents)
        {
            LogContent.Text = string.Join("\r\n", contents);
            if (string.IsNullOrEmpty(LogContent.Text) == false)
            {
                // For example, ["a","b"] becomes "a\r\nb\r\n", so text later added by AddContent
                // starts on its own line.
                LogContent.Text += "\r\n";
            }

            this.ShowDialog();
        }

        public void AddContent(string content)
        {
            LogContent.AppendText(content + "\r\n");
            LogContent.ScrollToEnd();
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            this.SetWindowIconVisibility(false);
            base.OnSourceInitialized(e);
        }

        private void Confirm_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
