/*
 * Menu command that logs its execution, then asks OfflineConfigService to import a configuration
 * file.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using GARDERA.ZENRIREX.Framework;

    public class ImportConfigFileCommand : AbstractMenuCommand
    {
        public override void Run()
        {
            LoggingService.Info("Executing ImportConfigFileCommand...");
            OfflineConfigService.ImportConfigFile();
        }
    }
}
