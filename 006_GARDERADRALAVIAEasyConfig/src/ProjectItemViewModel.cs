namespace GARDERA.DRALAVIA.EasyConfig
{
    using System;

    /// <summary>
    /// 工程类视图模型
    /// </summary>
    public class ProjectItemViewModel : TreeItemViewModel
    {
        /// <summary>
        /// 工程视图模型
        /// </summary>
        /// <param name="uri">唯一标识</param>
        /// <param name="text">显示的树节点名</param>
        /// <param name="level">节点所属层次</param>
        /// <param name="type">类型</param>
        public ProjectItemViewModel(Uri uri, string text, int level, string type = "")
            : base(uri, text, level, type)
        {
        }
    }
}
