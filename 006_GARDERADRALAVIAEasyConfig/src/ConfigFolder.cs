using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 容纳和管理源文件夹的数据模型
    /// </summary>
    [Serializable]
    public class ConfigFolder : ProjectItem
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ConfigFolder()
        {
            // A folder created without a path starts with an empty path in the project.
            this.PathInProject = string.Empty;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="path">路径</param>
        public ConfigFolder(string path)
        {
            this.PathInProject = path;
        }
    }
}
