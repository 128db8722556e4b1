/*
 * Installs an extension package and records it in the local configuration file at ConfigPath. A
 * package whose UnzipPath is still null is unzipped and validated first; an already unzipped one
 * goes straight to its own Install.
 */
namespace ExtensionService.Service
{
    using ExtensionService.Objects;
    using ExtensionService.Util;

    /// <summary>
    /// 把扩展包安装到目标目录并登记到本地配置文件(LocalConfig.xml)
    /// </summary>
    internal static class ExtensionInstaller
    {
        /// <summary>
        /// 本地配置文件的路径
        /// </summary>
        public static string ConfigPath { get; set; }

        /// <summary>
        /// 安装扩展包；尚未解压的(远程下载的)先解压并校验
        /// </summary>
        public static bool Install(ExtensionObject extension)
        {
            if (extension.UnzipPath == null)
            {
                extension.UnZip();
                if (!extension.Validate())
                {
                    return false;
                }
            }

            if (!extension.Install())
            {
                return false;
            }

            // Reached only after Install succeeds, so a failed install is never recorded;
            // ConfigPath must be set before Install is called.
            LocalConfigDAO.AppendItemsToLocalXmlFile(ConfigPath, extension);
            return true;
        }
    }
}
