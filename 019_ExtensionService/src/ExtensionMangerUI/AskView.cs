/*
 * Builds a small modal window entirely in code, with no XAML: the message wraps at 400 wide above
 * a centred row of OK and Cancel buttons, and the window sizes itself to that content.
 */
using System.Windows;
using System.Windows.Controls;

namespace ExtensionMangerUI
{
    /// <summary>
    /// Confirmation dialog over the manager window: ShowDialog returns true for OK, false for Cancel.
    /// </summary>
    public class AskView : Window
    {
        public AskView(string msg, MainView owner)
        {
            // Owner must be set before the window is shown, because CenterOwner needs a window to
            // centre on; it also keeps the dialog above the manager window.
            Owner = owner;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            ShowInTaskbar = false;

            Button okBtn = new Button { Content = "确定", Width = 80, Margin = new Thickness(5), IsDefault = true };
            // Setting DialogResult closes a window opened with ShowDialog. Cancel needs no handler
            // because IsCancel makes WPF close it with false, and Escape does the same. IsDefault
            // lets Enter press OK.
            okBtn.Click += (s, e) => DialogResult = true;
            Button cancelBtn = new Button { Content = "取消", Width = 80, Margin = new Thickness(5), IsCancel = true };

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
            buttons.Children.Add(okBtn);
            buttons.Children.Add(cancelBtn);

            StackPanel panel = new StackPanel { Margin = new Thickness(20) };
            panel.Children.Add(new TextBlock { Text = msg, TextWrapping = TextWrapping.Wrap, MaxWidth = 400, Margin = new Thickness(0, 0, 0, 10) });
            panel.Children.Add(buttons);
            Content = panel;
        }
    }
}
