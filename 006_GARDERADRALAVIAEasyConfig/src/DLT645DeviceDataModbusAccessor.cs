/*
 * Adapts the generic device data accessor to DL/T 645 devices. Each call asks the DL/T 645 support
 * service, for the package id given at construction, to map parameter configs or named special
 * items to device data items. It then reads or writes those items through the service's DL/T 645
 * channel with the configured frame interval. Event records come from a fixed list of "SOE" items
 * read one per segment, and the "SoeIndex" item gives how many have been recorded. Digital
 * outputs, command-read records and interval records throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using GARDERA.DRALAVIA.DLT645Config;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 基于Modbus协议的的DLT645设备数据访问器。
    /// </summary>
    internal class DLT645DeviceDataModbusAccessor : DeviceDataAccessor
    {
        /// <summary>
        /// Package id used in every support-service lookup, so the item layouts all come from that
        /// one package.
        /// </summary>
        private string _packageId;

        private CommService _commService;

        public DLT645DeviceDataModbusAccessor(string packageId, CommService commService)
        {
            _packageId = packageId;
            _commService = commService;
        }

        public CommService GetCommService()
        {
            return _commService;
        }

        #region 实现DeviceDataAccessor的方法

        public override void ReadFromDevice(IList<ParameterConfig> groupConfigs, CancellationToken token)
        {
            // Items are mapped from the configs, filled by the read, then parsed back into the
            // same groupConfigs. The caller therefore finds the results in the objects it passed
            // in.
            IList<DataParam> devParam = BusinessInstanceCreator.Instance<IDlt645SupportService>().GetDeviceDataItems(_packageId, groupConfigs);
            _commService.DLT645CommService.ReadDeviceData(devParam, token, AppConfig.CommSettings.ModbusFrameInterval);
            BusinessInstanceCreator.Instance<IDlt645SupportService>().ParseDeviceConfigData(groupConfigs, devParam);
        }

        public override void WriteToDevice(IList<ParameterConfig> groupConfigs, CancellationToken token)
        {
            // Writing needs no parse-back; the item values come from groupConfigs through the
            // mapping.
            IList<DataParam> devParam = BusinessInstanceCreator.Instance<IDlt645SupportService>().GetDeviceDataItems(_packageId, groupConfigs);
            int modbusFrameInterval = AppConfig.CommSettings.ModbusFrameInterval;
            _commService.DLT645CommService.WriteDeviceData(devParam, token, modbusFrameInterval);
        }

        public void ExecuteCommand(string commandId)
        {
            // The channel's interval is refreshed from the current config before the command runs,
            // so a changed setting takes effect on this call.
            _commService.DLT645CommService.NotifyIntervalChange(AppConfig.CommSettings.ModbusFrameInterval);
            _commService.DLT645CommService.ExecuteCommand(commandId);
        }

        public void ExecuteCommand(string commandId, IList<ParameterConfig> groupConfigs, CancellationToken token)
        {
            var paramConfigs = BusinessInstanceCreator.Instance<IDlt645SupportService>().GetDeviceDataItems(_packageId, groupConfigs);

            // The channel's stored interval and the explicit argument below both come from the
            // same config value.
            _commService.DLT645CommService.NotifyIntervalChange(AppConfig.CommSettings.ModbusFrameInterval);
            int modbusFrameInterval = AppConfig.CommSettings.ModbusFrameInterval;
            _commService.DLT645CommService.ExecuteCommand(commandId, paramConfigs, token, modbusFrameInterval);
        }

        /// <summary>
        /// The accumulated count is the first "SoeIndex" item's value, read without cancellation.
        /// The maximum is the number of "SOE" items, which also caps how many segments
        /// ReadFromDevice will read.
        /// </summary>
        public override void ObtainRecordsInfo(HistoricDataGroup historicDataGroup, out int recordAccumulativeCount, out int recordMaxCount)
        {
            var indexReadParams = BusinessInstanceCreator.Instance<IDlt645SupportService>().GetSpecialDataItems(_packageId, "SoeIndex");
            _commService.DLT645CommService.ReadDeviceData(indexReadParams, CancellationToken.None, AppConfig.CommSettings.ModbusFrameInterval);
            recordAccumulativeCount = (int)indexReadParams[0].GetSimpleValue();

            var recordDataItems = BusinessInstanceCreator.Instance<IDlt645SupportService>().GetSpecialDataItems(_packageId, "SOE");
            recordMaxCount = recordDataItems.Count;
        }

        public override bool ReadFromDevice(HistoricDataGroup historicDataGroup, uint accumulativeCount, int segmentIndex, IList<RecordData> recordDatas, CancellationToken token)
        {
            var recordDataItems = BusinessInstanceCreator.Instance<IDlt645SupportService>().GetSpecialDataItems(_packageId, "SOE");
            uint count = (uint)recordDataItems.Count;
            // Only min(accumulativeCount, SOE item count) segments are readable. With 20 items and
            // an accumulated count of 5, segments 0–4 are read and segment 5 returns false; a
            // count above 20 is capped at 20.
            uint effectCount = accumulativeCount < count ? accumulativeCount : count;
            if (segmentIndex >= effectCount)
            {
                return false;
            }

            var record = recordDataItems[segmentIndex];
            // Each call reads only the one item for this segment.
            _commService.DLT645CommService.ReadDeviceData(new[] { record }, token, AppConfig.CommSettings.ModbusFrameInterval);

            var eventRecords = BusinessInstanceCreator.Instance<IDlt645SupportService>().ParseRecordDatas(_packageId, new[] { record }, "SOE");
            // These keys must match the parser's record fields. The first is cast to DateTime and
            // the rest to string, so a missing key or a different value type throws.
            var names = new[] { "时间", "事件类型", "描述", "记录值" };
            var dataValidity = true;
            foreach (var eventRecord in eventRecords)
            {
                // Records built here always have IsInvalid false and Index 0.
                var recordData = new RecordData { IsInvalid = !dataValidity, Index = 0, Time = (DateTime)eventRecord[names[0]] };

                recordData.Properties.Add(names[1], (string)eventRecord[names[1]]);
                recordData.Properties.Add(names[2], (string)eventRecord[names[2]]);
                recordData.Properties.Add(names[3], (string)eventRecord[names[3]]);

                recordDatas.Add(recordData);
            }
            // Returns true for any readable segment, even when the parser yields no records.
            return true;
        }

        // DL/T 645 devices have no DO, command-read records or interval records, so these reads
        // are not supported, as with the transports a register service does not support.
        public override void ReadFromDevice(IList<DigitalOutput> groupDo, CancellationToken token)
        {
            throw new NotSupportedException();
        }

        public override RecordData ReadFromDevice(HistoricDataGroup historicDataGroup, ReadRecordCommandExecutor executor, int dataIndex)
        {
            throw new NotSupportedException();
        }

        public override void ReadRecordBasicInfoFromDevice(HistoricDataGroup historicDataGroup, IList<IntervalRecordGroupInfo> groupInfos, IRegisterAccessor regAccessor, AsyncCompletedEventHandler readGroupCompletedHandler)
        {
            throw new NotSupportedException();
        }

        public override void ReadRecordBasicInfoFromDevice(HistoricDataGroup historicDataGroup, IList<IntervalRecordGroupInfo> groupInfos, IRegisterAccessor regAccessor, AsyncCompletedEventHandler readGroupCompletedHandler, List<int> index)
        {
            throw new NotSupportedException();
        }

        public override IList<RecordData> ReadFromDevice(HistoricDataGroup historicDataGroup, IntervalRecordGroupInfo groupBasicInfo, int groupIndex, int dataIndex, int dataLen)
        {
            throw new NotSupportedException();
        }

        public override bool ReadFromDevice(HistoricDataGroup historicDataGroup, IntervalRecordGroupInfo groupBasicInfo, int groupIndex, int recordStartIndex, int recordEndIndex, int segmentIndex, IList<RecordData> recordDatas)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
