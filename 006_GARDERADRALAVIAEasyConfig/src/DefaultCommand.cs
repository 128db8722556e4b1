/*
 * Menu command that logs its run and asks the docking service to restore the default view layout.
 */
using GARDERA.ZENRIREX.Framework;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 恢复默认布局样式
    /// </summary>
    public class DefaultCommand : AbstractCommand
    {
        public override void Run()
        {
            LoggingService.Info("Executing DefaultCommand...");
            DockerMangerService.DefaultView();
        }
    }
}
