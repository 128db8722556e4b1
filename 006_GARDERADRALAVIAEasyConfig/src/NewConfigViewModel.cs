/*
 * Drives a dialog that gathers a device model, protocol version, option selections, file name and
 * folder for a new configuration file. The constructor fills in the default folder and name, then
 * loads device models from the support-package business object. Assigning a device through the
 * Device setter rebuilds the option combo boxes inside the view and reloads the protocol list.
 * Confirm checks for an existing file and builds a DeviceModel from the protocol and from the
 * combo box selections read back from the view. It then saves the folder as the default, turns
 * FilePath into the full file path and closes the view with a true result, leaving ModelInfo and
 * FilePath holding the outcome.
 */
using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.ZENRIREX.Framework;
using GARDERA.DRALAVIA.EasyConfig.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// NewConfigViewのViewModel
    /// </summary>
    internal class NewConfigViewModel : DialogBaseViewModel
    {
        #region 字段

        /// <summary>
        /// 文件名
        /// </summary>
        private string _fileName;

        /// <summary>
        /// 文件保存路径
        /// </summary>
        private string _filePath;

        /// <summary>
        /// 当前选中设备名
        /// </summary>
        private string _device;

        /// <summary>
        /// 当前协议
        /// </summary>
        private string _protocol;

        /// <summary>
        /// 对应的View
        /// </summary>
        private readonly NewConfigView _configView;

        /// <summary>
        /// 选择路径命令
        /// </summary>
        private DelegateCommand _selectPathCmd;
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="view">View </param>
        public NewConfigViewModel(NewConfigView view)
        {
            // The view must be stored first, because LoadDeviceInfo sets Device, and that builds
            // controls inside _configView. The collections start empty so they are not null if no
            // business instance is available. InitialFilePath has to run before InitialFileName,
            // since the default name is derived from the folder. LoadDeviceInfo throws when no
            // device is supported, and that exception leaves the constructor.
            this._configView = view;
            _selectPathCmd = new DelegateCommand(SelectPath);
            DeviceCollection = new List<string>();
            ProtocolCollection = new List<string>();
            InitialFilePath();
            InitialFileName();
            LoadDeviceInfo();
        }

        /// <summary>
        ///  设备数组
        /// </summary>
        public List<string> DeviceCollection { get; set; }

        /// <summary>
        /// 协议数组
        /// </summary>
        public List<string> ProtocolCollection { get; set; }

        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set
            {
                // The value is raised only on a real change, so assigning the same name sends no
                // notification.
                if (_fileName != value)
                {
                    _fileName = value;
                    Notify("FileName");
                }
            }
        }

        /// <summary>
        /// 文件保存路径
        /// </summary>
        public string FilePath
        {
            get { return _filePath; }
            set
            {
                if (_filePath != value)
                {
                    _filePath = value;
                    Notify("FilePath");
                }
            }
        }

        /// <summary>
        /// 当前选中的设备
        /// </summary>
        public string Device
        {
            get { return _device; }
            set
            {
                if (_device != value)
                {
                    _device = value;
                    Notify("Device");
                    // Options are rebuilt before protocols are reloaded. Reassigning the current
                    // device does neither.
                    LoadOptionsInfo(_device);
                    LoadProtocolInfo();
                }
            }
        }

        /// <summary>
        /// 当前协议
        /// </summary>
        public string Protocol
        {
            get { return _protocol; }
            set
            {
                if (_protocol != value)
                {
                    _protocol = value;
                    Notify("Protocol");
                }
            }
        }

        /// <summary>
        /// 当前设备模型
        /// </summary>
        public DeviceModel ModelInfo { get; set; }
        /// <summary>
        /// 选择路径命令
        /// </summary>
        public ICommand SelectPathCmd { get { return _selectPathCmd; } }

        /// <summary>
        /// SelectPath命令执行方法
        /// </summary>
        /// <param name="o">传递的参数</param>
        private void SelectPath(object o)
        {
            // The browser opens at the stored default folder. If the user cancels, FilePath keeps
            // its old value.
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = AppConfig.DefaultConfigFileDirectory };
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                FilePath = dlg.SelectedPath.Trim();
            }
            dlg.Dispose();
        }

        /// <summary>
        /// 确定命令执行方法
        /// </summary>
        /// <param name="o">传递的参数</param>
        protected override void Confirm(object o)
        {
            _configView.Confirm.Focus();
            // Either check returning true stops the confirm with the dialog still open.
            if (CheckNameIsExist()) { return; }
            if (OfflineConfigService.PromptForFileNameExists(_fileName)) { return; }
            try
            {
                string type;
                string date;
                // GetProtocolInfo splits the protocol text at its last "v", ignoring case. For
                // example "ABC V1.2" gives type "ABC" and date "V1.2". If no "v" is present, or no
                // protocol is set, the exception is caught below and the dialog closes with false.
                GetProtocolInfo(out type, out date);
                ModelInfo = new DeviceModel(GetCurrentOptions()) { Model = _device, Protocol = type, ProtocolVersion = date };
                // The default directory is saved while _filePath is still the bare folder. After
                // the next line, the field holds the full path, for example "D:\cfg" plus
                // "Config1" becomes "D:\cfg\Config1.ecfg". The field is set directly, so no
                // FilePath notification is raised.
                AppConfig.DefaultConfigFileDirectory = _filePath;
                _filePath += string.Format("\\{0}.ecfg", _fileName);
                _configView.DialogResult = true;
                _configView.Close();
            }
            catch (Exception ex)
            {
                // Any failure while building the model shows a warning, logs the stack trace and
                // closes the dialog with a false result.
                PromptService.ShowExceptionMessageBox(Resources.Prompt_Warn, ex.Message, MessageBoxButton.OK, MessageImage.Warn);
                LoggingService.Warn(ex.StackTrace);
                _configView.DialogResult = false;
                _configView.Close();
            }
        }

        /// <summary>
        /// 取消命令执行方法
        /// </summary>
        /// <param name="o">传递的参数</param>
        protected override void Cancel(object o)
        {
            _configView.DialogResult = false;
            _configView.Close();
        }

        /// <summary>
        /// 确定命令可否执行方法
        /// </summary>
        /// <param name="o">传递的参数</param>
        /// <returns> 条件验证是否通过</returns>
        protected override bool CanConfirmExcute(object o)
        {
            // Confirm is enabled only while the name box reports no validation error.
            return !_configView.NameBox.IsError;
        }

        /// <summary>
        /// 刷新View方法
        /// </summary>
        public override void RefreshView()
        {

        }

        #region 私有方法
        /// <summary>
        /// 加载设备及对应协议信息
        /// </summary>
        private void LoadDeviceInfo()
        {
            ISupportPackageManagementBusiness spBiz = BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>();
            if (spBiz != null)
            {
                // If no business instance is returned, DeviceCollection stays empty and Device
                // stays null, so no options or protocols are loaded.
                DeviceCollection = spBiz.GetSupportDeviceModels();
                if (DeviceCollection.Count == 0)
                {
                    throw new Exception(Resources.Prompt_NoDevice);
                }
                if (DeviceCollection.Count > 0)
                {
                    // Assigning through the property, not the field, is what triggers the option
                    // and protocol loading for the first device.
                    Device = DeviceCollection[0];
                }
            }
        }

        /// <summary>
        /// 加载设备对应的配置选项
        /// </summary>
        /// <param name="device">设备名</param>
        private void LoadOptionsInfo(string device)
        {
            ISupportPackageManagementBusiness spBiz = BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>();
            if (spBiz != null)
            {
                List<OptionSeg> options = spBiz.GetSupportOptions(device);
                CreateOption(options);
            }
        }

        /// <summary>
        /// 创建选项控件
        /// </summary>
        /// <param name="options">支持选项</param>
        private void CreateOption(List<OptionSeg> options)
        {
            // Clearing first makes sure GetCurrentOptions later reads only the controls for the
            // current device.
            _configView.OptionContainer.Children.Clear();
            int count = 0;
            foreach (OptionSeg segInfo in options)
            {
                // Tag holds the segment name, which GetCurrentOptions uses as the dictionary key.
                ComboBox optCombox = new ComboBox
                    {
                        Tag = segInfo.Name,
                        ToolTip = segInfo.Name,
                        Style = (Style)_configView.Resources["ComboBoxStyle"],
                        ItemContainerStyle = (Style)_configView.Resources["ComboBoxItemStyle"],
                        Width = 51,
                        Height = 24,
                        Margin = new Thickness(0, 3, 0, 0),
                        SelectedIndex = 0,
                    };
                // Each item shows the key of an OptCmdLst entry, with its value as the tooltip.
                List<ComboBoxItem> boxItems = segInfo.OptCmdLst.Select(optStr => new ComboBoxItem { Content = optStr.Key, ToolTip = optStr.Value }).ToList();
                if (segInfo.IsOptional)
                {
                    // Optional segments get a leading "none" entry. GetCurrentOptions leaves a
                    // segment out when that entry is chosen.
                    boxItems.Insert(0, new ComboBoxItem { Content = Resources.NewConfig_None });
                }
                optCombox.ItemsSource = boxItems;
                _configView.OptionContainer.Children.Add(optCombox);
                // A dash goes between combo boxes but not after the last one. Three segments give
                // five children: combo, dash, combo, dash, combo. Each dash is enabled only when
                // the segment before it is optional.
                if (count < options.Count - 1)
                {
                    TextBlock mark = new TextBlock
                        {
                            Text = "-",
                            Margin = new Thickness(3, 0, 3, 0),
                            VerticalAlignment = VerticalAlignment.Center,
                            IsEnabled = segInfo.IsOptional,
                        };
                    _configView.OptionContainer.Children.Add(mark);
                }
                count++;
            }
        }

        /// <summary>
        /// 加载协议信息
        /// </summary>
        private void LoadProtocolInfo()
        {
            ISupportPackageManagementBusiness spBiz = BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>();
            if (spBiz != null)
            {
                ProtocolCollection = spBiz.GetSupportProtocolVersions(_device);
                // The list is replaced rather than changed in place, so a notification is needed
                // for the binding to pick up the new list.
                Notify("ProtocolCollection");
                if (ProtocolCollection.Count > 0)
                {
                    // If the device has no protocol versions, Protocol keeps whatever value it had
                    // before.
                    Protocol = ProtocolCollection[0];
                }
            }
        }

        /// <summary>
        /// 初始化文件名
        /// </summary>
        private void InitialFileName()
        {
            // The name is built from the current folder, the "Config" stem and the ".ecfg"
            // extension.
            _fileName = StringProcessor.DefaultFileName(_filePath, "Config", ".ecfg");
        }

        /// <summary>
        /// 初始化文件保存路径
        /// </summary>
        private void InitialFilePath()
        {
            _filePath = AppConfig.DefaultConfigFileDirectory;
        }

        /// <summary>
        /// 获取协议信息
        /// </summary>
        /// <param name="type">协议名</param>
        /// <param name="date">协议日期版本</param>
        private void GetProtocolInfo(out string type, out string date)
        {
            int index = _protocol.ToLowerInvariant().LastIndexOf("v", StringComparison.Ordinal);
            type = _protocol.Substring(0, index).Trim();
            date = _protocol.Substring(index).Trim();
        }

        /// <summary>
        /// 检查文件名是否已经存在
        /// </summary>
        private bool CheckNameIsExist()
        {
            // Builds the path the same way Confirm does, so the check matches the file that will
            // be written.
            string fileName = _filePath + string.Format("\\{0}.ecfg", _fileName);
            if (File.Exists(fileName))
            {
                bool? result = PromptService.ShowMessageBox(Resources.Prompt_Info, Resources.Prompt_FileExist, MessageBoxButton.YesNo, MessageImage.Information);
                // Answering Yes allows overwriting, and the method returns false. Any other answer
                // returns true, which stops the confirm.
                if (result == true)
                {
                    return false;
                } return true;
            }
            return false;
        }


        /// <summary>
        /// 获取当前选项
        /// </summary>
        /// <returns>当前选项</returns>
        private Dictionary<string, string> GetCurrentOptions()
        {
            Dictionary<string, string> options = new Dictionary<string, string>();
            // Only combo boxes are read, so the dash separators are skipped.
            foreach (var control in _configView.OptionContainer.Children)
            {
                var combox = control as ComboBox;
                if (combox != null)
                {
                    // No SelectedValuePath is set and the items are ComboBoxItem objects, so
                    // SelectedValue is the selected item itself.
                    var item = combox.SelectedValue as ComboBoxItem;
                    if (item != null && (string)item.Content != Resources.NewConfig_None)
                    {
                        // Dictionary.Add throws if two segments share a name. Inside Confirm, that
                        // exception is caught and the dialog closes with false.
                        options.Add((string)combox.Tag, (string)item.Content);
                    }
                }
            }
            return options;
        }

        #endregion
    }
}
