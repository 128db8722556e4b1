namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 用户信息类
    /// </summary>
    public class UserInfo
    {
        /// <summary>用户名</summary>
        public string UserName { get; set; }

        /// <summary>明文密码</summary>
        public string Password { get; set; }

        /// <summary>
        /// 装置内部定义的角色ID
        /// </summary>
        public int RoleId { get; set; }
    }
}
