/*
 * Menu command that logs its execution, then asks OfflineConfigService to export a folder.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using GARDERA.ZENRIREX.Framework;

    public class ExportFolderCommand : AbstractMenuCommand
    {
        public override void Run()
        {
            LoggingService.Info("Executing ExportFolderCommand...");
            OfflineConfigService.ExportFolder();
        }
    }
}
