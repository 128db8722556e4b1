/*
 * Sends one set of Modbus frame groups to several devices at the same time, using one
 * Parallel.ForEach iteration per CommService. The frames are generated once and shared by all
 * iterations. For each device the steps run in order: start, verify the connection, log in, check
 * authority, check the model, send the frames, report 100% and import the config. A per-device
 * catch reports the error and does not rethrow, so one failing device does not stop the others.
 * Errors from frame generation, or anything thrown before a device's try block, reach the outer
 * catch. NotifyCompleted is raised once, after every iteration has ended or the batch has failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class ParallelBatchDownloader : BatchDownloader
    {
        private readonly IList<CommService> _commServices;

        public ParallelBatchDownloader(IList<CommService> commServices)
        {
            _commServices = commServices;
        }

        public override void DownloadConfigs(DeviceModelInfo modelInfo, IList<ParamConfigGroup> configGroups, CancellationToken token)
        {
            try
            {
                // Frames are built before any device is contacted, so a failure here reaches no
                // device and goes straight to the outer catch.
                var frameGroups = GenerateModbusFrames(modelInfo, configGroups);

                // Blocks until every device has finished. Exceptions that escape an iteration
                // arrive here wrapped in an AggregateException.
                Parallel.ForEach(
                    _commServices,
                    service => DownloadConfigsToDevice(service, modelInfo, frameGroups, token));
            }
            catch (Exception ex)
            {
                string deviceId = string.Empty;
                // The batch error is attributed to the first service; with an empty list, the id
                // stays empty.
                if (_commServices.Count > 0)
                {
                    deviceId = BuildDeviceId(_commServices.First());
                }

                NotifyError(deviceId, ex);
            }
            finally
            {
                NotifyCompleted();
            }
        }

        private void DownloadConfigsToDevice(CommService commService, DeviceModelInfo modelInfo, IList<ModbusFrameGroup> frameGroups, CancellationToken token)
        {
            // These three calls run outside the try below, so if one of them throws, the device
            // gets no LogOut or Stop and the error reaches the outer catch.
            DeviceModel deviceModel = BuildDeviceModel(modelInfo);
            string deviceId = BuildDeviceId(commService);
            SessionManager sessionManager = SessionManager.BuildSessionManager(commService, modelInfo);

            try
            {
                commService.Start(token);
                // Cancellation is checked between stages, so a cancelled batch stops before the
                // next step instead of in the middle of one.
                token.ThrowIfCancellationRequested();

                VerifyConnection(commService);

                sessionManager.LogIn();
                VerifyAuthority(sessionManager);

                token.ThrowIfCancellationRequested();
                VerifyDeviceModel(commService, deviceModel);

                token.ThrowIfCancellationRequested();
                DownloadConfigsToDevice(deviceId, commService, frameGroups, token);

                // MQTT services report progress under their own identifier, the SmartGate client
                // id or the serial number, instead of deviceId.
                if (commService is Rc350MqttCommService)
                {
                    Rc350MqttCommService rc350MqttCommService = (Rc350MqttCommService)commService;
                    NotifyProgressChanged(rc350MqttCommService.MqSettings.SmartGateClientId, 100,
                        Properties.Resources.DownloadFinished);
                }
                else if (commService is PqMqttCommService)
                {
                    PqMqttCommService pqMqttCommService = (PqMqttCommService)commService;
                    NotifyProgressChanged(pqMqttCommService.SerialNumber, 100,
                        Properties.Resources.DownloadFinished);
                }
                else
                {
                    NotifyProgressChanged(deviceId, 100, Properties.Resources.DownloadFinished);
                }

                //验证下载配置后的参数文件
                sessionManager.ImportConfig();
            }
            catch (Exception ex)
            {
                // Once cancellation has been requested, any failure is reported as an
                // OperationCanceledException so it shows up as a cancel rather than as a device
                // error.
                if (token.IsCancellationRequested && !(ex is OperationCanceledException))
                {
                    ex = new OperationCanceledException();
                }

                NotifyError(deviceId, ex);

                // For MQTT services, the error is reported a second time under the same identifier
                // their progress used.
                if (commService is Rc350MqttCommService)
                {
                    Rc350MqttCommService rc350MqttCommService = (Rc350MqttCommService)commService;
                    NotifyError(rc350MqttCommService.MqSettings.SmartGateClientId, ex);
                }
                else if (commService is PqMqttCommService)
                {
                    PqMqttCommService pqMqttCommService = (PqMqttCommService)commService;
                    NotifyError(pqMqttCommService.SerialNumber, ex);
                }

            }
            finally
            {
                // Logout and stop run on success, failure and cancellation alike.
                sessionManager.LogOut();
                commService.Stop();
            }
        }
    }
}
