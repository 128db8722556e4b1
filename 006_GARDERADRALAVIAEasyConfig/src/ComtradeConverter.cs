/*
 * Turns two kinds of recordings into COMTRADE configuration and binary data structures: interval
 * records described by variable definitions, and parsed fault records described by wave settings.
 * Each public BuildWaveFileData fills a WaveFileData by building the cfg part first and the dat
 * part second. The fault path first computes a power-of-two divisor per channel, which both parts
 * share so that the scaled Mag in the cfg matches the divided samples in the dat. Samples are cut
 * into segments of at most SampleCountPerSegment points, numbered and timed continuously across
 * segments. Rate segments in SampleInfos drive timestamps and the cfg sample-rate list, and
 * looking them up sorts that list in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.Toolkits.Src.Entity;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// COMTRADE文件格式转换器
    /// </summary>
    public class ComtradeConverter
    {
        /// <summary>
        /// The layout is day/month/year, a comma, then hours:minutes:seconds with three digits of
        /// milliseconds, which is the shape of the cfg start and trigger time fields.
        /// </summary>
        private const string CfgTimeFormat = "{0:dd/MM/yyyy,HH:mm:ss.fff}";
        /// <summary>
        /// Upper bound of samples per dat segment; the last segment holds the remainder.
        /// </summary>
        private const int SampleCountPerSegment = 1000;

        /// <summary>
        /// 构建一次波形数据录波文件的内容
        /// </summary>
        /// <param name="info">暂态录波信息</param>
        /// <param name="recordDatas">暂态数据</param>
        /// <returns>一次波形数据录波文件内容</returns>
        public static WaveFileData BuildWaveFileData(IntervalRecordGroupInfo info, IList<RecordData> recordDatas)
        {
            WaveFileData waveFileData = new WaveFileData();
            // The cfg is built before the dat, and both read the same record list independently.
            BuildCfgInfo(waveFileData, info, recordDatas);
            BuildDatInfo(waveFileData, info, recordDatas);
            return waveFileData;
        }

        /// <summary>
        /// 构建二次波形数据录波文件的内容
        /// </summary>
        /// <param name="waveData">波形采集数据</param>
        /// <param name="parsedRawFault">解析后的波形数据</param>
        /// <returns>二次波形数据录波文件内容</returns>
        public static WaveFileData BuildWaveFileData(WaveData waveData, ParsedRawFault parsedRawFault)
        {
            WaveFileData waveFileData = new WaveFileData();
            waveFileData.WaveName = waveData.Name;
            // Computed once so that BuildCfgInfo scales Mag and BuildDatInfo divides samples by
            // the same factor per channel.
            IList<uint> overFlowMultiplicators = ObtainOverflowMultiplicators(parsedRawFault);
            BuildCfgInfo(waveFileData, waveData, parsedRawFault, overFlowMultiplicators);
            BuildDatInfo(waveFileData, waveData, parsedRawFault, overFlowMultiplicators);
            return waveFileData;
        }

        #region 一次波形数据录波文件的构建

        /// <summary>
        /// 构建一次(采集)数据文件cfg文件中的配置信息
        /// </summary>
        /// <param name="waveFileData">波形数据文件数据</param>
        /// <param name="info">暂态录波信息</param>
        /// <param name="recordDatas">暂态数据</param>
        /// <remarks>调用前调用方应确保信息合法</remarks>
        private static void BuildCfgInfo(WaveFileData waveFileData, IntervalRecordGroupInfo info, IList<RecordData> recordDatas)
        {
            DataRecorderCfgInfo cfgInfo = new DataRecorderCfgInfo();
            cfgInfo.DevName = info.DeviceModel;
            cfgInfo.Freq = info.Frequency;
            // SampleTotal counts every record, but channels and times are only filled when at
            // least one record exists.
            cfgInfo.SampleTotal = recordDatas.Count;
            cfgInfo.AChanLst = new List<AChan>();
            if (recordDatas.Count > 0)
            {
                // Start and trigger time are both the first record's time, since this path has no
                // separate trigger point.
                cfgInfo.StartTime = string.Format(CfgTimeFormat, recordDatas.First().Time);
                cfgInfo.TriggerTime = cfgInfo.StartTime;
                // Without variable definitions, channel names, units and multipliers come from the
                // first record's AdditionalProperties; with them they come from info.Variables,
                // and each variable must be a NumericalConfig or the cast below throws.
                bool withoutVariableDefinition = info.Variables == null || info.Variables.Count == 0;
                List<string> fieldNames;
                if (withoutVariableDefinition)
                {
                    // The first record's AdditionalProperties holds the ordered list of field
                    // names, and each name keys a RecordValue in the same dictionary.
                    fieldNames = (List<string>)recordDatas.First().AdditionalProperties[""];
                }
                else
                {
                    fieldNames = info.Variables.ConvertAll<string>(v => v.Name);
                }
                for (int i = 0; i < fieldNames.Count; i++)
                {
                    if (withoutVariableDefinition)
                    {
                        RecordValue recordValue = (RecordValue)recordDatas.First().AdditionalProperties[fieldNames[i]];
                        cfgInfo.AChanLst.Add(new AChan { Name = recordValue.Desc, Unit = recordValue.Unit, Mag = recordValue.Mag });
                    }
                    else
                    {
                        // Variables and fieldNames share index i because fieldNames was projected
                        // from Variables in the same order.
                        NumericalConfig variable = (NumericalConfig)info.Variables[i];
                        cfgInfo.AChanLst.Add(new AChan { Name = variable.Name, Unit = variable.Unit, Mag = variable.Multiplicator });
                    }
                }
            }

            waveFileData.CfgFile = ConvertDataRecoderToComtradeCfgStruct(cfgInfo);
        }

        /// <summary>
        /// 构建一次(采集)数据文件dat文件中的采样数据
        /// </summary>
        /// <param name="waveFileData">波形数据文件数据</param>
        /// <param name="info">暂态录波信息</param>
        /// <param name="recordDatas">暂态数据</param>
        /// <remarks>调用前调用方应确保信息合法</remarks>
        private static void BuildDatInfo(WaveFileData waveFileData, IntervalRecordGroupInfo info, IList<RecordData> recordDatas)
        {
            // SampleData is reset even for empty input, so no records yields an empty segment list
            // rather than a stale or null one.
            waveFileData.SampleData = new List<List<ISamData>>();

            if (recordDatas.Count == 0)
            {
                return;
            }

            int fileCnt, lastFileCnt;
            // For example, 2500 records give 3 segments with 500 samples in the last; 2000 records
            // give 2 segments with 1000 in the last.
            ObtainSegmentCountAndCountOfLastSegment(recordDatas.Count, SampleCountPerSegment, out fileCnt, out lastFileCnt);

            long zeroTime = 0;
            for (int i = 0; i < fileCnt; i++)
            {
                // startIndex is absolute, so sample numbers and timestamps continue across
                // segments; with 2500 records segment 1 starts at index 1000.
                int startIndex = i * SampleCountPerSegment;
                List<DataRecorderDatInfo> lstDatInfo = BuildSampleDat(info, recordDatas, startIndex, (i == fileCnt - 1 ? lastFileCnt : SampleCountPerSegment));
                if (i == 0 && lstDatInfo.Count > 0)
                {
                    // zeroTime is taken from the very first sample and reused for later segments,
                    // so every dat time is relative to the start of the whole record, not of its
                    // segment.
                    zeroTime = lstDatInfo[0].StampTime;
                }
                DatFileInfo datFileInfo = ConvertDataRecoderToComtradeDatStruct(lstDatInfo, startIndex, zeroTime);
                // Overwritten on each segment with the same binary format.
                waveFileData.DataFormat = datFileInfo.Format;
                waveFileData.SampleData.Add(datFileInfo.LstSamData);
            }
        }

        /// <summary>
        /// 构建采样数据
        /// </summary>
        /// <param name="info">暂态录波信息</param>
        /// <param name="recordDatas">暂态数据</param>
        /// <param name="sampleStartIndex">采样开始索引</param>
        /// <param name="sampleCount">采样点数目</param>
        /// <returns>暂态数据</returns>
        private static List<DataRecorderDatInfo> BuildSampleDat(IntervalRecordGroupInfo info, IList<RecordData> recordDatas, int sampleStartIndex, int sampleCount)
        {
            // IntervalTime is truncated to int before conversion to microseconds.
            long intervalTimeOfMicroSecond = ObtainSampleInterval(info.IntervalTimeUnit, (int)info.IntervalTime);
            List<DataRecorderDatInfo> lstDatInfo = new List<DataRecorderDatInfo>();
            for (int i = 0; i < sampleCount; i++)
            {
                int index = sampleStartIndex + i;
                // Guards the last segment when sampleCount reaches past the end of the list.
                if (index >= recordDatas.Count)
                {
                    break;
                }

                DataRecorderDatInfo datInfo = new DataRecorderDatInfo();
                // Timestamps assume a fixed interval: with 20 ms, index 3 gets 3 * 20000 = 60000
                // µs.
                datInfo.StampTime = intervalTimeOfMicroSecond * index;
                datInfo.AChanSamData = new List<short>();
                datInfo.DChanSamData = new List<ushort>();
                // Field names are reread from each record here, not only from the first one as in
                // BuildCfgInfo.
                bool withoutVariableDefinition = info.Variables == null || info.Variables.Count == 0;
                List<string> fieldNames;
                if (withoutVariableDefinition)
                {
                    fieldNames = (List<string>)recordDatas[index].AdditionalProperties[""];
                }
                else
                {
                    fieldNames = info.Variables.ConvertAll<string>(v => v.Name);
                }
                for (int j = 0; j < fieldNames.Count; j++)
                {
                    if (withoutVariableDefinition)
                    {
                        RecordValue recordValue = (RecordValue)recordDatas[index].AdditionalProperties[fieldNames[j]];
                        // RecordValue.Value is stored without scaling; Convert.ToInt16 throws
                        // OverflowException for values outside the short range.
                        datInfo.AChanSamData.Add(Convert.ToInt16(recordValue.Value));
                    }
                    else
                    {
                        NumericalConfig variable = (NumericalConfig)info.Variables[j];
                        // Property values are strings that may carry the unit as a suffix, such as
                        // "220.5V".
                        string value = recordDatas[index].Properties[fieldNames[j]];
                        if (!string.IsNullOrWhiteSpace(variable.Unit))
                        {
                            value = value.Replace(variable.Unit, string.Empty);
                        }
                        // The stored value is the quotient floored toward negative infinity:
                        // "220.5" with Multiplicator 0.1 gives 2205, and -0.35 gives -3.5, floored
                        // to -4.
                        short variableValue = Convert.ToInt16(Math.Floor(double.Parse(value) / variable.Multiplicator));
                        datInfo.AChanSamData.Add(variableValue);
                    }
                }
                lstDatInfo.Add(datInfo);
            }

            return lstDatInfo;
        }
        #endregion // 一次波形数据录波文件的构建

        #region 二次波形数据录波文件的构建

        /// <summary>
        /// 获取各电气量通道过采样值系数
        /// </summary>
        /// <param name="parsedRawFault">已经解析的原始故障信息</param>
        /// <returns>各电气量通道过采样值系数</returns>
        private static IList<uint> ObtainOverflowMultiplicators(ParsedRawFault parsedRawFault)
        {
            // No channels yields an empty list, so no multiplier is available for any index.
            if (parsedRawFault.ValValueLst == null || parsedRawFault.ValValueLst.Count == 0)
            {
                return new List<uint>();
            }

            // Channel maxima are brought to at most short.MaxValue (32767) so that they fit the
            // 16-bit analog samples.
            ulong maxLimit = Convert.ToUInt64(short.MaxValue);
            List<uint> overflowMultiplicators = new List<uint>();
            for (int i = 0; i < parsedRawFault.ValValueLst.Count; i++)
            {
                // Channels that are null or empty keep factor 1.
                uint overflowMultiplicator = 1;
                if (parsedRawFault.ValValueLst[i] != null && parsedRawFault.ValValueLst[i].Count > 0)
                {
                    // The maximum is taken over absolute values, so a large negative peak also
                    // raises the factor.
                    ulong maxValue = (ulong)(parsedRawFault.ValValueLst[i].Select(e => Convert.ToUInt64(Math.Abs(Convert.ToInt64(e.Value)))).Max());
                    // Halving until it fits: a peak of 100000 becomes 50000 with factor 2, then
                    // 25000 with factor 4, so the factor is 4.
                    while (maxValue > maxLimit)
                    {
                        maxValue /= 2;
                        overflowMultiplicator *= 2;
                    }
                }
                overflowMultiplicators.Add(overflowMultiplicator);
            }
            return overflowMultiplicators;
        }

        /// <summary>
        /// 构建二次(采集)数据文件cfg文件中的配置信息
        /// </summary>
        /// <param name="waveFileData">波形数据文件数据</param>
        /// <param name="waveData">暂态录波信息</param>
        /// <param name="parsedRawFault">暂态数据</param>
        /// <param name="overFlowMultiplicators">各电气量通道过采样值系数</param>
        /// <remarks>调用前调用方应确保信息合法</remarks>
        private static void BuildCfgInfo(WaveFileData waveFileData, WaveData waveData, ParsedRawFault parsedRawFault, IList<uint> overFlowMultiplicators)
        {
            DataRecorderCfgInfo cfgInfo = new DataRecorderCfgInfo();
            cfgInfo.DevName = waveData.DeviceModel;
            cfgInfo.Freq = waveData.Frequency;
            // The sample total is taken from the first channel alone.
            cfgInfo.SampleTotal = parsedRawFault.ValValueLst.First() == null ? 0 : parsedRawFault.ValValueLst.First().Count;
            if (waveData.SampleInfos.Count == 0)
            {
                // Without rate segments, the start is the trigger stamp minus the pre-fault span;
                // with MillisecondsBeforeFailure 200 the start is 200 ms before the trigger.
                cfgInfo.StartTime = string.Format(CfgTimeFormat, parsedRawFault.StampTime - new TimeSpan(0, 0, 0, 0, (int)waveData.MillisecondsBeforeFailure));
            }
            else
            {
                cfgInfo.StartTime = string.Format(CfgTimeFormat, parsedRawFault.StartTime);
            }

            // The trigger time is always the fault stamp, independent of SampleInfos.
            cfgInfo.TriggerTime = string.Format(CfgTimeFormat, parsedRawFault.StampTime);
            cfgInfo.AChanLst = new List<AChan>();
            if (parsedRawFault.ValDescLst != null)
            {
                for (int i = 0; i < parsedRawFault.ValDescLst.Count; i++)
                {
                    // Mag is multiplied by the factor that divides the samples, keeping value
                    // times Mag unchanged: a peak of 100000 with Mag 0.01 and factor 4 is stored
                    // as 25000 with Mag 0.04, still 1000. DigitalValueCount 16 sets how many bits
                    // a digital channel without an explicit count expands into.
                    AChan achan = new AChan { Name = parsedRawFault.ValDescLst[i], Unit = parsedRawFault.ValUnitLst[i], Mag = (parsedRawFault.ValValueLst[i].First().Mag) * (float)overFlowMultiplicators[i], DigitalValueCount = 16 };
                    // Rated values and the primary/secondary type are only set when rate segments
                    // exist; otherwise the AChan defaults of 1, 1 and "S" remain.
                    if (waveData.SampleInfos.Count > 0)
                    {
                        achan.RatedPrimary = parsedRawFault.RatedPrimaryValues[i];
                        achan.RatedSecondary = parsedRawFault.RatedSecondaryValues[i];
                        achan.PsType = waveData.SampleValueType;
                    }
                    cfgInfo.AChanLst.Add(achan);
                }
            }
            // This is the same list reference as waveData.SampleInfos, which ObtainSampleInfoIndex
            // later sorts in place.
            cfgInfo.SampleInfos = waveData.SampleInfos;

            waveFileData.CfgFile = ConvertDataRecoderToComtradeCfgStruct(cfgInfo);
        }

        /// <summary>
        /// 构建二次(采集)数据文件dat文件中的采样数据
        /// </summary>
        /// <param name="waveFileData">波形数据文件数据</param>
        /// <param name="waveData">暂态录波信息</param>
        /// <param name="parsedRawFault">暂态数据</param>
        /// <param name="overFlowMultiplicators">各电气量通道过采样值系数</param>
        /// <remarks>调用前调用方应确保信息合法</remarks>
        private static void BuildDatInfo(WaveFileData waveFileData, WaveData waveData, ParsedRawFault parsedRawFault, IList<uint> overFlowMultiplicators)
        {
            waveFileData.SampleData = new List<List<ISamData>>();

            if (parsedRawFault.ValValueLst == null || parsedRawFault.ValValueLst.Count == 0)
            {
                return;
            }

            // The segment plan follows the first channel's length; BuildSampleDat stops earlier if
            // any other channel is shorter.
            int totalCount = parsedRawFault.ValValueLst.First().Count;

            int fileCnt, lastFileCnt;
            ObtainSegmentCountAndCountOfLastSegment(totalCount, SampleCountPerSegment, out fileCnt, out lastFileCnt);

            long zeroTime = 0;
            for (int i = 0; i < fileCnt; i++)
            {
                int startIndex = i * SampleCountPerSegment;
                List<DataRecorderDatInfo> lstDatInfo = BuildSampleDat(waveData, parsedRawFault, overFlowMultiplicators, startIndex, (i == fileCnt - 1 ? lastFileCnt : SampleCountPerSegment));
                if (i == 0 && lstDatInfo.Count > 0)
                {
                    zeroTime = lstDatInfo[0].StampTime;
                }
                // This conversion repacks the digital words into 16-bit groups, unlike the one
                // used for interval records.
                DatFileInfo datFileInfo = ConvertDataRecoderToComtradeDatStructNew(lstDatInfo, startIndex, zeroTime, parsedRawFault);
                waveFileData.DataFormat = datFileInfo.Format;
                waveFileData.SampleData.Add(datFileInfo.LstSamData);
            }
        }

        /// <summary>
        /// 构建采样数据
        /// </summary>
        /// <param name="waveData">暂态录波信息</param>
        /// <param name="parsedRawFault">暂态数据</param>
        /// <param name="overFlowMultiplicators">各电气量通道过采样值系数</param>
        /// <param name="sampleStartIndex">采样开始索引</param>
        /// <param name="sampleCount">采样点数目</param>
        /// <returns>暂态数据</returns>
        private static List<DataRecorderDatInfo> BuildSampleDat(WaveData waveData, ParsedRawFault parsedRawFault, IList<uint> overFlowMultiplicators, int sampleStartIndex, int sampleCount)
        {
            long sampleInterval = ObtainSampleInterval(waveData.IntervalUnit, waveData.Interval);
            List<DataRecorderDatInfo> lstDatInfo = new List<DataRecorderDatInfo>();
            for (int i = 0; i < sampleCount; i++)
            {
                int sampleIndex = sampleStartIndex + i;
                // Stops at the first index that any channel lacks, so a segment may hold fewer
                // samples than planned.
                if (!parsedRawFault.ValValueLst.All(e => sampleIndex < e.Count))
                {
                    break;
                }

                DataRecorderDatInfo datInfo = new DataRecorderDatInfo();
                if (waveData.SampleInfos.Count == 0)
                {
                    // Without rate segments the interval is fixed, as in the interval-record path.
                    datInfo.StampTime = sampleInterval * sampleIndex;
                }
                else
                {
                    // previousIndex is the last index of the preceding rate segment, and the stamp
                    // grows from there at the current segment's Frequency.
                    int sampleInfoIndex = ObtainSampleInfoIndex(waveData.SampleInfos, sampleIndex);
                    int previousIndex = sampleInfoIndex == 0 ? 0 : waveData.SampleInfos[sampleInfoIndex - 1].SegmentEnd - 1;
                    // The earlier sample's timestamp is computed from the rate segments by its absolute index.
                    int preStampTime = sampleInfoIndex == 0 ? 0 : ObtainSegmentStampTime(waveData.SampleInfos, previousIndex);
                    // With segments {1000 Hz, end 100} and {500 Hz, end 200}, sample 150 gets
                    // 99000 + 1000000 * 51 / 500 = 201000 µs.
                    datInfo.StampTime = (int)(preStampTime + (1000000L * (sampleIndex - previousIndex) / waveData.SampleInfos[sampleInfoIndex].Frequency));
                }
                datInfo.AChanSamData = new List<short>();
                datInfo.DChanSamData = new List<ushort>();
                for (int j = 0; j < parsedRawFault.ValValueLst.Count; j++)
                {
                    // Only a unit exactly equal to "01" marks a digital channel, whose raw value
                    // goes to DChanSamData in channel order; every other channel is analog.
                    if (parsedRawFault.ValUnitLst[j] == "01")
                    {
                        datInfo.DChanSamData.Add(Convert.ToUInt16(parsedRawFault.ValValueLst[j][sampleIndex].Value));
                    }
                    else
                    {
                        long sampleValue = Convert.ToInt64(parsedRawFault.ValValueLst[j][sampleIndex].Value);
                        // Integer division by the channel factor: 100000 with factor 4 becomes
                        // 25000.
                        datInfo.AChanSamData.Add(Convert.ToInt16(sampleValue / overFlowMultiplicators[j]));
                    }
                }
                lstDatInfo.Add(datInfo);
            }

            return lstDatInfo;
        }
        #endregion // 二次波形数据录波文件的构建

        #region 各种数据的转换
        /// <summary>
        /// 获取采样文件分段数和最后一个采样文件采样点数目
        /// </summary>
        /// <param name="totalCount">总的采样点数目</param>
        /// <param name="countPerSegment">每一分段中采样点数目</param>
        /// <param name="segmentCount">输出参数，采样文件分段数</param>
        /// <param name="countOfLastSegment">输出参数，最后一个采样文件采样点数目</param>
        private static void ObtainSegmentCountAndCountOfLastSegment(int totalCount, int countPerSegment, out int segmentCount, out int countOfLastSegment)
        {
            // Ceiling division gives the segment count, and a remainder of zero means the last
            // segment is full; a total of 0 gives 0 segments.
            segmentCount = totalCount % countPerSegment == 0 ? totalCount / countPerSegment : (totalCount / countPerSegment + 1);
            countOfLastSegment = totalCount % countPerSegment == 0 ? countPerSegment : totalCount % countPerSegment;
        }

        /// <summary>
        /// 获取采样间隔时间(us)
        /// </summary>
        /// <param name="intervalUnit">一次(采集)数据设备中采样间隔的单位</param>
        /// <param name="interval">采样间隔</param>
        /// <returns>采样间隔时间(us)</returns>
        private static long ObtainSampleInterval(string intervalUnit, int interval)
        {
            // Matching is case-insensitive, so "MS" and "ms" are treated the same.
            switch (intervalUnit.ToLowerInvariant())
            {
                case "hour":
                    // The result is long microseconds, since an hour alone passes the int range.
                    return (interval * 3600 * 1000000L);
                case "min":
                    return (interval * 60 * 1000000L);
                case "s":
                    return (interval * 1000000L);
                case "ms":
                    // SampleCountPerSegment is 1000, so 5 ms gives 5000 µs.
                    return (interval * SampleCountPerSegment);
                default:
                    // Any other unit leaves the interval unchanged, as microseconds.
                    return interval;
            }
        }

        /// <summary>
        /// Timestamp (µs) of the absolute sample index across the rate segments.
        /// </summary>
        private static int ObtainSegmentStampTime(List<SampleInfo> sampleInfos, int sampleIndex)
        {
            // Recursion goes back one rate segment per call until it reaches the first segment,
            // whose stamps start at 0.
            int sampleInfoIndex = ObtainSampleInfoIndex(sampleInfos, sampleIndex);
            int previousIndex = sampleInfoIndex == 0 ? 0 : sampleInfos[sampleInfoIndex - 1].SegmentEnd - 1;
            // For sample 99 in a first segment at 1000 Hz, the stamp is 0 + 1000000 * 99 / 1000 =
            // 99000 µs.
            int preStampTime = sampleInfoIndex == 0 ? 0 : ObtainSegmentStampTime(sampleInfos, previousIndex);
            return (int)(preStampTime + (1000000L * (sampleIndex - previousIndex) / sampleInfos[sampleInfoIndex].Frequency));
        }

        /// <summary>
        /// 获取采样信息中索引值
        /// </summary>
        /// <param name="sampleInfos">采样信息</param>
        /// <param name="index">采样信息段结束数值</param>
        /// <returns>采样信息中索引序号</returns>
        private static int ObtainSampleInfoIndex(List<SampleInfo> sampleInfos, int index)
        {
            // Sorts the caller's list in place by ascending SegmentEnd, so the search below sees
            // segments in order.
            sampleInfos.Sort((s1, s2) => (s1.SegmentEnd - s2.SegmentEnd));
            for (int i = 0; i < sampleInfos.Count; i++)
            {
                // SegmentEnd is treated as exclusive: with ends 100 and 200, index 99 maps to 0
                // and index 100 maps to 1.
                if (index < sampleInfos[i].SegmentEnd)
                {
                    return i;
                }
            }

            // Indexes past the last SegmentEnd fall into the last segment.
            return sampleInfos.Count - 1;
        }

        /// <summary>
        /// 将DataRecoder转换为AnalysisSystem识别的Cfg结构
        /// </summary>
        /// <param name="srcCfg">cfg文件内容</param>
        /// <returns>标准的cfg文件结构</returns>
        private static CfgFileInfo ConvertDataRecoderToComtradeCfgStruct(DataRecorderCfgInfo srcCfg)
        {
            List<AnalogChan> lstAChan = new List<AnalogChan>();
            List<DigitalChan> lstDChan = new List<DigitalChan>();
            int aChanCount = srcCfg.AChanLst.Count;
            for (int i = 0; i < aChanCount; i++)
            {
                AChan achan = srcCfg.AChanLst[i];
                // A name carrying a bit spec is split, so name "Sw,3,5" with unit "01" becomes
                // name "Sw" and unit "01,3,5". This changes the AChan in the source list.
                if (achan.Name.Contains(','))
                {
                    string[] names = achan.Name.Split(',');
                    achan.Name = names[0];
                    achan.Unit = achan.Unit + "," + string.Join(",", names.Skip(1));
                }
                // A unit starting with "01" makes the channel digital, expanding into one digital
                // channel per bit.
                if (achan.Unit.StartsWith("01"))
                {
                    int nValueUnit = achan.DigitalValueCount;
                    if (achan.Unit.Contains(","))
                    {
                        string[] nDataUnit = achan.Unit.Split(',');
                        if (nDataUnit.Length == 2)
                        {
                            // With a count alone, "01,8" yields Sw1 to Sw8.
                            nValueUnit = Convert.ToInt32(nDataUnit[1]);
                            for (int j = 0; j < nValueUnit; j++)
                            {
                                lstDChan.Add(new DigitalChan(lstDChan.Count + 1, string.Format("{0}{1}", achan.Name, j + 1), (byte)1, "", ""));
                            }
                        }
                        else
                        {
                            int unitStart = Convert.ToInt32(nDataUnit[1]);
                            int unitEnd = Convert.ToInt32(nDataUnit[2]);
                            // With a range, "01,3,5" yields Sw3, Sw4 and Sw5.
                            nValueUnit = unitEnd - unitStart + 1;
                            for (int j = 0; j < nValueUnit; j++)
                            {
                                lstDChan.Add(new DigitalChan(lstDChan.Count + 1, string.Format("{0}{1}", achan.Name, unitStart + j), (byte)1, "", ""));
                            }
                        }
                    }
                    else
                    {
                        // Without a spec, DigitalValueCount bits are expanded: 16 on the fault
                        // path, and 0 on the interval path where it is never set, which adds no
                        // channel.
                        for (int j = 0; j < nValueUnit; j++)
                        {
                            lstDChan.Add(new DigitalChan(lstDChan.Count + 1, string.Format("{0}{1}", achan.Name, j + 1), (byte)1, "", ""));
                        }
                    }
                }
                else
                {
                    // Analog channels are numbered from 1 in the order they appear, separately
                    // from digital channels.
                    lstAChan.Add(new AnalogChan(lstAChan.Count + 1, achan.Name, achan.Unit, achan.Mag, 0, short.MaxValue, -short.MaxValue, achan.RatedPrimary, achan.RatedSecondary, achan.PsType, string.Empty, string.Empty, 0));
                }
            }
            List<int[]> lstSamPerRate = new List<int[]>();
            // Several rate segments list each [Frequency, SegmentEnd]; one segment uses the total
            // sample count as its end; none (or null, as on the interval path) gives rate 0 over
            // all samples.
            if (srcCfg.SampleInfos != null && srcCfg.SampleInfos.Count > 1)
            {
                srcCfg.SampleInfos.ForEach(info => { lstSamPerRate.Add(new int[] { info.Frequency, info.SegmentEnd }); });
            }
            else if (srcCfg.SampleInfos != null && srcCfg.SampleInfos.Count == 1)
            {
                lstSamPerRate.Add(new int[] { srcCfg.SampleInfos[0].Frequency, srcCfg.SampleTotal });
            }
            else
            {
                lstSamPerRate.Add(new int[] { 0, srcCfg.SampleTotal });
            }
            int samCount = lstSamPerRate.Count;
            // The total channel count is analog plus expanded digital channels.
            CfgFileInfo cfg = new CfgFileInfo(srcCfg.DevName, string.Empty, lstAChan.Count + lstDChan.Count, lstAChan.Count, lstDChan.Count, lstAChan, lstDChan, srcCfg.Freq, samCount, lstSamPerRate, srcCfg.StartTime, srcCfg.TriggerTime, 1, "2007", "BINARY");
            return cfg;
        }

        /// <summary>
        /// 将DataRecorder转换为AnalysisSystem识别的Dat结构
        /// </summary>
        /// <param name="srcDataLst">数据</param>
        /// <param name="startIndex">起始索引</param>
        /// <param name="zeroTime">起始时间点</param>
        /// <returns>标准的dat文件结构</returns>
        private static DatFileInfo ConvertDataRecoderToComtradeDatStruct(List<DataRecorderDatInfo> srcDataLst, int startIndex, long zeroTime)
        {
            List<ISamData> lstSamData = new List<ISamData>();
            for (int i = 0; i < srcDataLst.Count; i++)
            {
                List<short> lstAChanSamData = new List<short>();
                List<ushort> lstDChanSamData = new List<ushort>();
                // Time is relative to the record's first sample and is truncated to uint when
                // stored.
                double time = srcDataLst[i].StampTime - zeroTime;
                for (int j = 0; j < srcDataLst[i].AChanSamData.Count; j++)
                {
                    lstAChanSamData.Add(srcDataLst[i].AChanSamData[j]);
                }
                for (int j = 0; j < srcDataLst[i].DChanSamData.Count; j++)
                {
                    lstDChanSamData.Add(srcDataLst[i].DChanSamData[j]);
                }
                // Sample numbers are 1-based and continue across segments: the first sample of the
                // second segment is 1001.
                lstSamData.Add(new SamDataBinary((uint)(startIndex + i + 1), (uint)time, lstAChanSamData, lstDChanSamData));
            }

            DatFileInfo dat = new DatFileInfo(DatFormat.kBinary, lstSamData);
            return dat;
        }

        private static DatFileInfo ConvertDataRecoderToComtradeDatStructNew(List<DataRecorderDatInfo> srcDataLst, int startIndex, long zeroTime, ParsedRawFault parsedRawFault)
        {
            List<ISamData> lstSamData = new List<ISamData>();
            for (int i = 0; i < srcDataLst.Count; i++)
            {
                List<short> lstAChanSamData = new List<short>();
                double time = srcDataLst[i].StampTime - zeroTime;
                for (int j = 0; j < srcDataLst[i].AChanSamData.Count; j++)
                {
                    lstAChanSamData.Add(srcDataLst[i].AChanSamData[j]);
                }

                #region 构建开关量采样值
                List<int> indexOfSetValues = new List<int>();
                for (int j = 0; j < parsedRawFault.ValUnitLst.Count; j++)
                {
                    // A unit containing "01" marks a digital channel here, a looser test than the
                    // exact match in BuildSampleDat.
                    if (parsedRawFault.ValUnitLst[j].Contains("01"))
                    {
                        indexOfSetValues.Add(j);
                    }
                }
                List<int> cntOfSetValues = new List<int>();
                // The bit count per digital channel follows the same spec as the cfg: "Sw,8" gives
                // 8, "Sw,3,5" gives 3, and no spec gives 16.
                foreach (int index in indexOfSetValues)
                {
                    string desc = parsedRawFault.ValDescLst[index];
                    if (desc.Contains(","))
                    {
                        string[] parts = desc.Split(',');
                        if (parts.Length == 2)
                        {
                            cntOfSetValues.Add((int)Convert.ToUInt16(parts[1]));
                        }
                        else
                        {
                            ushort unitStart = Convert.ToUInt16(parts[1]);
                            ushort unitEnd = Convert.ToUInt16(parts[2]);
                            cntOfSetValues.Add(unitEnd - unitStart + 1);
                        }
                    }
                    else
                    {
                        cntOfSetValues.Add(16);
                    }
                }
                List<ushort> lstDChanSamData = new List<ushort>();
                List<int> valuesPerBits = new List<int>();
                for (int j = 0; j < cntOfSetValues.Count; j++)
                {
                    // The j-th digital value pairs with the j-th digital channel because
                    // BuildSampleDat appended them in channel order.
                    long value = srcDataLst[i].DChanSamData[j];
                    for (int k = 0; k < cntOfSetValues[j]; k++)
                    {
                        // Only the low cntOfSetValues[j] bits of each raw value are kept, least
                        // significant first.
                        int bitValue = (int)((value >> k) & 0x01);
                        valuesPerBits.Add(bitValue);
                    }
                }
                // Bits from all digital channels are concatenated and repacked into 16-bit words;
                // channels of 8 and 12 bits give 20 bits, so one full word and one word holding
                // the last 4 bits.
                for (int j = 0; j < valuesPerBits.Count; j += 16)
                {
                    int sum = 0;
                    int cntBits = 0;
                    if (j + 16 < valuesPerBits.Count)
                    {
                        cntBits = 16;
                    }
                    else
                    {
                        cntBits = valuesPerBits.Count - j;
                    }
                    for (int k = 0; k < cntBits; k++)
                    {
                        // Sets bit k of sum to the k-th bit of this group, since sum starts at 0
                        // for each word.
                        sum ^= (sum & (0x01 << k)) ^ (valuesPerBits[k + j] << k);
                    }
                    lstDChanSamData.Add((ushort)sum);
                }
                lstDChanSamData = lstDChanSamData.ToList();
                lstSamData.Add(new SamDataBinary((uint)(startIndex + i + 1), (uint)time, lstAChanSamData, lstDChanSamData));
                #endregion 构建开关量采样值
            }

            DatFileInfo dat = new DatFileInfo(DatFormat.kBinary, lstSamData);
            return dat;
        }
        #endregion 各种数据的转换

        /// <summary>
        /// 一次(采集)数据通道信息
        /// </summary>
        public class AChan
        {
            public string Name; // 模拟变量名称
            public string Unit; // 模拟变量单位
            public double Mag;  // 乘数
            public double RatedPrimary;     // 模拟变量一次额定值(默认为1)
            public double RatedSecondary;   // 模拟变量二次额定值(默认为1)
            public string PsType;           // 一次值/二次值标识,是一次值:P,二次值:S(默认为S)
            public int DigitalValueCount; // 开关量数值个数
            /// <summary>
            /// The rated values default to 1 and the type to secondary ("S"); the fault path
            /// overrides them only when rate segments exist.
            /// </summary>
            public AChan()
            {
                RatedPrimary = 1;
                RatedSecondary = 1;
                PsType = "S";
            }
        }

        /// <summary>
        /// 一次(采集)数据的一次(采集)数据配置信息
        /// </summary>
        public class DataRecorderCfgInfo
        {
            public string DevName;          // 一次(采集)数据设备名称
            public List<AChan> AChanLst;  // 一次(采集)数据通道信息
            public double Freq;             // 一次(采集)数据基波频率
            public int SampleTotal;         // 一次(采集)数据采样总数
            public string StartTime;        // 一次(采集)数据采样开始时间
            public string TriggerTime;      // 一次(采集)数据触发时间
            public double TimeFactor;       // 一次(采集)数据采样间隔转换为时间的转换系数
            /// <summary>
            /// Rate segments; left null on the interval path, where the cfg gets a single entry
            /// with rate 0.
            /// </summary>
            public List<SampleInfo> SampleInfos
            {
                get;
                set;
            }
        }

        /// <summary>
        /// 一次(采集)数据的一次(采集)数据采样值信息
        /// </summary>
        public class DataRecorderDatInfo
        {
            public int Number;          //  采样序号
            public long StampTime;             //  采样点时间戳，时间单位为微秒
            public List<short> AChanSamData;  //  每个模拟变量的采样值
            public List<ushort> DChanSamData; // 开关量的采样值
        }
    }
}
