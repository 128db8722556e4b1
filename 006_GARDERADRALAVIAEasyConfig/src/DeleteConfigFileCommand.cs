/*
 * Menu command that logs its execution, then asks OfflineConfigService to delete a configuration
 * file.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using GARDERA.ZENRIREX.Framework;

    public class DeleteConfigFileCommand : AbstractMenuCommand
    {
        public override void Run()
        {
            LoggingService.Info("Executing DeleteConfigFileCommand...");
            OfflineConfigService.DeleteConfigFile();
        }
    }
}
