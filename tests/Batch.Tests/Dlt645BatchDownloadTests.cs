using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Threading;
using Dlt645Meter;
using GARDERA.DRALAVIA.DLT645Config;
using GARDERA.DRALAVIA.EasyConfig;
using Xunit;

namespace Batch.Tests
{
    public class Dlt645BatchDownloadTests
    {
        [Fact]
        public void ConfigFileGoesToTheMeterOnTheLineAndTheSilentAddressFails()
        {
            var device = Sample.CreateConfigFile(Sample.Dlt645ModelInfo);
            var groups = device.EditingConfigDict.Values.ToList();
            // The alarm amount limit (0x04001001, BCD with two decimals) edited in the file.
            var alarmName = new ResourceManager("GARDERA.DRALAVIA.DLT645Config.Properties.Resources", typeof(DLT645CommServiceImpl).Assembly).GetString("AF1");
            groups.SelectMany(g => g.ParameterConfigData).Single(c => c.Name == alarmName).Value = "1234.56";
            using (var meter = new Dlt645MeterServer(123456789012ul))
            {
                // The meter answers the model and version query and holds every item of the file.
                var support = BusinessInstanceCreator.Instance<IDlt645SupportService>();
                var items = groups.SelectMany(g => support.GetDeviceDataItems(device.ModelInfo.SupportPackageId, g.ParameterConfigData)).ToList();
                foreach (var item in items)
                {
                    // Zero-filled slots of each item's length, so every item the download touches
                    // already exists on the meter.
                    meter.DataTable[(uint)item.Indentifier] = new byte[item.Length];
                }
                // Text is stored last character first, padded with NULs to 10 and 16 bytes, the
                // same low-first order the alarm value shows at the end.
                meter.DataTable[0x0400040B] = Sample.Dlt645Model.PadRight(10, '\0').Reverse().Select(c => (byte)c).ToArray();
                meter.DataTable[0x0400040D] = "V1.0".PadRight(16, '\0').Reverse().Select(c => (byte)c).ToArray();

                var line = new CommunicationSettings
                {
                    CommunicationType = CommType.Dlt645TcpRtu,
                    EthernetConfig = new EthernetSettings { IpAddr = "127.0.0.1", Port = meter.Port },
                    DeviceId = 999999999999ul
                };
                // The downloader is given both addresses; the line's own DeviceId is neither of
                // them.
                var downloader = new BatchDownloadService().BuildBatchDownloader(device.ModelInfo.Protocol, line, new List<ulong> { 123456789012ul, 5ul });
                Assert.IsType<DLT645BatchDownloader>(downloader);

                var reports = new ConcurrentQueue<ProgressEventArgs>();
                var completed = new ManualResetEventSlim();
                downloader.ProgressChanged += (s, a) => reports.Enqueue(a);
                downloader.DownloadCompleted += (s, a) => completed.Set();
                new BatchDownloadService().BeginDownload(downloader, device.ModelInfo, groups, CancellationToken.None);
                Assert.True(completed.Wait(TimeSpan.FromSeconds(60)));

                // 1234.56 with two decimals is 123456, in BCD 00 12 34 56, stored low byte first
                // as 56 34 12 00.
                Assert.Equal(new byte[] { 0x56, 0x34, 0x12, 0x00 }, meter.DataTable[0x04001001]);
                // Subjects are named IP:address; the served meter must reach 100 and never report
                // an error.
                Assert.Contains(reports, r => r.SubjectId == "127.0.0.1:123456789012" && r.Progress == 100 && r.Error == null);
                Assert.DoesNotContain(reports, r => r.SubjectId == "127.0.0.1:123456789012" && r.Error != null);
                // Address 5 gets no answer, so it fails after the read timeout that Sample sets.
                Assert.Contains(reports, r => r.SubjectId == "127.0.0.1:5" && r.Error != null);
            }
        }
    }
}
