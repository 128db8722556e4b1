/*
 * Reads a recorder's historic records from the connected device page by page into an in-memory
 * record set, reports progress through an event, and exports the set to a report file. Both
 * constructors build a config accessor from the online device's support package and communication
 * service. One constructor looks up the record group by URI and the other casts a supplied group.
 * ReadData clears and refills DataSet, so querying, filter lookups and export only see what the
 * last ReadData call loaded.
 */
#region using directives

using System;
using System.Collections.Generic;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.Toolkits.Interface;
using GARDERA.DRALAVIA.Toolkits.Src.Entity;
using GARDERA.DRALAVIA.EasyConfig.Src.Converter;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

#endregion

namespace GARDERA.DRALAVIA.TimerRecord
{
	/// <summary>
    /// Description of RecordDataReader
    /// </summary>
    public class RecordDataReader : HistoricDataReader
    {
        #region Fileds
        /// <summary>
        /// Page size for ExportData: each report write carries at most 1000 records.
        /// </summary>
        protected const int BufferMaxCount = 1000;

        public RecordDataGroup DataGroup
        {
            get;
            private set;
        }

        protected readonly DeviceDataAccessor DataAccessor;
        protected readonly IRecordDataSet DataSet;
        #endregion

        #region Event
        /// <summary>
        /// Raised after each device page with the expected total and the count loaded so far. It is
        /// raised once more at the end if fewer than the total arrived.
        /// </summary>
        public event EventHandler<ReadingRecordsProgressChangedEventArgs> ReadingProgressChanged;
        #endregion

        #region Constructor
        public RecordDataReader(Uri groupUri) : base(groupUri)
        {
            DataAccessor = DeviceDataAccessor.BuildConfigAccessor(OnlineDevice.ModelInfo.SupportPackageId,
                                                                  OnlineDevice.Device.DevCommService);

            // The cast throws InvalidCastException if the group found at the URI is not a
            // RecordDataGroup.
            DataGroup = (RecordDataGroup)OnlineDevice.FindFunctionGroupByUri(groupUri);
            DataSet = BusinessInstanceCreator.Instance<IRecordDataSet>();
        }

        public RecordDataReader(Uri devUri, HistoricDataGroup dataGroup) : base(devUri)
        {
            DataAccessor = DeviceDataAccessor.BuildConfigAccessor(OnlineDevice.ModelInfo.SupportPackageId,
                                                                  OnlineDevice.Device.DevCommService);
            // The supplied group must be a RecordDataGroup or null, or this cast throws.
            DataGroup = (RecordDataGroup)dataGroup;
            DataSet = BusinessInstanceCreator.Instance<IRecordDataSet>();
        }
        #endregion

        #region IHistoricDataReader
        public override void ReadData(CancellationToken token)
        {
            // Refreshes the group from the device before the record counts are obtained from it.
            DataGroup.ReadFromDevice(DataAccessor,token);

            int readCount,
                totalCount;
            DataAccessor.ObtainRecordsInfo(DataGroup, out readCount, out totalCount);
            // The smaller count becomes the progress total; for example, readCount 500 and
            // totalCount 1200 give 500.
            int total = Math.Min(readCount, totalCount);

            // The set is emptied so that a repeated read replaces earlier records instead of
            // appending to them.
            DataSet.InitFilterCandidates(DataGroup.PropertiesCanFilter);
            DataSet.Clear();

            int readerPageNo = 0;
            while (true)
            {
                // Cancellation is checked before each page, and the pages read so far stay in
                // DataSet.
                token.ThrowIfCancellationRequested();

                var buffer = new List<RecordData>();
                // ReadFromDevice returns false once there are no more pages. A negative readCount
                // is clamped to 0 so the uint cast cannot wrap to a huge value.
                bool isEnd = 
                    !DataAccessor.ReadFromDevice(DataGroup,
                                                 (uint) (readCount >= 0 ? readCount : 0),
                                                 readerPageNo,
                                                 buffer,
                                                 token);

                // The page is added before the end check, so the last page is kept.
                DataSet.AddRange(buffer);
                NotifyProgressChanged(total, DataSet.Count);

                if (isEnd)
                    break;

                readerPageNo++;
            }

            // If the device delivered fewer records than expected, an event with equal values
            // marks completion; for example, 480 of 500 gives (480, 480).
            if (DataSet.Count < total)
                NotifyProgressChanged(DataSet.Count, DataSet.Count);
        }

        /// <summary>
        /// Returns the collected values for the property, or a new empty list for an unknown name.
        /// </summary>
        public List<string> QueryPropertyFilterCandidates(string propertyName)
        {
            if (DataSet.FilterCandidates.ContainsKey(propertyName))
                return DataSet.FilterCandidates[propertyName];
            else
                return new List<string>();
        }
        #endregion

        #region IDataExport
        public List<RecordData> QueryDataUnderCondition(DataQueryCondition condition, out int totalCount)
        {
            return DataSet.QueryDataUnderCondition(condition, out totalCount);
        }

        public override void ExportData(string filePath, CancellationToken token, DataQueryCondition condition = null)
        {
            // The caller's condition keeps its filters but gets a new page of size BufferMaxCount;
            // this changes the caller's object.
            if (condition == null)
                condition = new DataQueryCondition() {Page = new PageInfo(BufferMaxCount, 1)};
            else
                condition.Page = new PageInfo(BufferMaxCount, 1);

            var reportService = BusinessInstanceCreator.Instance<IReportService>();
            string reason;

            if (!reportService.InitConfigReport(filePath, out reason))
                throw new ReportSheetException(DataGroup.Uri, reason);

            try
            {
                int pageNo = 1;
                while (true)
                {
                    // The loop stops at the first empty page; for example, 2500 matches give pages
                    // of 1000, 1000 and 500, and then page 4 is empty.
                    token.ThrowIfCancellationRequested();

                    condition.Page.PageNum = pageNo;

                    int totalRecords;
                    var records = DataSet.QueryDataUnderCondition(condition, out totalRecords);
                    if (records.Count == 0)
                        break;

                    var exportData = ConfigReportConverter.RecordHistoricalDataConvertToReportData(DataGroup.GroupName,
                                                                                                    DataGroup.DataPropertyName,
                                                                                                    records);
                    // Every page is written with false; only the closing write in the finally
                    // block passes true.
                    if (!reportService.WriteDataToConfigReport(exportData, out reason, false))
                        throw new ReportSheetException(DataGroup.Uri, reason);

                    pageNo++;
                }
            }
            finally
            {
                // Runs even after cancellation or a failed write. If it throws, its exception
                // replaces any exception from the try block.
                if (!reportService.WriteDataToConfigReport(new List<SheetConfig>(), out reason, true))
                    throw new ReportSheetException(DataGroup.Uri, reason);
            }

            // Removes the "HistoricData." prefix and lowercases the rest. For example,
            // "HistoricData.AuditRecord" becomes "auditrecord", which also triggers the session
            // manager's audit-log export.
            string groupKind = DataGroup.FunctionType.Replace("HistoricData.",
                                                              string.Empty).ToLowerInvariant();
            if (groupKind == "auditrecord")
            {
                OnlineDevice.Device.DevSessionManager.ExportAuditLog();
            }
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Raises ReadingProgressChanged when there are subscribers; the arguments are the total
        /// first and the read count second.
        /// </summary>
        protected void NotifyProgressChanged(int totalCount, int readCount)
        {
            if (ReadingProgressChanged != null)
            {
                ReadingProgressChanged(this,
                                       new ReadingRecordsProgressChangedEventArgs(totalCount, readCount));
            }
        }
        #endregion
    }
}
