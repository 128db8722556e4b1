/*
 * Toggles a digital output. Execute looks up the DigitalOutput behind a Uri under the tab's Uri
 * and sends the opposite of its IsActive state. CanExecute is always true.
 */
using System;
using System.Windows.Input;
using GARDERA.DRALAVIA.EasyConfig;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.DeviceControl
{
    /// <summary>
    /// Switches the digital output named by the parameter Uri to the other state.
    /// </summary>
    public class RemoteControlCommand : ICommand
    {
        private readonly Uri _tabUri;

        public RemoteControlCommand(Uri tabUri)
        {
            _tabUri = tabUri;
        }

        public void Execute(object parameter)
        {
            var doUri = parameter as Uri;
            // A parameter that is not a Uri, or a Uri from another tab, is ignored without error.
            if (doUri != null && _tabUri.IsBaseOf(doUri))
            {
                var output = OnlineConfigService.GetDeviceResource(doUri) as DigitalOutput;
                if (output != null)
                {
                    // An active output is sent false and an inactive one true.
                    OnlineConfigService.SendControlCommand(doUri, !output.IsActive);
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
