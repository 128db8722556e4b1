/*
 * Wraps one customized character entry as a data-grid row. The row edits the object returned by
 * Clone and pushes each change to the live config through Save, which finds that config by
 * RecordUri. The constructor takes the device model either from the offline config file or from
 * the connected device. If neither applies, _characterService stays null, and editing, the tool
 * result and reset do nothing. Editing starts an external tool whose success event carries the new
 * character and matrix bytes. Reset clears the content through the service. For config-file
 * entries, Save also recomputes IsEdited against the device's saved copy.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.FontConfig.Properties;
using GARDERA.ZENRIREX.Framework;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.FontConfig
{
    /// <summary>
    /// 字符数据的ViewModel
    /// </summary>
    public class FontDataViewModel : BaseViewModel
    {

        /// <summary>
        /// The _character config
        /// </summary>
        private CustomizedCharacterConfig _characterConfig;

        /// <summary>
        /// The _external process service
        /// </summary>
        private ExternalProcessServiceBase _externalService;

        /// <summary>
        /// The _character service
        /// </summary>
        private CustomizedCharacterService _characterService;

        /// <summary>
        /// The _device model info
        /// </summary>
        private DeviceModelInfo _deviceModelInfo;

        /// <summary>
        /// The _item desc
        /// </summary>
        private string _itemDesc;
  
        #region Property

        /// <summary>
        /// 是否选中该字符进行配置
        /// </summary>
        public bool IsChecked
        {
            get
            {
                // Checked means the entry will be written, so SkipToWrite false reads as true.
                return !_characterConfig.SkipToWrite;
            }
            set
            {
                // The setter stores the inverse value, so a real change is when SkipToWrite equals
                // the new value. For example, SkipToWrite true (unchecked) with value true passes
                // the test and sets SkipToWrite to false. Setting the current state again does
                // nothing.
                if (_characterConfig.SkipToWrite == value)
                {
                    _characterConfig.SkipToWrite = (!value);
                    Notify("IsChecked");
                    // Passes the config's own property name, because Save sets the property on the
                    // live config by reflection.
                    Save("SkipToWrite", _characterConfig.SkipToWrite);
                }
            }
        }

        /// <summary>
        /// 编号
        /// </summary>
        public string Index
        {
            get
            {
                // Index is zero-based and the displayed number adds one, so 0 shows as "1".
                return ((_characterConfig.Index) + 1).ToString();
            }
        }

        /// <summary>
        /// 字符
        /// </summary>
        public string Character
        {
            get
            {
                return _characterConfig.Character;
            }
            set
            {
                if (_characterConfig.Character != value)
                {
                    _characterConfig.Character = value;
                    Notify("Character");
                    Save("Character", value);
                }
            }
        }

        /// <summary>
        /// 字模数据
        /// </summary>
        public byte[] MatrixBytes
        {
            get
            {
                return _characterConfig.MatrixBytes;
            }
            set
            {
                // Compares array references, not contents, so any new array instance counts as a
                // change and is saved, even with identical bytes.
                if (_characterConfig.MatrixBytes != value)
                {
                    _characterConfig.MatrixBytes = value;
                    Notify("MatrixBytes");
                    Save("MatrixBytes", value);
                }
            }
        }

        /// <summary>
        /// Save sets this for config-file entries by comparing the clone with the saved copy.
        /// </summary>
        private bool _isEdited;

        /// <summary>
        /// 字符是否编辑过
        /// </summary>
        public bool IsEdited
        {
            get
            {
                return _isEdited;
            }
            set
            {
                if (_isEdited != value)
                {
                    _isEdited = value;
                    Notify("IsEdited");
                }
            }
        }

        private bool _isError;

        /// <summary>
        /// 该字符配置存在错误
        /// </summary>
        public bool IsError
        {
            get
            {
                return _isError;
            }
            set
            {
                if (_isError != value)
                {
                    _isError = value;
                    Notify("IsError");
                }
            }
        }

        private bool _isEditEnabled;

        /// <summary>
        /// 该字符是否可编辑
        /// </summary>
        public bool IsEditEnabled
        {
            get { return _isEditEnabled; }
            set
            {
                if (_isEditEnabled != value)
                {
                    _isEditEnabled = value;
                    Notify("IsEditEnabled");
                }
            }
        }

        /// <summary>
        /// 单击该字模配置条目事件
        /// </summary>
        public ICommand ClickCmd { get; set; }

        /// <summary>
        /// 字符所在配置节点的Uri
        /// </summary>
        public Uri RecordUri { get; private set; }

        #endregion

        #region Command

        /// <summary>
        /// The _edit delegate command
        /// </summary>
        private DelegateCommand _editDelegateCommand;

        /// <summary>
        /// Gets the edit command.
        /// </summary>
        /// <value>
        /// The edit command.
        /// </value>
        public ICommand EditCommand
        {
            // Created on first access and reused afterwards. Its CanExecute always returns true.
            get { return _editDelegateCommand ?? (_editDelegateCommand = new DelegateCommand(EditFontFile_Execute, EditFontFile_CanExecute)); }
        }

        /// <summary>
        /// The _reset delegate command
        /// </summary>
        private DelegateCommand _resetDelegateCommand;

        /// <summary>
        /// Gets the reset command.
        /// </summary>
        /// <value>
        /// The reset command.
        /// </value>
        public ICommand ResetCommand
        {
            // Created on first access and reused afterwards. It is enabled only while the matrix
            // holds a non-zero byte.
            get { return _resetDelegateCommand ?? (_resetDelegateCommand = new DelegateCommand(ResetFontFile_Execute, ResetFontFile_CanExecute)); }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="FontDataViewModel" /> class.
        /// </summary>
        /// <param name="srcConfig">The SRC configuration.</param>
        public FontDataViewModel(CustomizedCharacterConfig srcConfig)
        {
            // Edits go to the object returned by Clone. Save separately writes each change to the
            // config found by RecordUri.
            _characterConfig = srcConfig.Clone() as CustomizedCharacterConfig;
            RecordUri = srcConfig.Uri;
            _externalService = ExternalProcessService.Instance<CharacterExternalProcessService>();
            // The host kind decides which service supplies the device model and the label used in
            // operation logs. Any other kind leaves both the service and the model null.
            switch (RecordUri.HostKind)
            {
                case Uri.UriHostKind.ConfigFile:
                    _deviceModelInfo = OfflineConfigService.GetConfigFileByUri(RecordUri).OfflineDevice.ModelInfo;
                    _characterService = new CustomizedCharacterService(_deviceModelInfo);
                    // The log label is the Config resource followed by the file name. For online
                    // devices it is the device resource followed by the model.
                    _itemDesc = Resources.Config + OfflineConfigService.GetConfigFileByUri(RecordUri).FileName;
                    break;
                case Uri.UriHostKind.OnlineDevice:
                    _deviceModelInfo = OnlineConfigService.GetConnectedDeviceByUri(RecordUri).OnlineDevice.ModelInfo;
                    _characterService = new CustomizedCharacterService(_deviceModelInfo);
                    _itemDesc = Resources.Deivce + _deviceModelInfo.Model;
                    break;
                default:
                    _characterService = null;
                    _deviceModelInfo = null;
                    break;
            }
        }

        /// <summary>
        /// 还原数据
        /// </summary>
        public void ClearData()
        {
            // Without a character service (unknown host kind), reset does nothing and nothing is
            // logged.
            if (_characterService != null)
            {
                // The service clears the clone. Each cleared property is then notified to the grid
                // and saved to the live config, and IsValid is saved too so the live config
                // matches the clone.
                _characterService.ClearCharacterContent(_characterConfig);
                Notify("Character");
                Notify("MatrixBytes");
                Save("Character", _characterConfig.Character);
                Save("MatrixBytes", _characterConfig.MatrixBytes);
                Save("IsValid", _characterConfig.IsValid);

                // The log uses the one-based displayed Index and the host label built in the
                // constructor.
                LogMangerService.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_ResetFont, _itemDesc, Index));
            }

        }

        /// <summary>
        /// 刷新界面
        /// </summary>
        public override void RefreshView()
        {
            //这里不需要处理
        }

        #region Command function
        /// <summary>
        /// 编辑字模文件
        /// </summary>
        /// <param name="param">Param</param>
        private void EditFontFile_Execute(object param)
        {
            if (_characterService != null)
            {
                // The service derives the lattice settings for this entry. They are passed to the
                // tool as comma-separated key=value pairs, for example
                // "ID=<name>,latticeWidth=16,latticeHeight=16,...".
                var fontMatrix = _characterService.QueryCharacterMatrix(_characterConfig);

                string fontEditArgs = "ID=" + _characterConfig.Name
                                      + ",latticeWidth=" + fontMatrix.Width
                                      + ",latticeHeight=" + fontMatrix.Height
                                      + ",latticeFormat=" + fontMatrix.Format
                                      + ",extractMode=" + fontMatrix.Mode
                                      + ",extractEndianness=" + fontMatrix.ByteOrder
                                      + ",fontName=" + fontMatrix.FontName
                                      + ",fontSize=" + fontMatrix.FontSize;

                // The service comes from ExternalProcessService.Instance, so handlers are cleared
                // before this row subscribes. Otherwise handlers left by an earlier edit could
                // also receive this result.
                _externalService.ClearEventsHandler();
                _externalService.OperateSucceed += FontCompleted;
                _externalService.OperateFailed += OperateFailed;
                _externalService.StartExternalTool(fontEditArgs);
            }
        }

        /// <summary>
        /// 字模配置成功
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="AsyncCompletedEventArgs" /> instance containing the event data.</param>
        private void FontCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // UserState is read as the character, one space, then comma-separated hex bytes. For
            // example, "A 1F,80" gives name "A" and bytes {0x1F, 0x80} = {31, 128}. Everything
            // after the first space is treated as data.
            var r = e.UserState as string;
            var tmp = r.Split(' ');
            byte[] contentName = System.Text.Encoding.UTF8.GetBytes(tmp[0]);
            string name = tmp[0];
            var data = r.Substring(r.IndexOf(' ') + 1).Split(',');
            var bytesData = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                // Each token is parsed as base 16. A token that is not hex, or is above FF, makes
                // Convert.ToByte throw.
                bytesData[i] = Convert.ToByte(data[i], 16);
            }
            if (_characterService != null)
            {
                // The name is set directly, while the matrix is updated through the service.
                // MatrixBytes and IsValid are then saved from the clone, as in ClearData.
                _characterConfig.Character = name;
                _characterService.UpdateCharacterMatrix(_characterConfig, bytesData);
                Notify("Character");
                Notify("MatrixBytes");
                Save("Character", _characterConfig.Character);
                Save("MatrixBytes", _characterConfig.MatrixBytes);
                Save("IsValid", _characterConfig.IsValid);
            }
        }

        /// <summary>
        /// 操作失败
        /// </summary>
        private void OperateFailed(object sender, AsyncCompletedEventArgs e)
        {
            // Handlers are detached on failure. UserState carries the error text shown to the
            // user.
            _externalService.ClearEventsHandler();
            PromptService.ShowExceptionMessageBox(Resources.Prompt_Warn, e.UserState as string, MessageBoxButton.OK, MessageImage.Failed);

        }

        /// <summary>
        /// 判断字符串框是否可编辑
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>True or False</returns>
        private bool EditFontFile_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// 重置字符配置
        /// </summary>
        /// <param name="param">Param</param>
        private void ResetFontFile_Execute(object param)
        {
            ClearData();
        }

        /// <summary>
        /// 判断字符是否可重置
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// True or False
        /// </returns>
        private bool ResetFontFile_CanExecute(object parameter)
        {
            // An all-zero matrix disables reset. For example, {0,0,0} gives false and {0,4,0}
            // gives true.
            return _characterConfig.MatrixBytes.Any(o => o != 0);
        }

        #endregion

        /// <summary>
        /// 比较两个字符配置的已保存属性是否一致
        /// </summary>
        private static bool IsSameContent(CustomizedCharacterConfig a, CustomizedCharacterConfig b)
        {
            // Equals copes with nulls. MatrixBytes match when they are the same reference
            // (including both null) or both non-null with equal sequences. For example, two
            // separate {1,2} arrays match, while {1,2} and null do not.
            return Equals(a.Character, b.Character)
                   && Equals(a.IsValid, b.IsValid)
                   && Equals(a.SkipToWrite, b.SkipToWrite)
                   && (a.MatrixBytes == b.MatrixBytes
                       || (a.MatrixBytes != null && b.MatrixBytes != null && a.MatrixBytes.SequenceEqual(b.MatrixBytes)));
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="property">The property.</param>
        /// <param name="value">The value.</param>
        private void Save(string property, object value)
        {
            try
            {
                // Only config-file entries get the Value notification and the IsEdited update.
                // Online entries just have the property set.
                if (RecordUri.HostKind == Uri.UriHostKind.ConfigFile)
                {
                    var currConfig = OfflineConfigService.GetConfigData(RecordUri) as CustomizedCharacterConfig;
                    if (currConfig != null)
                    {
                        // The property is looked up by name through reflection, and an unknown
                        // name is skipped silently. For file entries, Value is still notified in
                        // that case.
                        var prop = currConfig.GetType().GetProperty(property);
                        if (prop != null)
                        {
                            prop.SetValue(currConfig, value, null);
                        }
                        currConfig.NotifyPropertyChanged("Value");
                    }

                    // The saved copy on the offline device is the baseline for IsEdited. If the
                    // device or its saved config is missing, IsEdited keeps its previous value.
                    var configFile = OfflineConfigService.GetConfigFileByUri(RecordUri);
                    var device = configFile.OfflineDevice;
                    if (device != null)
                    {
                        var config = device.FindSavedConfigByUri(RecordUri) as CustomizedCharacterConfig;
                        if (config != null)
                        {
                            // Compares with the last saved file copy so that IsEdited marks rows
                            // that differ from disk, across all saved properties.
                            IsEdited = !IsSameContent(_characterConfig, config);
                        }
                    }
                }
                else if (RecordUri.HostKind == Uri.UriHostKind.OnlineDevice)
                {
                    var currConfig = OnlineConfigService.GetConfigData(RecordUri) as CustomizedCharacterConfig;
                    if (currConfig != null)
                    {
                        var prop = currConfig.GetType().GetProperty(property);
                        if (prop != null)
                        {
                            prop.SetValue(currConfig, value, null);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from the lookup or reflection is shown to the user and its stack
                // trace is logged. The setter has already changed the clone, so the row keeps the
                // new value even when saving fails.
                PromptService.ShowExceptionMessageBox(Resources.Prompt_Warn, e.Message, MessageBoxButton.OK, MessageImage.Failed);
                LoggingService.Warn(e.StackTrace);
            }
        }
    }
}
