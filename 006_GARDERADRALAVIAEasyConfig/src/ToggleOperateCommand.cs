/*
 * Checkable menu command that logs its run and calls the docking service to show the operate view;
 * its check mark mirrors whether that view is shown.
 */
using GARDERA.ZENRIREX.Framework;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class ToggleOperateCommand : AbstractCheckableMenuCommand
    {
        public override void Run()
        {
            LoggingService.Info("Executing OperateCommand...");
            DockerMangerService.ShowOperateView(false);
        }

        public override bool IsChecked
        {
            get
            {
                return DockerMangerService.IsOperateViewShow;
            }
        }
    }
}
