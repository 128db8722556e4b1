
/*
 * Performs a DL/T 645 broadcast time setting. It builds a DLT645 communication service from the
 * parameter's settings, starts it, and broadcasts the given time. The finally block stops the
 * service even if starting or broadcasting throws.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// DL/T 645对时服务
    /// </summary>
    public class TimeBroadcasting645Service : DLT645BroadcatingServiceBase<TimeBroadcastingParam>
    {
        /// <summary>
        /// 实现DL/T 645-2007广播对时的具体的流程。
        /// </summary>
        /// <param name="param">广播对时的参数</param>
        protected override void Broadcast(TimeBroadcastingParam param)
        {
            var commService = CommService.BuildCommService(param.CommSettings, "DLT645");
            try
            {
                commService.Start(2000);
                commService.DLT645CommService.BroadcastTiming(param.Time);
            }
            finally
            {
                commService.Stop();
            }
        }
    }
}
