/*
 * View model of the wave-record dialog: it lists the device's wave files in a selectable grid,
 * reads file information on Refresh and exports the checked files to a chosen folder on Confirm.
 * Each operation starts asynchronously on the record service, keeps the returned ICancel in
 * _cancel and shows a shade whose cancel button calls CancelOperate. The service's completion and
 * progress events come back on other threads and are marshalled to the UI before they touch the
 * grid or shade. Grid rows follow the order of the service's WaveFiles, so row number minus one is
 * the file index used for export and for the overwrite check.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System.IO;
using System.Globalization;
using System.ComponentModel;

using GARDERA.ZENRIREX.Framework;
using GARDERA.ZENRIREX.Framework.Presentation;
using ThreadTransform = GARDERA.DRALAVIA.EasyConfig.ThreadTransform;
using GARDERA.DRALAVIA.EasyConfig;

using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.WaveRecord
{
    /// <summary>
    /// WaveRecordViewModel类
    /// </summary>
    public class WaveRecordViewModel : DialogBaseViewModel
    {
        /// <summary>
        /// WaveRecordView视图
        /// </summary>
        private readonly WaveRecordView _view;

        /// <summary>
        /// 保存路径
        /// </summary>
        private string _savePath;

        /// <summary>
        /// 录波业务服务
        /// </summary>
        private readonly WaveFileServiceBase _recordService;

        /// <summary>
        /// 数据名称
        /// </summary>
        private readonly string _dataName;

        /// <summary>
        /// 设备对应的URI
        /// </summary>
        private Uri _tabUri;

        /// <summary>
        /// ICancel对象
        /// </summary>
        private ICancel _cancel;

        /// <summary>
        /// 刷新命令
        /// </summary>
        private DelegateCommand _refreshCmd;

        /// <summary>
        /// 浏览命令
        /// </summary>
        private DelegateCommand _selectCmd;

        /// <summary>
        /// 构造函数方法
        /// </summary>
        /// <param name="view">WaveRecordView视图</param>
        /// <param name="datatype">数据类型</param>
        /// <param name="dataName">数据名称</param>
        /// <param name="devUri">设备对应URI</param>
        public WaveRecordViewModel(WaveRecordView view, string datatype, string dataName, Uri devUri)
        {
            _view = view;
            _tabUri = devUri;
            _dataName = dataName;
            _cancel = null;
            // Created before CreateColumns and FillGridContent, which both write into it.
            AllSelectViewModel = new AllSelectViewModel(view.SelectView)
            {
                IsAllSelectedEnable = true
            };
            CreateColumns();
            InitSavePath();
            _refreshCmd = new DelegateCommand(Refresh);
            _selectCmd = new DelegateCommand(Select);
            // When the device is not connected, _recordService stays null and no service events
            // are subscribed.
            var device = OnlineConfigService.GetConnectedDeviceByUri(devUri);
            if (device != null)
            {
                var onlineDevice = device.OnlineDevice;
                _recordService = WaveFileServiceBuilder.Build(onlineDevice);
                _recordService.WaveFilesUpdated += OnObtainGroupBasicInfoCompleted;
                _recordService.ExportingProgressChanged += OnExportRecordProgressChanged;
                _recordService.ExportCompleted += OnExportRecordCompleted;
            }
        }

        /// <summary>
        /// 表头状态更改视图
        /// </summary>
        public AllSelectViewModel AllSelectViewModel { get; private set; }

        /// <summary>
        /// 保存路径
        /// </summary>
        public string SavePath
        {
            get
            {
                return _savePath;

            }
            set
            {
                // Notify is raised only on a real change, so setting the same path again does not
                // refresh the binding.
                if (_savePath != value)
                {
                    _savePath = value;
                    Notify("SavePath");
                }
            }
        }

        /// <summary>
        /// 刷新命令
        /// </summary>
        public System.Windows.Input.ICommand RefreshCmd
        {
            get { return _refreshCmd; }
        }

        /// <summary>
        /// 浏览命令
        /// </summary>
        public System.Windows.Input.ICommand SelectCmd
        {
            get { return _selectCmd; }
        }

        /// <summary>
        /// 读取录波信息方法
        /// </summary>
        /// <param name="o">参数对象</param>
        private void Refresh(object o)
        {
            // Without a connected device, Refresh does nothing and shows no shade.
            if (_recordService == null)
            {
                return;
            }
            // The ICancel is stored before the shade opens, so the shade's cancel button can reach
            // this read; the completion handler hides the shade again.
            _cancel = _recordService.BeginObtainWaveInfo();
            ShowShade(true, string.Format(Properties.Resources.Prompt_Reading, _dataName));
        }

        /// <summary>
        /// 弹出文件夹浏览窗体方法
        /// </summary>
        /// <param name="o">参数对象</param>
        private void Select(object o)
        {
            // The dialog starts at the parent folder of the current path; for "C:\Reports\Wave" it
            // opens at "C:\Reports".
            var directoryName = Path.GetDirectoryName(_savePath);
            var dialog = new System.Windows.Forms.FolderBrowserDialog
                {
                    Description = Properties.Resources.Generate_ExcelTitle,
                    SelectedPath = directoryName
                };
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // When the dialog is cancelled, the old save path is kept.
                SavePath = dialog.SelectedPath;
            }
        }

        /// <summary>
        /// 创建表头方法
        /// </summary>
        private void CreateColumns()
        {
            // Three headers, widths 70, 160 and 100, matching the three cells FillGridContent adds
            // to each row in the same order.
            var list = new List<DatagridHeader>
            {
                new DatagridHeader {HeaderDesc = Properties.Resources.Record_Index, ColumnWidth = 70},
                new DatagridHeader {HeaderDesc = Properties.Resources.Record_Time, ColumnWidth = 160},
                new DatagridHeader {HeaderDesc = Properties.Resources.Record_Description, ColumnWidth = 100}
            };
            AllSelectViewModel.CreateColumn(list);
        }

        /// <summary>
        /// 保存文件的本地路径
        /// </summary>
        private void InitSavePath()
        {
            // The default comes from the stored report directory, which a successful export writes
            // back.
            _savePath = AppConfig.DefaultReportDirectory;
        }

        /// <summary>
        /// 向表单填充内容
        /// </summary>
        /// <param name="recordInfo">录波文件信息集合</param>
        private void FillGridContent(IList<WaveFile> recordInfo)
        {
            // The grid is rebuilt from scratch on each call, so earlier selections are lost.
            AllSelectViewModel.RowCollection.Clear();
            for (var i = 0; i < recordInfo.Count; i++)
            {
                // Invalid files get a row that can neither be selected nor starts selected, so
                // they never reach an export; valid ones start checked.
                var rows = new AllSelectRowViewModel(null)
                {
                    ClickCmd = AllSelectViewModel.SelectedSingleCmd,
                    IsSelectEnable = recordInfo[i].IsValid,
                    IsSelect = recordInfo[i].IsValid
                };
                // The first cell shows the 1-based position, so the third file shows "3";
                // GetSelectRecord returns the same numbers.
                rows.CellCollection.Add(new TextBlockBaseViewModel((i + 1).ToString(CultureInfo.InvariantCulture), null));
                var number =
                    recordInfo[i].IsValid
                        ? recordInfo[i].TriggerTime.ToString(Properties.Resources.Format_DateTime)
                        : Properties.Resources.InvalidData;
                rows.CellCollection.Add(new TextBlockBaseViewModel(number, null));
                var number1 =
                    recordInfo[i].IsValid
                        ? recordInfo[i].Remark
                        : Properties.Resources.InvalidData;
                rows.CellCollection.Add(new TextBlockBaseViewModel(number1, null));
                AllSelectViewModel.RowCollection.Add(rows);
            }
            // Resets the header's select-all state after the rows are replaced.
            AllSelectViewModel.ResetAllSelectState();
        }

        /// <summary>
        /// 弹出遮罩层
        /// </summary>
        /// <param name="isShow">是否显示遮罩层</param>
        /// <param name="msg">遮罩层消息</param>
        private void ShowShade(bool isShow, string msg = "")
        {
            // Queued on the view's dispatcher without waiting, so callers on any thread return at
            // once.
            ThreadTransform.BeginInvoke(_view, () =>
                {
                    if (isShow)
                    {
                        // Shadow is set visible before the shade opens; the view refuses to close
                        // while it is visible.
                        _view.Shadow.Visibility = Visibility.Visible;
                        PromptService.ShowShade(CancelOperate, _view, msg);
                    }
                    else
                    {
                        // Shadow is hidden after the shade closes, which lets the window close
                        // again.
                        PromptService.CloseShadeImmediately();
                        _view.Shadow.Visibility = Visibility.Hidden;
                    }
                });
        }

        /// <summary>
        /// 数据返回后的回调方法
        /// </summary>
        /// <param name="sender">消息发送者</param>
        /// <param name="arg">异步回调事件参数类</param>
        private void OnObtainGroupBasicInfoCompleted(Object sender, AsyncCompletedEventArgs arg)
        {
            // A cancelled read leaves the grid as it was; an error shows a message and logs the
            // stack trace; in every case the shade is hidden.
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
                            PromptService.ShowExceptionMessageBox(Properties.Resources.Prompt_Warn, arg.Error.Message,
                                                      MessageBoxButton.OK,
                                                      MessageImage.Failed);
                            LoggingService.Warn(arg.Error.StackTrace);
                        }
                    }
                    ShowShade(false);
                }
                );
        }

        /// <summary>
        /// 导出文件进度变化方法
        /// </summary>
        /// <param name="sender">消息发送者</param>
        /// <param name="arg">进度异步事件参数</param>
        private void OnExportRecordProgressChanged(Object sender, ProgressChangedEventArgs arg)
        {
            ThreadTransform.Invoke(_view, () =>
                {
                    // UserState is expected as a string array: [0] is the file name and [1] is the
                    // stage, or the error text when the percentage is negative; arrays shorter
                    // than two are ignored.
                    var msgArray = (string[])arg.UserState;
                    if (msgArray.Length >= 2)
                    {
                        if (arg.ProgressPercentage >= 0)
                        {
                            // Stage names are matched case-insensitively; a stage other than
                            // "reading" or "generating" leaves the shade message unchanged.
                            if (msgArray[1].ToLowerInvariant() == "reading")     // Reading
                            {
                                PromptService.SetShadeMsg(string.Format(Properties.Resources.Export_Reading, msgArray[0], arg.ProgressPercentage));
                            }
                            else if (msgArray[1].ToLowerInvariant() == "generating") // Generating
                            {
                                PromptService.SetShadeMsg(string.Format(Properties.Resources.Export_Exporting, msgArray[0], arg.ProgressPercentage));
                            }
                        }
                        else
                        {
                            // A negative percentage, which the service sends as -1 for a failed
                            // file, shows the file name with its error text.
                            PromptService.SetShadeMsg(string.Format(Properties.Resources.Export_Error, msgArray[0], msgArray[1]));
                        }
                    }
                });
            
        }

        /// <summary>
        /// 导出文件完成回调方法
        /// </summary>
        /// <param name="sender">消息发送者</param>
        /// <param name="arg">异步回调事件参数类</param>
        private void OnExportRecordCompleted(Object sender, AsyncCompletedEventArgs arg)
        {
            // Runs on the view's dispatcher without waiting; the shade is hidden before any
            // message box.
            ThreadTransform.BeginInvoke(_view, () =>
            {
                ShowShade(false);
                // An error on a cancelled export shows no message box.
                if (!arg.Cancelled && arg.Error != null)
                {
                    PromptService.ShowExceptionMessageBox(Properties.Resources.Prompt_Warn, arg.Error.Message,
                                              MessageBoxButton.OK,
                                              MessageImage.Failed);
                    LoggingService.Warn(arg.Error.StackTrace);
                }
                else
                {
                    // Reached on success and on cancel, so the chosen path becomes the new default
                    // report directory in both cases.
                    AppConfig.DefaultReportDirectory = _savePath;
                }
                // The log is written in every case, failed, cancelled or successful.
                WriteOperateLog(arg, Properties.Resources.Export);
            }
            );
        }

        /// <summary>
        /// 获取选中行的记录
        /// </summary>
        /// <returns>选中行的记录的集合</returns>
        private List<int> GetSelectRecord()
        {
            // Returns 1-based row numbers; with the first and third rows checked the result is [1,
            // 3].
            var records = new List<int>();
            for (var i = 0; i < AllSelectViewModel.RowCollection.Count; i++)
            {
                if (AllSelectViewModel.RowCollection[i].IsSelect)
                {
                    records.Add(i + 1);
                }
            }
            return records;
        }

        /// <summary>
        /// 写操作日志方法
        /// </summary>
        /// <param name="arg">异步回调事件参数类</param>
        /// <param name="operateType">操作类型</param>
        private void WriteOperateLog(AsyncCompletedEventArgs arg, string operateType)
        {
            var device = OnlineConfigService.GetConnectedDeviceByUri(_tabUri);
            var onlineDevice = device != null ? device.OnlineDevice : null;
            // The model name stays empty when the device is no longer connected.
            var typeName = "";
            if (onlineDevice != null)
            {
                typeName = onlineDevice.ModelInfo.Model;
            }
            // Error is checked before Cancelled, so an error is logged as a failure even if the
            // operation was also cancelled.
            if (arg.Error != null)
            {
                LogMangerService.WriteOperateLog(string.Format(Properties.Resources.Log_Failed, operateType,
                                                                typeName, _dataName, arg.Error.Message));
            }
            else if (arg.Cancelled)
            {
                LogMangerService.WriteOperateLog(string.Format(Properties.Resources.Log_Cancel, operateType, typeName,
                                                                _dataName));
            }
            else
            {
                LogMangerService.WriteOperateLog(string.Format(Properties.Resources.Log_Success, operateType, typeName,
                                                                _dataName));
            }
        }

        /// <summary>
        /// 判断保存目录是否会重复文件
        /// </summary>
        /// <returns>如果没有重复文件返回真，否则弹出重复文件名</returns>
        private bool JudgeHasRepeatedFile()
        {
            var indexArray = GetSelectRecord();
            var repeatFileName = "";
            foreach (var index in indexArray)
            {
                // Each selected file is checked for both a .cfg and a .dat file with the same base
                // name in the save folder.
                var fileName = string.Format("{0}{1}", _recordService.WaveFiles[index - 1].FileName, ".cfg");
                var fileName1 = string.Format("{0}{1}", _recordService.WaveFiles[index - 1].FileName, ".dat");
                var filePath = Path.Combine(_savePath, fileName);
                var filePath1 = Path.Combine(_savePath, fileName1);
                if(File.Exists(filePath))
                {
                    if (string.IsNullOrEmpty(repeatFileName))
                    {
                        repeatFileName = fileName;
                    }
                    else
                    {
                        // Names are joined with "、"; if both files of "A" exist the list reads
                        // "A.cfg、A.dat".
                        repeatFileName = repeatFileName + "、" + fileName;
                    }
                }
                if (File.Exists(filePath1))
                {
                    if (string.IsNullOrEmpty(repeatFileName))
                    {
                        repeatFileName = fileName1;
                    }
                    else
                    {
                        repeatFileName = repeatFileName + "、" + fileName1;
                    }
                }
            }
            if (string.IsNullOrEmpty(repeatFileName))
            {
                // With no clash, export goes on without a prompt.
                return true;
            }
            var result = PromptService.ShowMessageBox(Properties.Resources.Prompt_Info, string.Format(Properties.Resources.Prompt_FileExit, repeatFileName), MessageBoxButton.YesNo, MessageImage.Ask);
            // Only an explicit Yes allows overwriting; a null result or No stops the export.
            return result != null && (bool)result;
        }

        /// <summary>
        /// 取消读取录波数据
        /// </summary>
        public void CancelOperate()
        {
            // _cancel is null until the first Refresh or Confirm; later it holds the most recent
            // operation, and only that one is cancelled.
            if (_cancel != null)
            {
                _cancel.Cancel();
            }
        }

        /// <summary>
        /// 点击确定导出录波文件
        /// </summary>
        /// <param name="o">参数对象</param>
        protected override void Confirm(object o)
        { 
            // With no row checked, Confirm does nothing.
            var indexList = GetSelectRecord();
            if (indexList.Count > 0)
            {
                var resultList = new List<int>();
                foreach (var index in indexList)
                {
                    // Turns 1-based row numbers into zero-based WaveFiles indices; [1, 3] becomes
                    // [0, 2].
                    resultList.Add(index - 1);
                }
                // The overwrite check comes before the export starts, so a No leaves the folder
                // untouched and shows no shade.
                if (!JudgeHasRepeatedFile())
                {
                    return;
                }
                _cancel = _recordService.BeginExportWaveFiles(resultList, _savePath);
                ShowShade(true, Properties.Resources.ExportRecord);
            }
        }

        /// <summary>
        /// 点击取消关闭导出窗体
        /// </summary>
        /// <param name="o">参数对象</param>
        protected override void Cancel(object o)
        { 
            _view.DialogResult = false;
            // If the shade is still visible, the view's closing handler cancels this close.
            _view.Close();
        }

        /// <summary>
        /// 用来检查命令是否有效，即控件是可用或不可用。 
        /// </summary>
        /// <param name="o">参数对象</param>
        /// <returns>若真，可以点击确定导出录波文件</returns>
        protected override bool CanConfirmExcute(object o)
        {
            // Confirm is enabled only while at least one row is checked.
            return AllSelectViewModel.SelectedRowCount > 0;
        }
    }
}
