/*
 * Menu command that writes an info log line and then hands adding a configuration file to
 * OfflineConfigService.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using GARDERA.ZENRIREX.Framework;

    public class AddConfigFileCommand : AbstractMenuCommand
    {
        public override void Run()
        {
            LoggingService.Info("Executing AddConfigFileCommand...");
            OfflineConfigService.AddConfigFile();
        }
    }
}
