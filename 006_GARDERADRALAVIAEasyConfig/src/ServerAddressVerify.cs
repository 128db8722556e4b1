/*
 * Accepts a server address given either as an IPv4 address, checked by IPVerify, or as a dotted
 * host name.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using System.Text.RegularExpressions;

    /// <summary>
    /// 服务器有两种可能，一种是URL，一种是IP
    /// </summary>
    public class ServerAddressVerify : BaseVerify
    {
        public override bool CheckValidation(string content)
        {
            IPVerify ip= new IPVerify();
            // The lookahead limits the whole name to 3 to 63 characters, and at least one dot is
            // required.
            string regex = @"^(?=^.{3,63}$)[a-zA-Z0-9][-a-zA-Z0-9]{0,62}(\.[a-zA-Z0-9][-a-zA-Z0-9]{0,62})+$";
            Regex url = new Regex(regex);
            return ip.CheckValidation(content) || url.IsMatch(content);
        }
    }
}
