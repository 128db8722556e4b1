/*
 * An expandable row whose sub rows each hold a check box as their second cell; together the boxes
 * stand for characters of a state value. Sub rows added through AddSubRow get a shared click
 * command. On click, the check states are read into a string of '1' and '0' characters. That
 * string is written into the Value of the StateConfig that the offline or online config service
 * returns for RecordUri.
 */
using System;
using System.Linq;
using System.Text;

namespace GARDERA.DRALAVIA.ControlLibrary
{
    using EasyConfig;

    /// <summary>
    /// 状态行
    /// </summary>
    public class StateRowViewModel : ExpanderRowViewModel
    {
        private readonly DelegateCommand _clickCmd;

        public StateRowViewModel(Uri uri, RowDataViewModel parent)
            : base(uri, parent)
        {
            _clickCmd = new DelegateCommand(ClickSubRow);
        }

        private void ClickSubRow(object o)
        {
            var value = "";
            for (int i = 0; i < SubRowDataViewModels.Count; i++)
            {
                // A sub row without a check box in its second cell adds no character, so later
                // characters shift left, and a null IsChecked counts as '0'. Example: checked,
                // unchecked, checked gives "101".
                if (SubRowDataViewModels[i] != null &&
                    SubRowDataViewModels[i].CellCollection.Count >= 2)
                {
                    var subrowcell = SubRowDataViewModels[i].CellCollection[1] as CheckBoxViewModel;
                    if (subrowcell != null)
                    {
                        value += (subrowcell.IsChecked??false) ? '1' : '0';
                    }
                }
            }
            SaveValue(value);
        }

        private void SaveValue(string value)
        {
            // Config files and online devices use separate services; for any other host kind
            // nothing is written.
            if (RecordUri.HostKind == Uri.UriHostKind.ConfigFile)
            {
                StateConfig data = OfflineConfigService.GetConfigData(RecordUri) as StateConfig;
                if (data != null)
                {
                    SetStateConfigValue(data as StateConfig,value);
                }
            }
            else if (RecordUri.HostKind == Uri.UriHostKind.OnlineDevice)
            {
                StateConfig data = GARDERA.DRALAVIA.EasyConfig.OnlineConfigService.GetConfigData(RecordUri) as StateConfig;
                if (data != null)
                {
                    SetStateConfigValue(data as StateConfig, value);
                }
            }
        }

        private void SetStateConfigValue(StateConfig stateConfig, string value)
        {
            if (stateConfig == null)
            {
                return;
            }

            // Character i of value replaces the position named by the i-th key of BitFunction, in
            // the order Keys yields them. E.g. value "10" with keys 3 and 5 turns "00000000" into
            // "00010000". value must not be longer than the key list, and each key must be a valid
            // index into Value.
            var stateValue = new StringBuilder(stateConfig.Value);
            var keys = stateConfig.BitFunction.Keys.ToList();
            for (int i = 0; i < value.Length; i++)
            {
                stateValue[(int) keys[i]] = value[i];
            }
            stateConfig.Value = stateValue.ToString();
        }

        public void AddSubRow(RowDataViewModel row)
        {
            if (row != null)
            {
                if (row.CellCollection.Count >= 2)
                {
                    var subrowcell = row.CellCollection[1] as CheckBoxViewModel;
                    if (subrowcell != null)
                    {
                        // Only rows added through this method get the shared command; rows put
                        // into SubRowDataViewModels directly do not.
                        subrowcell.ClickCmd = _clickCmd;
                    }
                }
                SubRowDataViewModels.Add(row);
            }
        }

        /// <summary>
        /// Left empty, so calling SetIsEdit on a state row changes no cell.
        /// </summary>
        public override void SetIsEdit(bool isEdit)
        {
        }
    }
}
