/*
 * Reads and writes device data over Modbus. Most public methods follow the same pattern. First,
 * _regBuilder turns the request (a parameter group, a DO group or a historic data group) into
 * ModbusReg objects. Next, each register goes out as its own frame through the shared
 * _commService.RegCommService, after a ModbusFrameInterval pause. Finally, _regParser turns the
 * filled registers back into values or RecordData. ReadRecordBasicInfoFromDevice builds an
 * IntervalRecordGroupInfo per record group (record window, times and variables), and later
 * historic reads need that object again. Register objects held by the group info types are filled
 * in place and reused between calls. ChangeToCircuitId and RevertCircuitId change the device id on
 * the shared comm service, so they must be called in pairs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig.Properties;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 通过Modbus通信读写设备数据
    /// </summary>
    internal class DeviceDataModbusAccessor : DeviceDataAccessor
    {
        private ModbusRegBuilder _regBuilder;                                 //用于生成访问设备用的Modbus寄存器
        private ModbusRegParser _regParser;
        private CommService _commService;                                     //Modbus通信服务，通过它与设备进行通信
        /// <summary>
        /// Holds the DeviceId that was current before ChangeToCircuitId. A second ChangeToCircuitId
        /// without RevertCircuitId in between overwrites it with the circuit id.
        /// </summary>
        private byte _tempStationId;                                          //多回路设备临时保存通讯从站ID

        public DeviceDataModbusAccessor(string packageId, CommService commService)
        {
            // The builder and the parser get the same packageId, so the registers the builder lays
            // out are the ones the parser knows how to decode.
            _regBuilder = new ModbusRegBuilder(packageId);
            _regParser = new ModbusRegParser(packageId);
            _commService = commService;
        }

        /// <summary>
        /// After this call, every frame sent through the shared RegCommService, including those
        /// from other users of _commService, goes to circuitId until RevertCircuitId restores the
        /// saved id.
        /// </summary>
        public void ChangeToCircuitId(Byte circuitId)
        {
            _tempStationId = _commService.RegCommService.DeviceId;
            _commService.RegCommService.DeviceId = circuitId;
        }

        public void RevertCircuitId()
        {
            _commService.RegCommService.DeviceId = _tempStationId;
        }

        /// <summary>
        /// 从设备读取一组配置参数的值
        /// </summary>
        /// <param name="groupConfigs">配置参数与值的映射</param>
        /// <param name="token">取消异步操作</param>
        public override void ReadFromDevice(IList<ParameterConfig> groupConfigs, CancellationToken token)
        {
            // Every register is read (and filled in place) before any parsing happens.
            // Cancellation is checked before each frame, so a cancel throws between frames and
            // leaves groupConfigs unparsed.
            List<ModbusReg> modbusRegs = _regBuilder.BuildReadingConfigGroupRegs(groupConfigs);
            for (int i = 0; i < modbusRegs.Count; ++i)
			{
			    token.ThrowIfCancellationRequested();
                // This pause comes before every frame and spaces consecutive Modbus requests,
                // including the first one.
                Thread.Sleep(AppConfig.CommSettings.ModbusFrameInterval);
                _commService.RegCommService.ReadRegisters(modbusRegs[i]);
			}
            _regParser.ParseConfigGroupRegs(modbusRegs, groupConfigs);
        }

        /// <summary>
        /// 从设备读取DO状态
        /// </summary>
        /// <param name="groupDos">要读取的DO的集合</param>
        /// <param name="token">取消异步操作</param>
        public override void ReadFromDevice(IList<DigitalOutput> groupDos,  CancellationToken token)
        {
            // Same read-all-then-parse pattern as the parameter overload, but with the DO-state
            // register layout.
            List<ModbusReg> modbusRegs = _regBuilder.BuildReadingDoStateGroupRegs(groupDos);
            for (int i = 0; i < modbusRegs.Count; ++i)
            {
                token.ThrowIfCancellationRequested();
                Thread.Sleep(AppConfig.CommSettings.ModbusFrameInterval);
                _commService.RegCommService.ReadRegisters(modbusRegs[i]);
            }
            _regParser.ParseDoStateGroupRegs(modbusRegs, groupDos);
        }

        /// <summary>
        /// 获取记录数据的个数及最大存储个数
        /// </summary>
        /// <param name="historicDataGroup">历史数据组</param>
        /// <param name="recordAccumulativeCount">记录数据的个数</param>
        /// <param name="recordMaxCount">最大存储个数</param>
        public override void ObtainRecordsInfo(HistoricDataGroup historicDataGroup, out int recordAccumulativeCount, out int recordMaxCount)
        {
            // Strips the "HistoricData." text to get the function type the builder knows. For
            // example, a FunctionType of HistoricData.X becomes X. Replace removes every
            // occurrence, not only a leading one.
            string funcType = historicDataGroup.FunctionType.Replace("HistoricData.", string.Empty);
            RecordsRegInfo regInfo = _regBuilder.BuildRecordInfoRegs(funcType);

            // -1 is left in place when the builder gives no pointer register, meaning the record
            // count could not be read. The maximum count comes from the builder either way.
            recordAccumulativeCount = -1;
            if (regInfo.PointerReg != null)
            {
                Thread.Sleep(AppConfig.CommSettings.ModbusFrameInterval);
                _commService.RegCommService.ReadRegisters(regInfo.PointerReg);
                recordAccumulativeCount = Convert.ToInt32(regInfo.PointerReg.ParseRegData());
            }
            recordMaxCount = regInfo.RecordsMaxCount;
        }

        /// <summary>
        /// 读取记录数据
        /// </summary>
        /// <param name="historicDataGroup">历史数据组</param>
        /// <param name="accumulativeCount">记录个数</param>
        /// <param name="segmentIndex">段号</param>
        /// <param name="recordDatas">读取的记录数据</param>
        /// <param name="token">取消异步操作</param>
        public override bool ReadFromDevice(HistoricDataGroup historicDataGroup, uint accumulativeCount, int segmentIndex, IList<RecordData> recordDatas, CancellationToken token)
        {
            string funcType = historicDataGroup.FunctionType.Replace("HistoricData.", string.Empty);
            List<ModbusReg> regs = new List<ModbusReg>();
            // The builder fills regs for the requested segment and returns whether the segment can
            // be read. That flag is returned unchanged after the reads. Each register is parsed
            // right after its own frame, and the parser appends to recordDatas.
            bool canRead = _regBuilder.BuildRecordRegs(funcType, accumulativeCount, segmentIndex, regs);
            for (int i = 0; i < regs.Count; ++i)
            {
                Thread.Sleep(AppConfig.CommSettings.ModbusFrameInterval);
                _commService.RegCommService.ReadRegisters(regs[i]);
                _regParser.ParseRecordRegs(historicDataGroup, regs[i], recordDatas);
            }
            return canRead;
        }

        /// <summary>
        /// 读取记录数据
        /// </summary>
        /// <param name="executor">发送命令读取记录执行体</param>
        /// <param name="dataIndex">记录数据在历史数据组中的序号</param>
        public override RecordData ReadFromDevice(HistoricDataGroup historicDataGroup, ReadRecordCommandExecutor executor, int dataIndex)
        {
            string funcType = historicDataGroup.FunctionType.Replace("HistoricData.", string.Empty);

            try
            {
                // The executor performs the device exchange. Afterwards the values are taken from
                // the group's DataItemCollection when the group implements IDataItemCollection;
                // otherwise null is returned.
                executor.ReadRecord(funcType, dataIndex);

                if (historicDataGroup as IDataItemCollection != null)
                {
                    return ConverToRecordData(((IDataItemCollection)historicDataGroup).DataItemCollection);
                }
                else return null;
            }
            catch
            {
                // Every exception, from the executor or from converting the time text, becomes
                // null. Callers therefore cannot tell a failed read from a group without items.
                return null;
            }
        }
        
        /// <summary>
        /// 向设备写入一组配置参数的值
        /// </summary>
        /// <param name="groupConfigs">配置参数与值的映射</param>
        /// <param name="token">取消异步操作</param>
        public override void WriteToDevice(IList<ParameterConfig> groupConfigs, CancellationToken token)
        {
            List<ModbusReg> modbusRegs = _regBuilder.BuildWritingConfigGroupRegs(groupConfigs);
            for (int i = 0; i < modbusRegs.Count; ++i)
            {
                token.ThrowIfCancellationRequested();
                Thread.Sleep(AppConfig.CommSettings.ModbusFrameInterval);
                _commService.RegCommService.WriteRegisters(modbusRegs[i]);
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// For each register group built for the function type, a new IntervalRecordGroupInfo is
        /// filled and appended to groupInfos. Groups with no variable id registers go to the
        /// write-index overload. The cast there expects such a group to be
        /// WriteIndexConfigurableRecordsGroupInfo; any other type throws InvalidCastException,
        /// which is caught and reported like any other failure.
        /// </summary>
        public override void ReadRecordBasicInfoFromDevice(HistoricDataGroup historicDataGroup, IList<IntervalRecordGroupInfo> groupInfos, 
            IRegisterAccessor regAccessor, AsyncCompletedEventHandler readGroupCompletedHandler)
        {
            string funcType = historicDataGroup.FunctionType.Replace("HistoricData.", string.Empty);
            List<ConfigurableRecordsGroupInfo> regGroups = _regBuilder.BuildConfigurableRecordGroupRegs(funcType);
            Exception exceptionInCurrentGroup;
		    foreach (ConfigurableRecordsGroupInfo regGroup in regGroups)
            {
                IntervalRecordGroupInfo info = new IntervalRecordGroupInfo();
                exceptionInCurrentGroup = null;

                try
                {
                    if (regGroup.VariableIdRegs == null || regGroup.VariableIdRegs.Count == 0)
                    {
                        ReadRecordBasicInfo(historicDataGroup, (WriteIndexConfigurableRecordsGroupInfo)regGroup, info, regAccessor);
                    }
                    else
                    {
                        ReadRecordBasicInfo(historicDataGroup, regGroup, info, regAccessor);
                    }
                }
                catch (Exception ex)
                {
                    // A failure is kept per group, so one bad group does not stop the others. The
                    // partly filled info is still appended after the handler runs.
                    exceptionInCurrentGroup = ex;
                }
                finally
                {
                    if (readGroupCompletedHandler != null)
                    {
                        // The handler fires once per group, before that group's info is added.
                        // UserState is therefore the zero-based position of this group; for
                        // example, the third group reports 2.
                        readGroupCompletedHandler(this, new AsyncCompletedEventArgs(exceptionInCurrentGroup, false, groupInfos.Count));
                    }
                }
                groupInfos.Add(info);
            }
        }

        /// <summary>
        /// Re-reads only the groups whose positions are listed in index and overwrites
        /// groupInfos[i] in place, so groupInfos must already hold at least as many entries as
        /// there are register groups. The handler still fires for every group. Because nothing is
        /// added here, UserState is always the list length, not the group position.
        /// </summary>
        public override void ReadRecordBasicInfoFromDevice(HistoricDataGroup historicDataGroup, IList<IntervalRecordGroupInfo> groupInfos,
            IRegisterAccessor regAccessor, AsyncCompletedEventHandler readGroupCompletedHandler, List<int> index)
        {
            string funcType = historicDataGroup.FunctionType.Replace("HistoricData.", string.Empty);
            List<ConfigurableRecordsGroupInfo> regGroups = _regBuilder.BuildConfigurableRecordGroupRegs(funcType);
            // Reset for every group, so each group, skipped ones included, reports only its own
            // exception.
            Exception exceptionInCurrentGroup = null;
            for (int i = 0; i < regGroups.Count; ++i)
            {
                exceptionInCurrentGroup = null;
                if (index.Contains(i))
                {
                    ConfigurableRecordsGroupInfo regGroup = regGroups[i];
                    IntervalRecordGroupInfo info = new IntervalRecordGroupInfo();
                    try
                    {
                        if (regGroup.VariableIdRegs == null || regGroup.VariableIdRegs.Count == 0)
                        {
                            ReadRecordBasicInfo(historicDataGroup, (WriteIndexConfigurableRecordsGroupInfo)regGroup, info, regAccessor);
                        }
                        else
                        {
                            ReadRecordBasicInfo(historicDataGroup, regGroup, info, regAccessor);
                        }
                    }
                    catch (Exception ex)
                    {
                        exceptionInCurrentGroup = ex;
                    }
                    finally
                    {
                        if (readGroupCompletedHandler != null)
                        {
                            readGroupCompletedHandler(this, new AsyncCompletedEventArgs(exceptionInCurrentGroup, false, groupInfos.Count));
                        }
                    }
                    groupInfos[i] = info;
                }
                else
                {
                    if (readGroupCompletedHandler != null)
                    {
                        // Skipped groups still report, always with a null error, so a listener
                        // that counts completions sees one per register group.
                        readGroupCompletedHandler(this, new AsyncCompletedEventArgs(exceptionInCurrentGroup, false, groupInfos.Count));
                    }
                    continue;
                }
            }
        }

        /// <summary>
        /// 从设备中读取历史数据
        /// </summary>
        /// <param name="historicDataGroup">历史数据组</param>
        /// <param name="groupBasicInfo">历史数据组基本信息</param>
        /// <param name="groupIndex">配置文件中历史数据组下标</param>
        /// <param name="dataIndex">历史数据组中的历史数据的起始序号</param>
        /// <param name="dataLen">历史数据组中的历史数据的个数</param>
        /// <returns></returns>
        public override IList<RecordData> ReadFromDevice(HistoricDataGroup historicDataGroup, IntervalRecordGroupInfo groupBasicInfo, int groupIndex, int dataIndex, int dataLen)
        {
            string funcType = historicDataGroup.FunctionType.Replace("HistoricData.", string.Empty);
            // The register groups are rebuilt on every call, so groupIndex refers to the builder's
            // order for this function type.
            List<ConfigurableRecordsGroupInfo> regGroups = _regBuilder.BuildConfigurableRecordGroupRegs(funcType);

            // Only write-index groups are read here. Any other group type, or a groupIndex past
            // the end, yields an empty list.
            if (groupIndex < regGroups.Count && regGroups[groupIndex] is WriteIndexConfigurableRecordsGroupInfo)
            {
                WriteIndexConfigurableRecordsGroupInfo regGroup = (WriteIndexConfigurableRecordsGroupInfo)regGroups[groupIndex];
                return ReadConfigurableRecord(historicDataGroup, groupBasicInfo, regGroup, dataIndex, dataLen);
            }
            else
            {
                return new List<RecordData>();
            }
        }

        /// <summary>
        /// 从设备读取历史数据
        /// </summary>
        /// <param name="historicDataGroup">历史数据组</param>
        /// <param name="groupBasicInfo">历史数据组基本信息</param>
        /// <param name="groupIndex">配置文件中历史数据组下标</param>
        /// <param name="recordStartIndex">历史数据序号区间起始值</param>
        /// <param name="recordEndIndex">历史数据序号区间结束值</param>
        /// <param name="segmentIndex">分页显示的页号</param>
        /// <param name="recordDatas">读取到的历史数据集合</param>
        /// <returns>是否成功读取全部历史数据</returns>
        public override bool ReadFromDevice(HistoricDataGroup historicDataGroup, IntervalRecordGroupInfo groupBasicInfo, int groupIndex, int recordStartIndex, int recordEndIndex, int segmentIndex, IList<RecordData> recordDatas)
        {
            string funcType = historicDataGroup.FunctionType.Replace("HistoricData.", string.Empty);
            // Only file-type groups are read here; any other type or an out-of-range index returns
            // false.
            List<ConfigurableRecordsGroupInfo> regGroups = _regBuilder.BuildConfigurableRecordGroupRegs(funcType);

            if (groupIndex < regGroups.Count && regGroups[groupIndex] is FileConfigurableRecordsGroupInfo)
            {
                FileConfigurableRecordsGroupInfo regGroup = (FileConfigurableRecordsGroupInfo)regGroups[groupIndex];
                List<ModbusFileReg> fileRegs = new List<ModbusFileReg>();
                // Record numbers are cumulative counts, while the device file is a ring of
                // RecordMaxCount slots, so (n - 1) % max + 1 maps them into 1..max. For example,
                // with max 100, start 250 maps to 50 and end 260 maps to 60. A RecordMaxCount of
                // zero throws DivideByZeroException.
                bool canRead = _regBuilder.BuildRecordFileRegs(regGroup, groupBasicInfo, (recordStartIndex - 1) % groupBasicInfo.RecordMaxCount + 1, (recordEndIndex - 1) % groupBasicInfo.RecordMaxCount + 1, segmentIndex, fileRegs);
                for (int i = 0; i < fileRegs.Count; ++i)
                {
                    Thread.Sleep(AppConfig.CommSettings.ModbusFrameInterval);
                    _commService.RegCommService.ReadRegisters(fileRegs[i]);
                    // Each file register is parsed straight after its own frame, appending to
                    // recordDatas in read order.
                    _regParser.ParseConfigurableRecordFileReg(regGroup, groupBasicInfo, fileRegs[i], recordDatas);
                }
                return canRead;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 将解析出的数据项集合转换为机遇时间的记录数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private RecordData ConverToRecordData(IList<ParameterConfig> data)
        {
            // Only the first readable DATETIME, DATETIMENOMS or DATETIMENOMIN struct becomes Time
            // and is left out of Properties. A struct carrying the invalid-data text marks the
            // record invalid but is still stored as a property, and a later date struct can still
            // supply Time. Items with the same Name overwrite each other.
            RecordData recordData = new RecordData();
            bool timeFound = false;
            for (int i = 0; i < data.Count; ++i)
            {
                ParameterConfig config = data[i];
                if (config is StructConfig)
                {
                    StructConfig structConfig = (StructConfig)config;
                    if ((structConfig.StructType == "DATETIME" || structConfig.StructType == "DATETIMENOMS" || structConfig.StructType == "DATETIMENOMIN") && !timeFound)
                    {
                        if (structConfig.Value == Resources.InvalidData)
                        {
                            recordData.IsInvalid = true;
                        }
                        else
                        {
                            // DateTime.Parse uses the current culture and throws on text it cannot
                            // parse. In the public caller that throw turns into a null result.
                            recordData.Time = DateTime.Parse(structConfig.Value);
                            timeFound = true;
                            continue;
                        }
                    }
                }
                if (config is NumericalConfig)
                {
                    NumericalConfig numConfig = (NumericalConfig)config;
                    // Numerical values are stored as value text followed by unit text; for
                    // example, 12.5 and V become 12.5V.
                    recordData.Properties[config.Name] = numConfig.Value + numConfig.Unit;
                }
                else
                {
                    recordData.Properties[config.Name] = config.Value;
                }
            }
            return recordData;
        }

        /// <summary>
        /// 读取历史数据组的基本信息
        /// </summary>
        /// <param name="historicDataGroup">历史数据组</param>
        /// <param name="groupReg">历史数据组中的记录的可配置的寄存器组</param>
        /// <param name="info">输出的历史数据组的基本信息</param>
        /// <param name="regAccessor">访问器，用于读取协议中的可配置参数的值</param>
        private void ReadRecordBasicInfo(HistoricDataGroup historicDataGroup, ConfigurableRecordsGroupInfo groupReg, IntervalRecordGroupInfo info, IRegisterAccessor regAccessor)
        {
            // First marks whether the group needs its index written before reading. Then it reads
            // the total-count and variable-id registers in merged frames. Frequency, maximum count
            // and interval are computed as expressions evaluated through regAccessor. Next it
            // collects the numerical configs and data formats for every variable id, and last it
            // works out the record window and its start and end times.
            IDeviceSupportPackageBusiness b = BusinessInstanceCreator.Instance<IDeviceSupportPackageBusiness>();

            info.MustWriteIndexBeforeRead = groupReg is WriteIndexConfigurableRecordsGroupInfo;
            if (info.MustWriteIndexBeforeRead)
            {
                info.RecordCountInBuffer = ((WriteIndexConfigurableRecordsGroupInfo)groupReg).RecordCountInBuffer;
            }

            ReadConfigurableRecordBasicInfoRegs(groupReg);
            info.Frequency = groupReg.FrequencyExp == null ? -1 : Convert.ToDouble(
                b.ComputeExpression(regAccessor.PackageId, groupReg.FrequencyExp, true, regAccessor));
            info.RecordAccumulateCount = _regParser.ParseModbusRegister<uint>(groupReg.TotalCountPointerReg);
            info.RecordMaxCount = Convert.ToInt32(
                b.ComputeExpression(regAccessor.PackageId, groupReg.RecordsMaxCountExp, true, regAccessor));
            info.IntervalTime = Convert.ToUInt32(
                b.ComputeExpression(regAccessor.PackageId, groupReg.IntervalExp, true, regAccessor));
            info.IntervalTimeUnit = groupReg.IntervalUnit;
            int variableCount = Convert.ToInt32(
                b.ComputeExpression(regAccessor.PackageId, groupReg.RecordVariableCountExp, true, regAccessor));
            // VariableIdRegs must hold at least variableCount registers, or the indexer throws.
            // One variable id may add several configs, so Variables can end up longer than
            // variableCount.
            for (int i = 0; i < variableCount; ++i)
            {
                int variableId = _regParser.ParseModbusRegister<int>(groupReg.VariableIdRegs[i]);
                List<Tuple<NumericalConfig, DataFormat>> datas = _regParser.QueryRecordNumericalConfig(historicDataGroup, variableId);
                foreach (var data in datas)
                {
                    info.Variables.Add(data.Item1);
                    info.VariableDataFormats.Add(data.Item2);
                }
            }
            // With no records, or a zero maximum, the indexes and times are left at their
            // defaults. This also avoids the modulo by RecordMaxCount below.
            if (info.RecordAccumulateCount == 0 || info.RecordMaxCount == 0)
            {
                return;
            }
            // The window always ends at the latest record. For example, 40 records with max 100
            // give 1..40, while 250 records with max 100 give 151..250 because older records have
            // been overwritten.
            if (info.RecordAccumulateCount <= info.RecordMaxCount)
            {
                info.StartIndex = 1;
                info.EndIndex = (int)info.RecordAccumulateCount;
            }
            else
            {
                info.StartIndex = (int)(info.RecordAccumulateCount - info.RecordMaxCount + 1);
                info.EndIndex = (int)info.RecordAccumulateCount;
            }
            // File groups address ring slots, so cumulative indexes are wrapped: with max 100, 151
            // becomes 51 and 250 becomes 50. Other groups take the cumulative index as is.
            if (groupReg is FileConfigurableRecordsGroupInfo)
            {
                info.StartTime = ReadConfigurableRecordTime(groupReg, variableCount, (info.StartIndex - 1) % info.RecordMaxCount + 1);
                info.EndTime = ReadConfigurableRecordTime(groupReg, variableCount, (info.EndIndex - 1) % info.RecordMaxCount + 1);
            }
            else
            {
                info.StartTime = ReadConfigurableRecordTime(groupReg, variableCount, info.StartIndex);
                info.EndTime = ReadConfigurableRecordTime(groupReg, variableCount, info.EndIndex);
            }
        }

        /// <summary>
        /// Merges the count pointer and variable-id registers into as few contiguous reads as
        /// MergeRegs allows, then FillInRegData copies the words back into the original registers
        /// that callers parse. VariableIdRegs must not be null here, because AddRange throws on
        /// null.
        /// </summary>
        private void ReadConfigurableRecordBasicInfoRegs(ConfigurableRecordsGroupInfo groupInfo)
        {
            List<ModbusReg> regs = new List<ModbusReg>();
            regs.Add(groupInfo.TotalCountPointerReg);
            regs.AddRange(groupInfo.VariableIdRegs);
            List<ModbusReg> mergedRegs = ModbusRegBuilder.MergeRegs(regs);
			for (int i = 0; i < mergedRegs.Count; i++)
			{
                Thread.Sleep(AppConfig.CommSettings.ModbusFrameInterval);
				_commService.RegCommService.ReadRegisters(mergedRegs[i]);
			}
            ModbusRegParser.FillInRegData(mergedRegs, regs);
        }

        /// <summary>
        /// Reads one register and parses it as T. Unlike the other reads here, no frame interval
        /// pause comes before it.
        /// </summary>
        private T ReadModbusRegister<T>(ModbusReg reg)
        {
            _commService.RegCommService.ReadRegisters(reg);
            return _regParser.ParseModbusRegister<T>(reg);
        }

        /// <summary>
        /// 通过可配置协议从设备读取单个历史数据
        /// </summary>
        /// <param name="groupInfo">记录说明及程序中记录存储的模拟内存块的信息</param>
        /// <param name="historicDataGroup">历史数据组</param>
        /// <param name="recordIndex">记录的下标</param>
        /// <returns></returns>
        private IList<RecordData> ReadConfigurableRecord(HistoricDataGroup historicDataGroup, IntervalRecordGroupInfo groupBasicInfo, WriteIndexConfigurableRecordsGroupInfo groupInfo, int recordIndex, int dataLen)
        {
            // The record index is written first so that the device loads that record into its
            // buffer; the following reads fetch that buffer.
            groupInfo.RecordIndex.StoreRegData(recordIndex);
            Thread.Sleep(AppConfig.CommSettings.ModbusFrameInterval);
            _commService.RegCommService.WriteRegisters(groupInfo.RecordIndex);

            // With no variable id registers, the record is one continuous block of
            // WordCountPerRecord words at BufferStartAddr. Otherwise the time and value registers
            // are merged into contiguous reads.
            bool isContinousReg = (groupInfo.VariableIdRegs == null || groupInfo.VariableIdRegs.Count == 0);

            List<ModbusReg> variableRegs;
            if (isContinousReg)
            {
                variableRegs = new List<ModbusReg>();
                ModbusReg reg = new ModbusReg(groupInfo.BufferStartAddr, groupInfo.WordCountPerRecord);
                variableRegs.Add(reg);
            }
            else
            {
                variableRegs = new List<ModbusReg>() { groupInfo.TimeReg };
                variableRegs.AddRange(groupInfo.VariableValueRegs);
                variableRegs = ModbusRegBuilder.MergeRegs(variableRegs);
            }
            // When the merge leaves several reads, only one record is returned, whatever dataLen
            // is.
            if (variableRegs.Count > 1)
            {
                for(int i=0;i<variableRegs.Count ;i++)
			    {
                    Thread.Sleep(AppConfig.CommSettings.ModbusFrameInterval);
                    _commService.RegCommService.ReadRegisters(variableRegs[i]);
			    }
                List<ModbusReg> orgRegs = new List<ModbusReg>() { groupInfo.TimeReg };
                orgRegs.AddRange(groupInfo.VariableValueRegs);
                ModbusRegParser.FillInRegData(variableRegs, orgRegs);

                RecordData recordData = _regParser.ParseConfigurableRecordReg(groupInfo, groupBasicInfo.VariableDataFormats, groupBasicInfo.Variables);
                List<RecordData> recordDatas = new List<RecordData> { recordData };
                return recordDatas;
            }
            else if (variableRegs.Count == 1)
            {
                ModbusReg variableReg =  variableRegs[0];
                // The buffer register is grown to hold dataLen records by appending zero words.
                // For example, 20 words with dataLen 5 grow to 100 words.
                if (groupInfo.RecordCountInBuffer > 1)
                {
                    //这种情况RecordByteOrder==0
                    variableReg.Data.AddRange(new ushort[variableReg.Data.Count * (dataLen - 1)]);
                }
                Thread.Sleep(AppConfig.CommSettings.ModbusFrameInterval);
                // More than 120 words are read in chunks of at most 118 starting at
                // BufferStartAddr and copied in at the same offset. For example, 300 words are
                // read as 118, 118 and 64.
                if (variableReg.Data.Count > 120)
                {
                    int j = variableReg.Data.Count;
                    int k = 0;
                    while (j > 0)
                    {
                        int temp = j < 118 ? j : 118;
                        ModbusReg reg = new ModbusReg((ushort)(groupInfo.BufferStartAddr + k), (ushort)temp);
                        _commService.RegCommService.ReadRegisters(reg);
                        for (int m = 0; m < reg.Data.Count; m++)
                        {
                            variableReg.Data[k + m] = reg.Data[m];
                        }
                        j -= temp;
                        k += temp;
                    }
                }
                else
                {
                   _commService.RegCommService.ReadRegisters(variableReg); 
                }
                List<RecordData> recordDatas = new List<RecordData>();
                if (!isContinousReg)
                {
                    List<ModbusReg> orgRegs = new List<ModbusReg>() { groupInfo.TimeReg };
                    orgRegs.AddRange(groupInfo.VariableValueRegs);
                    // Each record's words are copied to the front of the buffer, then
                    // FillInRegData spreads them into the time and value registers for parsing.
                    // Each source slice starts at or after RecordWordCount, so the front copy
                    // never overwrites a record still waiting to be read.
                    for (int timeIndex = 0; timeIndex < dataLen; timeIndex++)
                    {
                        if (timeIndex > 0)
                        {
                            // The words of one record are the buffer length divided by
                            // dataLen, the number of records the buffer was grown to hold.
                            int RecordWordCount = variableReg.Data.Count / dataLen;
                            for (int i = 0; i < RecordWordCount; i++)
                            {
                                variableReg.Data[i] = variableReg.Data[timeIndex * RecordWordCount + i];
                            }
                        }
                        ModbusRegParser.FillInRegData(new List<ModbusReg>() { variableReg }, orgRegs);
                        recordDatas.Add(_regParser.ParseConfigurableRecordReg(groupInfo, groupBasicInfo.VariableDataFormats, groupBasicInfo.Variables));
                    }                   
                }
                else
                {
                    // For a continuous block, the parser gets the whole buffer and appends the
                    // records itself.
                    _regParser.ParseRecordRegs(historicDataGroup, variableReg, recordDatas);
                }
                return recordDatas;
            }
            else
            {
                return new List<RecordData>();
            }
        }

        /// <summary>
        /// 通过可配置协议从设备读取历史数据的记录日期
        /// </summary>
        /// <param name="groupInfo">记录说明及程序中记录存储的模拟内存块的信息</param>
        /// <param name="variableCount">记录中变量的个数</param>
        /// <param name="recordIndex">记录的下标</param>
        /// <returns></returns>
        private DateTime ReadConfigurableRecordTime(ConfigurableRecordsGroupInfo groupInfo, int variableCount, int recordIndex)
        {
            // Locates one record's time in one of three ways: a Modbus file read for file groups,
            // writing the index and reading TimeReg for write-index groups, or a direct address
            // offset otherwise. All three leave the words in groupInfo.TimeReg, which is then
            // parsed as DATETIME.
            if (groupInfo is FileConfigurableRecordsGroupInfo)
            {
                FileConfigurableRecordsGroupInfo fileGroupInfo = (FileConfigurableRecordsGroupInfo)groupInfo;

                // With alignment 0, a record holds only the configured variables; otherwise it
                // reserves every slot up to VariablesMaxCount. For example, a 4-word time plus
                // three 2-word values gives 10 words per record.
                int actualVariableCount = groupInfo.RecordStructuralAlignment == 0 ? variableCount : groupInfo.VariablesMaxCount;
                int totalRegCount = fileGroupInfo.TimeReg.Data.Count;
                for (int i = 0; i < actualVariableCount; ++i)
                {
                    totalRegCount += fileGroupInfo.VariableValueRegs[i].Data.Count;
                }

                ModbusFileReg fileReg = new ModbusFileReg();
                fileReg.FileNum = fileGroupInfo.FileNum;
                // File record numbers are zero-based, so record index 1 reads record 0.
                fileReg.StartAddress = (ushort)(recordIndex - 1);
                fileReg.RegCountPerRecord = totalRegCount;
                fileReg.Data.AddRange(new ushort[totalRegCount]);
                Thread.Sleep(AppConfig.CommSettings.ModbusFrameInterval);
                _commService.RegCommService.ReadRegisters(fileReg);

                ushort[] msgPseudoList = fileReg.Data.ToArray();
                // The time sits at the start of the record if its address comes before the first
                // value, otherwise at the end. For example, with 10 words and a 4-word time, the
                // time is words 6..9.
                bool isTimeRegFirst = fileGroupInfo.TimeReg.StartAddress < fileGroupInfo.VariableValueRegs[0].StartAddress;
                if (isTimeRegFirst)
                {
                    fileGroupInfo.TimeReg.StoreWords(msgPseudoList, 0, fileGroupInfo.TimeReg.Data.Count);
                }
                else
                {
                    fileGroupInfo.TimeReg.StoreWords(msgPseudoList, totalRegCount - fileGroupInfo.TimeReg.Data.Count, groupInfo.TimeReg.Data.Count);
                }

                if (groupInfo.RecordByteOrder == 1)
                {
                    // RecordByteOrder 1 swaps the two bytes of the last time word only; for
                    // example, 0x1234 becomes 0x3412.
                    fileGroupInfo.TimeReg.Data[fileGroupInfo.TimeReg.Data.Count - 1] = (ushort)((fileGroupInfo.TimeReg.Data[fileGroupInfo.TimeReg.Data.Count - 1] % 256) * 256 + fileGroupInfo.TimeReg.Data[fileGroupInfo.TimeReg.Data.Count - 1] / 256);
                }
            }
            else if (groupInfo is WriteIndexConfigurableRecordsGroupInfo)
            {
                WriteIndexConfigurableRecordsGroupInfo writeIndexGroupInfo = (WriteIndexConfigurableRecordsGroupInfo)groupInfo;
                writeIndexGroupInfo.RecordIndex.StoreRegData(recordIndex);
                Thread.Sleep(AppConfig.CommSettings.ModbusFrameInterval);
                _commService.RegCommService.WriteRegisters(writeIndexGroupInfo.RecordIndex);
                Thread.Sleep(AppConfig.CommSettings.ModbusFrameInterval);
                _commService.RegCommService.ReadRegisters(groupInfo.TimeReg);
            }
            else
            {
                ModbusReg  timeReg = new ModbusReg();
                // Record n's time lies at TimeReg.StartAddress + (n - 1) * WordCountPerRecord. For
                // example, start 1000 with 20 words per record puts record 3 at 1040. Copying
                // TimeReg.Data only sizes the read to the same word count.
                timeReg.StartAddress = (ushort)(groupInfo.TimeReg.StartAddress + (recordIndex - 1) * groupInfo.WordCountPerRecord);
                timeReg.Data.AddRange(groupInfo.TimeReg.Data);
                Thread.Sleep(AppConfig.CommSettings.ModbusFrameInterval);
                _commService.RegCommService.ReadRegisters(timeReg);
                groupInfo.TimeReg.StoreWords(timeReg.Data.ToArray(), 0, timeReg.Data.Count);
            }
            // The words are always decoded as DATETIME, whatever the group's own time format is.
            // DateTime.Parse then uses the current culture and throws on text that is not a date.
            StructConfig timeFromRecord = new StructConfig(new Uri(string.Empty));
            timeFromRecord.StructType = "DATETIME";
            _regParser.ParseRegData(groupInfo.TimeReg, timeFromRecord);
            return DateTime.Parse(timeFromRecord.Value);
        }

        /// <summary>
        /// Used for groups without variable ids. Only the count pointer is read, so Variables and
        /// VariableDataFormats stay empty, and start and end times come from decoding the whole
        /// record buffer through ReadRecordTime.
        /// </summary>
        private void ReadRecordBasicInfo(HistoricDataGroup historicDataGroup, WriteIndexConfigurableRecordsGroupInfo groupReg, IntervalRecordGroupInfo info, IRegisterAccessor regAccessor)
        {
            IDeviceSupportPackageBusiness b = BusinessInstanceCreator.Instance<IDeviceSupportPackageBusiness>();

            info.MustWriteIndexBeforeRead = true;
            info.RecordCountInBuffer = groupReg.RecordCountInBuffer;

            List<ModbusReg> regs = new List<ModbusReg>();
            regs.Add(groupReg.TotalCountPointerReg);
            List<ModbusReg> mergedRegs = ModbusRegBuilder.MergeRegs(regs);
            for (int i = 0; i < mergedRegs.Count; i++)
            {
                Thread.Sleep(AppConfig.CommSettings.ModbusFrameInterval);
                _commService.RegCommService.ReadRegisters(mergedRegs[i]);
            }
            ModbusRegParser.FillInRegData(mergedRegs, regs);

            info.Frequency = groupReg.FrequencyExp == null ? -1 : Convert.ToDouble(
                b.ComputeExpression(regAccessor.PackageId, groupReg.FrequencyExp, true, regAccessor));
            info.RecordAccumulateCount = _regParser.ParseModbusRegister<uint>(groupReg.TotalCountPointerReg);
            info.RecordMaxCount = Convert.ToInt32(
                b.ComputeExpression(regAccessor.PackageId, groupReg.RecordsMaxCountExp, true, regAccessor));
            info.IntervalTime = Convert.ToUInt32(
                b.ComputeExpression(regAccessor.PackageId, groupReg.IntervalExp, true, regAccessor));
            info.IntervalTimeUnit = groupReg.IntervalUnit;
            if (info.RecordAccumulateCount == 0 || info.RecordMaxCount == 0)
            {
                return;
            }
            if (info.RecordAccumulateCount <= info.RecordMaxCount)
            {
                info.StartIndex = 1;
                info.EndIndex = (int)info.RecordAccumulateCount;
            }
            else
            {
                info.StartIndex = (int)(info.RecordAccumulateCount - info.RecordMaxCount + 1);
                info.EndIndex = (int)info.RecordAccumulateCount;
            }
            info.StartTime = ReadRecordTime(historicDataGroup, groupReg, info.StartIndex);
            info.EndTime = ReadRecordTime(historicDataGroup, groupReg, info.EndIndex);
        }

        /// <summary>
        /// Writes the record index, then reads the WordCountPerRecord-word buffer (in chunks of at
        /// most 118 once it exceeds 120) and returns the time of the first record the parser
        /// produces. If the parser produces none, First throws InvalidOperationException.
        /// </summary>
        private DateTime ReadRecordTime(HistoricDataGroup historicDataGroup, WriteIndexConfigurableRecordsGroupInfo groupInfo, int recordIndex)
        {
            groupInfo.RecordIndex.StoreRegData(recordIndex);
            Thread.Sleep(AppConfig.CommSettings.ModbusFrameInterval);
            _commService.RegCommService.WriteRegisters(groupInfo.RecordIndex);
            ModbusReg variableReg = new ModbusReg(groupInfo.BufferStartAddr, groupInfo.WordCountPerRecord);
            Thread.Sleep(AppConfig.CommSettings.ModbusFrameInterval);
            if (groupInfo.WordCountPerRecord > 120)
            {
                int j = groupInfo.WordCountPerRecord;
                int k = 0;
                while (j > 0)
                {
                    int temp = j < 118 ? j : 118;
                    ModbusReg reg = new ModbusReg((ushort)(groupInfo.BufferStartAddr + k), (ushort)temp);
                    _commService.RegCommService.ReadRegisters(reg);
                    for (int m = 0; m < reg.Data.Count; m++)
                    {
                        variableReg.Data[k + m] = reg.Data[m];
                    }
                    j -= temp;
                    k += temp;
                }
            }
            else
            {
                _commService.RegCommService.ReadRegisters(variableReg);
            }
            List<RecordData> recordDatas = new List<RecordData>();
            _regParser.ParseRecordRegs(historicDataGroup, variableReg, recordDatas);
            return recordDatas.First().Time;
        }

    }
}
