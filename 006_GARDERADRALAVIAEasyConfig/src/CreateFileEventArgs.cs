/*
 * Event data for creating a config file. FilePath and FileInfo are fixed at construction, and
 * FileUri is the one value left for a handler to fill, so it stays null until a handler sets it.
 */
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>表示项目新建一个配置文件的事件参数；处理者创建文件后写回其Uri</summary>
    public class CreateFileEventArgs : EventArgs
    {
        /// <summary>要创建的配置文件的绝对路径</summary>
        public string FilePath { get; private set; }

        /// <summary>创建文件所需的信息（配置文件所用的设备型号信息）</summary>
        public object FileInfo { get; private set; }

        /// <summary>创建后的配置文件的Uri</summary>
        public Uri FileUri { get; set; }

        public CreateFileEventArgs(string filePath, object fileInfo)
        {
            FilePath = filePath;
            FileInfo = fileInfo;
        }
    }
}
