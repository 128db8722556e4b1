/*
 * Builds batch downloaders from a protocol name and connection settings, and starts a download on
 * a thread-pool thread. The builder overloads differ only in how CommService objects are made. The
 * two device-ID overloads make one service from one set of settings and give it the whole ID list,
 * while the settings-list overload makes one service per settings entry. BeginDownload returns at
 * once; the work runs later through the downloader's DownloadConfigs and can be stopped only
 * through the passed token.
 */
using GARDERA.DRALAVIA.EasyConfig;
using System.Collections.Generic;
using System.Threading;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 批量下载器服务
    /// </summary>
    public class BatchDownloadService
    {
        /// <summary>
        /// 根据参数创建批量下载器
        /// </summary>
        /// <param name="protocolType">协议类型</param>
        /// <param name="settings">连接参数</param>
        /// <param name="deviceIds">装置ID列表</param>
        /// <returns></returns>
        public BatchDownloader BuildBatchDownloader(string protocolType,CommunicationSettings settings, IList<ulong> deviceIds)
        {
            // One service built from these settings is shared by every device ID in the list; the
            // byte overload below does the same for byte IDs.
            CommService service = CommService.BuildCommService(settings, protocolType);
            return BatchDownloader.BuildBatchDownloader(service, deviceIds);
        }
        /// <summary>
        /// 根据参数创建批量下载器
        /// </summary>
        /// <param name="protocolType">协议类型</param>
        /// <param name="settings">连接参数</param>
        /// <param name="deviceIds">装置ID列表</param>
        /// <returns></returns>
        public BatchDownloader BuildBatchDownloader(string protocolType,CommunicationSettings settings, IList<byte> deviceIds)
        {
            CommService service = CommService.BuildCommService(settings, protocolType);
            return BatchDownloader.BuildBatchDownloader(service, deviceIds);
        }
        /// <summary>
        /// 根据参数创建批量下载器
        /// </summary>
        /// <param name="protocolType">协议类型</param>
        /// <param name="communicationSettings">通讯连接参数</param>
        /// <returns></returns>
        public BatchDownloader BuildBatchDownloader(string protocolType,IList<CommunicationSettings> communicationSettings)
        {
            // Services are added in settings-list order, so an empty list yields a downloader
            // built from an empty service list.
            List<CommService> commServices = new List<CommService>();
            foreach (var settings in communicationSettings)
            {
                commServices.Add(CommService.BuildCommService(settings, protocolType));
            }
            return BatchDownloader.BuildBatchDownloader(commServices);
        }
        /// <summary>
        /// 开启批量下载
        /// </summary>
        /// <param name="downloader">批量下载器，不可为NULL</param>
        /// <param name="modelInfo">批量下载设备类型</param>
        /// <param name="configGroups">批量下载配置列表</param>
        public void BeginDownload(BatchDownloader downloader, DeviceModelInfo modelInfo, IList<ParamConfigGroup> configGroups, CancellationToken token)
        {
            // Culture and UI culture are read on the calling thread and set again inside the work
            // item, so culture-dependent text and formatting during the download match the
            // caller's, whatever the pool thread's own culture is.
            var currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            var currentUiCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            ThreadPool.QueueUserWorkItem(o =>
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = currentCulture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = currentUiCulture;
                downloader.DownloadConfigs(modelInfo, configGroups, token);
            });
        }
    }
}
