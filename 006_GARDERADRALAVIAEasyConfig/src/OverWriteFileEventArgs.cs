/*
 * FilePath is fixed at construction, and Option is the only settable member, so a handler's answer
 * travels back to the code that raised the event through it.
 */
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>表示目标文件已存在时询问是否覆盖的事件参数；处理者写回用户的选择</summary>
    public class OverWriteFileEventArgs : EventArgs
    {
        /// <summary>已存在的目标文件路径</summary>
        public string FilePath { get; private set; }

        /// <summary>用户的选择；无处理者时为Yes</summary>
        public OverWriteFileOption Option { get; set; }

        public OverWriteFileEventArgs(string filePath)
        {
            FilePath = filePath;
        }
    }
}
