/*
 * Reads a font data description from an XDocument whose root element is FontDataInfo. The
 * BasicInfo element gives the comm codes and the file, group and per-group counts. The
 * GroupTemplate element gives one inner-code layout and one character-pattern layout, which are
 * copied into a config for every group. Groups are counted from BasicInfo.GroupNum, so BasicInfo
 * must come before GroupTemplate for them to use its counts. A malformed section throws, and
 * FontXmlInfo is assigned only after the whole root has been read.
 */
using System;
using System.Xml.Linq;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.SupportPackage.Src.Util;

namespace GARDERA.DRALAVIA.SupportPackage.Src.XmlParser
{
    public class XmlParser_FontDataInfo : XmlParser_DeviceModelBase
    {
        /// <summary>
        /// Stays as it was until a FontDataInfo root has been read without an exception.
        /// </summary>
        public FontXmlInfoBase FontXmlInfo;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="devType">设备类型</param>
        /// <param name="protocol">协议类型</param>
        /// <param name="version">文件版本</param>
        public XmlParser_FontDataInfo(string devType, ProtocolType protocol, string version)
            : base(devType, protocol, version)
        {
        }

        /// <summary>
        /// 解析
        /// </summary>
        /// <param name="xmlDoc">xml文件</param>
        /// <returns>成功与否</returns>
        protected override bool Parse(XDocument xmlDoc)
        {
            if (null == xmlDoc || !CheckDevModelXml(xmlDoc.Root))
            {
                return false;
            }

            // A document that passes CheckDevModelXml but has a different root name still returns
            // true and leaves FontXmlInfo unchanged.
            if (null != xmlDoc.Root && xmlDoc.Root.Name == "FontDataInfo")
            {
                Parse550TypeXmlNode(xmlDoc.Root);
            }

            return true;
        }

        private void Parse550TypeXmlNode(XElement xmlFont)
        {
            FontXmlInfo fontInfo = new FontXmlInfo();

            // Both section parsers write into this map, so the counts and groups they produce end
            // up in fontInfo.
            var readCmdMap = fontInfo.FontExecCmdMap as XmlParseFontCommandMap;

            // Children are handled in document order, and names other than the two below are
            // skipped. A second GroupTemplate appends another full set of groups.
            foreach (XElement funNode in xmlFont.Elements())
            {
                if (funNode.Name == "BasicInfo")
                {
                    if (!ParseBasicFunc(funNode, readCmdMap))
                    {
                        throw new Exception("解析字模XML节点失败");
                    }
                }
                else if (funNode.Name == "GroupTemplate")
                {
                    if (!ParseGroupTemplate(funNode, readCmdMap))
                    {
                        throw new Exception("解析字模解析表XML节点失败");
                    }
                   
                }
                
            }

            FontXmlInfo = fontInfo;
        }

        /// <summary>
        /// 解析基本信息
        /// </summary>
        /// <param name="xmlReadFunc">解析访问节点</param>
        /// <param name="readCmdMap">功能指令映射</param>
        /// <returns>成功与否</returns>
        private bool ParseBasicFunc(XElement xmlReadFunc, XmlParseFontCommandMap readCmdMap)
        {
            if (null == xmlReadFunc)
            {
                return false;
            }

            // An element with no attributes counts as success and leaves BasicInfo unchanged.
            if (!xmlReadFunc.HasAttributes)
            {
                return true;
            }
           
            int fileNum = -1,groupNum = -1, countPerGroup = -1;
            // All three counts must parse as integers, or the method returns false without
            // touching BasicInfo. The comm codes and counts are only assigned after that check.
            if (Int32.TryParse(GetAttr_t(xmlReadFunc, "FileNum"), out fileNum)
                && Int32.TryParse(GetAttr_t(xmlReadFunc, "GroupNum"), out groupNum)
                && Int32.TryParse(GetAttr_t(xmlReadFunc, "CountPerGroup"), out countPerGroup))
            {

                readCmdMap.BasicInfo.ReadCode = ConvertCommCode(GetAttr_t(xmlReadFunc, "ReadCode"));
                readCmdMap.BasicInfo.WriteCode = ConvertCommCode(GetAttr_t(xmlReadFunc, "WriteCode"));

                readCmdMap.BasicInfo.FileNum = fileNum;
                readCmdMap.BasicInfo.GroupNum = groupNum;
                readCmdMap.BasicInfo.CountPerGroup = countPerGroup;

                return true;
            }

            return false;
        }

