/*
 * Enables the energy-bill menu entry only when an online device node is selected, that device
 * offers an "EnergyBill" or "EnergyBillRecorder" record type, and the user holds read-config
 * authority on it. These are the same types EnergyBillCommand looks for.
 */
#region using directives

using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.ZENRIREX.Framework;

#endregion

namespace GARDERA.DRALAVIA.TimerRecord
{
    public class EnergyBillEvaluator : IConditionEvaluator
    {
        #region IConditionEvaluator Members

        public bool IsValid(object owner, Condition condition)
        {
            var devUri = DockerMangerService.GetOnlineCurrentSelectedNode();
            if (devUri == null)
                return false;

            return (OnlineConfigService.RecordTypeExists(devUri, "EnergyBill")
                    || OnlineConfigService.RecordTypeExists(devUri, "EnergyBillRecorder"))
                   && OnlineConfigService.HasAuthorityOnDevice(devUri, AuthorityOnDevice.ReadConfig);
        }
        #endregion
    }
}
