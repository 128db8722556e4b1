/*
 * Holds global settings: recent projects, tool options and the last sync IP. The constructor sets
 * up an empty project list and default options, leaving LastSyncIp null.
 */
using System;
using System.Collections.Generic;

namespace IxvaRix.Base.Entity
{
    /// <summary>
    /// 插件配置
    /// </summary>
    [Serializable]
    public class GlobalConfigInfo
    {
        public GlobalConfigInfo()
        {
            ProjectList = new List<RecentProject>();
            Option = OptionInfo.GetDefaultOption();
        }

        /// <summary>
        /// 工程列表
        /// </summary>
        public List<RecentProject> ProjectList { get; set; }

        /// <summary>
        /// 工具选项
        /// </summary>
        public OptionInfo Option { get; set; }

        /// <summary>
        /// 最后使用的IP地址
        /// </summary>
        public String LastSyncIp { get; set; }
    }
}
