/*
 * Runs when the wave-record menu item is chosen and opens the wave-record dialog for the device at
 * the currently selected online node. Nothing happens when no node is selected, the device is not
 * connected, or the node has no "FaultRecord" record type. When more than one record of that type
 * exists, the multi-record view is shown instead of the single view.
 */
using System.Windows;
using GARDERA.ZENRIREX.Framework;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.WaveRecord
{
    /// <summary>
    /// 录波业务菜单命令类
    /// </summary>
    public class WaveRecordCommand : AbstractMenuCommand
    {
        /// <summary>
        /// 响应事件
        /// </summary>
        public override void Run()
        {
            LoggingService.Info("Executing WaveRecordCommand...");
            var uri = DockerMangerService.GetOnlineCurrentSelectedNode();
            if (uri !=null)
            {
                var device = OnlineConfigService.GetConnectedDeviceByUri(uri);
                if (device != null)
                {
                    var recordType = string.Empty;
                    // FaultRecord is the only type checked here, so recordType is either
                    // "FaultRecord" or stays empty.
                    if (OnlineConfigService.RecordTypeExists(uri, "FaultRecord"))
                    {
                        recordType = "FaultRecord";
                    }
                    // An empty recordType means the node has no fault record, and no dialog is
                    // opened.
                    if (!string.Empty.Equals(recordType))
                    {
                        var sameTypeList = OnlineConfigService.SameTypeRecords(uri, "FaultRecord");
                        // A count of one or zero falls through to the single-record view.
                        if (sameTypeList.Count > 1)
                        {
                            var multiView = new WaveRecordMutiView(sameTypeList, Properties.Resources.Title,
                                                                   device.DeviceUri);

                            multiView.ShowDialog();
                            // Returning here keeps the single view from also opening after the
                            // multi view closes.
                            return;
                        }
                    
                        var view = new WaveRecordView(recordType, Properties.Resources.Title, device.DeviceUri);
                        view.ShowDialog();
                    }
                }
            }
        }
    }
}
