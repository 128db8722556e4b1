/*
 * A WPF window that shows an optional message. It reveals a cancel button only when it is given a
 * cancellation token source or a cancel callback. Clicking the button cancels the source and
 * disables the button, then invokes the callback if one was set.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// ShadeView.xaml 的交互逻辑
    /// </summary>
    public partial class ShadeView : Window
    {
        private readonly CancellationTokenSource _source;
        private readonly Action _cancelMethod;

        public ShadeView()
        {
            InitializeComponent();
        }

        public ShadeView(string message = "", CancellationTokenSource source = null)
        {
            InitializeComponent();

            SetMessage(message);
            _source = source;
            SetBtnState();
        }

        public ShadeView(string message = "", Action cancelMethod = null)
        {
            InitializeComponent();

            SetMessage(message);
            _cancelMethod = cancelMethod;
            SetBtnState();
        }

        public void SetMessage(string msg)
        {
            if (Message != null)
            {
                // A null or empty message leaves the text block as the XAML defines it.
                if (!string.IsNullOrEmpty(msg))
                {
                    Message.Visibility = Visibility.Visible;
                    Message.Text = msg;
                }
            }
        }

        private void SetBtnState()
        {
            // Each parameterized constructor sets only one of the two fields, and either one is
            // enough to show the button.
            if (_source != null || _cancelMethod != null)
            {
                if (CancelBtn != null)
                {
                    CancelBtn.Visibility = Visibility.Visible;
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (_source != null)
            {
                _source.Cancel();
                // The button is disabled only on the token-source path, so it stays clickable when
                // only a callback was given.
                CancelBtn.IsEnabled = false;
            }

            if (_cancelMethod != null)
            {
                _cancelMethod();
            }
        }
    }
}
