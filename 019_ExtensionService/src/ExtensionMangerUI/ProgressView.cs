/*
 * Builds in code a progress window with a message line, an error line that stays collapsed until
 * it has text, and five buttons whose visibility binds to flags on the DataContext. Each public
 * method picks one mix of message, error and visible buttons and hands it to Show, which applies
 * it through the dispatcher. Retry, Continue and Cancel run view-model commands, while Complete
 * and Close only close the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ExtensionMangerUI
{
    /// <summary>
    /// Progress dialog of one install, uninstall or update. ProgressViewModel calls it from the service's
    /// worker thread, so every method marshals to the dispatcher. The buttons bind to the view model's
    /// commands and Is*Visible flags, which the methods set.
    /// </summary>
    public class ProgressView : Window
    {
        private readonly TextBlock _messageBox;
        private readonly TextBlock _errorBox;

        public ProgressView(MainView owner)
        {
            Owner = owner;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            ShowInTaskbar = false;

            _messageBox = new TextBlock { TextWrapping = TextWrapping.Wrap, MaxWidth = 400, Margin = new Thickness(0, 0, 0, 10) };
            _errorBox = new TextBlock { TextWrapping = TextWrapping.Wrap, MaxWidth = 400, Margin = new Thickness(0, 0, 0, 10), Visibility = Visibility.Collapsed };

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
            buttons.Children.Add(CreateButton("重试", "RetryCommand", "IsRetryVisible", null));
            buttons.Children.Add(CreateButton("继续", "ContinueCommand", "IsContinueVisible", null));
            buttons.Children.Add(CreateButton("取消", "CancelCommand", "IsCancelVisible", null));
            buttons.Children.Add(CreateButton("完成", null, "IsCompleteVisible", (s, e) => Close()));
            buttons.Children.Add(CreateButton("关闭", null, "IsCloseVisible", (s, e) => Close()));

            StackPanel panel = new StackPanel { Margin = new Thickness(20) };
            panel.Children.Add(_messageBox);
            panel.Children.Add(_errorBox);
            panel.Children.Add(buttons);
            Content = panel;
        }

        /// <summary>
        /// Both command and click are optional and a null skips that hookup, so a button can run a
        /// bound command, a click handler, or both.
        /// </summary>
        private static Button CreateButton(string text, string command, string visible, RoutedEventHandler click)
        {
            Button button = new Button { Content = text, Width = 80, Margin = new Thickness(5) };
            if (command != null)
            {
                button.SetBinding(Button.CommandProperty, new Binding(command));
            }
            if (click != null)
            {
                button.Click += click;
            }
            // The converter turns true into Visible and false into Collapsed, so hidden buttons
            // take no space in the row.
            button.SetBinding(VisibilityProperty, new Binding(visible) { Converter = new BooleanToVisibilityConverter() });
            return button;
        }

        /// <summary>
        /// Each call sets all five button flags, so any button not passed as true is hidden.
        /// </summary>
        private void Show(string msg, string error, bool retry, bool isContinue, bool cancel, bool complete, bool close)
        {
            // BeginInvoke queues the update and returns at once, so the calling thread never
            // waits, and updates at the same priority run in the order they were queued.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // A null message keeps the current text, which is how SetContinue can leave the
                // last line in place.
                if (msg != null)
                {
                    _messageBox.Text = msg;
                }
                // The error is replaced on every call, so a call without one clears the earlier
                // error, and null or empty text also collapses the box.
                _errorBox.Text = error;
                _errorBox.Visibility = string.IsNullOrEmpty(error) ? Visibility.Collapsed : Visibility.Visible;
                // If DataContext isn't a ProgressViewModel, the text still changes but the button
                // flags stay as they were.
                ProgressViewModel viewModel = DataContext as ProgressViewModel;
                if (viewModel != null)
                {
                    viewModel.IsRetryVisible = retry;
                    viewModel.IsContinueVisible = isContinue;
                    viewModel.IsCancelVisible = cancel;
                    viewModel.IsCompleteVisible = complete;
                    viewModel.IsCloseVisible = close;
                }
            }));
        }

        public void SetProgressMessage(string msg)
        {
            // Working state: no buttons are shown while the operation runs.
            Show(msg, null, false, false, false, false, false);
        }

        public void SetSuccess(string msg)
        {
            // Only Complete is shown, and it closes the window.
            Show(msg, null, false, false, false, true, false);
        }

        public void SetFailed(string msg, string error = null)
        {
            // Retry and Close are both shown: Retry goes to the view model's command, and Close
            // just closes.
            Show(msg, error, true, false, false, false, true);
        }

        /// <summary>
        /// Asks whether an unsigned package is installed anyway: Continue or Cancel answers the view model.
        /// </summary>
        public void QueryContinue(string msg)
        {
            // Continue and Cancel are the only buttons shown, so the user must pick one of them
            // before the question is answered.
            Show(msg, null, false, true, true, false, false);
        }

        /// <summary>
        /// Back to the working state after Retry or Continue; without a message the shown text stays.
        /// </summary>
        public void SetContinue(string msg = null)
        {
            Show(msg, null, false, false, false, false, false);
        }
    }
}
