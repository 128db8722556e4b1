namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Operations a device role may be granted; returned per role by the session control interface.
    /// </summary>
    public enum AuthorityOnDevice
    {
        /// <summary>
        /// 用户管理
        /// </summary>
        UserManagement,

        /// <summary>
        /// 读配置
        /// </summary>
        ReadConfig,

        /// <summary>
        /// 写配置
        /// </summary>
        WriteConfig,

        /// <summary>
        /// 升级设备
        /// </summary>
        UpgradeDevice,

        /// <summary>
        /// 读审计日志
        /// </summary>
        ReadAuditLog
    }
}
