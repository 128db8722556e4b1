using System.Windows;
using System.Windows.Controls;

namespace GARDERA.ZENRIREX.Framework
{
    /// <summary>
    /// A text box that carries an error flag for the window's validation.
    /// </summary>
    public class CommonTextBox : TextBox
    {
        public static readonly DependencyProperty IsErrorProperty = DependencyProperty.Register(
            "IsError", typeof(bool), typeof(CommonTextBox), new PropertyMetadata(false));

        public bool IsError
        {
            get { return (bool)GetValue(IsErrorProperty); }
            set { SetValue(IsErrorProperty, value); }
        }
    }
}
