namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 类似于FolderBrowserDialog跟OpenFileDialog的文件选择对话框参数接口
    /// </summary>
    internal interface IArgumentMarshaler
    {
        /// <summary>
        /// 设置参数
        /// </summary>
        /// <param name="args">命令行参数</param>
        /// <param name="startIndex">从哪开始设置参数的索引</param>
        void SetArgument(string[] args, ref int startIndex);
    }
}
