/*
 * Checkable menu command that logs its run and calls the docking service to show the debug view;
 * its check mark mirrors whether that view is shown.
 */
using GARDERA.ZENRIREX.Framework;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class ToggleDebugCommand : AbstractCheckableMenuCommand
    {
        public override void Run()
        {
            LoggingService.Info("Executing DebugCommand...");
            DockerMangerService.ShowDebugView(false);
        }

        public override bool IsChecked
        {
            get
            {
                return DockerMangerService.IsDebugViewShow;
            }
        }
    }
}
