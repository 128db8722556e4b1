/*
 * Turns a device-model XML document into a table of record descriptions (SOE event logs, data and
 * energy-bill recorders, daily and monthly frozen data, and simple, fault and audit records),
 * keyed by each record's Type name in RecordXmlInfo. Parse walks the root's children and hands
 * each known element to its own node parser. That parser fills a record info object and its
 * command map from the element's attributes and child tables. Attribute groups are copied into
 * RecordBasicInfo by reflection through a label-to-property map, and register names are resolved
 * against the RegisterInfo given to the constructor. Type values are checked against a list of
 * allowed names chosen by the record's info class.
 */
using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.SupportPackage.Src.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using AdvancedConfigManager;

namespace GARDERA.DRALAVIA.SupportPackage.Src.XmlParser
{
    public class XmlParser_RecordDataInfo_DLT645 : XmlParser_DeviceModelBase
    {
        #region Variables Declare...
        //用于提供全局的参数查询服务
        private XmlVarVerify verify_;
        /// <summary>
        /// Register table used by QueryRegByRegNameWithPrefix to resolve names, and attached to the
        /// daily and monthly frozen-data command maps.
        /// </summary>
        private RegisterInfo regInfo_;
        /// <summary>
        /// Named commands. A frozen-data node's ReadCommand attribute must be a key here, and that
        /// entry's FunNode becomes the record's read functions.
        /// </summary>
        private Dictionary<string, XmlCommandMap> cmdDict_;

        /// <summary>
        /// Output of Parse, keyed by record Type name, for example "SOE" or "DataRecorderEx1".
        /// Entries are added with Dictionary.Add, so two nodes that resolve to the same Type name,
        /// or a second Parse on the same instance, throw ArgumentException instead of overwriting.
        /// </summary>
        public Dictionary<string, RecordXmlInfoBase> RecordXmlInfo; 

        //解析器配置的解析表和显示名字的对应关系（通讯端的配置文件拼写不符合要求，应在此进行统一）
        private readonly Dictionary<string, string> _labelPropertyDict = new Dictionary<string, string>()
                                                                         {
                                                                             {"AddrStart", "AddrStart"},
                                                                             {"Code", "Code"},
                                                                             {"Type", "Type"},
                                                                             {"Total", "RecordTotal"},
                                                                             {"RegNumOne", "RegNumPerRecord"},
                                                                             {"TotalPointer", "TotalPointerReg"},
                                                                             {"WritePointer", "WritePointerReg"}, 
                                                                             {"Frequency", "Frequency"},
                                                                             {"DurationBeforeFailure", "DurationBeforeFailure"},
                                                                             {"Interval", "Interval"},
                                                                             {"IntervalUnit", "IntervalUnit"},
                                                                             {"ReadCommand", "ReadCommand"},
                                                                             {"BufferCount", "BufferCount"},
                                                                             {"WriteChannelPointer", "WriteChannelPointer"},
                                                                             {"ChannelOffset", "ChannelOffset"},
                                                                             {"MaxChannelIndex", "MaxChannelIndex"},
                                                                             {"MinChannelIndex", "MinChannelIndex"},
                                                                             {"DataMode", "DataMode"},
                                                                             {"FileMode", "FileMode"},
                                                                             {"FileNameRule", "FileNameRule"},
                                                                         };

        //当前解析器支持的数据类型的字典
        private readonly Dictionary<Type, List<string>> _avaliableDataTypeDictionary = new Dictionary<Type, List<string>>()
                                                                                       {
                                                                                           {typeof (SOEXmlInfo), new List<string>(){"SOE", "SOEEx1", "SOEEx2", "SOEEx3", "550SOE*","PQLOG"}},
                                                                                           {typeof(MaxDemandXmlInfo), new List<string>(){ "ThisMaxDemand", "ThisMaxDemandEx1", "ThisMaxDemandEx2", "ThisMaxDemandEx3", "LastMaxDemand", "LastMaxDemandEx1","LastMaxDemandEx2", "LastMaxDemandEx3"}},
                                                                                           {typeof(MaxMinLogXmlInfo), new List<string>(){ "ThisMaxLog", "ThisMaxLogEx1", "ThisMaxLogEx2", "ThisMaxLogEx3", "ThisMinLog", "ThisMinLogEx1","ThisMinLogEx2", "ThisMinLogEx3", "LastMaxLog", "LastMaxLogEx1","LastMaxLogEx2", "LastMaxLogEx3","LastMinLog", "LastMinLogEx1","LastMinLogEx2", "LastMinLogEx3"}},
                                                                                           {typeof(DataRecorderXmlInfo), new List<string>(){"DataRecorder", "DataRecorderEx1", "DataRecorderEx2", "DataRecorderEx3", "SimpleRecorder", "FaultRecord", "AuditRecord"}},
                                                                                           {typeof(EnergyBillXmlInfo), new List<string>(){ "EnergyBill", "EnergyBillEx1", "EnergyBillEx2", "EnergyBillEx3"}},
                                                                                           {typeof(DailyFrozenDataXmlInfo), new List<string>(){"DailyFrozenData", "DailyFrozenDataEx1", "DailyFrozenDataEx2", "DailyFrozenDataEx3"}},
                                                                                           {typeof(MonthlyFrozenDataXmlInfo), new List<string>(){"MonthlyFrozenData", "MonthlyFrozenDataEx1", "MonthlyFrozenDataEx2", "MonthlyFrozenDataEx3"}}
                                                                                       };
        #endregion

        #region Construction And Decontruction
        /// <summary>
        /// Keeps the register table and command set that every node parser reads. The device type,
        /// protocol and version go to the base constructor.
        /// </summary>
        public XmlParser_RecordDataInfo_DLT645(string devType, ProtocolType protocol, string version, RegisterInfo regInfo, Dictionary<string, XmlCommandMap> cmdDict)
            : base(devType, protocol, version)
        {
            verify_ = new XmlVarVerify(regInfo);
            regInfo_ = regInfo;
            cmdDict_ = cmdDict;
            // Starts empty; each node parser that completes adds exactly one entry.
            RecordXmlInfo = new Dictionary<string, RecordXmlInfoBase>();
        }
        #endregion

