/*
 * Opens the energy-bill record viewer for the device selected in the online tree, if that device
 * is connected. The record type is "EnergyBill" when the device has it, otherwise
 * "EnergyBillRecorder". All records of that type are then listed: more than one opens the tabbed
 * multi-view, and fewer opens the single view. Both windows are shown modally, so Run returns only
 * after the user closes them.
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
    /// EnergyBill的Command实现
    /// </summary>
    public class EnergyBillCommand : AbstractMenuCommand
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
                    // When neither type exists, the string stays empty and is still passed on to
                    // SameTypeRecords and to the view.
                    string energyBillType = string.Empty;
                    if (OnlineConfigService.RecordTypeExists(devUri, "EnergyBill"))
                        energyBillType = "EnergyBill";
                    else if (OnlineConfigService.RecordTypeExists(devUri, "EnergyBillRecorder"))
                        energyBillType = "EnergyBillRecorder";

                    List<string> recordTypes = OnlineConfigService.SameTypeRecords(devUri, energyBillType);
                    if (recordTypes.Count > 1)
                    {
                        var multiView = new TimerRecordMultiView(recordTypes, Resources.EnergyBill, connectedDev.DeviceUri);
                        multiView.ShowDialog();
                    }
                    else
                    {
                        var view = new TimerRecordView(energyBillType, Resources.EnergyBill, connectedDev.DeviceUri);
                        view.ShowDialog();
                    }
                    
                }
            }
        }
    }
}
