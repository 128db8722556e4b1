using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using ExtensionService;
using ExtensionService.Entity;

namespace ExtensionMangerUI
{
    /// <summary>
    /// MainView.xaml 的交互逻辑
    /// </summary>
    public partial class MainView
    {
        public MainView()
        {
            InitializeComponent();
            AllBtn.IsChecked = true;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            WindowHelper.SetWindowIconVisibility(this, false);
            base.OnSourceInitialized(e);
        }
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.E)
            {
                SearchBox.Focus();
            }
        }

        public void SetItemDeatails(string html)
        {
            if (html != string.Empty)
            {
                Html.Visibility = Visibility.Visible;
                Html.NavigateToString(html);
            }
            else
            {
                Html.Visibility = Visibility.Collapsed;
            }
        }
    }
}
