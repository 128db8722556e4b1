/*
 * Checks how fault wave recordings are found on the device and exported as COMTRADE files.
 * WaveFileServiceBuilder picks the service from the package. One kind copies recordings kept as
 * files; the other reads recordings kept in registers and builds the cfg and dat from them. The
 * last test calls the package's wave parser directly on the register words. Each service is listed
 * first through BeginObtainWaveInfo, then exported by zero-based index into a per-test temporary
 * folder that Dispose removes.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.Toolkits.Src.Entity;
using GARDERA.DRALAVIA.WaveRecord;
using ModbusDevice;
using Xunit;
using static RecordPlugins.Tests.OnlineMeter;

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

        [Fact]
        public void FaultRecordingsKeptAsFilesAreListedAndExportedAsComtrade()
        {
            // Three recordings are stored as files on the meter, and the list names them Wave1 to
            // Wave3 in order.
            _meter.Meter.StoreFaultRecordings(3);
            // The package keeps fault recordings as files, so the stored-file service is built.
            var service = WaveFileServiceBuilder.Build(_meter.Device);
            Assert.IsType<StoredFileWaveSerivce>(service);

            var listed = Wait(h => service.WaveFilesUpdated += h, () => service.BeginObtainWaveInfo());
            Assert.Null(listed.Error);
            Assert.Equal(new[] { "Wave1", "Wave2", "Wave3" }, service.WaveFiles.Select(w => w.FileName));
            // WaveFiles is zero-based while recordings are numbered from 1, so index 1 is the
            // second recording.
            Assert.Equal(SampleMeter.FaultTime(2), service.WaveFiles[1].TriggerTime);

            var exported = Wait(h => service.ExportCompleted += h, () => service.BeginExportWaveFiles(new[] { 1 }, _folder));
            Assert.Null(exported.Error);
            // The exported files are byte-for-byte equal to the meter's files, so the stored-file
            // export copies them unchanged under the listed name.
            Assert.Equal(_meter.Meter.Files["WAVE0002.cfg"], File.ReadAllBytes(Path.Combine(_folder, "Wave2.cfg")));
            Assert.Equal(_meter.Meter.Files["WAVE0002.dat"], File.ReadAllBytes(Path.Combine(_folder, "Wave2.dat")));
        }

        [Fact]
        public void StoredFileOfOddLengthIsReadWhole()
        {
            _meter.Meter.StoreFaultRecordings(1);
            // 187 bytes is an odd count that doesn't fill whole 16-bit registers: 93 registers
            // plus one byte. That last byte must arrive without padding.
            byte[] dat = Enumerable.Range(0, 187).Select(i => (byte)i).ToArray();
            _meter.Meter.Files["WAVE0001.dat"] = dat;
            var service = WaveFileServiceBuilder.Build(_meter.Device);
            Assert.Null(Wait(h => service.WaveFilesUpdated += h, () => service.BeginObtainWaveInfo()).Error);

            Assert.Null(Wait(h => service.ExportCompleted += h, () => service.BeginExportWaveFiles(new[] { 0 }, _folder)).Error);
            Assert.Equal(dat, File.ReadAllBytes(Path.Combine(_folder, "Wave1.dat")));
        }

        private static string CfgTime(DateTime time)
        {
            // This is the COMTRADE date and time form. With no format provider, "/" and ":" become
            // the current culture's date and time separators.
            return string.Format("{0:dd/MM/yyyy,HH:mm:ss.fff}", time);
        }

        [Fact]
        public void FaultRecordingsKeptInRegistersAreListedAndExportedAsComtrade()
        {
            // A second Modbus slave with unit id 1 and the register-wave model, its log discarded,
            // so this test runs against its own simulated device instead of the shared meter.
            var slave = SamplePackageModel.Apply(new ModbusSlave(1) { Log = TextWriter.Null }, OnlineMeter.RegisterWaveModel);
            new SampleMeter(slave).StoreRegisterFaultRecordings(2);
            using (var server = new ModbusDeviceServer(slave, 0, 0))
            {
                server.Start();
                var device = _meter.ConnectOther(server, OnlineMeter.RegisterWaveModel);
                try
                {
                    // The package reads recordings by writing their number: the write-index reader.
                    var service = WaveFileServiceBuilder.Build(device);
                    Assert.IsType<WaveFileService>(service);
                    var listed = Wait(h => service.WaveFilesUpdated += h, () => service.BeginObtainWaveInfo());
                    Assert.Null(listed.Error);
                    // Three slots exist but only two recordings are stored, so the third is listed
                    // but not valid.
                    Assert.Equal(new[] { true, true, false }, service.WaveFiles.Select(w => w.IsValid));
                    Assert.Equal(new[] { SampleMeter.RegisterFaultTime(1), SampleMeter.RegisterFaultTime(2) }, service.WaveFiles.Take(2).Select(w => w.TriggerTime));
                    Assert.Equal(new[] { "Over current", "Voltage sag" }, service.WaveFiles.Take(2).Select(w => w.Remark));

                    var exported = Wait(h => service.ExportCompleted += h, () => service.BeginExportWaveFiles(new[] { 0, 1 }, _folder));
                    Assert.Null(exported.Error);
                    for (int n = 1; n <= 2; n++)
                    {
                        string[] cfg = File.ReadAllText(Path.Combine(_folder, "Wave" + n + ".cfg")).Split('\n');
                        // The second cfg line gives 3 channels in all: 3 analog and 0 digital.
                        Assert.Equal("3,3A,0D", cfg[1]);
                        // Ua and Ia scaled by the coefficients in the recording, In by its parameter class.
                        Assert.Equal(new[] { "Ua,V,0.100000", "Ia,A,0.010000", "In,A,0.001000" },
                            cfg.Skip(2).Take(3).Select(l => l.Split(',')).Select(f => f[1] + "," + f[4] + "," + f[5]));
                        DateTime trigger = SampleMeter.RegisterFaultTime(n);
                        // The six lines after the channel lines hold the line frequency and one
                        // sample rate entry. Then come rate 0 with last sample 40, a start 20 ms
                        // before the trigger, the trigger time and the binary file type.
                        Assert.Equal(new[] { "50.000000", "1", "0,40", CfgTime(trigger.AddMilliseconds(-20)), CfgTime(trigger), "BINARY" }, cfg.Skip(5).Take(6));
                        byte[] dat = File.ReadAllBytes(Path.Combine(_folder, "Wave" + n + ".dat"));
                        // 40 samples of 14 bytes each: a 4-byte sample number and a 4-byte
                        // timestamp, then three 2-byte channel values.
                        Assert.Equal(40 * 14, dat.Length);
                        for (int k = 0; k < 40; k++)
                        {
                            Assert.Equal(k + 1, BitConverter.ToInt32(dat, k * 14));
                            // Timestamps are 1000 apart, so sample 21 (k = 20) is at 20000.
                            Assert.Equal(k * 1000, BitConverter.ToInt32(dat, k * 14 + 4));
                            for (int channel = 0; channel < 3; channel++)
                            {
                                Assert.Equal(SampleMeter.RegisterFaultSample(n, channel, k), BitConverter.ToInt16(dat, k * 14 + 8 + channel * 2));
                            }
                        }
                    }
                }
                finally
                {
                    // Stops the second device's communication even when an assertion fails, before
                    // the using block disposes the server.
                    device.Device.DevCommService.Stop();
                }
            }
        }

        [Fact]
        public void RegisterRecordingGivesItsSampleRatesRatedValuesAndValidity()
        {
            // Loads the register-wave model's package for Modbus V1.3. The returned id selects
            // that package in both parser calls.
            string packageId = BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>()
                .LoadSupportPackage(OnlineMeter.RegisterWaveModel, "Modbus", "V1.3");
            var wave = BusinessInstanceCreator.Instance<ISupportPackageWave>();
            // Each 16-bit word becomes two bytes, high byte first, so 0x1234 gives 0x12 then 0x34.
            byte[] bytes = SampleMeter.RegisterFaultRecording(1).SelectMany(w => new[] { (byte)(w >> 8), (byte)w }).ToArray();

            // As a reader of a device without file system parses it: rates, start and rated values
            // from the recording.
            var data = wave.ParseStandardWaveData(packageId, "FaultRecord",
                new WaveData { Name = "Wave1", Data = bytes, DataValidLength = bytes.Length, IntervalUnit = "us", SampleValueType = "P" });
            CfgFileInfo cfg = data.CfgFile;
            Assert.Equal(50, cfg.RatedFreq);
            // Samples 1 to 20 are at 1000 Hz, then up to sample 40 at 500 Hz.
            Assert.Equal(new[] { "1000,20", "500,40" }, cfg.LstSamPerRate.Select(r => r[0] + "," + r[1]));
            Assert.Equal(CfgTime(SampleMeter.RegisterFaultTime(1).AddMilliseconds(-20)), cfg.StartTime);
            // Ratios go per channel Ua, Ia, In: voltage 220 to 100 and both currents 100 to 5,
            // primary to secondary.
            Assert.Equal(new[] { 220.0, 100, 100 }, cfg.LstAChanInfo.Select(c => c.PrimaryRatio));
            Assert.Equal(new[] { 100.0, 5, 5 }, cfg.LstAChanInfo.Select(c => c.SecondaryRatio));
            // Sample 21, the first at 500 Hz, comes 2 ms after sample 20.
            Assert.Equal(new uint[] { 19000, 21000 }, data.SampleData[0].Skip(19).Take(2).Select(d => ((SamDataBinary)d).TimeStamp));

            // A slot whose recording is marked not valid.
            bytes[1] = 0;
            var file = new WaveFile();
            wave.ParseWaveBasicInfo(packageId, "FaultRecord", new WaveData { Data = bytes, DataValidLength = 240 }, file);
            Assert.False(file.IsValid);
        }
    }
}
