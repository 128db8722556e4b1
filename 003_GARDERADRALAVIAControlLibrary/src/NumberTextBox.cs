/*
 * Numeric text box whose Up and Down arrow keys step the value, with Format deciding both how the
 * text is parsed and how the result is written back. Format is passed to string.Format, so it must
 * be a composite format string such as "{0:X2}"; an empty Format turns stepping off. Stepping is
 * skipped while IsError is set. Step defaults to 0, so decimal and integer values stay unchanged
 * until Step is assigned.
 */
using System.Windows;
using System.Windows.Input;

namespace GARDERA.DRALAVIA.ControlLibrary
{
    using System;
    using System.Windows.Controls;

    /// <summary>
    /// 带加减按钮的数据文本框
    /// </summary>
    public class NumberTextBox : CustomBaseTextBox
    {
        /// <summary>
        /// 标识加减步长的依赖属性
        /// </summary>
        public static readonly DependencyProperty StepProperty = DependencyProperty.Register("Step", typeof(double),
            typeof(NumberTextBox), new PropertyMetadata(0.0));

        /// <summary>
        /// 构造方法
        /// </summary>
        public NumberTextBox()
        {
            GotFocus += FocusIn;
            PreviewKeyDown += OnPreviewKeyDown;
        }

        /// <summary>
        /// 加减步长
        /// </summary>
        public double Step
        {
            get { return (double) GetValue(StepProperty); }
            set { SetValue(StepProperty, value); }
        }

        /// <summary>
        /// 获取焦点操作
        /// </summary>
        /// <param name="sender">事件发生者</param>
        /// <param name="e">事件参数</param>
        private void FocusIn(object sender, RoutedEventArgs e)
        {
            SelectAll();
        }

        /// <summary>
        /// 键盘按下
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="args">事件参数</param>
        private void OnPreviewKeyDown(object sender, KeyEventArgs args)
        {
            // IsError is whatever the verifier or a subclass last set; while it is true, both
            // arrow keys do nothing.
            if (!IsError)
            {
                if (args.Key == Key.Up)
                {
                    PlusData();
                }
                else if (args.Key == Key.Down)
                {
                    MinusData();
                }
            }
        }

        /// <summary>
        /// 滚轮滚动
        /// </summary>
        /// <param name="sender">事件发生者</param>
        /// <param name="args">事件参数</param>
        private void OnMouseWheel(object sender, MouseWheelEventArgs args)
        {
            if (!IsError)
            {
                if (args.Delta > 0)
                {
                    PlusData();
                }
                else if (args.Delta < 0)
                {
                    MinusData();
                }
            }
        }

        /// <summary>
        /// 按下加号按钮
        /// </summary>
        private void PlusData()
        {
            if (string.IsNullOrEmpty(Format))
            {
                return;
            }

            // Any format that contains 'x' or 'X' reads the text as base 16 and adds 1, whatever
            // Step is. For example, "101" becomes 258 before formatting.
            if (Format.ToLowerInvariant().Contains("x"))
            {
                var data = Convert.ToInt32(Text.Trim(), 16);
                data++;
                Text = string.Format(Format, data);
            }
            else if (Format.Contains("d"))
            {
                // The "d" test is case-sensitive and only reached without an x; Step is truncated
                // toward zero, e.g. Text "7" and Step 2.9 with "{0:d}" give "9".
                var data = Convert.ToInt32(Text.Trim());
                data = data + (int) Step;
                Text = string.Format(Format, data);
            }
            else
            {
                // Other formats parse the text as a double in the current culture, e.g. "1.5" plus
                // Step 0.5 with "{0:0.0}" gives "2.0"; text that does not parse makes Convert
                // throw FormatException.
                var data = Convert.ToDouble(Text.Trim());
                data = data + Step;
                Text = string.Format(Format, data);
            }
        }

        /// <summary>
        /// 按下减号按钮
        /// </summary>
        private void MinusData()
        {
            if (string.IsNullOrEmpty(Format))
            {
                return;
            }

            // Mirrors PlusData: in the hex case the value drops by exactly 1 whatever Step is,
            // e.g. "FF" with "{0:X2}" becomes "FE".
            if (Format.ToLowerInvariant().Contains("x"))
            {
                var data = Convert.ToInt32(Text.Trim(), 16);
                data--;
                Text = string.Format(Format, data);
            }
            else if (Format.Contains("d"))
            {
                // Step is cast to int before subtracting, so a Step below 1 leaves integer values
                // unchanged.
                var data = Convert.ToInt32(Text.Trim());
                data = data - (int) Step;
                Text = string.Format(Format, data);
            }
            else
            {
                var data = Convert.ToDouble(Text.Trim());
                data = data - Step;
                Text = string.Format(Format, data);
            }
        }
    }
}
