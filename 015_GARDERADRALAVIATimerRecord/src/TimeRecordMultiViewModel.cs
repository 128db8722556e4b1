/*
 * Backs a dialog that reads and exports interval record groups from a connected device, with one
 * tab per requested data type. The constructor builds a record service, a selectable grid model
 * and a default Excel file name for each data type, all kept in parallel lists addressed by
 * SelectIndex. Only the active tab's service has the four handlers attached, and switching tabs
 * moves them to the new tab's service. Refresh asks the service for group basic info, progress
 * events record each group's success in _recordValideList, and the completion event fills the grid
 * from both. Confirm validates the selection and index range, asks before overwriting files,
 * starts an export and shows a cancellable shade that the export-completed handler removes.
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
    public class TimerRecordMultiViewModel : DialogBaseViewModel
    {
        #region 成员变量
        private readonly TimerRecordMultiView _view;
        private string _savePath;
        /// <summary>
        /// Service of the active tab and the only one whose events are subscribed; it is always
        /// taken from _recordServices.
        /// </summary>
        private IntervalRecordService _recordService;
        /// <summary>
        /// One service per data type, in the same order as Records, SelectViewModels and
        /// _saveFileNames, so SelectIndex addresses all four lists.
        /// </summary>
        private List<IntervalRecordService> _recordServices;
        private readonly string _dataName;
        /// <summary>
        /// Read result of each group from the last refresh, appended by progress events in arrival
        /// order; true means the service reported no failure description for that group.
        /// </summary>
        private List<bool> _recordValideList;
        /// <summary>
        /// Device URI used here only to look up the model name for operation log entries.
        /// </summary>
        private Uri _tabUri;

        /// <summary>
        /// When enabled, every selected group is exported from _startIndex to _endIndex instead of
        /// in full.
        /// </summary>
        private bool _isExportToIndex;
        private int _startIndex;
        private int _endIndex;
        private string _saveFileType;
        private List<string> _saveFileNames;//只提供Excel格式的文件名称，Comtrade格式处理不变。

        private DelegateCommand _refreshCmd;
        private DelegateCommand _selectCmd;
        #endregion

        /// <summary>
        /// 录波记录配置查看页面
        /// </summary>
        /// <param name="view"></param>
        /// <param name="datatype"></param>
        /// <param name="dataName"></param>
        /// <param name="devUri"></param>
        public TimerRecordMultiViewModel(TimerRecordMultiView view, List<string> datatype, string dataName, Uri devUri)
        {
            _view = view;
            _tabUri = devUri;
            _dataName = dataName;
            FileTypeCollection = new ObservableCollection<string>() { "Excel", "Comtrade" };
            // Must run before InitSavePath, which seeds the file names from the Records filled
            // here; datatype needs at least one entry because index 0 is read afterwards.
            InitSelectViewsAndRecordReaders(datatype, devUri);

            _isExportToIndex = false;
            _startIndex = 1;
            _endIndex = 10;
            // Excel is the default format, which matches IsSaveFileNameVisible being set to true
            // in InitSavePath.
            _saveFileType = FileTypeCollection[0];
            InitSavePath();

            _refreshCmd = new DelegateCommand(Refresh);
            _selectCmd = new DelegateCommand(Select);
            SelectedChanged = new DelegateCommand(OnSelectionChanged);
            _recordValideList = new List<bool>();
        }

        private void InitSelectViewsAndRecordReaders(List<string> datatype, Uri devUri)
        {
            // Looked up once, so every data type is read from this same online device.
            ConnectedDevice device = OnlineConfigService.GetConnectedDeviceByUri(devUri);
            Records = new ObservableCollection<string>();
            SelectViewModels = new ObservableCollection<AllSelectViewModel>();
            _recordServices = new List<IntervalRecordService>();
            for (int i = 0; i < datatype.Count; i++)
            {
                var onlineDevice = device.OnlineDevice;
                var uri = onlineDevice.Uri;
                // The shared device's Uri is changed to a data-type-specific one only long enough
                // to hand it to the new service, and it is restored at the end of the loop.
                onlineDevice.Uri = onlineDevice.Uri.CreateUriBasedSelf(datatype[i]);
                var packageId = onlineDevice.ModelInfo.SupportPackageId;
                var packageService = BusinessInstanceCreator.Instance<IDeviceSupportPackageBusiness>();
                var basicInfo = packageService.QueryRecordBasicInfo(packageId, datatype[i]);
                // The returned Tag becomes both the tab title and, through InitSavePath, the
                // default Excel file name.
                Records.Add(basicInfo.Tag);
                AllSelectViewModel selectViewModel = new AllSelectViewModel()
                {
                    IsAllSelectedEnable = true,
                };
                SelectViewModels.Add(selectViewModel);
                IntervalRecordService recordService = new IntervalRecordService(onlineDevice.Uri, datatype[i], basicInfo.Tag);
                _recordServices.Add(recordService);
                //还原Uri，方便比较 -2020-07-27
                onlineDevice.Uri = uri;

            }
            // Starts on the first tab and attaches the handlers to its service; OnSelectionChanged
            // moves them later.
            SelectIndex = 0;
            CurrentSelectViewModel = SelectViewModels[0];
            _recordService = _recordServices[0];
            _recordService.ObtainGroupBasicInfoProgressChanged += OnObtainGroupBasicInfoProgressChanged;
            _recordService.ObtainGroupBasicInfoCompleted += OnObtainGroupBasicInfoCompleted;
            _recordService.ExportRecordProgressChanged += OnExportRecordProgressChanged;
            _recordService.ExportRecordCompleted += OnExportRecordCompleted;
        }

        #region UI Fields

        public ObservableCollection<string> Records { get; set; }
        public int SelectIndex { get; set; }
        public ObservableCollection<AllSelectViewModel> SelectViewModels { get; set; }
        public AllSelectViewModel CurrentSelectViewModel
        {
            get
            {
                // Computed from SelectIndex, so bound views only see a change when
                // OnSelectionChanged raises a notification.
                return SelectViewModels[SelectIndex];
            }
            set
            {
                SelectViewModels[SelectIndex] = value;
            }
        }

        /// <summary>
        /// These three setters notify only on a real change; CanConfirmExcute then re-evaluates the
        /// range from the new values.
        /// </summary>
        public bool IsExportToIndex
        {
            get
            {
                return _isExportToIndex;
            }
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
            get
            {
                return _startIndex;
            }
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
            get
            {
                return _endIndex;
            }
            set
            {
                if (_endIndex != value)
                {
                    _endIndex = value;
                    Notify("EndIndex");
                }
            }
        }

        public bool RangeValid
        {
            get
            {
                // True when CheckIndexRangeValid fails, that is, when the requested start and end
                // indices are not acceptable.
                return !CheckIndexRangeValid();
            }
        }

        public ObservableCollection<string> FileTypeCollection { get; set; }

        public string SaveFileType
        {
            get
            {
                return _saveFileType;
            }
            set
            {
                if (_saveFileType != value)
                {
                    _saveFileType = value;
                    Notify("SaveFileType");
                    // The file name box is shown only for Excel, because Comtrade names are built
                    // from the data name and the group number.
                    IsSaveFileNameVisible = _saveFileType == "Excel";
                    Notify("IsSaveFileNameVisible");
                }
            }
        }

        public bool IsSaveFileNameVisible { get; private set; }

        public string SaveFileName
        {
            get
            {
                // Stored per tab: reads and writes the entry at the current SelectIndex.
                return _saveFileNames[SelectIndex];
            }
            set
            {
                if (_saveFileNames[SelectIndex] != value)
                {
                    _saveFileNames[SelectIndex] = value;
                    Notify("SaveFileName");
                }
            }
        }

        public string SavePath
        {
            get
            {
                return _savePath;
            }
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
            get
            {
                return _refreshCmd;
            }
        }

        public ICommand SelectCmd
        {
            get
            {
                return _selectCmd;
            }
        }

        public ICommand SelectedChanged { get; private set; }
        #endregion

        #region Methods

        /// <summary>
        /// 刷新操作
        /// </summary>
        /// <param name="o"></param>
        private void Refresh(object o)
        {
            // Progress events append fresh results, so old entries are removed first; otherwise
            // the completion handler's count comparison would include stale entries.
            _recordValideList.Clear();
            // An empty grid means nothing has been read yet, so all groups are requested;
            // otherwise only the selected rows are read again.
            if (CurrentSelectViewModel.RowCollection.Count < 1)
            {
                _recordService.ObtainGroupBasicInfo();
                ShowShade(true, string.Format(Resources.Prompt_Reading, _dataName));
            }
            else
            {
                var groupNums = GetSelectRecord();
                // Row numbers are one-based and the service is given zero-based ones, e.g.
                // selected rows 1 and 3 become 0 and 2. With no row selected, nothing is requested
                // and no shade appears.
                groupNums = groupNums.Select(p => p -= 1).ToList();
                if (groupNums.Count > 0)
                {
                    _recordService.ObtainGroupBasicInfo(groupNums);
                    ShowShade(true, string.Format(Resources.Prompt_Reading, _dataName));
                }
            }         
        }
        private void Select(object o)
        {
            // The folder dialog opens at the parent folder of the current save path.
            string defaultSelectedPath = System.IO.Path.GetDirectoryName(_savePath);
            FolderBrowserDialog folderDialog = new FolderBrowserDialog
            {
                Description = Resources.Generate_ExcelTitle,
                SelectedPath = defaultSelectedPath
            };
            if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SavePath = folderDialog.SelectedPath;
            }
        }
        private void OnSelectionChanged(object obj)
        {
            int index = SelectIndex;
            // Detaches the four handlers from the old service before attaching them to the new
            // one, so events from inactive tabs never reach this view model and no handler is
            // attached twice.
            _recordService.ObtainGroupBasicInfoProgressChanged -= OnObtainGroupBasicInfoProgressChanged;
            _recordService.ObtainGroupBasicInfoCompleted -= OnObtainGroupBasicInfoCompleted;
            _recordService.ExportRecordProgressChanged -= OnExportRecordProgressChanged;
            _recordService.ExportRecordCompleted -= OnExportRecordCompleted;
            _recordService = _recordServices[index];
            _recordService.ObtainGroupBasicInfoProgressChanged += OnObtainGroupBasicInfoProgressChanged;
            _recordService.ObtainGroupBasicInfoCompleted += OnObtainGroupBasicInfoCompleted;
            _recordService.ExportRecordProgressChanged += OnExportRecordProgressChanged;
            _recordService.ExportRecordCompleted += OnExportRecordCompleted;
            // Both properties derive from SelectIndex and have no notification of their own when
            // it changes.
            Notify("CurrentSelectViewModel");
            Notify("SaveFileName");
        }
        private void CreateColumns()
        {
            var columnWidths = new List<DatagridHeader>()
            {
                new DatagridHeader(){HeaderDesc=Resources.Record_Index,ColumnWidth=72},
                new DatagridHeader(){HeaderDesc=Resources.Record_Count,ColumnWidth=68},
                new DatagridHeader(){HeaderDesc=Resources.Record_Interval,ColumnWidth=68},
                new DatagridHeader(){HeaderDesc=Resources.Record_Time,ColumnWidth=255},
                new DatagridHeader(){HeaderDesc=Resources.Record_IndexRange,ColumnWidth=100}
            };
            CurrentSelectViewModel.CreateColumn(columnWidths);
        }
        private void InitSavePath()
        {
            _savePath = AppConfig.DefaultReportDirectory;
            // One default file name per tab, seeded from the record tags in tab order.
            _saveFileNames = new List<string>();
            _saveFileNames.AddRange(Records);
            IsSaveFileNameVisible = true;
        }

        /// <summary>
        /// 填充页面内容
        /// </summary>
        /// <param name="recordInfo"></param>
        private void FillGridContent(List<IntervalRecordGroupInfo> recordInfo)
        {
            // Rebuilds the active tab's rows; row i pairs recordInfo[i] with _recordValideList[i],
            // so both lists must be in the same order and the validity list must have at least as
            // many entries.
            CurrentSelectViewModel.RowCollection.Clear();
            for (int i = 0; i < recordInfo.Count; i++)
            {
                var model = new AllSelectRowViewModel(null)
                {
                    ClickCmd = CurrentSelectViewModel.SelectedSingleCmd,
                    IsSelectEnable = true,
                    IsSelect = _recordValideList[i]
                };
                model.CellCollection.Add(new TextBlockBaseViewModel
                (                    
                    _dataName + " " + (i + 1).ToString(), null
                ));
                // A failed read shows -- in every data cell of its row.
                string recordCount = _recordValideList[i] ? recordInfo[i].RecordTotalCount.ToString() : "--";
                model.CellCollection.Add(new TextBlockBaseViewModel
                (
                   recordCount, null
                ));
                string recordInterval = _recordValideList[i] ? recordInfo[i].IntervalTime.ToString() + recordInfo[i].IntervalTimeUnit : "--";
                model.CellCollection.Add(new TextBlockBaseViewModel
                (
                    recordInterval, null
                ));
                string recordTime;
                // The time and index ranges also need at least one record: a valid group with a
                // count of 0 shows 0 and its interval, but -- in these two cells.
                if(recordInfo[i].RecordTotalCount != 0 && _recordValideList[i])
                {
                    var startTime = recordInfo[i].StartTime.ToString(EasyConfig.Properties.Resources.Format_DateTime);
                    var endTime = recordInfo[i].EndTime.ToString(EasyConfig.Properties.Resources.Format_DateTime);
                    recordTime = startTime + "~" + endTime;
                }             
                else
                {
                    recordTime = "--";
                }
                model.CellCollection.Add(new TextBlockBaseViewModel
                (
                    recordTime, null
                ));
                string recordIndex;
                if (recordInfo[i].RecordTotalCount != 0 && _recordValideList[i])
                {
                    var startIndex = recordInfo[i].StartIndex.ToString();
                    var endIndex = recordInfo[i].EndIndex.ToString();
                    recordIndex = startIndex + "~" + endIndex;
                }
                else
                {
                    recordIndex = "--";
                }
                model.CellCollection.Add(new TextBlockBaseViewModel
                (
                    recordIndex, null
                ));
                CurrentSelectViewModel.RowCollection.Add(model);
            }
            CurrentSelectViewModel.ResetAllSelectState();
            // The first group's frequency decides which export formats are offered.
            if (recordInfo.Count > 0)
            {
                ChangeFileTypes(recordInfo[0]);
            }
        }
        /// <summary>
        /// 遮盖层
        /// </summary>
        /// <param name="isShow"></param>
        private void ShowShade(bool isShow, string msg = "", CancellationTokenSource source = null)
        {
            // Showing and hiding both go through ThreadTransform.BeginInvoke on the view; the
            // optional token source is passed on to the shade.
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
            // Runs on the main window; the device model is looked up on every event and stays
            // empty if the tab's device is no longer connected.
            ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, new Action(() =>
            {
                var connected = OnlineConfigService.GetConnectedDeviceByUri(_tabUri);
                OnlineDevice info = connected != null ? connected.OnlineDevice : null;
                String deviceType = "";
                if (null != info)
                {
                    deviceType = info.ModelInfo.Model;
                }    
                // An empty description counts as success; the service's group number is
                // zero-based, so one is added for the log text.
                if (string.IsNullOrEmpty(arg.Description))
                {
                    _recordValideList.Add(true);
                    LogMangerService.WriteOperateLog(
                    string.Format(Resources.Log_Success, Resources.Read, deviceType, _dataName + " " + (arg.GroupNum + 1) + " " + Resources.BasicInfo, arg.Description)); 
                }
                else
                {
                    _recordValideList.Add(false);
                    LogMangerService.WriteOperateLog(
                    string.Format(Resources.Log_Failed, Resources.Read, deviceType, _dataName + " " + (arg.GroupNum + 1) + " " + Resources.BasicInfo, arg.Description));
                }               
            }));

        }
        private void OnObtainGroupBasicInfoCompleted(object sender, AsyncCompletedEventArgs arg)
        {
            ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, new Action(() =>
            {
                // A cancelled read leaves the grid unchanged but still removes the shade below.
                if (!arg.Cancelled)
                {
                    if (arg.Error == null)
                    {
                        // Each progress event adds one validity entry, so a count mismatch means a
                        // group's result is missing or extra, and the grid is then left unfilled.
                        if (_recordService.RecordGroupInfos.Count == _recordValideList.Count)
                        {
                            FillGridContent(_recordService.RecordGroupInfos);
                        }
                        else
                        {
                            PromptService.ShowExceptionMessageBox(Resources.Prompt_Warn, Resources.Prompt_DataCountError, MessageBoxButton.OK, MessageImage.Warn);
                        }
                    }
                    else
                    {
                        PromptService.ShowExceptionMessageBox(Resources.Prompt_Warn, arg.Error.Message, MessageBoxButton.OK, MessageImage.Warn);
                        LoggingService.Warn(arg.Error.StackTrace);
                    }
                }
                // Runs for success, error and cancellation alike.
                ShowShade(false);
            }));

        }
        private void OnExportRecordProgressChanged(object sender, RecordGroupProgressChangedEventArgs arg)
        {
            ThreadTransform.Invoke(_view, new Action(() =>
            {
                // Here the data name is directly followed by the group number, without the space
                // used in the grid labels.
                PromptService.SetShadeMsg(_dataName + arg.GroupNum + ": " + arg.Description);
            }));
        }
        private void OnExportRecordCompleted(object sender, AsyncCompletedEventArgs arg)
        {
            ThreadTransform.BeginInvoke(_view, new Action(() =>
            {
                ShowShade(false);
                // Any outcome other than an uncancelled error, including a cancellation, stores
                // the current folder as the default for the next dialog.
                if (!arg.Cancelled && arg.Error != null)
                {
                    PromptService.ShowExceptionMessageBox(Resources.Prompt_Warn, arg.Error.Message, MessageBoxButton.OK, MessageImage.Warn);
                    LoggingService.Warn(arg.Error.StackTrace);
                }
                else
                {
                    //记忆当前的保存目录
                    AppConfig.DefaultReportDirectory = _savePath;
                }
                WriteOperateLog(arg, Resources.Export);
            }));

        }

        /// <summary>
        /// Returns the one-based numbers of the selected rows in grid order, e.g. rows 0 and 2
        /// selected give [1, 3]; the list is empty when nothing is selected.
        /// </summary>
        private List<int> GetSelectRecord()
        {
            List<int> recordGroupNum = new List<int>();
            for (int i = 0; i < CurrentSelectViewModel.RowCollection.Count; i++)
            {
                if (CurrentSelectViewModel.RowCollection[i].IsSelect)
                {
                    recordGroupNum.Add(i + 1);
                }
            }
            return recordGroupNum;
        }
        private void WriteOperateLog(AsyncCompletedEventArgs arg, string operateType)
        {
            var connected = OnlineConfigService.GetConnectedDeviceByUri(_tabUri);
            OnlineDevice info = connected != null ? connected.OnlineDevice : null;
            String deviceType = "";
            if(null != info)
            {
                deviceType = info.ModelInfo.Model;
            }
            // An error takes priority over cancellation when the log template is chosen.
            if (arg.Error != null)
            {
                LogMangerService.WriteOperateLog(
                    string.Format(Resources.Log_Failed, operateType, deviceType, _dataName, arg.Error.Message));
            }
            else if (arg.Cancelled)
            {
                LogMangerService.WriteOperateLog(
                    string.Format(Resources.Log_Cancel, operateType, deviceType, _dataName));
            }
            else
            {
                LogMangerService.WriteOperateLog(
                    string.Format(Resources.Log_Success, operateType, deviceType, _dataName));
            }
        }

        /// <summary>
        /// Returns true when the export may go ahead: either no target file exists, or the user
        /// answered Yes to overwriting them.
        /// </summary>
        private bool JudgeHasRepeatedFile()
        {
            List<int> groupNums = GetSelectRecord();
            string existfiles = "";
            // Excel export writes one workbook named after the current tab, so only that file name
            // is checked and shown to the user.
            if (_saveFileType.ToLowerInvariant().Contains("excel"))
            {
                string saveFileName = _saveFileNames[SelectIndex] + ".xlsx";
                string savePathName = Path.Combine(_savePath, saveFileName);
                if (File.Exists(savePathName))
                {
                    existfiles = saveFileName;
                }
            }
            else
            {
                // For Comtrade, a .cfg and a .dat are checked per selected group, named as the
                // data name plus the one-based group number; every existing one is listed by full
                // path, separated by 、.
                foreach (int num in groupNums)
                {
                    string saveFileName = string.Format("{0}{1}", _dataName, num) + ".cfg";
                    string saveDataName = string.Format("{0}{1}", _dataName, num) + ".dat";
                    string savePathName = Path.Combine(_savePath, saveFileName);
                    string savePathDataName = Path.Combine(_savePath, saveDataName);
                    if (File.Exists(savePathName))
                    {
                        if (string.IsNullOrEmpty(existfiles))
                        {
                            existfiles = savePathName;
                        }
                        else
                        {
                            existfiles += "、" + savePathName;
                        }
                    }
                    if (File.Exists(savePathDataName))
                    {
                        if (string.IsNullOrEmpty(existfiles))
                        {
                            existfiles = savePathDataName;
                        }
                        else
                        {
                            existfiles += "、" + savePathDataName;
                        }
                    }
                }
            }

            if (string.IsNullOrEmpty(existfiles))
            {
                return true;
            }
            else
            {
                bool? dialog = PromptService.ShowMessageBox(Resources.Prompt_Info, string.Format(Resources.Prompt_FileExit, existfiles), MessageBoxButton.YesNo, MessageImage.Information);
                // Closing the box without an answer gives null and counts as No.
                if (dialog == true)
                {
                    return true;
                }
                return false;
            }
        }

        private void ChangeFileTypes(IntervalRecordGroupInfo record)
        {
            // A negative Frequency limits the choice to Excel; otherwise both formats are offered.
            // The list is rebuilt only when its size has to change, and each rebuild resets the
            // choice to Excel.
            if (record.Frequency < 0)
            {
                if (FileTypeCollection.Count > 1)
                {
                    FileTypeCollection.Clear();
                    FileTypeCollection.Add("Excel");
                    SaveFileType = FileTypeCollection[0];
                }
            }
            else
            {
                if (FileTypeCollection.Count <= 1)
                {
                    FileTypeCollection.Clear();
                    FileTypeCollection.Add("Excel");
                    FileTypeCollection.Add("Comtrade");
                    SaveFileType = FileTypeCollection[0];
                }
            }
        }

        private bool CheckIndexRangeValid()
        {
            // Returns true when index-range export is off; otherwise start must not exceed end, at
            // least one row must be selected, and each selected group's StartIndex..EndIndex must
            // cover the requested range.
            if (_isExportToIndex)
            {
                if (string.IsNullOrEmpty(_startIndex.ToString()) || string.IsNullOrEmpty(_endIndex.ToString()))
                {
                    return false;
                }
                if (_startIndex > _endIndex)
                {
                    return false;
                }
                var groupNums = GetSelectRecord();
                if (groupNums.Count <= 0)
                {
                    return false;
                }
                // If a selected row lies beyond the loaded group info, the per-group range check
                // is skipped and the range is accepted.
                if (groupNums.Max() - 1 < _recordService.RecordGroupInfos.Count)
                {
                    for (int i = 0; i < groupNums.Count; i++)
                    {
                        var j = groupNums[i] - 1;
                        // Example: start 1 and end 10 against a group holding 5~20 fails because 1
                        // < 5, while start 6 and end 12 passes.
                        if (_startIndex < _recordService.RecordGroupInfos[j].StartIndex || _endIndex > _recordService.RecordGroupInfos[j].EndIndex)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        #endregion

        #region Override
        protected override void Confirm(object o)
        {
            // The same check that CanConfirmExcute uses is repeated here before anything is
            // exported.
            if (!CheckIndexRangeValid())
            {
                return;
            }
            var groupNums = GetSelectRecord();
            if (groupNums.Count > 0)
            {
                // The token goes both to the export and to the shade, so the shade can cancel the
                // running export.
                CancellationTokenSource cancelSource = new CancellationTokenSource();
                //检查文件重名
                if (!JudgeHasRepeatedFile())
                {
                    return;
                }
                if (_isExportToIndex)
                {
                    var groupSegments = new List<ExportGroupSegment>();
                    // Every selected group gets the same start and end index; group numbers stay
                    // one-based here, unlike in Refresh.
                    foreach (var num in groupNums)
                    {
                        ExportGroupSegment segment = new ExportGroupSegment();
                        segment.GroupNum = num;
                        segment.StartIndex = _startIndex;
                        segment.EndIndex = _endIndex;
                        groupSegments.Add(segment);
                    }
                    if (_saveFileType.ToLowerInvariant().Contains("excel"))
                    {
                        // All selected groups go into a single .xlsx file in the save folder,
                        // named after the current tab.
                        string fileFullPath = Path.Combine(_savePath, String.Format("{0}.{1}", _saveFileNames[SelectIndex], "xlsx"));
                        _recordService.ExportSegmentOfRecordToSheetFile(fileFullPath, groupSegments, cancelSource.Token, false);
                    }
                    else
                    {
                        // Comtrade output is given only the folder; JudgeHasRepeatedFile has
                        // already checked the per-group names there.
                        _recordService.ExportSegmentOfRecordToWaveFile(_savePath, groupSegments, cancelSource.Token);
                    }
                }
                else
                {
                    if (_saveFileType.ToLowerInvariant().Contains("excel"))
                    {
                        string fileFullPath = Path.Combine(_savePath, String.Format("{0}.{1}", _saveFileNames[SelectIndex],  "xlsx"));
                        _recordService.ExportRecordToSheetFile(fileFullPath, groupNums, cancelSource.Token);
                    }
                    else
                    {       
                        _recordService.ExportRecordToWaveFile(_savePath, groupNums, cancelSource.Token);
                    }
                }
                // The shade is raised after the export call, and OnExportRecordCompleted removes
                // it.
                ShowShade(true, Resources.ExportRecord, cancelSource);
            }
        }

        protected override void Cancel(object o)
        {
            // Closes the dialog with a false result and without exporting.
            _view.DialogResult = false;
            _view.Close();
        }

        protected override bool CanConfirmExcute(object o)
        {
            // Raised on every query so that the bound RangeValid refreshes whenever the inputs
            // change.
            Notify("RangeValid");
            // An empty file name for the current tab disables confirming, whichever format is
            // chosen.
            if (string.IsNullOrEmpty(_saveFileNames[SelectIndex]))
                return false;
            // Confirming also needs at least one selected row and a passing range check, which is
            // RangeValid being false.
            return CurrentSelectViewModel.SelectedRowCount > 0 && !RangeValid;
        }
        #endregion
    }
}
