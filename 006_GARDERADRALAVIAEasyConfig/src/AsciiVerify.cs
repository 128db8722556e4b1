/*
 * Checks that a text is made only of ASCII characters (0x00 to 0x7F) and that its length lies
 * between MinLength and MaxLength, both inclusive.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using System.Text.RegularExpressions;

    /// <summary>
    /// 任意ACSII码校验
    /// \x00-\x7f是十六进制表示任意ASCII码字符
    /// </summary>
    public class AsciiVerify : BaseVerify
    {
    #region properties
        /// <summary>
        /// 最大长度
        /// </summary>
        public int MaxLength { get; set; }
        /// <summary>
        /// 最小长度
        /// </summary>
        public int MinLength { get; set; }
    #endregion

    #region override methods
        /// <summary>
        /// 校验值
        /// </summary>
        /// <param name="content">要校验的文本</param>
        /// <returns>true表示通过校验，false表示未通过校验</returns>
        public override bool CheckValidation(string content)
        {
            if (content.Length < MinLength)
            {
                return false;
            }

            // The doubled braces make string.Format emit a literal quantifier: with MaxLength 5
            // the pattern is ^[\x00-\x7f]{0,5}$, so an empty text passes when MinLength is 0.
            string regex = string.Format("^[\\x00-\\x7f]{{0,{0}}}$", this.MaxLength);
            Regex ascii = new Regex(regex);
            return ascii.IsMatch(content);
        }
    #endregion
    }
}
