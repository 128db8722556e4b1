/*
 * Base for items placed in a project tree, with the item's project path serialized as the XML
 * attribute Path. IsInPath decides whether an item lies at or under a path, and Move rewrites that
 * leading part of the path.
 */
using System;
using System.Xml.Serialization;
using System.IO;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 抽象的工程对象
    /// </summary>
    [Serializable]
    public abstract class ProjectItem
    {
        /// <summary>
        /// 该对象在工程中的路径
        /// </summary>
        [XmlAttribute(AttributeName = "Path")]
        public string PathInProject { get; set; }

        /// <summary>
        /// 移动工程中的对象
        /// </summary>
        /// <param name="srcPath">要移动的路径</param>
        /// <param name="destPath">目标路径</param>
        public void Move(string srcPath, string destPath)
        {
            if (IsInPath(srcPath))
            {
                // For example, path a/b/c moved from a/b to x becomes x/c.
                PathInProject = string.Format("{0}{1}", destPath, PathInProject.Substring(srcPath.Length));
            }
        }

        /// <summary>
        /// 是否存在于某路径中
        /// </summary>
        /// <param name="path">指定的路径</param>
        /// <returns>True为存在于，否则不存在</returns>
        public bool IsInPath(string path)
        {
            // An empty path matches every item. Requiring the separator after path keeps a/bc from
            // counting as inside a/b.
            return path == string.Empty || (this.PathInProject == path) ||
                (this.PathInProject.StartsWith(string.Format("{0}{1}", path, Path.DirectorySeparatorChar)));
        }
    }
}
