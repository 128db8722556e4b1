/*
 * Wraps one configured record, identified by its name, together with the command map that extracts
 * its data. It exposes three entry points: basic record information, parsing of raw bytes, and
 * direct reading through a register accessor. Parsing and reading each depend on the runtime type
 * of the command map: a parse map serves ExecuteParseCommand and a read map serves
 * ExecuteReadCommand, and a mismatched or absent map makes either return null. The record name
 * also picks the intermediate class name passed to the parser. Derived classes choose a default
 * map in their one-argument constructors, while the data recorder variant keeps its own basic
 * information and variable list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.SupportPackage.Src.Util
{
    /// <summary>
    /// 已解析过的XML配置文件信息的基类，此类的派生类提供两类信息：
    /// 1）录波的配置信息，通过函数<code>GetRecordBasicInfo</code>获取。
    /// 2）录波的变量的解析信息，分为如下两类：
    ///     a)解析原始录波数据，通过函数<code>ExecuteParseCommand</code>获取解析的原始数据。
    ///     b)若录波本身的数据是通过Modbus读取的，通过函数<code>ExecuteReadCommand</code>直接读。
    /// </summary>
    public abstract class RecordXmlInfoBase
    {
        /// <summary>
        /// Drives both the name filter in ExecuteParseCommand and the class-name lookup in
        /// GetInterClsName. It must be non-null before ExecuteParseCommand runs, because the
        /// StartsWith and Contains calls there dereference it.
        /// </summary>
        public string RecordName;

        /// <summary>
        /// 录波解析过程的命令对象
        /// </summary>
        public XmlRecordCommandMapBase RecordExecCmdMap;

        /// <summary>
        /// 构建对象，并初始化录波的基本信息。录波命令对象为NULL，在后续的函数中完成初始化。
        /// </summary>
        /// <param name="recordName">RECORD的名称，从XML中Record元素中获取。</param>
        public RecordXmlInfoBase(string recordName)
        {
            // RecordExecCmdMap stays null here. Until a derived constructor or caller assigns it,
            // the base GetRecordBasicInfo, ExecuteParseCommand and ExecuteReadCommand all return
            // null.
            RecordName = recordName;
        }

        /// <summary>
        /// 构造函数，并初始化录波的基本信息和录波命令对象。
        /// </summary>
        /// <param name="recordName">RECORD的名称，从XML中Record元素中获取。</param>
        /// <param name="cmd">提取数据所用到的录波的命令</param>
        public RecordXmlInfoBase(string recordName, XmlRecordCommandMapBase cmd)
        {
            RecordName = recordName;
            RecordExecCmdMap = cmd;
        }

        /// <summary>
        /// 获取录波的基本信息，返回值采用接口<code>RecordBasicInfo</code>类型的对象表达，
        /// 实际返回的是RecordBasicInfo的某派生类的对象。
        /// </summary>
        /// <returns>录波基本信息</returns>
        public virtual RecordBasicInfo GetRecordBasicInfo()
        {
            if (RecordExecCmdMap != null)
            {
                return RecordExecCmdMap.BasicInfo;
            }
            return null;
        }

        /// <summary>
        /// 执行解析命令，返回已解析的原始数据，返回的数据类型是ParsedRawData的某派生类。
        /// 如果是录波数据，不是采用标准Modbus读取的，使用此函数。
        /// </summary>
        /// <param name="startAddr">原始数据的起始地址</param>
        /// <param name="inData">等待解析的原始数据</param>
        /// <returns>已解析的原始数据</returns>
        public virtual List<IParsedRawData> ExecuteParseCommand(ushort startAddr, byte[] inData)
        {
            // Only these names are parsed: exactly SOE, PQLOG, SimpleRecorder and AuditRecord;
            // names starting with FaultRecord or EnergyBillRecorder; and names containing 550SOE.
            // For example, "FaultRecord2" passes, while "EnergyBill" or "DayDataFreeze" returns
            // null before the map is checked.
            if (RecordName != "SOE" 
                && RecordName != "PQLOG" 
                && RecordName != "SimpleRecorder" 
                && !RecordName.StartsWith("FaultRecord")
                && !RecordName.StartsWith("EnergyBillRecorder")
                && RecordName != "AuditRecord"
                && !RecordName.Contains("550SOE"))
            {
                return null;
            }
            if (RecordExecCmdMap != null)
            {
                // The as-cast yields null for a read-type map, so such a record falls through to
                // the final null instead of throwing.
                var parseCommandMap = RecordExecCmdMap as XmlParseRecordCommandMap;
                if (parseCommandMap != null)
                {
                    // Every name that passes the filter above receives a non-empty intermediate
                    // class name from GetInterClsName, so this path never hands the parser an
                    // empty one.
                    return parseCommandMap.ExecuteParse(RecordName, GetInterClsName(RecordName), startAddr, inData);    
                }                
            }

            return null;
        }

        /// <summary>
        /// 通过Modbus读取的录波，直接根据地址读取数据，返回解析后的Double类型数据，Key是录波对应的中间变量名称，
        /// 如果是日冻结、月冻结数据，Key是DateTime；如果录波中含有多组数据，Key是集合[DateTime, ExtGroupIndex]
        /// 或者ExtGroupIndex。
        /// </summary>
        /// <param name="regAccess">IRegisterAccessor接口，实现了ERDS中的寄存器读取功能</param>
        /// <returns>录波的解析后的Double类型的值，Key是录波对应的中间变量名称，
        /// 如果录波中含有多组数据，Key使用Tuple类型，例如Tuple&lt;DateTime, ExtGroupIndex&gt;  
        /// 如何录波中含有多份数据，但不包括日期时间，Key使用ExtGroupIndex。
        /// </returns>
        public Dictionary<string, object> ExecuteReadCommand(IRegisterAccessor regAccess)
        {
            if (RecordExecCmdMap != null)
            {
                // Mirrors the parse path: only a read-type command map is used, and any other map,
                // or none, returns null. The accessor is passed on as given.
                var readCommandMap = RecordExecCmdMap as XmlReadRecordCommandMap;
                if (readCommandMap != null)
                {
                    return readCommandMap.ExecuteRead(RecordName, regAccess);
                }
            }
            return null;
        }

        /// <summary>
        /// 根据录波的名称获取中间变量类的名称
        /// </summary>
        /// <param name="recordName">录波名称</param>
        /// <returns>中间变量类的名称</returns>
        private string GetInterClsName(string recordName)
        {
            string interClsName = "";

            // Exact names are matched first. The checks after the switch then override the result
            // for patterned names.
            switch (recordName)
            {
                case "SOE":
                case "PQLOG":
                    interClsName = "SOE_Inter";
                    break;
                case "SimpleRecorder":
                    interClsName = "SOE_Inter";
                    break;
                case "FaultRecord":
                    interClsName = "Fault_Inter";
                    break;
                case "AuditRecord":
                    interClsName = "Audit_Inter";
                    break;
                // Freeze records, like any name not listed, keep the empty string.
                case "DayDataFreeze":
                case "MonthDataFreeze":
                    break;                    
                case "EnergyBill":
                case "ThisMaxDemand":
                case "LastMaxDemand":
                case "ThisMaxLog":
                case "ThisMinLog":
                case "LastMaxLog":
                case "LastMinLog":
                    interClsName = "RecordInterVarBase";
                    break;
            }

            // Runs after the switch, so a name such as "EnergyBillRecorder1" ends up with
            // SOE_Inter. The exact name "EnergyBill" keeps RecordInterVarBase because it does not
            // contain the longer string.
            if (recordName.Contains("550SOE") || recordName.Contains("EnergyBillRecorder"))
            {
                interClsName = "SOE_Inter";
            }

            // Catches numbered variants that the exact case misses: "FaultRecord3" gets an empty
            // string from the switch and then Fault_Inter here.
            if (recordName.StartsWith("FaultRecord"))
            {
                interClsName = "Fault_Inter";
            }

            return interClsName;
        }
    }

    /// <summary>
    /// 存储SOE的信息
    /// </summary>
    public class SOEXmlInfo : RecordXmlInfoBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="recordName">RECORD的名称，从XML中Record元素中获取</param>
        public SOEXmlInfo(string recordName)
            :base(recordName)
        {
            // The one-argument constructor supplies an SOE-specific parse map, while the
            // two-argument one takes the caller's map as given.
            RecordExecCmdMap = new XmlParseSOECommandMap();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="recordName">RECORD的名称，从XML中Record元素中获取</param>
        public SOEXmlInfo(string recordName, XmlRecordCommandMapBase cmdMap)
            : base(recordName, cmdMap)
        {
        }
    }

    /// <summary>
    /// 存储录波状态机之当前需量及相关信息的录波。
    /// 通过Modbus读取，无需解析。
    /// </summary>
    public class MaxDemandXmlInfo : RecordXmlInfoBase
    {
        /// <summary>
        /// 录波状态机解析命令的构造函数
        /// </summary>
        /// <param name="recordName">RECORD的名称，从XML中Record元素中获取</param>
        public MaxDemandXmlInfo(string recordName) : base(recordName)
        {
            // Creates a fresh parse map per instance. Its BasicInfo is then what the base
            // GetRecordBasicInfo returns.
            RecordExecCmdMap = new XmlParseRecordCommandMap();
        }

        /// <summary>
        /// 录波状态机之当前需量及相关信息解析命令的构造函数
        /// </summary>
        /// <param name="recordName">RECORD的名称，从XML中Record元素中获取</param>
        /// <param name="cmdMap">录波状态机解析命令</param>
        public MaxDemandXmlInfo(string recordName, XmlRecordCommandMapBase cmdMap) 
            : base(recordName, cmdMap)
        {
        }
    }

    /// <summary>
    /// 存储录波状态机之参数和变量极值信息的录波。
    /// 通过Modbus读取，无需解析。
    /// </summary>
    public class MaxMinLogXmlInfo : RecordXmlInfoBase
    {
        /// <summary>
        /// 录波状态机解析命令的构造函数
        /// </summary>
        /// <param name="recordName">RECORD的名称，从XML中Record元素中获取</param>
        public MaxMinLogXmlInfo(string recordName)
            : base(recordName)
        {
            RecordExecCmdMap = new XmlParseRecordCommandMap();
        }

        /// <summary>
        /// 录波状态机之当前需量及相关信息解析命令的构造函数
        /// </summary>
        /// <param name="recordName">RECORD的名称，从XML中Record元素中获取</param>
        /// <param name="cmdMap">录波状态机解析命令</param>
        public MaxMinLogXmlInfo(string recordName, XmlRecordCommandMapBase cmdMap)
            : base(recordName, cmdMap)
        {
        }
    }

    /// <summary>
    /// 录波状态机之日冻结数据存储的记录，可能含有24组数据
    /// 通过Modbus读取，无需解析。
    /// </summary>
    public class DailyFrozenDataXmlInfo : RecordXmlInfoBase
    {
        /// <summary>
        /// 录波状态机解析命令的构造函数
        /// </summary>
        /// <param name="recordName">RECORD的名称，从XML中Record元素中获取</param>
        public DailyFrozenDataXmlInfo(string recordName)
            : base(recordName)
        {
            // A read map here makes ExecuteReadCommand usable with the one-argument constructor.
            // Freeze names such as DayDataFreeze fail the parse filter, so ExecuteParseCommand
            // returns null for them regardless.
            RecordExecCmdMap = new XmlReadRecordCommandMap();
        }

        /// <summary>
        /// 录波状态机之当前需量及相关信息解析命令的构造函数
        /// </summary>
        /// <param name="recordName">RECORD的名称，从XML中Record元素中获取</param>
        /// <param name="cmdMap">录波状态机解析命令</param>
        public DailyFrozenDataXmlInfo(string recordName, XmlRecordCommandMapBase cmdMap)
            : base(recordName, cmdMap)
        {
        }
    }

    /// <summary>
    /// 录波状态机之月冻结数据存储的记录，可能含有24组数据
    /// 通过Modbus读取，无需解析。
    /// </summary>
    public class MonthlyFrozenDataXmlInfo : RecordXmlInfoBase
    {
        /// <summary>
        /// 录波状态机解析命令的构造函数
        /// </summary>
        /// <param name="recordName">RECORD的名称，从XML中Record元素中获取</param>
        public MonthlyFrozenDataXmlInfo(string recordName)
            : base(recordName)
        {
            RecordExecCmdMap = new XmlReadRecordCommandMap();
        }

        /// <summary>
        /// 录波状态机之当前需量及相关信息解析命令的构造函数
        /// </summary>
        /// <param name="recordName">RECORD的名称，从XML中Record元素中获取</param>
        /// <param name="cmdMap">录波状态机解析命令</param>
        public MonthlyFrozenDataXmlInfo(string recordName, XmlRecordCommandMapBase cmdMap)
            : base(recordName, cmdMap)
        {
        }
    }

    /// <summary>
    /// 数据存储器的配置信息
    /// </summary>
    public class DataRecorderXmlInfo : RecordXmlInfoBase
    {
        /// <summary>
        /// 基本信息
        /// </summary>
        public DataRecorderConfigInfo BasicInfo;

        /// <summary>
        /// 数据存储器中的变量
        /// </summary>
        public List<DataRecorderVar> RecordVarLst;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="recordName">RECORD的名称，从XML中Record元素中获取</param>
        public DataRecorderXmlInfo(string recordName)
            : base(recordName)
        {
            // Both collections start empty rather than null, so GetRecordBasicInfo and
            // QueryRecorderVarConfig work before any configuration is loaded. RecordExecCmdMap is
            // left null, so the parse and read commands return null unless it is assigned later.
            BasicInfo = new DataRecorderConfigInfo();
            RecordVarLst = new List<DataRecorderVar>();
        }

        /// <summary>
        /// 获取数据存储器的基本信息，其实是录波的公共信息，nBytesPerGroup等信息是不适用的
        /// </summary>
        /// <returns></returns>
        public override RecordBasicInfo GetRecordBasicInfo()
        {
            // Returns this class's own configuration object and ignores RecordExecCmdMap. The
            // result is non-null unless BasicInfo has been reassigned to null.
            return BasicInfo;
        }

        /// <summary>
        /// 根据ID查询解析的变量，若不存在则返回null
        /// </summary>
        /// <param name="varId">变量的ID</param>
        /// <returns>解析的变量</returns>
        public DataRecorderVar QueryRecorderVarConfig(int varId)
        {
            // Matches by ID and takes the first hit, so duplicate IDs resolve to the earliest
            // entry in list order. Because the default DataRecorderVar constructor sets ID to -1,
            // querying -1 finds the first variable still holding that default. The query is
            // enumerated twice, once by Count and once by First.
            var configVars = RecordVarLst.Where(configVar => configVar.ID == varId);
            if(configVars.Count() > 0)
            {
                return configVars.First();
            }
            return null;
        }
    }

    /// <summary>
    /// 存储<code>EnergyBill</code>信息和解析的其它信息
    /// </summary>
    public class EnergyBillXmlInfo : DataRecorderXmlInfo
    {
        /// <summary>
        /// Adds nothing to DataRecorderXmlInfo, so it uses the recorder's own basic information. A
        /// record named "EnergyBill" would not pass the parse filter, which admits only names
        /// starting with EnergyBillRecorder.
        /// </summary>
        public EnergyBillXmlInfo(string recordName)
            :base(recordName)
        {
        }
    }
}
