/*
 * Menu command whose Run logs its execution and then delegates cutting a configuration file to
 * OfflineConfigService.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using GARDERA.ZENRIREX.Framework;

    public class CutConfigFileCommand : AbstractMenuCommand
    {
        #region Overrides of MenuItemCommand

        public override void Run()
        {
            LoggingService.Info("Executing CutConfigFileCommand...");
            OfflineConfigService.CutConfigFile();
        }

        #endregion
    }
}
