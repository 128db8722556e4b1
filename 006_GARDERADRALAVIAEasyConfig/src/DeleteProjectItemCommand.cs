/*
 * Menu command whose Run writes an info log line and then delegates deleting the project item to
 * OfflineConfigService.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using GARDERA.ZENRIREX.Framework;

    public class DeleteProjectItemCommand : AbstractMenuCommand
    {
        /// <summary>
        /// Delete
        /// </summary>
        public override void Run()
        {
            LoggingService.Info("Executing DeleteProjectItemCommand...");
            OfflineConfigService.DeleteProjectItem();
        }
    }
}
