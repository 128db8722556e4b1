
/*
 * Carries the month, day, hour and minute settings of a freeze broadcast on top of the base
 * parameters.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    public class FreezeBroadcastingParam : BroadcastingParamBase
    {
        public int TimeMonth { get; set; }
        public int TimeDay { get; set; }
        public int TimeHour { get; set; }
        public int TimeMinute { get; set; }
    }
}
