/*
 * Sends a DLT645 broadcast freeze command that carries month, day, hour and minute from the
 * parameter, over a communication service built from the parameter's settings.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    public class FreezeBroadcasting645Service : DLT645BroadcatingServiceBase<FreezeBroadcastingParam>
    {
        protected override  void Broadcast(FreezeBroadcastingParam param)
        {
            var commService = CommService.BuildCommService(param.CommSettings, "DLT645");
            try
            {
                commService.Start(2000);
                commService.DLT645CommService.BroadcastFreezing(
                    (byte)param.TimeMonth, (byte)param.TimeDay,
                    (byte)param.TimeHour, (byte)param.TimeMinute);
            }
            finally
            {
                // Stop runs in finally, so the channel is stopped even when starting or
                // broadcasting throws.
                commService.Stop();
            }            
        }
    }
}
