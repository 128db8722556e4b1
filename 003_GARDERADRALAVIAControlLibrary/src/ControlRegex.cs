/*
 * Provides text validators for input fields; each derives from BaseVerify and judges one string
 * through CheckValidation. The numeric validators reject null, blank or unparsable text. They keep
 * Min and Max as dependency properties so the bounds can be bound in XAML, and they relay changes
 * to those bounds as BaseVerify.PropertyChanged so a caller can re-run validation. Range checks
 * are inclusive, and two variants widen or narrow the range with a list of extra allowed or
 * forbidden values. The remaining validators check free text against allowed or excluded
 * characters and an encoded byte limit, dotted IPv4 addresses, and date-time text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.ControlLibrary
{
    #region 正则表达式

    #region BaseVerify

    /// <summary>
    /// Deriving from DependencyObject lets subclasses host bindable properties. ValueChanged is the
    /// handler subclasses attach to property notifiers, and it re-raises PropertyChanged from the
    /// validator with null event data.
    /// </summary>
    public abstract class BaseVerify : DependencyObject
    {
        public abstract bool CheckValidation(string content);

        public event EventHandler PropertyChanged;

        protected void ValueChanged(object component, EventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, null);
            }
        }
    }

    #endregion

    #region ContinuousNumberVerify

    /// <summary>
    /// 连续数字校验 - 只能输入指定类型的连续数据 - 0-300
    /// </summary>
    public class ContinuousNumberVerify : BaseVerify
    {
        /// <summary>
        /// The defaults give an inclusive range of 0 to 200 until Max or Min is set.
        /// </summary>
        public static readonly DependencyProperty MaxProperty =
            DependencyProperty.Register("Max", typeof (double), typeof (ContinuousNumberVerify),
                new PropertyMetadata(200.0));

        public static readonly DependencyProperty MinProperty =
            DependencyProperty.Register("Min", typeof (double), typeof (ContinuousNumberVerify),
                new PropertyMetadata(0.0));

        /// <summary>
        /// Attaches ValueChanged to one PropertyChangeNotifier for Max and one for Min; this is how
        /// changes to the bounds reach PropertyChanged.
        /// </summary>
        public ContinuousNumberVerify()
        {
            var max = new PropertyChangeNotifier(this, "Max");
            max.ValueChanged += ValueChanged;

            var min = new PropertyChangeNotifier(this, "Min");
            min.ValueChanged += ValueChanged;
        }

        /// <summary>
        /// 设置最大边界
        /// </summary>
        public double Max
        {
            get { return (double) GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        /// <summary>
        /// 设置最小边界
        /// </summary>
        public double Min
        {
            get { return (double) GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }

        /// <summary>
        /// Trims, parses with the current culture, and accepts only values within [Min, Max].
        /// Example with the defaults: " 150 " passes, while "200.5", "-1" and "abc" all fail.
        /// </summary>
        public override bool CheckValidation(string content)
        {
            if (content == null)
            {
                return false;
            }

            if (content.Trim() == string.Empty)
            {
                return false;
            }

            double dataContext;
            if (!double.TryParse(content.Trim(), out dataContext))
            {
                return false;
            }

            if ((dataContext > Max)
                || (dataContext < Min))
            {
                return false;
            }

            return true;
        }
    }

    #endregion

    #region HexVerify

    /// <summary>
    /// 十六进制输入校验
    /// </summary>
    public class HexVerify : ContinuousNumberVerify
    {
        public override bool CheckValidation(string content)
        {
            if (content == null)
            {
                return false;
            }

            if (content.Trim() == string.Empty)
            {
                return false;
            }

            content = StringProcessor.RemovePrefix(content, "0x");

            ulong dataContext;
            // The digits are parsed as hexadecimal into an unsigned 64-bit value, so a minus sign
            // or more than 16 digits fails. Trim is needed because AllowHexSpecifier alone permits
            // no surrounding spaces. With the inherited default bounds, "C8" (200) passes and "C9"
            // (201) fails.
            if (!ulong.TryParse(content.Trim(), NumberStyles.AllowHexSpecifier, new CultureInfo(""), out dataContext))
            {
                return false;
            }
            if ((dataContext > Max)
                || (dataContext < Min))
            {
                return false;
            }

            return true;
        }
    }

    #endregion

    #region BinaryVerify

    /// <summary>
    ///二进制输入校验
    /// </summary>
    public class BinaryVerify : ContinuousNumberVerify
    {
        public override bool CheckValidation(string content)
        {
            if (content == null)
            {
                return false;
            }

            if (content.Trim() == string.Empty)
            {
                return false;
            }

            //判断是否是0，1组成
            Regex reg = new Regex(@"^\+?[0-1]*$");

            // The pattern above allows an optional leading plus followed by only 0s and 1s. It is
            // matched against the untrimmed text, so surrounding spaces fail here.
            if (reg.IsMatch(content))
            {
                //是否在特定范围内
                uint numberBinary;
                // Conversion to a 32-bit unsigned value fails, rejecting the input, for more than
                // 32 digits (overflow) or text Convert cannot read. Otherwise, for example,
                // "1100100" becomes 100 and is checked against Min and Max.
                try
                {
                    numberBinary = Convert.ToUInt32(content, 2);
                }
                catch (OverflowException)
                {
                    return false;
                }
                catch (FormatException)
                {
                    return false;
                }
                if (numberBinary > Max || numberBinary < Min)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            return true;
        }
    }

    #endregion

    #region NumberWithExpectVerify

    /// <summary>
    /// 没有连续数值的校验 - 某些数值是没有用的应该被跳过 - 0~100 不想要的数值之是0 
    /// </summary>
    public class NumberWithExpectVerify : BaseVerify
    {
        public static readonly DependencyProperty MaxProperty =
            DependencyProperty.Register("Max", typeof (double), typeof (NumberWithExpectVerify),
                new PropertyMetadata(200.0));

        public static readonly DependencyProperty MinProperty =
            DependencyProperty.Register("Min", typeof (double), typeof (NumberWithExpectVerify),
                new PropertyMetadata(0.0));

        public NumberWithExpectVerify()
        {
            var max = new PropertyChangeNotifier(this, "Max");
            max.ValueChanged += ValueChanged;

            var min = new PropertyChangeNotifier(this, "Min");
            min.ValueChanged += ValueChanged;
        }

        /// <summary>
        /// Extra values allowed outside the Min–Max range; the list is consulted only for
        /// out-of-range input.
        /// </summary>
        public List<double> ExpectNumberList { get; set; }

        /// <summary>
        /// 设置最大边界
        /// </summary>
        public double Max
        {
            get { return (double) GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        /// <summary>
        /// 设置最小边界
        /// </summary>
        public double Min
        {
            get { return (double) GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }

        public override bool CheckValidation(string content)
        {
            if (content == null)
            {
                return false;
            }

            if (content.Trim() == string.Empty)
            {
                return false;
            }

            double result;
            if (!double.TryParse(content.Trim(), out result))
            {
                return false;
            }

            // A value outside [Min, Max] still passes if it equals an entry of ExpectNumberList;
            // inside the range the list is not consulted. Example with Min 0, Max 100 and list
            // {255}: "50" and "255" pass, "300" fails.
            if ((result > Max)
                || (result < Min))
            {
                if (!ExpectNumberList.Any(expectdata => result == expectdata))
                {
                    return false;
                }
            }

            return true;
        }
    }

    #endregion

    #region NumberWithUnExpectVerify

    /// <summary>
    /// 没有连续数值的校验 - 某些数值是没有用的应该被过滤 - 除0以外的数据
    /// </summary>
    public class NumberWithUnExpectVerify : BaseVerify
    {
        public static readonly DependencyProperty MaxProperty =
            DependencyProperty.Register("Max", typeof (double), typeof (NumberWithUnExpectVerify),
                new PropertyMetadata(200.0));

        public static readonly DependencyProperty MinProperty =
            DependencyProperty.Register("Min", typeof (double), typeof (NumberWithUnExpectVerify),
                new PropertyMetadata(0.0));

        public NumberWithUnExpectVerify()
        {
            PropertyChangeNotifier max = new PropertyChangeNotifier(this, "Max");
            max.ValueChanged += ValueChanged;

            PropertyChangeNotifier min = new PropertyChangeNotifier(this, "Min");
            min.ValueChanged += ValueChanged;
        }

        /// <summary>
        /// Values rejected even when they fall inside the Min–Max range.
        /// </summary>
        public List<double> UnExpectNumberList { get; set; }

        /// <summary>
        /// 设置最大边界
        /// </summary>
        public double Max
        {
            get { return (double) GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }

        /// <summary>
        /// 设置最小边界
        /// </summary>
        public double Min
        {
            get { return (double) GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }

        public override bool CheckValidation(string content)
        {
            if (content == null)
            {
                return false;
            }

            if (content.Trim() == string.Empty)
            {
                return false;
            }

            double result;
            if (!double.TryParse(content.Trim(), out result))
            {
                return false;
            }

            // Only in-range values can pass, and then only if they are absent from
            // UnExpectNumberList. Example with Min 0, Max 100 and list {0}: "50" passes, while "0"
            // and "150" fail.
            if ((result <= Max) && (result >= Min))
            {
                bool flag = false;
                // An unset list excludes nothing.
                foreach (double unexpectdata in UnExpectNumberList ?? new List<double>())
                {
                    if (result == unexpectdata)
                    {
                        flag = true;
                        break;
                    }
                }
                return !flag;
            }

            return false;
        }
    }

    #endregion

    #region CustomStringVerify

    /// <summary>
    /// 自定义的字符串校验
    /// </summary>
    public class CustomStringVerify : BaseVerify
    {
        /// <summary>
        /// Decides the result for null input; any non-null text goes through the character checks
        /// instead.
        /// </summary>
        public bool CanNull { get; set; }

        /// <summary>
        /// 含有的字母 - 如果设置了该属性就忽略掉ExceptChars
        /// </summary>
        public List<char> ValidChars { get; set; }

        /// <summary>
        /// 不包含的字符
        /// </summary>
        public List<char> UnExceptChars { get; set; }

        /// <summary>
        /// 编码的字节数
        /// </summary>
        public int ByteCount { get; set; }

        /// <summary>
        /// 编码的种类
        /// </summary>
        public string EncodingStr { get; set; }

        /// <summary>
        /// 校验内容是否有效
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public override bool CheckValidation(string content)
        {
            // The checks run in a fixed order. CanNull settles null input. A non-empty ValidChars
            // decides alone, requiring every character to be in it. Otherwise an optional encoded
            // byte limit applies, and then no character of UnExceptChars may appear.
            if (content == null)
            {
                if (!CanNull)
                {
                    return false;
                }
            }
            else
            {
                //判断是否包含合适的字符
                if (ValidChars != null && ValidChars.Count > 0)
                {
                    //如果设置了ValidChars那么将不会对ExceptChars进行判断
                    return content.All(word => ValidChars.Contains(word));
                }
                //判断字节数
                if (ByteCount > 0)
                {
                    // EncodingStr names the encoding passed to Encoding.GetEncoding. The limit
                    // counts encoded bytes, not characters, so a multi-byte character uses up more
                    // of ByteCount than an ASCII letter.
                    Encoding encodiing = Encoding.GetEncoding(EncodingStr);

                    if (encodiing.GetByteCount(content) > ByteCount)
                    {
                        return false;
                    }
                }

                return UnExceptChars.All(word => !content.Contains(word));
            }

            return true;
        }
    }

    #endregion

    #region IpVerify

    public class IpVerify : BaseVerify
    {
        private string _regStr = string.Empty;

        public IpVerify()
        {
        }

        public override bool CheckValidation(string content)
        {
            string reg = "^([0-9]|[0-9][0-9]|[01][0-9][0-9]|2[0-4][0-9]|25[0-5])(\\.([0-9]|[0-9][0-9]|[01][0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$";
            Regex regEx = new Regex(reg);
            bool flag = false;
            // Null, empty or whitespace-only text is rejected without running the pattern.
            if (string.IsNullOrWhiteSpace(content))
            {
                flag = false;
            }
            else
            {
                flag = regEx.IsMatch(content, 0);
            }
            return flag;
        }
    }

    #endregion

    #region TimeVerify

    public class TimeVerify : BaseVerify
    {
        private string _regStr = string.Empty;
        private readonly string _timeFormat;
        public TimeVerify(string format)
        {
            _timeFormat = format;
        }

        /// <summary>
        /// Accepts any text that DateTime.TryParse reads under the current culture; null or
        /// unreadable text returns false.
        /// </summary>
        public override bool CheckValidation(string content)
        {
            bool flag = false;
            DateTime result;
            if (DateTime.TryParse(content, out result))
            {
                flag = true;
            }else
            {
                flag = false;
            }
            return flag; 
        }
    }

    #endregion

    #endregion
}
