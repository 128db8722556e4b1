/*
 * Carries a broadcast time and the start address of its time registers.
 */
using System;


namespace GARDERA.DRALAVIA.EasyConfig
{
    public class TimeBroadcastingParam : BroadcastingParamBase
    {
        public ushort TimeRegStartAddr { get; set; }
        public DateTime Time { get; set; }
    }
}
