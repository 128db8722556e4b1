/*
 * Connects the configuration tool to device support packages, with every call keyed by a support
 * package id. Lookups by group or config Uri go to the static PackageDataConverter. Register
 * entities, triggers, commands, expressions, records and scripts go through the IDevSupportService
 * passed to the constructor. When the service returns false or a null result, the code throws a
 * SupportPackageException whose localized message names the command, expression, record type or
 * script. The Uri overloads of ExecuteCommand and ComputeExpression first resolve an id through
 * PackageDataConverter and then call the id overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARDERA.DRALAVIA.EasyConfig.Properties;
using GARDERA.DRALAVIA.SupportPackage.Interface;

namespace GARDERA.DRALAVIA.EasyConfig
{
    internal class DeviceSupportPackageBusiness : IDeviceSupportPackageBusiness
    {
        /// <summary>
        /// Set only in the constructor, and the only state the class keeps; every method that
        /// queries the service uses it without a null check.
        /// </summary>
        private IDevSupportService _devSupportService;

        public DeviceSupportPackageBusiness(IDevSupportService service)
        {
            _devSupportService = service;
        }
        public void LoadDefaultFunction<T>(string supportPackageId,UriHost host, IList<T> functionGroups) where T : class,IDeviceFunctionGroup
        {
            // The target list is cleared first, so afterwards it holds only the groups the
            // converter adds for this package and host, not groups from an earlier load.
            functionGroups.Clear();
            PackageDataConverter.ConvertToFunctionGroup(supportPackageId,  host,functionGroups);
        }

        public string QueryGroupTagByUri(string packageId,  Uri groupUri)
        {
            return PackageDataConverter.GetGroupTag(packageId, groupUri);
        }

        public IList<string> QueryGroupAttachedFunctions(string packageId,  Uri groupUri)
        {
            return PackageDataConverter.GetGroupAttachedFunctions(packageId, groupUri);
        }

        public Dictionary<long, string> QueryDictByConfigUri(string supportPackageId,Uri configUri)
        {
            return PackageDataConverter.GetConfigRelatedDict(supportPackageId, configUri);
        }

        public Dictionary<Uri, ModbusReg> QueryModbusRegsUnderGroupUri(string supportPackageId, IList<Uri> uris)
        {
           return PackageDataConverter.FindConfigRelatedRegisters(supportPackageId, uris);
        }

        public ModbusReg QueryModbusRegByConfigUri(string supportPackageId, Uri configUri)
        {
            return PackageDataConverter.FindRegister(supportPackageId, configUri);
        }

        public ModbusReg QueryModbusRegById(string supportPackageId, string regId)
        {
            // A register id unknown to the service yields null instead of an exception; a found
            // entity is converted into a ModbusReg.
            var reg = _devSupportService.QueryRegEntity(supportPackageId,regId);
            if (reg != null)
            {
                return PackageDataConverter.ConvertToModbusReg(reg);
            }
            return null;
        }

        public void RunRelatedTrigger(string supportPackageId,Uri configUri,IRegisterAccessor regAccessor)
        {
            var resourceX = configUri.Segments.Last();
            _devSupportService.ExecuteTrigger(supportPackageId, resourceX, regAccessor);
        }

        public void ExecuteCommand(string supportPackageId, Uri resUri, IRegisterAccessor regAccessor)
        {
            string commandId = PackageDataConverter.FindCommand(supportPackageId, resUri);
            // A blank or missing command id means no command is bound to the resource, and the
            // call returns quietly instead of throwing.
            if (!string.IsNullOrWhiteSpace(commandId))
            {
                ExecuteCommand(supportPackageId, commandId, regAccessor);
            }
        }

        public void ExecuteCommand(string supportPackageId, string commandId, IRegisterAccessor regAccessor)
        {
            // The service's false result is the only failure signal, so it is turned into an
            // exception that names the command id.
            if (!_devSupportService.ExecuteCommand(supportPackageId, commandId, regAccessor))
            {
                throw new SupportPackageException(string.Format(Resources.Exception_FailedToExecuteCommand, commandId));
            }
        }

        public double ComputeExpression(string supportPackageId, Uri resUri, bool regDataFromDev,
                                        IRegisterAccessor regAccessor)
        {
            var expressionId = PackageDataConverter.FindExpression(supportPackageId, resUri);
            // When no expression is bound to the resource, 0 is returned, the same value an
            // expression that evaluates to zero would give.
            if (!string.IsNullOrWhiteSpace(expressionId))
            {
                return ComputeExpression(supportPackageId, expressionId, regDataFromDev, regAccessor);
            }
            return 0;
        }

        public double ComputeExpression(string supportPackageId, string expressionId, bool regDataFromDev,
                                        IRegisterAccessor regAccessor)
        {
            double result = 0;
            // The result starts at 0 and the service fills it through the ref parameter; it is
            // used only when the call reports success.
            if (!_devSupportService.CalcExpressionValue(expressionId, regAccessor, ref result, regDataFromDev))
            {
                throw new SupportPackageException(string.Format(Resources.Exception_FailedToComputeExpression,
                                                                expressionId));
            }
            return result;
        }

        public bool RecordTypeExist(string supportPackageId, string recordType)
        {
            var info = _devSupportService.GetRecordBasicInfo(supportPackageId, recordType);
            // A record type counts as existing only when the basic-info lookup returns a non-null
            // object.
            return null != info;
        }

        public List<string> SameTypeRecords(string supportPackageId, string recordTypeFormat)
        {
            List<string> list = _devSupportService.GetFiledNames(supportPackageId, "RecordXmlInfo");
            if (list != null)
            {
                // Every '*' is removed from the format, and the remaining text is matched as a
                // substring of each field name. For example, "Event*" becomes "Event" and matches
                // "Event1" and "EventLog". A format of only "*" leaves an empty string, which
                // matches every name. A null field list is passed back as null.
                return list.Where(r => r.Contains(recordTypeFormat.Replace("*", ""))).ToList();
            }
            return null;
        }

        public RecordBasicInfo QueryRecordBasicInfo(string supportPackageId, string recordType)
        {
            return _devSupportService.GetRecordBasicInfo(supportPackageId, recordType);
        }

        public RecordsRegInfo QueryRecordsRegInfo(string supportPackageId, string recordType)
        {
            var package = _devSupportService.GetRecordBasicInfo(supportPackageId, recordType);
            if (package == null)
            {
                // A record type with no basic info cannot be described, so an exception is thrown
                // before any result is built.
                throw new SupportPackageException(string.Format(Resources.Exception_FailedToQueryRecordRegInfo, recordType));
            }
            var info = new RecordsRegInfo();
            // With a write pointer register, the result is a WriteIndexRecordsRegInfo that carries
            // the converted register as RecordIndex; without one it stays a plain RecordsRegInfo.
            // All the fields below are set on either kind.
            if (package.WritePointerReg != null)
            {
                info = new WriteIndexRecordsRegInfo();(info as WriteIndexRecordsRegInfo).RecordIndex =PackageDataConverter.ConvertToModbusReg(package.WritePointerReg);
            }
            
            info.StartReg = new ModbusReg();
            // A negative start address is clamped to 0 before the ushort cast, so -1 becomes 0
            // instead of wrapping to 65535.
            info.StartReg.StartAddress = (ushort)(package.AddrStart<0?0:package.AddrStart);
            info.StartReg.RegType = PackageDataConverter.ConvertFuncCodeToModbusRegType(package.Code);
            if (package.TotalPointerReg != null)
            {
                info.PointerReg = PackageDataConverter.ConvertToModbusReg(package.TotalPointerReg);
            }
            info.RecordsMaxCount = package.RecordTotal;
            info.RecordPerTime = package.RecordPerTime;
            info.RegCountPerRecord = package.RegNumPerRecord;
            // Records per frame are found by dividing a fixed 120 registers by the registers per
            // record; for example, 10 registers per record gives 12. A zero count short-circuits
            // to 0 so the division never runs.
            info.RecordsCountPerFrame = info.RegCountPerRecord == 0 ? 0 : 120 / info.RegCountPerRecord;
            return info;
        }

        public void ParseRecordsRegData(string supportPackageId, string recordType, ModbusReg modbusReg, IList<string> propertyNames, IList<RecordData> records)
        {
            List<IParsedRawData> rawDatas = null;
            // The register's start address and raw bytes are parsed by the package. A false result
            // or a null raw-data list both throw, so the converter only ever gets a non-null list.
            if (!_devSupportService.ParseRecordData(supportPackageId, recordType, modbusReg.StartAddress, modbusReg.DataBytes, out rawDatas) || rawDatas == null)
            {
                throw new SupportPackageException(string.Format(Resources.Exception_FailedToParseRecordRegData, recordType));
            }
            PackageDataConverter.ConvertToRecordData(propertyNames, rawDatas, records);
        }

        public void ReadRecords(string supportPackageId, IRegisterAccessor regAccessor, string recordType, int dataIndex)
        {
            // The error message carries both the data index and the record type, so a failed read
            // can be traced to one page of records.
            if (!_devSupportService.ReadRecordData(supportPackageId, recordType, regAccessor, dataIndex))
            {
                throw new SupportPackageException(string.Format(Resources.Exception_FailedToReadRecordData, dataIndex, recordType));
            }
        }

        public List<ConfigurableRecordsGroupInfo> QueryConfigurableRecordsGroupInfo(string supportPackageId, string recordType)
        {
            var info = _devSupportService.GetRecordBasicInfo(supportPackageId, recordType);
            // A DataRecorderConfigInfo yields one entry per group in GroupLst, built by index. Any
            // other non-null info yields a single entry built with index 0, and null info throws
            // the same exception as QueryRecordsRegInfo.
            if (info is DataRecorderConfigInfo)
            {
                var recordInfo = (DataRecorderConfigInfo) info;
                var list = new List<ConfigurableRecordsGroupInfo>();
                for (int i = 0; i < recordInfo.GroupLst.Count; i++)
                {
                    list.Add(PackageDataConverter.BuildConfigurableRecordsGroupInfo(recordInfo, i));
                }
                return list;
            }
            if (info != null)
            {
                return new List<ConfigurableRecordsGroupInfo>
                {
                    PackageDataConverter.BuildConfigurableRecordsGroupInfo(info, 0)
                };
            }
            throw new SupportPackageException(string.Format(Resources.Exception_FailedToQueryRecordRegInfo, recordType));
        }


        public List<Tuple<NumericalConfig, DataFormat>> QueryRecordConfigById(string supportPackageId, string recordType, int variableId)
        {
            var result = new List<Tuple<NumericalConfig, DataFormat>>();
            var formatName = _devSupportService.QueryRecorderVarConfig(supportPackageId, recordType, variableId);
            // When no variable is configured for this id, a placeholder variable is built with a
            // fixed name, "%d" format, magnitude 1, an empty unit, invalid value 0 and type BOOL.
            // It is converted into a one-entry result.
            if (formatName == null)
            {
                DataFormat format1 = DataFormat.Int32;
                formatName = new DataRecorderVar();
                formatName.Name = "无关联变量";
                formatName.Format = "%d";
                formatName.Mag = 1;
                formatName.Unit = "";
                formatName.Invalid = 0;
                formatName.DataType = VarType.BOOL;
                var recordVarConfig1 = PackageDataConverter.ConvertDataRecorderVarToParameterConfig(formatName, out format1);
                result.Add(new Tuple<NumericalConfig, DataFormat>(recordVarConfig1, format1));
                return result;
            }
            // Each sub-variable becomes its own entry. Its name is prefixed with the parent's name
            // when that name is non-empty, so a parent "Voltage" with a sub-variable "A" gives
            // "VoltageA".
            if (formatName.SubRecorderVars.Count > 0)
            {
                foreach (var recordVar in formatName.SubRecorderVars)
                {
                    var format = DataFormat.Int32;
                    var recordVarConfig = PackageDataConverter.ConvertDataRecorderVarToParameterConfig(recordVar, out format);
                    if (!string.IsNullOrEmpty(formatName.Name))
                    {
                        recordVarConfig.Name = formatName.Name + recordVarConfig.Name;
                    }
                    result.Add(new Tuple<NumericalConfig, DataFormat>(recordVarConfig, format));
                }
            }
            else
            {
                // A variable without sub-variables is converted on its own into a single entry.
                var format = DataFormat.Int32;
                var recordVarConfig = PackageDataConverter.ConvertDataRecorderVarToParameterConfig(formatName, out format);
                result.Add(new Tuple<NumericalConfig, DataFormat>(recordVarConfig, format));
            }
            return result;
        }

        public DataFormat ConvertVarTypeToDataFormat(object varType)
        {
            // Only a boxed VarType is converted; any other object, null included, maps to
            // DataFormat.Section.
            if (varType is VarType)
            {
                return PackageDataConverter.ConvertVarTypeToDataFormat((VarType)varType);
            }
            return DataFormat.Section;
        }

        public string ExecuteParserScript(string supportPackageId, string scriptName, byte[] dataBytes)
        {
            // Each byte becomes "0x" followed by two uppercase hex digits, so {10, 255} gives
            // "0x0A" and "0xFF". The List<byte> constructor throws ArgumentNullException when
            // dataBytes is null.
            var param = new List<byte>(dataBytes).ConvertAll(b => string.Format("0x{0:X2}", b))
                                                 .ToArray();
            string result = null;
            // A false result or a null output string throws; an empty string counts as a valid
            // result and is returned.
            if (!_devSupportService.ExecScript(supportPackageId, scriptName, param, ref result) || result == null)
            {
                throw new SupportPackageException(string.Format(Resources.Exception_FailedToExecuteScript, scriptName));
            }
            return result;
        }
    }
}
