/*
 * Menu command that logs its execution and renames through OfflineConfigService.RenameProjectItem,
 * the entry point shared by all three rename commands.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using GARDERA.ZENRIREX.Framework;

    public class RenameConfigFileCommand : AbstractMenuCommand
    {
        #region Overrides of MenuItemCommand

        public override void Run()
        {
            LoggingService.Info("Executing RenameConfigFileCommand...");
            OfflineConfigService.RenameProjectItem();
        }

        #endregion
    }
}
