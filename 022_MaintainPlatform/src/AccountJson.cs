/*
 * Holds a user name and password as two plain string properties.
 */
namespace MaintainPlatform
{
    public class AccountJson
    {
        public string userName { get; set; }
        public string password { get; set; }
    }
}
