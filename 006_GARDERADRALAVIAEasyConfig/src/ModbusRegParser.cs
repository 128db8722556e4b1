/*
 * Decodes raw Modbus register words into the display values of parameter, digital-output and
 * record objects. Each public entry point gathers the relevant URIs and asks the support-package
 * business service for the register definitions under the stored package id. FillInRegData then
 * copies the words already read from the device into those definitions by address. ParseRegData
 * routes each definition to a type-specific decoder, which writes the result to the object's Value
 * and related properties. Record parsing slices a file register into fixed-size records, loads the
 * shared time and variable registers for each slice in turn and builds one RecordData per slice.
 * Register objects are changed in place, so the register words must be filled before any decoder
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Modbus寄存器解析器
    /// </summary>
    public class ModbusRegParser
    {
        /// <summary>
        /// Support-package id that every business-service query in this class is scoped to; it is
        /// set once in the constructor.
        /// </summary>
        private string _packageId;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="supportPackageId">支持包id</param>
        public ModbusRegParser(string supportPackageId)
        {
            this._packageId = supportPackageId;
        }

        /// <summary>
        /// 解析配置组寄存器
        /// </summary>
        /// <param name="regs"></param>
        /// <param name="groupConfigs"></param>
        public void ParseConfigGroupRegs(IList<ModbusReg> regs, IList<ParameterConfig> groupConfigs)
        {
            // Receives every readable URI under the group; FindAllConfigUri appends to this list
            // rather than returning a new one.
            List<Uri> uris = new List<Uri>();
            // Only ReadOnly and ReadWrite configs are collected, so configs with any other
            // authority get no register definition and keep their current value.
            ParameterConfig.FindAllConfigUri(groupConfigs, new List<AccessAuthority>() { AccessAuthority.ReadOnly, 
                AccessAuthority.ReadWrite }, uris, true);

            // The dictionary maps each URI to its register definition. At this point the
            // definitions carry addresses but not the device words.
            Dictionary<Uri, ModbusReg> regDict = this.QueryRegDictByUri(uris);
            // This must run before the configs are decoded, because the decoders read regDict's
            // registers, which are still empty until they are copied here from the registers read
            // from the device.
            FillInRegData(regs, regDict.Values);

            // Each top-level config is decoded recursively, so configs nested in plain groups are
            // reached through FillInConfigData.
            foreach (ParameterConfig config in groupConfigs)
            {
                this.FillInConfigData(config, regDict);
            }
        }

        #region 数字量
        /// <summary>
        /// 解析DO状态
        /// </summary>
        /// <param name="regs"></param>
        /// <param name="groupDos"></param>
        public void ParseDoStateGroupRegs(IList<ModbusReg> regs, IList<DigitalOutput> groupDos)
        {
            // One URI per digital output; duplicates collapse into one dictionary entry after the
            // query.
            List<Uri> uris = new List<Uri>();
            foreach (DigitalOutput dataDo in groupDos)
            {
                uris.Add(dataDo.Uri);
            }

            // Same fill-then-decode order as ParseConfigGroupRegs: definitions first, device words
            // copied in next, bits extracted last.
            Dictionary<Uri, ModbusReg> regDict = this.QueryRegDictByUri(uris);
            FillInRegData(regs, regDict.Values);

            foreach (DigitalOutput dataDo in groupDos)
            {
                // Outputs whose URI has no register in the package are skipped and keep their
                // previous IsActive state.
                if (regDict.ContainsKey(dataDo.Uri))
                {
                    this.ParseRegData(regDict[dataDo.Uri], dataDo);
                }
            }
        }
        #endregion

        #region 解析寄存器为对应类型值
        /// <summary>
        /// 扩展字段（多逻辑量时间模式,变比时间）
        /// 解析寄存器为对应类型值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="reg"></param>
        /// <returns></returns>
        public T ParseModbusRegister<T>(ModbusReg reg)
        {
            // Convert.ChangeType throws when the decoded value cannot be converted to T, for
            // example a non-numeric string to int.
            object obj = reg.ParseRegData();
            return (T)Convert.ChangeType(obj, typeof(T));
        }
        #endregion

        #region 记录相关参数

        /// <summary>
        /// 解析记录寄存器
        /// </summary>
        /// <param name="historicDataGroup">历史数据组</param>
        /// <param name="modbusReg">Modbus寄存器</param>
        /// <param name="recordDatas">记录数据集合</param>
        public void ParseRecordRegs(HistoricDataGroup historicDataGroup, ModbusReg modbusReg, IList<RecordData> recordDatas)
        {
            // The business service expects the function type without the "HistoricData." prefix;
            // for example, "HistoricData.X" becomes "X".
            string functionType = historicDataGroup.FunctionType.Replace("HistoricData.", string.Empty);
            IDeviceSupportPackageBusiness business = BusinessInstanceCreator.Instance<IDeviceSupportPackageBusiness>();
            // Decoding is delegated entirely to the business service, which appends its results to
            // recordDatas.
            business.ParseRecordsRegData(this._packageId, functionType, modbusReg, historicDataGroup.DataPropertyName, recordDatas);
        }

        /// <summary>
        /// 查询记录数值配置
        /// </summary>
        /// <param name="historicDataGroup">历史数据组</param>
        /// <param name="variableId">变量Id</param>
        /// <returns>返回数据</returns>
        public List<Tuple<NumericalConfig, DataFormat>> QueryRecordNumericalConfig(HistoricDataGroup historicDataGroup, int variableId)
        {
            // Strips the prefix in the same way as ParseRecordRegs, so both calls use the same
            // function-type key.
            string functionType = historicDataGroup.FunctionType.Replace("HistoricData.", string.Empty);
            IDeviceSupportPackageBusiness business = BusinessInstanceCreator.Instance<IDeviceSupportPackageBusiness>();
            return business.QueryRecordConfigById(this._packageId, functionType, variableId);
        }
        
        /// <summary>
        /// 解析变寄存器记录参数
        /// </summary>
        /// <param name="groupInfo">变寄存器记录组信息</param>
        /// <param name="regDataFormats">寄存器数据格式</param>
        /// <param name="configs">配置集合</param>
        /// <returns>返回记录数据</returns>
        public RecordData ParseConfigurableRecordReg(ConfigurableRecordsGroupInfo groupInfo, IList<DataFormat> regDataFormats, IList<ParameterConfig> configs)
        {
            StructConfig timeConfig = new StructConfig(new Uri(string.Empty))
            {
                StructType = "DATETIME"
            };
            
            // Reuses the StructConfig branch of ParseRegData with the DATETIME layout, so the time
            // register is decoded like any DATETIME parameter into a formatted string.
            this.ParseRegData(groupInfo.TimeReg, timeConfig);
            RecordData record = new RecordData();
            // ParseDateTimeReg returns the InvalidData resource string when the words do not form
            // a valid date. Such a record is flagged rather than dropped, and its variables are
            // still decoded below.
            if (timeConfig.Value == Properties.Resources.InvalidData)
            {
                record.IsInvalid = true;
            }
            else
            {
                // DateTime.Parse reads the string formatted by ParseDateTimeReg, so that resource
                // format must be parseable under the current culture.
                record.Time = DateTime.Parse(timeConfig.Value);
            }
            // Variable values are decoded whether or not the time is valid.
            this.ParseConfigurableRecord(record, groupInfo.VariableValueRegs, regDataFormats, configs);
            return record;
        }

        /// <summary>
        /// Fills recordData.Properties with one entry per enabled config, keyed by config name.
        /// </summary>
        private void ParseConfigurableRecord(RecordData recordData, 
            IList<ModbusReg> modbusRegs, IList<DataFormat> regDataFormats, IList<ParameterConfig> configs)
        {
            // The loop bound is regDataFormats.Count, so modbusRegs and configs must have at least
            // that many entries.
            for (int i = 0; i < regDataFormats.Count; i++)
            {
                // The three lists are aligned by index. Disabled configs are skipped and add no
                // property to the record.
                if (configs[i].State != ConfigableState.Disable)
                {
                    // The format is set on the shared register before decoding, because
                    // ParseRegData interprets the words according to reg.Format.
                    modbusRegs[i].Format = regDataFormats[i];
                    try
                    {
                        this.ParseRegData(modbusRegs[i], configs[i]);
                        if (configs[i] is NumericalConfig)
                        {
                            NumericalConfig numericConfig = (NumericalConfig)configs[i];
                            // Numeric values are stored with their unit appended, for example
                            // Value "12.5" and Unit "V" give "12.5V".
                            recordData.Properties[configs[i].Name] = numericConfig.Value + numericConfig.Unit;
                        }
                        else
                        {
                            recordData.Properties[configs[i].Name] = configs[i].Value;
                        }
                    }
                    catch
                    {
                        // Any decode failure leaves an empty string for that name, so one bad
                        // variable does not abort the whole record.
                        recordData.Properties[configs[i].Name] = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a record with no time or invalid flag set, containing only the decoded variable
        /// values.
        /// </summary>
        private RecordData BuildInvalidRecord(ConfigurableRecordsGroupInfo groupInfo, 
            IList<DataFormat> regDataFormats, IList<ParameterConfig> configs)
        {
            RecordData record = new RecordData();
            this.ParseConfigurableRecord(record, groupInfo.VariableValueRegs, regDataFormats, configs);
            return record;
        }

        /// <summary>
        /// 解析变寄存器记录文件寄存器
        /// </summary>
        /// <param name="groupInfo">变信息寄存器记录组信息</param>
        /// <param name="groupBasicInfo">记录组基础信息</param>
        /// <param name="fileReg">文件寄存器</param>
        /// <param name="recordDatas">历史数据集合</param>
        public void ParseConfigurableRecordFileReg(ConfigurableRecordsGroupInfo groupInfo, IntervalRecordGroupInfo groupBasicInfo, ModbusFileReg fileReg, IList<RecordData> recordDatas)
        {
            // The time block sits either at the start or at the end of each record; comparing its
            // address with the first variable's address decides which.
            bool isTimeBeforeRecord = groupInfo.TimeReg.StartAddress < groupInfo.VariableValueRegs[0].StartAddress;
            // Integer division drops any trailing partial record. For example, 25 words with 10
            // words per record yields 2 records, and the last 5 words are ignored.
            for (int i = 0; i < fileReg.Data.Count / fileReg.RegCountPerRecord; i++)
            {
                ushort[] buffer = new ushort[fileReg.RegCountPerRecord];
                // Each iteration copies one record's words into a fresh buffer, so the register
                // offsets below are relative to the start of that record.
                fileReg.Data.CopyTo(i * fileReg.RegCountPerRecord, buffer, 0, buffer.Length);
                if (isTimeBeforeRecord)
                {
                    groupInfo.TimeReg.StoreWords(buffer, 0, groupInfo.TimeReg.Data.Count);
                }
                else
                {
                    // When time follows the variables, it occupies the last TimeReg.Data.Count
                    // words of the record. For example, with 10 words per record and 4 time words,
                    // the time starts at word 6.
                    groupInfo.TimeReg.StoreWords(buffer, fileReg.RegCountPerRecord - groupInfo.TimeReg.Data.Count, groupInfo.TimeReg.Data.Count);
                }

                // In this mode the last time word has its two bytes swapped, for example 0x1234
                // becomes 0x3412 (52*256 + 18 = 13330).
                if(groupInfo.RecordByteOrder == 1)//大端
                {
                    groupInfo.TimeReg.Data[groupInfo.TimeReg.Data.Count - 1] = (ushort)(groupInfo.TimeReg.Data[groupInfo.TimeReg.Data.Count - 1] % 256 * 256 + groupInfo.TimeReg.Data[groupInfo.TimeReg.Data.Count - 1] / 256);
                }
            
                // The loop runs over the variable count, so VariableValueRegs needs at least that
                // many registers.
                for (int j = 0; j < groupBasicInfo.Variables.Count; j++)
                {
                    // Each variable register's StartAddress is used as a word offset inside the
                    // per-record buffer, not as a device address.
                    groupInfo.VariableValueRegs[j].StoreWords(buffer, (int)groupInfo.VariableValueRegs[j].StartAddress, groupInfo.VariableValueRegs[j].Data.Count);
                    if (groupInfo.RecordByteOrder == 1)//大端
                    {
                      // In this mode the register is rewritten from its own DataBytes with the
                      // flag set to true.
                      groupInfo.VariableValueRegs[j].StoreBytes(groupInfo.VariableValueRegs[j].DataBytes, 0, groupInfo.VariableValueRegs[j].Data.Count*2, true);

                    }                    
                }

                // The same time and variable register objects are overwritten on every iteration.
                // Each record must therefore be fully decoded here before the next slice is
                // loaded.
                RecordData record = this.ParseConfigurableRecordReg(groupInfo, groupBasicInfo.VariableDataFormats, groupBasicInfo.Variables);
                if (record != null)
                {
                    recordDatas.Add(record);
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns the package's register definitions keyed by URI; every lookup in this class goes
        /// through this dictionary.
        /// </summary>
        private Dictionary<Uri, ModbusReg> QueryRegDictByUri(IList<Uri> uris)
        {
            IDeviceSupportPackageBusiness business = BusinessInstanceCreator.Instance<IDeviceSupportPackageBusiness>();
            return business.QueryModbusRegsUnderGroupUri(this._packageId, uris);
        }

        /// <summary>
        /// 填充寄存器数据
        /// </summary>
        /// <param name="regs"></param>
        /// <param name="regsToFill"></param>
        public static void FillInRegData(IList<ModbusReg> regs, IEnumerable<ModbusReg> regsToFill)
        {
            // Linked registers are filled one by one along their NextReg chain, so every register
            // in the chain receives its device words.
            foreach (ModbusReg regToFill in regsToFill)
            {
                FillRegData(regs, regToFill);
                if (regToFill is ModbusLinkedReg)
                {
                    ModbusLinkedReg currentRegTmp;
                    for (currentRegTmp = ((ModbusLinkedReg)regToFill).NextReg; currentRegTmp != null; currentRegTmp = currentRegTmp.NextReg)
                    {
                        FillRegData(regs, currentRegTmp);
                    }
                }
            }
        }

        /// <summary>
        /// Copies device words into regToFill from the first register in regs whose range contains
        /// regToFill's start address.
        /// </summary>
        private static void FillRegData(IList<ModbusReg> regs, ModbusReg regToFill)
        {
            foreach (ModbusReg reg in regs)
            {
                // File registers only match file registers with the same file number, and ordinary
                // registers never match file registers, so address spaces of different kinds are
                // kept apart.
                if (regToFill is ModbusFileReg)
                {
                    ModbusFileReg fileReg = reg as ModbusFileReg;
                    if (fileReg == null || fileReg.FileNum != ((ModbusFileReg)regToFill).FileNum)
                    {
                        continue;
                    }
                }
                else if (reg is ModbusFileReg)
                {
                    continue;
                }

                // Only the start address is checked against the range. For example, with reg at
                // 100 holding 10 words and regToFill at 104 with 3 words, reg.Data[4..6] are
                // copied.
                if (regToFill.StartAddress >= reg.StartAddress && regToFill.StartAddress < reg.StartAddress + reg.Data.Count)
                {
                    for (int i = 0; i < regToFill.Data.Count; i++)
                    {
                        regToFill.Data[i] = reg.Data[(int)(regToFill.StartAddress - reg.StartAddress) + i];
                    }
                    // The first match wins; later registers covering the same address are not
                    // consulted. If nothing matches, regToFill keeps its old words.
                    break;
                }
            }
        }

        /// <summary>
        /// Decodes one config and, for plain groups, recurses into their sub-configs.
        /// </summary>
        private void FillInConfigData(ParameterConfig config, Dictionary<Uri, ModbusReg> regDict)
        {
            GroupConfig groupConfig = config as GroupConfig;
            // Leaf configs, GroupConfig subclasses and value-combination groups are decoded from
            // their own register. An instance of exactly GroupConfig that is not a value
            // combination has no register of its own.
            if (config.GetType() != typeof(GroupConfig) || (groupConfig != null && groupConfig.IsValueCombination))
            {
                if (regDict.ContainsKey(config.Uri))
                {
                    this.ParseRegData(regDict[config.Uri], config);
                }
            }

            // Non-combination groups take their values from their children, so each sub-config is
            // looked up and decoded by its own URI.
            if (groupConfig != null && !groupConfig.IsValueCombination)
            {
                foreach (ParameterConfig subConfig in groupConfig.SubConfigs)
                {
                    this.FillInConfigData(subConfig, regDict);
                }

				//矢量图参数配置类刷新分组Value
				if (groupConfig is VectorConfig)
                {
                   // A vector group's displayed value depends on its children, so it re-raises
                   // Value after they are all decoded.
                   groupConfig.NotifyPropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// 根据功能类型选择相应的解析寄存器方法
        /// </summary>
        public void ParseRegData(ModbusReg reg, DeviceFunction function)
        {
            // The type checks are independent ifs, so an object that is an instance of several of
            // these types runs each matching decoder in this order.
            if (function is NumericalConfig)
            {
                this.RegDataToNumericalConfig(reg, (NumericalConfig)function);
            }

            if (function is EnumerableConfig)
            {
                this.RegDataToEnumerableConfig(reg, (EnumerableConfig)function);
            }

            if (function is StateConfig)
            {
                this.RegDataToStateConfig(reg, (StateConfig)function);
            }

            // After the extended-enumerable decoder the method returns, so none of the checks
            // below it run for that object.
            if (function is ExtendEnumerableConfig)
            {
                this.RegDataToExtendEnumerableConfig(reg, (ExtendEnumerableConfig)function);
                return;
            }
            
            if(function is GroupConfig)
            {
                this.RegDataToSubConfigs(reg, (GroupConfig)function);
            }
            
            if(function is StructConfig)
            {
                this.RegDataToStructCofnig(reg, (StructConfig)function);
            }
            
            if (function is StringConfig)
            {
                this.RegDataToStringConfig(reg, (StringConfig)function);
            }
            
            if (function is NumStringConfig)
            {
                this.RegDataToNumStringConfig(reg, (NumStringConfig)function);
            }
            
            if (function is PolynomialConfig)
            {
                this.RegDataToPolynomialConfig(reg, (PolynomialConfig)function);
            }
			if(function is DigitalOutput)
            {
                RegDataToDigitalOutputState(reg, (DigitalOutput)function);
            }
            if(function is CustomizedCharacterConfig)
            {
                RegDataToCustomizedCharacterConfig(reg, (CustomizedCharacterConfig)function);
            }
            if (function is LogicChartConfig)
            {
                this.RegDatatoLogicChartConfig(reg, (LogicChartConfig)function);
            }
        }

        /// <summary>
        /// ParseRegData decodes the words using the register's format. The numeric value and its
        /// runtime type are then passed to FormatNumericalValue.
        /// </summary>
        private void RegDataToNumericalConfig(ModbusReg reg, NumericalConfig config)
        {
            object data = reg.ParseRegData();
            config.Value = config.FormatNumericalValue(Convert.ToDouble(data), data.GetType());
        }

        /// <summary>
        /// A raw value with no matching candidate leaves Value unchanged.
        /// </summary>
        private void RegDataToEnumerableConfig(ModbusReg reg, EnumerableConfig config)
        {
            long data = Convert.ToInt64(reg.ParseRegData());
            if (config.Candidates.ContainsKey(data))
            {
                config.Value = config.Candidates[data];
            }
        }

        /// <summary>
        /// Builds a bit string with the least significant bit first, stopping after MaxBitIndex.
        /// </summary>
        private void RegDataToStateConfig(ModbusReg reg, StateConfig config)
        {
            StringBuilder sb = new StringBuilder();
            int maxBitIndex = config.MaxBitIndex;
            // Walks from the last register (the low word) to the first. For example,
            // Data=[0x0001,0x8002] with MaxBitIndex 17 gives "0100000000000001" followed by "10".
            for (int i = reg.Data.Count - 1; i >= 0; i--)
            {
                for (int j = 0; j <= 15; j++)
                {
                    if ((reg.Data.Count - 1 - i) * 16 + j <= maxBitIndex)
                    {
                        sb.Append((reg.Data[i] >> j) & 1);
                    }
                }
            }

            config.Value = sb.ToString();
        }
        /// <summary>
        /// An unknown raw value falls back to the candidate for EnableSubConfigKey, if one exists;
        /// otherwise Value is unchanged.
        /// </summary>
        private void RegDataToExtendEnumerableConfig(ModbusReg reg, ExtendEnumerableConfig config)
        {
            long data = Convert.ToInt64(reg.ParseRegData());
            if (config.Candidates.ContainsKey(data))
            {
                config.Value = config.Candidates[data];
            }
            else if (config.Candidates.ContainsKey(config.EnableSubConfigKey))
            {
                config.Value = config.Candidates[config.EnableSubConfigKey];
            }

            // Sub-configs are decoded from the same register only when the group combines values
            // and sub-configs are enabled.
            if (config.IsValueCombination && config.IsSubConfigEnabled)
            {
                this.RegDataToSubConfigs(reg, config);
            }
        }

        /// <summary>
        /// Each sub-config reads its own bit or byte slice of the shared group register.
        /// </summary>
        private void RegDataToSubConfigs(ModbusReg reg, GroupConfig config)
        {
            foreach (ParameterConfig subConfig in config.SubConfigs)
            {
                if (subConfig is BitsConfig)
                {
                    this.RegDataToBitsConfig(reg, (BitsConfig)subConfig);
                }

                if (subConfig is BitsEnumerableConfig)
                {
                    this.RegDataToBitsEnumerableConfig(reg, (BitsEnumerableConfig)subConfig);
                }

                if (subConfig is ByteConfig)
                {
                    this.RegDataToByteConfig(reg, config, (ByteConfig)subConfig);
                }

                if (subConfig is ByteEnumerableConfig)
                {
                    this.RegDataToByteEnumerableConfig(reg, (ByteEnumerableConfig)subConfig);
                }
            }
        }

        /// <summary>
        /// Extracts bits StartIndex..EndIndex, optionally scaled by Multiplicator.
        /// </summary>
        private void RegDataToBitsConfig(ModbusReg reg, BitsConfig config)
        {
            ulong data = this.GetRegBitsRangeData(reg, config.StartIndex, config.EndIndex);
            if (Math.Abs(config.Multiplicator) > double.Epsilon)
            {
                // With a non-zero multiplier, the bits are trimmed and then divided and floored.
                // For example, 250 with Multiplicator 10 gives "25"; with a zero multiplier the
                // raw bits are shown.
                data %= (ulong)(2L << (config.EndIndex - config.StartIndex + 1));
                ulong calData = Convert.ToUInt64(Math.Floor(data / config.Multiplicator));
                config.Value = calData.ToString();
            }
            else
            {
                config.Value = data.ToString();
            }
        }

        private void RegDataToBitsEnumerableConfig(ModbusReg reg, BitsEnumerableConfig config)
        {
            long data = (long)this.GetRegBitsRangeData(reg, config.StartIndex, config.EndIndex);
            if (config.Candidates.ContainsKey(data))
            {
                config.Value = config.Candidates[data];
            }
        }

        /// <summary>
        /// Assembles the bit range into an integer with startIndex as bit 0. For example, bits 4..7
        /// of Data=[0x00F0] give 15.
        /// </summary>
        private ulong GetRegBitsRangeData(ModbusReg reg, int startIndex, int endIndex)
        {
            ulong data = 0;
            for (int i = startIndex; i <= endIndex; i++)
            {
                // Bits past the register width are treated as missing, so the result keeps only
                // the bits that exist.
                if (i >= reg.Data.Count * 16)
                {
                    break;
                }

                data += (ulong)(this.GetRegBitData(reg, i)) << (i - startIndex);
            }

            return data;
        }

        /// <summary>
        /// Bit numbering starts at the last register. For example, bitIndex 20 with two registers
        /// reads bit 4 of Data[0].
        /// </summary>
        private byte GetRegBitData(ModbusReg reg, int bitIndex)
        {
            int dataIndex = reg.Data.Count - 1 - (bitIndex / 16);
            byte bitData = (byte)((reg.Data[dataIndex] >> (bitIndex % 16)) % 2);
            return bitData;
        }

        /// <summary>
        /// Byte index 0 is the low byte of the last register. With a multiplier, a byte is derived
        /// arithmetically from the whole register value instead.
        /// </summary>
        private void RegDataToByteConfig(ModbusReg reg, GroupConfig groupConfig, ByteConfig config)
        {
            //当字节相互之间有倍数关系 且 当前字节的倍数不为0
            if (Math.Abs(config.Multiplicator) > double.Epsilon)
            {
                ulong data = Convert.ToUInt64(reg.ParseRegData());
                // The next-higher byte (Index+1) bounds this byte: the value is first taken modulo
                // that byte's multiplier.
                ByteConfig previousConfig = FindByteConfigByIndex(groupConfig, config.Index + 1);
                if (previousConfig != null)
                {
                    data %= Convert.ToUInt64(Math.Abs(previousConfig.Multiplicator));
                }
                // For example, 1234 with byte 0 (multiplier 1) and byte 1 (multiplier 100) gives
                // 34 for byte 0 and 12 for byte 1.
                data = Convert.ToUInt64(Math.Floor(data / config.Multiplicator)) % 256;
                config.Value = data.ToString();

                return;
            }

            //原始功能
            if (config.Index < reg.Data.Count * 2)
            {
                // Bytes are counted from the end. For example, Data=[0x1234,0x5678] with Index 3
                // reads Data[0], and the odd index takes the high byte, 0x12 = 18.
                ushort regData = reg.Data[reg.Data.Count - 1 - config.Index / 2];
                if (config.Index % 2 == 0)
                {
                    config.Value = (regData % 256).ToString();
                }
                else
                {
                    config.Value = (regData / 256).ToString();
                }
            }
        }

        /// <summary>
        /// Returns the first ByteConfig sub-config with the given index, or null when there is none
        /// or the group is empty.
        /// </summary>
        private ByteConfig FindByteConfigByIndex(GroupConfig groupConfig, int byteIndex)
        {
            if (groupConfig.SubConfigs == null || groupConfig.SubConfigs.Count == 0)
            {
                return null;
            }

            foreach (ParameterConfig item in groupConfig.SubConfigs)
            {
                ByteConfig byteConfig = item as ByteConfig;
                if (byteConfig != null && byteConfig.Index == byteIndex)
                {
                    return byteConfig;
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the same byte selection as RegDataToByteConfig's plain branch; indices beyond the
        /// register leave Value untouched.
        /// </summary>
        private void RegDataToByteEnumerableConfig(ModbusReg reg, ByteEnumerableConfig config)
        {
            if (config.Index < reg.Data.Count * 2)
            {
                ushort regData = reg.Data[reg.Data.Count - 1 - config.Index / 2];
                // Even indices take the low byte and odd indices the high byte of the selected
                // register.
                byte data = (byte)(config.Index % 2 == 0 ? regData % 256 : regData / 256);
                if (config.Candidates.ContainsKey(data))
                {
                    config.Value = config.Candidates[data];
                }
            }
        }

        /// <summary>
        /// Struct types other than the four listed leave Value unchanged.
        /// </summary>
        private void RegDataToStructCofnig(ModbusReg reg, StructConfig config)
        {
            if (config.StructType == "DATETIME")
            {
                config.Value = this.ParseDateTimeReg(reg);
            }
            
            if (config.StructType == "DATETIMENOMS")
            {
                config.Value = this.ParseDateTimeReg(reg);
            }

            if (config.StructType == "DATETIMENOMIN")
            {
                config.Value = this.ParseDateTimeNoMinReg(reg);
            }

            if (config.StructType == "IP")
            {
                config.Value = this.ParseIpReg(reg);
            }
        }

        /// <summary>
        /// Each of the first three registers packs two fields, high byte then low byte: year
        /// offset/month, day/hour and minute/second. The fourth register is the whole millisecond
        /// value.
        /// </summary>
        private string ParseDateTimeReg(ModbusReg reg)
        {
            int[] time = new int[7];
            for (int i = 0; i < reg.Data.Count; i++)
            {
                if (i == 3)
                {
                    // For example, a second register of 0x0F0A gives day 15 and hour 10, and a
                    // fourth register of 250 gives 250 ms.
                    time[i * 2] = reg.Data[i];
                    break;
                }

                time[i * 2] = reg.Data[i] / 256;
                time[i * 2 + 1] = reg.Data[i] % 256;
            }

            try
            {
                // The DateTime constructor throws on out-of-range parts such as month 0; the catch
                // turns that into the InvalidData string.
                DateTime result = new DateTime(2000 + time[0], time[1], time[2], time[3], time[4], time[5], time[6]);
                // A six-register time uses the format without milliseconds; any other length uses
                // the millisecond format.
                if (reg.Data.Count == 6)
                {
                    return result.ToString(Properties.Resources.Format_DateTime);
                }
                else
                {
                    return result.ToString(Properties.Resources.Format_DateTimeWithMs);
                }
            }
            catch
            {
                return Properties.Resources.InvalidData;
            }
        }

        /// <summary>
        /// Same byte layout as ParseDateTimeReg, but with six fields and no millisecond register.
        /// </summary>
        private string ParseDateTimeNoMinReg(ModbusReg reg)
        {
            int[] time = new int[6];
            for (int i = 0; i < reg.Data.Count; i++)
            {
                time[i * 2] = reg.Data[i] / 256;
                time[i * 2 + 1] = reg.Data[i] % 256;
            }

            try
            {
                DateTime result = new DateTime(2000 + time[0], time[1], time[2], time[3], time[4], time[5]);
                return result.ToString(Properties.Resources.Format_DateTimeNoMin);

            }
            catch
            {
                return Properties.Resources.InvalidData;
            }

        }



        /// <summary>
        /// Produces a dotted four-part address, taking the parts differently depending on the
        /// register format.
        /// </summary>
        private string ParseIpReg(ModbusReg reg)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < 4; i++)
            {
                if (i != 0)
                {
                    sb.Append('.');
                }

                if (reg.Format == DataFormat.Uint32)
                {
                    if (i % 2 == 0)
                    {
                        sb.Append(reg.Data[i / 2] / 256);
                    }
                    else
                    {
                        sb.Append(reg.Data[i / 2] % 256);
                    }
                }

                // Uint64 takes the low byte of each of four registers.
                if (reg.Format == DataFormat.Uint64)
                {
                    sb.Append(reg.Data[i] % 256);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// A named non-ASCII encoding decodes all of DataBytes at once, so multi-byte characters
        /// are kept together.
        /// </summary>
        private void RegDataToStringConfig(ModbusReg reg, StringConfig config)
        {
            if (!string.IsNullOrWhiteSpace(config.Encoding) && config.Encoding != "ASCII")
            {
                //字符配置的输出编码不是ASCII编码，不进行逐字节的解析，使用输出编码机制对寄存器数据进行解析以获得多字节编码的字符信息
                Encoding outputEncoding = Encoding.GetEncoding(config.Encoding);
                config.Value = outputEncoding.GetString(reg.DataBytes).Replace("\0", string.Empty);
                return;
            }

            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < reg.Data.Count; i++)
            {
                if (config.CharactersPerReg == 1)
                {
                    // With one character per register, a register whose two bytes both equal the
                    // padding character (padding*257, for example 0x2020 for a space) is skipped.
                    // Otherwise its low byte is used.
                    if (reg.Data[i] != config.PaddingCharacter * 257)
                    {
                        sb.Append((char)(reg.Data[i] % 256));
                    }
                }
                else
                {
                    // With two characters per register, the high byte comes first and each byte
                    // equal to the padding character is dropped on its own.
                    char ch = (char)(reg.Data[i] / 256);
                    if (ch != config.PaddingCharacter)
                    {
                        sb.Append(ch);
                    }

                    ch = (char)(reg.Data[i] % 256);
                    if (ch != config.PaddingCharacter)
                    {
                        sb.Append(ch);
                    }
                }
            }

            // NUL characters are removed on both decoding paths.
            config.Value = sb.ToString().Replace("\0", string.Empty);
        }

        /// <summary>
        /// Renders register bytes as concatenated two-digit hex, for example 0x1234 becomes "1234".
        /// </summary>
        private void RegDataToNumStringConfig(ModbusReg reg, NumStringConfig config)
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < reg.Data.Count; i++)
            {
                // When CharactersPerReg is 2, only the low byte of each register is rendered.
                if (config.CharactersPerReg == 2)
                {
                    byte[] byteData = new byte[] { (byte)(reg.Data[i] % 256) };
                    sb.Append(BitConverter.ToString(byteData));
                }
                else
                {
                    byte[] byteData = new byte[] { (byte)(reg.Data[i] / 256) };
                    sb.Append(BitConverter.ToString(byteData));

                    byteData = new byte[] { (byte)(reg.Data[i] % 256) };
                    sb.Append(BitConverter.ToString(byteData));
                }
            }

            config.Value = sb.ToString();
        }

        /// <summary>
        /// Only linked registers are evaluated; for any other register type Value is left
        /// unchanged.
        /// </summary>
        private void RegDataToPolynomialConfig(ModbusReg reg, PolynomialConfig config)
        {
            if (reg is ModbusLinkedReg)
            {
                //如果多项式参与计算的指标均来自同一个寄存器， 并且配置对象对应的寄存器没有后续寄存器的话，那么所有参与计算的数据就是配置对象配置寄存器里面的数据，不需要后续寄存器数据
                double result = 0.0D;
                ModbusLinkedReg currentReg = (ModbusLinkedReg)reg;
                // A single register with several coefficients is treated as a weighted sum of
                // selected bytes: each Indices entry picks a byte of DataBytes, and out-of-range
                // indices are skipped.
                if (currentReg.NextReg == null && config.Coefficients.Count > 1)
                {
                    byte[] datas = currentReg.DataBytes;
                    for (int i = 0; i < config.Indices.Count; i++)
                    {
                        if (config.Indices[i] < datas.Length)
                        {
                            result += datas[config.Indices[i]] * config.Coefficients[i];
                        }
                    }

                    config.Value = NumericalConfig.FormatNumber(result, reg.GetType(), config.Format);
                    return;
                }

                // Otherwise coefficient i multiplies the value of the i-th register in the chain.
                // For example, [1, 0.5] over registers 10 and 4 gives 12. The sum ends early if
                // the chain runs out.
                for (int i = 0; i < config.Coefficients.Count; i++)
                {
                    if (currentReg == null)
                    {
                        break;
                    }

                    result += Convert.ToDouble(currentReg.ParseRegData()) * config.Coefficients[i];
                    currentReg = currentReg.NextReg;
                }

                config.Value = NumericalConfig.FormatNumber(result, typeof(double), config.Format);
            }
        }

        /// <summary>
        /// 解析数字量
        /// </summary>
        /// <param name="reg"></param>
        /// <param name="digitalOutput"></param>
        private void RegDataToDigitalOutputState(ModbusReg reg, DigitalOutput digitalOutput)
        {
            // BitIndex counts from the last register. For example, BitIndex 18 reads bit 2 of
            // Data[Count-2].
            int regIndex = digitalOutput.BitIndex / 16;
            int bitIndex = digitalOutput.BitIndex % 16;
            if (regIndex < reg.Data.Count)
            {
                digitalOutput.IsActive = ((reg.Data[reg.Data.Count - 1 - regIndex] >> bitIndex) & 1) == 1;
            }
        }
		
        /// <summary>
        /// 解析自定义字符的操作
        /// </summary>
        /// <param name="reg">自定义字符寄存器</param>
        /// <param name="config">自定义字符配置对象</param>
         private void RegDataToCustomizedCharacterConfig(ModbusReg reg,CustomizedCharacterConfig config)
         {
                 // An all-zero buffer means no character is defined; the matrix is then cleared
                 // and the character emptied.
                 byte[] buffer = reg.DataBytes;
                 config.IsValid = !buffer.All(b => b == 0);
                 if(config.IsValid == true)
                 {
                     
                     //自定义字符独立Feature，将自定义字符功能抽离出来了需要调用接口实现
                     ISupportPackageCustomizedCharacter cusromizedChar =  BusinessInstanceCreator.Instance<ISupportPackageCustomizedCharacter>();
                     CustomizedCharacterInfo featureInfo = cusromizedChar.QueryCustomizedCharacterInfo(this._packageId,
                                                                                                       "font",
                                                                                                       config.Index);
                     // The character code occupies the first BytesCount bytes; ByteOrder 1
                     // reverses just those bytes before decoding.
                     if (featureInfo.Encoding.ByteOrder == 1)
                     {
                         Array.Reverse(buffer, 0, featureInfo.Encoding.BytesCount);
                     }
                    Encoding enc = Encoding.GetEncoding(featureInfo.Encoding.Encoding);
                    // NULs are stripped and at most one character is kept.
                    string cHar = enc.GetString(buffer, 0, featureInfo.Encoding.BytesCount).Replace("\0", string.Empty);
                    if (cHar.Length > 1)
                    {
                        cHar = cHar.Substring(0, 1);
                    }

                    config.Character = cHar;

                    // The bytes after the code form the dot matrix; MatrixBytes' length decides
                    // how many are copied.
                    Array.Copy(buffer, featureInfo.Encoding.BytesCount, config.MatrixBytes, 0, config.MatrixBytes.Length);
                 }
                 else
                 {
                     config.Character = string.Empty;
                     Array.Clear(config.MatrixBytes, 0, config.MatrixBytes.Length);
                 }
                config.Value = config.Character;
		         // Raised after all fields are set, so bound views refresh from a consistent
		         // state.
		         config.NotifyPropertyChanged("IsValid");
                 config.NotifyPropertyChanged("Character");
                 config.NotifyPropertyChanged("MatrixBytes");
         }
        /// <summary>
        /// 将逻辑图寄存器数据解析到逻辑图配置参数中
        /// </summary>
        /// <param name="reg"></param>
        /// <param name="config"></param>
         private void RegDatatoLogicChartConfig(ModbusReg reg, LogicChartConfig config)
         {
             // The chart layout (name, CRC, cleared marker) is interpreted by the package's
             // logic-chart info, not here.
             byte[] regBytes = reg.DataBytes;
             ISupportPackageLogicChart logicChart =  BusinessInstanceCreator.Instance<ISupportPackageLogicChart>();
             LogicChartInfo logicChartInfo = logicChart.QueryLogicChartInfo(this._packageId,"logic");
             logicChartInfo.ValidateLogicChartFileCrc(regBytes);
             // Cleared content gives an empty name and cleared chart bytes; otherwise the name and
             // the file bytes are copied from the register.
             config.IsValid = !logicChartInfo.IsLogicChartFileContentCleared(regBytes);
             if (config.IsValid)
             {
                 config.ChartName = logicChartInfo.ObtainName(regBytes);
                 logicChartInfo.UpdateLogicChartFileBytes(config.ChartFileBytes,regBytes,0);
             }
             else
             {
                 config.IsValid = true;
                 config.ChartName = string.Empty;
                 logicChartInfo.ClearLogicChartFileContent(config.ChartFileBytes);
             }
             // Value mirrors the chart name, so the group shows the name as its value.
             config.Value = config.ChartName;
             config.NotifyPropertyChanged("IsValid");
             config.NotifyPropertyChanged("ChartName");
             config.NotifyPropertyChanged("ChartFileBytes");
         }

    }
}
