/*
 * A WPF TextBox base class that filters typed text against a regular expression chosen by
 * ContentType. A change that fails the pattern is reverted to the last accepted text. It also
 * exposes an IsError flag. When a BaseVerify object is assigned, its PropertyChanged event
 * recomputes IsError from the trimmed text. The constructor sets ChangedValue before building the
 * rule, because building the rule also runs the filter once. It subscribes to TextChanged only
 * after that.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using System;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    ///     自定义基础输入文本款.
    /// </summary>
    public class CustomBaseTextBox : TextBox
    {
        #region Static Fields

        /// <summary>
        /// Registered as a dependency property with default false, so styles and bindings can react
        /// when a verifier marks the text as invalid.
        /// </summary>
        public static readonly DependencyProperty IsErrorProperty =
            DependencyProperty.Register(
                "IsError", typeof(bool), typeof(CustomBaseTextBox), new PropertyMetadata(false));
        #endregion

        #region Fields

        private ImputType _contentType;

        /// <summary>
        ///     根据内容类型,生成的验证规则正则表达式.
        /// </summary>
        private Regex _vertifyReg;

        /// <summary>
        ///     验证方法.
        /// </summary>
        private BaseVerify _verifyMethod;
        #endregion

        #region Constructors and Destructor

        public CustomBaseTextBox()
        {
            // Must be set before CreateRegex, because CreateRegex calls ContentChanged, and a
            // mismatch there would restore ChangedValue into Text.
            ChangedValue = string.Empty;

            this.CreateRegex();

            this.TextChanged += this.ContentChanged;
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     控件是否验证出错.
        ///     <c>true</c> 验证出错; 否则 <c>false</c>.
        /// </summary>
        public bool IsError
        {
            get { return (bool)GetValue(IsErrorProperty); }
            set { SetValue(IsErrorProperty, value); }
        }

        #endregion

        #region Properties

        /// <summary>
        ///     内容类型.
        /// </summary>
        public ImputType ContentType
        {
            get { return _contentType; }
            set
            {
                _contentType = value;
                // Rebuilding the rule also re-runs ContentChanged, so the current text is checked
                // against the new type straight away.
                this.CreateRegex();
            }
        }

        /// <summary>
        ///     获取或设置输入提示字符串.
        /// </summary>
        public string PromptStr { get; set; }

        public BaseVerify VerifyMethod
        {
            get { return _verifyMethod; }
            set
            {
                _verifyMethod = value;
                // Each assignment subscribes to the new verifier, so later changes to it
                // re-evaluate IsError without waiting for a text edit.
                _verifyMethod.PropertyChanged += this.VerifyMethodOnPropertyChanged;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        ///     上一次有效输入值.
        /// </summary>
        protected string ChangedValue;

        #endregion

        #region Methods

        /// <summary>
        ///     内容改变处理.
        /// </summary>
        /// <param name="sender">
        ///     事件源
        /// </param>
        /// <param name="arg">
        ///     事件参数
        /// </param>
        private void ContentChanged(object sender, TextChangedEventArgs arg)
        {
            // Starts as valid so that types with no pattern accept every edit.
            bool valid = true;

            //未创建验证规则,总是输入有效.
            if (_vertifyReg != null)
            {
                //验证输入是否有效
                valid = _vertifyReg.IsMatch(Text);
            }

            if (valid)
            {
                // Remembers the accepted text as the value to fall back to on the next rejected
                // edit.
                ChangedValue = Text;
            }
            else
            {
                //无效,恢复原来输入,并将光标置于末尾
                Text = ChangedValue;
                // Assigning Text raises TextChanged again, and the restored text matches, so that
                // nested call accepts it. For example, under Interger with "12" accepted, typing
                // "12a" fails and Text becomes "12" with the caret at 2.
                SelectionStart = Text.Length;
            }
        }

        /// <summary>
        ///     根据内容类型生成规则正则表达式.
        /// </summary>
        private void CreateRegex()
        {
            // Cleared first, so IpOrDomainName and any type without a branch are left with no
            // filter.
            _vertifyReg = null;
            if (_contentType == ImputType.Interger)
            {
                // Optional leading plus, then digits only. Empty text matches, so the box can be
                // cleared. "+12" passes and "-1" fails.
                _vertifyReg = new Regex(@"^\+?[0-9]*$");
            }
            else if (_contentType == ImputType.Demical)
            {
                // Checks characters only, not the shape of the number: digits, dots and minus
                // signs in any order after an optional plus. "1.5" and "-3" pass.
                _vertifyReg = new Regex(@"^\+?[0-9\.-]*$");
            }
            else if (_contentType == ImputType.NumberAndLetters)
            {
                _vertifyReg = new Regex(@"^[A-Za-z0-9]*$");
            }
            else if (_contentType == ImputType.CharacterWithoutSignal)
            {
                // Rejects any of the characters \ / : * ? " < > | anywhere in the text.
                _vertifyReg = new Regex(@"^[^\\/:*?""<>|]*$");
            }
            else if (_contentType == ImputType.IP)
            {
                _vertifyReg = new Regex(@"^\+?[0-9\.]*$");
            }
            else if (_contentType == ImputType.IpOrDomainName)
            {
            }
            else if (_contentType == ImputType.NumberLetterUnderline)
            {
                _vertifyReg = new Regex(@"^[0-9a-zA-Z_]*$");
            }
            else if (_contentType == ImputType.Ascii)
            {
                // Allows only characters with codes 0 through 127.
                _vertifyReg = new Regex(@"^[\x00-\x7f]*$");
            }

            // Re-checks the current text against the new rule; the event arguments are not read by
            // ContentChanged.
            this.ContentChanged(this, null);
        }

        private void VerifyMethodOnPropertyChanged(object sender, EventArgs eventArgs)
        {
            // Uses the trimmed text, matching what CommonTextBox passes to the same verifier.
            IsError = !_verifyMethod.CheckValidation(Text.Trim());
        }

        #endregion
    }
}
