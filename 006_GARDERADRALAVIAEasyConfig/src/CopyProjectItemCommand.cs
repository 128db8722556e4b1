/*
 * Menu command whose Run logs its execution and then delegates copying the project item to
 * OfflineConfigService.CopyProjectItem.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using GARDERA.ZENRIREX.Framework;

    public class CopyProjectItemCommand : AbstractMenuCommand
    {
        #region Overrides of MenuItemCommand

        public override void Run()
        {
            LoggingService.Info("Executing CopyProjectItemCommand...");
            OfflineConfigService.CopyProjectItem();
        }

        #endregion


    }
}
