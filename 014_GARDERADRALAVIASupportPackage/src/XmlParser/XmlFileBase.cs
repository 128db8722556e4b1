/*
 * Serves as the base for XML configuration readers. A subclass overrides Parse, and callers invoke
 * one of the two Load overloads. Each overload stores the source path in xmlPath, hands the whole
 * XDocument to Parse, then empties the root element. The protected helpers are what Parse
 * implementations call to fetch attributes and child elements, to turn attribute strings into the
 * Interface enums, to build an OptionSeg from its XML, and to check display style, config type and
 * enum mode strings. Every string conversion lowercases with the invariant culture, so attribute
 * case does not matter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using System.Xml.Linq;
using GARDERA.ZENRIREX.Framework;

namespace GARDERA.DRALAVIA.SupportPackage.Src.XmlParser
{
    /// <summary>
    /// Holds the path of the last loaded file in xmlPath, which Load, Parse and Save share. The
    /// class is abstract but declares no abstract member, so subclasses override the virtual Parse
    /// and Save.
    /// </summary>
    public abstract class XmlFileBase
    {
        /// <summary>
        /// 加载配置文件
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool Load(String path, ref string msg)
        {
            if (!File.Exists(path))
            {
                // msg stays as the caller passed it, since only the exception path writes to it.
                return false;
            }			

            try
            {
                // XDocument.Load throws on malformed XML or an unreadable file; the catch below
                // turns that into false plus msg.
                XDocument xmlDoc = XDocument.Load(path);
                // Set before Parse runs, so a Parse override can already read xmlPath.
                xmlPath = path;    //记录配置文件路径，以便保存时查找对应文件
                XElement root = xmlDoc.Root;  //第一步获取到<Root>元素
                // The result comes entirely from the overridden Parse; the base version returns
                // false.
                bool result= Parse(xmlDoc);
                // RemoveAll drops every child node and attribute of the root once Parse is done.
                // Parse must therefore finish all reading before it returns, because later lookups
                // through this document find an empty root.
                xmlDoc.Root.RemoveAll(); //执行完后删除文档所有数据(释放资源)                
                return result;
            }
            catch (Exception e)
            {
                // Logs the message and stack trace through LoggingService before handing the
                // message back in msg.
                LoggingService.Error(string.Format("Message:{0}(StackTrace:{1})", e.Message, e.StackTrace));
                msg = e.Message;
            }
            return false;
        }
        /// <summary>
        /// Same flow for a document the caller already holds, with no file check; path is only
        /// recorded. The caller's own document has its root emptied after Parse. A null xmlDoc
        /// throws on the Root access, which ends as false with msg set.
        /// </summary>
        public bool Load(XDocument xmlDoc, String path, ref string msg)
        {
            try
            {
                xmlPath = path;    //记录配置文件路径，以便保存时查找对应文件
                XElement root = xmlDoc.Root;  //第一步获取到<Root>元素
                bool result = Parse(xmlDoc);
                xmlDoc.Root.RemoveAll(); //执行完后删除文档所有数据(释放资源)                
                return result;
            }
            catch (Exception e)
            {
                LoggingService.Error(string.Format("Message:{0}(StackTrace:{1})", e.Message, e.StackTrace));
                msg = e.Message;
            }
            return false;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <returns></returns>
        public virtual bool Save()
        {
            return false;
        }

        /// <summary>
        /// 获取节点属性值，如果属性名称不存在，将返回null
        /// </summary>
        /// <param name="node">节点</param>
        /// <param name="attrName">属性名称</param>
        /// <returns>属性值</returns>
        protected string GetAttr(XElement node, string attrName)
        {
            if (node == null)
            {
                return null;
            }
            if (node.Attribute(attrName) != null)
            {
                return node.Attribute(attrName).Value;
            }
            return null;
        }
        /// <summary>
        /// Gives the same result as GetAttr, except that any exception during the lookup leaves
        /// value null instead of escaping to the caller.
        /// </summary>
        protected string GetAttr_t(XElement node, string attrName)
        {
            if (node == null)
            {
                return null;
            }
            string value = null;
            try
            {
                if (node.Attribute(attrName) != null)
                {
                    value = node.Attribute(attrName).Value;
                }
            }
            catch (Exception)
            {
            }
            return value;
        }

        /// <summary>
        /// 根据元素名称获取元素对象
        /// </summary>
        /// <param name="node"></param>
        /// <param name="elementName">元素名称</param>
        /// <returns></returns>
        protected XElement GetElement(XElement node, string elementName)
        {
            if (!node.HasElements)
            {
                return null;
            }

            foreach (XElement e in node.Elements())
            {
                if (e.Name == elementName)
                {
                    return e;
                }
            }
            return null;
        }
        /// <summary>
        /// Like GetElement, but a missing child throws an Exception naming the element. A node with
        /// no children at all still returns null without throwing.
        /// </summary>
        protected XElement GetElement_t(XElement node, string elementName)
        {
            if (!node.HasElements)
            {
                return null;
            }

            XElement xElement = null;
            foreach (XElement e in node.Elements())
            {
                if (e.Name == elementName)
                {
                    xElement = e;
                    break;
                }
            }
            if (xElement == null)
            {
                throw new Exception("元素（" + elementName + "）不存在");
            }
            return xElement;
        }
        /// <summary>
        /// 查找第一个属性和值匹配的元素
        /// </summary>
        /// <param name="node"></param>
        /// <param name="eleName">查找的元素名</param>
        /// <param name="attriName">属性名称</param>
        /// <param name="attriValue">属性的值</param>
        /// <returns></returns>
        protected XElement GetElementByAttri(XElement node, string eleName, string attriName, string attriValue)
        {
            if (!node.HasElements)
            {
                return null;
            }

            foreach (XElement e in node.Elements())
            {
                if (e.Name == eleName && attriValue == GetAttr(e, attriName))
                {
                    return e;
                }
            }
            return null; ;
        }

        /// <summary>
        /// 添加属性
        /// </summary>
        /// <param name="node"></param>
        /// <param name="attrName"></param>
        /// <param name="attrValue"></param>
        /// <returns></returns>
        protected bool AddAttr(XElement node, string attrName, string attrValue)
        {
            try
            {
                XAttribute xAttr = new XAttribute(attrName, attrValue);
                node.Add(xAttr);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return false;
        }

        /// <summary>
        /// VarType转化
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        protected GARDERA.DRALAVIA.SupportPackage.Interface.VarType ConvertVarType(string type)
        {
            if (string.IsNullOrWhiteSpace(type))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.VarType.NoType;
            }
            if (type.ToLowerInvariant().Equals("bool"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.VarType.BOOL;
            }
            if (type.ToLowerInvariant().Equals("uint8"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.VarType.UINT8;
            }
            if (type.ToLowerInvariant().Equals("int8"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.VarType.INT8;
            }
            if (type.ToLowerInvariant().Equals("uint16"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.VarType.UINT16;
            }
            if (type.ToLowerInvariant().Equals("int16"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.VarType.INT16;
            }
            if (type.ToLowerInvariant().Equals("uint32"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.VarType.UINT32;
            }
            if (type.ToLowerInvariant().Equals("int32"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.VarType.INT32;
            }
            if (type.ToLowerInvariant().Equals("uint64"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.VarType.UINT64;
            }
            if (type.ToLowerInvariant().Equals("int64"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.VarType.INT64;
            }
            if (type.ToLowerInvariant().Equals("fp32"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.VarType.FP32;
            }
            if (type.ToLowerInvariant().Equals("fp64"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.VarType.FP64;
            }
            if (type.ToLowerInvariant().Equals("string"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.VarType.STRING;
            }
            if (type.ToLowerInvariant().Equals("datetime"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.VarType.DATETIME;
            }
            if (type.ToLowerInvariant().Equals("datetimenoms"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.VarType.DATETIMENOMS;
            }
            if (type.ToLowerInvariant().Equals("datetimenomin"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.VarType.DATETIMENOMIN;
            }
            if (type.ToLowerInvariant().Equals("dailyprofileparam"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.VarType.DAILYPROFILEPARAM;
            }
            if (type.ToLowerInvariant().Equals("specialdayparam"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.VarType.SPECIALDAYPARAM;
            }
            if (type.ToLowerInvariant().Equals("specialdayparam_highestbytefixed_0"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.VarType.SPECIALDAYPARAM_HIGHESTBYTEFIXED_0;
            }
            if (type.ToLowerInvariant().StartsWith("harmonicdata"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.VarType.HARMONICDATA_COMMON;
            }
            if (type.ToLowerInvariant().Equals("harmonicdata_3i_31"))//额外的类型 2016/01/09 混合表
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.VarType.HARMONICDATA_3I_31;
            }
            if (type.ToLowerInvariant().Equals("harmonicdata_3u_31"))//额外的类型 2016/01/09 混合表
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.VarType.HARMONICDATA_3U_31;
            }
            if (type.ToLowerInvariant().Equals("harmonicdata_63"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.VarType.HARMONICDATA_63;
            }
            if (type.ToLowerInvariant().Equals("harmonicdata_3u_4i_63_uint16"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.VarType.HARMONICDATA_3U_4I_63_UINT16;
            }
            if (type.ToLowerInvariant().Equals("harmonicdata_4i_4u_63_uint16"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.VarType.HARMONICDATA_4I_4U_63_UINT16;
            }
            if (type.ToLowerInvariant().Equals("harmonicdata_4u_4i_63"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.VarType.HARMONICDATA_4U_4I_63;
            }
            if (type.ToLowerInvariant().Equals("harmonicdata_4i_4u_63"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.VarType.HARMONICDATA_4I_4U_63;
            }
            if (type.ToLowerInvariant().Equals("dynamic"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.VarType.DYNAMIC;
            }
            return GARDERA.DRALAVIA.SupportPackage.Interface.VarType.NoType;
        }


        /// <summary>
        /// RegRWType转化
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        protected GARDERA.DRALAVIA.SupportPackage.Interface.RWType ConvertRegRWType(string type)
        {
            if (string.IsNullOrWhiteSpace(type))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.RWType.NoType;
            }
            if (type.ToLowerInvariant().Equals("ro"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.RWType.RO;
            }
            if (type.ToLowerInvariant().Equals("rw"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.RWType.RW;
            }
            if (type.ToLowerInvariant().Equals("wo"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.RWType.WO;
            }
            return GARDERA.DRALAVIA.SupportPackage.Interface.RWType.NoType;
        }


        /// <summary>
        /// CommCode转化
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        protected GARDERA.DRALAVIA.SupportPackage.Interface.CommCode ConvertCommCode(string code)
        {
            if (string.IsNullOrWhiteSpace(code))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.CommCode.kO3H;
            }
            if (code.ToLowerInvariant().Equals("03h"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.CommCode.kO3H;
            }
            if (code.ToLowerInvariant().Equals("10h"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.CommCode.k10H;
            }
            if (code.ToLowerInvariant().Equals("05h"))//特殊功能码05H 用于遥控等
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.CommCode.k05H;
            }
            if (code.ToLowerInvariant().Equals("14h"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.CommCode.k14H;
            }
            if (code.ToLowerInvariant().Equals("46h"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.CommCode.k46H;
            }
            if (code.ToLowerInvariant().Equals("47h"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.CommCode.k47H;
            }
            if (code.ToLowerInvariant().Equals("15h"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.CommCode.k15H;
            }
            return GARDERA.DRALAVIA.SupportPackage.Interface.CommCode.kO3H;
        }


        /// <summary>
        /// ReadRuleProperty转化
        /// </summary>
        /// <param name="ruleProperty"></param>
        /// <returns></returns>
        protected GARDERA.DRALAVIA.SupportPackage.Interface.ReadRuleProperty ConvertReadRuleProperty(string ruleProperty)
        {
            if (string.IsNullOrWhiteSpace(ruleProperty))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.ReadRuleProperty.kNoRule;
            }
            if (ruleProperty.ToLowerInvariant().Equals("index"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.ReadRuleProperty.kIndex;
            }
            if (ruleProperty.ToLowerInvariant().Equals("year"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.ReadRuleProperty.kYear;
            }
            if (ruleProperty.ToLowerInvariant().Equals("month"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.ReadRuleProperty.kMonth;
            }
            if (ruleProperty.ToLowerInvariant().Equals("yearmonth"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.ReadRuleProperty.kYearMonth;
            }
            if (ruleProperty.ToLowerInvariant().Equals("day"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.ReadRuleProperty.kDay;
            }
            if (ruleProperty.ToLowerInvariant().Equals("hour"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.ReadRuleProperty.kHour;
            }
            if (ruleProperty.ToLowerInvariant().Equals("dayhour"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.ReadRuleProperty.kDayHour;
            }
            if (ruleProperty.ToLowerInvariant().Equals("min"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.ReadRuleProperty.kMin;
            }
            if (ruleProperty.ToLowerInvariant().Equals("sec"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.ReadRuleProperty.kSec;
            }
            if (ruleProperty.ToLowerInvariant().Equals("minsec"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.ReadRuleProperty.kMinSec;
            }
            if (ruleProperty.ToLowerInvariant().Equals("msec"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.ReadRuleProperty.kMsec;
            }
            if (ruleProperty.ToLowerInvariant().Equals("var"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.ReadRuleProperty.kVar;
            }
            return GARDERA.DRALAVIA.SupportPackage.Interface.ReadRuleProperty.kNoRule;
        }

        /// <summary>
        /// ProtocolType转化
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        protected GARDERA.DRALAVIA.SupportPackage.Interface.ProtocolType ConvertProtocolType(string type)
        {
            if (string.IsNullOrWhiteSpace(type))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.ProtocolType.NoProtocol;
            }
            if (type.ToLowerInvariant().Equals("modbus"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.ProtocolType.Modbus;
            }
            if (type.ToLowerInvariant().Equals("profibus"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.ProtocolType.Profibus;
            }
            if (type.ToLowerInvariant().Equals("ftp"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.ProtocolType.Ftp;
            }
            if (type.ToLowerInvariant().Equals("fixedheadermodbus"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.ProtocolType.FixedHeaderModbus;
            }
            if (type.ToLowerInvariant().Equals("sgccmodbusrtu"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.ProtocolType.QualatiaModbusRtu;
            }
            if (type.ToLowerInvariant().Equals("dlt645"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.ProtocolType.DLT645;
            }
            return GARDERA.DRALAVIA.SupportPackage.Interface.ProtocolType.NoProtocol;
        }

        /// <summary>
        /// Produces uppercase names for Modbus, Profibus and Ftp and mixed-case names for
        /// FixedHeaderModbus and QualatiaModbusRtu. Any other value, NoProtocol included, yields an
        /// empty string. MODBUS fed back through ConvertProtocolType lowercases to modbus and
        /// returns Modbus again.
        /// </summary>
        protected string ConvertToProtocolStr(GARDERA.DRALAVIA.SupportPackage.Interface.ProtocolType type)
        {
            switch (type)
            {
                case GARDERA.DRALAVIA.SupportPackage.Interface.ProtocolType.Modbus:
                    return "MODBUS";
                case GARDERA.DRALAVIA.SupportPackage.Interface.ProtocolType.Profibus:
                    return "PROFIBUS";
                case GARDERA.DRALAVIA.SupportPackage.Interface.ProtocolType.Ftp:
                    return "FTP";
                case GARDERA.DRALAVIA.SupportPackage.Interface.ProtocolType.FixedHeaderModbus:
                    return "FixedHeaderModbus";
                case GARDERA.DRALAVIA.SupportPackage.Interface.ProtocolType.QualatiaModbusRtu:
                    return "QualatiaModbusRtu";
                default:
                    return "";
            }
        }

        /// <summary>
        /// MergeType转化
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        protected GARDERA.DRALAVIA.SupportPackage.Interface.MergeType ConvertMergeType(string type)
        {
            if (string.IsNullOrWhiteSpace(type))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.MergeType.Allowed;
            }
            if (type.ToLowerInvariant().Equals("allowed"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.MergeType.Allowed;
            }
            if (type.ToLowerInvariant().Equals("forcedstart"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.MergeType.ForcedStart;
            }
            if (type.ToLowerInvariant().Equals("prohibitend"))
            {
                return GARDERA.DRALAVIA.SupportPackage.Interface.MergeType.ProhibitEnd;
            }
            return GARDERA.DRALAVIA.SupportPackage.Interface.MergeType.Allowed;
        }

        /// <summary>
        /// 解析选项段
        /// </summary>
        /// <param name="optSegXle"></param>
        /// <returns></returns>
        protected GARDERA.DRALAVIA.SupportPackage.Interface.OptionSeg ParseOptionSegXElement(XElement optSegXle)
        {
            string name = GetAttr_t(optSegXle, "Name");
            string desc = GetAttr_t(optSegXle, "Desc");
            GARDERA.DRALAVIA.SupportPackage.Interface.OptionSeg optionSeg = new GARDERA.DRALAVIA.SupportPackage.Interface.OptionSeg(name, desc);
            // IsOptional changes only for true or false in any case; an absent or other value
            // leaves whatever the constructor set.
            string opt = GetAttr_t(optSegXle, "Optional");
            if (opt != null)
            {
                if (opt.ToLowerInvariant().Equals("true"))
                {
                    optionSeg.IsOptional = true;
                }
                else if (opt.ToLowerInvariant().Equals("false"))
                {
                    optionSeg.IsOptional = false;
                }
            }

            // A fresh list on each call, so options never carry over between segments and the
            // duplicate check covers only this segment.
            optionSeg.OptCmdLst = new List<GARDERA.DRALAVIA.SupportPackage.Interface.Option>();
            foreach (XElement xle in optSegXle.Elements())
            {
                if (xle.Name == "Opt")
                {
                    GARDERA.DRALAVIA.SupportPackage.Interface.Option temp = new GARDERA.DRALAVIA.SupportPackage.Interface.Option(GetAttr_t(
                        xle, "Key"),  GetAttr_t(xle, "Value"), GetAttr_t(xle, "Command"));
                    // A repeated Key throws an Exception naming the segment and the key, which
                    // aborts the whole segment parse.
                    GARDERA.DRALAVIA.SupportPackage.Interface.Option sameOption = optionSeg.OptCmdLst.Find(option=>
                        {
                            return option.Key == temp.Key;
                            
                        });
                    if (sameOption!=null)
                    {
                        throw new Exception("version中OptionSeg："+name+"下的Opt："+temp.Key+"重名");
                    }
                    optionSeg.OptCmdLst.Add(temp);                   
                }
                else if (xle.Name == "DeselectOpt")
                {
                    // If several DeselectOpt children exist, the Command of the last one wins.
                    optionSeg.DeselectCmd = GetAttr_t(xle, "Command");
                }
                else
                {
                    //参数文件、设备模板
                }
            }
            return optionSeg;
        }
      
        /// <summary>
        ///子类实现解析
        /// </summary>
        /// <param name="xmlDoc"> XML中解析的文档对象</param>
        /// <returns></returns>
        protected virtual bool Parse(XDocument xmlDoc)
        {
            return false;
        }

        /// <summary>
        /// 配置文件路径
        /// </summary>
        protected string xmlPath = "";


        /// <summary>
        /// 验证配置文件中xml的ConfigDispStyle属性
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        protected bool VerifyConfigDispStyle(string type)
        {
            if (type.ToLowerInvariant().Equals("datagrid") ||
                type.ToLowerInvariant().Equals("vector") ||
                type.ToLowerInvariant().Equals("button")||
                type.ToLowerInvariant().Equals("histogram")||
                type.ToLowerInvariant().Equals("plot"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 验证配置文件中xml的VerifyConfigType属性
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        protected bool VerifyConfigType(string type)
        {
            if (type.ToLowerInvariant().Equals("parameter") ||
                type.ToLowerInvariant().Equals("parameterex1") ||
                type.ToLowerInvariant().Equals("parameterex2") ||
                type.ToLowerInvariant().Equals("parameterex3") ||
                type.ToLowerInvariant().Equals("realtime") ||
                type.ToLowerInvariant().Equals("realtimeex1") ||
                type.ToLowerInvariant().Equals("realtimeex2") ||
                type.ToLowerInvariant().Equals("realtimeex3") ||
                type.ToLowerInvariant().Equals("control") ||
                type.ToLowerInvariant().Equals("controlex1") ||
                type.ToLowerInvariant().Equals("controlex2") ||
                type.ToLowerInvariant().Equals("controlex3") ||
                type.ToLowerInvariant().Equals("soe") ||
                type.ToLowerInvariant().Equals("soeex1") ||
                type.ToLowerInvariant().Equals("soeex2") ||
                type.ToLowerInvariant().Equals("soeex3") ||
                type.ToLowerInvariant().Contains("550soe") ||
                type.ToLowerInvariant().Equals("pqlog") ||
                type.ToLowerInvariant().Equals("thismaxdemand") ||
                type.ToLowerInvariant().Equals("thismaxdemandex1") ||
                type.ToLowerInvariant().Equals("thismaxdemandex2") ||
                type.ToLowerInvariant().Equals("thismaxdemandex3") ||
                type.ToLowerInvariant().Equals("lastmaxdemand") ||
                type.ToLowerInvariant().Equals("lastmaxdemandex1") ||
                type.ToLowerInvariant().Equals("lastmaxdemandex2") ||
                type.ToLowerInvariant().Equals("lastmaxdemandex3") ||
                type.ToLowerInvariant().Equals("thismaxlog") ||
                type.ToLowerInvariant().Equals("thismaxlogex1") ||
                type.ToLowerInvariant().Equals("thismaxlogex2") ||
                type.ToLowerInvariant().Equals("thismaxlogex3") ||
                type.ToLowerInvariant().Equals("thisminlog") ||
                type.ToLowerInvariant().Equals("thisminlogex1") ||
                type.ToLowerInvariant().Equals("thisminlogex2") ||
                type.ToLowerInvariant().Equals("thisminlogex3") ||
                type.ToLowerInvariant().Equals("lastmaxlog") ||
                type.ToLowerInvariant().Equals("lastmaxlogex1") ||
                type.ToLowerInvariant().Equals("lastmaxlogex2") ||
                type.ToLowerInvariant().Equals("lastmaxlogex3") ||
                type.ToLowerInvariant().Equals("lastminlog") ||
                type.ToLowerInvariant().Equals("lastminlogex1") ||
                type.ToLowerInvariant().Equals("lastminlogex2") ||
                type.ToLowerInvariant().Equals("lastminlogex3") ||
                type.ToLowerInvariant().Equals("dailyfrozendata") ||
                type.ToLowerInvariant().Equals("dailyfrozendataex1") ||
                type.ToLowerInvariant().Equals("dailyfrozendataex2") ||
                type.ToLowerInvariant().Equals("dailyfrozendataex3") ||
                type.ToLowerInvariant().Equals("monthlyfrozendata") ||
                type.ToLowerInvariant().Equals("monthlyfrozendataex1") ||
                type.ToLowerInvariant().Equals("monthlyfrozendataex2") ||
                type.ToLowerInvariant().Equals("monthlyfrozendataex3") ||
                type.ToLowerInvariant().Equals("datarecorder") ||
                type.ToLowerInvariant().Equals("datarecorderex1") ||
                type.ToLowerInvariant().Equals("datarecorderex2") ||
                type.ToLowerInvariant().Equals("datarecorderex3") ||
                type.ToLowerInvariant().Equals("energybill") ||
                type.ToLowerInvariant().Equals("energybillex1") ||
                type.ToLowerInvariant().Equals("energybillex2") ||
                type.ToLowerInvariant().Equals("energybillex3") ||
                type.ToLowerInvariant().Equals("font") ||
                type.ToLowerInvariant().Equals("logic") ||
                type.ToLowerInvariant().Equals("auditrecord"))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 验证配置文件中xml的EnumConfigMode属性
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        protected bool VerifyEnumConfigMode(string mode)
        {
            if (mode.ToLowerInvariant().Equals("combobox") ||
                mode.ToLowerInvariant().Equals("dialog"))
            {
                return true;
            }
            return false;
        }
    }
}
