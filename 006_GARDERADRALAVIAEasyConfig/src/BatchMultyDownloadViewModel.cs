/*
 * Imports a spreadsheet of per-device parameters, runs a batch download to those devices on a
 * thread-pool thread, and reports each device's progress in a grid dialog. Importing parses the
 * sheet and builds `_downloadSettingsetting`, adding one grid row per distinct serial number.
 * `Confirm` rebuilds that setting with the current address, port and model, then wires a
 * `BatchMultyDownloadMaster` whose events write status, detail and log text into the rows. Event
 * arguments carry a row index in `ProgressPercentage`, and that index is also used on
 * `_totalDevs`. `Confirm` relies on an earlier import, and `CanConfirmExcute` only allows it once
 * rows exist. The window's Closing handler and `Cancel` share `_cancellation`, so a running
 * download is cancelled instead of the dialog closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using System.Windows;
using GARDERA.DRALAVIA.BatchMultyDownload;
using GARDERA.DRALAVIA.Toolkits.Interface;
using GARDERA.DRALAVIA.Toolkits.Src.Entity;
using GARDERA.ZENRIREX.Framework;
using GARDERA.ZENRIREX.Modbus.Src.IO;
using Microsoft.Win32;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// `DialogBaseViewModel` supplies the confirm and cancel plumbing; this class overrides
    /// `Confirm`, `Cancel` and `CanConfirmExcute` to start, stop and gate the batch download.
    /// </summary>
    internal class BatchMultyDownloadViewModel : DialogBaseViewModel
    {
        private BatchMultyDownloadView _win;
        /// <summary>
        /// Maps each serial number string to the log lines received for it. It is rebuilt on every
        /// import and also used there to skip duplicate serials.
        /// </summary>
        private Dictionary<string, List<string>> _devLogDictionary;
        /// <summary>
        /// Serial numbers in `ParamSettings` order, rebuilt by each `Confirm`; an event's
        /// `ProgressPercentage` indexes into it.
        /// </summary>
        private List<ulong> _totalDevs;
        /// <summary>
        /// Serials that reported `DownloadSuccess`, held without duplicates; its count goes into
        /// the completion prompt.
        /// </summary>
        private List<ulong> _okDevs;
        /// <summary>
        /// Created fresh by each `Confirm`. It is only cancelled while not idle, and `IsIdle` only
        /// becomes false after it has been assigned.
        /// </summary>
        private CancellationTokenSource _cancellation;
        /// <summary>
        /// Parsed sheet contents from the last import, passed again to `FromData` when a download
        /// starts.
        /// </summary>
        private Dictionary<int, Dictionary<string, string>> _importedParam;
        private BatchMultyDownloadSetting _downloadSettingsetting;
        /// <summary>
        /// Volatile so that writes made on the thread-pool worker are seen by reads on other
        /// threads.
        /// </summary>
        private volatile bool _isErrorEnd;
        private volatile bool _isIdle;
        private string _downloadPrompt;
        private List<string> _devTypeCollection; 
        private string _devType;
        private ICommand _advanceCommand;
        private ICommand _importCommand;
        private ICommand _exportResultCommand;
        private ICommand _exportTemplateCmd;

        #region Public Variables
        public BatchMultyCommSetting Setting { get; set; }
        public DataGridBaseViewModel ConfigDevice { get; private set; }
        /// <summary>
        /// True after `master.Download` threw; each worker run resets it to false before
        /// downloading.
        /// </summary>
        public bool IsErrorEnd
        {
            get { return _isErrorEnd; }

            private set
            {
                _isErrorEnd = value;
            }
        }
        /// <summary>
        /// The setter raises no change notice, so every place that changes it calls
        /// `Notify("IsIdle")` itself.
        /// </summary>
        public bool IsIdle
        {
            get { return _isIdle; }

            private set
            {
                _isIdle = value;
            }
        }        

        /// <summary>
        /// Proxies `Setting.Ip` and notifies only on a real change; the constructor assigns
        /// `Setting` before the window binds to this.
        /// </summary>
        public string ServerAddress
        {
            get { return Setting.Ip; }
            set
            {
                if (Setting.Ip != value)
                {
                    Setting.Ip = value;
                    Notify("ServerAddress");
                }
            }
        }

        public ushort ServerPort
        {
            get { return Setting.Port; }
            set
            {
                if (Setting.Port != value)
                {
                    Setting.Port = value;
                    Notify("ServerPort");
                }
            }
        }

        public string DownloadPrompt
        {
            get { return _downloadPrompt; }
            set
            {
                _downloadPrompt = value;
                Notify("DownloadPrompt");
            }
        }      

        /// <summary>
        /// List `Equals` is reference equality, so any new list instance raises a notice. The
        /// backing field must be non-null before the first set, which is why the constructor
        /// initializes it.
        /// </summary>
        public List<string> DevTypeCollection
        {
            get { return _devTypeCollection; }
            set
            {
                if (!_devTypeCollection.Equals(value))
                {
                    _devTypeCollection = value;
                    Notify("DevTypeCollection");
                }
            }
        }
       
        /// <summary>
        /// The selected device model. It is passed to `FromData` and `GetModel`, and an empty value
        /// disables template export.
        /// </summary>
        public string DevType
        {
            get { return _devType; }
            set
            {
                if (_devType != value)
                {
                    _devType = value;
                    Notify("DevType");
                }
            }
        }
        #endregion Public Variables

        #region Commands
        /// <summary>
        /// 高级参数命令
        /// </summary>
        public ICommand AdvanceParamCmd
        {
            get
            {
                if (_advanceCommand == null)
                {
                    _advanceCommand = new DelegateCommand(EditAdvanceParameter);
                }
                return _advanceCommand;
            }
        }

        /// <summary>
        /// The advanced dialog's view model receives this dialog's `Setting` object, and `Confirm`
        /// later passes that same object to the download master.
        /// </summary>
        private void EditAdvanceParameter(object param)
        {
            MultyDownloadAdvanceView view = new MultyDownloadAdvanceView();
            var vm = new MultyDownloadAdvanceViewModel(view, Setting);
            view.ShowDialog();
        }

        /// <summary>
        /// 导入设备IDs命令
        /// </summary>
        public ICommand MultiImportCmd
        {
            get
            {
                if (_importCommand == null)
                {
                    _importCommand = new DelegateCommand(ImportDeviceIds);
                }
                return _importCommand;
            }
        }

        /// <summary>
        /// Clears the grid and the log dictionary before the file dialog opens, so they are emptied
        /// even if the user cancels. Sheet "模板" is parsed into row-keyed parameter maps, then
        /// `FromData` turns them into per-device settings using the current address, port and
        /// model.
        /// </summary>
        private void ImportDeviceIds(object param)
        {
            ConfigDevice.RowCollection.Clear();
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "Excel 工作簿(*.xls,*.xlsx)|*.xls;*.xlsx";
            _devLogDictionary = new Dictionary<string, List<string>>();
            if (dialog.ShowDialog() == true)
            {
                string error = string.Empty;
                _importedParam = BusinessInstanceCreator.Instance<IAddrListService>().GetBatchMultyDownloadParamList(dialog.FileName, "模板", out error);
                _downloadSettingsetting = new BatchMultyDownloadSetting();
                // Short-circuit keeps `FromData` from running on a null parse result. In that case
                // the parse error is the one shown in the else branch.
                if (_importedParam != null && _downloadSettingsetting.FromData(this.ServerAddress,this.ServerPort,DevType, _importedParam,out error))
                {
                    // Grid numbering starts at 1 and only advances when a row is added.
                    int rowIndex = 1;
                    foreach (var danuo in _downloadSettingsetting.ParamSettings)
                    {
                        var serialNo = danuo.SerialNumber.ToString();
                        // Duplicate serials get a single row: serials 101, 102, 101 yield rows "1
                        // 101" and "2 102".
                        if(!_devLogDictionary.ContainsKey(serialNo))
                        {
                             RowBaseViewModel row = new RowBaseViewModel();
                             row.CellCollection.Add(new TextBlockBaseViewModel(rowIndex.ToString(), null)); // 序号
                             row.CellCollection.Add(new TextBlockBaseViewModel(serialNo, null));     // 设备ID
                             row.CellCollection.Add(new TextBlockBaseViewModel("准备下载...", null));     // 下载结果
                             row.CellCollection.Add(new TextBlockBaseViewModel("", null));     // 详情
                             _devLogDictionary.Add(serialNo,new List<string>());
                             ConfigDevice.RowCollection.Add(row);
                             rowIndex+=1;
                        }
                    }
                }
                else
                {
                    PromptService.ShowMessageBox(Properties.Resources.Prompt_Info, error);
                }
            }
        }

        /// <summary>
        /// 导出结果命令
        /// </summary>
        public ICommand ExportResultCmd
        {
            get
            {
                if (_exportResultCommand == null)
                {
                    _exportResultCommand = new DelegateCommand(ExportDownloadResult);
                }
                return _exportResultCommand;
            }
        }
       
        /// <summary>
        /// Writes the grid's number, device ID and result columns to an xlsx sheet named "结果"; the
        /// details column is left out. Success and failure prompts are queued on the window
        /// dispatcher.
        /// </summary>
        private void ExportDownloadResult(object param)
        {
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog()
            {
                Title = "选择文件保存路径",
                Filter = "升级结果文件(*.xlsx)|*.xlsx",
                FileName = "批量下载结果"
            };
            if (dialog.ShowDialog() == true)
            {
                IReportService reportservice = BusinessInstanceCreator.Instance<IReportService>();
                string error;
                reportservice.InitConfigReport(dialog.FileName, out error);
                List<SheetConfig> configs = new List<SheetConfig>();
                // Rows are numbered again from 1 by `ConvertRowGroupConfig`, matching the grid
                // order.
                SheetConfig config = new SheetConfig()
                {
                    RowType = RowConfigType.kHistoricalData,
                    Name = "结果",
                    Header = null,
                    TableTitles = new List<string>() { "序号", "设备标识", "下载结果" },
                    Rows = ConvertRowGroupConfig(),
                };
                configs.Add(config);
                try
                {
                    reportservice.WriteDataToConfigReport(configs, out error, true);
                    _win.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        PromptService.ShowMessageBox(Properties.Resources.Prompt_Info, "导出成功！");
                    }));
                }
                catch (Exception)
                {
                    _win.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        PromptService.ShowMessageBox(Properties.Resources.Prompt_Warn, "导出失败！");
                    }));
                }
            }
        }


        /// <summary>
        /// 导出模板命令
        /// </summary>
        public ICommand ExportTemplateCmd
        {
            get
            {
                // Created once on first access; its can-execute predicate needs a selected device
                // model.
                return _exportTemplateCmd ??
                       (_exportTemplateCmd =
                           new DelegateCommand(ExportTemplateFile, o =>
                                                                       {
                                                                           return !String.IsNullOrEmpty(DevType);
                                                                       }));
            }
        }

        /// <summary>
        /// Builds the two header rows from the model's registers plus an example row, and hands
        /// them to the template service. A false result is rethrown as `IOException`, so it is
        /// logged and reported by the same catch as file errors.
        /// </summary>
        private void ExportTemplateFile(object param)
        {
            var dialog = new SaveFileDialog
            {
                Title = "选择文件保存路径",
                Filter = "模板文件(*.xls)|*.xls",
                FileName = "批量下载导入模板",
            };
            if (dialog.ShowDialog() == true)
            {
                try
                {
                    string error = "";
                    if (string.IsNullOrEmpty(DevType))
                    {
                        _win.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                PromptService.ShowMessageBox(Properties.Resources.Prompt_Warn, "");
                            }));
                    }

                    // `GetModel` resolves the register layout for the selected model name.
                    var model = BatchMultyDownloadMaster.GetModel(DevType);
                    Dictionary<int, List<string>> templateData = GenerateTemplateDatas(model);
                    List<string> egyList = GenerateExamples(model);
                    if (!BusinessInstanceCreator.Instance<IBlankIdTemplateService>().Generate350BatchMultyDownloadTemplate(dialog.FileName, templateData,egyList, out error))   
                    {
                        throw new System.IO.IOException(error);
                    }

                    _win.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        PromptService.ShowMessageBox(Properties.Resources.Prompt_Info, Properties.Resources.IDTemplate_ExportSuccess);
                    }));
                }
                catch (System.IO.IOException e)
                {
                    LoggingService.Error(e);
                    PromptService.ShowMessageBox(Properties.Resources.Prompt_Warn,
                                                 Properties.Resources.IDTemplate_ExportFail + e);
                }
            }
        }
 
        /// <summary>
        /// Row 0 holds register codes and row 1 holds register names, each behind a blank first
        /// cell. For example, registers with codes A and B and names Volt and Amp give ["", "A",
        /// "B"] and ["", "Volt", "Amp"].
        /// </summary>
        private Dictionary<int, List<string>> GenerateTemplateDatas(BatchMultyDownload.DeviceModel model)
        {
            List<string> firstRow = new List<string>() {String.Empty };
            firstRow.AddRange(model.Registers.Select(o=>o.RegisterCode).ToList());
            List<string> secRow = new List<string>() { String.Empty };
            secRow.AddRange(model.Registers.Select(o => o.Name).ToList());
            return new Dictionary<int, List<string>>() {{ 0, firstRow }, { 1, secRow }};
        }

        /// <summary>
        /// The example row starts with "1" followed by the model's examples. A model with null
        /// `Examples` yields just ["1"].
        /// </summary>
        private List<string> GenerateExamples(BatchMultyDownload.DeviceModel model)
        {
            List<string> egyList = new List<string>() { "1"};
            if (model.Examples != null)
            {
                egyList.AddRange(model.Examples);
            }
            return egyList;
        }
       
        #endregion commands

        #region Constructor
        /// <summary>
        /// `_win` must be set before the Closing handler is attached and before
        /// `_devTypeCollection` is created, because the `DevTypeCollection` setter dereferences the
        /// old list.
        /// </summary>
        public BatchMultyDownloadViewModel(BatchMultyDownloadView view, BatchMultyCommSetting setting)
        {
            _win = view;            
            this.Setting = setting;
            // The device grid binds ConfigDevice, which raises no change notice, so it must
            // exist before the window takes this as its DataContext.
            ConfigDevice = new DataGridBaseViewModel();
            _win.DataContext = this;
            IsIdle = true;
            // While a download runs, a close request is vetoed and turned into a cancellation. The
            // window only closes once idle.
            _win.Closing += (s, a) => 
                                     {
                                         if (!this.IsIdle)
                                         {
                                             a.Cancel = true;
                                             _cancellation.Cancel();
                                         }
                                     };
            _devTypeCollection = new List<string>();
            this.DevTypeCollection = ObtainAvailableDeviceModels();
            // Defaults to the first supported model, or empty when none is available, which leaves
            // template export disabled.
            this.DevType = this.DevTypeCollection.Count > 0 ? this.DevTypeCollection[0] : "";
        }
        #endregion constructor

        #region functions
        /// <summary>
        /// Reads cells 1 and 2 of every row, relying on the four text cells that import creates for
        /// each row.
        /// </summary>
        private List<RowConfigBase> ConvertRowGroupConfig()
        {
            List<RowConfigBase> rowsConfig = new List<RowConfigBase>();
            int rowIndex = 1;
            foreach (var row in ConfigDevice.RowCollection)
            {
                DataRowConfig rowConfig = new DataRowConfig();
                rowConfig.DataItemLst.Add(rowIndex.ToString());
                rowConfig.DataItemLst.Add((row.CellCollection[1] as TextBlockBaseViewModel).ContentStr);
                rowConfig.DataItemLst.Add((row.CellCollection[2] as TextBlockBaseViewModel).ContentStr);
                rowsConfig.Add(rowConfig);
                rowIndex += 1;
            }
            return rowsConfig;
        }       

        /// <summary>
        /// Each entry under a model key has the form model_protocol_version and needs at least two
        /// underscores. The key is kept once if the package manager lists "protocol version" for
        /// that device model; for example "X1_P_V2" checks whether the versions for "X1" contain "P
        /// V2".
        /// </summary>
        private static List<string> ObtainAvailableDeviceModels()
        {
            ISupportPackageManagementBusiness packageManagementBusiness = BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>();
            var models = BatchMultyDownloadSetting.GetDeviceModels();
            var validModels = new List<string>();
            foreach (var model in models)
            {
                if (model.Value != null)
                {
                    model.Value.ForEach(o =>
                    {
                        var arr = o.Split('_');
                        var deviceModel = arr[0];
                        var protocolName = arr[1];
                        var protocolVersionNo = arr[2];
                        var protocol = String.Format("{0} {1}", protocolName, protocolVersionNo);

                        var versions = packageManagementBusiness.GetSupportProtocolVersions(deviceModel);
                        if (versions != null && versions.Contains(protocol))
                        {
                            if (!validModels.Contains(model.Key))
                                validModels.Add(model.Key);
                        }
                    });
                }
            }
            return validModels;
        }

        /// <summary>
        /// `ProgressPercentage` is a row index, not a percentage. A `DownloadStatus` state sets the
        /// result cell, while a string state is appended to that device's log and written to the
        /// logging service.
        /// </summary>
        void OnDownloadProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            int rowNo = e.ProgressPercentage;
            RowBaseViewModel rowModel = ConfigDevice.RowCollection[rowNo];
            if (e.UserState is DownloadStatus)
            {
                DownloadStatus status = (DownloadStatus)e.UserState;
                string statStr = string.Empty;
                switch (status)
                {
                    case DownloadStatus.Ready:
                        statStr = "准备下载...";
                        break;
                    case DownloadStatus.Downloading:
                        statStr = "下载中...";
                        break;
                    case DownloadStatus.DownloadSuccess:
                        statStr = "下载成功!";
                        // Recorded by serial at the same index in `_totalDevs`, and only once, so
                        // repeated success reports are not counted twice.
                        if(!_okDevs.Contains(_totalDevs[rowNo]))
                            _okDevs.Add(_totalDevs[rowNo]);
                        break;
                    case DownloadStatus.DownloadFailed:
                        statStr = "下载失败!";
                        break;
                    case DownloadStatus.DownloadCanceled:
                        statStr = "取消下载!";
                        break;
                    case DownloadStatus.Retry:
                        statStr = "等待重试...";
                        break;
                }
                (rowModel.CellCollection[2] as TextBlockBaseViewModel).ContentStr = statStr;
            }            
            else if(e.UserState is string)
            {
                // Import adds a log list for every row's serial, so this lookup finds a key for
                // any row it created.
                var serialNo = (rowModel.CellCollection[1] as TextBlockBaseViewModel).ContentStr;
                _devLogDictionary[serialNo].Add(e.UserState as string);
                LoggingService.Info(string.Format("[{0}]{1}", serialNo, (string)e.UserState));
            }
        }

        /// <summary>
        /// An index of -1 marks a message not tied to a device; it is only logged. Any other index
        /// selects the row whose detail cell (index 3) gets the text.
        /// </summary>
        void OnDeviceDetailChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == -1)
            {
                LoggingService.Info((string)e.UserState);
                return;
            }
            RowBaseViewModel rowMode = ConfigDevice.RowCollection[e.ProgressPercentage];
            (rowMode.CellCollection[3] as TextBlockBaseViewModel).ContentStr = (string)e.UserState;
        }

        /// <summary>
        /// Returns the dialog to idle and shows "total / succeeded" counts. The end message is
        /// skipped only when the args are `RunWorkerCompletedEventArgs` with `Cancelled` set; any
        /// other `EventArgs` counts as not cancelled.
        /// </summary>
        void OnDownloadFinished(object sender,EventArgs e)
        {
            IsIdle = true;
            Notify("IsIdle");
            DownloadPrompt = String.Format(Properties.Resources.BatchDownLoad_CompletePrompt, _totalDevs.Count,
                                           _okDevs.Count);
            var workerEventArgs = e as RunWorkerCompletedEventArgs;
            if (workerEventArgs == null || !workerEventArgs.Cancelled)
            {
                
                _win.Dispatcher.BeginInvoke(new Action(() => { PromptService.ShowMessageBox(Properties.Resources.Prompt_Info, "下载结束"); }));
            }
        }

        /// <summary>
        /// Only "INFO" and "ERROR" log types are forwarded; any other type is dropped.
        /// </summary>
        void OnLogServiceInvoked(object sender, DownloadLogEventArgs e)
        {
            if (e.LogType == "INFO")
            {
                LoggingService.Info(e.Message);
            }
            else if (e.LogType == "ERROR")
            {
                LoggingService.Error(e.Message);
            }
        }


        #endregion functions


        /// <summary>
        /// `FromData` runs again so that address, port or model edits made after import take
        /// effect. Every row is reset to "准备下载..." and "未开始" before the run.
        /// </summary>
        protected override void Confirm(object param)
        {
            string error = "";
            _downloadSettingsetting.FromData(this.ServerAddress, this.ServerPort, DevType, _importedParam, out error);
            _totalDevs = new List<ulong>();
            // Built from `ParamSettings` in order, so event indexes map onto it.
            _totalDevs = _downloadSettingsetting.ParamSettings.Select(o => o.SerialNumber).ToList();
            _okDevs = new List<ulong>();
            //reset all the row model info
            foreach (var row in ConfigDevice.RowCollection)
            {
                (row.CellCollection[2] as TextBlockBaseViewModel).ContentStr = "准备下载...";
                (row.CellCollection[3] as TextBlockBaseViewModel).ContentStr = "未开始";
            }

            BatchMultyDownloadMaster master = null;
            // If construction or subscription throws, the warning is queued and the method returns
            // with the dialog still idle.
            try
            {
                master = new BatchMultyDownloadMaster(_downloadSettingsetting, Setting);
                master.DownloadProgressChanged += OnDownloadProgressChanged;
                master.DeviceDetailsChanged += OnDeviceDetailChanged;
                master.Finished += OnDownloadFinished;
                master.LogServiceHandler += OnLogServiceInvoked;
                // Each transferred packet is stamped once, so the debug log and the communication
                // log file share the same time.
                master.PackageTransferred +=
                    (object sender, ModbusTransportPacketEventArg arg) =>
                        {
                            DateTime occurTime = DateTime.Now;

                            LogMangerService.WriteDebugLog(occurTime, arg.PacketMessage);
                            CommLogFileManager.Write(string.Format("[{0}] {1}", occurTime.ToString(Properties.Resources.Format_DateTime), arg.PacketMessage));
                        };
            }
            catch (Exception e)
            {
                _win.Dispatcher.BeginInvoke(new Action(() => { PromptService.ShowExceptionMessageBox(Properties.Resources.Prompt_Warn, e.Message, MessageBoxButton.OK, MessageImage.Warn); }));
            }

            if (master == null)
            {
                return;
            }
            // A new source per run means a cancellation left from an earlier run cannot stop this
            // one.
            _cancellation = new CancellationTokenSource();
            IsIdle = false;
            Notify("IsIdle");
            // The download blocks, so it runs on a pool thread. Its exceptions are caught there
            // and shown through the dispatcher.
            ThreadPool.QueueUserWorkItem(o =>
                                             {
                                                try
                                                {
                                                    _isErrorEnd = false;
                                                    master.Download(_cancellation.Token);
                                                }
                                                catch (Exception e)
                                                {
                                                    _isErrorEnd = true;
                                                    _win.Dispatcher.BeginInvoke(new Action(() => { PromptService.ShowExceptionMessageBox(Properties.Resources.Prompt_Warn, e.Message, MessageBoxButton.OK, MessageImage.Warn); }));
                                                }
                                             });
        }

        /// <summary>
        /// During a download this only requests cancellation and the dialog stays open. When idle
        /// it closes the window with a false result.
        /// </summary>
        protected override void Cancel(object o)
        {
            if (!this.IsIdle)
            {
                _cancellation.Cancel();
            }
            else
            {
                _win.DialogResult = false;
                _win.Close();
            }

        }

        /// <summary>
        /// Requires the dialog to be idle, the view's input validation to pass, and at least one
        /// imported device row.
        /// </summary>
        protected override bool CanConfirmExcute(object o)
        {
            return IsIdle && _win.IsValidateSuccess() && ConfigDevice.RowCollection.Count > 0;
        }
    }
}
