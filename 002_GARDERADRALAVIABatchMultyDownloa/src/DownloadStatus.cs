using GARDERA.DRALAVIA.BatchMultyDownload;

namespace GARDERA.DRALAVIA.BatchMultyDownload
{
    /// <summary>
    /// Per-device state reported through DownloadProgressChanged.
    /// </summary>
    public enum DownloadStatus
    {
        /// <summary>
        /// 未执行
        /// </summary>
        Idle,

        /// <summary>
        /// 下载中
        /// </summary>
        Downloading,

        /// <summary>
        /// 下载成功
        /// </summary>
        Success,

        /// <summary>
        /// 下载失败
        /// </summary>
        Fail,

        /// <summary>
        /// 取消下载
        /// </summary>
        Cancel,

        /// <summary>
        /// 下载失败，等待重试
        /// </summary>
        WaitRetry,

        // The download window names the same states otherwise.
        Ready = Idle,
        DownloadSuccess = Success,
        DownloadFailed = Fail,
        DownloadCanceled = Cancel,
        Retry = WaitRetry
    }
}
