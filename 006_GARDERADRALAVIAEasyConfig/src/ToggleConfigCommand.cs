/*
 * Checkable menu command that logs its run and calls the docking service to show the config view;
 * its check mark mirrors whether that view is shown.
 */
using GARDERA.ZENRIREX.Framework;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class ToggleConfigCommand : AbstractCheckableMenuCommand
    {
        public override void Run()
        {
            LoggingService.Info("Executing ConfigCommand...");
            DockerMangerService.ShowConfigView(false);
        }

        public override bool IsChecked
        {
            get
            {
                return DockerMangerService.IsConfigViewShow;
            }
        }
    }
}
