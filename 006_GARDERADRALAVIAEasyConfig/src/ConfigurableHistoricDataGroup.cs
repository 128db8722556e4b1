/*
 * A record group whose Clone keeps this derived type: it builds a new instance from the Uri and
 * name, then copies the shared fields through CopyTo.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 可配置的定时记录类历史数据功能组，其记录组信息由设备寄存器读取
    /// </summary>
    public class ConfigurableHistoricDataGroup : RecordDataGroup
    {
        public ConfigurableHistoricDataGroup(Uri uri, string groupName)
            : base(uri, groupName)
        {
        }

        public override IDeviceFunctionGroup Clone()
        {
            var clone = new ConfigurableHistoricDataGroup(Uri, GroupName);
            CopyTo(clone);
            return clone;
        }
    }
}
