/*
 * Returns true only when a node is selected and both OnlineConfigService checks pass, for the
 * "FaultRecord" record type and ReadConfig authority; owner and condition are ignored.
 */
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.ZENRIREX.Framework;

namespace GARDERA.DRALAVIA.WaveRecord
{
    public class WaveRecordEvaluator : IConditionEvaluator
    {
        public bool IsValid(object owner, Condition condition)
        {
            Uri dev = DockerMangerService.GetOnlineCurrentSelectedNode();
            return dev != null && OnlineConfigService.RecordTypeExists(dev, "FaultRecord")
                   && OnlineConfigService.HasAuthorityOnDevice(dev, AuthorityOnDevice.ReadConfig);
        }
    }
}
