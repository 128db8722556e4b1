/*
 * Loading window owned by a parent window that reports the result of a search. On success it
 * closes itself; on failure it shows the message in red and makes the close button visible so the
 * user can dismiss it.
 */
using System.Windows;
using ExtensionService.ServiceImpl;
using ExtensionService.Util;
using ExtensionService.ExtensionsException;
using System.Net.NetworkInformation;
using ExtensionService.Command;
using System.Windows.Media;
using ExtensionService.UICommand;

namespace ExtensionMangerUI
{
    /// <summary>
    /// LoadingView.xaml 的交互逻辑
    /// </summary>
    public partial class LoadingView : Window
    {
        public LoadingView(Window parent)
        {
            InitializeComponent();

            // Setting Owner keeps this window above its parent and ties it to the parent's
            // lifetime.
            Owner = parent;
        }

        public void SearchFailed(string msg)
        {
            PromptBox.Text = msg;
            PromptBox.Foreground = new SolidColorBrush(Colors.Red);
            CloseBtn.Visibility = Visibility.Visible;
        }

        public void SearchSuccess()
        {
            Close();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
