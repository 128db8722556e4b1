/*
 * Tests the reading of historical records from a simulated meter. Each test stores a number of
 * records in the meter and builds a reader on one of its group URIs. It reads everything with no
 * cancellation, then checks paged and filtered queries or an Excel export written to a temporary
 * folder for that test. Event, audit, daily frozen and maximum-log groups are covered, plus one
 * value conversion reached through reflection. Progress reports go into a list, so the last entry
 * holds the final totals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.Historical;
using ModbusDevice;
using Xunit;
using SortDirection = System.Web.UI.WebControls.SortDirection;

namespace RecordPlugins.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time, so records one test stores in the
    /// shared meter are not replaced by another test while they are being read.
    /// </summary>
    [Collection("meter")]
    public class HistoricalTests : IDisposable
    {
        private readonly OnlineMeter _meter;
        private readonly string _folder;

        public HistoricalTests(OnlineMeter meter)
        {
            _meter = meter;
            // xUnit builds a new class instance for each test, and the GUID gives each of them its
            // own export folder.
            _folder = Path.Combine(Path.GetTempPath(), "record-export-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // The delete is recursive, so the exported workbooks go with the folder.
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Stores the given number of events in the meter, then returns an event reader that has
        /// already read them all.
        /// </summary>
        private RecordDataReader ReadEvents(int stored, List<ReadingRecordsProgressChangedEventArgs> progress)
        {
            _meter.Meter.StoreEvents(stored);
            var reader = new RecordDataReader(_meter.GroupUri("SOE"));
            // The handler is attached before ReadData so that every report from the read is
            // captured.
            reader.ReadingProgressChanged += (s, e) => progress.Add(e);
            reader.ReadData(CancellationToken.None);
            return reader;
        }

        private static DataQueryCondition Page(int pageNum, int perPage = 10)
        {
            // PageInfo takes the count per page first, then the page number. The descending
            // direction puts the newest record on page 1.
            return new DataQueryCondition { Page = new PageInfo(perPage, pageNum), DefaultDisplayDirection = SortDirection.Descending };
        }

        [Fact]
        public void EventsAreReadByPageFilteredAndExportedToExcel()
        {
            var progress = new List<ReadingRecordsProgressChangedEventArgs>();
            var reader = ReadEvents(25, progress);
            Assert.Equal(25, progress.Last().RecordsTotalCount);
            Assert.Equal(25, progress.Last().ReadRecordsCount);

            // Newest first: page 1 starts with event 25, page 3 holds the last five.
            int total;
            // With 25 events at 10 per page, newest first, page 1 holds events 25 to 16 and page 3
            // holds events 5 to 1.
            var first = reader.QueryDataUnderCondition(Page(1), out total);
            Assert.Equal(25, total);
            Assert.Equal(SampleMeter.EventTime(25), first[0].Time);
            // The pane's pager, as it is set after the query.
            var pager = new PageVeiwModel(GARDERA.DRALAVIA.Historical.Properties.Resources.Event);
            pager.SetCountPerPage(10);
            pager.SetTotalRecords(total);
            // 25 records at 10 per page make three pages, since the last page holds only five.
            Assert.Equal("25 Event, page 1 of 3", pager.PageDesc);
            Assert.Equal("Alarm", first[0].Properties["Type"]);
            Assert.Equal("Over voltage", first[0].Properties["Description"]);
            Assert.Contains("225", first[0].Properties["Value"]);
            Assert.Equal("DI1 Off", first[1].Properties["Description"]);
            var last = reader.QueryDataUnderCondition(Page(3), out total);
            Assert.Equal(new[] { 5, 4, 3, 2, 1 }.Select(SampleMeter.EventTime), last.Select(r => r.Time));

            // The filter offers the types read; filtering by one keeps only its events.
            Assert.Contains("Alarm", reader.QueryPropertyFilterCandidates("Type"));
            Assert.Contains("DI", reader.QueryPropertyFilterCandidates("Type"));
            // 100 per page lets every matching event fit on one page, while the total still counts
            // all the matches.
            var condition = Page(1, 100);
            condition.Filter = new FilterInfo { FilterByTime = false };
            condition.Filter.FilterProperties["Type"] = new KeyValuePair<string, bool>("DI", false);
            var di = reader.QueryDataUnderCondition(condition, out total);
            Assert.Equal(12, total);
            Assert.All(di, r => Assert.Equal("DI", r.Properties["Type"]));

            string file = Path.Combine(_folder, "soe.xlsx");
            reader.ExportData(file, CancellationToken.None);
            var rows = ExcelFile.Rows(file);
            // Counting only rows that carry a type leaves out header rows. The earlier paged and
            // filtered queries do not limit what is exported, so all 25 events appear.
            Assert.Equal(25, rows.Count(r => r.Contains("Alarm") || r.Contains("DI")));
            Assert.Contains(rows, r => r.Contains("DI1 On"));
        }

        [Fact]
        public void WhenTheRingHasWrappedOnlyTheEventsStillHeldAreRead()
        {
            var progress = new List<ReadingRecordsProgressChangedEventArgs>();
            // Storing ten more events than the ring holds overwrites the ten oldest. With a
            // capacity of 100, events 11 to 110 remain.
            var reader = ReadEvents(SampleMeter.EventCapacity + 10, progress);

            int total;
            // A null condition returns every record, in ascending time order as the next checks
            // expect.
            var all = reader.QueryDataUnderCondition(null, out total);
            Assert.Equal(SampleMeter.EventCapacity, total);
            Assert.Equal(Enumerable.Range(11, SampleMeter.EventCapacity).Select(SampleMeter.EventTime), all.Select(r => r.Time));
            Assert.Equal(SampleMeter.EventCapacity, progress.Last().RecordsTotalCount);
        }

        [Fact]
        public void AnEmptyEventAreaIsReportedAsZeroOfZero()
        {
            var progress = new List<ReadingRecordsProgressChangedEventArgs>();
            var reader = ReadEvents(0, progress);

            // An empty area still raises exactly one progress report, with both counts at zero.
            var report = Assert.Single(progress);
            Assert.Equal(0, report.RecordsTotalCount);
            Assert.Equal(0, report.ReadRecordsCount);
            int total;
            Assert.Empty(reader.QueryDataUnderCondition(Page(1), out total));
        }

        [Fact]
        public void AuditRecordsAreReadWithTheirCodesDescribed()
        {
            _meter.Meter.StoreAuditRecords(2);
            var reader = new RecordDataReader(_meter.GroupUri("Audit"));
            reader.ReadData(CancellationToken.None);

            int total;
            // The audit query returns the records oldest first.
            var records = reader.QueryDataUnderCondition(null, out total);
            Assert.Equal(2, total);
            Assert.Equal(new[] { SampleMeter.AuditTime(1), SampleMeter.AuditTime(2) }, records.Select(r => r.Time));
            // Codes listed in the package's tables read as their descriptions, others as their number;
            // result code 0, the one ResultTable lists, is a success; unused parameter slots are blank.
            Assert.Equal(new[] { "Log in", "Local", "admin", "Success", "" },
                new[] { "Record", "Task", "User", "Result", "Parameters" }.Select(p => records[0].Properties[p]));
            // User 3 has no entry in a table, so it is shown as its number.
            Assert.Equal(new[] { "Parameter change", "Remote", "3", "Failure", "PT1 CT1" },
                new[] { "Record", "Task", "User", "Result", "Parameters" }.Select(p => records[1].Properties[p]));
        }

        [Fact]
        public void DailyFrozenRecordsAreReadByNumber()
        {
            _meter.Meter.StoreFrozenRecords(5);
            // Frozen records are read with the storage-reuse reader rather than the plain record
            // reader.
            var reader = new StorageReuseRecordDataReader(_meter.GroupUri("Daily Frozen"));
            var progress = new List<ReadingRecordsProgressChangedEventArgs>();
            reader.ReadingProgressChanged += (s, e) => progress.Add(e);
            reader.ReadData(CancellationToken.None);

            int total;
            var records = reader.QueryDataUnderCondition(null, out total);
            Assert.Equal(5, total);
            Assert.Equal(Enumerable.Range(1, 5).Select(SampleMeter.FrozenTime), records.Select(r => r.Time));
            // The fifth frozen record, at index 4, is the one whose energy is checked.
            Assert.Equal("150.0kWh", records[4].Properties["Energy"]);
            Assert.Equal(5, progress.Last().ReadRecordsCount);
        }

        [Fact]
        public void AnEmptyFrozenAreaIsReportedAsZeroOfZero()
        {
            _meter.Meter.StoreFrozenRecords(0);
            var reader = new StorageReuseRecordDataReader(_meter.GroupUri("Daily Frozen"));
            var progress = new List<ReadingRecordsProgressChangedEventArgs>();
            reader.ReadingProgressChanged += (s, e) => progress.Add(e);
            reader.ReadData(CancellationToken.None);

            // As with events, an empty frozen area gives a single report of zero of zero.
            var report = Assert.Single(progress);
            Assert.Equal(0, report.RecordsTotalCount);
            Assert.Equal(0, report.ReadRecordsCount);
        }

        [Fact]
        public void AnEventValueHeldAsADoubleIsShownWithItsFractionAndSign()
        {
            // A record value the package reads as a 64-bit float comes boxed as a double.
            var parse = typeof(RemoteService).Assembly.GetType("GARDERA.DRALAVIA.EasyConfig.PackageDataConverter")
                .GetMethod("ParseRecordValue", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            // The method is static, so it is invoked with a null target, and the record value is
            // its only argument.
            var value = new GARDERA.DRALAVIA.SupportPackage.Interface.RecordValue
            {
                Format = "%.2f", Mag = 1, Unit = "V", Value = -12.25, EnumList = new List<KeyValuePair<long, string>>()
            };

            // The expected text is built with the current culture's "f2" format, so the decimal
            // separator matches whatever the conversion produces. Here it should read -12.25V.
            Assert.Equal((-12.25).ToString("f2") + "V", parse.Invoke(null, new object[] { value }));
        }

        [Fact]
        public void MaximumLogIsReadAndExportedWithItsTimes()
        {
            var reader = new StatisticalDataReader(_meter.GroupUri("Max Log"));
            reader.ReadData(CancellationToken.None);

            // A max-log item is a group whose first sub-item holds the value and whose second
            // holds the time of the maximum.
            var ua = (GroupConfig)reader.DataGroup.DataItemCollection.Single(c => c.Name == "Ua");
            Assert.Equal("230.50", ua.SubConfigs[0].Value);
            Assert.Equal(new DateTime(2024, 3, 1, 8, 15, 30, 250), DateTime.Parse(ua.SubConfigs[1].Value));
            string file = Path.Combine(_folder, "max.xlsx");
            reader.ExportData(file, CancellationToken.None);
            var rows = ExcelFile.Rows(file);
            // The export appends the unit to the value. The time is matched only to the second, so
            // any fraction after it is allowed.
            Assert.Contains(rows, r => r.Contains("Ua") && r.Contains("230.50V") && r.Any(c => c.StartsWith("2024-03-01 08:15:30")));
            Assert.Contains(rows, r => r.Contains("Ia") && r.Contains("5.125A"));
        }
    }
}
