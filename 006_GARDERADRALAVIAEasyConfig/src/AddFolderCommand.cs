/*
 * Menu command that logs its execution, then asks OfflineConfigService to add a folder.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using GARDERA.ZENRIREX.Framework;

    public class AddFolderCommand : AbstractMenuCommand
    {
        public override void Run()
        {
            LoggingService.Info("Executing AddFolderCommand...");
            OfflineConfigService.AddFolder();
        }
    }
}
