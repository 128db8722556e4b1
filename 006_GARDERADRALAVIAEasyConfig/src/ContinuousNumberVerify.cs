/*
 * Accepts text that parses as a double within the inclusive range Min to Max, which default to 0
 * and 200; decimal values such as 12.5 pass as well. Min and Max are dependency properties so they
 * can be bound. The constructor hooks both to the base ValueChanged handler, so a change to either
 * limit is raised as this verifier's PropertyChanged event.
 */
using System;
using System.Windows;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 连续输入整数校验
    /// </summary>
    public class ContinuousNumberVerify : BaseVerify
    {
        #region DependencyProperty
        /// <summary>
        /// 支持TwoWay绑定
        /// </summary>
        public static readonly DependencyProperty MaxProperty =
            DependencyProperty.Register("Max", typeof(double), typeof(ContinuousNumberVerify), new PropertyMetadata((200.0)));
        #endregion

        #region DependencyProperty
        /// <summary>
        /// 支持TwoWay绑定
        /// </summary>
        public static readonly DependencyProperty MinProperty =
            DependencyProperty.Register("Min", typeof(double), typeof(ContinuousNumberVerify), new PropertyMetadata((0.0)));
        #endregion

        #region properties
        /// <summary>
        /// 最大值
        /// </summary>
        public double Max
        {
            get { return (double)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        /// <summary>
        /// 最小值
        /// </summary>
        public double Min
        {
            get { return (double)GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public ContinuousNumberVerify()
        {
            #region PropertyMetadata
            // Subscribing each notifier to ValueChanged is what forwards a change of Max or Min to
            // PropertyChanged; without it, a bound limit could change silently.
            PropertyChangeNotifier maxPropertyChangeNotifier = new PropertyChangeNotifier(this, "Max");
            maxPropertyChangeNotifier.ValueChanged += ValueChanged;

            PropertyChangeNotifier minPropertyChangeNotifier = new PropertyChangeNotifier(this, "Min");
            minPropertyChangeNotifier.ValueChanged += ValueChanged;
            #endregion
        }

        /// <summary>
        /// 校验值
        /// </summary>
        /// <param name="content">要校验的文本</param>
        /// <returns>true表示通过校验，false表示未通过校验</returns>
        public override bool CheckValidation(string content)
        {
            if (content == null)
            {
                return false;
            }

            // Whitespace-only text is rejected, and the trimmed text is what gets parsed, so " 15
            // " is read as 15.
            if (content.Trim() == string.Empty)
            {
                return false;
            }

            double number;
            // Double.TryParse without a format provider uses the current culture, so the accepted
            // decimal separator follows the thread's culture.
            if (!Double.TryParse(content.Trim(), out number))
            {
                return false;
            }

            // Both bounds are inclusive: with the defaults, 0 and 200 pass while -1 and 200.1
            // fail.
            if (number > this.Max || number < this.Min)
            {
                return false;
            }

            return true;
        }

    }
}
