/*
 * Menu command whose Run writes an info log line and then delegates deleting a folder to
 * OfflineConfigService.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using GARDERA.ZENRIREX.Framework;

    public class DeleteFolderCommand : AbstractMenuCommand
    {
        #region Overrides of MenuItemCommand

        public override void Run()
        {
            LoggingService.Info("Executing DeleteFolderCommand...");
            OfflineConfigService.DeleteFolder();
        }

        #endregion
    }
}
