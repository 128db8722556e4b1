namespace GARDERA.DRALAVIA.EasyConfig
{
    using System;

    /// <summary>
    /// 工程中文件夹的视图模型
    /// </summary>
    public class FolderItemVeiwModel : TreeItemViewModel
    {
        /// <summary>
        /// 文件夹视图模型
        /// </summary>
        /// <param name="uri">唯一标识</param>
        /// <param name="text">显示的树节点名</param>
        /// <param name="level">节点所属层次</param>
        public FolderItemVeiwModel(Uri uri, string text, int level)
            : base(uri, text, level)
        {
        }
    }
}