        /// <summary>
        /// Returns false only when the document is null or CheckDevModelXml rejects its root. A
        /// malformed record node throws out of its node parser instead, so the caller gets an
        /// exception rather than false. Root children whose name matches none of the eight checks
        /// are skipped, and each match moves straight on to the next child.
        /// </summary>
        protected override bool Parse(XDocument xmlDoc)
        {

            //解析器支持的解析表列表（存根）
            if (xmlDoc == null || !CheckDevModelXml(xmlDoc.Root))
            {
                return false;
            }

            //遍历处理所有配置的Node
            foreach (var childNode in xmlDoc.Root.Elements())
            {

                // SOE, DailyFrozenData and MonthlyFrozenData build their own info objects inside
                // their parsers; the other kinds receive one created here.
                if (childNode.Name == "SOE")
                {
                    ParseSOEXmlNode(childNode);
                    continue;
                }
                if (childNode.Name == "EnergyBill")
                {
                    // EnergyBill reuses the data-recorder parser. That parser checks Type against
                    // the runtime class of the object it receives, so here Type must be one of the
                    // EnergyBillXmlInfo names such as "EnergyBill" or "EnergyBillEx2".
                    ParseDataRecorderXmlNode(childNode, new EnergyBillXmlInfo("EnergyBill"));
                    continue;
                }
                if (childNode.Name == "DailyFrozenData")
                {
                    ParseDailyFrozenDataXmlNode(childNode);
                    continue;
                }
                if (childNode.Name == "MonthlyFrozenData")
                {
                    ParseMonthlyFrozenDataXmlNode(childNode);
                    continue;
                }
                if (childNode.Name == "DataRecorder")
                {
                    ParseDataRecorderXmlNode(childNode, new DataRecorderXmlInfo("DataRecorder"));
                    continue;
                }
                if (childNode.Name == "SimpleRecorder")
                {
                    // SimpleRecorder, FaultRecord and AuditRecord are all carried in SOEXmlInfo
                    // objects. Each of their parsers swaps in its own command map type before
                    // reading any child.
                    ParseSimpleRecorderXmlNode(childNode,new SOEXmlInfo("SimpleRecorder"));
                    continue;
                }
                if (childNode.Name == "FaultRecord")
                {
                    ParseFaultRecorderXmlNode(childNode, new SOEXmlInfo("FaultRecord"));
                    continue;
                }               
                if (childNode.Name == "AuditRecord")
                {
                    ParseAuditRecorderXmlNode(childNode, new SOEXmlInfo("AuditRecord"));
                    continue;
                }



            }
            return true;
        }
        /// <summary>
        /// Builds the single SOE record. ReadFunc fills the command map's basic info and read
        /// functions, and SOEParseTable and ProtectParseTable fill the normal and protection-event
        /// variable lists. A helper that returns false becomes an exception whose message names the
        /// failing section. The record is stored under the Type from ReadFunc, so it is keyed
        /// "SOEEx1" rather than "SOE" when ReadFunc says so.
        /// </summary>
        private void ParseSOEXmlNode(XElement xmlSOE)
        {
            SOEXmlInfo recordXmlInfo = new SOEXmlInfo("SOE");
            XmlParseSOECommandMap soeCmdMap;
            foreach (var childNode in xmlSOE.Elements())
            {
                soeCmdMap = recordXmlInfo.RecordExecCmdMap as XmlParseSOECommandMap;
                if (childNode.Name == "ReadFunc")
                {
                    if (!ParseReadFunc(childNode, soeCmdMap))
                    {
                        throw new Exception("解析SOE读函数XML节点失败");
                    }
                    continue;
                }
                if (childNode.Name == "SOEParseTable")
                {
                    // A fresh list for each table element, so if the element appears twice the
                    // second one's rows replace the first's.
                    soeCmdMap.RecordVarLst = new List<IRecordVar>();
                    if (!ParseSOETable(childNode, soeCmdMap.RecordVarLst))
                    {
                        throw new Exception("解析SOE解析表XML节点失败");
                    }
                    continue;
                }
                if (childNode.Name == "ProtectParseTable")
                {
                    soeCmdMap.ProtectRecordVarLst = new List<IRecordVar>();
                    if (!ParseSOETable(childNode, soeCmdMap.ProtectRecordVarLst))
                    {
                        throw new Exception("解析SOE保护事件解析表XML节点失败");
                    }
                    continue;
                }
            }
            // Runs after the loop so it picks up the Type that ReadFunc set; the order of children
            // inside the SOE node therefore does not matter here.
            recordXmlInfo.RecordName = recordXmlInfo.RecordExecCmdMap.BasicInfo.Type;
            RecordXmlInfo.Add(recordXmlInfo.RecordName, recordXmlInfo);
        }

        private void ParseDemandXmlNode(XElement xmlDiamand)
        {
            foreach (XElement childNode in xmlDiamand.Elements())
            {
                if (childNode.Name == "ThisMaxDemand")
                {
                    RecordXmlInfo.Add("ThisMaxDemand", new MaxDemandXmlInfo("ThisMaxDemand"));
                    ParseRecordChildXle(childNode, RecordXmlInfo["ThisMaxDemand"].RecordExecCmdMap as XmlParseRecordCommandMap);
                    continue;
                }
                if (childNode.Name == "LastMaxDemand")
                {
                    RecordXmlInfo.Add("LastMaxDemand", new MaxDemandXmlInfo("LastMaxDemand"));
                    ParseRecordChildXle(childNode, RecordXmlInfo["LastMaxDemand"].RecordExecCmdMap as XmlParseRecordCommandMap);
                    continue;
                }
            }
        }

        private void ParseMaxMinLogXmlNode(XElement xmlExtremeRecord)
        {
            foreach (XElement childNode in xmlExtremeRecord.Elements())
            {
                if (childNode.Name == "ThisMaxLog")
                {
                    RecordXmlInfo.Add("ThisMaxLog", new MaxMinLogXmlInfo("ThisMaxLog"));
                    ParseRecordChildXle(childNode, RecordXmlInfo["ThisMaxLog"].RecordExecCmdMap as XmlParseRecordCommandMap);
                    continue;
                }
                if (childNode.Name == "ThisMinLog")
                {
                    RecordXmlInfo.Add("ThisMinLog", new MaxMinLogXmlInfo("ThisMinLog"));
                    ParseRecordChildXle(childNode, RecordXmlInfo["ThisMinLog"].RecordExecCmdMap as XmlParseRecordCommandMap);
                    continue;
                }
                if (childNode.Name == "LastMaxLog")
                {
                    RecordXmlInfo.Add("LastMaxLog", new MaxMinLogXmlInfo("LastMaxLog"));
                    ParseRecordChildXle(childNode, RecordXmlInfo["LastMaxLog"].RecordExecCmdMap as XmlParseRecordCommandMap);
                    continue;
                }
                if (childNode.Name == "LastMinLog")
                {
                    RecordXmlInfo.Add("LastMinLog", new MaxMinLogXmlInfo("LastMinLog"));
                    ParseRecordChildXle(childNode, RecordXmlInfo["LastMinLog"].RecordExecCmdMap as XmlParseRecordCommandMap);
                    continue;
                }
            }
        }
        private void ParseEnergyBillXmlNode(XElement xmlEnergyBill)
        {
            RecordXmlInfo.Add("EnergyBill", new EnergyBillXmlInfo("EnergyBill"));
            foreach (XElement childNode in xmlEnergyBill.Elements())
            {
                ParseRecordChildXle(childNode, RecordXmlInfo["EnergyBill"].RecordExecCmdMap as XmlParseRecordCommandMap);
            }
        }

        /// <summary>
        /// Reads its settings from attributes on the DailyFrozenData element itself, not from a
        /// ReadFunc child. It then takes its read functions from a named command in cmdDict_
        /// instead of parsing any. Every failure throws and aborts Parse.
        /// </summary>
        private void ParseDailyFrozenDataXmlNode(XElement xmlDailyFrozen)
        {
            //DailyFrozenData的ReadFunc节点是通过Record节点的基本信息来配置的，目前支持的属性只有5个，并且必须全部包含
            List<string> labelLst = new List<string>()
                                    {
                                        "AddrStart",
                                        "Total",
                                        "Code",
                                        "Type",
                                        "ReadCommand"
                                    };
            //提取配置
            RecordBasicInfo basicInfo = new RecordBasicInfo();
            // AddrStart and Total land in int properties and go through int.Parse, so a missing or
            // non-numeric value throws here. Through the label map, Total is written to
            // RecordTotal.
            ParseRecordBasicInfo(basicInfo, xmlDailyFrozen, labelLst);
            // Type must be one of the DailyFrozenData names, e.g. "DailyFrozenDataEx2".
            // "MonthlyFrozenData" fails here because each info class has its own list.
            if (string.IsNullOrWhiteSpace(basicInfo.Type) || !CheckRecordDataType(typeof(DailyFrozenDataXmlInfo),basicInfo.Type))
            {
                throw new Exception("日冻结数据类型参数Type为空或配置错误");
            }

            DailyFrozenDataXmlInfo recordXmlInfo = new DailyFrozenDataXmlInfo(basicInfo.Type);
            
            //构造生成器
            XmlReadRecordCommandMap cmdMapReadObj = recordXmlInfo.RecordExecCmdMap as XmlReadRecordCommandMap;
            // The RecordBasicInfo built above is attached as the same object, so later writes
            // through cmdMapReadObj.BasicInfo, such as TotalPointerReg below, change basicInfo
            // too.
            cmdMapReadObj.RegInfo = regInfo_;
            cmdMapReadObj.BasicInfo = basicInfo;

            // The record takes over the FunNode of the command whose key equals ReadCommand. No
            // read functions are parsed from this node.
            if (cmdDict_.ContainsKey(cmdMapReadObj.BasicInfo.ReadCommand))
            {
                cmdMapReadObj.FunNode = cmdDict_[cmdMapReadObj.BasicInfo.ReadCommand].FunNode;
            }
            else
            {
                throw new Exception("从命令集合中查询日冻结数据的读取Command失败");
            }

            //后处理参数：只有配置了TotalPointer才包含TotalPointer，否则为null
            string totalPointer = GetAttr_t(xmlDailyFrozen, "TotalPointer");
            // TotalPointer is not in the label list, so it is handled here. If it is absent or
            // empty, TotalPointerReg stays null; any other value must resolve to a register or the
            // lookup throws.
            cmdMapReadObj.BasicInfo.TotalPointerReg = string.IsNullOrEmpty(totalPointer)?null : QueryRegByRegNameWithPrefix(totalPointer);

            recordXmlInfo.RecordName = cmdMapReadObj.BasicInfo.Type;
            // Keyed by the validated Type, e.g. "DailyFrozenDataEx1", which is also stored as
            // RecordName.
            RecordXmlInfo.Add(cmdMapReadObj.BasicInfo.Type, recordXmlInfo);
        }

