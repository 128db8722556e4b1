/*
 * Starts a device read for a group Uri and shows a waiting shade that is given the same
 * CancellationTokenSource; CustumEventArgs just carries one object in Param.
 */
using System;
using System.Windows.Input;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.LogicConfig.Properties;
using System.Threading;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.LogicConfig
{
    internal class CustumEventArgs : EventArgs
    {
        public object Param { get; set; }
    }

    internal class ReadFromDeviceCommand : ICommand
    {
        public void Execute(object parameter)
        {
            var uri = parameter as Uri;
            if (uri != null)
            {
                var token = new CancellationTokenSource();
                OnlineConfigService.ReadGroupDataFromDevice(uri, token.Token);
                //正在读取...
                PromptService.ShowExceptShade(null, Resources.Prompt_Reading, token, false);
            }            
        }

        public bool CanExecute(object parameter)
        {
            // Always enabled; Execute itself ignores a parameter that is not a Uri.
            return true;
        }

        public event EventHandler CanExecuteChanged;
    }
}
