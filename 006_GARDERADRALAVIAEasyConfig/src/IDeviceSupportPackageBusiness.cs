/*
 * Declares what a device support package offers to the rest of the program. Callers can load its
 * default function groups and resolve configs and groups by Uri to tags, value dictionaries and
 * ModbusReg descriptions. They can run commands and expressions with an IRegisterAccessor, and
 * describe, read and parse record types. Every member except ConvertVarTypeToDataFormat takes the
 * package identifier string as its first argument.
 */
using GARDERA.DRALAVIA.SupportPackage.Interface;
using System;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 说明当前设备支持包对外提供的操作接口
    /// </summary>
    public interface IDeviceSupportPackageBusiness
    {
        /// <summary>
        /// 装载默认的设备功能组
        /// </summary>
        /// <param name="supportPackageId">支持包标识</param>
        /// <param name="host">该配置对象所属的功能组</param>
        /// <param name="functionGroups">装载结果</param>
        void LoadDefaultFunction<T>(string supportPackageId, UriHost host, IList<T> functionGroups) where T : class, IDeviceFunctionGroup;

        /// <summary>
        /// 根据设备功能组标识，查询一个配置组功能组
        /// </summary>
        /// <param name="packageId">支持包标识</param>
        /// <param name="groupUri">配置组资源标识</param>
        /// <returns>返回配置组功能组</returns>
        string QueryGroupTagByUri(string packageId, Uri groupUri);

        /// <summary>
        /// 根据设备功能组标识，查询一个配置组中的配置
        /// </summary>
        /// <param name="packageId">支持包标识</param>
        /// <param name="groupUri">配置组资源标识</param>
        /// <returns>返回配置组中的配置</returns>
        IList<string> QueryGroupAttachedFunctions(string packageId, Uri groupUri);

        /// <summary>
        /// 根据支持包标识和配置标识，得到值映射字典
        /// </summary>
        /// <param name="supportPackageId">支持包标识</param>
        /// <param name="configUri">配置标识</param>
        /// <returns>返回值字典</returns>
        Dictionary<long, string> QueryDictByConfigUri(string supportPackageId, Uri configUri);

        /// <summary>
        /// Batch lookup that maps each Uri in the given list to a ModbusReg in one call.
        /// </summary>
        Dictionary<Uri, ModbusReg> QueryModbusRegsUnderGroupUri(string supportPackageId, IList<Uri> uris);

        /// <summary>
        /// Single-config counterpart that resolves one config Uri to its register description.
        /// </summary>
        ModbusReg QueryModbusRegByConfigUri(string supportPackageId, Uri configUri);

        /// <summary>
        /// Same lookup, keyed by a register id string instead of a Uri.
        /// </summary>
        ModbusReg QueryModbusRegById(string supportPackageId, string regId);

        /// <summary>
        /// Overload that picks the command by resource Uri; the accessor is passed to the
        /// implementation along with it.
        /// </summary>
        void ExecuteCommand(string supportPackageId, Uri resUri, IRegisterAccessor regAccessor);

        /// <summary>
        /// Overload that picks the command by its id string.
        /// </summary>
        void ExecuteCommand(string supportPackageId, string commandId, IRegisterAccessor regAccessor);

        /// <summary>
        /// Runs the package command whose TriggerVar names the register of the changed config.
        /// </summary>
        void RunRelatedTrigger(string supportPackageId, Uri configUri, IRegisterAccessor regAccessor);

        /// <summary>
        /// Evaluates the expression tied to a resource Uri and returns a double; the regDataFromDev
        /// flag and the accessor go to the implementation with it.
        /// </summary>
        double ComputeExpression(string supportPackageId, Uri resUri, bool regDataFromDev, IRegisterAccessor regAccessor);

        /// <summary>
        /// Overload that names the expression by id instead of Uri.
        /// </summary>
        double ComputeExpression(string supportPackageId, string expressionId, bool regDataFromDev, IRegisterAccessor regAccessor);

        /// <summary>
        /// Tells whether the package knows the given record type.
        /// </summary>
        bool RecordTypeExist(string supportPackageId, string recordType);

        /// <summary>
        /// Takes a record type format string and returns a list of record type names.
        /// </summary>
        List<string> SameTypeRecords(string supportPackageId, string recordTypeFormat);

        /// <summary>
        /// The return type is written with its full namespace.
        /// </summary>
        GARDERA.DRALAVIA.SupportPackage.Interface.RecordBasicInfo QueryRecordBasicInfo(string supportPackageId, string recordType);

        /// <summary>
        /// Returns the register description for one record type.
        /// </summary>
        RecordsRegInfo QueryRecordsRegInfo(string supportPackageId, string recordType);

        /// <summary>
        /// Returns nothing; the caller-supplied records list is the output, filled from the
        /// ModbusReg using the given property names.
        /// </summary>
        void ParseRecordsRegData(string supportPackageId, string recordType, ModbusReg modbusReg, IList<string> propertyNames, IList<RecordData> records);

        /// <summary>
        /// Returns void, so any records read through the accessor are not handed back by this call.
        /// </summary>
        void ReadRecords(string supportPackageId, IRegisterAccessor regAccessor, string recordType, int dataIndex);

        /// <summary>
        /// Lists the configurable group info for a record type.
        /// </summary>
        List<ConfigurableRecordsGroupInfo> QueryConfigurableRecordsGroupInfo(string supportPackageId, string recordType);

        /// <summary>
        /// For one variable id of a record type, returns each NumericalConfig paired with a
        /// DataFormat.
        /// </summary>
        List<Tuple<NumericalConfig, DataFormat>> QueryRecordConfigById(string supportPackageId, string recordType, int variableId);

        /// <summary>
        /// Maps a variable type passed as object to a DataFormat.
        /// </summary>
        DataFormat ConvertVarTypeToDataFormat(object varType);

        /// <summary>
        /// Runs the named parser script over raw bytes and returns a string.
        /// </summary>
        string ExecuteParserScript(string supportPackageId, string scriptName, byte[] dataBytes);
    }
}