        /// <summary>
        /// Follows the same steps as the daily parser, checked against the MonthlyFrozenData names.
        /// TotalPointer is never read here, so TotalPointerReg keeps the value RecordBasicInfo was
        /// created with.
        /// </summary>
        private void ParseMonthlyFrozenDataXmlNode(XElement xmlMonthlyFrozen)
        {
            //MonthlyFrozenData的ReadFunc节点是通过Record节点的基本信息来配置的，目前支持的属性只有5个，并且必须全部包含
            List<string> labelLst = new List<string>()
                                    {
                                        "AddrStart",
                                        "Total",
                                        "Code",
                                        "Type",
                                        "ReadCommand"
                                    };
            //提取配置
            RecordBasicInfo basicInfo = new RecordBasicInfo();
            ParseRecordBasicInfo(basicInfo, xmlMonthlyFrozen, labelLst);
            if (string.IsNullOrWhiteSpace(basicInfo.Type) || !CheckRecordDataType(typeof(MonthlyFrozenDataXmlInfo), basicInfo.Type))
            {
                throw new Exception("月冻结数据类型参数Type为空或配置错误");
            }

            MonthlyFrozenDataXmlInfo recordXmlInfo = new MonthlyFrozenDataXmlInfo(basicInfo.Type);

            //构造生成器
            XmlReadRecordCommandMap cmdMapReadObj = recordXmlInfo.RecordExecCmdMap as XmlReadRecordCommandMap;
            cmdMapReadObj.RegInfo = regInfo_;
            cmdMapReadObj.BasicInfo = basicInfo;

            if (cmdDict_.ContainsKey(cmdMapReadObj.BasicInfo.ReadCommand))
            {
                cmdMapReadObj.FunNode = cmdDict_[cmdMapReadObj.BasicInfo.ReadCommand].FunNode;
            }
            else
            {
                throw new Exception("从命令集合中查询月冻结数据的读取Command失败");
            }

            recordXmlInfo.RecordName = cmdMapReadObj.BasicInfo.Type;
            RecordXmlInfo.Add(cmdMapReadObj.BasicInfo.Type, recordXmlInfo);
        }
        /// <summary>
        /// Fills a data-recorder record from three sections, which can appear in any order.
        /// BasicInfo holds the record settings plus one group per child element, ReadRule holds one
        /// rule per child, and VarTable holds one variable per child. Everything is written into
        /// the info object the caller supplied, which is added under RecordName once the loop ends.
        /// </summary>
        private void ParseDataRecorderXmlNode(XElement xmlDataRecorder, DataRecorderXmlInfo recorderXml)
        {
            foreach (var childNode in xmlDataRecorder.Elements())
            {

                if (childNode.Name == "BasicInfo")
                {
                    string groupNumStr = GetAttr_t(childNode, "GroupNum");
                    string freq = GetAttr_t(childNode, "Freq");
                    string totalPerGroupStr = GetAttr_t(childNode, "VarTotalPerGroup");
                    string type = GetAttr_t(childNode, "Type");

                    // -1 marks an absent GroupNum or VarTotalPerGroup. A value that is present but
                    // not numeric becomes 0, because int.TryParse writes 0 to its out argument
                    // when it fails.
                    int groupNum = -1;
                    int totalPerGroup = -1;
                    if (groupNumStr != null)
                    {
                        int.TryParse(groupNumStr, out groupNum);
                    }
                    if (totalPerGroupStr != null)
                    {
                        int.TryParse(totalPerGroupStr, out totalPerGroup);
                    }

                    // The command code is converted from the raw Code text by ConvertCommCode.
                    recorderXml.BasicInfo.Code = ConvertCommCode(GetAttr_t(childNode, "Code"));
                    recorderXml.BasicInfo.GroupNum = groupNum;
                    recorderXml.BasicInfo.VarTotalPerGroup = totalPerGroup;
                    // Freq is optional and names a register; Frequency is kept as its raw string.
                    recorderXml.BasicInfo.FreqReg = string.IsNullOrEmpty(freq) ? null : QueryRegByRegNameWithPrefix(freq);
                    recorderXml.BasicInfo.Frequency = GetAttr_t(childNode, "Frequency");

                    var totalStr = GetAttr_t(childNode, "Total");
                    // Total defaults to 1 when absent. When present it goes through int.Parse, so
                    // a value like "abc" throws a FormatException that no catch in this parser
                    // stops.
                    recorderXml.BasicInfo.RecordTotal = string.IsNullOrEmpty(totalStr) ? 1 : int.Parse(totalStr);
                    var endianStr = GetAttr_t(childNode, "Endianness");
                    // Endianness and VarOptional default to 0 when absent, and when present they
                    // are parsed just as strictly as Total.
                    recorderXml.BasicInfo.Endianness = string.IsNullOrEmpty(endianStr)?0:int.Parse(endianStr);

                    var varOptionalStr = GetAttr_t(childNode, "VarOptional");
                    recorderXml.BasicInfo.VarOptional = string.IsNullOrEmpty(varOptionalStr) ? 0 : int.Parse(varOptionalStr);


                    // The allowed list is picked by the runtime class of recorderXml. A
                    // DataRecorderXmlInfo accepts the DataRecorder names plus SimpleRecorder,
                    // FaultRecord and AuditRecord; an EnergyBillXmlInfo accepts only the
                    // EnergyBill names. This check runs after the fields above are written, so a
                    // bad Type still throws after they are set.
                    if (string.IsNullOrWhiteSpace(type) ||
                        !CheckRecordDataType(recorderXml.GetType(), type))
                    {
                        throw new Exception("定时记录数据类型参数Type为空或配置错误");
                    }
                    recorderXml.BasicInfo.Type = type;
                    // RecordName follows Type, and it is the key used when the record is added at
                    // the end of the method.
                    recorderXml.RecordName = type;

                    //加载Group配置
                    foreach (var groupNode in childNode.Elements())
                    {
                        // Every child element of BasicInfo is treated as a group and appended in
                        // document order.
                        recorderXml.BasicInfo.GroupLst.Add(ParseRecorderGroupXle(groupNode));
                    }
                    continue;
                }
                if (childNode.Name == "ReadRule")
                {
                    foreach (XElement ruleNode in childNode.Elements())
                    {
                        // Each child of ReadRule becomes one rule, appended in document order.
                        recorderXml.BasicInfo.ReadRuleLst.Add(ParseReadRuleXle(ruleNode));
                    }
                    continue;
                }
                if (childNode.Name == "VarTable")
                {
                    foreach (var varNode in childNode.Elements())
                    {
                        // Each child of VarTable becomes one recorder variable, in document order.
                        recorderXml.RecordVarLst.Add(ParseRecoderVarXle(varNode));
                    }
                    continue;
                }
            }
            RecordXmlInfo.Add(recorderXml.RecordName, recorderXml);
        }
        /// <summary>
        /// Reuses the SOE command-map type, with a wider ReadFunc attribute set and a ParseTable
        /// whose rows carry no DPI or description text. ReadFunc's Type is checked against the
        /// DataRecorderXmlInfo list, which includes "SimpleRecorder".
        /// </summary>
        private void ParseSimpleRecorderXmlNode(XElement xmlDataRecorder, SOEXmlInfo recorderXml)
        {
            // Replaces whatever command map the info object carried, so everything this parser
            // produces goes into a fresh XmlParseSOECommandMap.
            recorderXml.RecordExecCmdMap = new XmlParseSOECommandMap();
            foreach (var childNode in xmlDataRecorder.Elements())
            {
                XmlParseSOECommandMap soeCmdMap = (recorderXml.RecordExecCmdMap as XmlParseSOECommandMap);
                if (childNode.Name == "ReadFunc")
                {
                    if (!ParseSimpleReadFunc(childNode, soeCmdMap))
                    {
                        throw new Exception("解析SimpleRecorder读函数XML节点失败");
                    }
                    continue;
                }
                if (childNode.Name == "ParseTable")
                {
                    soeCmdMap.RecordVarLst = new List<IRecordVar>();
                    if (!ParseSimpleTable(childNode, soeCmdMap.RecordVarLst))
                    {
                        throw new Exception("解析SimpleRecorder解析表XML节点失败");
                    }
                    continue;
                }
                
            }
            // Read after all children so the Type from ReadFunc is used whatever the child order.
            recorderXml.RecordName = recorderXml.RecordExecCmdMap.BasicInfo.Type;
            RecordXmlInfo.Add(recorderXml.RecordName, recorderXml);
        }
        /// <summary>
        /// Fault records pair a ReadFunc with up to four other sections. ReadFunc and FileRead both
        /// set FileName and replace ExtendRegs, so when both are present the later element in the
        /// document decides those fields. As elsewhere, a helper returning false becomes an
        /// exception naming the section.
        /// </summary>
        private void ParseFaultRecorderXmlNode(XElement xmlDataRecorder, SOEXmlInfo recorderXml)
        {
            recorderXml.RecordExecCmdMap = new XmlParseFaultCommandMap();
            foreach (var childNode in xmlDataRecorder.Elements())
            {
                XmlParseFaultCommandMap soeCmdMap = (recorderXml.RecordExecCmdMap as XmlParseFaultCommandMap);
                if (childNode.Name == "ReadFunc")
                {
                    if (!ParseFaultReadFunc(childNode, soeCmdMap))
                    {
                        throw new Exception("解析FaultRecorder读函数XML节点失败");
                    }
                    continue;
                }
                if (childNode.Name == "FileParseTable")
                {
                    // This ParseFaultTable overload takes the command map, so the table's children
                    // become read functions with base address 0, making each Addr absolute.
                    if (!ParseFaultTable(childNode,soeCmdMap))
                    {
                        throw new Exception("解析FaultRecorder解析表FileParseTable节点失败");
                    }                    
                    continue;
                }
                if (childNode.Name == "EventTable")
                {
                    soeCmdMap.RecordVarLst = new List<IRecordVar>();
                    // This overload takes a list, so the same method name here builds event rows
                    // keyed by Class instead of read functions.
                    if (!ParseFaultTable(childNode,soeCmdMap.RecordVarLst))
                    {
                        throw new Exception("解析FaultRecorder解析表EventTable节点失败");
                    }
                    continue;
                }
                if (childNode.Name == "ParamTable")
                {
                    soeCmdMap.RecordParamVarLst = new List<IRecordVar>();
                    // Parameter rows need both an integer Class and a numeric Mag; see
                    // ParseFaultParamTable.
                    if (!ParseFaultParamTable(childNode, soeCmdMap.RecordParamVarLst))
                    {
                        throw new Exception("解析FaultRecorder解析表ParamTable节点失败");
                    }
                    continue;
                }
                if (childNode.Name == "FileRead")
                {
                    if (!ParseFaultFileRead(childNode, soeCmdMap))
                    {
                        throw new Exception("解析FaultRecorder解析FileRead节点失败");
                    }
                    continue;
                }
            }
            recorderXml.RecordName = recorderXml.RecordExecCmdMap.BasicInfo.Type;
            RecordXmlInfo.Add(recorderXml.RecordName, recorderXml);
        }
        /// <summary>
        /// Audit records use their own command map. Four code, task, user and result lists are
        /// built by ParseAuditTable. The parameter list is built by the list overload of
        /// ParseFaultTable, which, unlike ParseAuditTable, keeps each row's Type and DPI.
        /// </summary>
        private void ParseAuditRecorderXmlNode(XElement xmlDataRecorder, SOEXmlInfo recorderXml)
        {
            recorderXml.RecordExecCmdMap = new XmlParseAuditCommandMap();
            foreach (var childNode in xmlDataRecorder.Elements())
            {
                XmlParseAuditCommandMap soeCmdMap = (recorderXml.RecordExecCmdMap as XmlParseAuditCommandMap);
                if (childNode.Name == "ReadFunc")
                {
                    if (!ParseAuditReadFunc(childNode, soeCmdMap))
                    {
                        throw new Exception("解析AuditRecord读函数XML节点失败");
                    }
                    continue;
                }
                if (childNode.Name == "CodeParseTable")
                {
                    soeCmdMap.CodeVarLst = new List<IRecordVar>();
                    if (!ParseAuditTable(childNode, soeCmdMap.CodeVarLst))
                    {
                        throw new Exception("解析AuditRecord解析表CodeParseTable节点失败");
                    }
                    continue;
                }
                if (childNode.Name == "TaskParseTable")
                {
                    soeCmdMap.TaskVarLst = new List<IRecordVar>();
                    if (!ParseAuditTable(childNode, soeCmdMap.TaskVarLst))
                    {
                        throw new Exception("解析AuditRecord解析表TaskParseTable节点失败");
                    }
                    continue;
                }
                if (childNode.Name == "UserParseTable")
                {
                    soeCmdMap.UserVarLst = new List<IRecordVar>();
                    if (!ParseAuditTable(childNode, soeCmdMap.UserVarLst))
                    {
                        throw new Exception("解析AuditRecord解析表UserParseTable节点失败");
                    }
                    continue;
                }
                if (childNode.Name == "ResultTable")
                {
                    soeCmdMap.ResultVarLst = new List<IRecordVar>();
                    if (!ParseAuditTable(childNode, soeCmdMap.ResultVarLst))
                    {
                        throw new Exception("解析AuditRecord解析表ResultTable节点失败");
                    }
                    continue;
                }
                if (childNode.Name == "ParamParseTable")
                {
                    soeCmdMap.RecordVarLst = new List<IRecordVar>();
                    if (!ParseFaultTable(childNode, soeCmdMap.RecordVarLst))
                    {
                        throw new Exception("解析AuditRecord解析表ParamParseTable节点失败");
                    }
                    continue;
                }
            }
            recorderXml.RecordName = recorderXml.RecordExecCmdMap.BasicInfo.Type;
            RecordXmlInfo.Add(recorderXml.RecordName, recorderXml);
        }
        
      

