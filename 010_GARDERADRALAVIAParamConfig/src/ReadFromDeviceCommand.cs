using System;
using System.Threading;
using System.Windows.Input;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.ParamConfig.Properties;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.ParamConfig
{
    // 读取设备参数
    internal class ReadFromDeviceCommand : ICommand
    {
        /// <summary>
        /// Starts reading the group under the uri, then shows a shade that can cancel it through
        /// the same token source. Parameters that are not a Uri are ignored.
        /// </summary>
        public void Execute(object parameter)
        {
            Uri uri = parameter as Uri;
            if (uri != null)
            {
                CancellationTokenSource source = new CancellationTokenSource();
                OnlineConfigService.ReadGroupDataFromDevice(uri, source.Token);
                PromptService.ShowExceptShade(null, Resources.Prompt_Reading, source);
            }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
    }
}
