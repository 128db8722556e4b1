/*
 * Pushes one set of parameter configuration groups to every DL/T 645 device address in a list, all
 * reached through one shared communication service. DownloadConfigs first turns each group into
 * device data items, keyed by the group's relative URI. It then starts the link and checks the
 * connection, login and authority once. After that it loops over the addresses, pointing the
 * service at each one in turn before checking the model and writing. A failure on one device is
 * reported against that device and the loop goes on, while cancellation or a failure during setup
 * ends the whole run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using GARDERA.DRALAVIA.DLT645Config;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.EasyConfig.Properties;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// DLT645批量下载器。
    /// </summary>
    public class DLT645BatchDownloader : BatchDownloader
    {
        private readonly CommService _commService;
        /// <summary>
        /// Device addresses are written in list order. The first address is also the target during
        /// setup, before the per-device loop starts.
        /// </summary>
        private readonly IList<ulong> _deviceIds;

        public DLT645BatchDownloader(CommService commService, IList<ulong> deviceIds)
        {
            _commService = commService;
            _deviceIds = deviceIds;
        }

        public override void DownloadConfigs(DeviceModelInfo modelInfo, IList<ParamConfigGroup> configGroups, CancellationToken token)
        {
            // An empty or null list returns here, before the try block, so the service is never
            // started and NotifyCompleted is not raised.
            if (_deviceIds == null || _deviceIds.Count <= 0)
            {
                return;
            }

            // The service points at the first address before the session manager is built and
            // before login, so setup talks to that device. The id built here labels any setup
            // failure.
            _commService.DLT645CommService.DeviceId = _deviceIds.First();
            string id = Build645DeviceId(_commService);
            var sessionManager = SessionManager.BuildSessionManager(_commService, modelInfo);

            try
            {
                var deviceModel = BuildDeviceModel(modelInfo);

                var groupDic = new Dictionary<string, IList<DataParam>>();
                foreach (var item in configGroups)
                {
                    // The group URI is made relative to a URI built from its host string. The
                    // relative text becomes the dictionary key and is later shown as that group's
                    // progress text.
                    Uri uri = new Uri(item.Uri.Host);
                    string suffix = uri.MakeRelativeUri(item.Uri).ToString();

                    // Two groups with the same relative key make Add throw. The outer catch
                    // handles that, and the run stops before the service is started.
                    groupDic.Add(suffix, BusinessInstanceCreator.Instance<IDlt645SupportService>().GetDeviceDataItems(modelInfo.SupportPackageId, item.ParameterConfigData));
                }

                // Start, connection check, login and authority check run once for the whole list,
                // in this order. Any failure here skips every device and is reported once.
                _commService.Start(token);

                VerifyConnection(_commService);

                sessionManager.LogIn();

                VerifyAuthority(sessionManager);

                foreach (var deviceId in _deviceIds)
                {
                    // The address is set on the shared service before the id is rebuilt, so both
                    // the writes and the progress label follow the current device.
                    _commService.DLT645CommService.DeviceId = deviceId;
                    id = Build645DeviceId(_commService);

                    try
                    {
                        token.ThrowIfCancellationRequested();

                        VerifyDeviceModel(_commService, deviceModel);

                        token.ThrowIfCancellationRequested();

                        NotifyProgressChanged(id, 0, Resources.Downloading);
                        DownloadConfigsTo645Device(id, _commService, groupDic, token);
                        NotifyProgressChanged(id, 100, Resources.DownloadFinished);

                        // ImportConfig is reached only when the model check and all writes for
                        // this device finished without throwing.
                        sessionManager.ImportConfig();
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancellation is rethrown so that it ends the loop instead of being
                        // reported as a single-device error.
                        throw;
                    }
                    catch (Exception exc)
                    {
                        // Any other failure is reported for this device only; it gets no 100%
                        // progress, and the loop moves on to the next address.
                        NotifyError(id, exc);
                    }
                }
            }
            catch (Exception exc)
            {
                // A requested cancellation that surfaced as another exception type is reported as
                // a cancellation. The id is the last device tried, or the first device if setup
                // failed.
                if (token.IsCancellationRequested && !(exc is OperationCanceledException))
                {
                    exc = new OperationCanceledException();
                }
                NotifyError(id, exc);
            }
            finally
            {
                // Logout, stop and NotifyCompleted run on every path after the empty-list check,
                // including setup failure and cancellation.
                sessionManager.LogOut();
                _commService.Stop();

                NotifyCompleted();
            }
        }

        private string Build645DeviceId(CommService commService)
        {
            if (commService is DLT645TcpCommService)
            {
                DLT645TcpCommService tcpCommService = (DLT645TcpCommService)commService;
                return string.Format("{0}:{1}", tcpCommService.Settings.IpAddr, tcpCommService.DLT645CommService.DeviceId);
            }

            if (commService is DLT645SerialCommService)
            {
                DLT645SerialCommService serialCommService = (DLT645SerialCommService)commService;
                return string.Format("{0}:{1}", serialCommService.Settings.PortName, serialCommService.DLT645CommService.DeviceId);
            }

            if (commService is DLT645RcMqttCommService)
            {
                DLT645RcMqttCommService RcMqttCommService = (DLT645RcMqttCommService)commService;

                return string.Format("{0}:{1}", RcMqttCommService.Settings.ServerAddress, RcMqttCommService.DLT645CommService.DeviceId);
            }

            return commService.DLT645CommService.DeviceId.ToString();
        }

        /// <summary>
        /// 将配置文件中的寄存器配置刷写到设备中。
        /// </summary>
        /// <param name="id"></param>
        /// <param name="commService"></param>
        /// <param name="devConfigs"></param>
        /// <param name="token"></param>
        private void DownloadConfigsTo645Device(string id, CommService commService, Dictionary<string, IList<DataParam>> devConfigs, CancellationToken token)
        {
            // The total item count across all groups is the denominator for the progress
            // percentage.
            int totalParamCount = 0;
            foreach (KeyValuePair<string, IList<DataParam>> kp in devConfigs)
            {
                totalParamCount += kp.Value.Count;
            }

            int downloadedCount = 0;
            foreach (KeyValuePair<string, IList<DataParam>> kp in devConfigs)
            {
                // Groups are written one at a time in dictionary enumeration order, using the
                // configured frame interval.
                _commService.DLT645CommService.WriteDeviceData(kp.Value, token, AppConfig.CommSettings.ModbusFrameInterval);

                downloadedCount += kp.Value.Count;

                // Progress is cumulative integer math. With groups of 30 and 70 items it reports
                // 30 after the first and 100 after the second, each labelled with the group key.
                NotifyProgressChanged(id, downloadedCount * 100 / totalParamCount, kp.Key);
            }
        }
    }
}
