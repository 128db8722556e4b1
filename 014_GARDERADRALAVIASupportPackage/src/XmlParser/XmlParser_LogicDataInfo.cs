/*
 * Turns a logic-diagram XML document into a LogicConfigInfo held in LogicInfo. Parse first passes
 * the root through the base CheckDevModelXml. It then accepts only a root named LogicDataInfo
 * whose Type is "550Series". Each recognised child section (BasicInfo, DescriptFile, LimitRule,
 * CleanRule) goes to a helper that fills one shared LogicConfigInfo. A helper that returns false
 * makes Parse550TypeXmlNode throw rather than return false, and LogicInfo is set only after every
 * section succeeds.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using GARDERA.DRALAVIA.SupportPackage.Interface;

namespace GARDERA.DRALAVIA.SupportPackage.Src.XmlParser
{
    /// <summary>
    /// 逻辑图xml解析类
    /// </summary>
    public class XmlParser_LogicDataInfo : XmlParser_DeviceModelBase
    {
        #region 定义

        /// <summary>
        /// 逻辑图配置数据
        /// </summary>
        public LogicConfigInfo LogicInfo;

        #endregion

        public XmlParser_LogicDataInfo(string devType, ProtocolType protocol, string version)
            : base(devType, protocol, version)
        {
            // Stays null until a successful 550Series parse, so callers can test it to see whether
            // parsing produced data.
            LogicInfo = null;
        }

        /// <summary>
        /// 解析逻辑图（文件描述解析）xml
        /// </summary>
        protected override bool Parse(XDocument xmlDoc)
        {
            if (xmlDoc == null || !CheckDevModelXml(xmlDoc.Root))
            {
                return false;
            }

            // A root with any other name skips all parsing, yet Parse still returns true with
            // LogicInfo unchanged.
            if (xmlDoc.Root != null && (xmlDoc.Root.Name == "LogicDataInfo"))
            {
                //获取xml类型
                string type = GetAttr_t(xmlDoc.Root, "Type");

                // Any Type other than "550Series", including a missing one, makes Parse return
                // false.
                if (type == "550Series")
                {
                    Parse550TypeXmlNode(xmlDoc.Root);
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 解析550系列表头数据
        /// </summary>
        private void Parse550TypeXmlNode(XElement xmlFont)
        {
            // Built locally and published only at the end, so an exception part way through leaves
            // LogicInfo as it was.
            LogicConfigInfo logicCfgInfo = new LogicConfigInfo();

            // Children are handled in document order, and names not listed here are ignored. A
            // repeated section overwrites the scalar fields again, but LimitRule keeps appending
            // to ValidControlCodes.
            foreach (XElement fontElement in xmlFont.Elements())
            {
                //1. 基本功能
                if (fontElement.Name == "BasicInfo")
                {
                    if (!ParseBasicFunc(fontElement, logicCfgInfo))
                    {
                        throw new Exception("解析逻辑图XML节点失败");
                    }
                }
                //2. 文件描述
                else if (fontElement.Name == "DescriptFile")
                {
                    if (!ParseDescFile(fontElement, logicCfgInfo))
                    {
                        throw new Exception("解析逻辑图文件描述XML节点失败");
                    }
                }
                //3.规则表
                else if (fontElement.Name == "LimitRule")
                {
                    if (!ParseLimitRule(fontElement, logicCfgInfo))
                    {
                        throw new Exception("解析逻辑图规则表XML节点失败");
                    }
                }
                //4.操作表
                else if (fontElement.Name == "CleanRule")
                {
                    if (!ParseCleanRule(fontElement, logicCfgInfo))
                    {
                        throw new Exception("解析逻辑图控制表XML节点失败");
                    }
                }
            }
            LogicInfo = logicCfgInfo;
        }

        private bool ParseBasicFunc(XElement xmlReadFunc, LogicConfigInfo readCmdMap)
        {
            if (xmlReadFunc == null)
            {
                return false;
            }
            // A section with no attributes counts as success and leaves the defaults in place; the
            // same holds for DescriptFile and CleanRule.
            if (!xmlReadFunc.HasAttributes)
            {
                return true;
            }

            int maxRecordCount = -1;
            // Only a decimal integer Count lets ReadCode and WriteCode be converted through the
            // base ConvertCommCode; otherwise nothing is assigned and the caller throws.
            if (Int32.TryParse(GetAttr_t(xmlReadFunc, "Count"), out maxRecordCount))

            {
                readCmdMap.ReadCode = ConvertCommCode(GetAttr_t(xmlReadFunc, "ReadCode"));
                readCmdMap.WriteCode = ConvertCommCode(GetAttr_t(xmlReadFunc, "WriteCode"));
                readCmdMap.MaxRecordCount = maxRecordCount;

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 解析文件描述
        /// </summary>
        private bool ParseDescFile(XElement xmlReadFunc, LogicConfigInfo readCmdMap)
        {
            if (xmlReadFunc == null)
            {
                return false;
            }
            if (!xmlReadFunc.HasAttributes)
            {
                return true;
            }



            int startFileAddr = -1, fileLenght = -1, controlCode = -1, endianness = -1;
            // All four attributes must be decimal integers. Because && short-circuits, parsing
            // stops at the first failure and no field is assigned.
            if (Int32.TryParse(GetAttr_t(xmlReadFunc, "StartFileAddr"), out startFileAddr)
                && Int32.TryParse(GetAttr_t(xmlReadFunc, "FileLenght"), out fileLenght)
                && Int32.TryParse(GetAttr_t(xmlReadFunc, "ControlCode"), out controlCode)
                && Int32.TryParse(GetAttr_t(xmlReadFunc, "Endianness"), out endianness)
                )
            {
                readCmdMap.StartFileAddr = startFileAddr;
                readCmdMap.FileLength = fileLenght;
                readCmdMap.ControlCodeIndex = controlCode;
                readCmdMap.FileEndianness = endianness;


                readCmdMap.FileHeader = GetAttr_t(xmlReadFunc, "FileHeader");
                //解析文件描述结构
                foreach (XElement fileStructEm in xmlReadFunc.Elements())
                {
                    string attrTypeName = GetAttr_t(fileStructEm, "Type");

                    // Each child's Type attribute names a public property of LogicConfigInfo,
                    // which is set by reflection. For example, Type="X" with StartIndex="0"
                    // Length="4" stores a LogicFileStruct(0, 4, ParseType) in property X. Children
                    // whose Type matches no property are skipped.
                    var pInfo = readCmdMap.GetType().GetProperty(attrTypeName);
                    if (pInfo == null)
                    {
                        //属性中没有
                        continue;
                    }

                    int startIndex = -1, length = -1;
                    // A child with a non-integer StartIndex or Length is skipped silently and does
                    // not fail the section.
                    if (Int32.TryParse(GetAttr_t(fileStructEm, "StartIndex"), out startIndex) && Int32.TryParse(
                        GetAttr_t(fileStructEm, "Length"), out length))
                    {
                        string parseType = GetAttr_t(fileStructEm, "ParseType");

                        LogicFileStruct logicFileStruct = new LogicFileStruct(startIndex, length, parseType);
                        pInfo.SetValue(readCmdMap, logicFileStruct, null);
                    }
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 解析控制规则表
        /// </summary>
        private bool ParseLimitRule(XElement xmlReadFunc, LogicConfigInfo readCmdMap)
        {
            if (xmlReadFunc == null)
            {
                return false;
            }
            // Unlike the other sections, a LimitRule with no child elements counts as a failure.
            if (!xmlReadFunc.HasElements)
            {
                return false;
            }

            //解析有效控制码范围
            int minCode = 0, maxCode = 0;
            foreach (XElement item in xmlReadFunc.Elements())
            {
                //ValidWidgetCode
                if (item.Name == "ValidWidgetCode")
                {
                    // Only a lowercase "0x" is stripped before the hex parse, so "0X10" fails the
                    // section. Example: minCode "0x10" and maxCode "0x12" parse to 16 and 18, and
                    // Range(16, 3) appends 16, 17 and 18. When maxCode equals minCode - 1 nothing
                    // is added, and a smaller maxCode makes Enumerable.Range throw.
                    if (Int32.TryParse(GetAttr_t(item, "minCode").Replace("0x", ""),
                                       System.Globalization.NumberStyles.HexNumber, null, out minCode) &&
                        Int32.TryParse(GetAttr_t(item, "maxCode").Replace("0x", ""),
                                       System.Globalization.NumberStyles.HexNumber, null, out maxCode))
                    {
                        readCmdMap.ValidControlCodes.AddRange(Enumerable.Range(minCode, maxCode - minCode + 1));
                    }
                    else
                    {
                        return false;
                    }
                }
                //解析有效控制个数范围
                else if (item.Name == "ValidWidgetCount")
                {
                    // The maxCode local is reused here to hold the decimal maxCount value.
                    if (Int32.TryParse(GetAttr_t(item, "maxCount"), out maxCode))
                    {
                        readCmdMap.MaxContolCount = maxCode;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // Any child other than ValidWidgetCode or ValidWidgetCount fails the whole
                    // section, so the caller throws.
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 解析控制指令操作
        /// </summary>
        private bool ParseCleanRule(XElement xmlReadFunc, LogicConfigInfo readCmdMap)
        {
            if (xmlReadFunc == null)
            {
                return false;
            }
            if (!xmlReadFunc.HasAttributes)
            {
                return true;
            }

            int fileAddr = -1, singleStart = -1, allIndex = -1;
            // FileAddr, SingleStartIndex and AllIndex must all be decimal integers, while
            // OpCommand is kept as the raw attribute string.
            if (Int32.TryParse(GetAttr_t(xmlReadFunc, "FileAddr"), out fileAddr) && Int32.TryParse(
                GetAttr_t(xmlReadFunc, "SingleStartIndex"), out singleStart) && Int32.TryParse(GetAttr_t(xmlReadFunc, "AllIndex"), out allIndex))
            {
                string opCommand = GetAttr_t(xmlReadFunc, "OpCommand");

                readCmdMap.CleanOpCommand = new CleanOpCommand(fileAddr, singleStart, allIndex, opCommand);
                return true;
            }
            return false;
        }
    }
}
