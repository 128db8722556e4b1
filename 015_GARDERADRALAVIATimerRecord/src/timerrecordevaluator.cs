/*
 * Enables the timer-record menu entry only when an online device node is selected, that device
 * offers a "DataRecorder" or "SimpleRecorder" record type, and the user holds read-config
 * authority. These are the same types TimerRecordCommand looks for.
 */
#region using directives

using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.ZENRIREX.Framework;

#endregion

namespace GARDERA.DRALAVIA.TimerRecord
{
    public class TimerRecordEvaluator : IConditionEvaluator
    {
        #region IConditionEvaluator Members

        public bool IsValid(object owner, Condition condition)
        {
            var devUri = DockerMangerService.GetOnlineCurrentSelectedNode();
            if (devUri == null)
                return false;

            return (OnlineConfigService.RecordTypeExists(devUri, "DataRecorder")
                    || OnlineConfigService.RecordTypeExists(devUri, "SimpleRecorder"))
                   && OnlineConfigService.HasAuthorityOnDevice(devUri, AuthorityOnDevice.ReadConfig);
        }
        #endregion
    }
}
