/*
 * Edits logic chart configurations and clears logic charts on devices, using support-package logic
 * chart information that the constructor queries under the key "logic" for one device model. The
 * per-chart methods change the LogicChartConfig in place: they set IsValid, update ChartName, let
 * _logicChartInfo rewrite ChartFileBytes, and copy the name into Value. The device methods build a
 * register write for each chart index and send it through the device's register communication
 * service.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using GARDERA.ZENRIREX.Modbus;
    using System.Collections.Generic;

    public class LogicChartService
    {
        private readonly ISupportPackageLogicChart _supportPackageLogicChart;
        private readonly LogicChartInfo _logicChartInfo;

        public LogicChartService(DeviceModelInfo modelInfo)
        {
            _supportPackageLogicChart = BusinessInstanceCreator.Instance<ISupportPackageLogicChart>();
            _logicChartInfo = _supportPackageLogicChart.QueryLogicChartInfo(modelInfo.SupportPackageId, "logic");
        }

        public void RenameChart(LogicChartConfig logicChart, string newName)
        {
            // Renaming to the current name returns before anything is touched, so IsValid and the
            // file bytes stay as they were.
            if (logicChart.ChartName == newName)
            {
                return;
            }

            logicChart.IsValid = true;
            logicChart.ChartName = newName;
            _logicChartInfo.RenameLogicChartFileName(logicChart.ChartFileBytes, newName);
            logicChart.Value = logicChart.ChartName;
        }

        public void ObtainLogicChartConfigFromChartFileData(byte[] fileBytes, LogicChartConfig logicChart)
        {
            logicChart.IsValid = true;
            // The name is read from the incoming bytes before they are merged into the existing
            // ChartFileBytes.
            logicChart.ChartName = _logicChartInfo.ObtainName(fileBytes);
            _logicChartInfo.UpdateLogicChartFileBytes(logicChart.ChartFileBytes, fileBytes, 1);
            logicChart.Value = logicChart.ChartName;
        }

        public void ClearLogicChartContent(LogicChartConfig logicChart)
        {
            logicChart.IsValid = true;
            logicChart.ChartName = string.Empty;
            _logicChartInfo.ClearLogicChartFileContent(logicChart.ChartFileBytes);
            logicChart.Value = logicChart.ChartName;
        }

        public void ClearLogicChartsInDevice(OnlineDevice device, IList<int> indices)
        {
            for (int i = 0; i < indices.Count; i++)
            {
                ClearLogicChartInDevice(device, indices[i]);
            }
        }

        public void ClearAllLogicChartsInDevice(OnlineDevice device)
        {
            // Sends a single clear using index -1, the same value as the private method's default.
            ClearLogicChartInDevice(device, -1);
        }

        private void ClearLogicChartInDevice(OnlineDevice device, int index = -1)
        {
            var packageIdentifier = device.ModelInfo.SupportPackageId;
            var modbusReg = _supportPackageLogicChart.QueryModbusRegOfClearingLogicChart(
                packageIdentifier, "logic", index);
            device.Device.DevCommService.RegCommService.WriteRegisters(modbusReg);
        }

        public int GetNameLength(string name)
        {
            return _logicChartInfo.ObtainNameLength(name);
        }
    }
}
