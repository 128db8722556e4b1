/*
 * Command that clears the customized character data on the device for a group Uri. The user must
 * first confirm the names of the entries that are not marked SkipToWrite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig;
using CText = GARDERA.DRALAVIA.FontConfig.Properties.Resources;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;


namespace GARDERA.DRALAVIA.FontConfig
{
    // 清除设备字模数据
    class DeleteRecordCommand : ICommand
    {

        public void Execute(object parameter)
        {
            Uri uri = parameter as Uri;
            if (uri != null)
            {
                var device = OnlineConfigService.GetConnectedDeviceByUri(uri);
                var currConfig = OnlineConfigService.GetFunctionGroupData(uri) as ParamConfigGroup;
                if (currConfig != null)
                {
                    // The confirm view lists only the checked entries. If it returns false,
                    // nothing is cleared.
                    List<string> dataList = currConfig.ParameterConfigData.Where(o => !o.SkipToWrite).Select(o => o.Name).ToList();
                    if (PromptService.ShowConfirmView(dataList))
                    {
                        new CancellationTokenSource();
                        OnlineConfigService.ClearCustomizedCharacters(uri);
                    }

                }
            }
        }

        public bool CanExecute(object parameter)
        {
            Uri uri = parameter as Uri;
            if (uri != null)
            {
                var currConfig = OnlineConfigService.GetFunctionGroupData(uri) as ParamConfigGroup;
                if (currConfig != null)
                {
                    // Enabled only while at least one entry is checked, which is the same rule
                    // WriteToDeviceCommand uses. If every entry is unchecked, or the Uri does not
                    // resolve to a ParamConfigGroup, the command is disabled.
                    var dataList = currConfig.ParameterConfigData.Where(o => !o.SkipToWrite);
                    return dataList.ToList().Count > 0;
                }
            }
            return false;
        }

        public event EventHandler CanExecuteChanged;
        /// <summary>
        /// OnlineFontViewModel calls this when a row's check state changes. Without it, controls
        /// bound to this command would keep their old enabled state.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }
    }
}
