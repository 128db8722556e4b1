/*
 * A numeric text box that sets IsError whenever its text is not a decimal within the inclusive
 * range MinNumber to MaxNumber. The range check runs on every text change and also when either
 * bound changes, through DependencyPropertyDescriptor value-changed hooks. Those hooks are removed
 * on Unloaded and added again on Loaded. Gaining focus selects all text. Losing focus fills empty
 * text with MinNumber and formats parsable text with the Percision format string. The base class
 * regex filter also handles TextChanged, because it subscribed first in the base constructor.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    ///     数字文本控件，提供数字范围和隐藏掉焦点的一些特性.
    /// </summary>
    public class NumberTextBox : CustomBaseTextBox
    {
        #region Static Fields

        /// <summary>
        ///     max number.
        /// </summary>
        public static readonly DependencyProperty MaxNumberProperty =
            DependencyProperty.Register(
                "MaxNumber", typeof(int), typeof(NumberTextBox), new PropertyMetadata(200));

        /// <summary>
        ///     min number.
        /// </summary>
        public static readonly DependencyProperty MinNumberProperty =
            DependencyProperty.Register(
                "MinNumber", typeof(int), typeof(NumberTextBox), new PropertyMetadata(0));

        /// <summary>
        ///     The percision property.
        /// </summary>
        public static readonly DependencyProperty PercisionProperty =
            DependencyProperty.Register(
                "Percision", typeof(string), typeof(NumberTextBox), new PropertyMetadata("0.00"));
        #endregion

        #region Constructors and Destructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="NumberTextBox" /> class.
        /// </summary>
        public NumberTextBox()
        {
            this.LostFocus += this.FocusOut;
            this.GotFocus += this.FocusIn;
            // Subscribed after the base filter's handler, so IsError is computed from the text the
            // filter kept.
            this.TextChanged += this.ContentChanged;

            // 注册取值范围修改事件
            this.RegisterChangedEvent();

            // 解决无障碍检测时抛出得异常
            this.Unloaded += (sender, args) => this.UnRegisterChangedEvent();
            // Removes before adding, so the first load does not add a second hook on top of the
            // one registered in the constructor. A reload after Unloaded ends with one hook per
            // bound.
            this.Loaded += (sender, args) =>
                {
                    this.UnRegisterChangedEvent();
                    this.RegisterChangedEvent();
                };
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets or sets MaxNumber.
        /// </summary>
        public int MaxNumber
        {
            get { return (int)GetValue(MaxNumberProperty); }

            set { SetValue(MaxNumberProperty, value); }
        }

        /// <summary>
        ///     Gets or sets MinNumber.
        /// </summary>
        public int MinNumber
        {
            get { return (int)GetValue(MinNumberProperty); }

            set { SetValue(MinNumberProperty, value); }
        }

        /// <summary>
        ///     Gets or sets Percision.
        /// </summary>
        public string Percision
        {
            get { return (string)GetValue(PercisionProperty); }

            set { SetValue(PercisionProperty, value); }
        }
        #endregion

        #region Methods

        /// <summary>
        ///     取值范围改变处理事件.
        ///     主要用于动态改变取值范围.
        /// </summary>
        /// <param name="component">
        ///     事件源.
        /// </param>
        /// <param name="e">
        ///     事件参数.
        /// </param>
        private void ResetError(object component, EventArgs e)
        {
            // The int bounds widen to decimal; the result is inverted because IsNumber reports
            // validity while IsError reports failure.
            this.IsError = !this.IsNumber(this.Text, this.MaxNumber, this.MinNumber);
        }

        /// <summary>
        ///     获取焦点事件处理.
        ///     动态设置格式表达式.
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="e">
        ///     The e.
        /// </param>
        private void FocusIn(object sender, RoutedEventArgs e)
        {
            // Selecting everything lets the first keystroke replace the whole value.
            this.SelectAll();
        }

        /// <summary>
        ///     失去焦点事件处理,根据格式化表达式动态格式化输入内容.
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="e">
        ///     The e.
        /// </param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed.")]
        private void FocusOut(object sender, RoutedEventArgs e)
        {
            if (this.Text.Trim() == string.Empty)
            {
                // Blank or whitespace-only text becomes the lower bound, so the field is not left
                // empty. Setting Text here raises TextChanged and revalidates.
                this.Text = this.MinNumber.ToString();
            }

            decimal res;
            if (decimal.TryParse(this.Text.Trim(), out res))
            {
                // Percision is a .NET numeric format string; with the default "0.00", "5" becomes
                // "5.00" and "3.14159" becomes "3.14". Text that does not parse as a decimal is
                // left unchanged.
                this.Text = res.ToString(this.Percision);
            }
        }
        /// <summary>
        ///     输入文本改变处理.
        /// </summary>
        /// <param name="sender">
        ///     事件源
        /// </param>
        /// <param name="e">
        ///     事件参数
        /// </param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0",
            Justification = "Reviewed.")]
        private void ContentChanged(object sender, TextChangedEventArgs e)
        {
            // Text edits and bound changes share one check through ResetError.
            this.ResetError(sender, e);
        }

        /// <summary>
        /// Both bounds are inclusive. With min 0 and max 200, "200" and " 15 " are valid, while
        /// "200.5", "-1", "abc" and blank text are not.
        /// </summary>
        private bool IsNumber(string data, decimal max, decimal min)
        {
            if (data == null)
            {
                return false;
            }

            if (data.Trim() == string.Empty)
            {
                return false;
            }

            decimal res;
            if (!decimal.TryParse(data.Trim(), out res))
            {
                return false;
            }

            if (res < min || res > max)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        ///     注册文本属性值的修改事件，如果用户修改MaxNumber或MinNumber属性值，会触发ResetError方法.
        /// </summary>
        private void RegisterChangedEvent()
        {
            //获取依赖属性的udpate的奥秘
            System.ComponentModel.DependencyPropertyDescriptor dpd =
                System.ComponentModel.DependencyPropertyDescriptor.FromProperty(MaxNumberProperty, typeof(NumberTextBox));
            // Both bounds route to ResetError, so lowering MaxNumber to 100 while the text is
            // "150" sets IsError to true without any edit.
            dpd.AddValueChanged(this, this.ResetError);
            System.ComponentModel.DependencyPropertyDescriptor dpd2 =
                System.ComponentModel.DependencyPropertyDescriptor.FromProperty(MinNumberProperty, typeof(NumberTextBox));
            dpd2.AddValueChanged(this, this.ResetError);
        }

        /// <summary>
        ///     The un register changed event.
        /// </summary>
        private void UnRegisterChangedEvent()
        {
            System.ComponentModel.DependencyPropertyDescriptor dpdw =
                System.ComponentModel.DependencyPropertyDescriptor.FromProperty(MaxNumberProperty, typeof(NumberTextBox));
            // Removal must name the same control and handler that RegisterChangedEvent added for
            // each property, so the two methods stay symmetric.
            dpdw.RemoveValueChanged(this, this.ResetError);
            System.ComponentModel.DependencyPropertyDescriptor dpd2 =
                System.ComponentModel.DependencyPropertyDescriptor.FromProperty(MinNumberProperty, typeof(NumberTextBox));
            dpd2.RemoveValueChanged(this, this.ResetError);
        }
        #endregion
    }
}
