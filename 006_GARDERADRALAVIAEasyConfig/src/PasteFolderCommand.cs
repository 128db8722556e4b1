/*
 * Menu command whose Run writes an info log line and then delegates pasting a folder to
 * OfflineConfigService.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using GARDERA.ZENRIREX.Framework;

    public class PasteFolderCommand : AbstractMenuCommand
    {
        #region Overrides of MenuItemCommand

        public override void Run()
        {
            LoggingService.Info("Executing PasteFolderCommand...");
            OfflineConfigService.PasteFolder();
        }

        #endregion
    }
}
