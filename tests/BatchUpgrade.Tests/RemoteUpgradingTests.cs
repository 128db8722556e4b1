using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using GARDERA.DRALAVIA.RemoteUpgrading;
using MqttUpgradeDevice;
using Xunit;

namespace BatchUpgrade.Tests
{
    /// <summary>
    /// UpgradingMaster sends a firmware package to upgrade-device stand-ins behind the broker
    /// on 127.0.0.1:1883, as the batch upgrade window runs it.
    /// </summary>
    public class RemoteUpgradingTests
    {
        private const string Broker = "127.0.0.1";
        private const ushort BrokerPort = 1883;
        private const string TopicPrefix = "garderaMeter/PMC350";

        /// <summary>
        /// A package of v1.02.04 for devices at v1.02.03: a 1000-byte image whose first four bytes
        /// hold its version number.
        /// </summary>
        private static string CreatePackage()
        {
            var image = new byte[1000];
            // Seed 7 keeps the image bytes the same on every run; the first four are then
            // overwritten with 10204, which is v1.02.04 as 1·10000 + 2·100 + 4.
            new Random(7).NextBytes(image);
            BitConverter.GetBytes(10204).CopyTo(image, 0);
            string path = Path.Combine(Path.GetTempPath(), "firmware-" + Guid.NewGuid().ToString("N") + ".zip");
            using (ZipArchive archive = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                // The manifest is written as key=value lines; devices at 10203 are in the
                // compatible list, a device at 10100 is not.
                using (var writer = new StreamWriter(archive.CreateEntry(FirmwareInfo.ManifestName).Open()))
                {
                    writer.WriteLine("DestinationVersion=v1.02.04");
                    writer.WriteLine("CompatibleDeviceVersions=v1.02.02,v1.02.03");
                    writer.WriteLine("Firmware=firmware.bin");
                }
                using (Stream stream = archive.CreateEntry("firmware.bin").Open())
                {
                    stream.Write(image, 0, image.Length);
                }
            }
            return path;
        }

        private static UpgradingSettings CreateSettings(ushort brokerPort, params string[] sns)
        {
            // Five retries 1 s apart outlast device A's 1.5 s absence in the resume test.
            var settings = new UpgradingSettings
            {
                FirmwarePath = CreatePackage(),
                RebootTimeout = 0,
                TimeoutRetryTimes = 0,
                UpgradingFailedRetryTimes = 5,
                UpgradingFailedRetryInterval = 1000
            };
            settings.CommSettings.ServerAddress = Broker;
            settings.CommSettings.ServerPort = brokerPort;
            settings.CommSettings.TopicPrefix = TopicPrefix;
            settings.CommSettings.SslEnabled = false;
            settings.CommSettings.ConnectionTimeout = 5000;
            settings.CommSettings.PublishTimeout = 3000;
            settings.CommSettings.ReceiveTimeout = 1000;
            // The master reports each device by its index in this list, so snA is row 0 and snB
            // row 1.
            settings.DeviceSns.AddRange(sns);
            return settings;
        }

        private static UpgradeDevice StartDevice(string sn, int version)
        {
            var device = new UpgradeDevice(Broker, BrokerPort, TopicPrefix, sn, version, 128) { Log = TextWriter.Null };
            device.Start();
            return device;
        }

        /// <summary>
        /// Collects each device row's statuses in order.
        /// </summary>
        private static Dictionary<int, List<DeviceStatus>> TrackStatuses(UpgradingMaster master)
        {
            var statuses = new Dictionary<int, List<DeviceStatus>>();
            master.UpgradingProgressChanged += (s, e) =>
            {
                // String states are progress messages rather than statuses and are left out.
                if (e.UserState is DeviceStatus)
                {
                    // Raised on the devices' workers, so the lists are updated under a lock.
                    lock (statuses)
                    {
                        if (!statuses.ContainsKey(e.ProgressPercentage))
                        {
                            statuses[e.ProgressPercentage] = new List<DeviceStatus>();
                        }
                        statuses[e.ProgressPercentage].Add((DeviceStatus)e.UserState);
                    }
                }
            };
            return statuses;
        }

