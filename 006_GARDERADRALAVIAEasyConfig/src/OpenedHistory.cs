/*
 * Keeps the recent configuration file paths and project paths as two lists, and the parameterless
 * constructor starts both empty. The lists handed to the other constructor are stored as given,
 * not copied, and the private setters stop the lists from being replaced while their contents stay
 * editable.
 */
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 最近打开过的配置文件和工程的记录，随应用程序配置一同保存和读取
    /// </summary>
    public class OpenedHistory
    {
        public OpenedHistory()
            : this(new List<string>(), new List<string>())
        {
        }

        public OpenedHistory(List<string> files, List<string> projects)
        {
            Files = files;
            Projects = projects;
        }

        /// <summary>最近打开过的配置文件路径</summary>
        public List<string> Files { get; private set; }

        /// <summary>最近打开过的工程文件路径</summary>
        public List<string> Projects { get; private set; }
    }
}
