/*
 * View model for the multi-tab wave record dialog. It builds one selection grid and one wave file
 * service for each record type, and only the service of the selected tab has its events wired to
 * this model. Refresh and Confirm start asynchronous reading or exporting on that service. Each
 * shows a shade whose visibility also blocks closing the window, and keeps the returned handle so
 * CancelOperate can stop the work. Completion and progress events arrive off the UI thread and are
 * marshalled to the window. They refill the grid, update the shade text or write the operation
 * log.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.WaveRecord.Properties;
using GARDERA.ZENRIREX.Framework;
using GARDERA.ZENRIREX.Framework.Presentation;
using ThreadTransform = GARDERA.DRALAVIA.EasyConfig.ThreadTransform;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.WaveRecord
{
    public class WaveRecordMultiViewModel : DialogBaseViewModel
    {
        #region 成员变量

        /// <summary>
        /// Window used as dispatcher target; its Shadow element marks an operation in progress.
        /// </summary>
        private readonly WaveRecordMutiView _view;

        private string _savePath;
        private WaveFileServiceBase _recordService;

        private readonly string _dataName;
        private Uri _tabUri;
        /// <summary>
        /// Handle of the last started read or export, used by CancelOperate; null until one starts.
        /// </summary>
        private ICancel _cancel;

        /// <summary>
        /// One service for each record type, in the same order as Records and SelectViewModels;
        /// SelectIndex indexes all three.
        /// </summary>
        private List<WaveFileServiceBase> _waveFileServices;

        private DelegateCommand _refreshCmd;
        private DelegateCommand _selectCmd;

        #endregion

        #region Init

        public WaveRecordMultiViewModel(WaveRecordMutiView view, List<string> datatype, string dataName, Uri devUri)
        {
            _view = view;
            _tabUri = devUri;
            _dataName = dataName;
            _cancel = null;

            InitSelectViewsAndRecordReaders(datatype, devUri);
            InitSavePath();


            _refreshCmd = new DelegateCommand(Refresh);
            _selectCmd = new DelegateCommand(Select);
            SelectedChanged = new DelegateCommand(OnSelectionChanged);
        }

        private void InitSelectViewsAndRecordReaders(List<string> datatype, Uri devUri)
        {
            var device = OnlineConfigService.GetConnectedDeviceByUri(devUri);

            Records = new ObservableCollection<string>();
            SelectViewModels = new ObservableCollection<AllSelectViewModel>();
            _waveFileServices = new List<WaveFileServiceBase>();

            for (int index = 0; index < datatype.Count; index++)
            {
                // The shared device's Uri is switched to the child Uri for this record type while
                // the service is built. The reader factory later derives the record view ID from
                // that Uri. The saved Uri is restored at the end of each pass.
                var onlineDevice = device.OnlineDevice;
                var save = onlineDevice.Uri;
                onlineDevice.Uri = onlineDevice.Uri.CreateUriBasedSelf(datatype[index]);
                var packageId = onlineDevice.ModelInfo.SupportPackageId;
                var service = BusinessInstanceCreator.Instance<ISupportPackageWave>();
                var waveFileModbusInfo = service.QueryWaveFileModbusInfo(packageId, datatype[index]);

                Records.Add(waveFileModbusInfo.RecordName);
                AllSelectViewModel viewModel = new AllSelectViewModel() { IsAllSelectedEnable = true };
                SelectViewModels.Add(viewModel);

                WaveFileServiceBase service1 =  WaveFileServiceBuilder.Build(onlineDevice);

                _waveFileServices.Add(service1);

                onlineDevice.Uri = save;
            }
            // Starts on the first tab. An empty datatype list makes SelectViewModels[0] throw
            // ArgumentOutOfRangeException.
            SelectIndex = 0;
            CurrentSelectViewModel = SelectViewModels[0];
            _recordService = _waveFileServices[0];
            _recordService.WaveFilesUpdated += OnObtainGroupBasicInfoCompleted;
            _recordService.ExportingProgressChanged += OnExportRecordProgressChanged;
            _recordService.ExportCompleted += OnExportRecordCompleted;
        }

        #endregion

        #region Public Properties

        public ObservableCollection<string> Records { get; set; }

        public int SelectIndex { get; set; }

        public ObservableCollection<AllSelectViewModel> SelectViewModels { get; set; }

        /// <summary>
        /// Reads and replaces the grid model at SelectIndex, so it always refers to the selected
        /// tab.
        /// </summary>
        public AllSelectViewModel CurrentSelectViewModel
        {
            get
            {
                return SelectViewModels[SelectIndex];
            }
            set
            {
                SelectViewModels[SelectIndex] = value;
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

        public ICommand SelectedChanged { get; private set; }
        #endregion

        #region privateMethod

        private void Refresh(object o)
        {
            // The returned handle is stored before the shade appears, so the shade's cancel
            // callback can reach this read.
            _cancel = _recordService.BeginObtainWaveInfo();
            ShowShade(true, string.Format(Resources.Prompt_Reading, _dataName));
        }

        private void Select(object o)
        {
            // The folder dialog opens at the parent directory of the current save path, not at the
            // path itself.
            string saveDir = Path.GetDirectoryName(_savePath);
            FolderBrowserDialog fbd = new FolderBrowserDialog
            {
                Description = Resources.Generate_ExcelTitle,
                SelectedPath = saveDir
            };

            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SavePath = fbd.SelectedPath;
            }
        }

        private void OnSelectionChanged(object obj)
        {
            int currentId = SelectIndex;
            // Handlers are detached from the old service before being attached to the new one.
            // Otherwise a read or export still finishing on an earlier tab would refill or log
            // against the grid now shown, and events would be handled twice.
            _recordService.WaveFilesUpdated -= OnObtainGroupBasicInfoCompleted;
            _recordService.ExportingProgressChanged -= OnExportRecordProgressChanged;
            _recordService.ExportCompleted -= OnExportRecordCompleted;
            _recordService = _waveFileServices[currentId];
            _recordService.WaveFilesUpdated += OnObtainGroupBasicInfoCompleted;
            _recordService.ExportingProgressChanged += OnExportRecordProgressChanged;
            _recordService.ExportCompleted += OnExportRecordCompleted;

            Notify("CurrentSelectViewModel");
        }

        private void CreateColumns(AllSelectViewModel viewModel)
        {
            List<DatagridHeader> headers = new List<DatagridHeader>()
            {
                new DatagridHeader() {HeaderDesc = Resources.Record_Index, ColumnWidth = 70},
                new DatagridHeader() {HeaderDesc = Resources.Record_Time, ColumnWidth = 160},
                new DatagridHeader() {HeaderDesc = Resources.Record_Description, ColumnWidth = 100}
            };
            viewModel.CreateColumn(headers);
        }


        private void InitSavePath()
        {
            _savePath = AppConfig.DefaultReportDirectory;
        }


        /// <summary>
        /// Rebuilds the selected tab's rows, one for each WaveFile in list order; GetSelectRecord
        /// and JudgeHasRepeatedFile rely on that order. Invalid entries get a row that cannot be
        /// selected and shows the invalid-data text instead of the time and remark. Reassigning the
        /// element and notifying makes the view pick up the refreshed grid.
        /// </summary>
        private void FillGridContent(IList<WaveFile> recordInfo)
        {
            /* 填充整行数据 */
            CurrentSelectViewModel.RowCollection.Clear();

            for (int index = 0; index < recordInfo.Count; index++)
            {
                AllSelectRowViewModel recordViewModel = new AllSelectRowViewModel(null) { ClickCmd = CurrentSelectViewModel.SelectedSingleCmd, IsSelectEnable = recordInfo[index].IsValid, IsSelect = recordInfo[index].IsValid };
                recordViewModel.CellCollection.Add(new TextBlockBaseViewModel((index + 1).ToString(), null));
                string triggerTime = recordInfo[index].IsValid ? recordInfo[index].TriggerTime.ToString(Resources.Format_DateTime) : Resources.InvalidData;
                recordViewModel.CellCollection.Add(new TextBlockBaseViewModel(triggerTime, null));
                string description = recordInfo[index].IsValid ? recordInfo[index].Remark : Resources.InvalidData;
                recordViewModel.CellCollection.Add(new TextBlockBaseViewModel(description, null));
                CurrentSelectViewModel.RowCollection.Add(recordViewModel);
            }
            CurrentSelectViewModel.ResetAllSelectState();
            SelectViewModels[SelectIndex] = CurrentSelectViewModel;
            Notify("CurrentSelectViewModel");
        }

        private void ShowShade(bool isShow, string msg = "")
        {
            // Runs on the view's dispatcher. The Shadow element is made visible before the prompt
            // shade and hidden after it closes, and the window's Closing handler tests it.
            ThreadTransform.BeginInvoke(_view, () =>
            {
                if (isShow)
                {
                    _view.Shadow.Visibility = Visibility.Visible; //start
                    PromptService.ShowShade(CancelOperate, _view, msg);
                }
                else
                {
                    PromptService.CloseShadeImmediately();
                    _view.Shadow.Visibility = Visibility.Hidden; //end
                }
            }, true);
        }
        #endregion

        #region NotifyMethod

        private void OnObtainGroupBasicInfoCompleted(object sender, AsyncCompletedEventArgs arg)
        {
            // Runs synchronously on the main window. A cancelled read leaves the grid as it was,
            // and an error keeps the old rows and shows the message. The shade is hidden in every
            // case.
            ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () =>
            {
                if (!arg.Cancelled)
                {
                    if (arg.Error == null)
                    {
                        FillGridContent(_recordService.WaveFiles);
                    }
                    else
                    {
                        PromptService.ShowExceptionMessageBox(Resources.Prompt_Warn, arg.Error.Message, MessageBoxButton.OK, MessageImage.Failed);
                        LoggingService.Warn(arg.Error.StackTrace);
                    }
                }
                ShowShade(false);
            }, true);
        }

        private void OnExportRecordProgressChanged(object sender, ProgressChangedEventArgs arg)
        {
            ThreadTransform.Invoke(_view, () =>
            {
                // UserState carries the file name and a phase. A negative percentage means
                // state[1] holds an error text instead of a phase. Phases other than "reading" and
                // "generating" (compared case-insensitively) and arrays shorter than two elements
                // change nothing.
                var state = (string[])arg.UserState;
                if (state.Length >= 2)
                {
                    if (arg.ProgressPercentage >= 0)
                    {
                        if (state[1].ToLowerInvariant() == "reading")
                        {
                            PromptService.SetShadeMsg(String.Format(Resources.Export_Reading, state[0], arg.ProgressPercentage));
                        }
                        else if (state[1].ToLowerInvariant() == "generating")
                        {
                            PromptService.SetShadeMsg(String.Format(Resources.Export_Exporting, state[0], arg.ProgressPercentage));
                        }
                    }
                    else
                    {
                        PromptService.SetShadeMsg(String.Format(Resources.Export_Error, state[0], state[1]));
                    }
                }
            }, true);
        }

        private void OnExportRecordCompleted(object sender, AsyncCompletedEventArgs arg)
        {
            ThreadTransform.BeginInvoke(_view, () =>
            {
                ShowShade(false);
                // A successful or cancelled export stores the chosen folder as the default report
                // directory for later dialogs. The operation log is written whatever the outcome.
                if (!arg.Cancelled && arg.Error != null)
                {
                    PromptService.ShowExceptionMessageBox(Resources.Prompt_Warn, arg.Error.Message, MessageBoxButton.OK, MessageImage.Failed);
                    LoggingService.Warn(arg.Error.StackTrace);
                }
                else
                {
                    AppConfig.DefaultReportDirectory = _savePath;
                }
                WriteOperateLog(arg, Resources.Export);
            }, true);
        }

        #endregion

        #region publicMethod

        /// <summary>
        /// Returns 1-based row numbers of the checked rows; callers subtract one to index
        /// WaveFiles.
        /// </summary>
        private List<int> GetSelectRecord()
        {
            List<int> selectRecord = new List<int>();
            for (int i = 0; i < CurrentSelectViewModel.RowCollection.Count; i++)
            {
                if (CurrentSelectViewModel.RowCollection[i].IsSelect)
                {
                    selectRecord.Add(i + 1);
                }
            }
            return selectRecord;
        }

        private void WriteOperateLog(AsyncCompletedEventArgs arg, string operateType)
        {
            // The model name is logged only if the device is still connected; otherwise the name
            // is empty.
            var connected = OnlineConfigService.GetConnectedDeviceByUri(_tabUri);
            var device = connected != null ? connected.OnlineDevice : null;
            string showName = "";
            if (device != null)
            {
                showName = device.ModelInfo.Model;
            }

            // Error takes precedence over cancellation, which takes precedence over success.
            if (arg.Error != null)
            {
                LogMangerService.WriteOperateLog(String.Format(Resources.Log_Failed, operateType, showName, _dataName, arg.Error.Message));
            }
            else if (arg.Cancelled)
            {
                LogMangerService.WriteOperateLog(String.Format(Resources.Log_Cancel, operateType, showName, _dataName));
            }
            else
            {
                LogMangerService.WriteOperateLog(String.Format(Resources.Log_Success, operateType, showName, _dataName));
            }
        }

        /// <summary>
        /// Returns true when none of the selected records' .cfg or .dat files already exist in the
        /// save folder. Otherwise it lists the existing names joined by "、" and returns true only
        /// if the user answers Yes; No or a closed box returns false.
        /// </summary>
        private bool JudgeHasRepeatedFile()
        {
            var recordIds = GetSelectRecord();
            string repeatFiles = "";
            foreach (var recordId in recordIds)
            {
                string cfgName = string.Format("{0}{1}", _recordService.WaveFiles[recordId - 1].FileName, ".cfg");
                string datName = string.Format("{0}{1}", _recordService.WaveFiles[recordId - 1].FileName, ".dat");
                string cfgPath = Path.Combine(_savePath, cfgName);
                string datPath = Path.Combine(_savePath, datName);
                if (File.Exists(cfgPath))
                {
                    if (string.IsNullOrEmpty(repeatFiles))
                    {
                        repeatFiles = cfgName;
                    }
                    else
                    {
                        repeatFiles = repeatFiles + "、" + cfgName;
                    }
                }
                if (File.Exists(datPath))
                {
                    if (string.IsNullOrEmpty(repeatFiles))
                    {
                        repeatFiles = datName;
                    }
                    else
                    {
                        repeatFiles = repeatFiles + "、" + datName;
                    }
                }
            }
            if (string.IsNullOrEmpty(repeatFiles))
            {
                return true;
            }

            bool? result = PromptService.ShowMessageBox(Resources.Prompt_Info, string.Format(Resources.Prompt_FileExit, repeatFiles), MessageBoxButton.YesNo, MessageImage.Ask);
            if (result.GetValueOrDefault() && result.HasValue)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Passed to the shade as its cancel callback; does nothing before any read or export has
        /// started.
        /// </summary>
        public void CancelOperate()
        {
            if (_cancel != null)
            {
                _cancel.Cancel();
            }
        }
        #endregion


        protected override void Confirm(object o)
        {
            // With no rows checked nothing happens. Otherwise the 1-based row numbers become
            // 0-based record indexes, and the overwrite check runs before the export starts.
            List<int> selectRecord = GetSelectRecord();
            if (selectRecord.Count > 0)
            {
                List<int> recordIds = new List<int>();
                foreach (var item in selectRecord)
                {
                    recordIds.Add(item - 1);
                }
                if (!JudgeHasRepeatedFile())
                {
                    return;
                }
                _cancel = _recordService.BeginExportWaveFiles(recordIds, _savePath);
                ShowShade(true, Resources.ExportRecord);
            }
        }

        protected override void Cancel(object o)
        {
            // The view's Closing handler refuses this close while the shade is visible, so
            // cancelling the dialog during a running operation leaves it open.
            _view.DialogResult = false;
            _view.Close();
        }

        protected override bool CanConfirmExcute(object o)
        {
            //如果选中了一列，则可点确定
            return CurrentSelectViewModel.SelectedRowCount > 0;
        }
    }
}
