/*
 * Unzips a local .ext file and decides whether it can be imported. A missing PackInfo.ini, or a
 * FilterExtension mismatch against the app name and version, yields null, while a failed Validate
 * throws.
 */
namespace ExtensionService.Service
{
    using System;
    using System.IO;

    using ExtensionService.ExtensionsException;
    using ExtensionService.Objects;

    /// <summary>
    /// 检查本地的.ext文件：解压、按PackInfo.ini筛选本程序的扩展包并校验其内容
    /// </summary>
    internal static class ImportExtensionChecker
    {
        /// <summary>
        /// 返回可导入的扩展包；不属于本程序的返回null，内容不合格的抛出异常
        /// </summary>
        public static ImportExtension Check(string path, string appName, Version appVersion)
        {
            var extension = new ImportExtension { OrignalPath = path };
            extension.UnZip();

            string iniFile = Path.Combine(extension.UnzipPath, "PackInfo.ini");
            // The existence check short-circuits, so FilterExtension runs only when PackInfo.ini
            // is present in the unzipped folder.
            if (!File.Exists(iniFile) || !extension.FilterExtension(iniFile, appName, appVersion))
            {
                return null;
            }

            if (!extension.Validate())
            {
                throw new ExtensionException(ExceptionType.kExtensionValidateFail, "");
            }

            return extension;
        }
    }
}
