using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.WaveRecord;
using ModbusDevice;
using Xunit;

namespace RecordPlugins.Tests
{
    [Collection("meter")]
    public class WaveRecordTests : IDisposable
    {
        private readonly OnlineMeter _meter;
        private readonly string _folder;

        public WaveRecordTests(OnlineMeter meter)
        {
            _meter = meter;
            _folder = Path.Combine(Path.GetTempPath(), "wave-export-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private static AsyncCompletedEventArgs Wait(Action<EventHandler<AsyncCompletedEventArgs>> subscribe, Action start)
        {
            AsyncCompletedEventArgs result = null;
            var done = new ManualResetEventSlim();
            subscribe((s, e) => { result = e; done.Set(); });
            start();
            Assert.True(done.Wait(30000), "no completion");
            return result;
        }

        [Fact]
        public void FaultRecordingsKeptAsFilesAreListedAndExportedAsComtrade()
        {
            _meter.Meter.StoreFaultRecordings(3);
            // The package keeps fault recordings as files, so the stored-file service is built.
            var service = WaveFileServiceBuilder.Build(_meter.Device);
            Assert.IsType<StoredFileWaveSerivce>(service);

            var listed = Wait(h => service.WaveFilesUpdated += h, () => service.BeginObtainWaveInfo());
            Assert.Null(listed.Error);
            Assert.Equal(new[] { "Wave1", "Wave2", "Wave3" }, service.WaveFiles.Select(w => w.FileName));
            Assert.Equal(SampleMeter.FaultTime(2), service.WaveFiles[1].TriggerTime);

            var exported = Wait(h => service.ExportCompleted += h, () => service.BeginExportWaveFiles(new[] { 1 }, _folder));
            Assert.Null(exported.Error);
            Assert.Equal(_meter.Meter.Files["WAVE0002.cfg"], File.ReadAllBytes(Path.Combine(_folder, "Wave2.cfg")));
            Assert.Equal(_meter.Meter.Files["WAVE0002.dat"], File.ReadAllBytes(Path.Combine(_folder, "Wave2.dat")));
        }
    }
}
