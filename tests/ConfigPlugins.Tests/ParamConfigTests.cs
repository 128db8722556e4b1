using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using GARDERA.DRALAVIA.ControlLibrary;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.ParamConfig;
using Xunit;

namespace ConfigPlugins.Tests
{
    /// <summary>
    /// A date and time parameter edited in the cells ParamConfigGridViewModel builds
    /// for it (AnalysisTimeStructConfig; the grid itself is a WPF view), written to and read from
    /// the device.
    /// </summary>
    [Collection("Device")]
    public class ParamConfigTests
    {
        private const string RowFormat = "yyyy/MM/dd HH:mm:ss.fff";
        private const string TimeFormat = "HH:mm:ss.fff";

        private readonly DeviceFixture _device;

        public ParamConfigTests(DeviceFixture device)
        {
            _device = device;
        }

        /// <summary>
        /// The time row with its date and time sub-rows, as AnalysisTimeStructConfig joins them.
        /// </summary>
        private static TimeRowViewModel BuildTimeRow(StructConfig config, out DateEditViewModel date, out TimeEditViewModel time)
        {
            DateTime value = DateTime.Parse(config.Value);
            var row = new TimeRowViewModel(config.Uri, null) { Format = RowFormat };
            row.CellCollection.Add(new TextBlockViewModel(config.Uri, row, 0) { ContentStr = config.Name });
            row.CellCollection.Add(new TextBlockViewModel(config.Uri, row, 1) { ContentStr = value.ToString(RowFormat) });
            row.CellCollection.Add(new TextBlockViewModel(config.Uri, row, 2));

            var dateUri = config.Uri.CreateUriBasedSelf("date");
            var dateRow = new RowDataViewModel(dateUri, null);
            date = new DateEditViewModel(dateUri, row, 1, "yyyy/MM/dd") { Date = value.Date };
            dateRow.CellCollection.Add(new TextBlockViewModel(dateUri, row, 0));
            dateRow.CellCollection.Add(date);
            row.AddSubRow(dateRow);

            var timeUri = config.Uri.CreateUriBasedSelf("time");
            var timeRow = new RowDataViewModel(timeUri, null);
            time = new TimeEditViewModel(timeUri, row, 1, TimeFormat) { ContentStr = value.ToString(TimeFormat) };
            timeRow.CellCollection.Add(new TextBlockViewModel(timeUri, row, 0));
            timeRow.CellCollection.Add(time);
            row.AddSubRow(timeRow);
            return row;
        }

        private static void ReadFromDevice(IDeviceFunctionGroup group)
        {
            Assert.Null(DeviceFixture.RunAndWait(h => OnlineConfigService.ReadFromDeviceCompleted += h,
                                                 h => OnlineConfigService.ReadFromDeviceCompleted -= h,
                                                 () => OnlineConfigService.ReadGroupDataFromDevice(group.Uri, CancellationToken.None)));
        }

        private ushort[] ClockWords()
        {
            return Enumerable.Range(6020, 4).Select(a => _device.Slave.HoldingRegisters[(ushort)a]).ToArray();
        }

        [Fact]
        public void TimeReadFromTheDeviceIsEditedCheckedAndWritten()
        {
            // The device's clock, 2024-03-05 07:08:09.010: year - 2000 and month, day and hour,
            // minute and second, then the milliseconds. The online pane reads its group first.
            ushort[] deviceClock = { 24 * 256 + 3, 5 * 256 + 7, 8 * 256 + 9, 10 };
            for (int i = 0; i < deviceClock.Length; i++)
            {
                _device.Slave.HoldingRegisters[(ushort)(6020 + i)] = deviceClock[i];
            }
            var group = _device.Group<ParamConfigGroup>("Basic");
            ReadFromDevice(group);
            var clock = Assert.IsType<StructConfig>(group.ParameterConfigData.Single(c => c.Name == "Clock"));
            Assert.Equal("DATETIME", clock.StructType);
            Assert.Equal(new DateTime(2024, 3, 5, 7, 8, 9, 10), DateTime.Parse(clock.Value));

            DateEditViewModel date;
            TimeEditViewModel time;
            var row = BuildTimeRow(clock, out date, out time);
            Assert.Equal("07:08:09.010", time.ContentStr);

            // Hour 25 fails TimeVerify: the cell keeps its text and nothing reaches the config.
            string before = clock.Value;
            time.ContentStr = "25:10:00";
            Assert.Equal("07:08:09.010", time.ContentStr);
            Assert.Equal(before, clock.Value);

            time.ContentStr = "13:45:30.250";
            date.Date = new DateTime(2025, 6, 1);
            Assert.Equal(new DateTime(2025, 6, 1, 13, 45, 30, 250), DateTime.Parse(clock.Value));
            Assert.Equal("2025/06/01 13:45:30.250", ((TextBlockViewModel)row.CellCollection[1]).ContentStr);
            Assert.False(row.GetIsError());

            _device.Connected.WriteGroupDataToDevice(group, CancellationToken.None);
            Assert.Equal(new ushort[] { 25 * 256 + 6, 1 * 256 + 13, 45 * 256 + 30, 250 }, ClockWords());

            // A later change in the device is shown in the row, as an online row takes a value
            // read back.
            _device.Slave.HoldingRegisters[6021] = 2 * 256 + 8;
            ReadFromDevice(group);
            row.SetValue(clock.Value);
            Assert.Equal("08:45:30.250", time.ContentStr);
            Assert.Equal(new DateTime(2025, 6, 2), date.Date);
        }
    }
}
