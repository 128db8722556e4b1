/*
 * Menu command whose Run logs its execution and then delegates cutting the project item to
 * OfflineConfigService.CutProjectItem.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using GARDERA.ZENRIREX.Framework;

    public class CutProjectItemCommand : AbstractMenuCommand
    {
        #region Overrides of MenuItemCommand

        public override void Run()
        {
            LoggingService.Info("Executing CutProjectItemCommand...");
            OfflineConfigService.CutProjectItem();
        }

        #endregion
    }
}
