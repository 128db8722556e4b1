/*
 * Reads a device-model XML document and turns each recognised record section under the root into a
 * RecordXmlInfoBase entry in RecordXmlInfo, keyed by the record's Type value. Parse walks the
 * root's children in document order. Option blocks fill a parser-level enum table that later value
 * configurations look up by name, and each record element goes to a section parser that builds a
 * command map. The section parsers share a few helpers: reflection-based copying of attributes
 * into RecordBasicInfo, register lookup through RegisterInfo, read-function node building, and
 * checking Type values against a per-class whitelist. A helper failure surfaces either as a false
 * return that the caller rethrows as an exception, or as an exception that leaves Parse directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.SupportPackage.Src.Util;

namespace GARDERA.DRALAVIA.SupportPackage.Src.XmlParser {
    /// <summary>
    /// RecordXmlInfo maps each record's Type to its parsed info. The private option table maps an
    /// option name to its key-to-value pairs. The label table maps an XML attribute label to a
    /// RecordBasicInfo property, sometimes under another name (Total → RecordTotal, RegNumOne →
    /// RegNumPerRecord). Both dictionaries only grow during Parse and nothing here clears them, so
    /// a repeated option name or record Type throws on the duplicate key.
    /// </summary>
    public class XmlParser_RecordDataInfo : XmlParser_DeviceModelBase {
        /// <summary>
        ///     获得解析后的数据记录相关数据
        /// </summary>
        public Dictionary<string, RecordXmlInfoBase> RecordXmlInfo;

        /// <summary>
        ///     枚举字典，临时保存枚举解析
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, long>> _enumConfigOptDict =
            new Dictionary<string, Dictionary<string, long>>();

        /// <summary>
        ///     属性映射字典，xml的属性label名映射到类属性名
        /// </summary>
        private readonly Dictionary<string, string> _labelPropertyDict = new Dictionary<string, string> {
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
            {"Tag", "Tag"},
            {"Mode", "Mode"},
            {"RecordPerTime", "RecordPerTime"}
        };

        /// <summary>
        /// Whitelist of allowed Type values per record info class, read by CheckRecordDataType. An
        /// entry ending in '*' is a prefix pattern: "FaultRecord*" admits "FaultRecord2", and
        /// "550SOE*" admits any Type that starts with "550SOE". The simple, fault and audit
        /// read-function parsers check against DataRecorderXmlInfo's list even though their records
        /// are SOEXmlInfo objects, so their Type values must be listed under DataRecorderXmlInfo.
        /// </summary>
        private readonly Dictionary<Type, List<string>> _avaliableDataTypeDictionary =
            new Dictionary<Type, List<string>> {
                {
                    typeof(SOEXmlInfo),
                    new List<string> { "SOE", "SOEEx1", "SOEEx2", "SOEEx3", "550SOE*", "PQLOG"}
                },
                {
                    typeof(MaxDemandXmlInfo),
                    new List<string> {
                        "ThisMaxDemand", "ThisMaxDemandEx1", "ThisMaxDemandEx2",
                        "ThisMaxDemandEx3", "LastMaxDemand", "LastMaxDemandEx1", "LastMaxDemandEx2",
                        "LastMaxDemandEx3"
                    }
                },
                {
                    typeof(MaxMinLogXmlInfo),
                    new List<string> {
                        "ThisMaxLog", "ThisMaxLogEx1", "ThisMaxLogEx2", "ThisMaxLogEx3", "ThisMinLog",
                        "ThisMinLogEx1", "ThisMinLogEx2", "ThisMinLogEx3", "LastMaxLog",
                        "LastMaxLogEx1", "LastMaxLogEx2", "LastMaxLogEx3", "LastMinLog",
                        "LastMinLogEx1", "LastMinLogEx2", "LastMinLogEx3"
                    }
                },
                {
                    typeof(DataRecorderXmlInfo),
                    new List<string> {
                        "DataRecorder", "DataRecorderEx1", "DataRecorderEx2",
                        "DataRecorderEx3", "SimpleRecorder", "FaultRecord*", "AuditRecord", "EnergyBillRecorder*"
                    }
                },
                {
                    typeof(EnergyBillXmlInfo),
                    new List<string> {
                        "EnergyBill", "EnergyBillEx1", "EnergyBillEx2",
                        "EnergyBillEx3"
                    }
                },
                {
                    typeof(DailyFrozenDataXmlInfo),
                    new List<string> {
                        "DailyFrozenData", "DailyFrozenDataEx1", "DailyFrozenDataEx2",
                        "DailyFrozenDataEx3"
                    }
                },
                {
                    typeof(MonthlyFrozenDataXmlInfo),
                    new List<string> {
                        "MonthlyFrozenData", "MonthlyFrozenDataEx1", "MonthlyFrozenDataEx2",
                        "MonthlyFrozenDataEx3"
                    }
                }
            };

        /// <summary>
        /// Command name to command map, supplied by the caller. The frozen-data parsers look up
        /// their ReadCommand attribute here and take that command's FunNode.
        /// </summary>
        private Dictionary<string, XmlCommandMap> cmdDict_;

        /// <summary>
        /// Register set used for register-name lookups; it is also handed to the frozen-data
        /// command maps.
        /// </summary>
        private RegisterInfo regInfo_;
        /// <summary>
        /// Splits prefixed register names for QueryRegByRegNameWithPrefix and is passed to each XML
        /// function node built in ParseRecordFuncNode.
        /// </summary>
        private XmlVarVerify verify_;

        /// <summary>
        /// devType, protocol and version go to the base parser. The register info and command
        /// dictionary are kept for the section parsers. Nothing is parsed until Parse runs.
        /// </summary>
        public XmlParser_RecordDataInfo(string devType, ProtocolType protocol, string version,
            RegisterInfo regInfo, Dictionary<string, XmlCommandMap> cmdDict)
            : base(devType, protocol, version) {
            // Built over the same RegisterInfo as regInfo_, so name splitting and register lookup
            // use one register set.
            verify_ = new XmlVarVerify(regInfo);
            regInfo_ = regInfo;
            cmdDict_ = cmdDict;
            RecordXmlInfo = new Dictionary<string, RecordXmlInfoBase>();
        }

        /// <summary>
        /// Dispatches each direct child of the root by element name, in document order. Only the
        /// option tag is matched case-insensitively. Record tags use exact, case-sensitive XName
        /// comparisons, and unrecognised children are ignored. Returns false only for a null
        /// document or a root that CheckDevModelXml rejects; errors inside sections leave as
        /// exceptions.
        /// </summary>
        protected override bool Parse(XDocument xmlDoc) {
            //跳过文档验证，只看根节点
            if (xmlDoc == null || !CheckDevModelXml(xmlDoc.Root)) return false;

            //解析文档节点
            foreach (var xNode in xmlDoc.Root.Elements()) {
                // An option block has to come before any record that names one of its options in
                // ValueDict, because value configurations look the option up while they are being
                // parsed.
                if (xNode.Name.ToString().ToLowerInvariant().Equals("option")) {
                    //解析枚举选项类型，保存在枚举字典（本解析器级别字典）
                    foreach (var optXele in xNode.Elements()) {
                        var optDict = new Dictionary<string, long>();
                        // The Name attribute is the key that a value's ValueDict attribute refers
                        // to. A repeat anywhere in the document throws.
                        var optName = GetAttr_t(optXele, "Name");
                        if (_enumConfigOptDict.ContainsKey(optName))
                            throw new Exception("Option Item：" + optName + "重名");
                        // A child not named item (in any case) still registers its name, with an
                        // empty key/value table.
                        if (optXele.Name.ToString().ToLowerInvariant().Equals("item"))
                            ParseOptionXElement(optXele, optDict);
                        _enumConfigOptDict.Add(optName, optDict);
                    }
                } else if (xNode.Name == "SOE") {
                    // ParseSOEXmlNode builds its own SOEXmlInfo and keys it by the ReadFunc Type,
                    // which can be any SOE whitelist name and need not be "SOE".
                    ParseSOEXmlNode(xNode);
                } else if (xNode.Name == "EnergyBill") {
                    // EnergyBill and DataRecorder share the data-recorder parser. The runtime type
                    // of the info object passed in decides which whitelist the Type is checked
                    // against.
                    ParseDataRecorderXmlNode(xNode, new EnergyBillXmlInfo("EnergyBill"));
                } else if (xNode.Name == "DailyFrozenData") {
                    // Frozen-data sections carry their settings as attributes on the section
                    // element itself, not on a ReadFunc child.
                    ParseDailyFrozenDataXmlNode(xNode);
                } else if (xNode.Name == "MonthlyFrozenData") {
                    ParseMonthlyFrozenDataXmlNode(xNode);
                } else if (xNode.Name == "DataRecorder") {
                    ParseDataRecorderXmlNode(xNode, new DataRecorderXmlInfo("DataRecorder"));
                } else if (xNode.Name == "SimpleRecorder") {
                    // SimpleRecorder and EnergyBillRecorder reuse the SOE-style parser. The name
                    // passed here is replaced by the ReadFunc Type once the section is parsed.
                    ParseSimpleRecorderXmlNode(xNode, new SOEXmlInfo("SimpleRecorder"));
                } else if (xNode.Name == "EnergyBillRecorder") {
                    ParseSimpleRecorderXmlNode(xNode, new SOEXmlInfo("EnergyBillRecorder"));
                }
                else if (xNode.Name.ToString().StartsWith("FaultRecord"))
                {
                    // StartsWith admits numbered variants such as FaultRecord1. Each one still
                    // needs a distinct Type, because every section is added under its Type.
                    ParseFaultRecorderXmlNode(xNode, new SOEXmlInfo("FaultRecord"));
                } else if (xNode.Name == "AuditRecord")
                {
                    // AuditRecord gets its own command map with separate code, task, user, result
                    // and parameter tables.
                    ParseAuditRecorderXmlNode(xNode, new SOEXmlInfo("AuditRecord"));
                }
            }

            return true;
        }

        #region 端口枚举参数解析

        /// <summary>
        ///     解析枚举参数的option item
        /// </summary>
        /// <param name="itemXle"></param>
        /// <param name="optDict"></param>
        private bool ParseOptionXElement(XElement itemXle, Dictionary<string, long> optDict) {
            // Fills optDict with one entry per opt child, mapping its Key to a numeric Value. Keys
            // and values must both be unique within one item, because ParseRecordValConfig later
            // turns the table into value-to-name pairs. The result is true whenever nothing
            // throws, and Parse does not read it.
            var itemName = GetAttr_t(itemXle, "Name");
            foreach (var optEle in itemXle.Elements()) {
                if (optEle.Name.ToString().ToLowerInvariant().Equals("opt")) {
                    // Either parse overwrites the -1 start. A failed Int64.TryParse leaves 0, so a
                    // non-numeric Value counts as 0, and a second one in the same item trips the
                    // duplicate-value check.
                    var value = -1L;
                    var key = GetAttr_t(optEle, "Key");
                    var valStr = GetAttr_t(optEle, "Value");
                    // An opt whose Key or Value comes back null is skipped, not rejected.
                    if (key == null || valStr == null) continue;
                    // A value containing 0x, in either case, is read as hexadecimal: "0x1F" gives
                    // 31, since Convert.ToInt64 with base 16 accepts the prefix.
                    if (valStr.ToLowerInvariant().Contains("0x"))
                        value = Convert.ToInt64(valStr, 16);
                    else
                        Int64.TryParse(valStr, out value);

                    if (optDict.ContainsKey(key))
                        throw new Exception("Option Item：" + itemName + "存在重复的key：" + key);
                    if (optDict.ContainsValue(value))
                        throw new Exception("Option Item：" + itemName + "存在重复的Value：" + valStr);
                    optDict.Add(key, value);
                }
            }

            return true;
        }

        #endregion

        #region 数据记录解析

        /// <summary>
        /// Builds one SOEXmlInfo from the SOE element's children. ReadFunc fills the basic info and
        /// read functions, and SOEParseTable and ProtectParseTable fill the ordinary and protection
        /// event lists. Children may come in any order, because the record is registered only after
        /// the loop, under the Type taken from ReadFunc (for example "SOEEx1").
        /// </summary>
        private void ParseSOEXmlNode(XElement xmlSOE) {
            SOEXmlInfo soeXmlInfo = new SOEXmlInfo("SOE");

            foreach (var childEle in xmlSOE.Elements()) {
                // The map is cast to its SOE variant so the protection list is reachable;
                // ParseReadFunc takes it through the base map type.
                var parseSOECmdMap = soeXmlInfo.RecordExecCmdMap as XmlParseSOECommandMap;
                if (childEle.Name == "ReadFunc") {
                    if (!ParseReadFunc(childEle, parseSOECmdMap))
                        throw new Exception("解析SOE读函数XML节点失败");
                    continue;
                }

                if (childEle.Name == "SOEParseTable") {
                    // Each table element gets a fresh list, so a repeated SOEParseTable replaces
                    // the earlier rows instead of appending to them.
                    parseSOECmdMap.RecordVarLst = new List<IRecordVar>();
                    if (!ParseSOETable(childEle, parseSOECmdMap.RecordVarLst))
                        throw new Exception("解析SOE解析表XML节点失败");
                    continue;
                }
                
                if (childEle.Name == "ProtectParseTable") {
                    // Protection events go to a list separate from ordinary events, built by the
                    // same row parser.
                    parseSOECmdMap.ProtectRecordVarLst = new List<IRecordVar>();
                    if (!ParseSOETable(childEle, parseSOECmdMap.ProtectRecordVarLst))
                        throw new Exception("解析SOE保护事件解析表XML节点失败");
                }

            }

            // If no ReadFunc with attributes set a Type, the key is whatever Type the command map
            // already held.
            soeXmlInfo.RecordName = soeXmlInfo.RecordExecCmdMap.BasicInfo.Type;
            RecordXmlInfo.Add(soeXmlInfo.RecordName, soeXmlInfo);
        }

        private void ParseDemandXmlNode(XElement xmlDiamand) {
            foreach (var diamandEle in xmlDiamand.Elements()) {
                if (diamandEle.Name == "ThisMaxDemand") {
                    RecordXmlInfo.Add("ThisMaxDemand", new MaxDemandXmlInfo("ThisMaxDemand"));
                    ParseRecordChildXle(diamandEle,
                        RecordXmlInfo["ThisMaxDemand"].RecordExecCmdMap as
                            XmlParseRecordCommandMap);
                }
                else if (diamandEle.Name == "LastMaxDemand") {
                    RecordXmlInfo.Add("LastMaxDemand", new MaxDemandXmlInfo("LastMaxDemand"));
                    ParseRecordChildXle(diamandEle,
                        RecordXmlInfo["LastMaxDemand"].RecordExecCmdMap as
                            XmlParseRecordCommandMap);
                }
            }
        }

        private void ParseMaxMinLogXmlNode(XElement xmlExtremeRecord) {
            foreach (var extremeRecordEle in xmlExtremeRecord.Elements())
            {
                if (extremeRecordEle.Name == "ThisMaxLog")
                {
                    RecordXmlInfo.Add("ThisMaxLog", new MaxMinLogXmlInfo("ThisMaxLog"));
                    ParseRecordChildXle(extremeRecordEle,
                        RecordXmlInfo["ThisMaxLog"].RecordExecCmdMap as
                            XmlParseRecordCommandMap);
                }
                else if (extremeRecordEle.Name == "ThisMinLog")
                {
                    RecordXmlInfo.Add("ThisMinLog", new MaxMinLogXmlInfo("ThisMinLog"));
                    ParseRecordChildXle(extremeRecordEle,
                        RecordXmlInfo["ThisMinLog"].RecordExecCmdMap as
                            XmlParseRecordCommandMap);
                }
                else if (extremeRecordEle.Name == "LastMaxLog")
                {
                    RecordXmlInfo.Add("LastMaxLog", new MaxMinLogXmlInfo("LastMaxLog"));
                    ParseRecordChildXle(extremeRecordEle,
                        RecordXmlInfo["LastMaxLog"].RecordExecCmdMap as
                            XmlParseRecordCommandMap);
                }
                else if (extremeRecordEle.Name == "LastMinLog")
                {
                    RecordXmlInfo.Add("LastMinLog", new MaxMinLogXmlInfo("LastMinLog"));
                    ParseRecordChildXle(extremeRecordEle,
                        RecordXmlInfo["LastMinLog"].RecordExecCmdMap as
                            XmlParseRecordCommandMap);
                }
            }
        }

        private void ParseEnergyBillXmlNode(XElement xmlEnergyBill) {
            RecordXmlInfo.Add("EnergyBill", new EnergyBillXmlInfo("EnergyBill"));
            foreach (var energyBillEle in xmlEnergyBill.Elements())
                ParseRecordChildXle(energyBillEle,
                    RecordXmlInfo["EnergyBill"].RecordExecCmdMap as XmlParseRecordCommandMap);
        }

        /// <summary>
        /// Reads AddrStart, Total, Code, Type and ReadCommand straight from the DailyFrozenData
        /// element and requires Type to be one of the DailyFrozenData names. The function nodes
        /// come from the named command in cmdDict_ rather than from child elements. An optional
        /// TotalPointer attribute is resolved to a register; when it is absent or empty the pointer
        /// stays null.
        /// </summary>
        private void ParseDailyFrozenDataXmlNode(XElement xmlDailyFrozen) {
            var basicinfoLabelLst = new List<string> {
                "AddrStart", "Total", "Code", "Type",
                "ReadCommand"
            };
            var basicInfo = new RecordBasicInfo();
            ParseRecordBasicInfo(basicInfo, xmlDailyFrozen, basicinfoLabelLst);
            if (string.IsNullOrWhiteSpace(basicInfo.Type) || !CheckRecordDataType(typeof(DailyFrozenDataXmlInfo), basicInfo.Type))
                throw new Exception("日冻结数据类型参数Type为空或配置错误");

            //ParseDailyFrozenDataXmlNode 特有处理
            DailyFrozenDataXmlInfo dailyFrozenXmlInfo = new DailyFrozenDataXmlInfo(basicInfo.Type);
            // The register info and the parsed basic info are attached to the read command map
            // that the info object created.
            var dailyFronzenCmdMap =dailyFrozenXmlInfo.RecordExecCmdMap as XmlReadRecordCommandMap;
            dailyFronzenCmdMap.RegInfo = regInfo_;
            dailyFronzenCmdMap.BasicInfo = basicInfo;
            // ReadCommand must name a command passed to the constructor. An unknown name stops the
            // whole parse with an exception.
            if (cmdDict_.ContainsKey(dailyFronzenCmdMap.BasicInfo.ReadCommand))
            {
                dailyFronzenCmdMap.FunNode = cmdDict_[dailyFronzenCmdMap.BasicInfo.ReadCommand].FunNode;
            } else
            {
                throw new Exception("从命令集合中查询日冻结数据的读取Command失败");
            }
            
            var strTotalPointerReg = GetAttr_t(xmlDailyFrozen, "TotalPointer");
            // Only a non-empty TotalPointer is looked up, and a name that does not resolve to a
            // register throws.
            dailyFronzenCmdMap.BasicInfo.TotalPointerReg = string.IsNullOrEmpty(strTotalPointerReg)
                ? null
                : QueryRegByRegNameWithPrefix(strTotalPointerReg);

            dailyFrozenXmlInfo.RecordName = dailyFronzenCmdMap.BasicInfo.Type;
            // Keyed by Type, so DailyFrozenData and DailyFrozenDataEx1 can both exist, but two
            // sections with the same Type cannot.
            RecordXmlInfo.Add(dailyFronzenCmdMap.BasicInfo.Type, dailyFrozenXmlInfo);
        }

        /// <summary>
        /// Follows the same steps as the daily parser, using the MonthlyFrozenData whitelist,
        /// except that no TotalPointer register is read.
        /// </summary>
        private void ParseMonthlyFrozenDataXmlNode(XElement xmlMonthlyFrozen) {
            var basicinfoLabelLst = new List<string> {
                "AddrStart", "Total", "Code", "Type",
                "ReadCommand"
            };

            var basicInfo = new RecordBasicInfo();
            ParseRecordBasicInfo(basicInfo, xmlMonthlyFrozen, basicinfoLabelLst);
            if (string.IsNullOrWhiteSpace(basicInfo.Type) || !CheckRecordDataType(typeof(MonthlyFrozenDataXmlInfo), basicInfo.Type))
                throw new Exception("月冻结数据类型参数Type为空或配置错误");

            //ParseMonthlyFrozenDataXmlNode 特有处理
            MonthlyFrozenDataXmlInfo monthlyFrozenXmlInfo = new MonthlyFrozenDataXmlInfo(basicInfo.Type);
            var monthlyFronzenCmdMap = monthlyFrozenXmlInfo.RecordExecCmdMap as XmlReadRecordCommandMap;
            monthlyFronzenCmdMap.RegInfo = regInfo_;
            monthlyFronzenCmdMap.BasicInfo = basicInfo;

            // An unknown ReadCommand name fails the parse here as well.
            if (cmdDict_.ContainsKey(monthlyFronzenCmdMap.BasicInfo.ReadCommand))
            {
                monthlyFronzenCmdMap.FunNode = cmdDict_[monthlyFronzenCmdMap.BasicInfo.ReadCommand].FunNode;
            }
            else
            {
                throw new Exception("从命令集合中查询月冻结数据的读取Command失败");
            }


            monthlyFrozenXmlInfo.RecordName = monthlyFronzenCmdMap.BasicInfo.Type;
            RecordXmlInfo.Add(monthlyFronzenCmdMap.BasicInfo.Type,monthlyFrozenXmlInfo);
        }

        /// <summary>
        /// Used for both DataRecorder and EnergyBill sections. BasicInfo sets the counts, the
        /// frequency register, the Type and the groups; ReadRule and VarTable append read rules and
        /// variables. Children may come in any order, because the record is added only after all of
        /// them are read, keyed by the BasicInfo Type.
        /// </summary>
        private void ParseDataRecorderXmlNode(XElement xmlDataRecorder, DataRecorderXmlInfo recorderXml) {
            foreach (var dataRecorderEle in xmlDataRecorder.Elements())
                if (dataRecorderEle.Name == "BasicInfo") {
                    #region BasicInfo节点解析

                    var groupNum = GetAttr_t(dataRecorderEle, "GroupNum");
                    var freqRegStr = GetAttr_t(dataRecorderEle, "Freq");
                    var varTotaPerlGroup = GetAttr_t(dataRecorderEle, "VarTotalPerGroup");
                    var type = GetAttr_t(dataRecorderEle, "Type");
                    // Both counts stay -1 when their attribute is absent. A present but
                    // non-numeric value becomes 0 through TryParse.
                    var groupNumV = -1;
                    var varTotalpg = -1;
                    if (groupNum != null)
                        int.TryParse(groupNum, out groupNumV);
                    if (varTotaPerlGroup != null)
                        int.TryParse(varTotaPerlGroup, out varTotalpg);
                    recorderXml.BasicInfo.Code = ConvertCommCode(GetAttr_t(dataRecorderEle, "Code"));
                    recorderXml.BasicInfo.GroupNum = groupNumV;
                    recorderXml.BasicInfo.VarTotalPerGroup = varTotalpg;
                    // Freq names a register and is resolved only when non-empty; Frequency below
                    // is kept as plain text.
                    recorderXml.BasicInfo.FreqReg = string.IsNullOrEmpty(freqRegStr)
                        ? null
                        : QueryRegByRegNameWithPrefix(freqRegStr);
                    recorderXml.BasicInfo.Frequency = GetAttr_t(dataRecorderEle, "Frequency");
                    recorderXml.BasicInfo.Tag = GetAttr_t(dataRecorderEle, "Tag");

                    var recordTotal = GetAttr_t(dataRecorderEle, "Total");
                    // Total defaults to 1 when missing or empty, and Endianness and VarOptional
                    // default to 0. These three use int.Parse, unlike the group counts, so a
                    // non-numeric value throws and aborts Parse.
                    recorderXml.BasicInfo.RecordTotal = string.IsNullOrEmpty(recordTotal) ? 1 : int.Parse(recordTotal);

                    var endianness = GetAttr_t(dataRecorderEle, "Endianness");
                    recorderXml.BasicInfo.Endianness = string.IsNullOrEmpty(endianness) ? 0 : int.Parse(endianness);

                    var isVarOptional = GetAttr_t(dataRecorderEle, "VarOptional");
                    recorderXml.BasicInfo.VarOptional = string.IsNullOrEmpty(isVarOptional) ? 0 : int.Parse(isVarOptional);

                    // recorderXml.GetType() picks the whitelist: an EnergyBillXmlInfo is checked
                    // against the EnergyBill names and a DataRecorderXmlInfo against the
                    // DataRecorder names.
                    if (string.IsNullOrWhiteSpace(type) || !CheckRecordDataType(recorderXml.GetType(), type))
                        throw new Exception("定时记录数据类型参数Type为空或配置错误");
                    recorderXml.BasicInfo.Type = type;
                    recorderXml.RecordName = type;

                    // Every child of BasicInfo is read as a group, whatever its element name.
                    foreach (var groupEle in dataRecorderEle.Elements())
                        recorderXml.BasicInfo.GroupLst.Add(ParseRecorderGroupXle(groupEle));

                    #endregion
                }
                else if (dataRecorderEle.Name == "ReadRule") {
                    foreach (var ruleEle in dataRecorderEle.Elements())
                        recorderXml.BasicInfo.ReadRuleLst.Add(ParseReadRuleXle(ruleEle));
                }
                else if (dataRecorderEle.Name == "VarTable") {
                    // Each VarTable child becomes one variable, kept in document order.
                    foreach (var varEle in dataRecorderEle.Elements()) recorderXml.RecordVarLst.Add(ParseRecoderVarXle(varEle));
                }

            RecordXmlInfo.Add(recorderXml.RecordName, recorderXml);
        }

        /// <summary>
        /// Handles SimpleRecorder and EnergyBillRecorder. It installs a new SOE-style command map,
        /// reads the ReadFunc attributes and read functions, and turns ParseTable rows into event
        /// entries without DPI text. The record is added under the ReadFunc Type once all children
        /// are seen.
        /// </summary>
        private void ParseSimpleRecorderXmlNode(XElement xmlDataRecorder, SOEXmlInfo recorderXml) {
            // The map is replaced before the loop, so every child of this section writes into the
            // same new object.
            recorderXml.RecordExecCmdMap = new XmlParseSOECommandMap();
            foreach (var dataRecorderEle in xmlDataRecorder.Elements()) {
                var parseRecorderCmd = recorderXml.RecordExecCmdMap as
                    XmlParseSOECommandMap;
                if (dataRecorderEle.Name == "ReadFunc") {
                    // A helper failure comes back only as false and is rethrown here with a
                    // section-specific message; the helper's own exception is not kept.
                    if (!ParseSimpleReadFunc(dataRecorderEle, parseRecorderCmd))
                        throw new Exception("解析SimpleRecorder读函数XML节点失败");
                }
                else if (dataRecorderEle.Name == "ParseTable") {
                    parseRecorderCmd.RecordVarLst = new List<IRecordVar>();
                    if (!ParseSimpleTable(dataRecorderEle, parseRecorderCmd.RecordVarLst))
                        throw new Exception("解析SimpleRecorder解析表XML节点失败");
                }
            }

            recorderXml.RecordName = recorderXml.RecordExecCmdMap.BasicInfo.Type;
            RecordXmlInfo.Add(recorderXml.RecordName, recorderXml);
        }
        /// <summary>
        /// Handles every FaultRecord* section with a fault command map. ReadFunc and FileRead both
        /// write into the same BasicInfo, so an attribute given in both ends up with the later
        /// element's value, and each of them rebuilds ExtendRegs. FileParseTable adds read
        /// functions, and EventTable and ParamTable fill the event and parameter lists.
        /// </summary>
        private void ParseFaultRecorderXmlNode(XElement xmlDataRecorder, SOEXmlInfo recorderXml)
        {
            recorderXml.RecordExecCmdMap = new XmlParseFaultCommandMap();
            foreach (var dataRecorderEle in xmlDataRecorder.Elements())
            {
                var parseRecorderCmd = recorderXml.RecordExecCmdMap as XmlParseFaultCommandMap;
                if (dataRecorderEle.Name == "ReadFunc")
                {
                    if (!ParseFaultReadFunc(dataRecorderEle, parseRecorderCmd))
                        throw new Exception("解析FaultRecorder读函数XML节点失败");
                }
                else if (dataRecorderEle.Name == "FileParseTable")
                {
                    // This overload takes the command map and parses the table's children as read
                    // functions with base address 0.
                    if (!ParseFaultTable(dataRecorderEle, parseRecorderCmd))
                        throw new Exception("解析FaultRecorder解析表FileParseTable节点失败");
                }
                else if (dataRecorderEle.Name == "EventTable")
                {
                    parseRecorderCmd.RecordVarLst = new List<IRecordVar>();
                    // The list overload, picked by argument type, reads Class/SubClass rows
                    // instead.
                    if (!ParseFaultTable(dataRecorderEle, parseRecorderCmd.RecordVarLst))
                        throw new Exception("解析FaultRecorder解析表EventTable节点失败");
                }
                else if (dataRecorderEle.Name == "ParamTable")
                {
                    parseRecorderCmd.RecordParamVarLst = new List<IRecordVar>();
                    if (!ParseFaultParamTable(dataRecorderEle, parseRecorderCmd.RecordParamVarLst))
                        throw new Exception("解析FaultRecorder解析表ParamTable节点失败");
                }
                else if (dataRecorderEle.Name == "FileRead")
                {
                    if (!ParseFaultFileRead(dataRecorderEle, parseRecorderCmd))
                        throw new Exception("解析FaultRecorder解析FileRead节点失败");
                }
            }

            // Keyed by the Type from ReadFunc or FileRead, whichever set it last.
            recorderXml.RecordName = recorderXml.RecordExecCmdMap.BasicInfo.Type;
            RecordXmlInfo.Add(recorderXml.RecordName, recorderXml);
        }

        /// <summary>
        /// Handles AuditRecord with an audit command map. The code, task, user and result tables
        /// each get their own list through ParseAuditTable, and ParamParseTable reuses the fault
        /// event-table reader for RecordVarLst. The record is registered under the ReadFunc Type,
        /// which has to pass the DataRecorderXmlInfo whitelist.
        /// </summary>
        private void ParseAuditRecorderXmlNode(XElement xmlDataRecorder, SOEXmlInfo recorderXml)
        {
            recorderXml.RecordExecCmdMap = new XmlParseAuditCommandMap();
            foreach (var dataRecorderEle in xmlDataRecorder.Elements())
            {
                var parseRecorderCmd = recorderXml.RecordExecCmdMap as XmlParseAuditCommandMap;
                if (dataRecorderEle.Name == "ReadFunc")
                {
                    if (!ParseAuditReadFunc(dataRecorderEle, parseRecorderCmd))
                        throw new Exception("解析AuditRecord读函数XML节点失败");
                }
                else if (dataRecorderEle.Name == "CodeParseTable")
                {
                    parseRecorderCmd.CodeVarLst = new List<IRecordVar>();
                    if (!ParseAuditTable(dataRecorderEle, parseRecorderCmd.CodeVarLst))
                        throw new Exception("解析AuditRecord解析表CodeParseTable节点失败");
                }
                else if (dataRecorderEle.Name == "TaskParseTable")
                {
                    parseRecorderCmd.TaskVarLst = new List<IRecordVar>();
                    if (!ParseAuditTable(dataRecorderEle, parseRecorderCmd.TaskVarLst))
                        throw new Exception("解析AuditRecord解析表TaskParseTable节点失败");
                }
                else if (dataRecorderEle.Name == "UserParseTable")
                {
                    parseRecorderCmd.UserVarLst = new List<IRecordVar>();
                    if (!ParseAuditTable(dataRecorderEle, parseRecorderCmd.UserVarLst))
                        throw new Exception("解析AuditRecord解析表UserParseTable节点失败");
                }
                else if (dataRecorderEle.Name == "ResultTable")
                {
                    parseRecorderCmd.ResultVarLst = new List<IRecordVar>();
                    if (!ParseAuditTable(dataRecorderEle, parseRecorderCmd.ResultVarLst))
                        throw new Exception("解析AuditRecord解析表ResultTable节点失败");
                }
                else if (dataRecorderEle.Name == "ParamParseTable")
                {
                    parseRecorderCmd.RecordVarLst = new List<IRecordVar>();
                    // Uses the list overload of ParseFaultTable, so rows need an integer Class and
                    // may give an optional SubClass.
                    if (!ParseFaultTable(dataRecorderEle, parseRecorderCmd.RecordVarLst))
                        throw new Exception("解析AuditRecord解析表ParamParseTable节点失败");
                }

            }

            recorderXml.RecordName = recorderXml.RecordExecCmdMap.BasicInfo.Type;
            RecordXmlInfo.Add(recorderXml.RecordName, recorderXml);
        }

        private void ParseRecordChildXle(XElement childXle,
            XmlParseRecordCommandMap parseRecordCmd) {
            foreach (var childEle in childXle.Elements()) {
                if (childEle.Name == "ReadFunc") {
                    if (!ParseReadFunc(childEle, parseRecordCmd))
                        throw new Exception("解析读函数XML节点失败");
                }
                else if (childEle.Name == "VarTable") {
                    parseRecordCmd.RecordVarLst = new List<IRecordVar>();
                    if (!ParseRecordVarTable(childEle, parseRecordCmd.RecordVarLst))
                        throw new Exception("解析记录变量XML节点失败");
                }
            }
        }

        #endregion
        

        #region ReadFunc节点解析

        /// <summary>
        /// Fills the command map's BasicInfo from the ReadFunc attributes and adds one read
        /// function per child element. A ReadFunc without attributes counts as success and leaves
        /// the map unchanged. Any exception raised inside, such as a bad number, an unknown
        /// register or a rejected function name, is caught and reported only as false.
        /// </summary>
        private bool ParseReadFunc(XElement xmlReadFunc,
            XmlParseRecordCommandMap readCmdMap) {
            if (xmlReadFunc == null) return false;

            //若没有属性则舍弃该节点
            if (!xmlReadFunc.HasAttributes)
                return true;

            try {
                // Type must match the SOEXmlInfo whitelist: SOE, its Ex variants, PQLOG, or any
                // name that begins with 550SOE.
                var basicinfoLabelLst = new List<string> {
                    "AddrStart", "Total", "Code", "Type", "RegNumOne",
                    "TotalPointer"
                };
                ParseRecordBasicInfo(readCmdMap.BasicInfo, xmlReadFunc, basicinfoLabelLst);
                if (string.IsNullOrWhiteSpace(readCmdMap.BasicInfo.Type) ||
                    !CheckRecordDataType(typeof(SOEXmlInfo), readCmdMap.BasicInfo.Type))
                    throw new Exception("SOE数据类型参数Type为空或配置错误");
                // WritePointer and RecordPerTime are copied only when non-blank, so a blank
                // WritePointer is not looked up as a register.
                if (!string.IsNullOrWhiteSpace(GetAttr_t(xmlReadFunc, "WritePointer")))
                    ParseRecordBasicInfo(readCmdMap.BasicInfo,
                        xmlReadFunc,
                        new List<string> {"WritePointer"});

                if (!string.IsNullOrWhiteSpace(GetAttr_t(xmlReadFunc, "RecordPerTime")))
                    ParseRecordBasicInfo(readCmdMap.BasicInfo,
                        xmlReadFunc,
                        new List<string> {"RecordPerTime"});
                // AlarmEnumList is a '|'-separated list of code,text pairs: "1,Over|2,Under" adds
                // (1,"Over") and (2,"Under"). A pair without a comma, or with a non-integer code,
                // throws, and the method returns false.
                var alarmString = GetAttr_t(xmlReadFunc, "AlarmEnumList");
                if (!string.IsNullOrEmpty(alarmString)) {
                    foreach (var eachAlarmStr in alarmString.Split('|')) {
                        var eachAlarmStrArray = eachAlarmStr.Split(',');
                        readCmdMap.BasicInfo.AlarmEnumList.Add(
                            new KeyValuePair<int, string>(
                                int.Parse(eachAlarmStrArray[0]),
                                eachAlarmStrArray[1]));
                    }
                }

                // 解析读函数节点，包含从机应答解析部分，后台固有的解析变量
                ParseRecordFuncNode(xmlReadFunc, readCmdMap, readCmdMap.BasicInfo.AddrStart);
                return true;
            }
            catch (Exception) {
                return false;
            }
        }

        #endregion

        #region SOEParseTable节点解析

        /// <summary>
        /// Adds one SOEParseTable per child row. Each row needs integer Class and SubClass
        /// attributes; the first row missing either makes the method return false, and the rows
        /// before it stay added. DPI and Desc are comma-split, so DPI "0,1" with Desc "Off,On" puts
        /// two entries in each list. The row's own children become its value configurations.
        /// </summary>
        private bool ParseSOETable(XElement xmlSOETable,
            List<IRecordVar> soeParseLst) {
            if (xmlSOETable == null) return false;

            foreach (var eventNode in xmlSOETable.Elements()) {
                var classV = -1;
                var subClassV = -1;
                if (int.TryParse(GetAttr_t(eventNode, "Class"), out classV) &&
                    int.TryParse(GetAttr_t(eventNode, "SubClass"), out subClassV)) {
                    var dpiLst = new List<string>();
                    var dpiDesc = new List<string>();
                    dpiLst.AddRange(GetAttr_t(eventNode, "DPI").Split(','));
                    dpiDesc.AddRange(GetAttr_t(eventNode, "Desc").Split(','));
                    soeParseLst.Add(
                        new SOEParseTable(classV, subClassV, GetAttr_t(eventNode, "Type"),
                            ParseRecordValConfig(eventNode), dpiLst, dpiDesc));
                }
                else {
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region SimpleTable节点解析

       

        /// <summary>
        /// Works like ParseReadFunc but copies a wider attribute set in one pass, including write
        /// pointer, frequency, interval and buffer count. Type is checked against the
        /// DataRecorderXmlInfo whitelist, which holds SimpleRecorder and the EnergyBillRecorder*
        /// pattern.
        /// </summary>
        private bool ParseSimpleReadFunc(XElement xmlReadFunc,
            XmlParseRecordCommandMap readCmdMap) {
            if (xmlReadFunc == null) return false;

            //若没有属性则舍弃该节点
            if (!xmlReadFunc.HasAttributes)
                return true;

            try {
                // WritePointer is in the main list here, so when the attribute is present it must
                // resolve to a register, or the method returns false.
                var basicinfoLabelLst = new List<string> {
                    "AddrStart", "Total", "Code", "Type", "RegNumOne",
                    "TotalPointer", "WritePointer", "Frequency",
                    "Interval", "IntervalUnit", "BufferCount"
                };
                ParseRecordBasicInfo(readCmdMap.BasicInfo, xmlReadFunc, basicinfoLabelLst);
                // Tag is read directly rather than through the label table, so it is assigned even
                // when the attribute is absent.
                readCmdMap.BasicInfo.Tag = GetAttr_t(xmlReadFunc, "Tag");
                if (string.IsNullOrWhiteSpace(readCmdMap.BasicInfo.Type) ||
                    !CheckRecordDataType(typeof(DataRecorderXmlInfo), readCmdMap.BasicInfo.Type))
                    throw new Exception("Simple数据类型参数Type为空或配置错误");

                // 解析读函数节点，包含从机应答解析部分，后台固有的解析变量
                ParseRecordFuncNode(xmlReadFunc, readCmdMap, readCmdMap.BasicInfo.AddrStart);
                return true;
            }
            catch (Exception) {
                return false;
            }
        }

        /// <summary>
        ///     解析SimpleTable的Record节点
        /// </summary>
        /// <param name="xmlSimpleTable"></param>
        /// <param name="simpleParseLst"></param>
        private bool ParseSimpleTable(XElement xmlSimpleTable,
            List<IRecordVar> simpleParseLst) {
            // Works like ParseSOETable except that DPI and Desc are not read: each entry gets
            // one-element lists holding an empty string.
            if (xmlSimpleTable == null) return false;

            foreach (var eventNode in xmlSimpleTable.Elements()) {
                var classV = -1;
                var subClassV = -1;
                if (int.TryParse(GetAttr_t(eventNode, "Class"), out classV) &&
                    int.TryParse(GetAttr_t(eventNode, "SubClass"), out subClassV)) {
                    var dpiLst = new List<string> {
                        $""
                    };
                    var dpiDesc = new List<string> {
                        $""
                    };
                    simpleParseLst.Add(
                        new SOEParseTable(classV, subClassV, GetAttr_t(eventNode, "Type"),
                            ParseRecordValConfig(eventNode), dpiLst, dpiDesc));
                }
                else {
                    return false;
                }
            }

            return true;
        }

        #endregion
        #region FaultTable节点解析

        /// <summary>
        /// Copies the fault ReadFunc attributes, then chooses one of two ways to locate records: a
        /// WritePointer register, or a FileName pattern expanded into RecordTotal file names. It
        /// adds no read functions. Its child elements are instead named register parameters,
        /// collected into ExtendRegs.
        /// </summary>
        private bool ParseFaultReadFunc(XElement xmlReadFunc,
            XmlParseFaultCommandMap readCmdMap)
        {
            if (xmlReadFunc == null) return false;

            //若没有属性则舍弃该节点
            if (!xmlReadFunc.HasAttributes)
                return true;

            try
            {
                // Total is parsed here, before the FileName expansion below that uses RecordTotal
                // as its count. ChannelOffset also appears in the channel group and gets the same
                // value there.
                var basicinfoLabelLst = new List<string> {
                        "AddrStart", "Total", "Code", "Type", "TotalPointer",
                        "Frequency", "DurationBeforeFailure", "Interval", "IntervalUnit", "Tag", "Mode", "ChannelOffset"
                    };
                ParseRecordBasicInfo(readCmdMap.BasicInfo, xmlReadFunc, basicinfoLabelLst);
                if (string.IsNullOrWhiteSpace(readCmdMap.BasicInfo.Type) ||
                    !CheckRecordDataType(typeof(DataRecorderXmlInfo), readCmdMap.BasicInfo.Type))
                    throw new Exception("故障录波数据类型参数Type为空或配置错误");
                
                if (!string.IsNullOrWhiteSpace(GetAttr_t(xmlReadFunc, "WritePointer")))
                    ParseRecordBasicInfo(readCmdMap.BasicInfo, xmlReadFunc,new List<string> { "WritePointer" });
                else
                {
                    // Without a WritePointer, FileName is required: "wave$(1,{0:D2}).dat" with
                    // RecordTotal 3 becomes wave01.dat, wave02.dat and wave03.dat. A pattern that
                    // cannot be expanded makes the method return false.
                    var NameFormat = GetAttr_t(xmlReadFunc, "FileName");
                    string FileNames;
                    if (!ParseFaultFileName(NameFormat, readCmdMap.BasicInfo.RecordTotal, out FileNames))
                        return false;
                    // The joined names are split back on ';' into the FileName list.
                    readCmdMap.BasicInfo.FileName= FileNames.Split(';').ToList();
                }

                // The channel-range attributes are copied only when a WriteChannelPointer is
                // given.
                if (!string.IsNullOrWhiteSpace(GetAttr_t(xmlReadFunc, "WriteChannelPointer")))
                    ParseRecordBasicInfo(readCmdMap.BasicInfo,
                        xmlReadFunc,
                        new List<string> { "WriteChannelPointer", "ChannelOffset", "MaxChannelIndex", "MinChannelIndex" });

                if (!string.IsNullOrWhiteSpace(GetAttr_t(xmlReadFunc, "DataMode")))
                    ParseRecordBasicInfo(readCmdMap.BasicInfo,
                        xmlReadFunc,
                        new List<string> { "DataMode" });
                
                // Each child element maps its element name to the register named by its Reg
                // attribute. A repeated element name or an unknown register throws, and the method
                // returns false.
                readCmdMap.BasicInfo.ExtendRegs = new Dictionary<string, RegisterBase>();
                foreach (var regParam in xmlReadFunc.Elements())
                {
                    readCmdMap.BasicInfo.ExtendRegs.Add(regParam.Name.ToString(), QueryRegByRegNameWithPrefix(GetAttr_t(regParam, "Reg")));
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Treats each child of a FileParseTable as a read-function node at base address 0, so Addr
        /// "16" reads at 16 and a missing Addr gives -1. Exceptions are not caught here and leave
        /// Parse directly.
        /// </summary>
        private bool ParseFaultTable(XElement xmlReadFunc, XmlParseFaultCommandMap readCmdMap)
        {
            if (xmlReadFunc == null) return false;

            // 解析读函数节点，包含从机应答解析部分，后台固有的解析变量
            ParseRecordFuncNode(xmlReadFunc, readCmdMap, 0);
            return true;
        }

        /// <summary>
        /// 解析事件映射表
        /// </summary>
        /// <param name="xmlEventTable"></param>
        /// <param name="eventParseLst"></param>
        private bool ParseFaultTable(XElement xmlEventTable,
            List<IRecordVar> eventParseLst)
        {
            // Rows need an integer Class. SubClass is optional and becomes 0 when absent or
            // non-numeric, because TryParse overwrites the -1. DPI is comma-split only when
            // non-blank. The value-configuration list stays empty, since row children are not
            // read.
            if (xmlEventTable == null) return false;

            foreach (var eventNode in xmlEventTable.Elements())
            {
                var classV = -1;
                if (int.TryParse(GetAttr_t(eventNode, "Class"), out classV))
                {
                    var dpiLst = new List<string>();
                    var dataType = new List<string>();
                    var dpiDesc = new List<string>();
                    var rawValConfigLst = new List<RecordValueRawConfig>();
                    // Desc is split without any check, unlike DPI.
                    dpiDesc.AddRange(GetAttr_t(eventNode, "Desc").Split(','));
                    if (!string.IsNullOrWhiteSpace(GetAttr_t(eventNode, "DPI")))
                    {
                        dpiLst.AddRange(GetAttr_t(eventNode, "DPI").Split(','));
                    }

                    var subClass = -1;
                    int.TryParse(GetAttr_t(eventNode, "SubClass"), out subClass);
                    eventParseLst.Add(
                        new SOEParseTable(classV, subClass, GetAttr_t(eventNode, "Type"),
                            rawValConfigLst, dpiLst, dpiDesc));
                }
                else
                {
                    return false;
                }
            }

            return true;
        }
        private bool ParseFaultParamTable(XElement xmlEventTable,
            List<IRecordVar> eventParseLst)
        {
            // Each row needs an integer Class and a float Mag (Mag "0.01" gives multiplier 0.01,
            // parsed in the current culture); otherwise the method returns false and the earlier
            // rows stay. Unit and the comma-split Desc complete a FaultRecordParamParseTable.
            if (xmlEventTable == null) return false;

            foreach (var eventNode in xmlEventTable.Elements())
            {
                int classV;
                float multiplier;
                if (int.TryParse(GetAttr_t(eventNode, "Class"), out classV) && float.TryParse(GetAttr_t(eventNode, "Mag"), out multiplier))
                {
                    var dpiDesc = new List<string>();
                    dpiDesc.AddRange(GetAttr_t(eventNode, "Desc").Split(','));
                    var unit = GetAttr_t(eventNode, "Unit");
                    eventParseLst.Add(new FaultRecordParamParseTable(classV, multiplier, unit, dpiDesc));
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Sets up file-based fault records. FileMode is fixed to FromFile, and TotalPointer must
        /// resolve to a register, since it is looked up even when the attribute is absent.
        /// FileNameRule is checked with VerifyFileNameRule and stored as written, as a one-item
        /// FileName list. ExtendRegs is rebuilt from this element's children, replacing any set by
        /// ReadFunc.
        /// </summary>
        private bool ParseFaultFileRead(XElement xmlReadFunc, XmlParseFaultCommandMap readCmdMap)
        {
            if (xmlReadFunc == null) return false;

            //若没有属性则舍弃该节点
            if (!xmlReadFunc.HasAttributes)
                return true;

            try
            {
                var basicinfoLabelLst = new List<string> {
                        "Type", "Code", "Total","TotalPointer","FileNameRule"
                    };
                ParseRecordBasicInfo(readCmdMap.BasicInfo, xmlReadFunc, basicinfoLabelLst);
                // FileMode is not in the label list; it is set here whatever the attributes say.
                readCmdMap.BasicInfo.FileMode = "FromFile";//FromFile固定
                if (string.IsNullOrWhiteSpace(readCmdMap.BasicInfo.Type) ||
                    !CheckRecordDataType(typeof(DataRecorderXmlInfo), readCmdMap.BasicInfo.Type))
                    throw new Exception("故障录波数据类型参数Type为空或配置错误");

                //特有解析
                readCmdMap.BasicInfo.TotalPointerReg = QueryRegByRegNameWithPrefix(GetAttr_t(xmlReadFunc, "TotalPointer"));
                // The rule is kept unexpanded; no per-record names are generated from it here.
                var NameFormat = GetAttr_t(xmlReadFunc, "FileNameRule");
                if (!VerifyFileNameRule(NameFormat))
                    throw new Exception("故障录波数据类型参数FileNameRule为空或配置错误");
                readCmdMap.BasicInfo.FileName = new List<string> {NameFormat};

                readCmdMap.BasicInfo.ExtendRegs = new Dictionary<string, RegisterBase>();
                foreach (var regParam in xmlReadFunc.Elements())
                {
                    readCmdMap.BasicInfo.ExtendRegs.Add(regParam.Name.ToString(), QueryRegByRegNameWithPrefix(GetAttr_t(regParam, "Reg")));
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Accepts the rule only if it contains a '$', has a character two places after it, and the
        /// character five places after it parses as an integer. For "A$(dd,2)" the '$' is at index
        /// 1, index 3 holds 'd' and index 6 holds '2', so it passes. A null rule, a rule with no
        /// '$' (Substring gets length -1) or one too short throws and gives false.
        /// </summary>
        private bool VerifyFileNameRule(string rule)
        {
            try
            {

                string temp = rule;
        
                string pattern = temp.Substring(0, temp.IndexOf("$", StringComparison.Ordinal));
                var red = temp[temp.IndexOf('$') + 2];
                string index=temp[temp.IndexOf('$') + 5].ToString();
                int startindex = Convert.ToInt32(index);
                return true;

            }catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region AuditRecord解析

        /// <summary>
        /// Copies AddrStart, Total, Code, Type, TotalPointer and RegNumOne, and requires a Type
        /// from the DataRecorderXmlInfo whitelist, which lists AuditRecord. It then adds read
        /// functions from the children, relative to AddrStart. As in the other read-function
        /// parsers, a ReadFunc with no attributes is success with nothing set, and any exception
        /// becomes false.
        /// </summary>
        private bool ParseAuditReadFunc(XElement xmlReadFunc,
            XmlParseAuditCommandMap readCmdMap)
        {
            if (xmlReadFunc == null) return false;

            //若没有属性则舍弃该节点
            if (!xmlReadFunc.HasAttributes)
                return true;

            try
            {
                
                var basicinfoLabelLst = new List<string> {
                    "AddrStart", "Total", "Code", "Type","TotalPointer","RegNumOne"
                };
                ParseRecordBasicInfo(readCmdMap.BasicInfo, xmlReadFunc, basicinfoLabelLst);

                if (string.IsNullOrWhiteSpace(readCmdMap.BasicInfo.Type) ||
                    !CheckRecordDataType(typeof(DataRecorderXmlInfo), readCmdMap.BasicInfo.Type))
                    throw new Exception("故障录波数据类型参数Type为空或配置错误");

                // 解析读函数节点，包含从机应答解析部分，后台固有的解析变量
                ParseRecordFuncNode(xmlReadFunc, readCmdMap, readCmdMap.BasicInfo.AddrStart);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Each row needs an integer Class. The subclass is fixed to 0, the type to empty, DPI to
        /// one empty string, and only the comma-split Desc comes from the row. A row without a
        /// numeric Class ends the table with false.
        /// </summary>
        private bool ParseAuditTable(XElement xmlReadFunc, List<IRecordVar> recordParseLst)
        {
            if (xmlReadFunc == null) return false;
            foreach (var eventNode in xmlReadFunc.Elements())
            {
                var classV = -1;
                if (int.TryParse(GetAttr_t(eventNode, "Class"), out classV))
                {
                    var dpiLst = new List<string> {
                        $""
                    };
                    var dpiDesc = new List<string>();
                    var rawValConfigLst = new List<RecordValueRawConfig>();
                    dpiDesc.AddRange(GetAttr_t(eventNode, "Desc").Split(','));
                    recordParseLst.Add(
                        new SOEParseTable(classV, 0, "",
                            rawValConfigLst, dpiLst, dpiDesc));
                }
                else
                {
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region 通用解析函数

        /// <summary>
        ///     解析记录值配置节点
        /// </summary>
        /// <param name="tableXle"></param>
        /// <returns></returns>
        private List<RecordValueRawConfig> ParseRecordValConfig(XElement tableXle) {
            // Turns each child of a table row into a RecordValueRawConfig with defaults Mag 1.0,
            // ParseType "normal", and empty ParseTypeOpts and RegType. RegType is lower-cased. A
            // ValueDict naming a known option copies that option's entries as value-to-name pairs,
            // so option {Off:0, On:1} gives (0,"Off") and (1,"On"). An unknown ValueDict name
            // leaves the enum list empty instead of failing.
            var rawValConfLst = new List<RecordValueRawConfig>();
            foreach (var danEle in tableXle.Elements()) {
                var format = GetAttr_t(danEle, "Format");
                var mag = GetAttr_t(danEle, "Mag");
                var unit = GetAttr_t(danEle, "Unit");
                var desc = GetAttr_t(danEle, "Desc");
                var parseType = "";
                var parseTypeOpt = "";
                var regType = "";
                var valDict = "";
                try {
                    parseType = GetAttr_t(danEle, "ParseType");
                    parseTypeOpt = GetAttr_t(danEle, "ParseTypeOpts");
                    regType = GetAttr_t(danEle, "RegType");
                    valDict = GetAttr_t(danEle, "ValueDict");
                }
                catch (Exception) {
                    
                }
                // A non-numeric Mag becomes 0, because TryParse overwrites the 1.0 default on
                // failure; only a missing or blank Mag keeps 1.0.
                var magV = 1.0f;
                if (!string.IsNullOrWhiteSpace(mag))
                    float.TryParse(mag, out magV);
                var danValRaw = new RecordValueRawConfig();
                danValRaw.Mag = magV;
                danValRaw.Unit = unit;
                danValRaw.Format = format;

                // Desc is comma-split into the description list only when non-blank.
                if (!string.IsNullOrWhiteSpace(desc))
                    danValRaw.DescLst.AddRange(desc.Split(','));
                var parseTypeConv = "normal";
                if (!string.IsNullOrWhiteSpace(parseType))
                    parseTypeConv = parseType;
                danValRaw.ParseType = parseTypeConv;

                var parseTypeOptConv = "";
                if (!string.IsNullOrWhiteSpace(parseTypeOpt))
                    parseTypeOptConv = parseTypeOpt;
                danValRaw.ParseTypeOpts = parseTypeOptConv;

                var regTypeConv = "";
                if (!string.IsNullOrWhiteSpace(regType))
                    regTypeConv = regType;
                danValRaw.RegType = regTypeConv.ToLowerInvariant();

                if (!string.IsNullOrEmpty(valDict) && _enumConfigOptDict.ContainsKey(valDict))
                    foreach (var keyValuePair in _enumConfigOptDict[valDict])
                        danValRaw.EnumList.Add(new KeyValuePair<long, string>(keyValuePair.Value,
                            keyValuePair.Key));

                rawValConfLst.Add(danValRaw);
            }

            return rawValConfLst;
        }

        private bool ParseRecordVarTable(XElement xmlVarTable, List<IRecordVar> varLst) {
            if (xmlVarTable == null) return false;

            return true;
        }

        /// <summary>
        /// Builds one data-recorder group. Number and AddrStart are -1 when absent and 0 when
        /// non-numeric; RecordNum, Interval, IntervalUnit and VarNumPointer stay text. TotalPointer
        /// and each child's Var attribute must resolve to registers, or the lookup throws out of
        /// Parse. The child registers keep document order.
        /// </summary>
        private RecorderGroupConfig ParseRecorderGroupXle(XElement xmlGroup) {
            var recorderGrp = new RecorderGroupConfig();
            var numberStr = GetAttr_t(xmlGroup, "Number");
            var addrStartStr = GetAttr_t(xmlGroup, "AddrStart");
            var totalPointerStr = GetAttr_t(xmlGroup, "TotalPointer");
            var recordNum = GetAttr_t(xmlGroup, "RecordNum");
            var interval = GetAttr_t(xmlGroup, "Interval");
            var intervalUnit = GetAttr_t(xmlGroup, "IntervalUnit");
            var varNumPointer = GetAttr_t(xmlGroup, "VarNumPointer");
            var numberV = -1;
            var addrStartV = -1;
            if (numberStr != null) int.TryParse(numberStr, out numberV);
            if (addrStartStr != null) int.TryParse(addrStartStr, out addrStartV);

            recorderGrp.Number = numberV;
            recorderGrp.AddrStart = addrStartV;
            recorderGrp.IntervalUnit = intervalUnit;
            recorderGrp.TotalPointerReg = QueryRegByRegNameWithPrefix(totalPointerStr);
            recorderGrp.RecordNum = recordNum;
            recorderGrp.Interval = interval;
            recorderGrp.VarNumPointer = varNumPointer;
            foreach (var varEle in xmlGroup.Elements()) {
                var regNameStr = GetAttr_t(varEle, "Var");
                recorderGrp.VarRegLst.Add(QueryRegByRegNameWithPrefix(regNameStr));
            }

            return recorderGrp;
        }

        /// <summary>
        /// Converts one ReadRule child. Addr is -1 when absent and 0 when non-numeric. The access
        /// type, rule property and data type come from the base-class converters, and Desc is
        /// copied as text.
        /// </summary>
        private ReadRuleInfo ParseReadRuleXle(XElement xmlRule) {
            var rule = new ReadRuleInfo();
            var addr = GetAttr_t(xmlRule, "Addr");
            var rw = GetAttr_t(xmlRule, "RW");
            var typeStr = GetAttr_t(xmlRule, "Type");
            var property = GetAttr_t(xmlRule, "Property");
            var addrV = -1;
            if (addr != null) int.TryParse(addr, out addrV);
            rule.Addr = addrV;
            rule.AccessType = ConvertRegRWType(rw);
            rule.RuleProperty = ConvertReadRuleProperty(property);
            rule.DataType = ConvertVarType(typeStr);
            rule.Desc = GetAttr_t(xmlRule, "Desc");
            return rule;
        }

        /// <summary>
        /// Builds a DataRecorderVar with defaults ID -1 when absent, Invalid 0 and Mag 1.0; a
        /// present but unparsable number becomes 0. A Type of exactly "group" makes a container
        /// whose sub-variables are built by calling this method on each descendant element. Any
        /// other type takes Mag, Format and Unit instead.
        /// </summary>
        private DataRecorderVar ParseRecoderVarXle(XElement xmlVar) {
            var recorderVar = new DataRecorderVar();
            var id = GetAttr_t(xmlVar, "ID");
            var mag = GetAttr_t(xmlVar, "Mag");
            var invalid = GetAttr_t(xmlVar, "Invalid");
            var type = GetAttr_t(xmlVar, "Type");
            var format = GetAttr_t(xmlVar, "Format");
            var unit = GetAttr_t(xmlVar, "Unit");
            var idV = -1;
            var invalidV = 0;
            var magV = 1.0;
            if (id != null)
                int.TryParse(id, out idV);
            if (invalid != null)
                int.TryParse(invalid, out invalidV);
            if (mag != null)
                double.TryParse(mag, out magV);
            recorderVar.ID = idV;
            recorderVar.Invalid = invalidV;
            if (type== "group")
            {
                recorderVar.DataType = ConvertVarType(type);
                recorderVar.Name = GetAttr_t(xmlVar, "Name");
                foreach (var dataRecodTag in xmlVar.Descendants())
                {
                    recorderVar.SubRecorderVars.Add(ParseRecoderVarXle(dataRecodTag));
                }
            }
            else
            {
                recorderVar.Mag = magV;
                recorderVar.Format = format;
                recorderVar.DataType = ConvertVarType(type);
                recorderVar.Name = GetAttr_t(xmlVar, "Name");
                recorderVar.Unit = unit;
            }

            return recorderVar;
        }

        /// <summary>
        /// Splits the name with verify_ into prefix, register name and index, and looks the name up
        /// in regInfo_ only when the prefix is exactly "Reg". Any other prefix, or a name the
        /// register set does not know, throws, so callers never get null back.
        /// </summary>
        private RegisterBase QueryRegByRegNameWithPrefix(string regNameWithPrefix) {
            RegisterBase reg = null;
            var prefixStr = "";
            var regNameStr = "";
            var varIndex = -1;
            verify_.VerifySplitRegVar(regNameWithPrefix, ref prefixStr, ref regNameStr, ref varIndex);
            if (prefixStr.Equals("Reg")) reg = regInfo_.GetRegister(regNameStr);

            if (reg == null) throw new Exception("查询寄存器" + regNameWithPrefix + "实体对象失败");
            return reg;
        }

        /// <summary>
        ///     解析记录基本信息（反射赋值）
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="xmlReadFunc"></param>
        /// <param name="labelLst"></param>
        private void ParseRecordBasicInfo(RecordBasicInfo obj, XElement xmlReadFunc,
            List<string> labelLst) {
            // Copies the listed attributes onto RecordBasicInfo by reflection. Each label is
            // mapped through the label table to a property name, so Total="5" sets RecordTotal to
            // 5. A label missing from the table throws KeyNotFoundException. A property that
            // RecordBasicInfo lacks, or an absent attribute, is skipped and the earlier value
            // stays.
            foreach (var attrStr in labelLst) {
                object val = null;
                var property = obj.GetType().GetProperty(_labelPropertyDict[attrStr]);
                if (property != null) {
                    var strV = GetAttr_t(xmlReadFunc, attrStr);
                    if (strV != null) {
                        // Values are converted by property type: int through int.Parse, which
                        // throws on non-numeric text; string as it is; RegisterBase through
                        // register lookup; CommCode through ConvertCommCode. Properties of any
                        // other type are left unset, because val stays null.
                        if (property.PropertyType == typeof(int))
                            val = int.Parse(strV);
                        if (property.PropertyType == typeof(string))
                            val = strV;
                        else if (property.PropertyType == typeof(RegisterBase))
                            val = QueryRegByRegNameWithPrefix(strV);
                        else if (property.PropertyType == typeof(CommCode))
                            val = ConvertCommCode(strV);
                        if (val != null)
                            property.SetValue(obj, val, null);
                    }
                }
            }
        }

        /// <summary>
        ///     解析读函数节点
        /// </summary>
        /// <param name="xmlReadFunc"></param>
        /// <param name="readCmdMap"></param>
        /// <param name="addrStart"></param>
        private void ParseRecordFuncNode(XElement xmlReadFunc,
            XmlParseRecordCommandMap readCmdMap, int addrStart) {
            // Each child element is one read function, named by its tag. The name must pass the
            // command map's XmlFuncCheck, or the parse throws. The register address is addrStart
            // plus the Addr offset: with AddrStart 4000 and Addr "2" the function reads at 4002. A
            // missing Addr gives offset -1 and a non-numeric one gives 0. Functions that
            // XMLNode2FuncNode rejects are dropped without error.
            foreach (var readNodeEle in xmlReadFunc.Elements()) {
                var msg = GetAttr_t(readNodeEle, "Msg");
                var funcName = readNodeEle.Name.ToString();
                var strAddr = GetAttr_t(readNodeEle, "Addr");
                var addrOfst = -1;
                if (strAddr != null)
                    int.TryParse(strAddr, out addrOfst);
                if (!readCmdMap.XmlFuncCheck(funcName))
                    throw new Exception(funcName + "不能在" + readCmdMap.Type + "中调用");
                var xmlPlusFunc = new XMLFunction_ReadRegAddr("True", msg, addrStart + addrOfst, true);
                if (xmlPlusFunc.XMLNode2FuncNode(readNodeEle, verify_))
                    readCmdMap.FunNode.Add(xmlPlusFunc);
            }
        }

        /// <summary>
        /// Expands one $(offset,format) group into totalCount names joined by ';'. For
        /// "wave$(1,{0:D2}).dat" and 3, cutting the group out leaves "wave$.dat". Offset 1 with
        /// format {0:D2} then gives 01, 02 and 03, and the result is
        /// "wave01.dat;wave02.dat;wave03.dat". Returns false when the group is missing or does not
        /// have exactly two comma-separated parts.
        /// </summary>
        private bool ParseFaultFileName(string nameFormat,int totalCount,out string parsedFileNames)
        {
            parsedFileNames = "";
            //寻找$(
            if (!nameFormat.Contains("$(") || !nameFormat.Contains(")"))
                return false;

            var startIndex = nameFormat.IndexOf("$(");
            var endIndex = nameFormat.IndexOf(')', startIndex);
            if (endIndex == -1)
                return false;

            var cmd = nameFormat.Substring(startIndex + 2, endIndex - startIndex - 2);
            // Remove keeps the '$' at startIndex and deletes '(' through ')', leaving one
            // placeholder that Replace fills for each index.
            var fileName = nameFormat.Remove(startIndex + 1, endIndex - startIndex);

            // Splitting on ',' means the format part cannot itself contain a comma, or the count
            // check rejects it.
            var cmds = cmd.Split(',');
            if (cmds.Length != 2)
                return false;
            // int.Parse throws on a non-numeric offset; ParseFaultReadFunc catches that and
            // returns false.
            var offest = int.Parse(cmds[0]);
            for (var i = offest; i < totalCount + offest; i++)
            {
                var number = string.Format(cmds[1], i);
                parsedFileNames += fileName.Replace("$", number) + ";";
            }
            // Drops the trailing ';'. With totalCount 0 or less nothing was appended and Remove
            // throws, which ParseFaultReadFunc also turns into false.
            parsedFileNames = parsedFileNames.Remove(parsedFileNames.Length - 1);
            return true;
        }

        /// <summary>
        ///检查记录数据项类型是否合法。
        /// </summary>
        /// <param name="type">所属对象的类型。</param>
        /// <param name="typeName">数据项类型</param>
        /// <returns>该数据项类型是否合法</returns>
        private bool CheckRecordDataType(Type type, string typeName)
        {
           
            // Looks up the whitelist by exact Type, so a class that is not a key is rejected. A
            // name passes on an exact match, or when a '*' entry with the star removed is a prefix
            // of it. "FaultRecord3" matches "FaultRecord*", and "EnergyBillRecorder" matches
            // "EnergyBillRecorder*" because StartsWith also accepts an equal string.
            if (_avaliableDataTypeDictionary.ContainsKey(type))
            {
                var avaliableTypeLst = _avaliableDataTypeDictionary[type];
                return avaliableTypeLst.Count(o => o == typeName||(o.Contains("*")&&typeName.StartsWith(o.Replace("*","")))) >= 1;
            }

            return false;
        }

        #endregion
    }
}