        [Fact]
        public void UpgradesTwoDevicesAndResumesTheInterruptedOneWhereItStopped()
        {
            string snA = Guid.NewGuid().ToString("N"), snB = Guid.NewGuid().ToString("N");
            UpgradingSettings settings = CreateSettings(BrokerPort, snA, snB);
            using (UpgradeDevice deviceA = StartDevice(snA, 10203), deviceB = StartDevice(snB, 10203))
            {
                var master = new UpgradingMaster(settings);
                Dictionary<int, List<DeviceStatus>> statuses = TrackStatuses(master);
                int interrupted = 0;
                Thread restart = null;
                // Once A's third packet is acknowledged ("...已传输3帧", raised on A's worker before the
                // fourth is sent) A leaves the broker for 1.5 s, so the next packet goes unanswered.
                master.UpgradingProgressChanged += (s, e) =>
                {
                    // Exchange lets only the first matching message interrupt A.
                    if (e.ProgressPercentage == 0 && e.UserState is string && ((string)e.UserState).EndsWith("已传输3帧")
                        && Interlocked.Exchange(ref interrupted, 1) == 0)
                    {
                        deviceA.Stop();
                        // A separate thread brings A back, so the handler returns and the worker
                        // sends the fourth packet into the gap.
                        restart = new Thread(() =>
                        {
                            Thread.Sleep(1500);
                            deviceA.Start();
                        });
                        restart.Start();
                    }
                };
                int finished = 0;
                master.Finished += (s, e) => finished++;

                master.UpgradeDevices(CancellationToken.None);
                // restart is set only by the interruption, so Join fails the test if it never
                // happened; otherwise it waits for A to be back before disposal.
                restart.Join();

                Assert.Equal(1, finished);
                Assert.Equal(10204, deviceA.Version);
                Assert.Equal(10204, deviceB.Version);
                // The retry resumes at packet 4, the one lost while A was away.
                Assert.Equal(4, deviceA.LastStartPacketNum);
                // A took as many packets as B, so the three acknowledged packets weren't sent
                // again.
                Assert.Equal(8, deviceA.PacketsTaken);
                Assert.Equal(8, deviceB.PacketsTaken);
                Assert.Equal(DeviceStatus.Upgrading, statuses[0].First());
                Assert.Contains(DeviceStatus.WaitRetry, statuses[0]);
                Assert.Equal(DeviceStatus.Success, statuses[0].Last());
                Assert.Equal(new[] { DeviceStatus.Upgrading, DeviceStatus.Success }, statuses[1].ToArray());
                // The window runs the same task again on these rows.
                Assert.Equal(new[] { snA, snB }, settings.DeviceSns);
            }
        }

        [Fact]
        public void LeavesAnIncompatibleDeviceAndOneAlreadyAtTheVersionWithoutSendingTheImage()
        {
            string old = Guid.NewGuid().ToString("N"), current = Guid.NewGuid().ToString("N");
            UpgradingSettings settings = CreateSettings(BrokerPort, old, current);
            using (UpgradeDevice oldDevice = StartDevice(old, 10100), currentDevice = StartDevice(current, 10204))
            {
                var master = new UpgradingMaster(settings);
                Dictionary<int, List<DeviceStatus>> statuses = TrackStatuses(master);

                master.UpgradeDevices(CancellationToken.None);

                // v1.01.00 isn't listed as compatible, so that row fails; the device already at
                // v1.02.04 counts as a success.
                Assert.Equal(new[] { DeviceStatus.Upgrading, DeviceStatus.Fail }, statuses[0].ToArray());
                Assert.Equal(new[] { DeviceStatus.Upgrading, DeviceStatus.Success }, statuses[1].ToArray());
                Assert.Equal(10100, oldDevice.Version);
                // Neither device took a single packet.
                Assert.Equal(0, oldDevice.PacketsTaken + currentDevice.PacketsTaken);
            }
        }

        [Fact]
        public void ReportsAnUnreachableBrokerAsAFailedTask()
        {
            int freePort;
            // Binding to port 0 and closing again gives a port with no broker behind it.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            freePort = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var master = new UpgradingMaster(CreateSettings((ushort)freePort, Guid.NewGuid().ToString("N")));
            int finished = 0;
            master.Finished += (s, e) => finished++;

            // The connect failure comes out wrapped in UpgradingException.
            var error = Assert.Throws<UpgradingException>(() => master.UpgradeDevices(CancellationToken.None));

            Assert.IsType<MqttServiceException>(error.InnerException);
            Assert.StartsWith("Mqtt Connect Server Error", error.InnerException.Message);
            // Finished is raised once even when the task fails.
            Assert.Equal(1, finished);
        }
    }
}
