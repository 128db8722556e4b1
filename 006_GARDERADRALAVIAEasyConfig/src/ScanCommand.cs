/*
 * Command whose Run only writes an info log entry saying it executed.
 */
using GARDERA.ZENRIREX.Framework;



namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 扫描命令
    /// </summary>
    public class ScanCommand:AbstractCommand
    {
        /// <summary>
        /// 命令运行
        /// </summary>
        public override void Run()
        {
            LoggingService.Info("Executing ScanCommand...");
        }
    }
}
