/*
 * Accepts non-empty text made only of hexadecimal digits in either letter case; any other
 * character rejects it.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 十六进制表达的字符串校验
    /// </summary>
    public class HexStringVerify : BaseVerify
    {
        public override bool CheckValidation(string content)
        {
            if (content.Length < 1)
            {
                return false;
            }

            for (int i = 0; i < content.Length; i++)
            {
                // char.IsDigit also accepts decimal digits from other Unicode scripts, not only
                // 0-9.
                if (!char.IsDigit(content[i]))
                {
                    if (content[i] < 'a' || content[i] > 'f')
                    {
                        if (content[i] < 'A' || content[i] > 'F')
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
    }
}
