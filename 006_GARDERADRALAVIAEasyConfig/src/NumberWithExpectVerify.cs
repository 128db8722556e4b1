/*
 * Accepts text that parses as a double either inside the inclusive range Min to Max (defaults 0
 * and 200) or equal to one of the values listed in ExpectNumberStr, a comma-separated string. Min
 * and Max are bindable dependency properties whose changes reach the base PropertyChanged event
 * through the notifiers set up in the constructor. ExpectNumberStr is a plain property and raises
 * no change.
 */
using System;
using System.Windows;
using System.Linq;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    ///验证输入，连续的数字范围+期望的数据值
    /// </summary>
    public class NumberWithExpectVerify : BaseVerify
    {
        #region DependencyProperty
        /// <summary>
        /// 支持TwoWay绑定
        /// </summary>
        public static readonly DependencyProperty MaxProperty =
            DependencyProperty.Register("Max", typeof(double), typeof(NumberWithExpectVerify), new PropertyMetadata((200.0)));
        #endregion

        #region DependencyProperty
        /// <summary>
        /// 支持TwoWay绑定
        /// </summary>
        public static readonly DependencyProperty MinProperty =
            DependencyProperty.Register("Min", typeof(double), typeof(NumberWithExpectVerify), new PropertyMetadata((0.0)));
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public NumberWithExpectVerify()
        {
            #region PropertyMetadata
            // Both notifiers feed ValueChanged, so a change to either bound limit raises
            // PropertyChanged on this verifier.
            PropertyChangeNotifier maxPropertyChangeNotifier = new PropertyChangeNotifier(this, "Max");
            maxPropertyChangeNotifier.ValueChanged += ValueChanged;

            PropertyChangeNotifier minPropertyChangeNotifier = new PropertyChangeNotifier(this, "Min");
            minPropertyChangeNotifier.ValueChanged += ValueChanged;
            #endregion
        }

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

        /// <summary>
        /// 例如：3.6,3.7,3.8,3.9,4.0
        /// </summary>
        public string ExpectNumberStr { get; set; }
        #endregion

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

            // Blank text is rejected; parsing uses the trimmed text in the current culture.
            if (content.Trim() == string.Empty)
            {
                return false;
            }

            double number;
            if (!Double.TryParse(content.Trim(), out number))
            {
                return false;
            }

            // In-range values pass without looking at the list; only out-of-range values are
            // checked against the expected values.
            if (number > this.Max || number < this.Min)
            {
                // With no list set, every value outside the range fails.
                if (string.IsNullOrEmpty(this.ExpectNumberStr)) return false;

                // With Max 4 and list "4.5, 5,abc", Split gives "4.5", " 5" and "abc": input 5
                // passes, "abc" never matches, and 6 fails. The comparison is exact double
                // equality, so 4.50 matches 4.5.
                var numberList = this.ExpectNumberStr.Split(',').ToList();
                // Each list entry is trimmed, parsed as a number and compared by value.
                return numberList.Any(s => { double expect; return Double.TryParse(s.Trim(), out expect) && expect == number; });
            }

            return true;
        }
    }
}
