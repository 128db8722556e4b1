/*
 * Dialog logic for renaming the current config file and changing its model options. The
 * constructor finds the file of the current node and builds one combo box per option segment into
 * the view's OptionContainer. Confirm reads the chosen items back from those boxes into a
 * dictionary and builds a DeviceModel that keeps the file's model and protocol. It then sets flags
 * for whether the name or the options changed. The caller reads FileName, ModelInfo, IsNameChanged
 * and IsOptionChanged after the dialog closes with true.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GARDERA.DRALAVIA.EasyConfig.Properties;
using GARDERA.DRALAVIA.SupportPackage.Interface;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// EditConfigView的ViewModel：修改当前选中的配置文件的名称和型号选项
    /// </summary>
    internal class EditConfigViewModel : DialogBaseViewModel
    {
        private readonly EditConfigView _configView;
        private readonly OpenedConfigFile _file;
        /// <summary>
        /// The edited name. _file.FileName keeps the original, and Confirm compares the two.
        /// </summary>
        private string _fileName;

        public EditConfigViewModel(EditConfigView view)
        {
            _configView = view;
            // The file is looked up from the node that is current when the dialog opens, so a
            // config file node has to be current at that point.
            _file = OfflineConfigService.GetConfigFileByUri(OfflineConfigService.GetCurrentNodeUri());
            _fileName = _file.FileName;
            CreateOption(_file.OfflineDevice.ModelInfo);
        }

        /// <summary>配置文件名（不含扩展名）</summary>
        public string FileName
        {
            get { return _fileName; }
            set
            {
                if (_fileName != value)
                {
                    _fileName = value;
                    Notify("FileName");
                }
            }
        }

        /// <summary>确定后的型号：型号、协议不变，选项为所选的选项</summary>
        public DeviceModel ModelInfo { get; private set; }

        /// <summary>名称是否被修改</summary>
        public bool IsNameChanged { get; private set; }

        /// <summary>型号选项是否被修改</summary>
        public bool IsOptionChanged { get; private set; }

        protected override void Confirm(object o)
        {
            // Moving the focus commits the name being typed.
            _configView.Confirm.Focus();
            DeviceModelInfo modelInfo = _file.OfflineDevice.ModelInfo;
            Dictionary<string, string> options = GetCurrentOptions();
            ModelInfo = new DeviceModel(options) { Model = modelInfo.Model, Protocol = modelInfo.Protocol, ProtocolVersion = modelInfo.ProtocolVersion };
            // The name is compared with the name at open time, so typing a new name and then
            // restoring the old one gives false.
            IsNameChanged = _fileName != _file.FileName;
            // A segment set to None is missing from options. If the file had a value for that
            // segment, the comparison reports a change.
            IsOptionChanged = !modelInfo.OptionsEqual(options);
            _configView.DialogResult = true;
            _configView.Close();
        }

        protected override void Cancel(object o)
        {
            _configView.DialogResult = false;
            _configView.Close();
        }

        protected override bool CanConfirmExcute(object o)
        {
            // Confirm is allowed only while the name box reports no error.
            return !_configView.NameBox.IsError;
        }

        public override void RefreshView()
        {
        }

        /// <summary>
        /// 每个选项段一个下拉框，选中文件当前的选项；可选的段多一个"无"
        /// </summary>
        private void CreateOption(DeviceModelInfo modelInfo)
        {
            // Clearing leaves only the boxes built here, so GetCurrentOptions reads exactly one
            // box per segment.
            _configView.OptionContainer.Children.Clear();
            List<OptionSeg> options = BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>().GetSupportOptions(modelInfo.Model);
            for (int count = 0; count < options.Count; count++)
            {
                OptionSeg segInfo = options[count];
                // Each item shows the option key, with its value as the tool tip;
                // GetCurrentOptions later reads the key back from Content.
                List<ComboBoxItem> boxItems = segInfo.OptCmdLst.Select(optStr => new ComboBoxItem { Content = optStr.Key, ToolTip = optStr.Value }).ToList();
                if (segInfo.IsOptional)
                {
                    // The None item is put first, so index 0 means "no option" for an optional
                    // segment.
                    boxItems.Insert(0, new ComboBoxItem { Content = Resources.NewConfig_None });
                }
                string current;
                int selectedIndex = 0;
                if (modelInfo.OptionType.TryGetValue(segInfo.Name, out current))
                {
                    // FindIndex gives -1 when the file's option is not among the items, and Max
                    // turns that into 0. For example, an option missing from the support package
                    // selects the first item, which is None for optional segments.
                    selectedIndex = System.Math.Max(0, boxItems.FindIndex(item => (string)item.Content == current));
                }
                // Tag holds the segment name, which becomes the key of the chosen option on
                // confirm.
                var optCombox = new ComboBox
                {
                    Tag = segInfo.Name,
                    ToolTip = segInfo.Name,
                    Width = 51,
                    Height = 24,
                    Margin = new Thickness(0, 3, 0, 0),
                    ItemsSource = boxItems,
                    SelectedIndex = selectedIndex,
                };
                _configView.OptionContainer.Children.Add(optCombox);
                // Dashes go between boxes, not after the last one; three segments give box, dash,
                // box, dash, box.
                if (count < options.Count - 1)
                {
                    _configView.OptionContainer.Children.Add(new TextBlock
                    {
                        Text = "-",
                        Margin = new Thickness(3, 0, 3, 0),
                        VerticalAlignment = VerticalAlignment.Center,
                        IsEnabled = segInfo.IsOptional,
                    });
                }
            }
        }

        private Dictionary<string, string> GetCurrentOptions()
        {
            var options = new Dictionary<string, string>();
            foreach (var control in _configView.OptionContainer.Children)
            {
                var combox = control as ComboBox;
                if (combox != null)
                {
                    // Without a SelectedValuePath, SelectedValue is the selected ComboBoxItem
                    // itself. The dash TextBlocks fail the ComboBox cast above and are skipped.
                    var item = combox.SelectedValue as ComboBoxItem;
                    if (item != null && (string)item.Content != Resources.NewConfig_None)
                    {
                        // Add throws if two boxes carry the same segment name.
                        options.Add((string)combox.Tag, (string)item.Content);
                    }
                }
            }
            return options;
        }
    }
}
