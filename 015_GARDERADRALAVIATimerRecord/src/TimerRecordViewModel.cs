/*
 * Drives the record dialog. The constructor looks up the connected device's record basic info for
 * the data type, builds an IntervalRecordService on it and subscribes to its four events. Refresh
 * asks the service for group info and shows a shade. Each progress event adds one validity flag,
 * and the completed event fills the grid only when the flag count matches the service's group
 * count. Confirm checks the selection, the index range and existing files, then starts one of four
 * exports (sheet or wave, whole groups or an index segment); its completion closes the shade and
 * writes the operation log.
 */
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.TimerRecord.Properties;
using GARDERA.ZENRIREX.Framework;
using GARDERA.ZENRIREX.Framework.Presentation;
using ThreadTransform = GARDERA.DRALAVIA.EasyConfig.ThreadTransform;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.TimerRecord
{
    /// <summary>
    /// View model of the record dialog for a device with one recorder of the data type: its groups
    /// in a select grid, read through one IntervalRecordService and exported to Excel or COMTRADE.
    /// The single-recorder counterpart of TimerRecordMultiViewModel.
    /// </summary>
    public class TimerRecordViewModel : DialogBaseViewModel
    {
        private readonly TimerRecordView _view;
        /// <summary>
        /// One service per dialog. Its RecordGroupInfos feeds both the grid fill and the index
        /// range check.
        /// </summary>
        private readonly IntervalRecordService _recordService;
        private readonly string _dataName;
        /// <summary>
        /// The recorder's tag: the service's group name, which names exported wave files.
        /// </summary>
        private readonly string _groupName;
        private readonly Uri _tabUri;
        /// <summary>
        /// One flag per group read in the last refresh, in the order progress events arrive.
        /// </summary>
        private readonly List<bool> _recordValideList = new List<bool>();
        private readonly DelegateCommand _refreshCmd;
        private readonly DelegateCommand _selectCmd;
        private string _savePath;
        private string _saveFileName;
        private string _saveFileType;
        /// <summary>
        /// When true, Confirm exports only records StartIndex..EndIndex of each checked group, and
        /// CheckIndexRangeValid checks those bounds.
        /// </summary>
        private bool _isExportToIndex;
        /// <summary>
        /// Default segment is records 1 to 10.
        /// </summary>
        private int _startIndex = 1;
        private int _endIndex = 10;

        public TimerRecordViewModel(TimerRecordView view, string dataType, string dataName, Uri devUri)
        {
            _view = view;
            _tabUri = devUri;
            _dataName = dataName;
            // Both types are offered until a refresh; FillGridContent drops Comtrade when the
            // first group's frequency is negative.
            FileTypeCollection = new ObservableCollection<string>() { "Excel", "Comtrade" };
            _saveFileType = FileTypeCollection[0];
            // Set directly because the initial type is assigned to the field, bypassing the
            // SaveFileType setter that normally keeps this in step.
            IsSaveFileNameVisible = true;
            AllSelectViewModel = new AllSelectViewModel(view.SelectView) { IsAllSelectedEnable = true };

            // As in the multi view, the service gets the device Uri extended by the data type.
            var onlineDevice = OnlineConfigService.GetConnectedDeviceByUri(devUri).OnlineDevice;
            var packageService = BusinessInstanceCreator.Instance<IDeviceSupportPackageBusiness>();
            var basicInfo = packageService.QueryRecordBasicInfo(onlineDevice.ModelInfo.SupportPackageId, dataType);
            _recordService = new IntervalRecordService(onlineDevice.Uri.CreateUriBasedSelf(dataType), dataType, basicInfo.Tag);
            _recordService.ObtainGroupBasicInfoProgressChanged += OnObtainGroupBasicInfoProgressChanged;
            _recordService.ObtainGroupBasicInfoCompleted += OnObtainGroupBasicInfoCompleted;
            _recordService.ExportRecordProgressChanged += OnExportRecordProgressChanged;
            _recordService.ExportRecordCompleted += OnExportRecordCompleted;

            _savePath = AppConfig.DefaultReportDirectory;
            _groupName = basicInfo.Tag;
            _saveFileName = basicInfo.Tag;
            _refreshCmd = new DelegateCommand(Refresh);
            _selectCmd = new DelegateCommand(Select);
            // Must run after AllSelectViewModel is created, since it writes that grid's headers.
            CreateColumns();
        }

        #region UI Fields

        public AllSelectViewModel AllSelectViewModel { get; private set; }

        public bool IsExportToIndex
        {
            get { return _isExportToIndex; }
            set
            {
                if (_isExportToIndex != value)
                {
                    _isExportToIndex = value;
                    Notify("IsExportToIndex");
                }
            }
        }

        public int StartIndex
        {
            get { return _startIndex; }
            set
            {
                if (_startIndex != value)
                {
                    _startIndex = value;
                    Notify("StartIndex");
                }
            }
        }

        public int EndIndex
        {
            get { return _endIndex; }
            set
            {
                if (_endIndex != value)
                {
                    _endIndex = value;
                    Notify("EndIndex");
                }
            }
        }

        /// <summary>
        /// True when the index range is invalid, as in the multi view.
        /// </summary>
        public bool RangeValid
        {
            // Recomputed on every read; CanConfirmExcute raises its change notice so bindings pick
            // up new selections or indices.
            get { return !CheckIndexRangeValid(); }
        }

        public ObservableCollection<string> FileTypeCollection { get; set; }

        public string SaveFileType
        {
            get { return _saveFileType; }
            set
            {
                if (_saveFileType != value)
                {
                    _saveFileType = value;
                    Notify("SaveFileType");
                    // Only Excel writes a single named file. Wave export names its files from the
                    // group name and number, so the name field is hidden for Comtrade.
                    IsSaveFileNameVisible = _saveFileType == "Excel";
                    Notify("IsSaveFileNameVisible");
                }
            }
        }

        public bool IsSaveFileNameVisible { get; private set; }

        public string SaveFileName
        {
            get { return _saveFileName; }
            set
            {
                if (_saveFileName != value)
                {
                    _saveFileName = value;
                    Notify("SaveFileName");
                }
            }
        }

        public string SavePath
        {
            get { return _savePath; }
            set
            {
                if (_savePath != value)
                {
                    _savePath = value;
                    Notify("SavePath");
                }
            }
        }

        public ICommand RefreshCmd
        {
            get { return _refreshCmd; }
        }

        public ICommand SelectCmd
        {
            get { return _selectCmd; }
        }

        #endregion

        #region Methods

        private void Refresh(object o)
        {
            // Cleared first so the flags line up one-to-one with this read's progress events.
            _recordValideList.Clear();
            if (AllSelectViewModel.RowCollection.Count < 1)
            {
                // An empty grid, as on the first refresh, reads every group.
                _recordService.ObtainGroupBasicInfo();
            }
            else
            {
                // Selected rows are 1-based; the service takes 0-based groups.
                var groupNums = GetSelectRecord().Select(p => p - 1).ToList();
                if (groupNums.Count == 0)
                {
                    // With no row checked, nothing is read and no shade is shown.
                    return;
                }
                _recordService.ObtainGroupBasicInfo(groupNums);
            }
            // The shade stays up until OnObtainGroupBasicInfoCompleted closes it, whether the read
            // succeeded, failed or was cancelled.
            ShowShade(true, string.Format(Resources.Prompt_Reading, _dataName));
        }

        private void Select(object o)
        {
            var folderDialog = new FolderBrowserDialog
            {
                Description = Resources.Generate_ExcelTitle,
                SelectedPath = Path.GetDirectoryName(_savePath)
            };
            if (folderDialog.ShowDialog() == DialogResult.OK)
            {
                SavePath = folderDialog.SelectedPath;
            }
        }

        private void CreateColumns()
        {
            AllSelectViewModel.CreateColumn(new List<DatagridHeader>()
            {
                new DatagridHeader(){HeaderDesc=Resources.Record_Index,ColumnWidth=72},
                new DatagridHeader(){HeaderDesc=Resources.Record_Count,ColumnWidth=68},
                new DatagridHeader(){HeaderDesc=Resources.Record_Interval,ColumnWidth=68},
                new DatagridHeader(){HeaderDesc=Resources.Record_Time,ColumnWidth=255},
                new DatagridHeader(){HeaderDesc=Resources.Record_IndexRange,ColumnWidth=100}
            });
        }

        private void FillGridContent(List<IntervalRecordGroupInfo> recordInfo)
        {
            AllSelectViewModel.RowCollection.Clear();
            for (int i = 0; i < recordInfo.Count; i++)
            {
                // Indexed by position, which relies on the completed handler calling this only
                // when the flag count equals recordInfo.Count.
                bool valid = _recordValideList[i];
                // Time and index range are shown only for a valid group that holds records. A
                // valid group with zero records shows its count but "--" for both, and a failed
                // group shows "--" in every column except its name.
                bool hasRecords = valid && recordInfo[i].RecordTotalCount != 0;
                var model = new AllSelectRowViewModel(null)
                {
                    ClickCmd = AllSelectViewModel.SelectedSingleCmd,
                    IsSelectEnable = true,
                    IsSelect = valid
                };
                model.CellCollection.Add(new TextBlockBaseViewModel(_dataName + " " + (i + 1), null));
                model.CellCollection.Add(new TextBlockBaseViewModel(valid ? recordInfo[i].RecordTotalCount.ToString() : "--", null));
                model.CellCollection.Add(new TextBlockBaseViewModel(valid ? recordInfo[i].IntervalTime + recordInfo[i].IntervalTimeUnit : "--", null));
                model.CellCollection.Add(new TextBlockBaseViewModel(hasRecords
                    ? recordInfo[i].StartTime.ToString(EasyConfig.Properties.Resources.Format_DateTime) + "~" + recordInfo[i].EndTime.ToString(EasyConfig.Properties.Resources.Format_DateTime)
                    : "--", null));
                model.CellCollection.Add(new TextBlockBaseViewModel(hasRecords ? recordInfo[i].StartIndex + "~" + recordInfo[i].EndIndex : "--", null));
                AllSelectViewModel.RowCollection.Add(model);
            }
            // Resets the header check state after the rows are rebuilt.
            AllSelectViewModel.ResetAllSelectState();
            if (recordInfo.Count > 0)
            {
                // A negative frequency (none configured) leaves only Excel export.
                FileTypeCollection.Clear();
                FileTypeCollection.Add("Excel");
                if (recordInfo[0].Frequency >= 0)
                {
                    FileTypeCollection.Add("Comtrade");
                }
                // Going through the setter switches back to Excel and shows the file name field
                // again.
                SaveFileType = FileTypeCollection[0];
            }
        }

        private void ShowShade(bool isShow, string msg = "", CancellationTokenSource source = null)
        {
            // Queued on the view's dispatcher; the export's cancellation source, if any, is handed
            // to the shade.
            ThreadTransform.BeginInvoke(_view, new Action(() =>
            {
                if (isShow)
                {
                    _view.Shadow.Visibility = Visibility.Visible;
                    PromptService.ShowShade(_view, msg, source);
                }
                else
                {
                    PromptService.CloseShadeImmediately();
                    _view.Shadow.Visibility = Visibility.Collapsed;
                }
            }));
        }

        private void OnObtainGroupBasicInfoProgressChanged(object sender, RecordGroupProgressChangedEventArgs arg)
        {
            ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, new Action(() =>
            {
                // An empty description marks a successful read, giving a true flag and a success
                // log entry; otherwise the description is logged as the failure text.
                _recordValideList.Add(string.IsNullOrEmpty(arg.Description));
                var connected = OnlineConfigService.GetConnectedDeviceByUri(_tabUri);
                // If the device is no longer connected, the log entry gets a blank model.
                string deviceType = connected != null ? connected.OnlineDevice.ModelInfo.Model : "";
                // GroupNum is the service's 0-based group, so adding one matches the grid's row
                // numbering.
                LogMangerService.WriteOperateLog(string.Format(string.IsNullOrEmpty(arg.Description) ? Resources.Log_Success : Resources.Log_Failed,
                    Resources.Read, deviceType, _dataName + " " + (arg.GroupNum + 1) + " " + Resources.BasicInfo, arg.Description));
            }));
        }

        private void OnObtainGroupBasicInfoCompleted(object sender, AsyncCompletedEventArgs arg)
        {
            ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, new Action(() =>
            {
                // A cancelled read neither warns nor touches the grid, but the shade is still
                // closed below.
                if (!arg.Cancelled)
                {
                    if (arg.Error != null)
                    {
                        PromptService.ShowExceptionMessageBox(Resources.Prompt_Warn, arg.Error.Message, MessageBoxButton.OK, MessageImage.Warn);
                        LoggingService.Warn(arg.Error.StackTrace);
                    }
                    else if (_recordService.RecordGroupInfos.Count == _recordValideList.Count)
                    {
                        FillGridContent(_recordService.RecordGroupInfos);
                    }
                    else
                    {
                        PromptService.ShowExceptionMessageBox(Resources.Prompt_Warn, Resources.Prompt_DataCountError, MessageBoxButton.OK, MessageImage.Warn);
                    }
                }
                ShowShade(false);
            }));
        }

        private void OnExportRecordProgressChanged(object sender, RecordGroupProgressChangedEventArgs arg)
        {
            // Updates the shade text with the group number and the service's message for each
            // export step.
            ThreadTransform.Invoke(_view, new Action(() => PromptService.SetShadeMsg(_dataName + arg.GroupNum + ": " + arg.Description)));
        }

        private void OnExportRecordCompleted(object sender, AsyncCompletedEventArgs arg)
        {
            ThreadTransform.BeginInvoke(_view, new Action(() =>
            {
                ShowShade(false);
                var connected = OnlineConfigService.GetConnectedDeviceByUri(_tabUri);
                string deviceType = connected != null ? connected.OnlineDevice.ModelInfo.Model : "";
                // An error is reported only for a non-cancelled export, and it returns before the
                // save path is remembered.
                if (!arg.Cancelled && arg.Error != null)
                {
                    PromptService.ShowExceptionMessageBox(Resources.Prompt_Warn, arg.Error.Message, MessageBoxButton.OK, MessageImage.Warn);
                    LoggingService.Warn(arg.Error.StackTrace);
                    LogMangerService.WriteOperateLog(string.Format(Resources.Log_Failed, Resources.Export, deviceType, _dataName, arg.Error.Message));
                    return;
                }
                // After success or cancellation, the chosen folder becomes the default for the
                // next dialog.
                AppConfig.DefaultReportDirectory = _savePath;
                LogMangerService.WriteOperateLog(string.Format(arg.Cancelled ? Resources.Log_Cancel : Resources.Log_Success, Resources.Export, deviceType, _dataName));
            }));
        }

        /// <summary>
        /// 1-based numbers of the checked rows, in grid order.
        /// </summary>
        private List<int> GetSelectRecord()
        {
            var recordGroupNum = new List<int>();
            for (int i = 0; i < AllSelectViewModel.RowCollection.Count; i++)
            {
                if (AllSelectViewModel.RowCollection[i].IsSelect)
                {
                    recordGroupNum.Add(i + 1);
                }
            }
            return recordGroupNum;
        }

        private bool CheckIndexRangeValid()
        {
            if (!_isExportToIndex)
            {
                // Whole-group export needs no range check.
                return true;
            }
            var groupNums = GetSelectRecord();
            // A start past the end, or no checked row, is invalid.
            if (_startIndex > _endIndex || groupNums.Count <= 0)
            {
                return false;
            }
            // Bounds are checked only when every checked row has group info. Example: groups
            // spanning 1~50 and 1~30 with range 10~40 fail on the second group. If the largest
            // checked row is beyond RecordGroupInfos, the range passes unchecked.
            if (groupNums.Max() - 1 < _recordService.RecordGroupInfos.Count)
            {
                foreach (var num in groupNums)
                {
                    var info = _recordService.RecordGroupInfos[num - 1];
                    if (_startIndex < info.StartIndex || _endIndex > info.EndIndex)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// True when no target file exists or the user agrees to overwrite.
        /// </summary>
        private bool JudgeHasRepeatedFile(List<int> groupNums)
        {
            var files = new List<string>();
            if (_saveFileType == "Excel")
            {
                // Excel export writes one workbook for all checked groups.
                files.Add(Path.Combine(_savePath, _saveFileName + ".xlsx"));
            }
            else
            {
                foreach (int num in groupNums)
                {
                    // Wave export writes a .cfg and a .dat per group, named from the tag and the
                    // 1-based row number, e.g. REC2.cfg and REC2.dat for tag REC, row 2.
                    files.Add(Path.Combine(_savePath, string.Format("{0}{1}.cfg", _groupName, num)));
                    files.Add(Path.Combine(_savePath, string.Format("{0}{1}.dat", _groupName, num)));
                }
            }
            // All existing targets are joined into one prompt, so the user confirms overwriting
            // once for the whole export.
            string existFiles = string.Join("、", files.Where(File.Exists));
            return string.IsNullOrEmpty(existFiles) ||
                PromptService.ShowMessageBox(Resources.Prompt_Info, string.Format(Resources.Prompt_FileExit, existFiles), MessageBoxButton.YesNo, MessageImage.Information) == true;
        }

        #endregion

        #region Override

        protected override void Confirm(object o)
        {
            var groupNums = GetSelectRecord();
            // The overwrite prompt is evaluated last, so it appears only when the range and
            // selection already pass.
            if (!CheckIndexRangeValid() || groupNums.Count == 0 || !JudgeHasRepeatedFile(groupNums))
            {
                return;
            }
            var cancelSource = new CancellationTokenSource();
            string sheetFile = Path.Combine(_savePath, _saveFileName + ".xlsx");
            if (_isExportToIndex)
            {
                // Every checked group gets the same start and end index, and group numbers are
                // passed as the 1-based row numbers.
                var groupSegments = groupNums.Select(num => new ExportGroupSegment { GroupNum = num, StartIndex = _startIndex, EndIndex = _endIndex }).ToList();
                if (_saveFileType == "Excel")
                {
                    _recordService.ExportSegmentOfRecordToSheetFile(sheetFile, groupSegments, cancelSource.Token, false);
                }
                else
                {
                    _recordService.ExportSegmentOfRecordToWaveFile(_savePath, groupSegments, cancelSource.Token);
                }
            }
            else if (_saveFileType == "Excel")
            {
                _recordService.ExportRecordToSheetFile(sheetFile, groupNums, cancelSource.Token);
            }
            else
            {
                _recordService.ExportRecordToWaveFile(_savePath, groupNums, cancelSource.Token);
            }
            // The shade carries the cancellation source, and OnExportRecordCompleted closes it.
            ShowShade(true, Resources.ExportRecord, cancelSource);
        }

        protected override void Cancel(object o)
        {
            _view.DialogResult = false;
            _view.Close();
        }

        protected override bool CanConfirmExcute(object o)
        {
            // Raised on every availability query so the range warning refreshes as the selection
            // or indices change.
            Notify("RangeValid");
            // A file name is required even for Comtrade, where the field is hidden; it defaults to
            // the recorder's tag.
            return !string.IsNullOrEmpty(_saveFileName) && AllSelectViewModel.SelectedRowCount > 0 && !RangeValid;
        }

        #endregion
    }
}
