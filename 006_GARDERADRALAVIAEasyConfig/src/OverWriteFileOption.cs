namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 文件内容存在时用户的响应
    /// </summary>
    public enum OverWriteFileOption
    {
        /// <summary>
        /// 覆盖
        /// </summary>
        Yes,

        /// <summary>
        /// 不覆盖
        /// </summary>
        No,

        /// <summary>
        /// 取消覆盖
        /// </summary>
        Cancel
    }
}
