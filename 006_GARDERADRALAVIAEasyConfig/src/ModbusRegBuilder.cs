/*
 * Turns device configuration, digital output and record requests into lists of Modbus register
 * blocks for reading or writing. Register templates are looked up by Uri through
 * IDeviceSupportPackageBusiness, using the support package id set at construction. The write path
 * fills those templates in place from config values through FillInRegData. BuildRegData then
 * separates file regs from plain regs and drops duplicate start addresses, and MergeRegs sorts and
 * joins contiguous regs of one RegType into blocks of at most 120 registers. The record methods
 * are called with segmentIndex 0, 1, 2 and so on until they return false; each call appends one
 * zero-filled frame, split in two when it wraps past the end of the record store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARDERA.DRALAVIA.DLT645Config;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 寄存器构建类
    /// </summary>
    public class ModbusRegBuilder
    {
        /// <summary>
        /// Support package id forwarded to every business query in this class; only the constructor
        /// sets it.
        /// </summary>
        private string _packageId;
        /// <summary>
        /// 初始化<see cref="ModbusRegBuilder"/>的新实例。
        /// </summary>
        /// <param name="supportPackageId">支持包ID</param>
        public ModbusRegBuilder(string supportPackageId)
        {
            this._packageId = supportPackageId;
        }

        #region 构建一个区段寄存器

        /// <summary>
        /// 构建群配置读取寄存器
        /// </summary>
        /// <param name="groupConfigs">配置组</param>
        /// <returns>寄存器数组</returns>
        public List<ModbusReg> BuildReadingConfigGroupRegs(IList<ParameterConfig> groupConfigs)
        {
            // Only configs whose authority is ReadOnly or ReadWrite contribute URIs; the returned
            // templates are merged into read blocks without filling any values.
            Dictionary<Uri, ModbusReg> regDict = QueryConfigGroupRegDict(groupConfigs, new List<AccessAuthority> { AccessAuthority.ReadOnly, AccessAuthority.ReadWrite });
            if (regDict.Count == 0)
            {
                return new List<ModbusReg>();
            }
            else
            {
                return BuildRegData(regDict.Values);
            }
        }

        /// <summary>
        /// 构建群DO状态读取寄存器
        /// </summary>
        /// <param name="groupDos">DO组</param>
        /// <returns>寄存器数组</returns>
        public List<ModbusReg> BuildReadingDoStateGroupRegs(IList<DigitalOutput> groupDos)
        {
            // Each DO's own Uri is the lookup key; the regs found are merged as read placeholders
            // and no values are written into them.
            List<Uri> doStateUris = new List<Uri>();
            foreach (DigitalOutput digitalOutput in groupDos)
            {
                doStateUris.Add(digitalOutput.Uri);
            }

            Dictionary<Uri, ModbusReg> regDict = QueryRegDictByUri(doStateUris);
            if (regDict.Count == 0)
            {
                return new List<ModbusReg>();
            }
            else
            {
                return BuildRegData(regDict.Values);
            }
        }

        /// <summary>
        /// 构建记录读取信息寄存器
        /// </summary>
        /// <param name="recordType">记录类型</param>
        /// <returns>记录读取类型</returns>
        public RecordsRegInfo BuildRecordInfoRegs(string recordType)
        {
            // Returns the record layout stored for this package and record type; no registers are
            // built here.
            IDeviceSupportPackageBusiness business = BusinessInstanceCreator.Instance<IDeviceSupportPackageBusiness>();
            return business.QueryRecordsRegInfo(this._packageId, recordType);
        }

        /// <summary>
        /// 构建记录读取寄存器
        /// </summary>
        /// <param name="recordType">记录类型</param>
        /// <param name="accumulativeCount">记录累积数</param>
        /// <param name="segmentIndex">区段序号，从0开始</param>
        /// <param name="regs">寄存器，返回值</param>
        /// <returns>是否读取下一帧</returns>
        public bool BuildRecordRegs(string recordType, uint accumulativeCount, int segmentIndex, IList<ModbusReg> regs)
        {
            // With no accumulated records nothing is added and false is returned. Otherwise one
            // frame is appended to regs per call, and callers raise segmentIndex from 0 while the
            // result is true.
            if (accumulativeCount > 0)
            {
                IDeviceSupportPackageBusiness business = BusinessInstanceCreator.Instance<IDeviceSupportPackageBusiness>();
                RecordsRegInfo recordInfo = business.QueryRecordsRegInfo(this._packageId, recordType);
                int requestCount;
                int recordIndex;
                // When more records have accumulated than the store holds, the whole store is
                // read. Reading starts at slot accumulativeCount % RecordsMaxCount and advances
                // one frame per segment, wrapping around. Example: max 100, 10 per frame and
                // accumulative 155 give a request of 100, with segment 0 at slot 55 and segment 4
                // at slot 95.
                if (accumulativeCount > recordInfo.RecordsMaxCount)
                {
                    requestCount = recordInfo.RecordsMaxCount;
                    recordIndex = (int)((accumulativeCount + (segmentIndex * recordInfo.RecordsCountPerFrame)) % recordInfo.RecordsMaxCount);
                }
                else
                {
                    // Otherwise only slots 0 to accumulativeCount-1 hold records, so reading
                    // starts at slot 0 and segment n begins at slot n*RecordsCountPerFrame.
                    requestCount = (int)accumulativeCount;
                    recordIndex = segmentIndex * recordInfo.RecordsCountPerFrame;
                }

                // Converts the slot index to a register address: with StartAddress 1000 and 4
                // registers per record, slot 95 maps to 1380.
                ushort startReg = (ushort)(recordInfo.StartReg.StartAddress + recordIndex * recordInfo.RegCountPerRecord);

                // Ceiling of requestCount / RecordsCountPerFrame: 25 records requested at 10 per
                // frame give 3 frames.
                int totalFrameCount = requestCount % recordInfo.RecordsCountPerFrame == 0 ? requestCount / recordInfo.RecordsCountPerFrame : requestCount / recordInfo.RecordsCountPerFrame + 1;
                int recordsCountPerFrame = recordInfo.RecordsCountPerFrame;
                // The last frame carries only the remainder; in the 25-record example, segment 2
                // reads 5 records instead of 10.
                if (requestCount % recordInfo.RecordsCountPerFrame != 0 && segmentIndex >= totalFrameCount - 1)
                {
                    recordsCountPerFrame = requestCount % recordInfo.RecordsCountPerFrame;
                }

                // A frame that runs past the end of the store is split into two regs: records from
                // recordIndex to the end, then the rest from the store start. Example: slot 95
                // with 10 records and max 100 gives 5 records (20 registers) at 1380 and 5 records
                // (20 registers) at 1000.
                if (recordIndex + recordsCountPerFrame > recordInfo.RecordsMaxCount)
                {
                    ModbusReg segmentRegFront = new ModbusReg();
                    segmentRegFront.StartAddress = startReg;
                    segmentRegFront.RegType = recordInfo.StartReg.RegType;
                    // The data is zero-filled only to size the request; the reply supplies the
                    // actual values.
                    segmentRegFront.Data.AddRange(new ushort[(recordInfo.RecordsMaxCount - recordIndex) * recordInfo.RegCountPerRecord]);

                    ModbusReg segmentRegEnd = new ModbusReg();
                    segmentRegEnd.StartAddress = recordInfo.StartReg.StartAddress;
                    segmentRegEnd.RegType = recordInfo.StartReg.RegType;
                    segmentRegEnd.Data.AddRange(new ushort[(recordIndex + recordsCountPerFrame - recordInfo.RecordsMaxCount) * recordInfo.RegCountPerRecord]);

                    regs.Add(segmentRegFront);
                    regs.Add(segmentRegEnd);
                }
                else
                {
                    ModbusReg segmentReg = new ModbusReg();
                    segmentReg.StartAddress = startReg;
                    segmentReg.RegType = recordInfo.StartReg.RegType;
                    segmentReg.Data.AddRange(new ushort[recordsCountPerFrame * recordInfo.RegCountPerRecord]);
                    regs.Add(segmentReg);
                }

                // Returns false only when segmentIndex equals the last frame index, so callers
                // stop at the first false.
                return segmentIndex != totalFrameCount - 1;
            }

            return false;
        }

        /// <summary>
        /// 构建可配置记录的组寄存器信息
        /// </summary>
        /// <param name="recordType">记录类型</param>
        /// <returns>可配置的记录组信息</returns>
        public List<ConfigurableRecordsGroupInfo> BuildConfigurableRecordGroupRegs(string recordType)
        {
            IDeviceSupportPackageBusiness business = BusinessInstanceCreator.Instance<IDeviceSupportPackageBusiness>();
            return business.QueryConfigurableRecordsGroupInfo(this._packageId, recordType);
        }

        /// <summary>
        /// 构建以文件方式读取记录的寄存器
        /// </summary>
        /// <param name="recordGroupRegs">记录数据的寄存器</param>
        /// <param name="groupBasicInfo">可配置记录组基本信息</param>
        /// <param name="startIndex">起始记录索引，从1开始</param>
        /// <param name="endIndex">结束记录索引，从1开始</param>
        /// <param name="segmentIndex">区段序号，从0开始</param>
        /// <param name="regs">寄存器，返回值</param>
        /// <returns>是否读取下一帧</returns>
        public bool BuildRecordFileRegs(FileConfigurableRecordsGroupInfo recordGroupRegs, IntervalRecordGroupInfo groupBasicInfo, int startIndex, int endIndex, int segmentIndex, List<ModbusFileReg> regs)
        {
            // Returns false without adding regs when the group holds no records. Otherwise it
            // appends one frame per call, as BuildRecordRegs does, but addresses records by index
            // within file FileNum.
            if (groupBasicInfo.RecordAccumulateCount > 0)
            {
                int startRecordIndex = startIndex - 1;
                // The indices are 1-based and may wrap: start 90 and end 10 with RecordMaxCount
                // 100 request (100-90+1)+10 = 21 records.
                int requestRecordCount = startIndex <= endIndex ? endIndex - startIndex + 1 : (groupBasicInfo.RecordMaxCount - startIndex + 1) + endIndex;
                // With Actual alignment, only the group's configured variables occupy a record;
                // otherwise each record is laid out for VariablesMaxCount variables.
                int varCount = recordGroupRegs.RecordStructuralAlignment == RecordStructuralAlignment.Actual ? groupBasicInfo.Variables.Count : recordGroupRegs.VariablesMaxCount;
                // Record size in registers is the time field plus the first varCount variable
                // fields.
                int regCountPerRecord = recordGroupRegs.TimeReg.Data.Count;
                for (int i = 0; i < varCount; i++)
                {
                    regCountPerRecord += recordGroupRegs.VariableValueRegs[i].Data.Count;
                }

                // A frame holds at most 120 registers, so integer division gives the number of
                // whole records per frame: a 13-register record gives 9 records.
                int recordsCountPerFrame = 120 / regCountPerRecord;
                int recordIndex;
                // The index wraps around only once the file has filled; startRecordIndex is
                // 0-based.
                if (groupBasicInfo.RecordAccumulateCount > groupBasicInfo.RecordMaxCount)
                {
                    recordIndex = (startRecordIndex + segmentIndex * recordsCountPerFrame) % groupBasicInfo.RecordMaxCount;
                }
                else
                {
                    recordIndex = startRecordIndex + segmentIndex * recordsCountPerFrame;

                }

                // Ceiling division again: 21 records at 9 per frame give 3 frames, and the last
                // frame holds 21 % 9 = 3 records.
                int totalFrameCount = requestRecordCount % recordsCountPerFrame == 0 ? requestRecordCount / recordsCountPerFrame : requestRecordCount / recordsCountPerFrame + 1;
                int currentRecordsCountPerFrame = recordsCountPerFrame;
                if (requestRecordCount % recordsCountPerFrame != 0 && segmentIndex >= totalFrameCount - 1)
                {
                    currentRecordsCountPerFrame = requestRecordCount % recordsCountPerFrame;
                }

                // Split at the file end, as in BuildRecordRegs. With start 90, 21 records, 9 per
                // frame and a full file, segment 1 starts at index 98 and becomes 2 records at 98
                // plus 7 records at 0; segment 2 then starts at index 7 with 3 records.
                if (recordIndex + currentRecordsCountPerFrame > groupBasicInfo.RecordMaxCount)
                {
                    ModbusFileReg segmentRegFront = new ModbusFileReg();
                    segmentRegFront.FileNum = recordGroupRegs.FileNum;
                    segmentRegFront.RegCountPerRecord = regCountPerRecord;
                    // For file regs, StartAddress holds the record index inside the file, not a
                    // register address.
                    segmentRegFront.StartAddress = (ushort)recordIndex;
                    segmentRegFront.Data.AddRange(new ushort[(groupBasicInfo.RecordMaxCount - recordIndex) * regCountPerRecord]);

                    ModbusFileReg segmentRegEnd = new ModbusFileReg();
                    segmentRegEnd.FileNum = recordGroupRegs.FileNum;
                    segmentRegEnd.RegCountPerRecord = regCountPerRecord;
                    segmentRegEnd.StartAddress = 0;
                    segmentRegEnd.Data.AddRange(new ushort[(recordIndex + currentRecordsCountPerFrame - groupBasicInfo.RecordMaxCount) * regCountPerRecord]);

                    regs.Add(segmentRegFront);
                    regs.Add(segmentRegEnd);
                }
                else
                {
                    ModbusFileReg segmentReg = new ModbusFileReg();
                    segmentReg.FileNum = recordGroupRegs.FileNum;
                    segmentReg.RegCountPerRecord = regCountPerRecord;
                    segmentReg.StartAddress = (ushort)recordIndex;
                    segmentReg.Data.AddRange(new ushort[currentRecordsCountPerFrame * regCountPerRecord]);
                    regs.Add(segmentReg);
                }

                // Same return rule as BuildRecordRegs: true until the last frame has been added.
                return segmentIndex != totalFrameCount - 1;
            }

            return false;
        }

        #endregion

        #region 构建写配置群寄存器

        /// <summary>
        /// 构建群配置写寄存器
        /// </summary>
        /// <param name="groupConfigs">配置组</param>
        /// <returns>按优先级从小到大排序的寄存器数组</returns>
        public List<ModbusReg> BuildWritingConfigGroupRegs(IList<ParameterConfig> groupConfigs)
        {
            List<ModbusReg> regs = new List<ModbusReg>();
            List<ParameterConfig> writingConfigs = new List<ParameterConfig>();
            ParameterConfig.FindAllWritingConfigs(writingConfigs, groupConfigs, true);
            if (writingConfigs.Count > 0)
            {
                // Configs are grouped by Priority, and groups are emitted in descending Priority
                // key order, so registers of the largest key come first in the result. Each group
                // is looked up and merged separately, so no merged block mixes priorities.
                var groups = writingConfigs.GroupBy(config => config.Priority).OrderByDescending(group => group.Key);
                foreach (var group in groups)
                {
                    // Only this priority's URIs are looked up, but the full groupConfigs tree is
                    // passed for filling.
                    List<Uri> groupUris = new List<ParameterConfig>(group).ConvertAll(c => c.Uri);
                    regs.AddRange(BuildWritingConfigGroupRegsWithSamePriority(groupConfigs, groupUris));
                }
            }

            return regs;
        }

        private List<ModbusReg> BuildWritingConfigGroupRegsWithSamePriority(IList<ParameterConfig> groupConfigs, IList<Uri> writingConfigUris)
        {
            Dictionary<Uri, ModbusReg> regDict = QueryRegDictByUri(writingConfigUris);
            if (regDict.Count == 0)
            {
                return new List<ModbusReg>();
            }
            else
            {
                // Walks every config in the tree; a config whose Uri has no reg in this priority's
                // dictionary is skipped, so values of other priorities are not written here.
                foreach (ParameterConfig config in groupConfigs)
                {
                    FillInConfigData(regDict, config);
                }

                return BuildRegData(regDict.Values);
            }
        }

        #endregion

        #region 构建寄存器的方法和工具方法

        /// <summary>
        /// Collects the URIs of configs matching any of the given authorities and returns their
        /// register templates keyed by Uri.
        /// </summary>
        private Dictionary<Uri, ModbusReg> QueryConfigGroupRegDict(IList<ParameterConfig> configs, IList<AccessAuthority> authorities)
        {
            List<Uri> uris = new List<Uri>();
            ParameterConfig.FindAllConfigUri(configs, authorities, uris, true);
            return QueryRegDictByUri(uris);
        }

        /// <summary>
        /// Register templates come from the support package keyed by Uri; the regs in this
        /// dictionary are the objects that are later filled in place and merged.
        /// </summary>
        private Dictionary<Uri, ModbusReg> QueryRegDictByUri(IList<Uri> uris)
        {
            IDeviceSupportPackageBusiness business = BusinessInstanceCreator.Instance<IDeviceSupportPackageBusiness>();
            return business.QueryModbusRegsUnderGroupUri(this._packageId, uris);
        }

        private void FillInConfigData(Dictionary<Uri, ModbusReg> regDict, ParameterConfig config)
        {
            GroupConfig groupConfig = config as GroupConfig;
            // A config is written into its own reg unless it is exactly a plain GroupConfig; a
            // value-combination GroupConfig packs its sub-configs into its own reg. Subclasses of
            // GroupConfig pass the type test and are written as well.
            if (config.GetType() != typeof(GroupConfig) || (groupConfig != null && groupConfig.IsValueCombination))
            {
                if (regDict.ContainsKey(config.Uri))
                {
                    this.FillInRegData(config, regDict[config.Uri]);
                }
            }

            // Only non-combination groups recurse, because each sub-config then owns a separate
            // reg. A GroupConfig subclass without value combination is both written and recursed
            // into.
            if (groupConfig != null && !groupConfig.IsValueCombination)
            {
                foreach (ParameterConfig subConfig in groupConfig.SubConfigs)
                {
                    FillInConfigData(regDict, subConfig);
                }
            }
        }

        /// <summary>
        /// Plain regs and file regs are merged separately because file regs must stay grouped by
        /// file number; file blocks are appended after plain blocks.
        /// </summary>
        private List<ModbusReg> BuildRegData(IEnumerable<ModbusReg> enumerableRegs)
        {
            List<ModbusReg> modbusRegs = new List<ModbusReg>();
            List<ModbusFileReg> modbusFileRegs = new List<ModbusFileReg>();
            SeparateFileRegs(enumerableRegs, modbusRegs, modbusFileRegs);
            List<ModbusReg> outputRegs = MergeRegData(modbusRegs);
            outputRegs.AddRange(MergeFileRegs(modbusFileRegs));
            return outputRegs;
        }

        private void SeparateFileRegs(IEnumerable<ModbusReg> enumerableRegs, IList<ModbusReg> modbusRegs, IList<ModbusFileReg> modbusFileRegs)
        {
            foreach (ModbusReg modbusReg in enumerableRegs)
            {
                if (modbusReg is ModbusFileReg)
                {
                    modbusFileRegs.Add((ModbusFileReg)modbusReg);
                }
                else
                {
                    modbusRegs.Add(modbusReg);
                }
            }
        }

        /// <summary>
        /// Regs are merged per FileNum. MergeRegs returns plain ModbusReg objects, so each merged
        /// block is rewrapped as a ModbusFileReg.
        /// </summary>
        private List<ModbusReg> MergeFileRegs(IList<ModbusFileReg> modbusFileRegs)
        {
            List<ModbusReg> fileRegs = new List<ModbusReg>();
            if (modbusFileRegs == null || modbusFileRegs.Count == 0)
            {
                return fileRegs;
            }

            var fileGroups = modbusFileRegs.GroupBy(fileReg => fileReg.FileNum);
            foreach (var regGroup in fileGroups)
            {
                List<ModbusReg> mergedRegs = MergeRegData(regGroup);

                fileRegs.AddRange(mergedRegs.ConvertAll(reg =>
                    {
                        ModbusFileReg fileReg = new ModbusFileReg();
                        fileReg.FileNum = regGroup.Key;
                        // The rewrapped block takes RegCountPerRecord, WritableStartAddress and
                        // both segment lists from the first reg of its file group only.
                        fileReg.RegCountPerRecord = regGroup.First().RegCountPerRecord;
                        fileReg.StartAddress = reg.StartAddress;
                        fileReg.Data.AddRange(reg.Data);
                        fileReg.WritableStartAddress = regGroup.First().WritableStartAddress;
                        fileReg.ReadSegments = regGroup.First().ReadSegments;
                        fileReg.WriteSegments = regGroup.First().WriteSegments;
                        return fileReg;
                    }));
            }

            return fileRegs;
        }

        /// <summary>
        /// Flattens linked chains and drops duplicate start addresses before merging.
        /// </summary>
        private List<ModbusReg> MergeRegData(IEnumerable<ModbusReg> enumerableRegs)
        {
            List<ModbusReg> regs = new List<ModbusReg>();
            List<ushort> startAddrs = new List<ushort>();
            foreach (ModbusReg reg in enumerableRegs)
            {
                this.AddAddressUniqueReg(startAddrs, regs, reg);
                // A linked reg also adds each reg of its NextReg chain, in chain order, as a
                // separate entry.
                if (reg is ModbusLinkedReg)
                {
                    for (ModbusLinkedReg nextReg = ((ModbusLinkedReg)reg).NextReg; nextReg != null; nextReg = nextReg.NextReg)
                    {
                        this.AddAddressUniqueReg(startAddrs, regs, nextReg);
                    }
                }
            }

            return MergeRegs(regs);
        }

        /// <summary>
        /// The first reg seen at a start address wins; later regs at the same address are dropped,
        /// even if their length differs.
        /// </summary>
        private void AddAddressUniqueReg(IList<ushort> startAddrs, IList<ModbusReg> regs, ModbusReg addReg)
        {
            if (!startAddrs.Contains(addReg.StartAddress))
            {
                startAddrs.Add(addReg.StartAddress);
                regs.Add(addReg);
            }
        }

        /// <summary>
        /// 合并寄存器
        /// </summary>
        /// <param name="originalRegs">原始寄存器</param>
        /// <returns>合并后的寄存器</returns>
        public static List<ModbusReg> MergeRegs(List<ModbusReg> originalRegs)
        {
            // Sorts the caller's list in place by StartAddress, then sweeps it to build blocks.
            // Example: regs at 0 (2 words), 2 (3 words) and 10 (1 word) become a 5-word block at 0
            // and a 1-word block at 10.
            if (originalRegs.Count == 0)
            {
                return new List<ModbusReg>();
            }

            originalRegs.Sort((x, y) => x.StartAddress - y.StartAddress);
            List<ModbusReg> mergedRegs = new List<ModbusReg>();
            int startIndex = 0;
            ushort startAddr = originalRegs[startIndex].StartAddress;
            ushort endAddr = (ushort)(startAddr + originalRegs[startIndex].Data.Count);
            ModbusReg mReg = new ModbusReg { StartAddress = startAddr, RegType = originalRegs[startIndex].RegType };
            for (int i = 1; i < originalRegs.Count; i++)
            {
                // A new block starts when the next reg is not contiguous, would make the block
                // span more than 120 registers, has a different RegType from the block's first
                // reg, or is flagged MustBeInFront.
                if (originalRegs[i].StartAddress != endAddr || endAddr + originalRegs[i].Data.Count - mReg.StartAddress > 120
                    || originalRegs[i].RegType != originalRegs[startIndex].RegType || originalRegs[i].MustBeInFront)
                {
                    int groupCount = i;
                    // A block may not end with a MustNotBeInEnd reg: the cut moves back to the
                    // last earlier unflagged reg, and the flagged tail opens the next block. If
                    // every reg of the block is flagged, the cut stays at i. Example: in a block
                    // of regs 0 to 2 with reg 2 flagged, the block ends after reg 1 and the next
                    // block starts at reg 2.
                    if (originalRegs[i - 1].MustNotBeInEnd)
                    {
                        int group = FindIndexOfEndReg(originalRegs, startIndex, i - 1);
                        groupCount = group == -1 ? i : group + 1;
                    }

                    ConcatRegData(mReg, originalRegs, startIndex, groupCount - startIndex);
                    mergedRegs.Add(mReg);

                    startIndex = groupCount;
                    // i is reset to the new block's first reg; the endAddr update below then
                    // counts that reg, and the loop continues with the next one.
                    i = startIndex;
                    startAddr = originalRegs[startIndex].StartAddress;
                    endAddr = startAddr;
                    mReg = new ModbusReg { StartAddress = startAddr, RegType = originalRegs[startIndex].RegType };
                }

                endAddr = (ushort)(endAddr + originalRegs[i].Data.Count);
            }

            // The last open block is closed after the sweep, so a single-reg input still yields
            // one block.
            ConcatRegData(mReg, originalRegs, startIndex, originalRegs.Count - startIndex);
            mergedRegs.Add(mReg);

            return mergedRegs;
        }

        private static void ConcatRegData(ModbusReg mReg, IList<ModbusReg> originalRegs, int startIndex, int count)
        {
            for (int i = 0; i < count; i++)
            {
                mReg.Data.AddRange(originalRegs[startIndex + i].Data);
            }
        }

        /// <summary>
        /// Searches backward from excludeIndex-1 down to startIndex for a reg not flagged
        /// MustNotBeInEnd; returns -1 when there is none.
        /// </summary>
        private static int FindIndexOfEndReg(IList<ModbusReg> regs, int startIndex, int excludeIndex)
        {
            for (int i = excludeIndex - 1; i >= startIndex; i--)
            {
                if (!regs[i].MustNotBeInEnd)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// 将配置的值填充到寄存器数据中
        /// </summary>
        /// <param name="config">配置</param>
        /// <param name="reg">寄存器</param>
        public void FillInRegData(ParameterConfig config, ModbusReg reg)
        {
            // Every matching type test runs in turn, so a config whose type matches several tests
            // is written by each converter in this order.
            if (config is NumericalConfig)
            {
                NumericalConfigToRegData((NumericalConfig)config, reg);
            }

            if (config is EnumerableConfig)
            {
                EnumerableConfigToRegData((EnumerableConfig)config, reg);
            }

            if (config is StateConfig)
            {
                StateConfigToRegData((StateConfig)config, reg);
            }

            // ExtendEnumerableConfig is passed to SubConfigsToRegData as a GroupConfig, so it
            // would also match the GroupConfig test; returning here prevents a second write.
            if (config is ExtendEnumerableConfig)
            {
                ExtendEnumerableConfigToRegData((ExtendEnumerableConfig)config, reg);
                return;
            }

            if (config is GroupConfig)
            {
                SubConfigsToRegData((GroupConfig)config, reg);
            }

            if (config is StructConfig)
            {
                StructConfigToRegData((StructConfig)config, reg);
            }

            if (config is StringConfig)
            {
                StringConfigToRegData((StringConfig)config, reg);
            }

            if (config is NumStringConfig)
            {
                NumStringConfigToRegData((NumStringConfig)config, reg);
            }

            if (config is CustomizedCharacterConfig)
            {
                CustomizedCharacterConfigToRegData((CustomizedCharacterConfig)config, reg);
            }

            if (config is LogicChartConfig)
            {
                LogicChartConfigToRegData((LogicChartConfig)config, reg);
            }
        }

        private void NumericalConfigToRegData(NumericalConfig config, ModbusReg reg)
        {
            double numberValue;
            bool parseSuccessfully;
            // A format containing x, in either case, is parsed as a hex uint32; other formats are
            // parsed as double. A failed parse leaves reg unchanged.
            if (config.Format.ToLowerInvariant().Contains("x"))
            {
                numberValue = 0.0;
                parseSuccessfully = true;
                try
                {
                    numberValue = System.Convert.ToUInt32(config.Value, 16);
                }
                catch (Exception)
                {
                    parseSuccessfully = false;
                }
            }
            else
            {
                parseSuccessfully = double.TryParse(config.Value, out numberValue);
            }

            if (parseSuccessfully)
            {
                // A multiplicator of magnitude 1 or more divides without rounding, so "300" with
                // 10 stores 30. A smaller nonzero multiplicator divides and rounds half up, so
                // "12.5" with 0.1 stores 125 despite binary error. A zero multiplicator stores the
                // parsed value as is.
                double config_Multiplicator_RealVal = Math.Abs(config.Multiplicator);
                if (config_Multiplicator_RealVal >= 1d)
                {
                    numberValue /= config.Multiplicator;
                }
                else if (config_Multiplicator_RealVal > double.Epsilon)
                {
                    numberValue = Math.Floor(numberValue / config.Multiplicator + 0.5);
                }

                reg.StoreRegData(numberValue);
            }
        }

        private void EnumerableConfigToRegData(EnumerableConfig config, ModbusReg reg)
        {
            // Reverse lookup: stores the first key whose candidate text equals Value; with no
            // match, reg is left unchanged.
            foreach (long key in config.Candidates.Keys)
            {
                if (config.Candidates[key] == config.Value)
                {
                    reg.StoreRegData(key);
                    break;
                }
            }
        }

        private void StateConfigToRegData(StateConfig config, ModbusReg reg)
        {
            string valueStr = config.Value;
            ulong value = 0;
            // A 1 at character i sets bit i, so the first character is bit 0: "1011" gives 1+4+8 =
            // 13. Any other character counts as 0.
            for (int iBit = 0; iBit < valueStr.Length; iBit++)
            {
                int bitValue;
                if (int.TryParse(valueStr.Substring(iBit, 1), out bitValue) && bitValue == 1)
                {
                    value += (ulong)1 << iBit;
                }
            }

            reg.StoreRegData(value);
        }

        private void ExtendEnumerableConfigToRegData(ExtendEnumerableConfig config, ModbusReg reg)
        {
            // Combined, enabled sub-configs are packed as bit and byte fields; otherwise the value
            // is stored as a candidate key, as for EnumerableConfig.
            if (config.IsValueCombination && config.IsSubConfigEnabled)
            {
                this.SubConfigsToRegData(config, reg);
            }
            else
            {
                foreach (long key in config.Candidates.Keys)
                {
                    if (config.Candidates[key] == config.Value)
                    {
                        reg.StoreRegData(key);
                        break;
                    }
                }
            }
        }

        private void StructConfigToRegData(StructConfig config, ModbusReg reg)
        {
            // Only these struct types are handled; any other StructType leaves reg unchanged.
            if (config.StructType == "DATETIME" || config.StructType == "DATETIMENOMS")
            {
                this.StoreDateTimeToReg(config.Value, reg);
            }

            if (config.StructType == "IP")
            {
                this.StoreIpToReg(config.Value, reg);
            }
        }

        private void StringConfigToRegData(StringConfig config, ModbusReg reg)
        {
            // Non-ASCII encodings fill a zeroed buffer of two bytes per register, and the encoded
            // value must fit in it; bytes past the value stay zero.
            if (!string.IsNullOrWhiteSpace(config.Encoding) && config.Encoding != "ASCII")
            {
                byte[] valueBytes = new byte[reg.Data.Count * 2];
                System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(config.Encoding);
                encoding.GetBytes(config.Value, 0, config.Value.Length, valueBytes, 0);
                reg.StoreBytes(valueBytes, false);
            }
            else
            {
                // One character per register: padding in the high byte and the character in the
                // low byte, with both bytes set to padding past the end. "AB" padded with 0x23
                // into 3 regs gives 0x2341, 0x2342, 0x2323.
                if (config.CharactersPerReg == 1)
                {
                    for (int i = 0; i < reg.Data.Count; i++)
                    {
                        if (i < config.Value.Length)
                        {
                            reg.Data[i] = (ushort)(config.PaddingCharacter * 256 + config.Value[i]);
                        }
                        else
                        {
                            reg.Data[i] = (ushort)(config.PaddingCharacter * (1 + 256));
                        }
                    }
                }
                else
                {
                    // Two characters per register, high byte first; all regs are pre-filled with
                    // padding, and an odd final character is paired with padding. "ABC" with
                    // padding 0x23 into 3 regs gives 0x4142, 0x4323, 0x2323.
                    for (int i = 0; i < reg.Data.Count; i++)
                    {
                        reg.Data[i] = (ushort)(config.PaddingCharacter * (1 + 256));
                    }

                    for (int i = 0; i < config.Value.Length; i++)
                    {
                        if (i % 2 == 1)
                        {
                            reg.Data[i / 2] = (ushort)(config.Value[i - 1] * 256 + config.Value[i]);
                        }
                        else if (i == config.Value.Length - 1)
                        {
                            reg.Data[i / 2] = (ushort)(config.Value[i] * 256 + config.PaddingCharacter);
                        }
                    }
                }
            }
        }

        private void NumStringConfigToRegData(NumStringConfig config, ModbusReg reg)
        {
            byte paddingCharacter = (byte)config.PaddingCharacter;
            // The value is hex digits packed two per byte. totalRegNeeded counts those bytes as
            // the ceiling of length / 2, and the last byte holds one digit when the length is odd.
            bool isInvalidsEndsWithEvenNumber = config.Value.Length % 2 == 0;
            int totalRegNeeded = isInvalidsEndsWithEvenNumber ? config.Value.Length / 2 : config.Value.Length / 2 + 1;
            // With CharactersPerReg 2, each register holds one packed byte in the low half and
            // padding in the high half. "123" with padding 0x0F into 3 regs gives 0x0F12, 0x0F3F,
            // 0x0F0F, where the lone 3 becomes 0x30 + 0x0F.
            if (config.CharactersPerReg == 2)
            {
                for (int i = 0; i < reg.Data.Count; i++)
                {
                    if (i < totalRegNeeded)
                    {
                        int charCount = i == totalRegNeeded - 1 && !isInvalidsEndsWithEvenNumber ? 1 : 2;
                        reg.Data[i] = (ushort)(paddingCharacter * 256 + GetNumStringByteValue(config.Value, i * 2, charCount, paddingCharacter));
                    }
                    else
                    {
                        reg.Data[i] = (ushort)(paddingCharacter * 257);
                    }
                }
            }
            else
            {
                // Otherwise two packed bytes share a register, high byte first, and an odd byte
                // count pairs the last byte with padding. "12345" with padding 0x0F gives 0x1234,
                // 0x5F0F.
                for (int i = 0; i < reg.Data.Count; i++)
                {
                    reg.Data[i] = (ushort)(paddingCharacter * 257);
                }

                for (int i = 0; i < totalRegNeeded; i++)
                {
                    int charCount = i == totalRegNeeded - 1 && !isInvalidsEndsWithEvenNumber ? 1 : 2;
                    if (i % 2 == 1)
                    {
                        byte previousValue = GetNumStringByteValue(config.Value, (i - 1) * 2, 2, paddingCharacter);
                        byte currentValue = GetNumStringByteValue(config.Value, i * 2, charCount, paddingCharacter);
                        reg.Data[i / 2] = (ushort)(previousValue * 256 + currentValue);
                    }
                    else if (i == totalRegNeeded - 1)
                    {
                        reg.Data[i / 2] = (ushort)(GetNumStringByteValue(config.Value, i * 2, charCount, paddingCharacter) * 256 + paddingCharacter);
                    }
                }
            }
        }

        private void CustomizedCharacterConfigToRegData(CustomizedCharacterConfig config, ModbusReg reg)
        {
            // An invalid character clears the reg data instead of leaving earlier values in place.
            if (!config.IsValid)
            {
                reg.ResetData();
            }
            else
            {
                // Encoding, byte order and matrix size all come from the package's font info for
                // this Index.
                ISupportPackageCustomizedCharacter business = BusinessInstanceCreator.Instance<ISupportPackageCustomizedCharacter>();
                CustomizedCharacterInfo charInfo = business.QueryCustomizedCharacterInfo(this._packageId, "font", config.Index);
                System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(charInfo.Encoding.Encoding);
                byte[] characterBytes = encoding.GetBytes(config.Character);
                if (charInfo.Encoding.ByteOrder == ByteOrderType.SmallEndian)
                {
                    Array.Reverse(characterBytes);
                }

                // Layout: the character code right-aligned in BytesCount bytes, followed by the
                // matrix bytes; a shorter code leaves leading zero bytes.
                byte[] validBytes = new byte[charInfo.Encoding.BytesCount + charInfo.Matrix.MatrixBytesCount];
                Array.Copy(characterBytes, 0, validBytes, charInfo.Encoding.BytesCount - characterBytes.Length, characterBytes.Length);
                Array.Copy(config.MatrixBytes, 0, validBytes, charInfo.Encoding.BytesCount, config.MatrixBytes.Length);
                reg.StoreBytes(validBytes, false);
            }
        }

        private void LogicChartConfigToRegData(LogicChartConfig config, ModbusReg reg)
        {
            ISupportPackageLogicChart business = BusinessInstanceCreator.Instance<ISupportPackageLogicChart>();
            LogicChartInfo chart = business.QueryLogicChartInfo(this._packageId, "logic");
            // In both branches the output buffer has the length of the config's chart file; an
            // invalid config writes the cleared chart content instead.
            byte[] chartFileBytes = new byte[config.ChartFileBytes.Length];
            if (!config.IsValid)
            {
                byte[] clearFileBytes = chart.ObtainClearedLogicChartFileContent();
                chart.ChangeLogicChartFileByteOrder(chartFileBytes, clearFileBytes, chartFileBytes.Length, 0);
            }
            else
            {
                chart.ValidateControlInLogicChart(config.ChartFileBytes);
                chart.ChangeLogicChartFileByteOrder(chartFileBytes, config.ChartFileBytes, chartFileBytes.Length, 0);
            }

            // The CRC is updated last, over the byte-order-converted buffer, so it covers exactly
            // the bytes stored in reg.
            chart.UpdateLogicChartFileCrc(chartFileBytes);
            reg.StoreBytes(chartFileBytes, false);
        }

        private byte GetNumStringByteValue(string num, int startIndex, int charCount, byte paddingChar)
        {
            // A lone hex digit goes into the high nibble (2 << 3 is 16) and paddingChar is added,
            // so "5" with 0x0F gives 0x5F. Two digits are parsed as one byte, and any other count
            // returns 0. Non-hex text makes Convert.ToByte throw.
            if (charCount == 1)
            {
                byte convertToByte = System.Convert.ToByte(num.Substring(startIndex, 1), 16);
                return (byte)(convertToByte * (2 << 3) + paddingChar);
            }
            else if (charCount == 2)
            {
                return System.Convert.ToByte(num.Substring(startIndex, charCount), 16);
            }

            return 0;
        }

        private void SubConfigsToRegData(GroupConfig config, ModbusReg reg)
        {
            // Field values are summed into one word. The sum acts as a bitwise OR only while the
            // sub-configs' bit and byte ranges do not overlap; sub-configs of other types add
            // nothing.
            ulong value = 0;
            foreach (ParameterConfig subConfig in config.SubConfigs)
            {
                if (subConfig is BitsConfig)
                {
                    value += GetBitsConfigData((BitsConfig)subConfig);
                }

                if (subConfig is BitsEnumerableConfig)
                {
                    value += GetBitsEnumerableConfigData((BitsEnumerableConfig)subConfig);
                }

                if (subConfig is ByteConfig)
                {
                    value += GetByteConfigData((ByteConfig)subConfig);
                }

                if (subConfig is ByteEnumerableConfig)
                {
                    value += GetByteEnumerableConfigData((ByteEnumerableConfig)subConfig);
                }
            }

            reg.StoreRegData(value);
        }

        private ulong GetBitsConfigData(BitsConfig config)
        {
            ulong number;
            // Unparsable text gives 0. Scaled values are returned without the StartIndex shift: a
            // multiplicator of magnitude 1 or more multiplies, and a smaller nonzero one
            // multiplies and rounds. Only a zero multiplicator places the value into its bit
            // field.
            if (ulong.TryParse(config.Value, out number))
            {
                double config_Multiplicator_RealVal = Math.Abs(config.Multiplicator);
                if (config_Multiplicator_RealVal >= 1d)
                {
                    return (ulong)(number * config.Multiplicator);
                }
                else if (config_Multiplicator_RealVal > double.Epsilon)
                {
                    return (ulong)Math.Floor((number * config.Multiplicator) + 0.5);
                }
                else
                {
                    return GetBitsRegData(number, config.StartIndex, config.EndIndex);
                }
            }

            return 0;
        }

        private ulong GetBitsEnumerableConfigData(BitsEnumerableConfig config)
        {
            foreach (long key in config.Candidates.Keys)
            {
                if (config.Candidates[key] == config.Value)
                {
                    return GetBitsRegData((ulong)key, config.StartIndex, config.EndIndex);
                }
            }

            return 0;
        }

        private ulong GetBitsRegData(ulong value, int startIndex, int endIndex)
        {
            // Keeps value modulo 2 << bitsLength and shifts it up to startIndex. Start 4 and end 6
            // give bitsLength 3 and modulus 16, so 5 becomes 5 << 4 = 80 and 20 becomes 4 << 4 =
            // 64.
            int bitsLength = endIndex - startIndex + 1;
            return (value % (ulong)(2L << bitsLength)) << startIndex;
        }

        private ulong GetByteConfigData(ByteConfig config)
        {
            // Same scaling rule as GetBitsConfigData. With a zero multiplicator, the byte is
            // placed at byte position Index, so Index 2 and "7" give 7 << 16 = 458752.
            double config_Multiplicator_RealVal = Math.Abs(config.Multiplicator);
            if (config_Multiplicator_RealVal >= 1d)
            {
                return (ulong)(GetByteConfigRegData(config) * config.Multiplicator);
            }
            else if (config_Multiplicator_RealVal > double.Epsilon)
            {
                return (ulong)Math.Floor((GetByteConfigRegData(config) * config.Multiplicator) + 0.5);
            }

            return (ulong)GetByteConfigRegData(config) << (config.Index * 8);
        }

        private byte GetByteConfigRegData(ByteConfig config)
        {
            byte value;
            // Text that is not a whole number from 0 to 255 gives 0.
            if (byte.TryParse(config.Value, out value))
            {
                return value;
            }

            return 0;
        }

        private ulong GetByteEnumerableConfigData(ByteEnumerableConfig config)
        {
            // The candidate key's low byte is shifted to byte position Index.
            return (ulong)GetByteEnumerableConfigRegData(config) << (config.Index * 8);
        }

        private byte GetByteEnumerableConfigRegData(ByteEnumerableConfig config)
        {
            // The first candidate whose text equals Value supplies the key; with no match, 0 is
            // returned.
            foreach (long key in config.Candidates.Keys)
            {
                if (config.Candidates[key] == config.Value)
                {
                    return (byte)(key % 256);
                }
            }

            return 0;
        }

        private void StoreDateTimeToReg(string timeStr, ModbusReg reg)
        {
            // DateTime.Parse throws on unparsable text. Each register packs two fields, high byte
            // first: year minus 2000 with month, day with hour, minute with second. A year before
            // 2000 makes ToUInt16 throw, and reg must hold at least 3 registers.
            DateTime time = DateTime.Parse(timeStr);
            reg.Data[0] = System.Convert.ToUInt16((time.Year - 2000) * 256 + time.Month);
            reg.Data[1] = System.Convert.ToUInt16(time.Day * 256 + time.Hour);
            reg.Data[2] = System.Convert.ToUInt16(time.Minute * 256 + time.Second);
            // A fourth register, when present, receives the milliseconds.
            if (reg.Data.Count == 4)
            {
                reg.Data[3] = System.Convert.ToUInt16(time.Millisecond % 1000);
            }
        }

        private void StoreIpToReg(string ip, ModbusReg reg)
        {
            // The address bytes are in network order. Uint32 packs two octets per register, so
            // a.b.c.d gives (a*256+b) and (c*256+d); Uint64 puts one octet in the low byte of each
            // of four registers. Other formats leave reg unchanged.
            byte[] bytes = System.Net.IPAddress.Parse(ip).GetAddressBytes();
            if (reg.Format == DataFormat.Uint32)
            {
                for (int i = 0; i < 2; i++)
                {
                    reg.Data[i] = (ushort)(bytes[i * 2] * 256 + bytes[i * 2 + 1]);
                }
            }

            if (reg.Format == DataFormat.Uint64)
            {
                for (int i = 0; i < 4; i++)
                {
                    reg.Data[i] = (ushort)(bytes[i]);
                }
            }
        }

        #endregion
    }
}
