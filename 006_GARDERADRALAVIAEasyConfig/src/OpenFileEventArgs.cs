/*
 * FilePath is fixed when the arguments are built, while FileUri stays null until a handler sets
 * it, so it is the only value that flows back.
 */
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>表示项目打开一个配置文件的事件参数；处理者打开文件后写回其Uri，打开失败时写回null</summary>
    public class OpenFileEventArgs : EventArgs
    {
        /// <summary>要打开的配置文件的绝对路径</summary>
        public string FilePath { get; private set; }

        /// <summary>打开后的配置文件的Uri</summary>
        public Uri FileUri { get; set; }

        public OpenFileEventArgs(string filePath)
        {
            FilePath = filePath;
        }
    }
}
