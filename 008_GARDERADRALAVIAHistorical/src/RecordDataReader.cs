/*
 * Reads the stored records of one record data group from a device into an IRecordDataSet and
 * exports them to a report. ReadData refreshes the group from the device and asks the accessor for
 * the total number of records and how many can be read. Depending on the support package's
 * register info, it then either pages through the records directly or sets a write-index register
 * before each batch. ReadingProgressChanged reports progress after every page. Filter candidates,
 * filtered queries and ExportData all work on the DataSet, so they reflect what the last read
 * loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.Toolkits.Interface;
using GARDERA.DRALAVIA.Toolkits.Src.Entity;
using GARDERA.DRALAVIA.EasyConfig.Src.Converter;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.Historical
{
    //首先创建、初始化下载记录配置文件，再封装当前设备的下载记录结构到报表
    public class RecordDataReader : HistoricDataReader
    {
        #region const Field

        /// <summary>
        /// ExportData uses this as its page size when reading the data set back, so at most 1000
        /// records are converted and written at a time.
        /// </summary>
        protected const int BufferMaxCount = 1000;

        #endregion

        public event EventHandler<ReadingRecordsProgressChangedEventArgs> ReadingProgressChanged;

        public RecordDataGroup DataGroup { get; private set; }

        protected readonly DeviceDataAccessor DataAccessor;
        protected readonly IRecordDataSet DataSet;

        public RecordDataReader(Uri groupUri)
            : base(groupUri)
        {
            DataAccessor = DeviceDataAccessor.BuildConfigAccessor(OnlineDevice.ModelInfo.SupportPackageId,
                OnlineDevice.Device.DevCommService);
            // The as cast leaves DataGroup null when the Uri resolves to a group that is not a
            // RecordDataGroup.
            DataGroup = OnlineDevice.FindFunctionGroupByUri(groupUri) as RecordDataGroup;

            DataSet = BusinessInstanceCreator.Instance<IRecordDataSet>();
        }

        public RecordDataReader(Uri devUri, HistoricDataGroup dataGroup)
            : base(devUri)
        {
            DataAccessor = DeviceDataAccessor.BuildConfigAccessor(OnlineDevice.ModelInfo.SupportPackageId,
            OnlineDevice.Device.DevCommService);
            // As in the other constructor, a group of any other type leaves DataGroup null.
            DataGroup = dataGroup as RecordDataGroup;

            DataSet = BusinessInstanceCreator.Instance<IRecordDataSet>();
        }

        public override void ReadData(CancellationToken token)
        {
            // Only support packages whose id does not contain "DLT645" consult the register info;
            // the rest always use the paged read below.
            if (OnlineDevice.ModelInfo.SupportPackageId.Contains("DLT645") == false)
            {
                var deviceSupportPackageBusiness = BusinessInstanceCreator.Instance<IDeviceSupportPackageBusiness>();

                // The "HistoricData." prefix is removed before the lookup, so
                // "HistoricData.AuditRecord" becomes "AuditRecord".
                string functionType = DataGroup.FunctionType.Replace("HistoricData.", string.Empty);

                var recordsRegInfos = deviceSupportPackageBusiness.QueryRecordsRegInfo(OnlineDevice.ModelInfo.SupportPackageId, functionType);

                // Only the write-index kind of register info switches to ReadDataByWriteIndex; any
                // other result falls through to the paged read.
                if (recordsRegInfos is WriteIndexRecordsRegInfo)
                {
                    ReadDataByWriteIndex((recordsRegInfos as WriteIndexRecordsRegInfo).RecordIndex, recordsRegInfos.RecordPerTime, token);
                    return;
                }
            }

            DataGroup.ReadFromDevice(this.DataAccessor, token);
            int totalCount;
            int readCount;
            DataAccessor.ObtainRecordsInfo(DataGroup, out totalCount, out readCount);
            // The expected count is the smaller of the two values, so 250 stored records with 100
            // readable gives 100.
            var theoreticalCount = totalCount < readCount ? totalCount : readCount;

            // Filter candidates are set up and earlier records are dropped before paging, so a
            // repeated read does not mix in old results.
            DataSet.InitFilterCandidates(DataGroup.PropertiesCanFilter);
            DataSet.Clear();
            var pageIndex = 0;
            while (true)
            {
                token.ThrowIfCancellationRequested();

                var records = new List<RecordData>();
                // ReadFromDevice returns true while more pages follow. A negative total is passed
                // as 0 so that the uint cast cannot wrap around.
                var finished = !DataAccessor.ReadFromDevice(
                    DataGroup,
                    (uint)(totalCount < 0 ? 0 : totalCount),
                    pageIndex,
                    records,
                    token);

                DataSet.AddRange(records);
                NotifyProgressChanged(theoreticalCount, DataSet.Count);

                if (finished)
                {
                    break;
                }
                pageIndex++;
            }

            // When the device delivers fewer records than expected, a final event with equal
            // counts lets listeners treat the read as complete; for example, 80 of an expected 100
            // reports (80, 80).
            if (DataSet.Count < theoreticalCount)
            {
                NotifyProgressChanged(DataSet.Count, DataSet.Count);
            }
        }

        private void ReadDataByWriteIndex(ModbusReg indexReg, int recordPerTime, CancellationToken token)
        {
            DataGroup.ReadFromDevice(this.DataAccessor, token);
            int totalCount;
            int readCount;
            DataAccessor.ObtainRecordsInfo(DataGroup, out totalCount, out readCount);
            // Reading starts at the oldest record that is still readable: with 250 stored and 100
            // readable, i starts at 150. If every record is readable, i starts at 0.
            var firstPageIndex = totalCount > readCount ? totalCount - readCount : 0;
            var theoreticalCount = totalCount < readCount ? totalCount : readCount;

            DataSet.InitFilterCandidates(DataGroup.PropertiesCanFilter);
            DataSet.Clear();
            // Each batch covers recordPerTime records and the last one may be shorter. For
            // example, with recordPerTime 40 the batches start at 150, 190 and 230 and hold 40, 40
            // and 20 records.
            for (int i = firstPageIndex; i < totalCount; i += recordPerTime)
            {
                var tmpRecordCount = totalCount - i < recordPerTime ? totalCount - i : recordPerTime;

                token.ThrowIfCancellationRequested();
                // The register takes a 1-based position, so batch start 150 writes 151, and the
                // write must reach the device before that batch is read.
                indexReg.StoreRegData(i + 1);

                OnlineDevice.Device.DevCommService.RegCommService.WriteRegisters(indexReg);

                var pageIndex = 0;
                while (true)
                {
                    var records = new List<RecordData>();
                    var finished = !DataAccessor.ReadFromDevice(
                        DataGroup,
                        (uint)tmpRecordCount,
                        pageIndex,
                        records,
                        token);
                    DataSet.AddRange(records);
                    NotifyProgressChanged(theoreticalCount, DataSet.Count);
                    if (finished)
                    {
                        break;
                    }
                    pageIndex++;
                }

                //如果是索引记录的最后一批,再次读取1到10条记录
                if ((i + 1 + recordPerTime) > totalCount)
                {
                    indexReg.StoreRegData(totalCount);//读取1到10条记录时，总量为totalCount
                    OnlineDevice.Device.DevCommService.RegCommService.WriteRegisters(indexReg);

                    var finishIndex = 0;
                    while (true)
                    {
                        var records = new List<RecordData>();
                        var finished = !DataAccessor.ReadFromDevice(
                            DataGroup,
                            (uint)10, //读取1到10条记录
                            finishIndex,
                            records,
                            token);

                        // The first page starts at position totalCount, which the last batch
                        // already covered because it ran from i + 1 through totalCount. Its first
                        // record is therefore skipped so it is not added twice.
                        if (finishIndex == 0 && records.Count > 0)//第一次读取索引位置到索引+9位置
                        {
                            DataSet.AddRange(records.GetRange(1, records.Count - 1));
                        }
                        else
                        {
                            DataSet.AddRange(records);
                        }

                        NotifyProgressChanged(theoreticalCount, DataSet.Count);
                        if (finished)
                        {
                            break;
                        }
                        finishIndex++;
                    }
                }
            }
            // The same completion event as in ReadData is raised when fewer records arrived than
            // expected.
            if (DataSet.Count < theoreticalCount)
            {
                NotifyProgressChanged(DataSet.Count, DataSet.Count);
            }
        }


        public List<string> QueryPropertyFilterCandidates(string propertyName)
        {
            // A property with no candidates yields a new empty list rather than null.
            return DataSet.FilterCandidates.ContainsKey(propertyName) ? DataSet.FilterCandidates[propertyName] : new List<string>();
        }


        public List<RecordData> QueryDataUnderCondition(DataQueryCondition condition, out int totalCount)
        {
            return DataSet.QueryDataUnderCondition(condition, out totalCount);
        }

        public override void ExportData(string filePath, CancellationToken token, DataQueryCondition condition = null)
        {

            //重置分页信息
            if (condition == null)
            {
                // The caller's page settings are always replaced by pages of BufferMaxCount
                // starting at page 1, and a condition that was passed in is changed in place.
                condition = new DataQueryCondition { Page = new PageInfo(BufferMaxCount, 1)};
            }
            else
            {
                condition.Page = new PageInfo(BufferMaxCount, 1);
            }

            var reportService = BusinessInstanceCreator.Instance<IReportService>();

            string firstErr;
            if (!reportService.InitConfigReport(filePath, out firstErr))
            {
                throw new ReportSheetException(DataGroup.Uri, firstErr);
            }

            try
            {
                var pageNum = 1;
                // Pages are read until one comes back empty. For example, 2500 matching records
                // give pages of 1000, 1000 and 500, and the empty page 4 ends the loop.
                while (true)
                {
                    token.ThrowIfCancellationRequested();

                    condition.Page.PageNum = pageNum;

                    int totalCount;
                    var records = DataSet.QueryDataUnderCondition(condition, out totalCount);
                    if (records.Count == 0)
                    {
                        break;
                    }

                    List<SheetConfig> reportSheetConfigs =
    ConfigReportConverter.RecordHistoricalDataConvertToReportData(DataGroup.GroupName, DataGroup.DataPropertyName,
    records);

                    // Each page is appended with the final flag set to false, so the report stays
                    // open between pages.
                    if (!reportService.WriteDataToConfigReport(reportSheetConfigs, out firstErr, false))
                    {
                        throw new ReportSheetException(DataGroup.Uri, firstErr);
                    }

                    pageNum++;
                }
            }
            finally
            {
                // The finally block closes the report by writing an empty sheet list with the
                // final flag set to true, also when a page throws or the token is cancelled.
                if (!reportService.WriteDataToConfigReport(new List<SheetConfig>(), out firstErr, true))
                {
                    throw new ReportSheetException(DataGroup.Uri, firstErr);
                }
            }

            // Audit records also trigger an audit log export on the device session. The match
            // ignores case after the prefix is removed, so "HistoricData.AuditRecord" qualifies.
            var funcationType = DataGroup.FunctionType.Replace("HistoricData.", string.Empty).ToLowerInvariant();
            if (funcationType == "auditrecord")
            {
                OnlineDevice.Device.DevSessionManager.ExportAuditLog();
            }
        }

        protected void NotifyProgressChanged(int totalCount, int readCount)
        {
            // When there are no subscribers, no event is raised.
            if (ReadingProgressChanged != null)
            {
                ReadingProgressChanged(this, new ReadingRecordsProgressChangedEventArgs(totalCount, readCount));
            }
        }
    }
}
