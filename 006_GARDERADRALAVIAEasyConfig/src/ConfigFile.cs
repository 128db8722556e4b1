using System;
using System.Xml.Serialization;
using System.IO;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 工程中的配置文件
    /// </summary>
    [Serializable]
    public class ConfigFile : ProjectItem
    {
        /// <summary>
        /// 文件存放的个路径
        /// </summary>
        [XmlIgnore]
        public Uri Uri { get; set; }

        /// <summary>
        /// 配置文件后缀
        /// </summary>
        [XmlIgnore]
        public const string FileExtension = ".ecfg";

        /// <summary>
        /// 文件是否是合法的
        /// </summary>
        [XmlIgnore]
        public bool IsFileValid
        {
            get
            {
                // The Uri is not serialized, so an item just read from XML stays invalid until a
                // Uri is set.
                return this.Uri != null;
            }
        }

        /// <summary>
        /// 供序列化用的构造函数
        /// </summary>
        public ConfigFile()
        {
            // An empty path is kept so path checks do not meet null after deserialization.
            this.PathInProject = string.Empty;
        }

        /// <summary>
        /// 构造函数，用于从新建文件
        /// </summary>
        /// <param name="path">工程中的路径</param>
        /// <param name="uri">文件存放的路径</param>
        public ConfigFile(string path, Uri uri)
        {
            this.PathInProject = path;
            this.Uri = uri;
        }
        
        /// <summary>
        /// 是否存在于某路径中
        /// </summary>
        /// <param name="directory">指定的路径</param>
        /// <returns>True为存在于，否则不存在</returns>
        public bool IsInDirectory(string directory)
        {
            // Only the direct parent directory matches, not deeper ancestors; a file at the top
            // level has an empty directory.
            return Path.GetDirectoryName(this.PathInProject) == directory;
        }
    }
}
