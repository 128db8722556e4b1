/*
 * Command that reads a configuration group from the device and shows a waiting shade that can
 * cancel the read.
 */
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig;
using System;
using System.Windows;
using System.Windows.Input;
using CText = GARDERA.DRALAVIA.FontConfig.Properties.Resources;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.FontConfig
{
    // 读取设备数据
    internal class ReadFromDeviceCommand : ICommand
    {

        public void Execute(object parameter)
        {
            Uri uri = parameter as Uri;
            if (uri != null)
            {
                // The same source is handed to the read and to the shade, so cancelling from the
                // shade can signal the read's token.
                CancellationTokenSource source = new CancellationTokenSource();
                OnlineConfigService.ReadGroupDataFromDevice(uri,source.Token);
                PromptService.ShowExceptShade(null, CText.Prompt_Reading, source);
            }
        }

        public bool CanExecute(object parameter)
        {
            // Always enabled, and CanExecuteChanged is never raised.
            return true;
        }

        public event EventHandler CanExecuteChanged;
    }
}
