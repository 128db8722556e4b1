/*
 * Holds the text of one editable grid cell that accepts letters, digits and symbols. One of two
 * constructors builds a CustomStringVerify for it, and the verifier's result is reported through
 * IsError. The general constructor takes the allowed and forbidden characters, byte limit and
 * encoding from the caller. The other allows only hexadecimal digits and shows values with a "0x"
 * prefix. Each change to ContentStr is checked, announced for both ContentStr and
 * ContentWidthUnit, and handed to Save.
 */
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.ControlLibrary
{
    using EasyConfig;
    /// <summary>
    /// 字母、数字以及符号输入框
    /// </summary>
    public class CharacterTextBoxViewModel : DataGridBaseViewModel
    {
        /// <summary>
        /// 验证
        /// </summary>
        private BaseVerify _verify;

        /// <summary>
        /// 值的字符串前缀
        /// </summary>
        private string _prefix;

        /// <summary>
        /// 内容
        /// </summary>
        private string _contentStr;

        /// <summary>
        /// 全参构造器
        /// </summary>
        /// <param name="recordUri">参数URI</param>
        /// <param name="row">所在行</param>
        /// <param name="column">所在列</param>
        /// <param name="length">最大长度</param>
        /// <param name="byteCount">最大字节数</param>
        /// <param name="encode">编码方式</param>
        /// <param name="validChars">可接受字符</param>
        /// <param name="illegals">非法字符</param>
        /// <param name="padding">填充字符</param>
        public CharacterTextBoxViewModel(Uri recordUri, RowDataViewModel row, int column, int length, int byteCount, string encode, List<char> validChars, List<char> illegals, char padding)
            : base(recordUri, row, column)
        {
            // CanNull is set to false; the byte limit and encoding name go to the verifier as
            // given.
            _verify = new CustomStringVerify()
            {
                CanNull = false,
                ValidChars = validChars,
                UnExceptChars = illegals,
                ByteCount = byteCount,
                EncodingStr = encode,
            };
            _prefix = string.Empty;
            MaxLength = length;
            PaddingChar = padding;
        }

        /// <summary>
        /// 二进制构造器
        /// </summary>
        /// <param name="recordUri">参数URI</param>
        /// <param name="row">所在行</param>
        /// <param name="column">所在列</param>
        /// <param name="length">最大长度</param>
        /// <param name="padding">填充字符</param>
        public CharacterTextBoxViewModel(Uri recordUri, RowDataViewModel row, int column, int length, char padding)
            : base(recordUri, row, column)
        {
            //可接受的字符
            var validchars = new List<char>
                {
                    '0', '1', '2', '3', '4', '5',
                    '6', '7', '8', '9', 'A', 'B',
                    'C', 'D', 'E', 'F', 'a', 'b',
                    'c', 'd', 'e', 'f'
                };
            // Accepts only the hexadecimal digits in either case; the forbidden list is empty,
            // ByteCount is 0 and no encoding name is set.
            _verify = new CustomStringVerify()
            {
                CanNull = false,
                ValidChars = validchars,
                UnExceptChars = new List<char>(),
                ByteCount = 0,
            };

            // With this prefix, ContentWidthUnit hands content such as "1F" to
            // StringProcessor.AddPrefix together with "0x"; the general constructor uses an empty
            // prefix.
            _prefix = "0x";
            MaxLength = length;
            PaddingChar = padding;
        }

        #region 属性

        public int MaxLength { get; set; }

        public char PaddingChar { get; set; }

        public string ContentStr
        {
            get
            {
                return _contentStr;
            }
            set
            {
                // The check runs before the notifications, so bindings that react to ContentStr
                // already see the new IsError; Save is called whether or not the check passes.
                if (!Equals(_contentStr, value))
                {
                    _contentStr = value;
                    CheckValidate();
                    Notify("ContentStr");
                    Notify("ContentWidthUnit");
                    Save(value);
                }
            }
        }

        public string ContentWidthUnit
        {
            get
            {
                // Null, empty or whitespace-only content is returned unchanged, so an empty cell
                // gets no prefix.
                if (!string.IsNullOrWhiteSpace(_contentStr))
                {
                    return StringProcessor.AddPrefix(_contentStr, _prefix);
                }
                return _contentStr;
            }
        }

        #endregion

        /// <summary>
        /// 校验
        /// </summary>
        private void CheckValidate()
        {
            // IsError is the inverse of the verifier's result on the untrimmed content.
            IsError = !_verify.CheckValidation(_contentStr);
        }

        /// <summary>
        /// 视图刷新
        /// </summary>
        public override void RefreshView()
        {
        }
    }
}
