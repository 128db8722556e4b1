/*
 * Checkable menu command that logs its run and calls the docking service to show the device view;
 * its check mark mirrors whether that view is shown.
 */
using GARDERA.ZENRIREX.Framework;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class ToggleDeviceCommand : AbstractCheckableMenuCommand
    {
        public override void Run()
        {
            LoggingService.Info("Executing DeviceCommand...");
            DockerMangerService.ShowDeviceView(false);
        }

        public override bool IsChecked
        {
            get
            {
                return DockerMangerService.IsDeviceViewShow;
            }
        }
    }
}
