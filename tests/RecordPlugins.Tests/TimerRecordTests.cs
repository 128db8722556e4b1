/*
 * Checks that interval record groups read from the simulated online meter are described and
 * exported correctly. Each test fills the shared meter with records and builds an
 * IntervalRecordService for one group. OnlineMeter's Wait attaches a handler to a completion
 * event, starts the call and returns the event's result, whose Error must be null. The group info
 * is read first, then the exports. The exports go into a per-test temporary folder that Dispose
 * removes with its contents.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.TimerRecord;
using ModbusDevice;
using Xunit;
using static RecordPlugins.Tests.OnlineMeter;

namespace RecordPlugins.Tests
{
    /// <summary>
    /// Tests in the "meter" collection share one OnlineMeter fixture and run one after another, not
    /// in parallel.
    /// </summary>
    [Collection("meter")]
    public class TimerRecordTests : IDisposable
    {
        private readonly OnlineMeter _meter;
        private readonly string _folder;

        public TimerRecordTests(OnlineMeter meter)
        {
            _meter = meter;
            // The "N" format gives 32 hex digits without hyphens, so each test instance gets its
            // own folder name.
            _folder = Path.Combine(Path.GetTempPath(), "timer-export-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // A recursive delete removes the exported files together with the folder.
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void RecorderGroupIsReadAndExportedToComtradeAndExcel()
        {
            // Twenty records, so the group is expected to span indices 1 to 20 and the data file
            // to hold 20 samples.
            _meter.Meter.StoreIntervalRecords(20);
            var service = new IntervalRecordService(_meter.DeviceUri.CreateUriBasedSelf("SimpleRecorder"), "SimpleRecorder", "Recorder");
            var read = Wait(h => service.ObtainGroupBasicInfoCompleted += h, service.ObtainGroupBasicInfo);
            Assert.Null(read.Error);

            var info = Assert.Single(service.RecordGroupInfos);
            Assert.Equal(1, info.StartIndex);
            Assert.Equal(20, info.EndIndex);
            Assert.Equal(SampleMeter.IntervalRecordTime(1), info.StartTime);
            Assert.Equal(SampleMeter.IntervalRecordTime(20), info.EndTime);
            Assert.Equal(50, info.Frequency);

            var wave = Wait(h => service.ExportRecordCompleted += h,
                () => service.ExportRecordToWaveFile(_folder, new List<int> { 1 }, CancellationToken.None));
            Assert.Null(wave.Error);
            string[] cfg = File.ReadAllLines(Path.Combine(_folder, "Recorder1.cfg"));
            // In the COMTRADE cfg the first two lines are the station and the channel counts. Then
            // comes one line per analog channel, where field 1 is the channel id and field 4 the
            // unit.
            Assert.Equal(new[] { "Ua", "Ia" }, cfg.Skip(2).Take(2).Select(l => l.Split(',')[1]));
            Assert.Equal(new[] { "V", "A" }, cfg.Skip(2).Take(2).Select(l => l.Split(',')[4]));
            byte[] dat = File.ReadAllBytes(Path.Combine(_folder, "Recorder1.dat"));
            // Each binary sample is 12 bytes: a 4-byte sample number, a 4-byte timestamp and two
            // 2-byte analog values, so 20 × 12 = 240.
            Assert.Equal(20 * 12, dat.Length);
            for (int k = 0; k < 20; k++)
            {
                Assert.Equal(k + 1, BitConverter.ToInt32(dat, k * 12));
                // Timestamps step by 1000000 per record, so record 3 (k = 2) carries 2000000.
                Assert.Equal(k * 1000000, BitConverter.ToInt32(dat, k * 12 + 4));
                Assert.Equal(Convert.ToInt16(SampleMeter.Voltage(k + 1)), BitConverter.ToInt16(dat, k * 12 + 8));
                Assert.Equal(Convert.ToInt16(SampleMeter.Current(k + 1)), BitConverter.ToInt16(dat, k * 12 + 10));
            }

            string sheet = Path.Combine(_folder, "Recorder.xlsx");
            var excel = Wait(h => service.ExportRecordCompleted += h,
                () => service.ExportRecordToSheetFile(sheet, new List<int> { 1 }, CancellationToken.None));
            Assert.Null(excel.Error);
            var rows = ExcelFile.Rows(sheet);
            // The sheet shows values with two decimals and their unit, so one row holds both the
            // voltage and the current of a record.
            Assert.Contains(rows, r => r.Contains("220.50V") && r.Contains("5.01A"));
            Assert.Contains(rows, r => r.Contains("230.00V") && r.Contains("5.20A"));
        }

        [Fact]
        public void EnergyBillsWithoutFrequencyAreReadAndExportedToExcel()
        {
            _meter.Meter.StoreBills(6);
            var service = new IntervalRecordService(_meter.DeviceUri.CreateUriBasedSelf("EnergyBillRecorder"), "EnergyBillRecorder", "Bills");
            var read = Wait(h => service.ObtainGroupBasicInfoCompleted += h, service.ObtainGroupBasicInfo);
            Assert.Null(read.Error);

            // No frequency in the package: -1, which leaves the dialog Excel export only.
            var info = Assert.Single(service.RecordGroupInfos);
            Assert.Equal(-1, info.Frequency);
            Assert.Equal(SampleMeter.BillTime(6), info.EndTime);

            string sheet = Path.Combine(_folder, "Bills.xlsx");
            var excel = Wait(h => service.ExportRecordCompleted += h,
                () => service.ExportRecordToSheetFile(sheet, new List<int> { 1 }, CancellationToken.None));
            Assert.Null(excel.Error);
            var rows = ExcelFile.Rows(sheet);
            // Skip(1) passes over the header row. The last cell of each data row is the bill
            // energy with one decimal and "kWh", so 12.34 becomes "12.3kWh".
            Assert.Equal(Enumerable.Range(1, 6).Select(n => SampleMeter.BillEnergy(n).ToString("F1") + "kWh"),
                rows.Skip(1).Select(r => r.Last()));
        }
    }
}
