/*
 * Code-behind for the main window. It selects the All filter at start and hides the window icon
 * once the native window exists. It moves focus to the search box on Ctrl+E, forwards list
 * selection to the view model's command, and shows or hides the details browser depending on
 * whether HTML is supplied.
 */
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
            // This runs after InitializeComponent because the named controls exist only once the
            // XAML has loaded.
            AllBtn.IsChecked = true;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            WindowHelper.SetWindowIconVisibility(this, false);
            base.OnSourceInitialized(e);
        }
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // The modifier comparison is exact, so Ctrl+Shift+E does not trigger it.
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.E)
            {
                SearchBox.Focus();
            }
        }

        private void List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The view model shows the details of the package chosen in the list.
            MainViewModel viewModel = DataContext as MainViewModel;
            if (viewModel != null)
            {
                viewModel.SelectItemChangedCmd.Execute(List.SelectedItem);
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
