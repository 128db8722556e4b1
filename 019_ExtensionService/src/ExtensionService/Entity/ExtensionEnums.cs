/*
 * Two small enums that describe an extension package: its install state and where it came from.
 */
namespace ExtensionService.Entity
{
    /// <summary>
    /// 扩展包的安装状态
    /// </summary>
    public enum ExtState
    {
        kNoInstall,
        kInstalled,
        kUpdateInstall,
        kDisable
    }

    /// <summary>
    /// 扩展包的来源：本地导入或远程服务器
    /// </summary>
    internal enum ExtSource
    {
        kImport,
        kRemote
    }
}
