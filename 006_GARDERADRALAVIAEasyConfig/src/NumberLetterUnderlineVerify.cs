/*
 * Accepts text made of ASCII letters, digits and underscores that is no longer than MaxLength;
 * empty text passes.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using System.Text.RegularExpressions;

    /// <summary>
    /// 数字，字母，下划线校验
    /// </summary>
    public class NumberLetterUnderlineVerify : BaseVerify
    {
        #region properties
        /// <summary>
        /// 最大长度
        /// </summary>
        public int MaxLength { get; set; }
        #endregion
        #region override methods
        /// <summary>
        /// 规则为长度不超过MaxLenth的大小写字母、数字、下划线组成的字符串
        /// </summary>
        /// <param name="content">要校验的文本</param>
        /// <returns>true表示通过校验，false表示未通过校验</returns>
        public override bool CheckValidation(string content)
        {
            // With MaxLength 8 the pattern is ^[0-9a-zA-Z_]{0,8}$; MaxLength defaults to 0, so
            // only empty text passes until it is set.
            string regex = string.Format("^[0-9a-zA-Z_]{{0,{0}}}$", this.MaxLength);
            Regex ma = new Regex(regex);
            return ma.IsMatch(content);
        }
        #endregion

    }

}
