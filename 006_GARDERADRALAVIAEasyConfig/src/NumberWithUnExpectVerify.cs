/*
 * Accepts text that parses as a double inside the inclusive range Min to Max (defaults 0 and 200)
 * unless it equals one of the excluded values in UnExpectNumberList. As in the other range
 * verifiers, Min and Max are dependency properties whose changes reach PropertyChanged through the
 * constructor's notifiers. The excluded list is a plain property and raises no change.
 */
using System;
using System.Linq;
using System.Windows;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    ///验证输入，连续的数字范围
    /// </summary>
    public class NumberWithUnExpectVerify : BaseVerify
    {
        #region DependencyProperty
        /// <summary>
        /// 支持TwoWay绑定
        /// </summary>
        public static readonly DependencyProperty MaxProperty =
            DependencyProperty.Register("Max", typeof(double), typeof(NumberWithUnExpectVerify), new PropertyMetadata((200.0)));
        #endregion

        #region DependencyProperty
        /// <summary>
        /// 支持TwoWay绑定
        /// </summary>
        public static readonly DependencyProperty MinProperty =
            DependencyProperty.Register("Min", typeof(double), typeof(NumberWithUnExpectVerify), new PropertyMetadata((0.0)));
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public NumberWithUnExpectVerify()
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
        public System.Collections.Generic.List<double> UnExpectNumberList { get; set; }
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

            // The range is checked first, so a value outside it fails whatever the list holds.
            // With Min 0, Max 10 and list {3, 7}, 5 passes, 7 fails and 12 fails. Exclusion uses
            // exact double equality, so 7.0 matches 7.
            if (number <= this.Max && number >= this.Min)
            {
                // UnExpectNumberList may be left unset; an unset or empty
                // list excludes nothing.
                return this.UnExpectNumberList == null || this.UnExpectNumberList.All(unexpectdata => number != unexpectdata);
            }

            return false;
        }
    }
}
