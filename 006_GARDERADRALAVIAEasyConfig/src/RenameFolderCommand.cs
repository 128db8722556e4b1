/*
 * Menu command whose Run writes an info log line and then renames through
 * OfflineConfigService.RenameProjectItem.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using GARDERA.ZENRIREX.Framework;

    public class RenameFolderCommand : AbstractMenuCommand
    {
        #region Overrides of MenuItemCommand

        public override void Run()
        {
            LoggingService.Info("Executing RenameFolderCommand...");
            OfflineConfigService.RenameProjectItem();
        }

        #endregion
    }
}
