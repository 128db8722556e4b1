/*
 * Menu command whose Run writes an info log line and then delegates copying a configuration file
 * to OfflineConfigService.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using GARDERA.ZENRIREX.Framework;

    public class CopyConfigFileCommand : AbstractMenuCommand
    {
        #region Overrides of MenuItemCommand

        public override void Run()
        {
            LoggingService.Info("Executing CopyConfigFileCommand...");
            OfflineConfigService.CopyConfigFile();
        }

        #endregion
    }
}
