/*
 * Broadcasting parameter that adds a ulong communication address to the inherited communication
 * settings.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    public class DLT645CommAddressParam : BroadcastingParamBase
    {
        public ulong CommAddress { get; set; }
    }
}
