/*
 * Runs a batch firmware upgrade dialog over a shared UpgradingSettings object. The user picks a
 * firmware zip and imports device ids from an Excel sheet. Each imported id goes into the
 * settings' DeviceSns, into a grid row, and into a per-device log list, all in the same order.
 * Confirm starts an UpgradingMaster on a thread pool thread with a fresh cancellation token.
 * Progress events then update a row's result text, or append log lines that are mirrored to an
 * open log window. Finished marks the view model idle again, and while an upgrade runs, closing or
 * cancelling only requests cancellation.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using GARDERA.DRALAVIA.EasyConfig.Properties;
using GARDERA.DRALAVIA.RemoteUpgrading;
using GARDERA.DRALAVIA.Toolkits.Interface;
using GARDERA.DRALAVIA.Toolkits.Src.Entity;
using Microsoft.Win32;
using GARDERA.ZENRIREX.Framework;

using DataRowConfig = GARDERA.DRALAVIA.Toolkits.Src.Entity.DataRowConfig;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 批量升级属性页
    /// </summary>
    internal class BatchUpgradeViewModel : DialogBaseViewModel
    {
        /// <summary>
        /// The view whose Closing event is hooked and whose DataContext is set in the constructor;
        /// its Dispatcher carries prompts from the worker thread back to the UI.
        /// </summary>
        private BatchUpgradeView _win;
        /// <summary>
        /// Non-null only while DisplayUpgradeLog is showing a log; the progress handler forwards
        /// new lines to it when _logId matches the device.
        /// </summary>
        private LogView _logView;
        private UpgradingSettings _upgradingSettings;
        /// <summary>
        /// Per-device log lines keyed by device id; during import it also serves as the duplicate
        /// check.
        /// </summary>
        private ConcurrentDictionary<string, List<string>> _devLogDictionary;
        /// <summary>
        /// Created fresh in each Confirm before IsIdle goes false, so any code that sees a non-idle
        /// state finds it set.
        /// </summary>
        private CancellationTokenSource _cancellation;

        /// <summary>
        /// Writes straight into the shared settings object that UpgradingMaster is built from.
        /// </summary>
        public string ServerAddress
        {
            get { return _upgradingSettings.CommSettings.ServerAddress; }
            set
            {
                if (this._upgradingSettings.CommSettings.ServerAddress != value)
                {
                    this._upgradingSettings.CommSettings.ServerAddress = value;
                    Notify("ServerAddress");
                }
            }
        }

        /// <summary>
        /// Exposed as text for binding; ushort.Parse throws on non-numeric input or values above
        /// 65535 (e.g. "70000"), leaving the stored port unchanged.
        /// </summary>
        public string ServerPort
        {
            get { return _upgradingSettings.CommSettings.ServerPort.ToString(); }
            set
            {
                if (this._upgradingSettings.CommSettings.ServerPort.ToString() != value)
                {
                    this._upgradingSettings.CommSettings.ServerPort = ushort.Parse(value);
                    Notify("ServerPort");
                }
            }
        }

        private String _devType;
        public String DeviceType
        {
            get { return _devType; }
            set
            {
                if (this._devType != value)
                {
                    _devType = value;
                    // For example, type "A1" gives the topic prefix "garderaMeter/A1".
                    _upgradingSettings.CommSettings.TopicPrefix = string.Format("garderaMeter/{0}", value);
                    Notify("DeviceType");
                }
            }
        }

        /// <summary>
        /// Set only by SelectFirmwareFile; CanConfirmExcute requires it to be non-empty.
        /// </summary>
        public string FirmwareFilePath { get; private set; }
        /// <summary>
        /// False from Confirm until OnUpgradeFinished; Notify is called by hand wherever it
        /// changes.
        /// </summary>
        public bool IsIdle { get; private set; }

        /// <summary>
        /// Rows hold four cells: index, device id, result text and a log button. Row position
        /// matches the device's position in DeviceSns, which the progress handler relies on.
        /// </summary>
        public DataGridBaseViewModel UpgradeDevice { get; private set; }

        private ICommand _fileCommand;

        /// <summary>
        /// Lazily created on first read, then the same instance is returned every time; the other
        /// command properties follow this pattern.
        /// </summary>
        public ICommand SelectFirmwareCmd
        {
            get
            {
                if (_fileCommand == null)
                {
                    _fileCommand = new DelegateCommand(SelectFirmwareFile);
                }
                return _fileCommand;
            }
        }

        /// <summary>
        /// If the dialog is cancelled, the path and settings are left as they were.
        /// </summary>
        private void SelectFirmwareFile(object param)
        {
            OpenFileDialog fileDialog = new OpenFileDialog()
                                            {
                                                Title = Resources.UpgradeDevice_BrowseFirmware,
                                                Filter = "固件升级文件(*.zip)|*.zip"
                                            };
            if (fileDialog.ShowDialog() == true)
            {
                this.FirmwareFilePath = fileDialog.FileName;
                _upgradingSettings.FirmwarePath = this.FirmwareFilePath;
                Notify("FirmwareFilePath");
            }
        }

        private ICommand _advanceCommand;
        public ICommand AdvanceParamCmd
        {
            get
            {
                if (_advanceCommand == null)
                {
                    this._advanceCommand = new DelegateCommand(this.EditAdvanceParameter);
                }

                return _advanceCommand;
            }
        }

        private void EditAdvanceParameter(object param)
        {
            UpgradeAdvanceParamView win = new UpgradeAdvanceParamView();
            // Hands the shared settings object to the parameter dialog's view model before showing
            // it modally.
            UpgradeAdvanceParamViewModel viewModel = new UpgradeAdvanceParamViewModel(win, _upgradingSettings);
            win.ShowDialog();
        }

        private ICommand _importCommand;

        public ICommand MultiImportCmd
        {
            get
            {
                if (_importCommand == null)
                {
                    this._importCommand = new DelegateCommand(this.ImportDeviceIds);
                }

                return _importCommand;
            }
        }

        private void ImportDeviceIds(object param)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Excel 工作簿(*.xls,*.xlsx)|*.xls;*.xlsx";
            if (dialog.ShowDialog() == true)
            {
                //load addrs, decoding using specific rules
                string msg = string.Empty;
                // msg receives the service's explanation, which is shown when the list comes back
                // null or empty.
                List<string> addrList = BusinessInstanceCreator.Instance<IAddrListService>()
                    .GetAddressList(dialog.FileName, "模板", out msg);

                // Only a non-empty result replaces the current import; on failure the existing
                // rows and ids stay.
                if (addrList!=null && addrList.Count>0)
                {
                    // All three collections are cleared and refilled together, so row index,
                    // DeviceSns index and log keys stay aligned.
                    _devLogDictionary.Clear();
                    _upgradingSettings.DeviceSns.Clear();
                    UpgradeDevice.RowCollection.Clear();
                    int i = 1;
                    //add model data collection
                    foreach (string addr in addrList)
                    {
                        // Repeated ids are skipped and i advances only for added rows, so ids A,
                        // B, A give rows 1 A and 2 B.
                        if (!_devLogDictionary.ContainsKey(addr))
                        {
                            _upgradingSettings.DeviceSns.Add(addr);
                            RowBaseViewModel row = new RowBaseViewModel();
                            row.CellCollection.Add(new TextBlockBaseViewModel(i.ToString(), null));
                            row.CellCollection.Add(new TextBlockBaseViewModel(addr, null));
                            row.CellCollection.Add(new TextBlockBaseViewModel("", null));
                            // DisplayUpgradeLog casts its parameter to RowBaseViewModel, so the
                            // button must pass its own row.
                            ICommand cmd = new DelegateCommand(this.DisplayUpgradeLog);
                            row.CellCollection.Add(new ButtonCellViewModel("查看日志", cmd, null));
                            _devLogDictionary.GetOrAdd(addr, new List<string>());
                            UpgradeDevice.RowCollection.Add(row);
                            i++;
                        }
                    }
                }
                else //Show fail notifacation
                {
                    PromptService.ShowMessageBox(
                    Resources.Prompt_Info,
                    msg,
                    MessageBoxButton.OK,
                    MessageImage.Information);
                }
            }
        }

        private string _logId;
        /// <summary>
        /// Reads the device id from cell 1 and shows that device's stored lines. _logView and
        /// _logId are set around the ShowContent call and cleared after it returns; live lines are
        /// forwarded only in that span.
        /// </summary>
        private void DisplayUpgradeLog(object o)
        {
            RowBaseViewModel row = o as RowBaseViewModel;
            TextBlockBaseViewModel cell = row.CellCollection[1] as TextBlockBaseViewModel;
            _logView = new LogView() {Title = string.Format("升级日志-{0}", cell.ContentStr)};
            _logId = cell.ContentStr;
            this._logView.ShowContent(this._devLogDictionary[cell.ContentStr]);
            _logView = null;
            _logId = null;
        }

        private ICommand _exportResultCommand;

        public ICommand ExportResultCmd
        {
            get
            {
                if (_exportResultCommand == null)
                {
                    this._exportResultCommand = new DelegateCommand(this.ExportUpgradeResult);
                }

                return _exportResultCommand;
            }
        }

        /// <summary>
        /// Writes a single sheet with three titled columns, using the rows built by
        /// ConvertRowGroupConfig.
        /// </summary>
        private void ExportUpgradeResult(object param)
        {
            SaveFileDialog saveFile = new SaveFileDialog()
            {
                Title = "选择文件保存路径",
                Filter = "升级结果文件(*.xlsx)|*.xlsx"
            };

            if (saveFile.ShowDialog() == true)
            {
                IReportService reportService = BusinessInstanceCreator.Instance<IReportService>();
                string msg;
                reportService.InitConfigReport(saveFile.FileName, out msg);
                List<SheetConfig> tableLst = new List<SheetConfig>();
                SheetConfig shtConfig = new SheetConfig()
                {
                    RowType = RowConfigType.kHistoricalData,
                    Name = "模板",
                    Header = null,
                    TableTitles = new List<string>() { "序号", "设备标识", "升级结果" },
                    Rows = ConvertRowGroupConfig()
                };
                tableLst.Add(shtConfig);
                reportService.WriteDataToConfigReport(tableLst, out msg, true);
            }
        }

        /// <summary>
        /// Copies the grid into report rows, renumbered from 1, each holding the device id (cell 1)
        /// and the current result text (cell 2).
        /// </summary>
        private List<RowConfigBase> ConvertRowGroupConfig()
        {
            List<RowConfigBase> rows = new List<RowConfigBase>();
            int i=1;
            foreach (RowBaseViewModel vm in UpgradeDevice.RowCollection)
            {
                DataRowConfig row = new DataRowConfig();
                row.DataItemLst.Add(i.ToString());
                row.DataItemLst.Add((vm.CellCollection[1] as TextBlockBaseViewModel).ContentStr);
                row.DataItemLst.Add((vm.CellCollection[2] as TextBlockBaseViewModel).ContentStr);
                rows.Add(row);
                i++;
            }
            return rows;
        }

        private ICommand  _exportTemplateCmd;

        public ICommand ExportTemplateCmd
        {
            get
            {
                if (_exportTemplateCmd==null)
                {
                    this._exportTemplateCmd = new DelegateCommand(this.ExportTemplateFile);
                }

                return _exportTemplateCmd;
            }  
        }

        private void ExportTemplateFile(object param)
        {
            SaveFileDialog saveFile = new SaveFileDialog()
            {
                Title = "选择文件保存路径",
                Filter = "模板文件(*.xls)|*.xls"
            };

            if (saveFile.ShowDialog() == true)
            {
                // The source is a relative path resolved against the current directory; passing
                // true overwrites an existing target file.
                File.Copy("设备标识导入模板.xls", saveFile.FileName, true);
            }
        }

        public BatchUpgradeViewModel(BatchUpgradeView view, UpgradingSettings settings)
        {
            _win = view;
            // While an upgrade runs, closing is vetoed and cancellation is requested instead; the
            // user can close once the run is idle.
            _win.Closing += (sender, args) =>
            {
                if (!IsIdle)
                {
                    args.Cancel = true;
                    _cancellation.Cancel(); //取消任务
                }
            };

            this._upgradingSettings = settings;
            // Recovers the type from the prefix: "garderaMeter/A1" gives "A1". With no "/",
            // IndexOf returns -1 and the whole prefix is used.
            DeviceType = _upgradingSettings.CommSettings.TopicPrefix.Substring((_upgradingSettings.CommSettings.TopicPrefix.IndexOf("/")+1));
            this._devLogDictionary = new ConcurrentDictionary<string, List<string>>();
            this.UpgradeDevice = new DataGridBaseViewModel();
            // Set without Notify because DataContext is assigned only afterwards.
            IsIdle = true;
            _win.DataContext = this;
        }

        /// <summary>
        /// Result cells are cleared first so each run starts with blank statuses.
        /// </summary>
        protected override void Confirm(object param)
        {
            foreach (RowBaseViewModel row in UpgradeDevice.RowCollection)
            {
                (row.CellCollection[2] as TextBlockBaseViewModel).ContentStr = string.Empty;
            }

            UpgradingMaster master = new UpgradingMaster(_upgradingSettings);
            master.UpgradingProgressChanged += OnUpgradingProgressChanged;
            master.Finished += OnUpgradeFinished;
            // Each run gets its own token source, so a cancel from an earlier run does not carry
            // over.
            _cancellation = new CancellationTokenSource();
            IsIdle = false;
            Notify("IsIdle");
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    // Runs on a pool thread. Exceptions are marshalled to the UI thread with
                    // BeginInvoke because WPF prompts must be shown on the dispatcher thread.
                    master.UpgradeDevices(_cancellation.Token);
                }
                catch (Exception e)
                {
                    _win.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        PromptService.ShowExceptionMessageBox(
                            Resources.Prompt_Warn,
                            e.Message,
                            MessageBoxButton.OK,
                            MessageImage.Warn);
                    }));
                }
            });
        }

        /// <summary>
        /// Clears the busy state first, then posts the completion prompt asynchronously to the UI
        /// thread.
        /// </summary>
        private void OnUpgradeFinished(object sender, EventArgs e)
        {
            IsIdle = true;
            Notify("IsIdle");
            this._win.Dispatcher.BeginInvoke(new Action(() =>
            {
                PromptService.ShowMessageBox(
                            Resources.Prompt_Info,
                            "装置升级结束。",
                            MessageBoxButton.OK,
                            MessageImage.Information);
            }));
        }

        /// <summary>
        /// ProgressPercentage -1 means UserState is text meant only for the log file. Any other
        /// value is a row index, and UserState is either a DeviceStatus, which updates the result
        /// cell, or a string, which becomes a device log line.
        /// </summary>
        private void OnUpgradingProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == -1)
            {
                //升级日志取消，不在需要显示到前台。
                LoggingService.Info((string)e.UserState);
                return;
            }
            // The index is used directly, relying on rows being built in the same order as
            // DeviceSns.
            RowBaseViewModel rowModel = this.UpgradeDevice.RowCollection[e.ProgressPercentage];
            //update log for current device
            if (e.UserState is DeviceStatus)
            {
                DeviceStatus st = (DeviceStatus)e.UserState;
                string result = string.Empty;
                // A status value not listed here leaves the result cell empty.
                switch (st)
                {
                    case DeviceStatus.Waitting:
                        result = "未开始";
                        break;
                    case DeviceStatus.Upgrading:
                        result = "升级中";
                        break;
                    case DeviceStatus.Completed:
                        result = "升级成功";
                        break;
                    case DeviceStatus.Error:
                        result = "升级失败";
                        break;
                    case DeviceStatus.ToRetry:
                        result = "等待重试";
                        break;
                    default:
                        break;
                }
                (rowModel.CellCollection[2] as TextBlockBaseViewModel).ContentStr = result;
                return;
            }
            if (e.UserState is string)
            {
                string devId = (rowModel.CellCollection[1] as TextBlockBaseViewModel).ContentStr;
                // The line is kept for later viewing and pushed to an open log window for the same
                // device. It is also written to the log file with an id prefix, e.g. "[A1]text".
                this._devLogDictionary[devId].Add(e.UserState as string);
                if (this._logView != null && _logId == devId)
                {
                    _logView.Dispatcher.Invoke(new Action(() =>
                                                              {
                                                                  this._logView.AddContent(e.UserState as string);
                                                              }));
                }
                LoggingService.Info(string.Format("[{0}]{1}", devId, (string) e.UserState));
            }
        }

        /// <summary>
        /// While busy, only cancellation is requested and the dialog stays open; when idle, the
        /// dialog closes with DialogResult false.
        /// </summary>
        protected override void Cancel(object o)
        {
            if (!IsIdle)
            {
                _cancellation.Cancel();//取消任务
                return;
            }
            _win.DialogResult = false;
            _win.Close();
        }

        /// <summary>
        /// Confirm is enabled only when idle, with a firmware file chosen, the view's validation
        /// passing, and at least one device imported.
        /// </summary>
        protected override bool CanConfirmExcute(object o)
        {
            return IsIdle && !string.IsNullOrEmpty(this.FirmwareFilePath) && _win.IsValidateSuccess() 
                && this.UpgradeDevice.RowCollection.Count > 0;

        }
    }

    /// <summary>
    /// A grid cell carrying a button caption and the command it runs; change notification fires
    /// only when the caption actually changes.
    /// </summary>
    public class ButtonCellViewModel : CellBaseViewModel
    {
        private string _contentStr;
        public string ContentStr
        {
            get { return _contentStr; }
            set
            {
                if (!Equals(_contentStr, value))
                {
                    this._contentStr = value;
                    Notify("ContentStr");
                }
            }
        }

        public ICommand ClickCmd { get; private set; }


        /// <summary>
        /// Leaves ContentStr and ClickCmd null.
        /// </summary>
        public ButtonCellViewModel(Uri recordUri) :
            base(recordUri)
        {
            
        }

        public ButtonCellViewModel(string contentStr, ICommand cmd, Uri uri) :
            base(uri)
        {
            this.ContentStr = contentStr;
            this.ClickCmd = cmd;
        }


        public override void RefreshView()
        {
            
        }
    }
}
