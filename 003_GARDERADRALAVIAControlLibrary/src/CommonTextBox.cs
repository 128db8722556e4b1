/*
 * A text box that keeps the base class's character filter and also sets IsError from the assigned
 * verifier each time its text changes.
 */
using System.Windows.Controls;

namespace GARDERA.DRALAVIA.ControlLibrary
{
    /// <summary>
    /// 通用输入框
    /// </summary>
    public class CommonTextBox : CustomBaseTextBox
    {
        public CommonTextBox()
        {
            TextChanged += OnTextChanged;
        }

        /// <summary>
        /// 文本改变的操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="textChangedEventArgs"></param>
        private void OnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            // Without a verifier IsError keeps its last value; the check gets the trimmed text, so
            // leading and trailing spaces never decide the result.
            if (VerifyMethod != null)
            {
                IsError = !VerifyMethod.CheckValidation(Text.Trim());
            }
        }

    }
}
