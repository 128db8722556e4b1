/*
 * Drives a dialog that shows the bits of one state configuration as a list. Each BitFunction key
 * is a character position in the config's Value string, and its value is the label; any character
 * other than '0' means on. Read-only dialogs get a text line per bit showing the on or off
 * description, while editable ones get a check box per bit tagged with its position. Confirm
 * re-reads the config and writes back a fresh string built from the check boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GARDERA.DRALAVIA.ControlLibrary.Properties;
using GARDERA.DRALAVIA.EasyConfig;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.ControlLibrary
{
    public class LinkFrmViewModel : DialogBaseViewModel
    {
        private readonly Uri _configUri;
        private readonly bool _isReadOnly;
        private readonly List<CheckBox> _boxList;
        private readonly LinkFrmView _frmView;

        public LinkFrmViewModel(LinkFrmView view, Uri configUri, bool isReadOnly)
        {
            _frmView = view;
            _configUri = configUri;
            _isReadOnly = isReadOnly;
            _boxList = new List<CheckBox>();

            // The config is looked up once here to build the controls. A null result leaves the
            // title and content untouched, and a type other than StateConfig adds no controls.
            ParameterConfig cfg = this.QueryConfig();

            if (cfg != null)
            {
                _frmView.Title = cfg.Name;

                if (_isReadOnly)
                {
                    this.CreateStateLabels(cfg);
                }
                else
                {
                    this.CreateCheckBox(cfg);
                }
            }
        }

        private ParameterConfig QueryConfig()
        {
            ParameterConfig config = null;

            // Only online-device and config-file Uris are resolved; any other host kind yields
            // null.
            if (_configUri.HostKind == Uri.UriHostKind.OnlineDevice)
            {
                config = OnlineConfigService.GetDeviceResource(_configUri) as ParameterConfig;
            }
            else if (_configUri.HostKind == Uri.UriHostKind.ConfigFile)
            {
                config = OfflineConfigService.GetConfigData(_configUri);
            }

            return config;
        }

        private void CreateStateLabels(ParameterConfig config)
        {
            StateConfig cfg = config as StateConfig;

            if (cfg != null)
            {
                // Value must reach the highest bit position. For example, keys {0, 3} need at
                // least 4 characters; a shorter Value shows a prompt and adds no controls.
                long strLen = CalcStringLength(cfg) + 1;

                // The size of the value doesn't match the BitFunction size
                if (cfg.Value.Length < strLen)
                {
                    PromptService.ShowMessageBox(Resources.Prompt_Info, Resources.Prompt_ValueNotCorrespond);

                    return;
                }

                // The keys are sorted so the controls appear in bit-position order, whatever order
                // the dictionary yields.
                List<long> keys = cfg.BitFunction.Keys.ToList();
                keys.Sort();

                for (int i = 0; i < keys.Count; i++)
                {
                    // The current values is false or true
                    bool result = cfg.Value[(int)keys[i]] != '0';
                    string content = result ? cfg.StateOnDesc : cfg.StateOffDesc;

                    TextBlock tb = new TextBlock
                    {
                        Margin = new Thickness(0, 0, 10, 10),
                        Text = string.Format("{0}：{1}", cfg.BitFunction[keys[i]], content)
                    };

                    _frmView.Container.Children.Add(tb);
                }

                foreach ( KeyValuePair<long, string> item in cfg.BitFunction)
                {
                }
            }
        }

        private void CreateCheckBox(ParameterConfig config)
        {
            StateConfig cfg = config as StateConfig;

            if (cfg != null)
            {                
                // The size of the value doesn't match the BitFunction size
                if (cfg.Value.Length < CalcStringLength(cfg) + 1)
                {
                    PromptService.ShowMessageBox(Resources.Prompt_Info, Resources.Prompt_ValueNotCorrespond);

                    return;
                }

                List<long> keys = cfg.BitFunction.Keys.ToList();
                keys.Sort();

                for (int i = 0; i < keys.Count; i++)
                {
                    // Fetch the current value
                    string currentValue = cfg.Value.Substring((int)keys[i], 1);

                    CheckBox cb = new CheckBox
                    {
                        Style = _frmView.Resources["CheckBoxStyle"] as Style,
                        Margin = new Thickness(0, 0, 10, 10),
                        Content = cfg.BitFunction[keys[i]],
                        Tag = keys[i],
                        IsEnabled = !_isReadOnly,
                        IsChecked = currentValue != "0"
                    };

                    // Kept so Confirm can read every check box back; each box's Tag holds its bit
                    // position.
                    _boxList.Add(cb);

                    _frmView.Container.Children.Add(cb);
                }
            }
        }

        private long CalcStringLength(StateConfig config)
        {
            if (config != null)
            {
                // Appending -1 keeps Max from failing on an empty BitFunction: the result is then
                // -1, so the required length becomes 0. Otherwise it is the highest key, for
                // example 3 for keys {0, 3}.
                long result = config.BitFunction.Select(pair => pair.Key).Concat(new[] { -1L }).Max();
                return result;
            }

            return -1;
        }

        protected override void Confirm(object o)
        {
            if (!_isReadOnly)
            {
                //获得可配置的对象
                StateConfig config = this.QueryConfig() as StateConfig;
                // The config is queried again rather than reused from construction, and the length
                // rule is re-checked. If the check fails, nothing is written, but the dialog still
                // closes.
                if (config != null && config.Value.Length >= CalcStringLength(config) + 1)
                {
                    // The new value has exactly highest key + 1 characters, so positions without a
                    // check box become '0' and characters past the highest key are dropped.
                    // Example: keys {0, 3}, Value "10011", with only bit 3 checked, gives "0001".
                    int strLen = (int)CalcStringLength(config) + 1;

                    // Create a zero string as the source of characters
                    string chars = new string('0', strLen);

                    // Transform each CheckBox value into zero or one and insert them into characters
                    char[] result = chars.ToCharArray();

                    foreach (CheckBox checkBox in _boxList)
                    {
                        var tag = (long)checkBox.Tag;
                        if (checkBox.IsChecked.Value)
                        {
                            result[tag] = '1';
                        }
                        else
                        {
                            result[tag] = '0';
                        }
                    }

                    config.Value = new string(result);
                }
            }

            // Read-only dialogs come straight here, so for them Confirm only closes the window.
            _frmView.Close();
        }

        protected override void Cancel(object o)
        {
            _frmView.Close();
        }

        protected override bool CanConfirmExcute(object o)
        {
            return true;
        }
    }
}
