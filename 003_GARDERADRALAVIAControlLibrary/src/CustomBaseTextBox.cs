/*
 * Base text box that filters typing with a regular expression chosen from ContentType. It carries
 * an IsError flag and a Format string as dependency properties for styles and subclasses. Each
 * text change is matched against the current pattern: a match is remembered in ChangedValue, and a
 * mismatch puts the remembered text back. A verifier assigned to VerifyMethod is run again on the
 * trimmed text whenever it raises PropertyChanged, which updates IsError. Ordinary text changes do
 * not touch IsError in this class.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace GARDERA.DRALAVIA.ControlLibrary
{
    /// <summary>
    /// 文本框基类
    /// </summary>
    public class CustomBaseTextBox : TextBox
    {
        /// <summary>
        /// 标识此文本框验证是否失败的依赖属性
        /// </summary>
        public static readonly DependencyProperty IsErrorProperty = DependencyProperty.Register(
            "IsError", typeof(bool), typeof(CustomBaseTextBox), new PropertyMetadata(false));

        /// <summary>
        /// 文本格式
        /// </summary>
        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register("Format",
            typeof(string), typeof(CustomBaseTextBox), new PropertyMetadata(""));

        /// <summary>
        /// 改变之前的值
        /// </summary>
        protected string ChangedValue;

        /// <summary>
        /// 正则验证器
        /// </summary>
        private Regex _vertifyReg;

        private ImputType _contentType;

        private BaseVerify _verifyMethod;

        public CustomBaseTextBox()
        {
            // ChangedValue has to be set before CreateRegex, because CreateRegex runs the filter
            // at once and a mismatch writes ChangedValue back into Text.
            ChangedValue = string.Empty;
            CreateRegex();
            TextChanged += ContentChanged;
            LostFocus += OnLostFocus;
            GotFocus += OnGotFocus;
        }

        private void OnGotFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            // Selecting everything on focus lets the next keystroke replace the whole value.
            SelectAll();
        }

        private void OnLostFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            
        }

        /// <summary>
        /// 内容改变
        /// </summary>
        /// <param name="sender">事件发生者</param>
        /// <param name="arg">事件参数</param>
        private void ContentChanged(object sender, TextChangedEventArgs arg)
        {
            var result = true;
            if (_vertifyReg != null)
            {
                // Without a pattern, any text is accepted and remembered.
                result = _vertifyReg.IsMatch(Text);
            }

            if (result)
            {
                ChangedValue = Text;
            }
            else
            {
                // The last accepted text comes back and the caret moves to its end; e.g. with the
                // integer pattern and text "12", typing "a" gives "12a", which fails and returns
                // to "12".
                Text = ChangedValue;
                SelectionStart = Text.Length;
            }
        }

        #region 属性

        public bool IsError
        {
            get { return (bool)GetValue(IsErrorProperty); }
            set { SetValue(IsErrorProperty, value); }
        }

        public string Format
        {
            get { return (string) GetValue(FormatProperty); }
            set { SetValue(FormatProperty, value); }
        }

        /// <summary>
        /// 输入字符类型
        /// </summary>
        public ImputType ContentType
        {
            get { return _contentType; }
            set
            {
                _contentType = value;
                // Changing the type rebuilds the pattern and re-filters the current text at once.
                CreateRegex();
            }
        }

        /// <summary>
        /// 提示字符
        /// </summary>
        public string PromptStr { get; set; }

        //值验证方法
        public BaseVerify VerifyMethod
        {
            get { return _verifyMethod; }
            set
            {
                if (_verifyMethod != value)
                {
                    _verifyMethod = value;
                    // The handler is attached to each newly assigned verifier, so later changes to
                    // its settings refresh IsError.
                    _verifyMethod.PropertyChanged += VerifyMethodOnPropertyChanged;
                }
            }
        }

        #endregion

        /// <summary>
        /// 新建正则表达式
        /// </summary>
        private void CreateRegex()
        {
            _vertifyReg = null;
            // Allows an optional leading '+' and digits only: "+12" and an empty box pass, "-1"
            // and "1.5" do not.
            if (_contentType == ImputType.Interger)           //仅接收非负整数
            {
                _vertifyReg = new Regex(@"^\+?[0-9]*$");
            }
            else if (_contentType == ImputType.Demical)       //仅接收非负整数及小数
            {
                // '.' and '-' may appear anywhere, so partial entries such as "-" or "3." pass
                // while typing.
                _vertifyReg = new Regex(@"^\+?[0-9\.-]*$");
            }
            else if (_contentType == ImputType.NumberAndLetters)         //仅接收数字和字母
            {
                _vertifyReg = new Regex(@"^[A-Za-z0-9]*$");
            }
            else if (_contentType == ImputType.CharacterWithoutSignal)    //不包括 %&',:
            {
                // Rejects any text containing %, &, ', comma, :, =, ?, $, \ or ^.
                _vertifyReg = new Regex(@"^[^%&',:=?$\\^]*$");
            }
            else if (_contentType == ImputType.IP)
            {
                _vertifyReg = new Regex(@"^\+?[0-9\.]*$");
            }
            // Re-filters the current text with the new pattern; ContentChanged never reads the
            // null argument.
            ContentChanged(this, null);
        }

        /// <summary>
        /// 属性值验证方法发生改变
        /// </summary>
        /// <param name="sender">发生者</param>
        /// <param name="eventArgs">事件参数</param>
        private void VerifyMethodOnPropertyChanged(object sender, EventArgs eventArgs)
        {
            // The trimmed text is checked, the same as in CommonTextBox.
            IsError = !_verifyMethod.CheckValidation(Text.Trim());
        }
    }
}
