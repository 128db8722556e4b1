/*
 * Parses a command XML file into named command maps and checks the variable references those
 * commands use. XmlParser_Command.Parse walks each child of the root and reads its Condition,
 * TriggerVar and IsGetValFromDev attributes. It builds an XmlCommandMap, hands it to
 * ParseFuncXElement with an XmlCommandVarVerify created from the given RegisterInfo, and files it
 * in CmdDict by name. XmlCommandMap limits which function names a command may contain, and
 * GetTriggeredRegLst later gathers the trigger variables of all parsed commands.
 */
using GARDERA.DRALAVIA.SupportPackage.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GARDERA.DRALAVIA.SupportPackage.Src.XmlParser
{
    public class XmlCommandVarVerify : XmlVarVerify
    {
        public XmlCommandVarVerify(RegisterInfo regInfo_)
            : base(regInfo_)
        {
        }

        #region override
        /// <summary>
        /// type is matched case-insensitively: "$" and "reg" go to the base class's
        /// internal-variable and register checks, "option" is always accepted, and any other type
        /// is rejected.
        /// </summary>
        public override bool VerifyVarName(string type, string dataName)
        {
            bool ret = true;
            switch (type.ToLowerInvariant())
            {
                case "$":
                    ret = VerifyInternalVarName(dataName);
                    break;
                case "reg":
                    ret = VerifyRegName(dataName);
                    break;
                case "option":
                    ret = true;
                    break;
                default:
                    ret = false;
                    break;
            }
            return ret;
        }
        #endregion
    }

    public class XmlCommandMap : XMLFunctionMap, OperationUnit
    {
        private readonly string name_val;
        public readonly string condition;
        public List<string> TriggerVarList;

        #region OperationUnit
        /// <summary>
        /// Every command reports the same unit type, Command_SetParam.
        /// </summary>
        public OperationUnitType unitType
        {
            get { return OperationUnitType.Command_SetParam; }
        }

        public string CmdName
        {
            get { return this.name_val; }
        }
        #endregion

        public XmlCommandMap(string name_, string condition_, List<string> varList)
            : base(XMLFunctionMapType.GeneralCommand)
        {
            name_val = name_;
            condition = condition_;
            TriggerVarList = varList;
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "setvarint" or a name with surrounding spaces
        /// is rejected.
        /// </summary>
        public override bool XmlFuncCheck(string funcName)
        {
            if (funcName == "SetVarInt" || funcName == "SetVarUint" || funcName == "SetVarFP" ||
                funcName == "SetVarMax" || funcName == "SetVarMin" || funcName == "SetVarDefault" ||
                funcName == "SetVarMag" || funcName == "SetVarFormat" || funcName == "SetVarType" ||
                funcName == "SetVarName" || funcName == "SetVarStep" || funcName == "SetVarUnit" ||
                funcName == "SetVarValid" || funcName == "SetVarHide" || funcName == "SetVarValidEnum" || funcName == "SetVarInvalidEnum" ||
                funcName == "SetVarValidBit" || funcName == "SetVarInvalidBit" || funcName == "SetOptionVal" ||
                funcName == "WriteRegSet" || funcName == "ReadRegSet" || funcName == "ReadRegAddr" || funcName == "WriteRegAddr" ||
                funcName == "IF"
                )
            {
                return true;
            }
            return false;
        }
    }

    public class XmlParser_Command : XmlParser_DeviceModelBase
    {
        private XmlVarVerify verify_;
        public Dictionary<string, XmlCommandMap> CmdDict { get; set; }

        public XmlParser_Command(string devType, ProtocolType protocol, string version, RegisterInfo regInfo_)
            : base(devType, protocol, version)
        {
            verify_ = new XmlCommandVarVerify(regInfo_);

            CmdDict = new Dictionary<string, XmlCommandMap>();
        }

        /// <summary>
        /// Returns false when the document is null or fails CheckDevModelXml, and also as soon as
        /// one command's functions fail to parse; commands added before that point stay in CmdDict.
        /// </summary>
        protected override bool Parse(XDocument xmlDoc)
        {
            if (xmlDoc == null || !CheckDevModelXml(xmlDoc.Root))
            {
                return false;
            }

            foreach (var xeCommand in xmlDoc.Root.Elements())
            {
                string condition = GetAttr_t(xeCommand, "Condition");
                string triggerStr = GetAttr_t(xeCommand, "TriggerVar");
                List<string> triggerLst = new List<string>();
                // Each comma-separated entry goes through VerifySplitRegVar; only entries it
                // accepts contribute their data part, and the rest are dropped without error.
                if (triggerStr != null)
                {
                    var triggerVars = triggerStr.Split(',');
                    string order = "", data = "";
                    int bitIndex;
                    foreach (var triggerVar in triggerVars)
                    {
                        // bitIndex is reset before each call, while order and data keep whatever
                        // the previous call left in them.
                        bitIndex = -1;
                        if (verify_.VerifySplitRegVar(triggerVar, ref order, ref data, ref bitIndex))
                        {
                            triggerLst.Add(data);
                        }
                    }
                }

                string name = GetAttr_t(xeCommand, "Name");
                string isGetFromDevStr = GetAttr_t(xeCommand, "IsGetValFromDev");
                bool isGetFromDev = false;
                // Only the text "true", in any letter case, enables IsGetValFromDev; a missing or
                // different value leaves it false.
                if (isGetFromDevStr != null && isGetFromDevStr.ToLowerInvariant().Equals("true"))
                {
                    isGetFromDev = true;
                }
                XmlCommandMap cmd = new XmlCommandMap(name, condition, triggerLst);

                if (!ParseFuncXElement(xeCommand, cmd, verify_, condition, isGetFromDev))
                {
                    return false;
                }

                // Names are checked against everything already in CmdDict, which Parse does not
                // clear, so a repeated name throws with the Ex_DuplicateCommand message.
                if (CmdDict.ContainsKey(name))
                {
                    throw new Exception(string.Format(Properties.Resources.Ex_DuplicateCommand, name));
                }

                CmdDict.Add(name, cmd);
            }

            return true;
        }

        /// <summary>
        /// Concatenates the trigger lists of all commands in dictionary enumeration order; a
        /// variable named by two commands appears twice.
        /// </summary>
        public List<string> GetTriggeredRegLst()
        {
            List<string> retLst = new List<string>();
            foreach (var kp in this.CmdDict)
            {
                if (kp.Value.TriggerVarList != null && kp.Value.TriggerVarList.Count > 0)
                {
                    retLst.AddRange(kp.Value.TriggerVarList.ToArray());
                }
            }

            return retLst;
        }
    }
}
