/*
 * Menu command whose Run logs its execution and then delegates cutting a folder to
 * OfflineConfigService.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using GARDERA.ZENRIREX.Framework;

    public class CutFolderCommand : AbstractMenuCommand
    {
        #region Overrides of MenuItemCommand

        public override void Run()
        {
            LoggingService.Info("Executing CutFolerCommand...");
            OfflineConfigService.CutFolder();
        }

        #endregion
    }
}
