/*
 * These tests drive BatchDownloadService against local Modbus device servers from Sample, then
 * check both the holding registers written and the progress reports for each device. Run
 * subscribes to ProgressChanged and DownloadCompleted, starts the download, and blocks until
 * completion, returning every report it collected. The cases cover parallel downloads to several
 * TCP targets including a port with no listener, devices rejected for model, protocol version or
 * role, one RTU-over-TCP line carrying two ids, and cancelling after the first id has finished.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig;
using ModbusDevice;
using Xunit;

namespace Batch.Tests
{
    public class BatchDownloadTests
    {
        /// <summary>
        /// Builds Modbus TCP settings for a loopback port and device id, one entry per target in
        /// the list given to the parallel downloader.
        /// </summary>
        private static CommunicationSettings Tcp(int port, byte deviceId)
        {
            // As ExtendCommDataViewModel lists Modbus TCP targets.
            return new CommunicationSettings
            {
                CommunicationType = CommType.ModbusTcp,
                EthernetConfig = new EthernetSettings { IpAddr = "127.0.0.1", Port = port },
                DeviceId = deviceId
            };
        }

        /// <summary>
        /// Both handlers are attached before BeginDownload so that no early report or completion is
        /// missed. Reports go into a ConcurrentQueue so they can be enqueued from whichever threads
        /// raise the events. onReport runs inside the handler, which lets a test react mid-run, for
        /// example by cancelling. If completion is not signalled within 60 seconds, the test fails
        /// instead of hanging.
        /// </summary>
        internal static List<ProgressEventArgs> Run(BatchDownloader downloader, OfflineDevice device, CancellationToken token, Action<ProgressEventArgs> onReport = null)
        {
            var reports = new ConcurrentQueue<ProgressEventArgs>();
            var completed = new ManualResetEventSlim();
            downloader.ProgressChanged += (s, a) => { reports.Enqueue(a); if (onReport != null) onReport(a); };
            downloader.DownloadCompleted += (s, a) => completed.Set();

            new BatchDownloadService().BeginDownload(downloader, device.ModelInfo, device.EditingConfigDict.Values.ToList(), token);

            Assert.True(completed.Wait(TimeSpan.FromSeconds(60)), "download did not complete");
            return reports.ToList();
        }

        [Fact]
        public void ConfigFileGoesToEachDeviceOverTcpAndTheAbsentOneFails()
        {
            var device = Sample.CreateConfigFile();
            string finished = GARDERA.DRALAVIA.EasyConfig.Properties.Resources.DownloadFinished;
            using (ModbusDeviceServer first = Sample.StartPmc53A(1), second = Sample.StartPmc53A(1))
            {
                // Nothing listens on this port, so the third target is expected to end with a
                // TimeoutException.
                int absent = Sample.AbsentPort();
                var downloader = new BatchDownloadService().BuildBatchDownloader(device.ModelInfo.Protocol,
                    new List<CommunicationSettings> { Tcp(first.TcpPort, 1), Tcp(second.TcpPort, 1), Tcp(absent, 1) });
                Assert.IsType<ParallelBatchDownloader>(downloader);

                var reports = Run(downloader, device, CancellationToken.None);

                foreach (var server in new[] { first, second })
                {
                    // The uint32 at 6000 stores its high word first. For example, 100 is
                    // 0x00000064: 0 goes to 6000 and 100 to 6001.
                    Assert.Equal(100, server.Slave.HoldingRegisters[6001]);   // PT Primary 100 (uint32 at 6000)
                    Assert.Equal(5, server.Slave.HoldingRegisters[6003]);     // CT Primary 5
                    Assert.Equal(15, server.Slave.HoldingRegisters[6005]);    // Demand Period 15
                }
                // Each device reports under "IP:ID": two finish, the absent one fails to connect.
                Assert.Equal(2, reports.Count(r => r.SubjectId == "127.0.0.1:1" && r.Progress == 100 && r.Description == finished));
                // Exactly one report may carry an error, so neither reachable device is allowed to
                // fail.
                var failure = Assert.Single(reports, r => r.Error != null);
                Assert.IsType<TimeoutException>(failure.Error);
            }
        }
    

        [Fact]
        public void DevicesOfAnotherModelOrOlderProtocolOrWithoutWriteRightGetNothing()
        {
            var device = Sample.CreateConfigFile();
            // Each server differs from a matching device in one respect only, so each should be
            // refused for its own reason.
            using (ModbusDeviceServer otherModel = Sample.StartPmc53A(1, model: "PMC-99"),
                   olderProtocol = Sample.StartPmc53A(1, protocolVersion: 12),
                   noRight = Sample.StartPmc53A(1, role: 7))
            {
                var downloader = new BatchDownloadService().BuildBatchDownloader(device.ModelInfo.Protocol,
                    new List<CommunicationSettings> { Tcp(otherModel.TcpPort, 1), Tcp(olderProtocol.TcpPort, 1), Tcp(noRight.TcpPort, 1) });

                var reports = Run(downloader, device, CancellationToken.None);

                var errors = reports.Where(r => r.Error != null).Select(r => r.Error).ToList();
                Assert.Equal(3, errors.Count);
                var texts = GARDERA.DRALAVIA.EasyConfig.Properties.Resources.ResourceManager;
                // The expected messages are the localised resource texts formatted with the config
                // file's model name and protocol version.
                Assert.Contains(errors, e => e is DevCommException && e.Message == string.Format(texts.GetString("Exception_DeviceTypeNotMatch"), "PMC-53A"));
                Assert.Contains(errors, e => e is DevCommException && e.Message == string.Format(texts.GetString("Exception_ProtocolVersionNotCompatible"), "V1.3"));
                Assert.Single(errors.OfType<UserManagementException>());
                Assert.DoesNotContain(reports, r => r.Progress == 100);
                foreach (var server in new[] { otherModel, olderProtocol, noRight })
                {
                    // Register 6001 staying 0 shows that no value reached any of the refused
                    // devices.
                    Assert.Equal(0, server.Slave.HoldingRegisters[6001]);
                }
            }
        }

        [Fact]
        public void ConfigFileGoesToEachIdOnOneLineAndTheSilentIdFails()
        {
            var device = Sample.CreateConfigFile();
            // The offline value edited before the download is what the device receives.
            var ct = device.EditingConfigDict.Values.SelectMany(g => g.ParameterConfigData).SelectMany(Flatten).First(c => c.Name == "CT Primary");
            ct.Value = "200";
            using (ModbusDeviceServer server = Sample.StartPmc53A(1))
            {
                var line = new CommunicationSettings
                {
                    CommunicationType = CommType.TcpRtu,
                    EthernetConfig = new EthernetSettings { IpAddr = "127.0.0.1", Port = server.RtuPort },
                    DeviceId = (byte)2
                };
                var downloader = new BatchDownloadService().BuildBatchDownloader(device.ModelInfo.Protocol, line, new List<byte> { 1, 2 });
                // One line with a list of ids gives a SerialBatchDownloader, whereas a list of TCP
                // targets gives the parallel one.
                Assert.IsType<SerialBatchDownloader>(downloader);

                var reports = Run(downloader, device, CancellationToken.None);

                // This is 200 rather than the 5 seen in the TCP test, so the edited offline value
                // is what gets written.
                Assert.Equal(200, server.Slave.HoldingRegisters[6003]);
                Assert.Contains(reports, r => r.SubjectId == "127.0.0.1:1" && r.Progress == 100 && r.Error == null);
                // Id 1 must have no error report at all. Only id 2, which the test expects to stay
                // silent, may fail.
                Assert.DoesNotContain(reports, r => r.SubjectId == "127.0.0.1:1" && r.Error != null);
                Assert.Contains(reports, r => r.SubjectId == "127.0.0.1:2" && r.Error != null);
            }
        }

        [Fact]
        public void CancelAfterTheFirstIdEndsTheBatchAsCancelled()
        {
            var device = Sample.CreateConfigFile();
            using (ModbusDeviceServer server = Sample.StartPmc53A(1))
            {
                var line = new CommunicationSettings
                {
                    CommunicationType = CommType.TcpRtu,
                    EthernetConfig = new EthernetSettings { IpAddr = "127.0.0.1", Port = server.RtuPort },
                    DeviceId = (byte)2
                };
                var downloader = new BatchDownloadService().BuildBatchDownloader(device.ModelInfo.Protocol, line, new List<byte> { 1, 2 });
                var cancel = new CancellationTokenSource();
                string finished = GARDERA.DRALAVIA.EasyConfig.Properties.Resources.DownloadFinished;

                // Cancel fires once the first "finished" report is seen. The batch is then
                // expected to end with id 2 reporting a cancellation. IsAssignableFrom also
                // accepts exception types derived from OperationCanceledException.
                var reports = Run(downloader, device, cancel.Token, r => { if (r.Description == finished) cancel.Cancel(); });

                Assert.Contains(reports, r => r.SubjectId == "127.0.0.1:1" && r.Description == finished);
                var last = reports.Last();
                Assert.Equal("127.0.0.1:2", last.SubjectId);
                Assert.IsAssignableFrom<OperationCanceledException>(last.Error);
            }
        }

        /// <summary>
        /// Pre-order walk: each config is yielded first, followed by the configs under it,
        /// recursively. A config that is not a GroupConfig yields only itself.
        /// </summary>
        private static IEnumerable<ParameterConfig> Flatten(ParameterConfig config)
        {
            yield return config;
            var group = config as GroupConfig;
            if (group != null)
            {
                foreach (var sub in group.SubConfigs.SelectMany(Flatten))
                {
                    yield return sub;
                }
            }
        }
    }
}
