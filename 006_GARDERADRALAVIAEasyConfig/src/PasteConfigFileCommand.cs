/*
 * Menu command whose Run writes an info log line and then delegates pasting a configuration file
 * to OfflineConfigService.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using GARDERA.ZENRIREX.Framework;

    public class PasteConfigFileCommand : AbstractMenuCommand
    {
        #region Overrides of MenuItemCommand

        public override void Run()
        {
            LoggingService.Info("Executing PasteConfigFileCommand...");
            OfflineConfigService.PasteConfigFile();
        }

        #endregion
    }
}
