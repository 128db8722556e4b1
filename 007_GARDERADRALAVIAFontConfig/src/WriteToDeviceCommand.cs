/*
 * Command that writes a configuration group to the device. It first checks for configuration
 * errors, then asks the user to confirm the entries that will be written.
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
    // 写入设备数据
    class WriteToDeviceCommand : ICommand
    {

        public void Execute(object parameter)
        {
            Uri uri = parameter as Uri;
            if (uri != null)
            {
                var device = OnlineConfigService.GetConnectedDeviceByUri(uri);
                if (device != null)
                {
                    List<string> errorInfoList = new List<string>();
                    // Any collected error aborts the write after the list is shown. If no
                    // connected device is found, the error check is skipped and the command goes
                    // straight to confirmation.
                    device.GetErrorInfo(errorInfoList, uri);
                    if (errorInfoList.Count > 0)
                    {
                        PromptService.ShowErrorBox(errorInfoList, CText.ErrorExistsInConfigs);
                        return;
                    }
                }
                var currConfig = OnlineConfigService.GetFunctionGroupData(uri) as ParamConfigGroup;
                if (currConfig != null)
                {
                    // Only entries not marked SkipToWrite are listed and written, and the user can
                    // cancel in the confirm view.
                    List<string> dataList = currConfig.ParameterConfigData.Where(o => !o.SkipToWrite).Select(o => o.Name).ToList();
                    if (PromptService.ShowConfirmView(dataList))
                    {
                        // Each write gets a new token source.
                        CancellationTokenSource source = new CancellationTokenSource();
                        OnlineConfigService.WriteGroupDataToDevice(uri, source.Token);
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
                    var dataList = currConfig.ParameterConfigData.Where(o => !o.SkipToWrite);
                    // Enabled only when at least one entry would be written. If every entry is
                    // unchecked, or the Uri does not resolve to a ParamConfigGroup, it is
                    // disabled.
                    return dataList.ToList().Count > 0;
                }
            }
            return false;
        }

        public event EventHandler CanExecuteChanged;
        /// <summary>
        /// OnlineFontViewModel calls this when a row's check state changes, so bound controls
        /// re-evaluate CanExecute.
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
