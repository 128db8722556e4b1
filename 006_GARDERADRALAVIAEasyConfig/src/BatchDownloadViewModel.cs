/*
 * View model of a batch-download dialog. It loads an offline config file's groups and logic charts
 * into a selectable content grid. It also builds a list of download targets, added one at a time,
 * as a range from the form, or from a spreadsheet, and shows them in a second grid. Confirm turns
 * the selected groups and the target list into a BatchDownloader and starts it. Progress events
 * then update each target's row. _commList and DownLoadDevice.RowCollection are kept in the same
 * order, so position i in one is row i in the other, and _currentCommType locks all targets to one
 * comm type. The constructor loads the device before building the prompt, and the dialog also
 * exports blank spreadsheet templates for the imports.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.Toolkits.Interface;
using GARDERA.DRALAVIA.EasyConfig.Properties;
using GARDERA.ZENRIREX.Framework;
using Microsoft.Win32;


namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    ///     批量下载的视图模型
    /// </summary>
    internal class BatchDownloadViewModel : DialogBaseViewModel
    {
        /// <summary>
        /// modbus器件id最大可配置器件数量
        /// </summary>
        private const int DeviceMaxCount = 254;
        /// <summary>
        /// The dialog view this model asks for field validation, the target selection and the
        /// processing state, and whose comm type combo box it enables or disables.
        /// </summary>
        private readonly BatchDownloadView _downloadView;
        /// <summary>
        /// Set in GetDevice from the offline device of the loaded config file.
        /// </summary>
        private Uri               _rootUri;
        /// <summary>
        /// Comm type of the targets already listed, taken from the last added entry. CheckCommType
        /// compares it with the form's type so that all targets share one type, and Confirm and
        /// CanConfirmExcute choose their path by it.
        /// </summary>
        private CommType          _currentCommType;
        /// <summary>
        /// Download targets in the same order as DownLoadDevice.RowCollection: entry i belongs to
        /// grid row i. Remove and the progress handler both rely on this.
        /// </summary>
        private readonly List<CommunicationSettings> _commList;
        /// <summary>
        /// Token source whose token is passed into each download. Cancel cancels it and then
        /// replaces it.
        /// </summary>
        private CancellationTokenSource _cancelSource;
        /// <summary>
        /// Settings of the first target that reported progress in the current run. They are copied
        /// into AppConfig.CommSettings once a target reaches 100 and are then cleared.
        /// </summary>
        private CommunicationSettings _saveSettings;
        //记录成功的信息
        private Dictionary<int, bool> _resutDictionary;

        /// <summary>
        /// 下载状态信息
        /// </summary>
        private string _downloadPrompt;

        /// <summary>
        /// 新增单个添加命令
        /// </summary>
        private readonly DelegateCommand _addSingleCmd;
        /// <summary>
        /// 新增批量添加命令
        /// </summary>
        private readonly DelegateCommand _addMultiCmd;
        /// <summary>
        /// 移除添加命令
        /// </summary>
        private readonly DelegateCommand _removeCmd;
        /// <summary>
        /// 批量导入命令
        /// </summary>
        private readonly DelegateCommand _multiImportCmd;
        /// <summary>
        /// 导入文件MQTT编号命令
        /// </summary>
        private readonly DelegateCommand _multiImportDeviceRemoteCmd;
        /// <summary>
        /// 导出350空白模板命令
        /// </summary>
        private readonly DelegateCommand _exportRemoteIdTemplateCmd;
        /// <summary>
        /// 导出645空白模板命令
        /// </summary>
        private readonly DelegateCommand _export645IdTemplateCmd;
        /// <summary>
        /// 导入文件PQMQTT设备序列号命令
        /// </summary>
        private readonly DelegateCommand _multiImportPqSnCmd;
        /// <summary>
        /// 导出PQMQTT设备序列号空白模板命令
        /// </summary>
        private readonly DelegateCommand _exportPqSnTemplateCmd;

        #region Properties

        /// <summary>
        /// Selectable list of the loaded file's config groups and logic charts. Its selected rows
        /// feed QueryDataGroups.
        /// </summary>
        public AllSelectViewModel DownloadContent { get; private set; }

        /// <summary>
        /// Grid of download targets. Each row holds four cells: running number, identifier,
        /// progress bar and result text.
        /// </summary>
        public DataGridBaseViewModel DownLoadDevice { get; private set; }

        /// <summary>
        /// Form holding the comm type and parameters from which new targets are built.
        /// </summary>
        public ExtendCommDataViewModel CommData { get; private set; }

        /// <summary>
        /// Model and protocol of the offline device. It stays null unless GetDevice received a
        /// config file URI.
        /// </summary>
        public DeviceModelInfo ModelInfo { get; private set; }

        /// <summary>
        /// Recomputed on every read, and each read rewrites SkipToWrite flags of logic chart
        /// groups. Confirm therefore reads it once and reuses that list.
        /// </summary>
        public List<ParamConfigGroup> GenerateDataGroups
        {
            get { return QueryDataGroups(); }
        }

        /// <summary>
        /// Prompt text built by InitialPrompt from the model name and its options.
        /// </summary>
        public string DeviceModel { get; set; }

        /// <summary>
        /// Status text shown after a run. The setter raises the change notification so the bound
        /// view refreshes.
        /// </summary>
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
        /// Compares the protocol case-insensitively, so "DLT645" and "dlt645" both give true. It
        /// reads ModelInfo, so it needs GetDevice to have set it.
        /// </summary>
        public bool IsDlt645
        {
            get { return ModelInfo.Protocol.ToLowerInvariant() == "dlt645"; }
        }

        /// <summary>
        /// Each command property returns the same DelegateCommand instance built in the
        /// constructor, typed as ICommand for binding.
        /// </summary>
        public ICommand AddSingleCmd
        {
            get { return _addSingleCmd; }
        }

        public ICommand AddMultiCmd
        {
            get { return _addMultiCmd; }
        }

        public ICommand RemoveCmd
        {
            get { return _removeCmd; }
        }

        public ICommand MultiImportCmd
        {
            get { return _multiImportCmd; }
        }

        public ICommand MultiImportDeviceRemoteCmd
        {
            get { return _multiImportDeviceRemoteCmd; }
        }

        /// <summary>
        /// This property exposes the command that runs ExportRemoteIdTemplate.
        /// </summary>
        public ICommand ExportBlankTemplateCmd
        {
            get { return _exportRemoteIdTemplateCmd; }
        }

        public ICommand MultiImportPqSnCmd
        {
            get { return _multiImportPqSnCmd; }
        }

        public ICommand ExportPqSnTemplateCmd
        {
            get { return _exportPqSnTemplateCmd; }
        }

        /// <summary>
        /// This property exposes the command that runs Export645IdTemplate.
        /// </summary>
        public ICommand ExportBlank645TemplateCmd
        {
            get { return _export645IdTemplateCmd; }
        }
        #endregion Properties


        #region Commands
        /// <summary>
        /// 单个添加
        /// </summary>
        /// <param name="o"></param>
        private void AddSingle(object o)
        {
            // A new target may only be added while the grid is empty or while the form's comm type
            // matches the type already listed.
            if (!CheckCommType())
            {
                PromptService.ShowMessageBox(Resources.Prompt_Info, Resources.Prompt_SingleCommType,
                                                    MessageBoxButton.OK, MessageImage.Information);
                return;
            }
            // QualatiaModbus and UserDefined allow only one target. Every other type allows up to
            // DeviceMaxCount.
            if (CommData.CommEnum == CommType.QualatiaRtu || CommData.CommEnum == CommType.UserDefined)
            {
                if (_commList.Count >= 1)
                {
                    PromptService.ShowMessageBox(Resources.Prompt_Info, string.Format(Resources.Prompt_DevExceed, 1),
                                                        MessageBoxButton.OK, MessageImage.Information);
                    return;
                }
            }
            else if(_commList.Count >= DeviceMaxCount)
            {
                PromptService.ShowMessageBox(Resources.Prompt_Info, string.Format(Resources.Prompt_DevExceed, DeviceMaxCount),
                                                    MessageBoxButton.OK, MessageImage.Information);
                return;
            }
            // The settings come from the current form. The duplicate check uses the key that fits
            // their comm type, and the prompt below names that same key.
            var comm = CommData.GetCommParam();
            string commParam;
            if (CheckCommExist(comm))
            {
                // The prompt names the duplicate key: the IP for Modbus TCP, the registration code
                // for the socket bridge types, and the device ID for all others.
                if (comm.CommunicationType == CommType.ModbusTcp)
                {
                    commParam = comm.EthernetConfig.IpAddr;
                    PromptService.ShowMessageBox(Resources.Prompt_Info, string.Format(Resources.Prompt_DevExist_IP, commParam),
                                                        MessageBoxButton.OK, MessageImage.Information);
                }
                else if(comm.CommunicationType == CommType.SocketBridgeModbusTcp || comm.CommunicationType == CommType.SocketBridgeRtu)
                {
                    commParam = comm.SocketBridgeConfig.RegistrationCode;
                    PromptService.ShowMessageBox(Resources.Prompt_Info, string.Format(Resources.Prompt_DevExist_RegisterBytes, commParam),
                                                        MessageBoxButton.OK, MessageImage.Information);
                }
                else
                {
                    commParam = comm.DeviceId.ToString();
                    PromptService.ShowMessageBox(Resources.Prompt_Info, string.Format(Resources.Prompt_DevExist_ID, commParam),
                                                       MessageBoxButton.OK, MessageImage.Information);

                }
                return;
            }
            // The entry is appended before the row is built, so the running number equals the new
            // list count, for example 3 for the third target.
            _commList.Add(comm);
            _currentCommType = comm.CommunicationType;
            var row = new RowBaseViewModel();
            row.CellCollection.Add(new TextBlockBaseViewModel(_commList.Count.ToString(), null));
            // The identifier cell shows the same key that CheckCommExist and
            // LoaderOnProgressChanged match on for this type.
            if (comm.CommunicationType == CommType.ModbusTcp)
            {
                row.CellCollection.Add(new TextBlockBaseViewModel(comm.EthernetConfig.IpAddr, null));
            }
            else if (comm.CommunicationType == CommType.SocketBridgeModbusTcp || comm.CommunicationType == CommType.SocketBridgeRtu)
            {
                var regCode  = comm.SocketBridgeConfig.RegistrationCode;
                row.CellCollection.Add(new TextBlockBaseViewModel(regCode, null));
            }
            else
            {
                row.CellCollection.Add(new TextBlockBaseViewModel(comm.DeviceId.ToString(), null));
            }
            // Cells 2 and 3 are the progress bar and result text, which SetDeviceInfoDefault and
            // LoaderOnProgressChanged address by index.
            row.CellCollection.Add(new ProgressViewModel(null, ""));
            row.CellCollection.Add(new TextBlockBaseViewModel(Resources.BatchDownLoad_UnLoad, null));
            DownLoadDevice.RowCollection.Add(row);
            // Disables the comm type combo box now that the grid holds a row.
            RefreshCommTypeComboBoxEnableState();
        }

        /// <summary>
        /// 当前模式校验是否通过
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        private bool CanAddSingle(object o)
        {
            // Asks the view to validate the form fields of the selected comm type. Any type
            // without a branch here, such as Dlt645RemoteRtu or PqMqttModbusTcp, keeps the command
            // disabled.
            var result = false;
            if (CommData.CommEnum == CommType.ModbusTcp)
            {
                result = _downloadView.CheckSingleNetValidate();
            }
            else if(CommData.CommEnum == CommType.ModbusRtu || CommData.CommEnum == CommType.Infrared || CommData.CommEnum == CommType.UserDefined)
            {
                result = _downloadView.CheckSingleSerialValidate();
            }
            else if(CommData.CommEnum == CommType.TcpRtu)
            {
                result = _downloadView.CheckSingleTcpRtuValidate();
            }
            else if(CommData.CommEnum == CommType.RemoteRtu)
            {
                result = _downloadView.CheckSingleRemoteRtuValidta();
            }
            else if (CommData.CommEnum == CommType.QualatiaRtu)
            {
                result = _downloadView.CheckSingleQualatiaParam();
            }
            else if (CommData.CommEnum == CommType.SocketBridgeModbusTcp)
            {
                result = _downloadView.CheckSingleSocketBridgeModbusTcpParam();
            }
            else if (CommData.CommEnum == CommType.SocketBridgeRtu)
            {
                result = _downloadView.CheckSingleSocketBridgeRtuParam();
            }
            return result;
        }
        /// <summary>
        /// 批量添加
        /// </summary>
        /// <param name="o"></param>
        private void AddMulti(object o)
        {
            if (!CheckCommType())
            {
                PromptService.ShowMessageBox(Resources.Prompt_Info, Resources.Prompt_SingleCommType,
                                                MessageBoxButton.OK, MessageImage.Information);
                return;
            }
            // Expands the form's range into one settings object per target.
            var comms = CommData.GetCommParams();
            // The cap counts the listed targets plus the new ones. With 250 listed and 5 new, the
            // total of 255 exceeds 254 and nothing is added.
            if (_commList.Count + comms.Count > DeviceMaxCount)
            {
                PromptService.ShowMessageBox(Resources.Prompt_Info, string.Format(Resources.Prompt_DevExceed, DeviceMaxCount.ToString()),
                                                  MessageBoxButton.OK, MessageImage.Information);
                return;
            }
            // Only the first new entry that clashes with a listed target is reported, and then the
            // whole batch is dropped.
            var existComm = CheckCommExist(comms);
            string commParam;
            if (existComm != null)
            {
                // Only Modbus TCP names the IP in the prompt; every other type names the device
                // ID.
                if (existComm.CommunicationType == CommType.ModbusTcp)
                {
                    commParam = existComm.EthernetConfig.IpAddr;
                    PromptService.ShowMessageBox(Resources.Prompt_Info, string.Format(Resources.Prompt_DevExist_IP, commParam),
                                                        MessageBoxButton.OK, MessageImage.Information);
                }
                else
                {
                    commParam = existComm.DeviceId.ToString();
                    PromptService.ShowMessageBox(Resources.Prompt_Info, string.Format(Resources.Prompt_DevExist_ID, commParam),
                                                        MessageBoxButton.OK, MessageImage.Information);

                }
                return;
            }
            // Every new entry is appended in form order, each with its own row and running number.
            foreach (var comm in comms)
            {
                _commList.Add(comm);
                _currentCommType = comm.CommunicationType;
                var row = new RowBaseViewModel();
                row.CellCollection.Add(new TextBlockBaseViewModel(_commList.Count.ToString(), null));
                // Modbus TCP rows show the IP; all other rows show the device ID.
                row.CellCollection.Add(comm.CommunicationType == CommType.ModbusTcp
                                           ? new TextBlockBaseViewModel(comm.EthernetConfig.IpAddr, null)
                                           : new TextBlockBaseViewModel(comm.DeviceId.ToString(), null));
                row.CellCollection.Add(new ProgressViewModel(null, ""));
                row.CellCollection.Add(new TextBlockBaseViewModel(Resources.BatchDownLoad_UnLoad, null));
                DownLoadDevice.RowCollection.Add(row);
            }
            RefreshCommTypeComboBoxEnableState();
        }

        /// <summary>
        /// 批量添加
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        private bool CanAddMulti(object o)
        {
            // Each branch delegates to the view's range validation for that comm type. Any type
            // not named here yields false.
            if (CommData.CommEnum == CommType.ModbusTcp)
            {
                return _downloadView.CheckMultiNetValidate();
            }
            if (CommData.CommEnum == CommType.ModbusRtu || CommData.CommEnum == CommType.Infrared || CommData.CommEnum == CommType.UserDefined)
            {
                return _downloadView.CheckMultiSerialValidate();
            }
            return CommData.CommEnum == CommType.TcpRtu ? _downloadView.CheckMultiTcpRtuValidate() : (CommData.CommEnum == CommType.RemoteRtu) && _downloadView.CheckMultiRemoteRtuValidtate();
        }
        /// <summary>
        /// 移除
        /// </summary>
        /// <param name="o"></param>
        private void Remove(object o)
        {
            // Copies the view's selection into an array so the removal loop walks a fixed
            // snapshot.
            var items = _downloadView.CheckSelectDevice();
            var selectedCellArray = new RowBaseViewModel[items.Count];
            int i = 0;
            foreach (RowBaseViewModel t in items)
            {
                selectedCellArray[i] = t;
                i++;
            }
            for (int j = 0; j < selectedCellArray.Length; j++)
            {
                // The index is read before the row is removed, and the same position is then
                // removed from _commList, which keeps both lists aligned.
                int index = DownLoadDevice.RowCollection.IndexOf(selectedCellArray[j]);
                DownLoadDevice.RowCollection.Remove(selectedCellArray[j]);
                _commList.RemoveAt(index);
            }
            // Renumbers the first cell of each remaining row from 1. Removing row 2 of three
            // leaves rows numbered 1 and 2.
            int m = 1;
            foreach (var row in DownLoadDevice.RowCollection)
            {
                if (row != null && row.CellCollection.Count > 0)
                {
                    var index = row.CellCollection[0] as TextBlockBaseViewModel;
                    if (index != null)
                    {
                        index.ContentStr = m.ToString();
                        m++;
                    }
                }
            }
            // Once the grid is empty the combo box is enabled again, and CheckCommType accepts any
            // type.
            RefreshCommTypeComboBoxEnableState();
        }
        /// <summary>
        /// 移除弹出窗口才可移除
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        private bool CanRemove(object o)
        {
            // Enabled only while the view reports at least one selected target row.
            return _downloadView.CheckSelectDevice().Count > 0;
        }
        /// <summary>
        /// 导入xlsx
        /// </summary>
        /// <param name="o"></param>
        private void MultiImport(object o)
        {
            if (!CheckCommType())
            {
                PromptService.ShowMessageBox(Resources.Prompt_Info, Resources.Prompt_SingleCommType,
                                                MessageBoxButton.OK, MessageImage.Information);
                return;
            }
            // The filter offers both .xls and .xlsx workbooks.
            var dialog = new OpenFileDialog
                             {
                                 Filter = "Excel 工作簿(*.xls,*.xlsx)|*.xls;*.xlsx"
                             };
            var result = dialog.ShowDialog();
            var referenceFile = dialog.FileName;
            // The nullable dialog result is cast to bool. On cancel nothing is imported, but the
            // combo box state is still refreshed below.
            if ((bool) result)
            {
                var ucRemark = string.Empty;
                // Reads the ID list from the chosen workbook, passing the literal 模板. On failure
                // the service returns null, and its remark is shown instead.
                var ippdIdList = BusinessInstanceCreator.Instance<IAddrListService>().GetAddressList(referenceFile, "模板", out ucRemark);
                if (ippdIdList != null)
                {
                    foreach (var ippdId in ippdIdList)
                    {
                        var comm = CommData.GetCommParam();
                        comm.DeviceId = null;
                        // Each spreadsheet row gets fresh settings from the current form, with
                        // only the ID and timeouts replaced. The ID is stored as Confirm reads it:
                        // a DL/T 645 address as ulong, a Modbus ID as byte (Parse throws beyond).
                        comm.DeviceId = IsDlt645 ? (object)ulong.Parse(ippdId) : byte.Parse(ippdId);
                        comm.ReadTimeout = AppConfig.CommSettings.ReadTimeout;
                        comm.WriteTimeout = AppConfig.CommSettings.WriteTimeout;
                        // Entries whose ID is already listed are skipped without a prompt.
                        if (!CheckCommExist(comm))
                        {
                            _commList.Add(comm);
                            _currentCommType = comm.CommunicationType;
                            var row = new RowBaseViewModel();
                            row.CellCollection.Add(new TextBlockBaseViewModel(_commList.Count.ToString(), null));
                            row.CellCollection.Add(comm.CommunicationType == CommType.ModbusTcp
                                                       ? new TextBlockBaseViewModel(comm.EthernetConfig.IpAddr, null)
                                                       : new TextBlockBaseViewModel(comm.DeviceId.ToString(), null));
                            row.CellCollection.Add(new ProgressViewModel(null, ""));
                            row.CellCollection.Add(new TextBlockBaseViewModel(Resources.BatchDownLoad_UnLoad, null));

                            DownLoadDevice.RowCollection.Add(row);
                        }
                    }
                }
                else
                {
                    PromptService.ShowMessageBox(Resources.Prompt_Info, ucRemark, MessageBoxButton.OK, MessageImage.Information);
                }
            }
            RefreshCommTypeComboBoxEnableState();
        }
        /// <summary>
        /// 导入是否可用
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        private bool CanImport(object o)
        {
            // Both spreadsheet import commands stay enabled at all times; the comm type check runs
            // inside the handlers.
            return true;
        }
        /// <summary>
        /// 导入350 IDs文件
        /// </summary>
        /// <param name="o"></param>
        private void MultiDeviceRemoteCmdImport(object o)
        {
            if (!CheckCommType())
            {
                PromptService.ShowMessageBox(Resources.Prompt_Info, Resources.Prompt_SingleCommType,
                                                MessageBoxButton.OK, MessageImage.Information);
                return;
            }
            var dialog = new OpenFileDialog
                             {
                                 Filter = "Excel 工作簿(*.xls,*.xlsx)|*.xls;*.xlsx"
                             };
            var result = dialog.ShowDialog();
            var referenceFile = dialog.FileName;
            if ((bool) result)
            {
                var ucRemark = string.Empty;
                // Reads pairs from the workbook: each key becomes the gateway client ID and each
                // value the device ID.
                var ippdIdList = BusinessInstanceCreator.Instance<IAddrListService>().GetDevRomoteAddressList(referenceFile, "模板", out ucRemark);
                if (ippdIdList != null)
                {
                    foreach (var mapItem in ippdIdList)
                    {
                        var comm = CommData.GetCommParam();
                        comm.DeviceId = null;
                        // byte.Parse throws on text that is not a number from 0 to 255, which
                        // stops the import at that pair. Pairs added before it stay in the list.
                        comm.DeviceId = byte.Parse(mapItem.Value);
                        comm.RcMqttConfig.SmartGateClientId = mapItem.Key;
                        comm.ReadTimeout = AppConfig.CommSettings.ReadTimeout;
                        comm.WriteTimeout = AppConfig.CommSettings.WriteTimeout;
                        // With RemoteRtu as the form type, a pair counts as a duplicate only when
                        // both the gateway client ID and the device ID match a listed target.
                        if (!CheckCommExist(comm))
                        {
                            _commList.Add(comm);
                            _currentCommType = comm.CommunicationType;
                            var row = new RowBaseViewModel();
                            row.CellCollection.Add(new TextBlockBaseViewModel(_commList.Count.ToString(), null));
                            // The row shows the gateway client ID instead of the device ID.
                            row.CellCollection.Add(new TextBlockBaseViewModel(comm.RcMqttConfig.SmartGateClientId, null));
                            row.CellCollection.Add(new ProgressViewModel(null, ""));
                            row.CellCollection.Add(new TextBlockBaseViewModel(Resources.BatchDownLoad_UnLoad, null));
                            DownLoadDevice.RowCollection.Add(row);
                        }
                    }
                }
                else
                {
                    PromptService.ShowMessageBox(Resources.Prompt_Info, ucRemark, MessageBoxButton.OK, MessageImage.Information);
                }
            }
            RefreshCommTypeComboBoxEnableState();
        }
        /// <summary>
        /// 导入PQMQTT设备序列号文件
        /// </summary>
        /// <param name="o"></param>
        private void MultiImportPqSn(object o)
        {
            if (!CheckCommType())
            {
                PromptService.ShowMessageBox(Resources.Prompt_Info, Resources.Prompt_SingleCommType,
                                                MessageBoxButton.OK, MessageImage.Information);
                return;
            }
            var dialog = new OpenFileDialog
                             {
                                 Filter = "Excel 工作簿(*.xls,*.xlsx)|*.xls;*.xlsx"
                             };
            var result = dialog.ShowDialog();
            var referenceFile = dialog.FileName;
            if ((bool)result)
            {
                var ucRemark = string.Empty;
                // This call takes only the file; no sheet name is passed.
                var ippdIdList = BusinessInstanceCreator.Instance<IAddrListService>().GetPqMqttSerialNumberList(referenceFile, out ucRemark);
                if (ippdIdList != null)
                {
                    foreach (var sn in ippdIdList)
                    {
                        var comm = CommData.GetCommParam();
                        // Every serial-number target gets the fixed device ID 255. The serial
                        // number itself is kept in SmartGateClientId, which the duplicate check
                        // and the progress handler match on.
                        comm.DeviceId = 255;
                        comm.RcMqttConfig.SmartGateClientId = sn;
                        comm.ReadTimeout = AppConfig.CommSettings.ReadTimeout;
                        comm.WriteTimeout = AppConfig.CommSettings.WriteTimeout;
                        if (!CheckCommExist(comm))
                        {
                            _commList.Add(comm);
                            _currentCommType = comm.CommunicationType;
                            var row = new RowBaseViewModel();
                            row.CellCollection.Add(new TextBlockBaseViewModel(_commList.Count.ToString(), null));
                            row.CellCollection.Add(new TextBlockBaseViewModel(comm.RcMqttConfig.SmartGateClientId, null));
                            row.CellCollection.Add(new ProgressViewModel(null, ""));
                            row.CellCollection.Add(new TextBlockBaseViewModel(Resources.BatchDownLoad_UnLoad, null));
                            DownLoadDevice.RowCollection.Add(row);
                        }
                    }
                }
                else
                {
                    PromptService.ShowMessageBox(Resources.Prompt_Info, ucRemark, MessageBoxButton.OK, MessageImage.Information);
                }
            }
            RefreshCommTypeComboBoxEnableState();
        }
        /// <summary>
        /// 导出PQMQTt空白设备序列号模板文件
        /// </summary>
        /// <param name="o"></param>
        private void ExportPqSnTemplate(object o)
        {
            // The save dialog opens in the default config directory, and its filter formats to
            // Excel(*.xls)|*.xls.
            var saveDialog = new SaveFileDialog
            {
                InitialDirectory = AppConfig.DefaultConfigFileDirectory,
                Filter = string.Format("Excel(*.{0})|*.{0}", "xls"),
                FileName = Resources.Pq_Mqtt_Downlaod_Template
            };
            // ShowDialog returns a nullable bool; only an explicit false ends the export here.
            if (saveDialog.ShowDialog() == false)
            {
                return;
            }
            // FileNames[0] is the path chosen in the dialog.
            var fileName = saveDialog.FileNames[0];
            var blankTemplateService = BusinessInstanceCreator.Instance<IBlankIdTemplateService>();
            // The service writes the blank template to that path and reports success as a bool;
            // either outcome is shown to the user.
            if (!blankTemplateService.GeneratePqMqttSerialNumberTemplate(fileName))
            {
                PromptService.ShowMessageBox(Resources.Prompt_Warn, Resources.IDTemplate_ExportFail,
                                                  MessageBoxButton.OK, MessageImage.Information);
                return;
            }
            PromptService.ShowMessageBox(Resources.Prompt_Info, Resources.IDTemplate_ExportSuccess,
                                                 MessageBoxButton.OK, MessageImage.Information);
        }


        #endregion Commands

        #region Constructor
        /// <summary>
        /// Construction order matters. DownloadContent must exist before CreateColumns, CommData
        /// before GetDevice calls InitialProtocol on it, and GetDevice must set ModelInfo before
        /// InitialPrompt reads it.
        /// </summary>
        public BatchDownloadViewModel(BatchDownloadView view,Uri nodeUri)
        {
            _downloadView = view;
            DownloadContent = new AllSelectViewModel(view.SelectView)
                                  {
                                      IsAllSelectedEnable = true
                                  };
            _resutDictionary = new Dictionary<int, bool>();
            DownloadPrompt = "";
            CreateColumns();
            DownLoadDevice = new DataGridBaseViewModel();
            CommData = new ExtendCommDataViewModel();
            //添加命令
            _addSingleCmd = new DelegateCommand(AddSingle,CanAddSingle);
            //批量添加命令
            _addMultiCmd = new DelegateCommand(AddMulti, CanAddMulti);
            //移除命令
            _removeCmd = new DelegateCommand(Remove, CanRemove);
            //多项导入命令
            _multiImportCmd = new DelegateCommand(MultiImport,CanImport);
            //MQTT编号批量导入命令
            _multiImportDeviceRemoteCmd = new DelegateCommand(MultiDeviceRemoteCmdImport, CanImport);
            _commList = new List<CommunicationSettings>();
            //导出350空白模板
            _exportRemoteIdTemplateCmd = new DelegateCommand(ExportRemoteIdTemplate);
            //导出645空白模板
            _export645IdTemplateCmd = new DelegateCommand(Export645IdTemplate);
            //导出设备序列号空白模板命令
            _exportPqSnTemplateCmd = new DelegateCommand(ExportPqSnTemplate);
            //批量导入设备序列号命令
            _multiImportPqSnCmd = new DelegateCommand(MultiImportPqSn);
            
            // First token source for downloads; Cancel replaces it after each cancellation.
            _cancelSource = new CancellationTokenSource();
            //获取通讯参数
            GetDevice(nodeUri);

            //初始化文本显示
            InitialPrompt();
        }
        #endregion Constructor

        #region Override
        protected override void Confirm(object o)
        {
            // Reads the selected groups once, since each read of GenerateDataGroups rewrites
            // SkipToWrite flags.
            var workModeData = GenerateDataGroups;
            // Nothing happens without at least one target and one selected group.
            if (_commList.Count > 0 && workModeData.Count > 0)
            {
                var configList = new List<string>();
                // Fills configList with the top-level writable items. The confirm view lists them
                // before anything is sent.
                GetConfigList(workModeData,configList);
                if (PromptService.ShowConfirmView(configList))
                {
                    // Marks the view as processing, so Cancel stops the run instead of closing the
                    // dialog.
                    _downloadView.SetProcessing(true,false);
                    // Clears the progress and result cells, and a fresh success record follows, so
                    // counts from an earlier run are not carried over.
                    SetDeviceInfoDefault();
                    DownloadPrompt = "";
                    _resutDictionary = new Dictionary<int, bool>();
                    var service = new BatchDownloadService();
                    BatchDownloader loader = null;
                    // The Modbus TCP, socket bridge and MQTT branches pass the whole settings list
                    // to the service. In the MQTT condition, && binds tighter than ||, so the
                    // gateway check applies to RemoteRtu only. RemoteRtu targets all on gateway G1
                    // fall to the last branch; one target on G2 sends the list here.
                    if (_currentCommType == CommType.ModbusTcp)
                    {
                        //网口下载
                        loader = service.BuildBatchDownloader(ModelInfo.Protocol, _commList);
                    }
                    else if (_currentCommType == CommType.SocketBridgeModbusTcp ||
                             _currentCommType == CommType.SocketBridgeRtu)
                    {
                        loader = service.BuildBatchDownloader(ModelInfo.Protocol, _commList);
                    }
                    else if (_currentCommType == CommType.Dlt645RemoteRtu || _currentCommType == CommType.PqMqttModbusTcp ||
                             _currentCommType == CommType.RemoteRtu && _commList.Any(comm => comm.RcMqttConfig.SmartGateClientId != _commList[0].RcMqttConfig.SmartGateClientId))
                    {
                        //IPPD私网MQTT通讯批量下载; targets on different gateways each through their own
                        loader = service.BuildBatchDownloader(ModelInfo.Protocol, _commList);
                    }
                    else
                    {
                        // For serial, infrared and remote links on one gateway, one downloader is
                        // built from the last target's settings together with every target's
                        // DeviceId. This relies on all targets sharing one comm type, which
                        // CheckCommType enforces.
                        var lastComm = _commList[_commList.Count - 1];
                        //如果是645的话 ID是6字节
                        if (ModelInfo.Protocol.ToLowerInvariant() == "dlt645")
                        {
                            //把所有通讯列表的ID提出来
                            IList<ulong> idList1 = _commList.Select(comm => (ulong)comm.DeviceId).ToList();
                            //使用第一种方案
                            loader = service.BuildBatchDownloader(ModelInfo.Protocol, lastComm, idList1);
                        }
                        else
                        {
                            //把所有通讯列表的ID提出来
                            IList<byte> idList1 = _commList.Select(comm => (byte) comm.DeviceId).ToList();
                            // The casts above unbox DeviceId, which succeeds only when the stored
                            // object is exactly byte or ulong. Each ID list holds one ID per
                            // target in list order.
                            loader = service.BuildBatchDownloader(ModelInfo.Protocol, lastComm, idList1);
                        }

                    }
                    // The handlers are attached before BeginDownload, so events raised once the
                    // run starts reach this view model.
                    loader.ConnectionValidating += LoaderOnConnectionValidating;
                    loader.ProgressChanged += LoaderOnProgressChanged;
                    loader.DownloadCompleted += LoaderOnDownloadCompleted;
                    try
                    {
                        // The current token lets Cancel stop this run. An exception thrown while
                        // starting is shown to the user and its stack trace is logged.
                        service.BeginDownload(loader, ModelInfo, workModeData, _cancelSource.Token);
                    }
                    catch(Exception exception)
                    {
                        PromptService.ShowExceptionMessageBox(Resources.Prompt_Warn, exception.Message,
                                                                   MessageBoxButton.OK, MessageImage.Warn);
                        LoggingService.Warn(exception.StackTrace);
                    }
                }
            }
        }
        protected override void Cancel(object o)
        {
            // While a run is in progress Cancel stops it and keeps the dialog open; otherwise it
            // closes the dialog.
            if (_downloadView.IsProcessing)
            {
                _cancelSource.Cancel();
                _downloadView.SetProcessing(true, true);
                // A cancelled token stays cancelled, so a new source is needed or the next run
                // would receive a token that is already cancelled.
                _cancelSource = new CancellationTokenSource();
            }
            else
            {
                _downloadView.Close();
            }
        }

        protected override bool CanConfirmExcute(object o)
        {
            // Re-checks the view's parameters for the listed comm type, then requires at least one
            // target and one selected content row. Types without a check here go straight to that
            // final test.
            if (_currentCommType == CommType.ModbusTcp && !_downloadView.CheckNetParam())
            {
                return false;
            }
            if (_currentCommType == CommType.TcpRtu && !_downloadView.CheckTcpRtuParam())
            {
                return false;
            }
            if (_currentCommType == CommType.RemoteRtu && !_downloadView.CheckRemoteRtuParam())
            {
                return false;
            }
            if (_currentCommType == CommType.QualatiaRtu && !_downloadView.CheckQualatiaParam())
            {
                return false;
            }
            if (_currentCommType == CommType.SocketBridgeModbusTcp && !_downloadView.CheckSocketBridgeModbusTcpParam())
            {
                return false;
            }
            if (_currentCommType == CommType.SocketBridgeRtu && !_downloadView.CheckSocketBridgeRtuParam())
            {
                return false;
            }
            return _commList.Count > 0 && DownloadContent.SelectedRowCount > 0;
        }
        #endregion Override


        #region Privates Methods
        /// <summary>
        /// Two columns for the content grid: item name at width 450 and detail at width 200.
        /// </summary>
        private void CreateColumns()
        {
            var headers = new List<DatagridHeader>
                              {
                                  new DatagridHeader {HeaderDesc = Resources.AllSelected_Item, ColumnWidth = 450},
                                  new DatagridHeader {HeaderDesc = Resources.AllSelected_Detail, ColumnWidth = 200}
                              };
            DownloadContent.CreateColumn(headers);
        }

        private void GetDevice(Uri uri)
        {
            // Only config file node URIs are loaded. For any other URI ModelInfo stays null, and
            // InitialPrompt and IsDlt645 would throw.
            if(uri.HostKind == Uri.UriHostKind.ConfigFile)
            {
                // Loads the config file for the node and takes its offline device's URI, model
                // info and editing groups.
                var configFile = OfflineConfigService.GetConfigFileByUri(uri);
                _rootUri = configFile.OfflineDevice.Uri;
                ModelInfo = configFile.OfflineDevice.ModelInfo;
                // CommData gets the model and protocol before any target is built from it.
                CommData.InitialProtocol(ModelInfo.Model,ModelInfo.Protocol);
                FillGrid(configFile.OfflineDevice.EditingConfigDict);
            }
        }

        private void FillGrid(Dictionary<Uri,ParamConfigGroup> goupGroups)
        {
            // Each group becomes one or more rows in the content grid; null groups are skipped.
            foreach (var kvp in goupGroups)
            {
                var group = kvp.Value;
                if(group != null)
                {
                    // A group whose first item is a LogicChartConfig is listed chart by chart,
                    // with one selectable row per chart keyed by the chart's URI. Every item of
                    // the group is cast to LogicChartConfig.
                    if(group.GroupData.Count > 0 && group.GroupData[0] is LogicChartConfig)
                    {
                        foreach (ParameterConfig config in group.GroupData)
                        {
                            var chartConfig = (LogicChartConfig)config;
                            var row = new AllSelectRowViewModel(chartConfig.Uri)
                                          {
                                              ClickCmd = DownloadContent.SelectedSingleCmd, IsSelectEnable= true
                                          };
                            string key;
                            if (string.IsNullOrEmpty(chartConfig.ChartName))
                            {
                                // The key joins the group name and chart name with Path.Combine,
                                // so group Logic and chart A give Logic\A on Windows. An unnamed
                                // chart gets the unknown-logic resource text.
                                key = Path.Combine(GetConfigGroupName(group.Uri),Resources.BatchDownLoad_UnknowLogic);
                            }
                            else
                            {
                                key = Path.Combine(GetConfigGroupName(group.Uri), chartConfig.ChartName);
                            }
                            row.CellCollection.Add(new TextBlockBaseViewModel(key, null));
                            // The detail cell of a chart row is left empty.
                            row.CellCollection.Add(new TextBlockBaseViewModel("", null));
                            DownloadContent.RowCollection.Add(row);
                        }
                    }
                    else
                    {
                        // Any other group gives one row keyed by the group URI, showing its name
                        // and description.
                        var row = new AllSelectRowViewModel(group.Uri)
                                      {
                                          ClickCmd = DownloadContent.SelectedSingleCmd,
                                          IsSelectEnable = true
                                      };
                        //通讯参数是不需要展示给用户的
                        if (group.Tag != null && group.Tag.ToLowerInvariant() == "commparam")
                        {
                            // Groups tagged commparam, in any letter case, start unselected.
                            row.IsSelect = false;
                        }
                        row.CellCollection.Add(new TextBlockBaseViewModel(GetConfigGroupName(group.Uri), null));
                        row.CellCollection.Add(new TextBlockBaseViewModel(group.Description, null));
                        DownloadContent.RowCollection.Add(row);
                    }
                }
            }
            // Recomputes the select-all state after all rows are added.
            DownloadContent.ResetAllSelectState();
        }

        private void InitialPrompt()
        {
            var optionString = "";
            // Appends the option type value for each support option of the model that ModelInfo
            // lists. If the service instance is null, no option text is added.
            var manageService = BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>();
            if (manageService != null)
            {
                var options = manageService.GetSupportOptions(ModelInfo.Model);
                foreach (var opt in options)
                {
                    if (ModelInfo.OptionType.ContainsKey(opt.Name))
                    {
                        optionString += ModelInfo.OptionType[opt.Name];
                    }
                }
            }
            var model = ModelInfo.Model;
            if(!string.IsNullOrEmpty(optionString))
            {
                //剩余电流式不需要-
                if(ModelInfo.Model.StartsWith("IPD"))
                {
                    model = ModelInfo.Model + optionString;
                }
                else
                {
                    model = ModelInfo.Model + "-" + optionString;
                }
            }
            // The model text fills the placeholder of the prompt resource.
            DeviceModel = string.Format(Resources.BatchDownLoad_Prompt,model);
        }

        private string GetConfigGroupName(Uri groupUri)
        {
            // The group URI's host serves as the base URI, and the name is the group URI made
            // relative to it. A failure is shown and logged, and gives an empty name.
            var relativeRoot = new Uri(groupUri.Host);
            try
            {
                var relativeUri = relativeRoot.MakeRelativeUri(groupUri);
                return relativeUri != null ? relativeUri.ToString() : string.Empty;
            }
            catch (Exception exception)
            {
                PromptService.ShowExceptionMessageBox(Resources.Prompt_Warn, exception.Message,
                                                           MessageBoxButton.OK, MessageImage.Warn);
                LoggingService.Warn(exception.StackTrace);
                return string.Empty;
            }
        }

        private bool CheckCommType()
        {
            // True when the grid has no rows yet or when the form type equals _currentCommType.
            return (DownLoadDevice.RowCollection.Count <= 0 || _currentCommType == CommData.CommEnum);
        }

        /// <summary>
        /// Compares a candidate against every listed target and returns true at the first match; an
        /// empty list gives false. DeviceId is compared as text, so a byte 5 and a ulong 5 both
        /// read "5" and match.
        /// </summary>
        private bool CheckCommExist(CommunicationSettings currentComm)
        {
            foreach (var comm in _commList)
            {
                // The duplicate key depends on the new entry's type: IP, registration code,
                // gateway client ID (with the device ID behind a remote gateway) or serial number.
                // For any other type the DeviceId is compared as text.
                if (currentComm.CommunicationType == CommType.ModbusTcp)
                {
                    if (currentComm.EthernetConfig.IpAddr == comm.EthernetConfig.IpAddr)
                    {
                        return true;
                    }
                }
                else if (currentComm.CommunicationType == CommType.SocketBridgeModbusTcp ||
                         currentComm.CommunicationType == CommType.SocketBridgeRtu)
                {
                    var regCode = currentComm.SocketBridgeConfig.RegistrationCode;
                    if (regCode == comm.SocketBridgeConfig.RegistrationCode)
                    {
                        return true;
                    }
                }
                else if (currentComm.CommunicationType == CommType.Dlt645RemoteRtu)
                {
                    //差分客户端ID
                    if (currentComm.RcMqttConfig.SmartGateClientId == comm.RcMqttConfig.SmartGateClientId)
                    {
                        return true;
                    }
                }
                else if (currentComm.CommunicationType == CommType.PqMqttModbusTcp)
                {
                    //差分设备序列号
                    if (currentComm.RcMqttConfig.SmartGateClientId == comm.RcMqttConfig.SmartGateClientId)
                    {
                        return true;
                    }
                }
                else if (currentComm.CommunicationType == CommType.RemoteRtu)
                {
                    // For RemoteRtu both the gateway client ID and the device ID must match, so
                    // one gateway can carry several device IDs.
                    if (currentComm.RcMqttConfig.SmartGateClientId == comm.RcMqttConfig.SmartGateClientId &&
                        currentComm.DeviceId.ToString() == comm.DeviceId.ToString())
                    {
                        return true;
                    }
                }
                else
                {
                    if (currentComm.DeviceId.ToString() == comm.DeviceId.ToString())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Batch form of the check: it returns the first new entry that clashes with an already
        /// listed target, or null. DeviceId is compared with Equals on the boxed values, so a byte
        /// and a ulong of the same value do not match.
        /// </summary>
        private CommunicationSettings CheckCommExist(List<CommunicationSettings> currentComms)
        {
            foreach (var currentComm in currentComms)
            {
                foreach (var comm in _commList)
                {
                    if (currentComm.CommunicationType == CommType.ModbusTcp)
                    {
                        if (currentComm.EthernetConfig.IpAddr == comm.EthernetConfig.IpAddr)
                        {
                            return currentComm;
                        }
                    }
                    else if (currentComm.CommunicationType == CommType.Dlt645RemoteRtu || currentComm.CommunicationType == CommType.PqMqttModbusTcp)
                    {
                        //差分设备序列号或差分客户端ID
                        if (currentComm.RcMqttConfig.SmartGateClientId == comm.RcMqttConfig.SmartGateClientId)
                        {
                            return currentComm;
                        }
                    }
                    else if (currentComm.CommunicationType == CommType.RemoteRtu)
                    {
                        if (currentComm.RcMqttConfig.SmartGateClientId == comm.RcMqttConfig.SmartGateClientId && Equals(currentComm.DeviceId, comm.DeviceId))
                        {
                            return currentComm;
                        }
                    }
                    else
                    {
                        if (Equals(currentComm.DeviceId, comm.DeviceId))
                        {
                            return currentComm;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 获取所有下载配值
        /// </summary>
        /// <returns></returns>
        private List<ParamConfigGroup> QueryDataGroups()
        {
            var results = new List<ParamConfigGroup>();
            // URIs of logic chart groups already added, so each such group enters the results only
            // once.
            var logicUris = new List<Uri>();
            foreach (var row in DownloadContent.RowCollection)
            {
                // Only config file row URIs map to offline config groups. Other rows are skipped.
                if (row.IsSelect && row.RowUri.HostKind == Uri.UriHostKind.ConfigFile)
                {
                    // Only selected rows count, and a row whose group data cannot be found is
                    // skipped.
                    var groupData = OfflineConfigService.GetConfigGroupData(row.RowUri);
                    if (groupData != null)
                    {
                        var config = OfflineConfigService.GetConfigData(row.RowUri);
                        // The first chart seen in a group marks every item of that group as
                        // skipped, unmarks itself and adds the group. Later charts of the same
                        // group only unmark themselves. With charts A, B and C where A and C are
                        // selected, the group is added once and only B is skipped.
                        if (config is LogicChartConfig)
                        {
                            //逻辑表达式特殊处理
                            if (logicUris.Contains(groupData.Uri))
                            {
                                config.SkipToWrite = false;
                            }
                            else
                            {
                                logicUris.Add(groupData.Uri);
                                foreach (var groupDatum in groupData.GroupData)
                                {
                                    //除自身外其他配置都不下载
                                    groupDatum.SkipToWrite = true;
                                }
                                config.SkipToWrite = false;
                                results.Add(groupData);
                            }
                        }
                        else
                        {
                            // Any other row adds its group without touching SkipToWrite flags.
                            results.Add(groupData);
                        }
                    }
                }
            }
            return results;
        }

        #region Start
        /// <summary>
        /// 设置下载进度
        /// </summary>
        private void SetDeviceInfoDefault()
        {
            // Resets every target row to zero progress, no error and the not-downloaded text.
            // Cells 2 and 3 are read by position, matching how the add methods build each row.
            foreach (RowBaseViewModel t in DownLoadDevice.RowCollection)
            {
                var progressCell = t.CellCollection[2] as ProgressViewModel;
                if(progressCell != null)
                {
                    progressCell.IsError = false;
                    progressCell.CurrentProgress = 0;
                }
                var resultCell = t.CellCollection[3] as TextBlockBaseViewModel;
                if(resultCell != null)
                {
                    resultCell.IsError = false;
                    resultCell.ContentStr = Resources.BatchDownLoad_UnLoad;
                }

            }
        }
        /// <summary>
        /// 获取一级配置项
        /// </summary>
        /// <param name="configs">地址列表</param>
        /// <param name="configList">配置信息列表</param>
        private void GetConfigList(List<ParamConfigGroup> configs, List<string> configList)
        {
            // Lists each selected group's top-level items as group name, directory separator and
            // item name, for example Group\Item on Windows. A nested group counts when CanWrite
            // finds a writable leaf in it, and an ExtendEnumerableConfig is judged like a leaf.
            foreach (var paramConfigGroup in configs)
            {
                foreach (var pConfig in paramConfigGroup.ParameterConfigData)
                {
                    var groupConfig = pConfig as GroupConfig;
                    if (groupConfig != null && !(groupConfig is ExtendEnumerableConfig))
                    {
                        if (CanWrite(groupConfig))
                        {
                            configList.Add(paramConfigGroup.GroupName + Path.DirectorySeparatorChar + pConfig.Name);
                        }
                    }
                    else
                    {
                        // A leaf counts only when it is not read-only and its state is Enable.
                        if (pConfig.Authority != AccessAuthority.ReadOnly && 
                            pConfig.State == ConfigableState.Enable)
                        {
                            configList.Add(paramConfigGroup.GroupName + Path.DirectorySeparatorChar + pConfig.Name);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 此地址是否可写
        /// </summary>
        /// <param name="config">地址列表</param>
        /// <returns></returns>
        private bool CanWrite(GroupConfig config)
        {
            // Depth-first search that stops at the first writable leaf. A group with no
            // sub-configs, or with only read-only or disabled ones, returns false.
            foreach (var pConfig in config.SubConfigs)
            {
                var groupConfig = pConfig as GroupConfig;
                if (groupConfig != null && !(groupConfig is ExtendEnumerableConfig))
                {
                    if (CanWrite(groupConfig))
                    {
                        return true;
                    }
                }
                else
                {
                    if (pConfig.Authority != AccessAuthority.ReadOnly && pConfig.State == ConfigableState.Enable)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 刷新网口只在未添加网口时才能改变
        /// </summary>
        private void RefreshCommTypeComboBoxEnableState()
        {
            // Enabled only while the grid is empty; together with CheckCommType this keeps every
            // target on one comm type.
            _downloadView.ComboBox.IsEnabled = DownLoadDevice.RowCollection.Count <= 0;
        }
        /// <summary>
        /// 默认的验证 PQMQTT MQTT350需要反向验证
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void LoaderOnConnectionValidating(object sender, ConnectionValidatingEventArgs args)
        {
            // For both MQTT service types, the gateway description is read from the connection,
            // and the view decides whether it matches; a mismatch sets Cancel. Other connection
            // types leave Cancel as it came.
            if (args.ConnectionState is RcMqttCommService)
            {
                var comm = args.ConnectionState as RcMqttCommService;
                string targetDeviceId = comm.ObtainGatewayDescription();
                //验证器件编号
                args.Cancel = !_downloadView.VerifyGatewayDescription(targetDeviceId);
            }
            else if (args.ConnectionState is DLT645RcMqttCommService)
            {
                var commMqtt645 = args.ConnectionState as DLT645RcMqttCommService;
                string targetDeviceId = commMqtt645.ObtainGatewayDescription();
                //验证器件编号
                args.Cancel = !_downloadView.VerifyGatewayDescription(targetDeviceId);
            }
        }
        /// <summary>
        /// 添加进度内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void LoaderOnProgressChanged(object sender, ProgressEventArgs args)
        {
            //黑科技: 拿到主线程来执行，是为了在单线程中执行串口。（基于单线程的捕获串口异常被调过方法也是捕获异常）
            ThreadTransform.Invoke(_downloadView, () =>
            {
                // SubjectId is split at colons: "G1:3" gives G1 as the first part and 3 as the
                // second.
                var senderId = args.SubjectId.Split(':');//0 ip或Id 1：ID
                //Mqtt645的senderId中是过滤后的表号，SGCC的senderId是业务设备序列号
                if (ModelInfo.Protocol.ToLowerInvariant() != "dlt645" && senderId.Length < 2 
                    && _commList[0].CommunicationType != CommType.Dlt645RemoteRtu && _commList[0].CommunicationType != CommType.PqMqttModbusTcp)
                {
                    // Reached when the protocol is not DL/T 645, the subject has no second part,
                    // and the first target is neither Dlt645RemoteRtu nor PqMqttModbusTcp, since
                    // the lookup below may read that second part.
                    return;
                }
                // Finds the target by the key of its type: IP, registration code or client ID from
                // the first part, client ID plus device ID for RemoteRtu, and the second part
                // alone for all other types.
                int index = -1;
                for (int i = 0; i < _commList.Count; i++)
                {
                    //IP是唯一的
                    if (_commList[i].CommunicationType == CommType.ModbusTcp)
                    {
                        if (_commList[i].EthernetConfig.IpAddr == senderId[0])
                        {
                            index = i;
                            break;
                        }
                    }
                    //其他两个代表IP和注册包的通讯参数不是唯一 所以只能用注册包
                    else if(_commList[i].CommunicationType == CommType.SocketBridgeModbusTcp ||
                            _commList[i].CommunicationType == CommType.SocketBridgeRtu)
                    {
                        var regCode = _commList[i].SocketBridgeConfig.RegistrationCode;
                        if (regCode == senderId[0])
                        {
                            index = i;
                            break;
                        }
                    }
                    //网关ID是唯一的
                    else if(_commList[i].CommunicationType == CommType.Dlt645RemoteRtu)
                    {
                        string smartGateID = _commList[i].RcMqttConfig.SmartGateClientId;
                        if (smartGateID == senderId[0])
                        {
                            index = i;
                            break;
                        }
                    }
                    //网关ID与器件编号
                    else if (_commList[i].CommunicationType == CommType.RemoteRtu)
                    {
                        if (_commList[i].RcMqttConfig.SmartGateClientId == senderId[0] && _commList[i].DeviceId.ToString() == senderId[1])
                        {
                            index = i;
                            break;
                        }
                    }
                    //设备序列号是唯一的
                    else if (_commList[i].CommunicationType == CommType.PqMqttModbusTcp)
                    {
                        string smartGateID = _commList[i].RcMqttConfig.SmartGateClientId;
                        if (smartGateID == senderId[0])
                        {
                            index = i;
                            break;
                        }
                    }
                    else
                    {
                        if (_commList[i].DeviceId.ToString() == senderId[1])
                        {
                            index = i;
                            break;
                        }
                    }
                }
                // Without a matching target the grid is left untouched. Otherwise the index also
                // selects the grid row, since both lists share one order.
                if (index < 0 || index >= _commList.Count)
                {
                    return;
                }
                if (args.Error == null)
                {
                    var progressCell = DownLoadDevice.RowCollection[index].CellCollection[2] as ProgressViewModel;
                    if(progressCell != null)
                    {
                        progressCell.CurrentProgress = args.Progress;
                    }
                    var resultCell = DownLoadDevice.RowCollection[index].CellCollection[3] as TextBlockBaseViewModel;
                    if(resultCell != null)
                    {
                        resultCell.ContentStr = args.Description;
                        // The first target to report text in a run is remembered here.
                        if (_saveSettings == null)
                        {
                            _saveSettings = _commList[index];
                        }
                    }
                    // Progress 100 records the target as succeeded, once per index. The remembered
                    // settings then become the application's comm settings and are cleared.
                    if (args.Progress == 100)
                    {
                        if (!_resutDictionary.ContainsKey(index))
                        {
                            _resutDictionary.Add(index, true);
                        }
                        else
                        {
                            _resutDictionary[index] = true;
                        }

                        if (_saveSettings != null)
                        {
                            AppConfig.CommSettings = _saveSettings;
                            _saveSettings = null;
                        }
                    }
                }
                else
                {
                    // With an error, both cells are flagged and the result cell shows the error
                    // message; the success record is left unchanged.
                    var progressCell = DownLoadDevice.RowCollection[index].CellCollection[2] as ProgressViewModel;
                    if(progressCell != null)
                    {
                        progressCell.IsError = true;
                    }
                    var resultCell = DownLoadDevice.RowCollection[index].CellCollection[3] as TextBlockBaseViewModel;
                    if(resultCell != null)
                    {
                        resultCell.IsError = true;
                        resultCell.ContentStr = args.Error.Message;
                    }
                }
            }, true);
        }
        /// <summary>
        /// 下载完的响应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void LoaderOnDownloadCompleted(object sender, EventArgs eventArgs)
        {
            // Ends processing, so Cancel closes the dialog again. The prompt shows the total
            // targets and the succeeded count, for example 5 and 3 when three of five reached 100.
            _downloadView.SetProcessing(false, false);
            DownloadPrompt = string.Format(Resources.BatchDownLoad_CompletePrompt, _commList.Count, _resutDictionary.Count);
        }
        #endregion Start

        #region Export
        /// <summary>
        /// 导出645空白模板
        /// </summary>
        /// <param name="o"></param>
        private void Export645IdTemplate(object o)
        {
            // Same flow as the other template exports, with the DL/T 645 template name and service
            // call.
            var saveDialog = new SaveFileDialog
            {
                InitialDirectory = AppConfig.DefaultConfigFileDirectory,
                Filter = string.Format("Excel(*.{0})|*.{0}", "xls"),
                FileName = Resources.DLT645_IdTemplate
            };
            if (saveDialog.ShowDialog() == false)
            {
                return;
            }
            var fileName = saveDialog.FileNames[0];
            var blankTemplateService = BusinessInstanceCreator.Instance<IBlankIdTemplateService>();
            if (!blankTemplateService.Generate645IdTemplate(fileName))
            {
                PromptService.ShowMessageBox(Resources.Prompt_Warn, Resources.IDTemplate_ExportFail,
                                                        MessageBoxButton.OK, MessageImage.Information);
                return;
            }
            PromptService.ShowMessageBox(Resources.Prompt_Info, Resources.IDTemplate_ExportSuccess,
                                                MessageBoxButton.OK, MessageImage.Information);

        }
        /// <summary>
        /// 导出350的IDS列表文件
        /// </summary>
        /// <param name="o"></param>
        private void ExportRemoteIdTemplate(object o)
        {
            // Writes the blank template for the gateway and device ID pairs that
            // MultiDeviceRemoteCmdImport reads, using the file name from resources.
            var saveDialog = new SaveFileDialog
            {
                InitialDirectory = AppConfig.DefaultConfigFileDirectory,
                Filter = string.Format("Excel(*.{0})|*.{0}", "xls"),
                FileName = Resources.Rc350_Downlaod_Template
            };
            if (saveDialog.ShowDialog() == false)
            {
                return;
            }
            var fileName = saveDialog.FileNames[0];
            var blankTemplateService = BusinessInstanceCreator.Instance<IBlankIdTemplateService>();
            // A false result from the service shows the export-failed warning and returns before
            // the success prompt.
            if (!blankTemplateService.Generate350IdTemplate(fileName))
            {
                PromptService.ShowMessageBox(Resources.Prompt_Warn, Resources.IDTemplate_ExportFail,
                                                    MessageBoxButton.OK, MessageImage.Information);
                return;
            }
            PromptService.ShowMessageBox(Resources.Prompt_Info, Resources.IDTemplate_ExportSuccess,
                                                MessageBoxButton.OK, MessageImage.Information);

        }

        #endregion Export


        #endregion Methods
    }
}
