using System;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.DLT645Config {
    /// <summary>
    /// 为得到quit（退出）消息，声明的属性。
    /// </summary>
    public delegate void Action();

    /// <summary>
    /// 档案下发接口,规定处理档案下载的流程框架。
    /// </summary>
    public interface IDlt645BatchDownloader {
        /// <summary>
        /// 为关联下载前事件增加一种类型为（EventHandler）的获取已下载连接。
        /// </summary>
        event EventHandler<ConnectionValidatingEventArgs> ConnectionValidating;

        /// <summary>
        /// 当进度发生变化时事件
        /// </summary>
        event EventHandler<ProgressEventArgs> ProgressChanged;

        /// <summary>
        /// 下载完成
        /// </summary>
        event EventHandler DownloadCompleted;

        /// <summary>
        /// 当传输实例发送或接受数据包时触发事件
        /// </summary>
        event EventHandler<PacketsTransferredEventArgs> PacketsTransferred;

        /// <summary>
        /// 获得已经打开的通讯连接；将文件内容和表位进行同步下载（Task）。
        /// </summary>
        /// <param name="token">对比下载取消T类型的令牌，对下载进行放弃（取消）操作。</param>
        void BeginDownload(CancellationToken token);
    }
}
