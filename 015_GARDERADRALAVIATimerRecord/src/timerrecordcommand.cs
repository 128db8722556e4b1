/*
 * Opens the timer-record viewer for the connected device selected in the online tree, using
 * "DataRecorder" when present and otherwise "SimpleRecorder". If neither type exists, nothing is
 * shown. Otherwise every record of the chosen type is listed: more than one opens the tabbed
 * multi-view with those names, and one or none opens the single view for the type itself. Both
 * windows are modal.
 */
#region using directives

using System.Collections.Generic;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.TimerRecord.Properties;
using GARDERA.ZENRIREX.Framework;

#endregion

namespace GARDERA.DRALAVIA.TimerRecord
{
    /// <summary>
    /// TimerRecord的Command实现
    /// </summary>
    public class TimerRecordCommand : AbstractMenuCommand
    {
        /// <summary>
        /// 执行命令
        /// </summary>
        public override void Run()
        {
            LoggingService.Info("Executing ConnectCommand...");

            Uri devUri = DockerMangerService.GetOnlineCurrentSelectedNode();
            if (devUri != null)
            {
                var connectedDev = OnlineConfigService.GetConnectedDeviceByUri(devUri);
                if (connectedDev != null)
                {
                    string timerRecordType = string.Empty;
                    if (OnlineConfigService.RecordTypeExists(devUri, "DataRecorder"))
                        timerRecordType = "DataRecorder";
                    else if (OnlineConfigService.RecordTypeExists(devUri, "SimpleRecorder"))
                        timerRecordType = "SimpleRecorder";
                    // Guards the lookups below, so a device with neither recorder type shows no
                    // window at all and the command simply returns.
                    if (!timerRecordType.Equals(string.Empty))
                    {
                        List<string> recordTypes = OnlineConfigService.SameTypeRecords(devUri, timerRecordType);
                        if (recordTypes.Count > 1)
                        {
                            var multiView = new TimerRecordMultiView(recordTypes, Resources.TimerRecord, connectedDev.DeviceUri);
                            multiView.ShowDialog();
                        }
                        else
                        {
                            var view = new TimerRecordView(timerRecordType, Resources.TimerRecord, connectedDev.DeviceUri);
                            view.ShowDialog();
                        }
                    }
                }
            }
        }
    }
}
