/*
 * Validates free text against a maximum length and a set of forbidden characters, with empty input
 * allowed only when CanNull is set.
 */
using System.Linq;

namespace GARDERA.DRALAVIA.EasyConfig
{
    //自定义字符验证，含长度和排除字符验证
    public  class CustomStringVerify:BaseVerify
    {
        #region properties
        /// <summary>
        /// 最大长度
        /// </summary>
        public  int  MaxLength
        {
            get;
            set;
        }

        /// <summary>
        /// 是否可以为空
        /// </summary>
        public  bool CanNull
        {
            get;
            set;
        }

        /// <summary>
        /// 不能包含的字符
        /// </summary>
        public string UnExceptChars
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// 构造方法
        /// </summary>
        public CustomStringVerify()
        {
            // Starting from an empty string means the forbidden-character check passes every text
            // until characters are set.
            UnExceptChars = string.Empty;
        }
        
        #region override methods
        /// <summary>
        /// 校验值
        /// </summary>
        /// <param name="content">要校验的文本</param>
        /// <returns>true表示通过校验，false表示未通过校验</returns>
        public override bool CheckValidation(string content)
        {
            // Null and empty are treated alike: they pass only when CanNull is true and skip the
            // length and character checks.
            if (string.IsNullOrEmpty(content))
            {
                if (!this.CanNull) return false;
            }
            else
            {
                // MaxLength defaults to 0, so every non-empty text fails until it is set.
                if (content.Length > this.MaxLength) return false;
                // UnExceptChars is read as a set of single characters: with "/\" the text "a/b"
                // fails and "ab" passes.
                return UnExceptChars.All(word => !content.Contains(word));
            }
            return true;
        }
        #endregion
    }
}
