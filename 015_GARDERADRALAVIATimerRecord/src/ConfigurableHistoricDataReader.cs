/*
 * Reads stored wave records for one record group of a device, either into the in-memory DataSet or
 * streamed into a report sheet. ReadGroupBasicInfo fills the shared RecordGroupInfos list through
 * DataAccessor. Setting the 1-based ReadGroupNum then rebuilds the column names from that group's
 * variables, so the group info must be loaded before ReadGroupNum is set. Every read or export
 * first refreshes DataGroup from the device. It then picks one of two strategies from the group's
 * MustWriteIndexBeforeRead flag: fixed-size chunks fetched by record index, or numbered packages
 * fetched until the accessor reports the end. Exports keep at most BufferMaxCount records in
 * memory and write them to the sheet in batches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;
using GARDERA.DRALAVIA.EasyConfig.Src.Converter;
using GARDERA.DRALAVIA.TimerRecord.Properties;
using GARDERA.DRALAVIA.Toolkits.Interface;
using GARDERA.DRALAVIA.Toolkits.Src.Entity;

namespace GARDERA.DRALAVIA.TimerRecord
{
    /// <summary>
    /// 可配置的录波提取数据器
    /// </summary>
    public class ConfigurableHistoricDataReader : RecordDataReader
    {
        #region Properties

        /// <summary>
        /// 可配置的录波分组
        /// </summary>
        public ConfigurableHistoricDataGroup ConfigurableDataGroup
        {
            get
            {
                // The constructor only accepts a ConfigurableHistoricDataGroup and passes it to
                // the base, which is the type this cast expects back.
                return (ConfigurableHistoricDataGroup)DataGroup;
            }
        }

        /// <summary>
        /// 各录波组信息
        /// </summary>
        public List<IntervalRecordGroupInfo> RecordGroupInfos { get; private set; }

        /// <summary>
        /// Holds a 1-based group number, so group 1 is RecordGroupInfos[0].
        /// </summary>
        private int _readGroupNum;

        /// <summary>
        /// 录波总加组数
        /// </summary>
        public int ReadGroupNum
        {
            get
            {
                return _readGroupNum;
            }
            set
            {
                _readGroupNum = value;
                // The field is assigned before the rebuild. If RecordGroupInfos is still empty, or
                // the value is 0 or past its count, the list indexer throws and the field keeps
                // the bad value.
                InitPropertyNames(_readGroupNum - 1);
            }
        }



        #endregion

        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="devUri">设备地址</param>
        /// <param name="dataGroup">可配置的录波分组</param>
        public ConfigurableHistoricDataReader(Uri devUri, ConfigurableHistoricDataGroup dataGroup)
            : base(devUri, dataGroup)
        {
            // Starts empty and is filled by ReadGroupBasicInfo. Every index-based access below
            // fails until then.
            RecordGroupInfos = new List<IntervalRecordGroupInfo>();
        }



        #region 指定组号时初始化可用变量名列表

        /// <summary>
        /// 指定组号时初始化可用变量名列表
        /// </summary>
        /// <param name="groupIndex"></param>
        private void InitPropertyNames(int groupIndex)
        {
            // Rebuilds the column list in variable order, with Time always first. For example,
            // variables A (enabled), B (Disable) and C give [Time, A, C].
            DataGroup.DataPropertyName.Clear();
            DataGroup.DataPropertyName.Add(Resources.Time);
            for (int index = 0; index < RecordGroupInfos[groupIndex].Variables.Count; index++)
            {
                if (RecordGroupInfos[groupIndex].Variables[index].State != ConfigableState.Disable)
                {
                    //当前变量被设置为要查询，则会出现在可用列表中
                    DataGroup.DataPropertyName.Add(RecordGroupInfos[groupIndex].Variables[index].Name);
                }
            }
        }

        #endregion

        #region 读录波分组基本信息

        /// <summary>
        /// Hands the shared RecordGroupInfos list to the accessor to fill, and reports completion
        /// through the given handler rather than by return.
        /// </summary>
        public void ReadGroupBasicInfo(IRegisterAccessor regAccessor, AsyncCompletedEventHandler readGroupCompletedHandler)
        {
            DataAccessor.ReadRecordBasicInfoFromDevice(DataGroup, RecordGroupInfos, regAccessor, readGroupCompletedHandler);
        }

        //实现东方故障录波器部分组的录波记录信息读取;
        public void ReadGroupBasicInfo(IRegisterAccessor regAccessor, AsyncCompletedEventHandler readGroupCompletedHandler, List<int> index)
        {
            // Same as the overload above, but also passes a list of group indexes that limits
            // which groups are read.
            DataAccessor.ReadRecordBasicInfoFromDevice(DataGroup, RecordGroupInfos, regAccessor, readGroupCompletedHandler, index);
        }

        #endregion

        #region 读录波数据

        /// <summary>
        /// 读取数据
        /// </summary>
        /// <param name="token">取消线程标识</param>
        public override void ReadData(CancellationToken token)
        {
            // Converts the 1-based ReadGroupNum to a list index and reads that group's whole
            // configured range, StartIndex through EndIndex.
            int groupIndex = ReadGroupNum - 1;
            ReadRecord(groupIndex, RecordGroupInfos[groupIndex].StartIndex, RecordGroupInfos[groupIndex].EndIndex, token);
        }

        /// <summary>
        /// 读取暂录数据
        /// </summary>
        /// <param name="groupIndex">录波分组编号(从零开始)</param>
        /// <param name="startIndex">录波起始编号</param>
        /// <param name="endIndex">录波结束编号</param>
        /// <param name="token">结束线程表示</param>
        public WaveFileData ReadWaveFileData(int groupIndex, int startIndex, int endIndex, CancellationToken token)
        {
            // Leaves the records in DataSet, which the next line queries with no condition. The
            // error bits it returns are not checked.
            ReadRecord(groupIndex, startIndex, endIndex, token);
            int errorBits;
            List<RecordData> records = DataSet.QueryDataUnderCondition(null, out errorBits);
            return ComtradeConverter.BuildWaveFileData(RecordGroupInfos[groupIndex], records);
        }

        /// <summary>
        /// 读取录波数据
        /// </summary>
        /// <param name="groupIndex">录波分组编号(从零开始)</param>
        /// <param name="startIndex">录波起始编号</param>
        /// <param name="endIndex">录波结束编号</param>
        /// <param name="token">结束线程表示</param>
        private void ReadRecord(int groupIndex, int startIndex, int endIndex, CancellationToken token)
        {
            // Reloads the group configuration from the device before every read, ahead of the
            // strategy choice.
            DataGroup.ReadFromDevice(DataAccessor, token);

            //如果此录波组要取完所有录波记录(如许继)
            if (RecordGroupInfos[groupIndex].MustWriteIndexBeforeRead)
            {
                // Fetches fixed-size chunks addressed by record index.
                ReadRecordViaWritingIndex(groupIndex, startIndex, endIndex, DataAccessor, token);
            }
            else
            {
                // Fetches numbered packages until the accessor signals the end.
                ReadRecordViaReadingFile(groupIndex, startIndex, endIndex, DataAccessor, token);
            }
        }

        /// <summary>
        /// 采取写索引的方式获取录波数据
        /// </summary>
        /// <param name="groupIndex">录波分组编号(从零开始)</param>
        /// <param name="startIndex">录波起始编号</param>
        /// <param name="endIndex">录波结束编号</param>
        /// <param name="accessor">设备数据访问器</param>
        /// <param name="token">取消线程标识</param>
        private void ReadRecordViaWritingIndex(int groupIndex, int startIndex, int endIndex, DeviceDataAccessor accessor, CancellationToken token)
        {
            // Inclusive range: indexes 1 to 10 give 10.
            int totalCount = endIndex - startIndex + 1;
            DataSet.Clear();
            for (int i = startIndex; i <= endIndex; i = i + RecordGroupInfos[groupIndex].RecordCountInBuffer)
            {
                //检查是否已经取消
                token.ThrowIfCancellationRequested();

                // Despite its name, this holds a record count, not an index. It is the chunk size,
                // trimmed on the last pass. With start 1, end 10 and buffer 4: i=1 gives 4, i=5
                // gives 4, and i=9 gives 10-9+1=2, for 10 in all.
                int endIndexOfRecord = i + RecordGroupInfos[groupIndex].RecordCountInBuffer - 1 > endIndex
                                           ? endIndex - i + 1
                                           : RecordGroupInfos[groupIndex].RecordCountInBuffer;
                IList<RecordData> records = accessor.ReadFromDevice(DataGroup, RecordGroupInfos[groupIndex],
                                                                   groupIndex, i, endIndexOfRecord);
                // Null or empty chunks are skipped silently, so progress moves only when records
                // arrive.
                if (records != null && records.Count > 0)
                {
                    DataSet.AddRange(records);
                    NotifyProgressChanged(totalCount, DataSet.Count);
                }
            }

            // When fewer records arrived than the range asked for, a report with equal current and
            // total values shows the read as complete.
            if (DataSet.Count < totalCount)
            {
                NotifyProgressChanged(DataSet.Count, DataSet.Count);
            }
        }

        /// <summary>
        /// 采取读文件的方式获取录波数据
        /// </summary>
        /// <param name="groupIndex">录波分组编号(从零开始)</param>
        /// <param name="startIndex">录波起始编号</param>
        /// <param name="endIndex">录波结束编号</param>
        /// <param name="accessor">设备数据访问器</param>
        /// <param name="token">取消线程标识</param>
        private void ReadRecordViaReadingFile(int groupIndex, int startIndex, int endIndex, DeviceDataAccessor accessor, CancellationToken token)
        {
            int totalCount = endIndex - startIndex + 1;
            DataSet.Clear();

            // Each pass sends the same start and end indexes with a package number counting up
            // from 0.
            int packageNo = 0;

            // Read until the end of file;
            while (true)
            {
                // Check for cancel;
                token.ThrowIfCancellationRequested();

                // A fresh list is passed on each pass. The accessor fills it and returns false
                // when no more packages follow. That last package's records are still added before
                // the loop breaks.
                List<RecordData> segmentRecords = new List<RecordData>();

                // Read to the end of file;
                bool isFileEnd = !accessor.ReadFromDevice(DataGroup, RecordGroupInfos[groupIndex],
                    groupIndex, startIndex, endIndex, packageNo, segmentRecords);
                
                DataSet.AddRange(segmentRecords);
                NotifyProgressChanged(totalCount, DataSet.Count);

                if (isFileEnd)
                {
                    break;
                }

                packageNo++;
            }

            if (DataSet.Count < totalCount)
            {
                NotifyProgressChanged(DataSet.Count, DataSet.Count);
            }

        }

        #endregion

        #region 导出录波数据

        /// <summary>
        /// 导出数据
        /// </summary>
        /// <param name="filePath">指定文件路径</param>
        /// <param name="token">取消线程标识</param>
        public override void ExportData(string filePath, CancellationToken token, DataQueryCondition condition = null)
        {
            // The report file is initialized only after the group is refreshed. If initialization
            // fails, nothing is read and a ReportSheetException carries the device Uri and the
            // message.
            DataGroup.ReadFromDevice(DataAccessor, token);
            IReportService reportService = BusinessInstanceCreator.Instance<IReportService>();
            string errorMessage;
            if (!reportService.InitConfigReport(filePath, out errorMessage))
            {
                throw new ReportSheetException(
                    DataGroup.Uri,
                    errorMessage);
            }

            try
            {
                // Exports the current group's full configured range.
                int currentGroupIndex = ReadGroupNum - 1;
                ExportSegment(reportService, token, RecordGroupInfos[currentGroupIndex].StartIndex, RecordGroupInfos[currentGroupIndex].EndIndex);
            }
            finally
            {
                //最后强制再次将StreamWriter中缓存的数据写入文件，以防缓存中仍有数据
                if (!reportService.WriteDataToConfigReport(new List<SheetConfig>(), out errorMessage, true))
                {
                    // The final call passes an empty sheet list with the flush flag set. If this
                    // throw happens, it replaces any exception already leaving the try block.
                    throw new ReportSheetException(
                         DataGroup.Uri,
                         errorMessage);
                }
            }
        }

        //对象只能引用迪威录波器提供的导出录波报表方法; 因为调用方开启了线程并写入完成表头;
        public void ExportData(IReportService reportService, CancellationToken token)
        {
            // Unlike the file-path overload, this one neither initializes nor flushes the report.
            // Both are left to the caller.
            DataGroup.ReadFromDevice(DataAccessor, token);
            int currentGroupIndex = ReadGroupNum - 1;
            ExportSegment(reportService, token, RecordGroupInfos[currentGroupIndex].StartIndex, RecordGroupInfos[currentGroupIndex].EndIndex);
        }

        /// <summary>
        /// 导出数据的一部分
        /// </summary>
        /// <param name="reportService">报表操作服务</param>
        /// <param name="token">取消线程标识</param>
        /// <param name="startIndex">录波数据的起始编号</param>
        /// <param name="endIndex">录波数据的结束编号</param>
        public void ExportSegmentOfData(IReportService reportService, CancellationToken token, int startIndex, int endIndex)
        {
            // The range comes from the caller, but the group is still taken from ReadGroupNum.
            DataGroup.ReadFromDevice(DataAccessor, token);
            ExportSegment(reportService, token, startIndex, endIndex);
        }

        /// <summary>
        /// 导出指定范围的数据
        /// </summary>
        /// <param name="reportService">报表操作服务</param>
        /// <param name="token">取消线程标识</param>
        /// <param name="startIndex">录波数据的起始编号</param>
        /// <param name="endIndex">录波数据的结束编号</param>
        private void ExportSegment(IReportService reportService, CancellationToken token, int startIndex, int endIndex)
        {
            int groupIndex = ReadGroupNum - 1;
            // A group with no accumulated records writes nothing and reports no progress, whatever
            // range was asked for.
            if (RecordGroupInfos[groupIndex].RecordAccumulateCount <= 0)
            {
                return;
            }

            //如果此录波组要取完所有录波记录(如许继)
            if (RecordGroupInfos[groupIndex].MustWriteIndexBeforeRead)
            {
                ExportRecordViaWritingIndex(groupIndex, startIndex, endIndex, DataAccessor, reportService, token);
            }
            else
            {
                ExportRecordViaReadingFile(groupIndex, startIndex, endIndex, DataAccessor, reportService, token);
            }
        }

        /// <summary>
        /// 采取写索引的方式导出录波数据
        /// </summary>
        /// <param name="groupIndex">录波分组编号(从零开始)</param>
        /// <param name="recordStartIndex">录波起始编号</param>
        /// <param name="recordEndIndex">录波结束编号</param>
        /// <param name="accessor">设备数据访问器</param>
        /// <param name="reportService">报表操作服务</param>
        /// <param name="token">取消线程标识</param>
        private void ExportRecordViaWritingIndex(int groupIndex, int recordStartIndex,
                                                            int recordEndIndex, DeviceDataAccessor accessor,
                                                            IReportService reportService, CancellationToken token)
        {
            // Buffer shared by the loop and the finally block. WriteSegmentRecordsToFile empties
            // it after each write.
            List<RecordData> segmentRecordDatas = new List<RecordData>();
            int totalCount = recordEndIndex - recordStartIndex + 1;
            int readCount = 0;
            try
            {
                for (int i = recordStartIndex; i <= recordEndIndex; i = i + RecordGroupInfos[groupIndex].RecordCountInBuffer)
                {
                    //检查是否已经取消
                    token.ThrowIfCancellationRequested();

                    int endIndexOfRecord = i + RecordGroupInfos[groupIndex].RecordCountInBuffer - 1 > recordEndIndex
                                               ? recordEndIndex - i + 1
                                               : RecordGroupInfos[groupIndex].RecordCountInBuffer;
                    IList<RecordData> records = accessor.ReadFromDevice(DataGroup, RecordGroupInfos[groupIndex],
                                                                        groupIndex, i, endIndexOfRecord);

                    if (records != null && records.Count > 0)
                    {
                        // Flushes before adding when the combined size would reach the limit, so
                        // batches hold whole chunks. With BufferMaxCount 1000, a buffer of 900 and
                        // a chunk of 100, the 900 are written and the chunk starts a new buffer. A
                        // single chunk larger than the limit is still added whole.
                        if (segmentRecordDatas.Count + records.Count >= BufferMaxCount)
                        {
                            WriteSegmentRecordsToFile(reportService, segmentRecordDatas);
                        }
                        segmentRecordDatas.AddRange(records);
                        // Progress is counted here rather than from DataSet, because exported
                        // records never enter DataSet.
                        readCount += records.Count;
                        NotifyProgressChanged(totalCount, readCount);
                    }
                }
            }
            finally
            {
                // Writes whatever is buffered even after cancellation or a device error, so
                // records already read still reach the sheet.
                WriteSegmentRecordsToFile(reportService, segmentRecordDatas);
            }

            if (readCount < totalCount)
            {
                NotifyProgressChanged(readCount, readCount);
            }
        }

        /// <summary>
        /// 采取读文件的方式导出录波数据
        /// </summary>
        /// <param name="groupIndex">录波分组编号(从零开始)</param>
        /// <param name="recordStartIndex">录波起始编号</param>
        /// <param name="recordEndIndex">录波结束编号</param>
        /// <param name="accessor">设备数据访问器</param>
        /// <param name="reportService">报表操作服务</param>
        /// <param name="token">取消线程标识</param>
        private void ExportRecordViaReadingFile(int groupIndex, int recordStartIndex,
                                                            int recordEndIndex, DeviceDataAccessor accessor,
                                                            IReportService reportService, CancellationToken token)
        {
            List<RecordData> segmentRecordDatas = new List<RecordData>();
            int totalCount = recordEndIndex - recordStartIndex + 1;
            int readCount = 0;
            try
            {
                int packageNo = 0;

                // Read until the end of file;
                while (true)
                {
                    // Check for cancel;
                    token.ThrowIfCancellationRequested();

                    List<RecordData> segmentRecords = new List<RecordData>();

                    // Read to the end of file;
                    bool isFileEnd = !accessor.ReadFromDevice(DataGroup, RecordGroupInfos[groupIndex],
                        groupIndex, recordStartIndex, recordEndIndex, packageNo, segmentRecords);

                    // Here a package is split to fill the buffer exactly. With BufferMaxCount
                    // 1000, a buffer of 950 and a package of 80: 50 are added, 1000 are written,
                    // and the remaining 30 go into the buffer, which the write just emptied.
                    if (segmentRecordDatas.Count + segmentRecords.Count >= BufferMaxCount)
                    {
                        int subSegmentBound = BufferMaxCount - segmentRecordDatas.Count;
                        segmentRecordDatas.AddRange(segmentRecords.GetRange(0, subSegmentBound));
                        WriteSegmentRecordsToFile(reportService, segmentRecordDatas);
                        segmentRecordDatas.AddRange(segmentRecords.GetRange(subSegmentBound, segmentRecords.Count - subSegmentBound));
                    }
                    else
                    {
                        segmentRecordDatas.AddRange(segmentRecords);
                    }

                    // Counts the whole package, whichever way it was split.
                    readCount += segmentRecords.Count;
                    NotifyProgressChanged(totalCount, readCount);

                    if (isFileEnd)
                    {
                        break;
                    }

                    packageNo++;
                }
            }
            finally
            {
                // Same flush of leftovers as the index-based export, run on success, cancellation
                // or failure.
                WriteSegmentRecordsToFile(reportService, segmentRecordDatas);
            }

            if (readCount < totalCount)
            {
                NotifyProgressChanged(readCount, readCount);
            }

        }

        /// <summary>
        /// 将录波数据写入分组录波数据表
        /// </summary>
        /// <param name="reportService">报表操作服务</param>
        /// <param name="segmentDatas">一段录波数据</param>
        private void WriteSegmentRecordsToFile(IReportService reportService, List<RecordData> segmentDatas)
        {
            // Empty buffers are neither converted nor written, so the repeated calls from the
            // loops and finally blocks cost nothing when idle.
            if (segmentDatas.Count == 0)
            {
                return;
            }

            // The sheet name is the group name followed by the 1-based group number, for example
            // "Group" and 2 give "Group2". Every batch of one export uses the same name.
            string sheetName = string.Format("{0}{1}", DataGroup.GroupName, ReadGroupNum);
            // The columns come from DataPropertyName, as rebuilt when ReadGroupNum was set.
            List<SheetConfig> sheetsConfig = ConfigReportConverter.RecordHistoricalDataConvertToReportData(sheetName,
                DataGroup.DataPropertyName, segmentDatas);
            try
            {
                string errorMessage;
                if (!reportService.WriteDataToConfigReport(sheetsConfig, out errorMessage, false))
                {
                    throw new ReportSheetException(
                        DataGroup.Uri,
                        errorMessage);
                }
            }
            finally
            {
                // Clears the caller's list even if the write failed. The export loops rely on this
                // to start each new batch empty. A collection is then forced to release the
                // written records.
                segmentDatas.Clear();
                GC.Collect();
            }
        }

        #endregion
    }
}
