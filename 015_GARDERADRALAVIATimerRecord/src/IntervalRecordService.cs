using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.TimerRecord.Properties;
using GARDERA.DRALAVIA.Toolkits.Interface;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.TimerRecord
{
    /// <summary>
    /// 间隔录波服务对象
    /// </summary>
    public class IntervalRecordService
    {
        #region 事件

        /// <summary>
        /// 录波组基础信息读取通知
        /// </summary>
        public event EventHandler<RecordGroupProgressChangedEventArgs> ObtainGroupBasicInfoProgressChanged;

        /// <summary>
        /// 录波组基础信息读取完毕事件
        /// </summary>
        public event EventHandler<AsyncCompletedEventArgs> ObtainGroupBasicInfoCompleted;

        /// <summary>
        /// 录波数据写文件进度改变事件
        /// </summary>
        public event EventHandler<RecordGroupProgressChangedEventArgs> ExportRecordProgressChanged;

        /// <summary>
        /// 录波数据写文件完成事件
        /// </summary>
        public event EventHandler<AsyncCompletedEventArgs> ExportRecordCompleted;

        #endregion

        #region Private Fields

        /// <summary>
        /// 历史数据读取服务对象
        /// </summary>
        private readonly ConfigurableHistoricDataReader _dataReader;
        /// <summary>
        /// 对设备模块直接访问的通道
        /// </summary>
        private readonly IRegisterAccessor _regAccessor;
        /// <summary>
        /// 事件通知
        /// </summary>
        private readonly EventNotifier _notifier;
        /// <summary>
        /// 后台任务处理器
        /// </summary>
        private readonly TaskExecutor _taskExecutor;

        #endregion

        #region Public Properties

        /// <summary>
        /// 装置中各录波组的基础信息
        /// </summary>
        public List<IntervalRecordGroupInfo> RecordGroupInfos
        {
            get
            {
                return _dataReader.RecordGroupInfos;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="IntervalRecordService"/> class.
        /// </summary>
        /// <param name="devUri">The device URI.</param>
        /// <param name="historicDataType">The type of historic data.</param>
        /// <param name="historicDataName">The name of history data.</param>
        public IntervalRecordService(Uri devUri, string historicDataType, string historicDataName)
        {
            // The data group gets an empty Uri; the function type is built from historicDataType,
            // for example "Wave" gives "HistoricData.Wave".
            var dataGroup = new ConfigurableHistoricDataGroup(new Uri(string.Empty), historicDataName);
            dataGroup.FunctionType = string.Format("HistoricData.{0}", historicDataType);
            _dataReader = new ConfigurableHistoricDataReader(devUri, dataGroup);

            // The device must already be connected; the register accessor is built once here and
            // shared by every later read.
            var devInfo = OnlineConfigService.GetConnectedDeviceByUri(devUri);
            var onlineDev = devInfo.OnlineDevice;
            _regAccessor = DevRegAccessor.BuildDevRegAccessor(onlineDev);

            _notifier = new EventNotifier(this);
            _taskExecutor = new TaskExecutor(this);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// 异步从装置中读取各录波组的基础信息
        /// </summary>
        public void ObtainGroupBasicInfo()
        {
            // Culture is captured on the calling thread and reapplied inside the task, so resource
            // strings and number formats match the caller's language.
            var currentCulture = Thread.CurrentThread.CurrentCulture;
            var currentUiCulture = Thread.CurrentThread.CurrentUICulture;
            _taskExecutor.BeginExecute(
                () =>
                    {
                        // 设置与调用线程相同的区域语言
                        Thread.CurrentThread.CurrentCulture = currentCulture;
                        Thread.CurrentThread.CurrentUICulture = currentUiCulture;

                        // The whole list is cleared before re-reading, so readers of
                        // RecordGroupInfos may see it empty or partly filled until the read
                        // finishes.
                        RecordGroupInfos.Clear();
                        _dataReader.ReadGroupBasicInfo(_regAccessor, OnGroupBasicInfoObtained);
                    },
                ObtainGroupBasicInfoCompleted);
        }

        /// <summary>
        /// 异步从装置中读取指定的录波组的基础信息
        /// </summary>
        /// <param name="index">指定读取的组索引号的集合（从0开始）</param>
        public void ObtainGroupBasicInfo(List<int> index)
        {
            var currentCulture = Thread.CurrentThread.CurrentCulture;
            var currentUiCulture = Thread.CurrentThread.CurrentUICulture;
            _taskExecutor.BeginExecute(
                () =>
                {
                    // 设置与调用线程相同的区域语言
                    Thread.CurrentThread.CurrentCulture = currentCulture;
                    Thread.CurrentThread.CurrentUICulture = currentUiCulture;

                    // Unlike the overload above, the list is not cleared; only the groups at the
                    // given 0-based indexes are re-read.
                    _dataReader.ReadGroupBasicInfo(_regAccessor, OnGroupBasicInfoObtained, index);
                },
                ObtainGroupBasicInfoCompleted);
        }

        /// <summary>
        /// 异步将录波组记录导出到fold目录
        /// </summary>
        /// <param name="groupNums">录波组编号列表</param>
        /// <param name="folderPath">The folder path to save record group.</param>
        /// <param name="token">The token to stop the task.</param>
        public void ExportRecord(IList<int> groupNums, string folderPath, CancellationToken token)
        {
            BeginExportTask(
                () =>
                    {
                        for (var i = 0; i < groupNums.Count; ++i)
                        {
                            // Cancellation is checked between groups; a group already being
                            // exported stops only if the reader observes the token itself.
                            token.ThrowIfCancellationRequested();
                            ExportRecordGroup(groupNums[i], folderPath, token);
                        }
                    });
        }

        /// <summary>
        /// 异步将指定的录波组导出到记录文件中
        /// </summary>
        /// <param name="filePath">The export file path.</param>
        /// <param name="groupNums">录波组编号列表.</param>
        /// <param name="token">The token to stop the task.</param>
        public void ExportRecordToSheetFile(string filePath, IList<int> groupNums, CancellationToken token)
        {
            var groupSegments = BuildExportSegments(groupNums);
            // refreshIndex is true, so each group's bounds are re-read from the device just before
            // its data is exported.
            ExportSegmentOfRecordToSheetFile(filePath, groupSegments, token, true);
        }

        /// <summary>
        /// 异步将指定录波组记录导出到文件中
        /// </summary>
        /// <param name="folderPath">The directory where the cfg and dat file resides.</param>
        /// <param name="groupNums">The group numbers of record.</param>
        /// <param name="token">The token to stop the task.</param>
        public void ExportRecordToWaveFile(string folderPath, IList<int> groupNums, CancellationToken token)
        {
            var groupSegments = BuildExportSegments(groupNums);
            ExportSegmentOfRecordToWaveFile(folderPath, groupSegments, token);
        }

        /// <summary>
        /// 异步将指定组索引开始到结束的录波记录段导出到记录文件中
        /// </summary>
        /// <param name="filePath">The export file path.</param>
        /// <param name="groupSegments">The start indexes of record groups.</param>
        /// <param name="token">The token to stop the task.</param>
        /// <param name="refreshIndex">if set to <c>true</c> [refresh index].</param>
        public void ExportSegmentOfRecordToSheetFile(
            string filePath, IList<ExportGroupSegment> groupSegments, CancellationToken token, bool refreshIndex = false)
        {
            BeginExportTask(() => ExportRecordGroupsToSheetFile(filePath, groupSegments, token, refreshIndex));
        }

        /// <summary>
        /// 异步将指定的录波组导出到文件中
        /// </summary>
        /// <param name="folderPath">The directory where the cfg and dat file resides.</param>
        /// <param name="groupSegments">The indexes of record groups.</param>
        /// <param name="token">The token to stop the task.</param>
        public void ExportSegmentOfRecordToWaveFile(string folderPath, IList<ExportGroupSegment> groupSegments, CancellationToken token)
        {
            BeginExportTask(() => ExportRecordGroupsToWaveFile(folderPath, groupSegments, token));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// 根据录波组编号生成导出的记录段列表
        /// </summary>
        /// <param name="groupNums">录波组编号列表</param>
        private List<ExportGroupSegment> BuildExportSegments(IList<int> groupNums)
        {
            // ToList runs the lookup right away, so the bounds are copied when the export is
            // requested, not when the background task reaches the group.
            var segments = groupNums.Select(num => new ExportGroupSegment
                                                       {
                                                           GroupNum = num,
                                                           StartIndex = _dataReader.RecordGroupInfos[num - 1].StartIndex,
                                                           EndIndex = _dataReader.RecordGroupInfos[num - 1].EndIndex
                                                       }).ToList();
            return segments;
        }

        /// <summary>
        /// 启动导出文件的后台任务
        /// </summary>
        /// <param name="exportAction">后台任务函数</param>
        private void BeginExportTask(Action exportAction)
        {
            _taskExecutor.BeginExecute(
                () =>
                    {
                        try
                        {
                            // The handler is attached per task and removed in finally, so repeated
                            // exports never stack duplicate handlers on the shared reader.
                            _dataReader.ReadingProgressChanged += OnReadingProgressChanged;
                            exportAction.Invoke();
                        }
                        finally
                        {
                            // The 200 ms pause happens before the handler is detached, on success,
                            // failure and cancellation alike; progress events raised within that
                            // window still reach ExportRecordProgressChanged.
                            Thread.Sleep(200);
                            _dataReader.ReadingProgressChanged -= OnReadingProgressChanged;
                        }
                    },
                ExportRecordCompleted);
        }

        /// <summary>
        /// 处理导出错误通知
        /// </summary>
        /// <param name="exportAction">The export action.</param>
        /// <param name="exportArg">The argument of the export action.</param>
        private void NotifyErrorWhileExporting(Action<object> exportAction, object exportArg)
        {
            try
            {
                exportAction.Invoke(exportArg);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown so it stops the whole export loop, while every other
                // exception only becomes a progress message and the loop moves on to the next
                // segment.
                throw;
            }
            catch (Exception ex)
            {
                // The message is tagged with _dataReader.ReadGroupNum, which is set before each
                // segment is read, so it names the group that failed.
                _notifier.Notify(
                    ExportRecordProgressChanged,
                    new RecordGroupProgressChangedEventArgs(_dataReader.ReadGroupNum, ex.Message));
            }
        }

        #region Event Handlers of Background Task

        /// <summary>
        /// 录波组基础信息读取完毕的事件处理函数
        /// </summary>
        /// <param name="sender">传事件对象</param>
        /// <param name="e">事件参数</param>
        private void OnGroupBasicInfoObtained(object sender, AsyncCompletedEventArgs e)
        {
            _notifier.Notify(
                ObtainGroupBasicInfoProgressChanged,
                new RecordGroupProgressChangedEventArgs((int)e.UserState, e.Error == null ? string.Empty : e.Error.Message));
        }

        /// <summary>
        /// 读波形文件进度更新的事件处理函数
        /// </summary>
        /// <param name="sender">传事件对象</param>
        /// <param name="args">事件参数</param>
        private void OnReadingProgressChanged(object sender, ReadingRecordsProgressChangedEventArgs args)
        {
            // Progress is reported as records read against the total, tagged with the group
            // currently being read.
            _notifier.Notify(
                ExportRecordProgressChanged,
                new RecordGroupProgressChangedEventArgs(
                    _dataReader.ReadGroupNum,
                    string.Format(Resources.ReadRecordData, args.ReadRecordsCount, args.RecordsTotalCount)));
        }

        #endregion

        #region Methods Invoked by Background Task

        /// <summary>
        /// 将指定的录波组导出到文件中
        /// </summary>
        /// <param name="groupNum">录波组编号</param>
        /// <param name="folderPath">The folder path to save record group.</param>
        /// <param name="token">The token to stop the task.</param>
        private void ExportRecordGroup(int groupNum, string folderPath, CancellationToken token)
        {
            // Setting ReadGroupNum first selects which group the reader exports and tags its
            // progress events.
            _dataReader.ReadGroupNum = groupNum;
            // The file name is the group name followed by the number, for example group name "Rec"
            // and group 2 give "Rec2.xls".
            var groupName = string.Format("{0}{1}", _dataReader.ConfigurableDataGroup.GroupName, groupNum);
            var fileName = groupName + ".xls";
            ExportGroupDataToSheetFile(groupNum, Path.Combine(folderPath, fileName), token);
        }

        /// <summary>
        /// 将指定的录波组导出到文件中
        /// </summary>
        /// <param name="groupNum">录波组编号</param>
        /// <param name="filePath">The path of sheet file.</param>
        /// <param name="token">The token to stop the task.</param>
        private void ExportGroupDataToSheetFile(int groupNum, string filePath, CancellationToken token)
        {
            _notifier.Notify(
                ExportRecordProgressChanged,
                new RecordGroupProgressChangedEventArgs(groupNum, Resources.ExportExcel));
            _dataReader.ExportData(filePath, token, null);
        }

        /// <summary>
        /// 将指定的录波组导出到文件中
        /// </summary>
        /// <param name="groupNum">录波组编号</param>
        /// <param name="folderPath">The file folder.</param>
        /// <param name="token">The token to stop the task.</param>
        private void ExportGroupDataToWaveFile(int groupNum, string folderPath, CancellationToken token)
        {
            _notifier.Notify(
                ExportRecordProgressChanged,
                new RecordGroupProgressChangedEventArgs(groupNum, Resources.ExportWave));

            var groupName = string.Format("{0}{1}", _dataReader.DataGroup.GroupName, groupNum);
            var cfgFileName = groupName + ".cfg";
            var datFileName = groupName + ".dat";
        }

        /// <summary>
        /// 将指定的录波组记录导出到记录文件中
        /// </summary>
        /// <param name="filePath">The export file path.</param>
        /// <param name="groupSegments">The start indexes of record groups.</param>
        /// <param name="token">The token to stop the task.</param>
        /// <param name="refreshIndex">if set to <c>true</c> [refresh index].</param>
        private void ExportRecordGroupsToSheetFile(
            string filePath, IList<ExportGroupSegment> groupSegments, CancellationToken token, bool refreshIndex)
        {
            var reportService = BusinessInstanceCreator.Instance<IReportService>();
            string errMsg;
            // If the report cannot be initialized, nothing is read and the error ends the task
            // before any group is notified.
            if (!reportService.InitConfigReport(filePath, out errMsg))
            {
                throw new ReportSheetException(_dataReader.DataGroup.Uri, errMsg);
            }

            try
            {
                ExportGroupSegmentToSheetFile(reportService, groupSegments, token, refreshIndex);
            }
            finally
            {
                // This runs in finally, so the report is written out even when a segment throws or
                // the export is cancelled; a failure here throws and replaces any exception
                // already in flight, including a cancellation.
                if (!reportService.WriteDataToConfigReport(new List<GARDERA.DRALAVIA.Toolkits.Src.Entity.SheetConfig>(), out errMsg, true))
                {
                    throw new ReportSheetException(_dataReader.DataGroup.Uri, errMsg);
                }
            }
        }

        /// <summary>
        /// 将指定的录波组导出到文件中
        /// </summary>
        /// <param name="reportService">The report service.</param>
        /// <param name="groupSegments">The list of group segments to export.</param>
        /// <param name="token">The token to stop the task.</param>
        /// <param name="refreshIndex">if set to <c>true</c> [refresh index].</param>
        private void ExportGroupSegmentToSheetFile(
            IReportService reportService, IList<ExportGroupSegment> groupSegments, CancellationToken token, bool refreshIndex)
        {
            Action<object> exportAction = null;
            for (var i = 0; i < groupSegments.Count; ++i)
            {
                // Checked before each segment; a cancellation here leaves the loop, and the
                // finally in ExportRecordGroupsToSheetFile still writes what was collected.
                token.ThrowIfCancellationRequested();

                // ReadGroupNum is set before notifying so progress events raised by the reader
                // carry this group's number.
                _dataReader.ReadGroupNum = groupSegments[i].GroupNum;
                _notifier.Notify(
                    ExportRecordProgressChanged,
                    new RecordGroupProgressChangedEventArgs(
                        groupSegments[i].GroupNum,
                        Resources.ExportExcel));

                // The lambda is built once and reused for every segment; it captures only
                // reportService, token and refreshIndex, which stay fixed across the loop, and
                // takes the segment through its argument.
                if (exportAction == null)
                {
                    exportAction = segment =>
                                       {
                                           // With refreshIndex the bounds of this one group are
                                           // re-read from the device first, and the segment object
                                           // passed in is overwritten with them, so the caller's
                                           // list sees the new StartIndex and EndIndex afterwards.
                                           if (refreshIndex)
                                           {
                                               var groupNum = ((ExportGroupSegment)segment).GroupNum;
                                               // Group numbers are 1-based while the reader's list
                                               // is 0-based, so group 3 is read as index 2 and its
                                               // bounds are taken from RecordGroupInfos[2].
                                               _dataReader.ReadGroupBasicInfo(
                                                   _regAccessor,
                                                   OnGroupBasicInfoObtained,
                                                   new List<int>() { groupNum - 1 });
                                               ((ExportGroupSegment)segment).StartIndex =
                                                   _dataReader.RecordGroupInfos[groupNum - 1].StartIndex;
                                               ((ExportGroupSegment)segment).EndIndex =
                                                   _dataReader.RecordGroupInfos[groupNum - 1].EndIndex;
                                           }

                                           _dataReader.ExportSegmentOfData(
                                               reportService,
                                               token,
                                               ((ExportGroupSegment)segment).StartIndex,
                                               ((ExportGroupSegment)segment).EndIndex);
                                       };
                }

                NotifyErrorWhileExporting(exportAction, groupSegments[i]);
            }
        }

        /// <summary>
        /// 将指定的录波组导出到文件中
        /// </summary>
        /// <param name="folderPath">The file folder.</param>
        /// <param name="groupSegments">The start indexes of record groups.</param>
        /// <param name="token">The token to stop the task.</param>
        private void ExportRecordGroupsToWaveFile(
            string folderPath, IList<ExportGroupSegment> groupSegments, CancellationToken token)
        {
            for (var i = 0; i < groupSegments.Count; ++i)
            {
                token.ThrowIfCancellationRequested();

                // Culture is captured again for each segment and reapplied inside the action,
                // because the wave export formats progress text from resources.
                var currentCulture = Thread.CurrentThread.CurrentCulture;
                var currentUiCulture = Thread.CurrentThread.CurrentUICulture;
                NotifyErrorWhileExporting(
                    segment =>
                        {
                            // 设置与调用线程相同的区域语言
                            Thread.CurrentThread.CurrentCulture = currentCulture;
                            Thread.CurrentThread.CurrentUICulture = currentUiCulture;

                            ExportGroupSegmentToWaveFile(
                                folderPath, (ExportGroupSegment)segment, token);
                        },
                    groupSegments[i]);
            }
        }

        /// <summary>
        /// 将指定的组记录段导出到波形文件中
        /// </summary>
        /// <param name="folderPath">The file folder.</param>
        /// <param name="groupSegment">The group segment to export.</param>
        /// <param name="token">The token to stop the task.</param>
        private void ExportGroupSegmentToWaveFile(
            string folderPath, ExportGroupSegment groupSegment, CancellationToken token)
        {
            _dataReader.ReadGroupNum = groupSegment.GroupNum;

            // The reader takes a 0-based group index, hence GroupNum - 1; the segment bounds are
            // passed as they stand.
            var waveData = _dataReader.ReadWaveFileData(
                groupSegment.GroupNum - 1, groupSegment.StartIndex, groupSegment.EndIndex, token);
            // The files are named after the group and its number, e.g. "Rec2.cfg" and "Rec2.dat".
            waveData.WaveName = string.Format("{0}{1}", _dataReader.DataGroup.GroupName, groupSegment.GroupNum);

            _notifier.Notify(
                ExportRecordProgressChanged,
                new RecordGroupProgressChangedEventArgs(
                    groupSegment.GroupNum,
                    Resources.ExportWave));

            var writer = new WaveFileWriter();
            try
            {
                // The handler is detached in finally so a reused service never receives progress
                // from an earlier writer.
                writer.ProgressChanged += OnWritingProgressChanged;
                writer.GenerateWaveFile(waveData, folderPath, token);
            }
            finally
            {
                writer.ProgressChanged -= OnWritingProgressChanged;
            }
        }

        /// <summary>
        /// 处理记录写入文件的进度改变通知事件
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="System.ComponentModel.ProgressChangedEventArgs"/> instance containing the event data.</param>
        private void OnWritingProgressChanged(object sender, ProgressChangedEventArgs args)
        {
            // args.UserState is formatted into the message as it stands; progress percentage is
            // not used.
            _notifier.Notify(
                ExportRecordProgressChanged,
                new RecordGroupProgressChangedEventArgs(
                    _dataReader.ReadGroupNum,
                    string.Format(Resources.ExportRecordToWave, args.UserState)));
        }

        #endregion

        #endregion
    }
}
