/*
 * Three plain holders: a login credential with a captcha field, an access and refresh token pair,
 * and a lone refresh token.
 */
namespace MaintainPlatform
{
    class LoginCredentialJson
    {
        public string username { get; set; }
        public string password { get; set; }
        public string captcha { get; set; }

        /// <summary>
        /// Copies both arguments as given and always sets captcha to the same fixed literal, so no
        /// caller supplies one.
        /// </summary>
        public LoginCredentialJson(string name, string passwd)
        {
            username = name;
            password = passwd;
            captcha = "$%^&";
        }
    }

    public class LoginTokenJson
    {
        public string accessToken { get; set; }
        public string refreshToken { get; set; }
    }

    public class RefreshTokenJson
    {
        public string refreshToken { get; set; }
    }
}
