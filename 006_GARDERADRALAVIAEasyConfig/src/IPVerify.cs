/*
 * Checks that text is a dotted IPv4 address of four parts, each from 0 to 255, by matching a fixed
 * regular expression; null, empty or whitespace text fails.
 */
using System.Text.RegularExpressions;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 标准Ipxx.xx.xx.xx xx 分别代表0-255的任意一个数字 校验
    /// </summary>
    public class IPVerify : BaseVerify
    {
        #region properties
        /// <summary>
        /// 正则表达式字符串
        /// </summary>
        private string _regStr;
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public IPVerify()
        {
            _regStr = string.Empty;
        }

        #region override methods
        /// <summary>
        ///  标准Ip校验规则为(xx为0-255之间的任意值)xx.xx.xx.xx
        /// </summary>
        /// <param name="content">要校验的文本</param>
        /// <returns>true表示通过校验，false表示未通过校验</returns>
        public override bool CheckValidation(string content)
        {
            //判断是否是标准ip
            string regex = "^([0-9]|[0-9][0-9]|[01][0-9][0-9]|2[0-4][0-9]|25[0-5])(\\.([0-9]|[0-9][0-9]|[01][0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$";
            Regex ragex = new Regex(regex);
            //判断是否满足正则表达式
            bool b ;
           
            // Blank input is rejected before matching, since Regex.IsMatch throws on null.
            if (string.IsNullOrWhiteSpace(content))
            {
                b = false;
            }
            else
            {
                 b= ragex.IsMatch(content);
            }
            return b;
        }
        #endregion

    }
}
