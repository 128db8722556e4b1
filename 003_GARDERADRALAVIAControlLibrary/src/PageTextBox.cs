/*
 * Text box for entering a page number between MinPage and MaxPage. Typing is first filtered to
 * digits by the base class's integer pattern, then checked by a ContinuousNumberVerify whose Min
 * and Max follow MinPage and MaxPage. A rejected non-empty entry is replaced by the last accepted
 * one, which is kept in _beforePage. An empty box is tolerated while editing and refilled when
 * focus leaves. Changes to MaxPage reach the verifier through a value-changed handler that is tied
 * to Loaded and Unloaded.
 */
namespace GARDERA.DRALAVIA.ControlLibrary
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// 页数输入框
    /// </summary>
    public class PageTextBox : CustomBaseTextBox
    {
        /// <summary>
        /// 标识最大页的依赖属性
        /// </summary>
        public static readonly DependencyProperty MaxPageProperty = DependencyProperty.Register("MaxPage", typeof(int),
            typeof(PageTextBox), new PropertyMetadata(1));

        private int _minPage;

        /// <summary>
        /// 变化之前的输入（非法输入时需要）
        /// </summary>
        private string _beforePage;

        /// <summary>
        /// 构造方法
        /// </summary>
        public PageTextBox()
        {
            TextChanged += OnPageChanged;
            KeyUp += OnKeyUp;
            LostFocus += OnLostFocus;
            ContentType = ImputType.Interger;
            _minPage = 1;
            // MaxPage still has its default of 1 here, so the verifier starts with 1 as both
            // bounds until MaxPage is set.
            var vertify = new ContinuousNumberVerify {Max = MaxPage, Min = _minPage};
            VerifyMethod = vertify;
            _beforePage = "1";
            // Registered here as well as on Loaded, so the handler works before the control is
            // first loaded.
            RegisterChangedEvent();
            Unloaded += (sender,args)=>
            {
                UnRegisterChangedEvent();
            };
            Loaded += (sender, args) =>
            {
                // Removing before adding keeps a single subscription when Loaded follows the
                // constructor's registration or fires again after a reload. Unloaded removes it,
                // so the descriptor does not keep a handler for a control that is no longer shown.
                UnRegisterChangedEvent();
                RegisterChangedEvent();
            };
        }

        #region 属性

        /// <summary>
        /// 最大页
        /// </summary>
        public int MaxPage
        {
            get { return (int) GetValue(MaxPageProperty); }
            set { SetValue(MaxPageProperty, value); }
        }

        /// <summary>
        /// 最小页
        /// </summary>
        public int MinPage
        {
            get
            {
                return _minPage;
            }
            set
            {
                if (_minPage != value)
                {
                    _minPage = value;
                    // Only the verifier's lower bound changes; the current text is not checked
                    // again here.
                    var vertify = VerifyMethod as ContinuousNumberVerify;
                    if (vertify != null)
                    {
                        vertify.Min = _minPage;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 页输入改变
        /// </summary>
        /// <param name="sender">操作事件发送者</param>
        /// <param name="textChangedEventArgs">操作事件参数</param>
        private void OnPageChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            var check = true;
            if (VerifyMethod != null)
            {
                check = VerifyMethod.CheckValidation(Text.Trim());
            }

            if (check)
            {
                // The raw text, spaces included, is remembered as the fallback.
                _beforePage = Text;
            }
            else
            {
                // Empty text is left alone so the user can clear the box and type a new number;
                // OnLostFocus refills it.
                if (Text.Trim() != string.Empty)
                {
                    Text = _beforePage;
                    SelectionStart = Text.Length;
                }
            }
        }

        private void OnLostFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            if (Text.Trim() == string.Empty)
            {
                // Falls back to the last accepted page, or to MinPage when none was kept; at the
                // start this gives "1".
                Text = _beforePage != string.Empty ? _beforePage : MinPage.ToString();
            }
        }

        private void OnKeyUp(object sender, KeyEventArgs arg)
        {
            var key = arg.Key;
        }

        /// <summary>
        /// 设置验证方式
        /// </summary>
        /// <param name="sender">事件发生者</param>
        /// <param name="eventArgs">事件参数</param>
        private void SetVerify(object sender, System.EventArgs eventArgs)
        {
            var vertify = (ContinuousNumberVerify) VerifyMethod;
            // Once the verifier has the new MaxPage, the current text is checked again, so a page
            // above the new maximum is replaced by the new maximum.
            if (vertify != null)
            {
                vertify.Max = MaxPage;
                // For an empty box, OnPageChanged leaves the text as it is, so a new _beforePage
                // only shows when focus leaves.
                if (!VerifyMethod.CheckValidation(Text.Trim()))
                {
                    _beforePage = MaxPage.ToString();
                }
                OnPageChanged(null, null);
            }
        }

        /// <summary>
        /// 注册属性值改变事件
        /// </summary>
        private void RegisterChangedEvent()
        {
            // AddValueChanged calls SetVerify whenever MaxPage changes on this instance.
            DependencyPropertyDescriptor dp = DependencyPropertyDescriptor.FromProperty(MaxPageProperty,typeof(PageTextBox));
            dp.AddValueChanged(this,SetVerify);
        }

        /// <summary>
        /// 反注册属性值改变事件
        /// </summary>
        private void UnRegisterChangedEvent()
        {
            DependencyPropertyDescriptor dp = DependencyPropertyDescriptor.FromProperty(MaxPageProperty, typeof(PageTextBox));
            dp.RemoveValueChanged(this, SetVerify);
        }
    }
}
