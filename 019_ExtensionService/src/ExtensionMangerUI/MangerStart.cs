/*
 * Opens the main extension manager window modally at the given size, optionally owned by a parent
 * window, and calls the view model's FireEvent once the dialog closes.
 */
namespace ExtensionMangerUI {

    using System.Windows;

    internal class MangerStart {

        public void StartExpanderManger(int width, int height, Window parent = null, bool enableOem = false) {
            MainView mainView = new MainView();
            mainView.Width = width;
            mainView.Height = height;
            // All three flags are the negation of enableOem.
            MainViewModel viewModel = new MainViewModel(mainView, !enableOem, !enableOem, !enableOem);

            if (parent != null) {
                mainView.Owner = parent;
                mainView.ShowInTaskbar = false;
            } else {
                mainView.ShowInTaskbar = true;
            }

            mainView.DataContext = viewModel;
            mainView.ShowDialog();
            viewModel.FireEvent();
        }
    }
}
