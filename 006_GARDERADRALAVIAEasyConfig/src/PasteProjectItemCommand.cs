/*
 * Menu command whose Run writes an info log line and then delegates pasting the project item to
 * OfflineConfigService.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using GARDERA.ZENRIREX.Framework;

    public class PasteProjectItemCommand : AbstractMenuCommand
    {
        #region Overrides of MenuItemCommand

        public override void Run()
        {
            LoggingService.Info("Executing PasteProjectItemCommand...");
            OfflineConfigService.PasteProjectItem();
        }

        #endregion
    }
}
