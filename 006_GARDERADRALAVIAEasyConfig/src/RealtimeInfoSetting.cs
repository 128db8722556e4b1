/*
 * Plain holder for a protocol, version and refresh period, all kept as strings.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    public class RealtimeInfoSetting
    {
        public string Protocol
        {
            get;
            set;
        }

        public string Version
        {
            get;
            set;
        }

        public string RefreshPeriod
        {
            get;
            set;
        }
    }
}
