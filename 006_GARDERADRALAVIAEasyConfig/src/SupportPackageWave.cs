/*
 * Turns a support package's record description into wave file lists, Modbus transfer layouts and
 * parsed wave data, all through the injected device support service. Query methods fetch
 * RecordBasicInfo for a data type and throw SupportPackageException when none exists. Parse
 * methods pass raw bytes to ParseRecordData starting at offset 0, take the first result as a
 * ParsedRawFault, and hand it with the WaveData to ComtradeConverter. Register lookups go through
 * two private helpers that return null rather than throw when a register is not configured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARDERA.DRALAVIA.EasyConfig.Properties;
using GARDERA.DRALAVIA.SupportPackage.Interface;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class SupportPackageWave : ISupportPackageWave
    {
        private readonly IDevSupportService _devSupportService;

        public SupportPackageWave(IDevSupportService service)
        {
            _devSupportService = service;
        }

        public IList<WaveFile> QueryWaveFileInfo(string supportPackageId, string dataType)
        {
            RecordBasicInfo waveInfo = _devSupportService.GetRecordBasicInfo(supportPackageId, dataType);
            if (null == waveInfo)
            {
                throw new SupportPackageException(string.Format(Resources.Exception_FailedToQueryRecordRegInfo, dataType));
            }
            List<WaveFile> waveFiles = new List<WaveFile>();
            //当FileName字段值为空或不存在文件名称时，自动生成文件名称
            if (null != waveInfo.FileName)
            {
                // Blank names are skipped, so a non-null list whose entries are all blank gives an
                // empty result. Names are generated only when the list itself is null.
                for (int i = 0; i < waveInfo.FileName.Count; i++)
                {
                    if (!string.IsNullOrWhiteSpace(waveInfo.FileName[i]))
                    {
                        waveFiles.Add(BuildWaveFile(waveInfo.FileName[i], waveInfo));
                    }
                }
            }
            else
            {
                for (int i = 0; i < waveInfo.RecordTotal; i++)
                {
                    // Generated names are 1-based: with RecordTotal 3 they are Wave1, Wave2 and
                    // Wave3.
                    waveFiles.Add(BuildWaveFile(string.Format("Wave{0}", i + 1), waveInfo));
                }
            }
            return waveFiles;
        }

        /// <summary>
        /// 根据记录类型查询配置的录波寄存器Modbus地址
        /// </summary>
        /// <param name="supportPackageId"></param>
        /// <param name="dataType">数据类型（案例：DisturbanceRecord，OverloadRecord）</param>
        /// <returns></returns>
        public WaveDataModbusTransferInfo QueryWaveFileModbusInfo(string supportPackageId, string dataType)
        {
            RecordBasicInfo waveInfo = _devSupportService.GetRecordBasicInfo(supportPackageId, dataType);
            if (null == waveInfo)
            {
                throw new SupportPackageException(string.Format(Resources.Exception_FailedToQueryRecordRegInfo, dataType));
            }
            // Extended registers are found by exact key. This method looks up "PionterOffset",
            // while QueryWaveStoredFileModbusInfo looks up "PointerOffset".
            var extendRegs = waveInfo.ExtendRegs;
            ModbusReg writeIndex = ConvertToModbusRegister(waveInfo.WritePointerReg);
            ModbusReg readOffset = ExtractModbusRegisterFromDict(extendRegs, "PionterOffset");
            ModbusReg sampleSelect = ConvertToModbusRegister(waveInfo.WriteChannelPointer);

            WaveDataModbusTransferInfo info = new WaveDataModbusTransferInfo();
            info.FileName = ExtractModbusRegisterFromDict(extendRegs, "FileName");
            info.FileLength = ExtractModbusRegisterFromDict(extendRegs, "FileSize");
            info.ReadingOffset = readOffset;
            info.ValidBytesCountInBuffer = ExtractModbusRegisterFromDict(extendRegs, "ValidCount");

            // A write pointer without a read offset selects the write-index variant. The new
            // object drops the file name, length, offset and valid-count registers set just above.
            if (writeIndex != null && readOffset == null)
            {
                info = new WriteIndexWaveDataModbusTransferInfo
                {
                    Index = writeIndex,
                };
            }

            // When both a write pointer and a channel pointer exist, this choice replaces any
            // earlier one. A mode of "channel", in any case, selects the one-channel variant, and
            // every other mode selects the no-file-system variant. The channel count is Max − Min
            // + 1, so Min 0 and Max 7 give "8". All these values are passed as strings.
            if (writeIndex != null && sampleSelect != null)
            {
                if (!string.IsNullOrEmpty(waveInfo.Mode) && waveInfo.Mode.ToLower().Equals("channel"))
                {
                    info = new OneChannelWaveDataModbusTransferInfo
                    {
                        Index = writeIndex,
                        SampleChannelNum = sampleSelect,
                        BasicInfoRegCountExp = waveInfo.ChannelOffset.ToString(),
                        SampleChannelStartNumExp = waveInfo.MinChannelIndex.ToString(),
                        SampleChannelCountExp = (waveInfo.MaxChannelIndex - waveInfo.MinChannelIndex + 1).ToString(),
                    };
                }
                else
                {
                    info = new NoFileSystemWaveDataModbusTransferInfo
                    {
                        Index = writeIndex,
                        SampleChannelNum = sampleSelect,
                        BasicInfoRegCountExp = waveInfo.ChannelOffset.ToString(),
                        SampleChannelStartNumExp = waveInfo.MinChannelIndex.ToString(),
                        SampleChannelCountExp = (waveInfo.MaxChannelIndex - waveInfo.MinChannelIndex + 1).ToString(),
                    };
                }
            }
            // These are set after the variant is chosen, so every variant gets the buffer, total
            // count and record name. The record name falls back to the FaultRecord resource when
            // Tag is null or empty.
            info.Buffer = ExtractModbusRegisterFromDict(extendRegs, "CacheArea");
            info.TotalCount = ConvertToModbusRegister(waveInfo.TotalPointerReg);

            info.RecordName = string.IsNullOrEmpty(waveInfo.Tag) ? Resources.FaultRecord : waveInfo.Tag;
            return info;
        }

        public DateTime? ParseWaveTriggerTime(string supportPackageId, string dataType, WaveData waveData)
        {
            List<IParsedRawData> parsedRawDatas = null;
            // This overload parses the whole Data array. The trigger time comes from the first
            // parsed result, and null is returned when there are none.
            if (!_devSupportService.ParseRecordData(supportPackageId, dataType, (UInt16)0, waveData.Data, out parsedRawDatas))
            {
                throw new SupportPackageException(string.Format(Resources.Exception_FailedToParseRecordRegData, dataType));
            }

            if (null != parsedRawDatas && parsedRawDatas.Count > 0)
            {
                return (parsedRawDatas.First() as ParsedRawFault).StampTime;
            }
            return null;
        }

        public void ParseWaveBasicInfo(string supportPackageId, string dataType, WaveData waveData, WaveFile waveFile)
        {
            List<IParsedRawData> parsedRawDatas = null;
            // This overload also passes DataValidLength, so only the valid part of the buffer is
            // parsed. An empty result marks the file invalid instead of throwing, while a parse
            // failure still throws.
            if (!_devSupportService.ParseRecordData(supportPackageId, dataType, (UInt16)0, waveData.Data, waveData.DataValidLength, out parsedRawDatas))
            {
                throw new SupportPackageException(string.Format(Resources.Exception_FailedToParseRecordRegData, dataType));
            }

            if (null != parsedRawDatas && parsedRawDatas.Count > 0)
            {
                var parsedRawData = parsedRawDatas.First() as ParsedRawFault;

                waveFile.IsValid = true;
                waveFile.TriggerTime = parsedRawData.StampTime;
                waveFile.Remark = parsedRawData.Type;
            }
            else
            {
                waveFile.IsValid = false;
            }
        }

        public WaveFileData ParseWaveData(string supportPackageId, string dataType, WaveData waveData)
        {
            List<IParsedRawData> parsedRawDatas = null;
            // A null result list counts as a failure. An empty list passes this check but makes
            // First throw InvalidOperationException.
            if (!_devSupportService.ParseRecordData(supportPackageId, dataType, (UInt16)0, waveData.Data, out parsedRawDatas)
                || null == parsedRawDatas)
            {
                throw new SupportPackageException(string.Format(Resources.Exception_FailedToParseRecordRegData, dataType));
            }

            var rawFaults = parsedRawDatas.ConvertAll(e => e as ParsedRawFault);


            return ComtradeConverter.BuildWaveFileData(waveData, rawFaults.First());
        }

        public WaveFileData ParseStandardWaveData(string supportPackageId, string dataType, WaveData waveData)
        {
            List<IParsedRawData> parsedRawDatas = null;
            if (!_devSupportService.ParseRecordData(supportPackageId, dataType, (UInt16)0, waveData.Data, out parsedRawDatas)
                || null == parsedRawDatas)
            {
                throw new SupportPackageException(string.Format(Resources.Exception_FailedToParseRecordRegData, dataType));
            }
            var rawFaults = parsedRawDatas.ConvertAll(e => e as ParsedRawFault);
            var rawFault = rawFaults.First();
            // Interval is set to zero and the sampling comes from per-segment entries instead.
            // SampleFrequencies and SampleEnds need at least SampleCount entries. SampleInfos is
            // appended to, not cleared, so repeated calls on the same WaveData add duplicate
            // segments.
            waveData.Frequency = rawFault.Frequency;
            waveData.Interval = 0;
            for (int index = 0; index < rawFault.SampleCount; index++)
            {
                waveData.SampleInfos.Add(new SampleInfo { Frequency = rawFault.SampleFrequencies[index], SegmentEnd = rawFault.SampleEnds[index] });
            }
            return ComtradeConverter.BuildWaveFileData(waveData, rawFault);
        }

        public WaveFileData Parse350A2WaveData(string supportPackageId, string dataType, WaveData waveData)
        {
            List<IParsedRawData> parsedRawDatas = null;
            if (!_devSupportService.ParseRecordData(supportPackageId, dataType, (UInt16)0, waveData.Data, out parsedRawDatas)
                || null == parsedRawDatas)
            {
                throw new SupportPackageException(string.Format(Resources.Exception_FailedToParseRecordRegData, dataType));
            }
            var rawFaults = parsedRawDatas.ConvertAll(e => e as ParsedRawFault);
            ParsedRawFault rawFault = rawFaults.First();
            waveData.Frequency = rawFault.Frequency;
            waveData.Interval = 0;

            // One segment covers all SampleCount samples. Its rate is the first configured sample
            // frequency, or Frequency × 128 when none is listed; 50 Hz gives 6400. Convert.ToInt16
            // throws OverflowException when the value is outside the Int16 range.
            if (rawFault.SampleFrequencies.Count > 0)
            {
                waveData.SampleInfos.Add(new SampleInfo { Frequency = System.Convert.ToInt16(rawFault.SampleFrequencies[0]), SegmentEnd = rawFault.SampleCount });
            }
            else
            {
                waveData.SampleInfos.Add(new SampleInfo { Frequency = System.Convert.ToInt16(rawFault.Frequency * 128), SegmentEnd = rawFault.SampleCount });
            }
         
            return ComtradeConverter.BuildWaveFileData(waveData, rawFault);
        }
        /// <summary>
        /// 解析故障录波文件是否采用读取文件方式
        /// </summary>
        /// <param name="supportPackageId"></param>
        /// <returns></returns>
        public string ObtainWaveStoredMode(string supportPackageId)
        {
            // Always queries the "FaultRecord" type, whatever record the caller handles.
            var dataType = "FaultRecord";
            RecordBasicInfo waveInfo = _devSupportService.GetRecordBasicInfo(supportPackageId, dataType);
            if (null == waveInfo)
            {
                throw new SupportPackageException(string.Format(Resources.Exception_FailedToQueryRecordRegInfo, dataType));
            }
            //当存储方式为文件方式时 
            if (waveInfo.FileMode != null && waveInfo.FileMode == "FromFile")
            {
                return "FromFile";
            }
            return "";
        }

        /// <summary>
        /// 根据记录类型查询配置的录波寄存器Modbus地址
        /// </summary>
        /// <param name="supportPackageId"></param>
        /// <param name="dataType">数据类型（案例：DisturbanceRecord，OverloadRecord）</param>
        /// <returns></returns>
        public WaveFileModbusTransferInfo QueryWaveStoredFileModbusInfo(string supportPackageId, string dataType)
        {
            // Data types that do not start with "FaultRecord" throw NotImplementedException before
            // any query is made.
            if (!dataType.StartsWith("FaultRecord"))
            {
                throw new NotImplementedException();
            }
            RecordBasicInfo waveInfo = _devSupportService.GetRecordBasicInfo(supportPackageId, dataType);
            if (null == waveInfo)
            {
                throw new SupportPackageException(string.Format(Resources.Exception_FailedToQueryRecordRegInfo, dataType));
            }
            var extendRegs = waveInfo.ExtendRegs;
            var totalPointer = ConvertToModbusRegister(waveInfo.TotalPointerReg);
            var pointerOffset = ExtractModbusRegisterFromDict(extendRegs, "PointerOffset");
            return new WaveFileModbusTransferInfo()
            {
                TotalPointer = totalPointer,
                TotalCount = waveInfo.RecordTotal,
                FileNameRule = waveInfo.FileName[0],
                FileName = ExtractModbusRegisterFromDict(extendRegs, "FileName"),
                FileSize = ExtractModbusRegisterFromDict(extendRegs, "FileSize"),
                ReadingOffset = pointerOffset,
                Valid = ExtractModbusRegisterFromDict(extendRegs, "ValidCount"),
                Buffer = ExtractModbusRegisterFromDict(extendRegs, "CacheArea"),
            };
        }

        private WaveFile BuildWaveFile(string fileName, RecordBasicInfo waveInfo)
        {

           // Blank expressions default to "0", "0.0" and "0", so later evaluation always has a
           // value to work with. IntervalUnit and DataMode are copied as they are.
           return new WaveFile
                   {
                       FileName = fileName,
                       DurationBeforeFailureExp = string.IsNullOrWhiteSpace(waveInfo.DurationBeforeFailure)
                                                      ? "0"
                                                      : waveInfo.DurationBeforeFailure,
                       FrequencyExp = string.IsNullOrWhiteSpace(waveInfo.Frequency) ? "0.0" : waveInfo.Frequency,
                       IntervalExp = string.IsNullOrWhiteSpace(waveInfo.Interval) ? "0" : waveInfo.Interval,
                       IntervalUnit = waveInfo.IntervalUnit,
                       SampleValueType = waveInfo.DataMode
                   };
        }
        private ModbusReg ExtractModbusRegisterFromDict(IDictionary<string, RegisterBase> regDict, string regName)
        {
            // A missing key gives null, so callers treat the register as not configured.
            if (!regDict.ContainsKey(regName))
            {
                return null;
            }

            return ConvertToModbusRegister(regDict[regName]);
        }

        private ModbusReg ConvertToModbusRegister(RegisterBase reg)
        {
            // A null register stays null, and anything else goes through PackageDataConverter.
            if (null == reg)
            {
                return null;
            }
            return PackageDataConverter.ConvertToModbusReg(reg);
        }
    }
}
