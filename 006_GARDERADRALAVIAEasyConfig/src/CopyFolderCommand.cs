/*
 * Menu command whose Run logs its execution and then delegates copying a folder to
 * OfflineConfigService.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using GARDERA.ZENRIREX.Framework;

    public class CopyFolderCommand : AbstractMenuCommand
    {
        #region Overrides of MenuItemCommand

        public override void Run()
        {
            LoggingService.Info("Executing CopyFolderCommand...");
            OfflineConfigService.CopyFolder();
        }

        #endregion
    }
}
