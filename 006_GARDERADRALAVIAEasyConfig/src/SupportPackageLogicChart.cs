/*
 * Answers logic chart queries for a support package by reading its LogicConfigInfo from the
 * injected IDevSupportService. Each public query first resolves the configuration through
 * QueryConfigInfoByDataType, which recognizes only the data type "logic" in any letter case; any
 * other type yields 0 or null. The resolved configuration is then turned into a chart count, a
 * LogicChartInfo describing the chart file layout and its validation fields, or a Modbus file
 * register request for reading or clearing one chart.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GARDERA.DRALAVIA.SupportPackage.Interface;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class SupportPackageLogicChart : ISupportPackageLogicChart
    {
        private IDevSupportService _devSupportService;

        public SupportPackageLogicChart(IDevSupportService service)
        {
            _devSupportService = service;
        }


        #region ISupportPackageLogicChart 成员

        public int QueryLogicChartsCount(string supportPackageId, string dataType)
        {
            LogicConfigInfo configInfo = QueryConfigInfoByDataType(supportPackageId, dataType);
            if (configInfo != null)
            {
                return configInfo.MaxRecordCount;
            }
            return 0;
        }

        public LogicChartInfo QueryLogicChartInfo(string supportPackageId, string dataType)
        {
            LogicConfigInfo configInfo = QueryConfigInfoByDataType(supportPackageId, dataType);
            if (configInfo != null)
            {
                LogicChartInfo chartInfo = new LogicChartInfo();

                chartInfo.NameInfo = new LogicChartNameInfo();
                chartInfo.NameInfo.StartIndex = configInfo.Name.StartIndex;
                chartInfo.NameInfo.Length = configInfo.Name.Length;
                chartInfo.NameInfo.Encoding = configInfo.Name.ParseType;

                chartInfo.FileLength = configInfo.FileLength;

                chartInfo.ByteOrder = configInfo.FileEndianness;

                // The fixed header bytes are parsed from the configured comma-separated string by
                // HexStringParser.
                chartInfo.FixedFileHeader = HexStringParser.ParseBytes(configInfo.FileHeader, ',');

                chartInfo.ValidationInfo = new LogicChartValidationInfo();
                chartInfo.ValidationInfo.ControlMaxCount = configInfo.MaxContolCount;
                chartInfo.ValidationInfo.ValidControlCountStartIndex = configInfo.Count.StartIndex;
                chartInfo.ValidationInfo.ValidControlCountLength = configInfo.Count.Length;
                chartInfo.ValidationInfo.FirstControlDetailStartIndex = configInfo.Control.StartIndex;
                chartInfo.ValidationInfo.ControlDetailLength = configInfo.Control.Length;

                chartInfo.ValidationInfo.ControlCodeOffset = configInfo.ControlCodeIndex;
                chartInfo.ValidationInfo.ValidControlCodes = configInfo.ValidControlCodes;
                chartInfo.ValidationInfo.CrcControlStartIndex = configInfo.Crc.StartIndex;


                return chartInfo;
            }
            return null;
        }

        public ModbusReg QueryModbusRegOfLogicChartData(string supportPackageId, string dataType, int chartIndex)
        {
            LogicConfigInfo configInfo = QueryConfigInfoByDataType(supportPackageId, dataType);
            // chartIndex must lie between 0 and MaxRecordCount - 1; outside that range, as with an
            // unknown type, the result is null.
            if (configInfo != null && chartIndex >= 0 && chartIndex < configInfo.MaxRecordCount)
            {
                ModbusFileReg reg = new ModbusFileReg();
                // Each chart has its own file number counted from StartFileAddr; for example,
                // StartFileAddr 100 and chartIndex 2 give file 102, and the ushort cast drops any
                // bits above 16.
                reg.FileNum = (ushort)(configInfo.StartFileAddr + chartIndex);
                reg.RegCountPerRecord = 1;
                reg.StartAddress = 0;
                // Zero-filled buffer of FileLength / 2 sixteen-bit registers; for example,
                // FileLength 310 gives 155, and integer division drops an odd trailing byte.
                reg.Data.AddRange(new ushort[configInfo.FileLength / 2]);

                reg.WritableStartAddress = 3;
                reg.WriteSegments = new List<int>() { 19, 72, 63, 1 };

                return reg;
            }

            return null;
        }

        public ModbusReg QueryModbusRegOfClearingLogicChart(string supportPackageId, string dataType, int chartIndex = -1)
        {
            LogicConfigInfo configInfo = QueryConfigInfoByDataType(supportPackageId, dataType);
            // Only an upper bound is checked, because any negative index selects clearing all
            // charts.
            if (configInfo != null && chartIndex < configInfo.MaxRecordCount)
            {
                ModbusFileReg reg = new ModbusFileReg();
                reg.FileNum = (ushort)configInfo.CleanOpCommand.FileAddr;
                reg.RegCountPerRecord = 1;
                // With the default -1 the request targets AllIndex; an index of 3 with
                // SingleStartIndex 10 targets address 13.
                if (chartIndex < 0)
                {
                    reg.StartAddress = (ushort)configInfo.CleanOpCommand.AllIndex;
                }
                else
                {
                    reg.StartAddress = (ushort)(configInfo.CleanOpCommand.SingleStartIndex + chartIndex);
                }
                ushort code;
                // OpCommand is parsed as a plain decimal number; text that does not parse, such as
                // a hex form, falls back to 0xFF00.
                if (!UInt16.TryParse(configInfo.CleanOpCommand.OpCommand, out code))
                {
                    code = 0xFF00;
                }
                // The request carries exactly one register, holding that code.
                reg.Data.AddRange(new ushort[] { code });
                
                return reg;
            }

            return null;
        }

        #endregion

        /// <summary>
        /// 根据数据类型获取配置
        /// </summary>
        private LogicConfigInfo QueryConfigInfoByDataType(string supportPackageId, string dataType)
        {

            // dataType must not be null, since ToLowerInvariant is called on it directly.
            dataType = dataType.ToLowerInvariant();
            if (dataType == "logic")
            {
                return _devSupportService.GetLogicConfigInfo(supportPackageId);
            }
            return null;
        }
    }
}