        #region ParseXmlTreeNode...
        private void ParseRecordChildXle(XElement childXle, XmlParseRecordCommandMap parseRecordCmd)
        {
            foreach (XElement childNode in childXle.Elements())
            {
                if (childNode.Name == "ReadFunc")
                {
                    if (!ParseReadFunc(childNode, parseRecordCmd))
                    {
                        throw new Exception("解析读函数XML节点失败");
                    }
                    continue;
                }
                if (childNode.Name == "VarTable")
                {
                    parseRecordCmd.RecordVarLst = new List<IRecordVar>();
                    if (!ParseRecordVarTable(childNode, parseRecordCmd.RecordVarLst))
                    {
                        throw new Exception("解析记录变量XML节点失败");
                    }
                    continue;
                }

            }
        }

        /// <summary>
        /// Fills a command map from a ReadFunc element. Attributes go into BasicInfo through the
        /// label map, and each child element becomes a register-read function at AddrStart plus its
        /// Addr. An element with no attributes is accepted and leaves BasicInfo and FunNode
        /// untouched. Every failure inside, including a bad Type, an unknown register or a function
        /// name the map rejects, is caught and reported as false.
        /// </summary>
        private bool ParseReadFunc(XElement xmlReadFunc, XmlParseRecordCommandMap readCmdMap)
        {
            if (xmlReadFunc == null)
            {
                return false;
            }
            if (!xmlReadFunc.HasAttributes)
            {
                return true;
            }

            //解析器支持的ReadFunc属性配置
            List<string> nodeLabelLst = new List<string> { "AddrStart", "Total", "Code", "Type", "RegNumOne", "TotalPointer" };

            //提取配置
            try
            {

                //提取属性公共节点配置
                ParseRecordBasicInfo(readCmdMap.BasicInfo, xmlReadFunc, nodeLabelLst);

                // Type must match an SOE name exactly or fit the "550SOE*" prefix pattern. So
                // "550SOEA" passes, but "PQLOGX" fails because "PQLOG" has no wildcard.
                if (string.IsNullOrWhiteSpace(readCmdMap.BasicInfo.Type) || !CheckRecordDataType(typeof(SOEXmlInfo), readCmdMap.BasicInfo.Type))
                {
                    throw new Exception("SOE数据类型参数Type为空或配置错误");
                }

                //遍历解析读函数节点
                ParseRecordFuncNode(xmlReadFunc, readCmdMap, readCmdMap.BasicInfo.AddrStart);
                


                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// Each child row needs integer Class and SubClass attributes. The first row that lacks
        /// them stops the scan and returns false, and rows already added stay in the list. DPI and
        /// Desc are split on commas, and the row's own child elements become its value-decoding
        /// configs through ParseRecordValConfig.
        /// </summary>
        private bool ParseSOETable(XElement xmlSOETable, List<IRecordVar> soeParseLst)
        {
            if (xmlSOETable == null)
            {
                return false;
            }

            //分析表格配置
            foreach (XElement childNode in xmlSOETable.Elements())
            {
                int cls = -1;
                int subCls = -1;

                // The && short-circuits, so SubClass is read only when Class parsed.
                if (int.TryParse(GetAttr_t(childNode, "Class"), out cls) && int.TryParse(GetAttr_t(childNode, "SubClass"), out subCls))
                {
                    List<string> dpiLst = new List<string>();
                    List<string> descLst = new List<string>();

                    dpiLst.AddRange(GetAttr_t(childNode, "DPI").Split(','));
                    descLst.AddRange(GetAttr_t(childNode, "Desc").Split(',')); 
                    soeParseLst.Add(new SOEParseTable_DLT645(cls, subCls, GetAttr_t(childNode, "Type"), ParseRecordValConfig(childNode), dpiLst, descLst));
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Follows the same flow as ParseReadFunc. The attribute set adds WritePointer, Frequency,
        /// Interval, IntervalUnit and BufferCount, and Type is validated against the
        /// DataRecorderXmlInfo list rather than the SOE list.
        /// </summary>
        private bool ParseSimpleReadFunc(XElement xmlReadFunc, XmlParseRecordCommandMap readCmdMap)
        {
            if (xmlReadFunc == null)
            {
                return false;
            }
            if (!xmlReadFunc.HasAttributes)
            {
                return true;
            }

            //解析器支持的ReadFunc属性配置
            List<string> nodeLabelLst = new List<string> {"AddrStart", "Total", "Code", "Type", "RegNumOne", "TotalPointer", "WritePointer", "Frequency", "Interval", "IntervalUnit", "BufferCount"};

            //提取配置
            try
            {

                //提取属性公共节点配置
                ParseRecordBasicInfo(readCmdMap.BasicInfo, xmlReadFunc, nodeLabelLst);

                if (string.IsNullOrWhiteSpace(readCmdMap.BasicInfo.Type) || !CheckRecordDataType(typeof(DataRecorderXmlInfo), readCmdMap.BasicInfo.Type))
                {
                    throw new Exception("Simple数据类型参数Type为空或配置错误");
                }

                //遍历解析读函数节点
                ParseRecordFuncNode(xmlReadFunc, readCmdMap, readCmdMap.BasicInfo.AddrStart);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Works like ParseSOETable, except each row gets a one-element DPI list and a one-element
        /// description list, each holding an empty string. The DPI and Desc attributes are not read
        /// at all.
        /// </summary>
        private bool ParseSimpleTable(XElement xmlSimpleTable, List<IRecordVar> simpleParseLst)
        {
            if (xmlSimpleTable == null)
            {
                return false;
            }

            //分析表格配置
            foreach (XElement childNode in xmlSimpleTable.Elements())
            {
                int cls = -1;
                int subCls = -1;

                if (int.TryParse(GetAttr_t(childNode, "Class"), out cls) && int.TryParse(GetAttr_t(childNode, "SubClass"), out subCls))
                {
                    List<string> dpiLst = new List<string>{""};
                    List<string> descLst = new List<string>{""};
                    simpleParseLst.Add(new SOEParseTable_DLT645(cls, subCls, GetAttr_t(childNode, "Type"), ParseRecordValConfig(childNode), dpiLst, descLst));
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Reads a fault ReadFunc in stages: the common attributes first; then either WritePointer
        /// or a FileName pattern; then the optional channel and DataMode groups; and finally one
        /// extra register per child element. Each stage reuses ParseRecordBasicInfo with a small
        /// label list, so an optional group is read only when its lead attribute is present.
        /// </summary>
        private bool ParseFaultReadFunc(XElement xmlReadFunc, XmlParseFaultCommandMap readCmdMap)
        {
            if (xmlReadFunc == null)
            {
                return false;
            }
            if (!xmlReadFunc.HasAttributes)
            {
                return true;
            }

            //解析器支持的ReadFunc属性配置
            List<string> nodeLabelLst = new List<string> { "AddrStart", "Total", "Code", "Type", "TotalPointer", "Frequency", "DurationBeforeFailure", "Interval", "IntervalUnit"};

            //提取配置
            try
            {

                //提取属性公共节点配置
                ParseRecordBasicInfo(readCmdMap.BasicInfo, xmlReadFunc, nodeLabelLst);

                if (string.IsNullOrWhiteSpace(readCmdMap.BasicInfo.Type) || !CheckRecordDataType(typeof(DataRecorderXmlInfo), readCmdMap.BasicInfo.Type))
                {
                    throw new Exception("故障录波数据类型参数Type为空或配置错误");
                }

                // A non-blank WritePointer is stored as WritePointerReg and file-name generation
                // is skipped. Without it, FileName must hold a valid "$(start,format)" pattern or
                // the method returns false.
                if (!string.IsNullOrWhiteSpace(GetAttr_t(xmlReadFunc, "WritePointer")))
                {
                    ParseRecordBasicInfo(readCmdMap.BasicInfo, xmlReadFunc,
                                              new List<string>
                                              {
                                                  "WritePointer"
                                              });
                }
                else
                {
                    var fileNameFormat = GetAttr_t(xmlReadFunc, "FileName");
                    var fileNameStr = "";
                    // RecordTotal has to be set by the first ParseRecordBasicInfo call, because it
                    // fixes how many names are generated. FileName "F$(0,{0:D2})" with Total 3
                    // yields the list F00, F01, F02.
                    if (!ParseFaultFileName(fileNameFormat,readCmdMap.BasicInfo.RecordTotal,out fileNameStr))
                    {
                        return false;
                    }
                    readCmdMap.BasicInfo.FileName = fileNameStr.Split(';').ToList();
                }
                // ChannelOffset, MaxChannelIndex and MinChannelIndex are read only together with
                // WriteChannelPointer, as one group.
                if (!string.IsNullOrWhiteSpace(GetAttr_t(xmlReadFunc, "WriteChannelPointer")))
                {
                    ParseRecordBasicInfo(readCmdMap.BasicInfo, xmlReadFunc,
                                              new List<string>
                                              {
                                                  "WriteChannelPointer",
                                                  "ChannelOffset",
                                                  "MaxChannelIndex",
                                                  "MinChannelIndex"
                                              });
                }
                if (!string.IsNullOrWhiteSpace(GetAttr_t(xmlReadFunc, "DataMode")))
                {
                    ParseRecordBasicInfo(readCmdMap.BasicInfo, xmlReadFunc,
                                              new List<string>
                                              {
                                                  "DataMode"
                                              });
                }
                // A new dictionary on every call. Each child element's name is the key and the
                // register named by its Reg attribute is the value, so two children with the same
                // name make Add throw and the method return false.
                readCmdMap.BasicInfo.ExtendRegs = new Dictionary<string, RegisterBase>();
                foreach (var childNode in xmlReadFunc.Elements())
                {
                    readCmdMap.BasicInfo.ExtendRegs.Add(childNode.Name.ToString(), QueryRegByRegNameWithPrefix(GetAttr_t(childNode, "Reg")));
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Appends the table's children to FunNode as read functions based at address 0. Exceptions
        /// from ParseRecordFuncNode are not caught here, so they pass through the fault node parser
        /// and out of Parse.
        /// </summary>
        private bool ParseFaultTable(XElement xmlReadFunc, XmlParseFaultCommandMap readCmdMap)
        {
            if (xmlReadFunc == null)
            {
                return false;
            }

            //遍历解析读函数节点
            ParseRecordFuncNode(xmlReadFunc, readCmdMap, 0);

            return true;
        }
        /// <summary>
        /// Builds event rows from children that have an integer Class. SubClass is fixed at 0 and
        /// the value-config list is empty. DPI is optional, while Desc is always split on commas.
        /// </summary>
        private bool ParseFaultTable(XElement xmlEventTable, List<IRecordVar> eventParseLst)
        {
            if (xmlEventTable == null)
            {
                return false;
            }

            //分析表格配置
            foreach (XElement childNode in xmlEventTable.Elements())
            {
                int cls = -1;

                if (int.TryParse(GetAttr_t(childNode, "Class"), out cls))
                {
                    List<string> dpiLst = new List<string>();
                    List<string> descLst = new List<string>();
                    List<RecordValueRawConfig> emptyLst = new List<RecordValueRawConfig>();
                    descLst.AddRange(GetAttr_t(childNode, "Desc").Split(','));
                    if (!string.IsNullOrWhiteSpace(GetAttr_t(childNode, "DPI")))
                    {
                        dpiLst.AddRange(GetAttr_t(childNode, "DPI").Split(','));
                    }
                    eventParseLst.Add(new SOEParseTable(cls, 0, GetAttr_t(childNode, "Type"), emptyLst, dpiLst, descLst));
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Each row needs an integer Class and a float Mag; if either fails to parse, the method
        /// returns false at that row. Desc is split on commas, and Unit is kept as text.
        /// </summary>
        private bool ParseFaultParamTable(XElement xmlEventTable, List<IRecordVar> eventParseLst)
        {
            if (xmlEventTable == null)
            {
                return false;
            }

            //分析表格配置
            foreach (XElement childNode in xmlEventTable.Elements())
            {
                int cls = -1;
                float mag = 1;

                if (int.TryParse(GetAttr_t(childNode, "Class"), out cls) && float.TryParse(GetAttr_t(childNode, "Mag"), out mag))
                {
                    List<string> descLst = new List<string>();
                    descLst.AddRange(GetAttr_t(childNode, "Desc").Split(','));
                    string unit = GetAttr_t(childNode, "Unit");
                    eventParseLst.Add(new FaultRecordParamParseTable(cls, mag, unit, descLst));
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Configures a fault record that is read from files. FileMode is forced to "FromFile",
        /// TotalPointer must resolve to a register, and FileNameRule is stored unexpanded as the
        /// only FileName entry once its shape passes VerifyFileNameRule. As with ReadFunc, an
        /// element without attributes is accepted with no changes, and any failure becomes false.
        /// </summary>
        private bool ParseFaultFileRead(XElement xmlReadFunc, XmlParseFaultCommandMap readCmdMap)
        {
            if (xmlReadFunc == null)
            {
                return false;
            }

            if (!xmlReadFunc.HasAttributes)
            {
                return true;
            }

            //解析器支持的ReadFunc属性配置
            List<string> nodeLabelLst = new List<string>{"Type", "Code", "Total", "TotalPointer", "FileNameRule"};

            try
            {
                //提取属性公共节点配置
                ParseRecordBasicInfo(readCmdMap.BasicInfo, xmlReadFunc, nodeLabelLst);
                readCmdMap.BasicInfo.FileMode = "FromFile";
                if (string.IsNullOrWhiteSpace(readCmdMap.BasicInfo.Type) || !CheckRecordDataType(typeof(DataRecorderXmlInfo), readCmdMap.BasicInfo.Type))
                {
                    throw new Exception("故障录波数据类型参数Type为空或配置错误");
                }
                
                // QueryRegByRegNameWithPrefix never returns null, so this line makes TotalPointer
                // mandatory for FileRead.
                readCmdMap.BasicInfo.TotalPointerReg = QueryRegByRegNameWithPrefix(GetAttr_t(xmlReadFunc, "TotalPointer"));
                var ruleStr = GetAttr_t(xmlReadFunc, "FileNameRule");
                if (!VerifyFileNameRule(ruleStr))
                {
                    throw new Exception("故障录波数据类型参数FileNameRule为空或配置错误");
                }
                // Unlike the ReadFunc path, the rule is not expanded into one name per record.
                readCmdMap.BasicInfo.FileName = new List<string>{ ruleStr};
                // Replaces any ExtendRegs that a ReadFunc element earlier in the same record had
                // set.
                readCmdMap.BasicInfo.ExtendRegs = new Dictionary<string, RegisterBase>();
                foreach (var childNode in xmlReadFunc.Elements())
                {
                    readCmdMap.BasicInfo.ExtendRegs.Add(childNode.Name.ToString(), QueryRegByRegNameWithPrefix(GetAttr_t(childNode, "Reg")));
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Checks only the shape of the rule. Taking the first "$" as position p, the characters at
        /// p+2 and p+5 must exist, and the one at p+5 must be a decimal digit. Example: in
        /// "WAVE$(0,{4})" the character at p+5 is '4'. A null or short rule, or a rule with no "$",
        /// fails.
        /// </summary>
        private bool VerifyFileNameRule(string rule)
        {
            try
            {
                var tmpStr = rule;
                tmpStr.Substring(0,tmpStr.IndexOf("$", StringComparison.Ordinal));
                var formatChar = tmpStr[tmpStr.IndexOf('$') + 2];
                var numStr = tmpStr[tmpStr.IndexOf('$') + 5].ToString();
                var num = Convert.ToInt32(numStr);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Follows the same flow as ParseReadFunc, using the audit command map. Type is checked
        /// against the DataRecorderXmlInfo list, where "AuditRecord" is one of the names.
        /// </summary>
        private bool ParseAuditReadFunc(XElement xmlReadFunc, XmlParseAuditCommandMap readCmdMap)
        {
            if (xmlReadFunc == null)
            {
                return false;
            }
            if (!xmlReadFunc.HasAttributes)
            {
                return true;
            }

            //解析器支持的ReadFunc属性配置
            List<string> nodeLabelLst = new List<string> { "AddrStart", "Total", "Code", "Type", "TotalPointer", "RegNumOne" };

            //提取配置
            try
            {

                //提取属性公共节点配置
                ParseRecordBasicInfo(readCmdMap.BasicInfo, xmlReadFunc, nodeLabelLst);

                if (string.IsNullOrWhiteSpace(readCmdMap.BasicInfo.Type) || !CheckRecordDataType(typeof(DataRecorderXmlInfo), readCmdMap.BasicInfo.Type))
                {
                    throw new Exception("故障录波数据类型参数Type为空或配置错误");
                }

                //遍历解析读函数节点
                ParseRecordFuncNode(xmlReadFunc, readCmdMap, readCmdMap.BasicInfo.AddrStart); 
                
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Rows need only an integer Class. Type is left empty, SubClass is 0, DPI is a single
        /// empty string, and Desc is split on commas.
        /// </summary>
        private bool ParseAuditTable(XElement xmlReadFunc, List<IRecordVar> recordParseLst)
        {
            if (xmlReadFunc == null)
            {
                return false;
            }

            //分析表格配置
            foreach (XElement childNode in xmlReadFunc.Elements())
            {
                int cls = -1;

                if (int.TryParse(GetAttr_t(childNode, "Class"), out cls))
                {
                    List<string> dpiLst = new List<string>{""};
                    List<string> descLst = new List<string>();
                    List<RecordValueRawConfig> emptyLst = new List<RecordValueRawConfig>();
                    descLst.AddRange(GetAttr_t(childNode, "Desc").Split(','));
                    recordParseLst.Add(new SOEParseTable(cls, 0, "", emptyLst, dpiLst, descLst));
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region ParseChildNode...


        /// <summary>
        /// Turns each child of a table row into one value config, in document order. Mag defaults
        /// to 1, ParseType to "normal" and ParseTypeOpts to an empty string.
        /// </summary>
        private List<RecordValueRawConfig_DLT645> ParseRecordValConfig(XElement tableXle)
        {
            List<RecordValueRawConfig_DLT645> cfgLst = new List<RecordValueRawConfig_DLT645>();
            //分析表格子节点
            foreach (XElement childNode in tableXle.Elements())
            {
                string format = GetAttr_t(childNode, "Format");
                string magStr = GetAttr_t(childNode, "Mag");
                string unit = GetAttr_t(childNode, "Unit");
                string desc = GetAttr_t(childNode, "Desc");
                string highBitDirection = GetAttr(childNode, "HighBitDirection");
                string isBcd = GetAttr(childNode, "isBcd");
                string parseType = "";
                string parseTypeOpts = "";
                // ParseType and ParseTypeOpts are optional. If reading either one throws,
                // whichever has not been read yet stays empty, and the defaults below apply.
                try
                {
                    parseType = GetAttr_t(childNode, "ParseType");
                    parseTypeOpts = GetAttr_t(childNode, "ParseTypeOpts");
                }
                catch (Exception)
                {
                }

                // A present Mag that fails to parse gives 0, not 1, because float.TryParse
                // overwrites mag on failure. "0.01" gives 0.01, and a blank value keeps 1.
                float mag = 1;
                if (!string.IsNullOrWhiteSpace(magStr))
                {
                    float.TryParse(magStr, out mag);
                }

                RecordValueRawConfig_DLT645 config = new RecordValueRawConfig_DLT645();
                config.Mag = mag;
                config.Unit = unit;
                config.Format = format;
                config.HighBitDirection = highBitDirection;
                config.IsBcd = isBcd;
                if (!string.IsNullOrWhiteSpace(desc))
                {
                    config.DescLst.AddRange(desc.Split(','));
                }
                // An absent or blank ParseType falls back to "normal".
                string parseTypeTmp = "normal";
                if (!string.IsNullOrWhiteSpace(parseType))
                {
                    parseTypeTmp = parseType;
                }
                config.ParseType = parseTypeTmp;

                string parseTypeOptsTmp = "";
                if (!string.IsNullOrWhiteSpace(parseTypeOpts))
                {
                    parseTypeOptsTmp = parseTypeOpts;
                }
                config.ParseTypeOpts = parseTypeOptsTmp;
                cfgLst.Add(config);
            }
            return cfgLst;
        }
        #endregion

        private bool ParseRecordVarTable(XElement xmlVarTable, List<IRecordVar> varLst)
        {
            if (xmlVarTable == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads one recorder group. Number and AddrStart become ints (-1 if absent, 0 if
        /// unparseable). RecordNum, Interval, IntervalUnit and VarNumPointer are kept as raw
        /// strings. TotalPointer must resolve to a register or the call throws. Each child element
        /// adds the register named by its Var attribute to VarRegLst, in document order.
        /// </summary>
        private RecorderGroupConfig ParseRecorderGroupXle(XElement xmlGroup)
        {
            RecorderGroupConfig config = new RecorderGroupConfig();
            string numberStr = GetAttr_t(xmlGroup, "Number");
            string startAddrStr = GetAttr_t(xmlGroup, "AddrStart");
            string totalPointer = GetAttr_t(xmlGroup, "TotalPointer");
            string recordNum = GetAttr_t(xmlGroup, "RecordNum");
            string interval = GetAttr_t(xmlGroup, "Interval");
            string unitStr = GetAttr_t(xmlGroup, "IntervalUnit");
            string varNumPointer = GetAttr_t(xmlGroup, "VarNumPointer");
            int num = -1;
            int startAddr = -1;
            if (numberStr != null)
            {
                int.TryParse(numberStr, out num);
            }
            if (startAddrStr != null)
            {
                int.TryParse(startAddrStr, out startAddr);
            }
            config.Number = num;
            config.AddrStart = startAddr;
            config.IntervalUnit = unitStr;
            config.TotalPointerReg = QueryRegByRegNameWithPrefix(totalPointer);
            config.RecordNum = recordNum;
            config.Interval = interval;
            config.VarNumPointer = varNumPointer;
            foreach (XElement varNode in xmlGroup.Elements())
            {
                string varReg = GetAttr_t(varNode, "Var");
                config.VarRegLst.Add(QueryRegByRegNameWithPrefix(varReg));
            }
            return config;
        }

        /// <summary>
        /// Reads one read rule. Addr is -1 when absent and 0 when unparseable. RW, Property and
        /// Type are converted by the matching Convert helpers, and Desc is kept as text.
        /// </summary>
        private ReadRuleInfo ParseReadRuleXle(XElement xmlRule)
        {
            ReadRuleInfo config = new ReadRuleInfo();
            string addrStr = GetAttr_t(xmlRule, "Addr");
            string rwStr = GetAttr_t(xmlRule, "RW");
            string type = GetAttr_t(xmlRule, "Type");
            string propertyStr = GetAttr_t(xmlRule, "Property");
            int addr = -1;
            if (addrStr != null)
            {
                int.TryParse(addrStr, out addr);
            }
            config.Addr = addr;
            config.AccessType = ConvertRegRWType(rwStr);
            config.RuleProperty = ConvertReadRuleProperty(propertyStr);
            config.DataType = ConvertVarType(type);
            config.Desc = GetAttr_t(xmlRule, "Desc");
            return config;
        }

        /// <summary>
        /// Defaults are ID -1, Invalid 0 and Mag 1 when the attribute is absent. Any number that is
        /// present but unparseable becomes 0, because TryParse overwrites its out argument.
        /// </summary>
        private DataRecorderVar ParseRecoderVarXle(XElement xmlVar)
        {
            DataRecorderVar var = new DataRecorderVar();
            string idStr = GetAttr_t(xmlVar, "ID");
            string magStr = GetAttr_t(xmlVar, "Mag");
            var invalidStr = GetAttr_t(xmlVar, "Invalid");
            string type = GetAttr_t(xmlVar, "Type");
            string formStr = GetAttr_t(xmlVar, "Format");
            string unitStr = GetAttr_t(xmlVar, "Unit");
            int id = -1;
            int invalid = 0;
            double mag = 1;
            if (idStr != null)
            {
                int.TryParse(idStr, out id);
            }
            if (invalidStr != null)
            {
                int.TryParse(invalidStr, out invalid);
            }
            if (magStr != null)
            {
                double.TryParse(magStr, out mag);
            }
            var.ID = id;
            var.Invalid = invalid;
            var.Mag = mag;
            var.Format = formStr;
            var.DataType = ConvertVarType(type);
            var.Name = GetAttr_t(xmlVar, "Name");
            var.Unit = unitStr;
            return var;
        }
    
        #region Utilities..
        /// <summary>
        /// Splits a prefixed name through verify_ and resolves it only when the prefix equals "Reg"
        /// exactly, using ordinal comparison; the index part is ignored. It never returns null: any
        /// other prefix, or a register name that is not found, throws an Exception naming the
        /// input. That is why callers with optional register attributes check for empty values
        /// before calling it.
        /// </summary>
        private RegisterBase QueryRegByRegNameWithPrefix(string regNameWithPrefix)
        {
            RegisterBase reg = null;
            string regPrefix = "";
            string regName = "";
            int index = -1;
            verify_.VerifySplitRegVar(regNameWithPrefix, ref regPrefix, ref regName, ref index);
            if (regPrefix.Equals("Reg"))
            {
                reg = regInfo_.GetRegister(regName);
            }
            if (reg == null)
            {
                throw new Exception("查询寄存器" + regNameWithPrefix + "实体对象失败");
            }
            return reg;
        }

        /// <summary>
        /// Copies each listed attribute into the RecordBasicInfo property that _labelPropertyDict
        /// names for it, e.g. the "Total" attribute into RecordTotal and "RegNumOne" into
        /// RegNumPerRecord. A label missing from that map throws KeyNotFoundException. A mapped
        /// name with no matching property is skipped.
        /// </summary>
        private void ParseRecordBasicInfo(RecordBasicInfo obj, XElement xmlReadFunc, List<string> labelLst)
        {
            //按照标签存入对象属性
            foreach (string opsLabel in labelLst)
            {
                object valueObj = null;
                var property = obj.GetType().GetProperty(_labelPropertyDict[opsLabel]);
                if (property != null)
                {
                    string valueStr = GetAttr_t(xmlReadFunc, opsLabel);
                    // int properties use int.Parse, so a missing or non-numeric attribute throws.
                    // The string test that follows is a separate if, but none of its branches
                    // match an int property, so the parsed value survives.
                    if (property.PropertyType == typeof(int))
                    {
                        valueObj = int.Parse(valueStr);
                    }
                    if (property.PropertyType == typeof(string))
                    {
                        // If the attribute value is null, valueObj stays null, so the string
                        // property keeps its previous value instead of being cleared.
                        valueObj = (string)valueStr;    
                    }
                    else if (property.PropertyType == typeof(RegisterBase))
                    {
                        // Register properties must resolve, or the lookup throws.
                        valueObj = QueryRegByRegNameWithPrefix(valueStr);
                    }
                    else if (property.PropertyType == typeof(CommCode))
                    {
                        valueObj = ConvertCommCode(valueStr);
                    }
                    // Properties of any type other than int, string, RegisterBase or CommCode are
                    // never written.
                    if (valueObj != null)
                    {
                        property.SetValue(obj, valueObj, null);
                    }
                }
            }
        }

        /// <summary>
        /// Turns each child of a ReadFunc-style element into an XMLFunction_ReadRegAddr whose
        /// address is addrStart plus the child's Addr. With AddrStart 256 and Addr "4", the
        /// function reads address 260.
        /// </summary>
        private void ParseRecordFuncNode(XElement xmlReadFunc, XmlParseRecordCommandMap readCmdMap, int addrStart)
        {
            //遍历解析读函数节点
            foreach (XElement childNode in xmlReadFunc.Elements())
            {
                string message = GetAttr_t(childNode, "Msg");
                string nodeName = childNode.Name.ToString();
                string addrStr = GetAttr_t(childNode, "Addr");
                // A child with no Addr keeps -1, so it reads addrStart - 1. An Addr that fails to
                // parse becomes 0.
                int addr = -1;
                if (addrStr != null)
                {
                    int.TryParse(addrStr, out addr);
                }

                // A child name the command map does not allow throws, naming both the child and
                // the map's Type.
                if (!readCmdMap.XmlFuncCheck(nodeName))
                {
                    throw new Exception(nodeName + "不能在" + readCmdMap.Type + "中调用");
                }

                XMLFunctionBase functionObj = new XMLFunction_ReadRegAddr("True", message, addrStart + addr,true);
                // Children for which XMLNode2FuncNode returns false are dropped without any error.
                if (functionObj.XMLNode2FuncNode(childNode, verify_))
                {
                    readCmdMap.FunNode.Add(functionObj);
                }
            }            
        }
        /// <summary>
        /// Expands a pattern of the form prefix$(start,format)suffix into Total file names joined
        /// by ';'. Trace for "WAVE$(1,{0:D3}).dat" with Total 3: fmtStr is "1,{0:D3}", the template
        /// becomes "WAVE$.dat", and indexes 1 to 3 give "WAVE001.dat;WAVE002.dat;WAVE003.dat".
        /// </summary>
        private bool ParseFaultFileName(string nameFormat, int totalCount, out string parsedFileNames)
        {
            parsedFileNames = "";

            if (!nameFormat.Contains("$(") || !nameFormat.Contains(")"))
            {
                return false;
            }
            var index1 = nameFormat.IndexOf("$(");
            // The search starts at "$(", so a ')' that appears only before it fails here even
            // though the Contains check passed.
            var index2 = nameFormat.IndexOf(')',index1);
            if (index2==-1)
            {
                return false;
            }
            var fmtStr = nameFormat.Substring(index1+2, index2-index1-2);
            // Removes "(start,format)" but keeps the '$', which Replace later swaps for each
            // formatted index.
            var  originFileName = nameFormat.Remove(index1 + 1, index2-index1);
            var fmtSplitStr = fmtStr.Split(',');
            // A format with its own comma, such as "{0,3}", splits into three parts and is
            // rejected.
            if (fmtSplitStr.Length!=2)
            {
                return false;
            }
            // A non-numeric start throws here, and ParseFaultReadFunc's catch turns that into
            // false.
            var listStart = int.Parse(fmtSplitStr[0]);
            for (var fileIndex = listStart; fileIndex < totalCount+listStart;fileIndex++ )
            {
                var parsedIndex = string.Format(fmtSplitStr[1], fileIndex);
                // Replace substitutes every '$' left in the template, including any in the prefix
                // or suffix.
                parsedFileNames += originFileName.Replace("$", parsedIndex) + ";";
            }
            // Drops the trailing ';'. With a total of 0 the string is empty and Remove throws,
            // which the caller's catch also reports as false.
            parsedFileNames = parsedFileNames.Remove(parsedFileNames.Length-1);
            return true;
        }
        /// <summary>
        /// Looks up the allowed names by exact Type key, so a class without its own entry gets
        /// false. An entry containing '*' is a prefix pattern: "550SOE*" matches any name starting
        /// with "550SOE", including "550SOE" itself. Every other entry needs an exact,
        /// case-sensitive match.
        /// </summary>
        private bool CheckRecordDataType(Type type, string typeName)
        {
            if (_avaliableDataTypeDictionary.ContainsKey(type))
            {
                return _avaliableDataTypeDictionary[type].Count(o => o == typeName || (o.Contains("*") && typeName.StartsWith(o.Replace("*", ""))))>=1;
            }
            return false;
        }
        #endregion


    }
}
