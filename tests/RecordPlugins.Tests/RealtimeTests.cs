/*
 * Checks the realtime groups of the shared meter. Three cases: refresh at the saved period with
 * values that grow with each sample, export to an Excel report with values and units, and the
 * vector page's structure with a refreshed amplitude. Each test finds a group by name and builds
 * an auto refresher or a report for it, then watches item values that the refresh updates in
 * place. Refreshers are stopped in finally blocks and followed by a short pause, which gives a
 * late read time to finish before the next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig;
using ModbusDevice;
using Xunit;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace RecordPlugins.Tests
{
    [Collection("meter")]
    public class RealtimeTests
    {
        private readonly OnlineMeter _meter;

        /// <summary>
        /// xUnit passes in the collection's shared OnlineMeter.
        /// </summary>
        public RealtimeTests(OnlineMeter meter)
        {
            _meter = meter;
        }

        [Fact]
        public void RealtimeGroupIsRefreshedAtTheSavedPeriodWithTheMeasuredValues()
        {
            // The period comes from the package (version.xml) until one is saved for the protocol.
            Assert.Equal("3000", OnlineConfigService.GetRealtimeParam());
            OnlineConfigService.SetRealtimeParam("100");
            Assert.Equal("100", OnlineConfigService.GetRealtimeParam());

            Uri uri = _meter.GroupUri("Measurements");
            var group = (RealtimeDataGroup)_meter.Device.FindFunctionGroupByUri(uri);
            var ua = group.DataItemCollection.Single(c => c.Name == "Ua");
            var refresher = OnlineConfigService.BuildAutoRefresher(uri);
            // Started at the saved period, 100 ms, read back through GetRealtimeParam.
            refresher.Start(int.Parse(OnlineConfigService.GetRealtimeParam()));
            try
            {
                // Each refresh reads a new sample: 220 V + 0.5 V per sample.
                double first = double.Parse(WaitForChange(ua, ua.Value), CultureInfo.InvariantCulture);
                double second = double.Parse(WaitForChange(ua, ua.Value), CultureInfo.InvariantCulture);
                Assert.True(second > first, first + " then " + second);
                // Values are whole steps from the first sample: a second value of 221.5 against a
                // base of 220 leaves a remainder of 0.
                Assert.Equal(0, (second - SampleMeter.Voltage(0)) % 0.5);
            }
            finally
            {
                refresher.Stop();
                // A read already on its way when the refresher stops still lands.
                Thread.Sleep(500);
            }
            // Frequency does not change between samples and is shown with two decimals.
            Assert.Equal("50.00", group.DataItemCollection.Single(c => c.Name == "Frequency").Value);
        }

        [Fact]
        public void RealtimeGroupIsExportedToExcelWithFreshValues()
        {
            Uri uri = _meter.GroupUri("Measurements");
            string file = Path.Combine(Path.GetTempPath(), "realtime-" + Guid.NewGuid().ToString("N") + ".xlsx");
            try
            {
                // The sample count is taken before the report, so a rise shows that the report
                // read the meter itself.
                int samples = _meter.Meter.Samples;
                _meter.Device.GenerateConfigReport(file, new List<Uri> { uri }, CancellationToken.None);
                var rows = ExcelFile.Rows(file);
                // The group is read once more for the report: a new sample, with its unit.
                Assert.True(_meter.Meter.Samples > samples);
                var group = (RealtimeDataGroup)_meter.Device.FindFunctionGroupByUri(uri);
                string voltage = group.DataItemCollection.Single(c => c.Name == "Ua").Value;
                Assert.True(double.Parse(voltage, CultureInfo.InvariantCulture) > SampleMeter.Voltage(samples - 1));
                // The first column is skipped, and the rest of the row must be exactly the item
                // name and the value with its unit appended without a space.
                Assert.Contains(new[] { "Ua", voltage + "V" }, rows.Select(r => r.Skip(1).ToArray()));
                Assert.Contains(new[] { "Frequency", "50.00Hz" }, rows.Select(r => r.Skip(1).ToArray()));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void VectorPageHoldsTheVectorGroupWithItsItemsReadFromTheMeter()
        {
            Uri uri = _meter.GroupUri("Voltage");
            var group = (RealtimeDataGroup)_meter.Device.FindFunctionGroupByUri(uri);
            // The group holds one vector whose only sub-config is the Ua group, with its parts in
            // this order.
            var ua = (GroupConfig)group.DataItemCollection.OfType<VectorConfig>().Single().SubConfigs.Single();
            Assert.Equal("Ua", ua.Name);
            Assert.Equal(new[] { "Amplitude", "Angle", "RatedValue" }, ua.SubConfigs.Select(c => c.Name));

            // As the vector pane refreshes it.
            var amplitude = ua.SubConfigs[0];
            var refresher = OnlineConfigService.BuildAutoRefresher(uri);
            refresher.Start(100);
            try
            {
                double value = double.Parse(WaitForChange(amplitude, amplitude.Value), CultureInfo.InvariantCulture);
                // Any refreshed amplitude lies above the first sample's voltage.
                Assert.True(value > SampleMeter.Voltage(0), amplitude.Value);
            }
            finally
            {
                refresher.Stop();
                Thread.Sleep(500);
            }
            // After refreshes the angle reads 0.0, shown with one decimal.
            Assert.Equal("0.0", ua.SubConfigs[1].Value);
        }

        /// <summary>
        /// Polls every 20 ms until the text differs from old and fails after 10 s; a refresh that
        /// writes the same text counts as no change.
        /// </summary>
        private static string WaitForChange(ParameterConfig config, string old)
        {
            var watch = Stopwatch.StartNew();
            while (config.Value == old)
            {
                Assert.True(watch.ElapsedMilliseconds < 10000, "no refresh of " + config.Name);
                Thread.Sleep(20);
            }
            return config.Value;
        }
    }
}
