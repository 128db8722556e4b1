/*
 * Writes a parameter group to an online device: it takes the group's Uri, checks the connected
 * device for config errors, asks the user to confirm, then starts the write with a new
 * cancellation token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.ParamConfig.Properties;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.ParamConfig
{
    // 写入设备参数
    internal class WriteToDeviceCommand : ICommand
    {
        /// <summary>
        /// Writing is blocked while any config under the uri has errors, and the user must confirm
        /// the names of the configs to be written first.
        /// </summary>
        public void Execute(object parameter)
        {
            Uri uri = parameter as Uri;
            if (uri != null)
            {
                // The error check runs only when a connected device is found for the uri;
                // otherwise the command goes straight to the group lookup.
                var device = OnlineConfigService.GetConnectedDeviceByUri(uri);
                if (device != null)
                {
                    List<string> errorInfoList = new List<string>();
                    device.GetErrorInfo(errorInfoList, uri);
                    if (errorInfoList.Count > 0)
                    {
                        PromptService.ShowErrorBox(errorInfoList, Resources.ErrorExistsInConfigs);
                        return;
                    }
                }
                // Only a ParamConfigGroup is written; any other group type, or none, ends the
                // command with no prompt.
                var currConfig = OnlineConfigService.GetFunctionGroupData(uri) as ParamConfigGroup;
                if (currConfig != null)
                {
                    // Configs flagged SkipToWrite are left out of the list, so a group of five
                    // with one flagged shows four names.
                    List<string> dataList = currConfig.ParameterConfigData.Where(o => !o.SkipToWrite).Select(o => o.Name).ToList();
                    if (PromptService.ShowConfirmView(dataList))
                    {
                        CancellationTokenSource source = new CancellationTokenSource();
                        OnlineConfigService.WriteGroupDataToDevice(uri, source.Token);
                    }
                }
            }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
    }
}
