/*
 * Exception that carries the path of the configuration file it concerns; the constructor sets
 * FilePath once, next to the message.
 */
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 配置文件异常。
    /// </summary>
    public class ConfigFileException : Exception
    {
        /// <summary>
        /// 配置文件的路径。
        /// </summary>
        public string FilePath { get; private set; }

        public ConfigFileException(string filePath, string message) : base(message)
        {
            FilePath = filePath;
        }
    }
}
