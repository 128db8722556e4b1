/*
 * Menu command that logs its execution, then asks OfflineConfigService to import a folder.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using GARDERA.ZENRIREX.Framework;

    public class ImportFolderCommand : AbstractMenuCommand
    {
        public override void Run()
        {
            LoggingService.Info("Executing ImportFolderCommand...");
            OfflineConfigService.ImportFolder();
        }
    }
}
