/*
 * Menu command that logs its execution, then asks OfflineConfigService to export a configuration
 * file.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using GARDERA.ZENRIREX.Framework;

    public class ExportConfigFileCommand : AbstractMenuCommand
    {
        public override void Run()
        {
            LoggingService.Info("Executing ExportConfigFileCommand...");
            OfflineConfigService.ExportConfigFile();
        }
    }
}
