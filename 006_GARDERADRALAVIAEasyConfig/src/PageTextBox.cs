/*
 * A page-number text box that keeps the last accepted entry and reverts any non-blank edit the
 * verifier rejects. The constructor hooks TextChanged and LostFocus and installs a
 * ContinuousNumberVerify with bounds 1..1. The MaxPage and MinPage setters push new bounds into
 * that verifier while it is still the active VerifyMethod. OnPageChanged records valid text in
 * _beforePage and restores it over invalid text. Blank text is left alone while typing, and
 * OnLostFocus fills it back in.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 翻页文本框
    /// </summary>
    public class PageTextBox : CustomBaseTextBox
    {
        /// <summary>
        /// 最大页数
        /// </summary>
        private int _maxPage;
        /// <summary>
        /// 最大页数
        /// </summary>
        public int MaxPage
        {
            get { return _maxPage; }
            set
            {
                // The verifier is only touched on a real change, so assigning the same value does
                // nothing.
                if (_maxPage != value)
                {
                    _maxPage = value;
                    // If VerifyMethod has been replaced by another type or cleared, the cast gives
                    // null and only the field changes.
                    ContinuousNumberVerify continuousNumberVerify = VerifyMethod as ContinuousNumberVerify;
                    if (continuousNumberVerify != null)
                    {
                        continuousNumberVerify.Max = _maxPage;
                    }
                }
            }
        }

        /// <summary>
        /// 最小页数
        /// </summary>
        private int _minPage;
        /// <summary>
        /// 最小页数
        /// </summary>
        public int MinPage
        {
            get { return _minPage; }
            set
            {
                if (_minPage != value)
                {
                    _minPage = value;
                    ContinuousNumberVerify continuousNumberVerify = VerifyMethod as ContinuousNumberVerify;
                    if (continuousNumberVerify != null)
                    {
                        continuousNumberVerify.Min = _minPage;
                    }
                }
            }
        }

        /// <summary>
        /// 上一次有效的页数
        /// </summary>
        private string _beforePage;

        /// <summary>
        /// 初始化翻页文本框
        /// </summary>
        public PageTextBox()
        {
            TextChanged += OnPageChanged;
            LostFocus += OnLostFocus;
            ContentType = ImputType.Interger;
            _minPage = 1;
            _maxPage = 1;
            ContinuousNumberVerify continuousNumberVerify = new ContinuousNumberVerify
            {
                Max = _maxPage,
                Min = _minPage
            };
            VerifyMethod = continuousNumberVerify;
            // Starts equal to the initial minimum, so a blank box can be refilled before any valid
            // entry is made.
            _beforePage = "1";
        }

        /// <summary>
        /// 页数改变时事件
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="textChangedEventArgs">文本改变事件参数</param>
        private void OnPageChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            bool isValid = true;
            if (VerifyMethod != null)
            {
                // Trimming keeps surrounding spaces from affecting the range check.
                isValid = VerifyMethod.CheckValidation(Text.Trim());
            }

            if (isValid)
            {
                _beforePage = Text;
            }
            else
            {
                // Blank text is tolerated so the user can clear the box and type a new number.
                // OnLostFocus refills it if they leave it empty.
                if (Text.Trim() != string.Empty)
                {
                    // Assigning Text raises TextChanged again, which re-enters this handler with
                    // the restored value.
                    Text = _beforePage;
                    // Moves the caret to the end after a revert. For example, with max 10, typing
                    // "5" after "10" gives "105", which is rejected, so the box returns to "10"
                    // with the caret after the 0.
                    SelectionStart = Text.Length;
                }
            }
        }

        /// <summary>
        /// 失去焦点时响应
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="routedEventArgs">事件参数</param>
        private void OnLostFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            if (Text.Trim() == string.Empty)
            {
                // Falls back to MinPage only when the remembered value is empty.
                Text = _beforePage != string.Empty ? _beforePage : MinPage.ToString();
            }
        }
    }
}