        /// <summary>
        /// 解析字模内部码
        /// </summary>
        /// <param name="xmlReadFunc">解析访问节点</param>
        /// <param name="readCmdMap">功能指令映射</param>
        /// <returns>成功与否</returns>
        private bool ParseGroupTemplate(XElement xmlReadFunc, XmlParseFontCommandMap readCmdMap)
        {
            if (null == xmlReadFunc)
            {
                return false;
            }

            // A template with no child elements fails.
            if (!xmlReadFunc.HasElements)
            {
                return false;
            }

            // Layout values start at -1 and names start empty. A template missing InnerCode or
            // Pattern passes these defaults into every group.
            var startIndexOfInnerCode = -1;
            var codeLength = -1;
            var endianness = -1;

            var encode= "";

            var startIndexOfPattern = -1;
            var patternLength = -1;
            var height = -1;
            var width = -1;
            var format = -1;
            var mode = -1;
            var patternEndianness = -1;
            var fontSize = -1;
            var fontName = "";

            // If InnerCode or Pattern appears more than once, the later one overwrites the earlier
            // values.
            foreach (XElement xmlNode in xmlReadFunc.Elements())
            {
                if (xmlNode.Name == "InnerCode")
                {
                    // Any numeric attribute that is missing or not an integer fails the whole
                    // template. Encode and FontName are read as text without any check.
                    if (Int32.TryParse(GetAttr_t(xmlNode, "StartIndex"), out startIndexOfInnerCode)
                        && Int32.TryParse(GetAttr_t(xmlNode, "Length"), out codeLength)
                        && Int32.TryParse(GetAttr_t(xmlNode, "Endianness"), out endianness))
                    {
                        encode = GetAttr_t(xmlNode, "Encode");
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (xmlNode.Name == "Pattern")
                {
                    if (Int32.TryParse(GetAttr_t(xmlNode, "StartIndex"), out startIndexOfPattern)
                        && Int32.TryParse(GetAttr_t(xmlNode, "Length"), out patternLength)
                        && Int32.TryParse(GetAttr_t(xmlNode, "Height"), out height)
                        && Int32.TryParse(GetAttr_t(xmlNode, "Width"), out width)
                        && Int32.TryParse(GetAttr_t(xmlNode, "Format"), out format)
                        && Int32.TryParse(GetAttr_t(xmlNode, "Mode"), out mode)
                        && Int32.TryParse(GetAttr_t(xmlNode, "Endianness"), out patternEndianness)
                        && Int32.TryParse(GetAttr_t(xmlNode, "FontSize"), out fontSize))
                    {
                        fontName = GetAttr_t(xmlNode, "FontName");
                    }
                    else
                    {
                        return false;
                    }
                }
            }

      
            // Example: GroupNum 3 and CountPerGroup 16 give groups 0, 1 and 2 starting at indexes
            // 0, 16 and 32. Each group gets its own config objects built from the same values, and
            // a GroupNum of 0 or less adds none.
            for (int i = 0; i < readCmdMap.BasicInfo.GroupNum; i++)
            {
                FontGroupConfig group = new FontGroupConfig();
                group.Number = i;
                group.StartIndex = i * readCmdMap.BasicInfo.CountPerGroup;
                group.InnerCode = new InnerCodeConfig(startIndexOfInnerCode, codeLength, encode, endianness);
                group.PatternConfig = new CharacterPatternConfig(startIndexOfPattern, patternLength, width, height,
                    format, mode, patternEndianness, fontName, fontSize);
                readCmdMap.BasicInfo.GroupLst.Add(group);
            }

            return true;
        }

        
    }
}
