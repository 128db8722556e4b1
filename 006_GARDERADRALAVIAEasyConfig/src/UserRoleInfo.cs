namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Holds a role's id with its display name.
    /// </summary>
    public class UserRoleInfo
    {
        /// <summary>
        /// 角色id
        /// </summary>
        public int RoleId { get; set; }
        /// <summary>
        /// 角色名称
        /// </summary>
        public string RoleName { get; set; }
    }
}
