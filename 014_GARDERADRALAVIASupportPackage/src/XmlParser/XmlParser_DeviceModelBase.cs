/*
 * Base for device template parsers that check a template's header and turn function elements into
 * XMLFunctionBase objects. The constructor fixes the expected device type, protocol and version,
 * which CheckDevModelXml compares against the root's attributes. ParseFuncXElement passes each
 * child of a function element to ParseExecuteCodeXElement. That method creates one function object
 * per tag, lets it read its own XML, and appends it to the map's FunNode list. An IF tag recurses
 * through ParseIFXElement with a combined condition string, and failures in this chain end as a
 * false result.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using AdvancedConfigManager;

namespace GARDERA.DRALAVIA.SupportPackage.Src.XmlParser
{
    /// <summary>
    /// Parse still returns false at this level, so concrete template classes must supply their own.
    /// </summary>
    public abstract class XmlParser_DeviceModelBase : XmlFileBase
    {
        protected string DevType;
        protected ProtocolType Protocol;
        protected string Version;
        /// <summary>
        /// 设备模板构造时必须传入
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="protocol"></param>
        /// <param name="version"></param>
        public XmlParser_DeviceModelBase(string devType, ProtocolType protocol, string version)
        {
            DevType = devType;
            Protocol = protocol;
            Version = version;
        }
        /// <summary>
        /// 解析由具体的解析设备模板的类来实现
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <returns></returns>
        protected override bool Parse(XDocument xmlDoc)
        {
            return false;
        }

        /// <summary>
        /// 验证设备模板文件的数据（Info标签的数据和构造期间的数据）
        /// </summary>
        /// <param name="root"></param>
        /// <returns></returns>
        protected bool CheckDevModelXml(XElement root)
        {
            if (root != null
                &&
                AdvancedConfigManager.OemConfig.ObtainMappingDevType(GetAttr_t(root, "DevType")).Equals(DevType)
                &&
                ConvertProtocolType(GetAttr_t(root, "Protocol")).Equals(Protocol) 
                &&
                GetAttr_t(root, "Version").Equals(Version))
            {
                return true;
            }
            throw new Exception(GARDERA.DRALAVIA.SupportPackage.Properties.Resources.Ex_VerifyFailed);
        }

        /// <summary>
        /// 解析功能函数的标签Root，传入的是函数的头部标签，
        /// 可以为设备模板中的Func，实时数据表的UpgradeFunc节点
        /// 也可以的xml的IF节点
        /// 传入的参数DataCache非null时表示要更新管理器，否则解析成功时表示要写入管理器，
        /// verify为非null进表示需要验证函数的合法性
        /// </summary>
        /// <param name="funcXle"></param>
        /// <param name="funcMap"></param>
        /// <param name="verify"></param>
        /// <returns></returns>
        protected bool ParseFuncXElement(XElement funcXle, XMLFunctionMap funcMap, XmlVarVerify verify, 
            string condition = "True", bool isGetCondionValFromDev = false)
        {
            if (funcXle == null || funcMap == null)
            {
                return false;
            }
            try
            {
                foreach (XElement xle in funcXle.Elements())//解析func下的函数
                {
                    if (ParseExecuteCodeXElement(xle, funcMap, verify, condition, isGetCondionValFromDev)==false)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
       

        /// <summary>
        /// 解析IF标签
        /// </summary>
        /// <param name="funcXle"></param>
        /// <param name="funcMap"></param>
        /// <param name="verify"></param>
        /// <param name="preCondition">上层的condition，用于对if的condition复合</param>
        /// <param name="isGetCondionValFromDev">额外增加的指示标志，表示是否从设备中获取符合Condition的值</param>
        /// <returns></returns>
        protected bool ParseIFXElement(XElement funcXle, XMLFunctionMap funcMap, XmlVarVerify verify, string preCondition, bool isGetCondionValFromDev)
        {
            // Example: preCondition True and Condition A>1 give (True)and(A>1); an IF nested
            // inside with B==2 gives ((True)and(A>1))and(B==2). A missing Condition attribute
            // concatenates as empty text, giving (True)and().
            string condition = "(" + preCondition + ")and(" + GetAttr_t(funcXle,"Condition")+ ")";
            string str = GetAttr_t(funcXle, "IsGetValFromDev");
            // The flag can only be turned on here. Once an outer IF sets it, every nested code
            // element and IF receives true.
            if (str != null && str.ToLowerInvariant().Equals("true"))//遇到标志后全部设为true
            {
                isGetCondionValFromDev = true;
            }

            // An IF with no children adds nothing to the map and still counts as success. The IF
            // itself never becomes a function node; only its children do.
            if (funcXle.HasElements)
            {
                foreach (XElement xle in funcXle.Elements())//IF节点只包含代码标签
                {
                    if (ParseExecuteCodeXElement(xle, funcMap, verify, condition, isGetCondionValFromDev) == false)
                    {
                        return false;
                    }
                }
            }
            else
            {//没有元素也返回正确
                return true;
            }
            return true;
        }


        /// <summary>
        /// 解析可执行的代码节点如：SetVarDefault、SetVarMax、SetVarMin、SetOptionVal、SetVarInt，IF
        ///  是一般功能函数和IF国际功能函数的通用解析
        /// </summary>
        /// <param name="codeXle"></param>
        /// <param name="funcMap"></param>
        /// <param name="verify"></param>
        /// <returns></returns>
        protected bool ParseExecuteCodeXElement(XElement codeXle, XMLFunctionMap funcMap, 
            XmlVarVerify verify, string condition, bool isGetCondionValFromDev)
        {
            // Exceptions thrown below, including the disallowed-tag and unknown-tag errors, are
            // caught and become false, so callers receive no message.
            try
            {
                bool isParseEnumFromCurValue= false;
                string msg = GetAttr_t(codeXle, "Msg");
                string tag = codeXle.Name.ToString();
                if (tag!="IF")
                {
                    // On a code element this attribute sets only isParseEnumFromCurValue for this
                    // one function and leaves the inherited condition flag unchanged. On an IF it
                    // is read by ParseIFXElement instead.
                    string str = GetAttr_t(codeXle, "IsGetValFromDev");
                    if (str != null && str.ToLowerInvariant().Equals("true"))
                    {
                        isParseEnumFromCurValue = true;
                    }
                }
                //验证函数是否允许调用
                if (!funcMap.XmlFuncCheck(tag))
                {
                    throw new Exception(string.Format(GARDERA.DRALAVIA.SupportPackage.Properties.Resources.Ex_ConnotUse, tag, funcMap.Type.ToString()));
                }
                XMLFunctionBase function;//对应的功能类
                #region  生成具体功能类
                switch (tag)
                {
                    // Each case pairs its tag with the DataValType it targets. The Unit, Format,
                    // Type and Name setters, the enum and bit setters, and the register set
                    // functions take no isParseEnumFromCurValue argument.
                    case "SetVarInt":
                        {
                            function = new XMLFunction_SetVarInt(condition, msg,DataValType.Val, 
                                isGetCondionValFromDev, isParseEnumFromCurValue);
                            break;
                        }
                    case "SetVarUint":
                        {
                            function = new XMLFunction_SetVarUint(condition, msg, DataValType.Val,
                                isGetCondionValFromDev, isParseEnumFromCurValue);
                            break;
                        }
                    case "SetVarFP":
                        {
                            function = new XMLFunction_SetVarFP(condition, msg, DataValType.Val,
                                isGetCondionValFromDev, isParseEnumFromCurValue);
                            break;
                        }
                    case "SetVarMax":
                        {
                            function = new XMLFunction_SetVarMax(condition, msg,DataValType.Max,
                                isGetCondionValFromDev, isParseEnumFromCurValue);
                            break;
                        }
                    case "SetVarMin":
                        {
                            function = new XMLFunction_SetVarMin(condition, msg, DataValType.Min,
                                isGetCondionValFromDev, isParseEnumFromCurValue);
                            break;
                        }
                    case "SetVarDefault":
                        {
                            function = new XMLFunction_SetVarDefault(condition, msg, DataValType.Default,
                             isGetCondionValFromDev, isParseEnumFromCurValue);
                            break;
                        }
                    case "SetVarMag":
                        {
                            function = new XMLFunction_SetVarMag(condition, msg, DataValType.Mag,
                                isGetCondionValFromDev, isParseEnumFromCurValue);
                            break;
                        }
                    case "SetVarStep":
                        {
                            function = new XMLFunction_SetVarStep(condition, msg, DataValType.Step,
                                isGetCondionValFromDev, isParseEnumFromCurValue);
                            break;
                        }
                    case "SetVarUnit":
                        {
                            function = new XMLFunction_SetVarUnit(condition, msg, DataValType.Unit,
                                isGetCondionValFromDev);
                            break;
                        }
                    case "SetVarFormat":
                        {
                            function = new XMLFunction_SetVarFormat(condition, msg, DataValType.Format,
                                isGetCondionValFromDev);
                            break;
                        }
                    case "SetVarType":
                        {
                            function = new XMLFunction_SetRegDataType(condition, msg, DataValType.RegDataType,
                                isGetCondionValFromDev);
                            break;
                        }
                    case "SetVarName":
                        {
                            function = new XMLFunction_SetVarName(condition, msg, DataValType.Name,
                                isGetCondionValFromDev);
                            break;
                        }
                    case "SetVarValid":
                        {
                            function = new XMLFunction_SetVarValid(condition, msg, DataValType.Valid,
                                isGetCondionValFromDev, isParseEnumFromCurValue);
                            break;
                        }
                    case "SetVarHide":
                        {
                            function = new XMLFunction_SetVarHide(condition, msg, DataValType.Hide,
                                isGetCondionValFromDev, isParseEnumFromCurValue);
                            break;
                        }
                    case "SetVarValidEnum":
                        {
                            function = new XMLFunction_SetVarValidEnum(condition, msg, DataValType.ValidEnum,
                                isGetCondionValFromDev);
                            break;
                        }
                    case "SetVarInvalidEnum":
                        {
                            function = new XMLFunction_SetVarInvalidEnum(condition, msg, DataValType.InvalidEnum,
                                isGetCondionValFromDev);
                            break;
                        }
                    case "SetVarValidBit":
                        {
                            function = new XMLFunction_SetVarValidBit(condition, msg, DataValType.ValidBit,
                                isGetCondionValFromDev);
                            break;
                        }
                    case "SetVarInvalidBit":
                        {
                            function = new XMLFunction_SetVarInvalidBit(condition, msg, DataValType.InvalidBit,
                                isGetCondionValFromDev);
                            break;
                        }                
                    case "SetOptionVal":
                        {
                            // SetOptionVal reads the Value attribute directly; without it this
                            // throws and the element fails.
                            function = new XMLFunction_SetOptionVal(condition, msg, codeXle.Attribute("Value").Value, 
                                DataValType.Default, isGetCondionValFromDev,isParseEnumFromCurValue);
                            break;
                        }
                    case "WriteRegSet":
                        {
                            function = new XMLFunction_WriteRegSet(condition, msg,
                                isGetCondionValFromDev);
                            break;
                        }
                    case "ReadRegSet":
                        {
                            function = new XMLFunction_ReadRegSet(condition, msg, 
                                isGetCondionValFromDev);
                            break;
                        }
                    case "IF":
                        {
                            // IF returns the result of ParseIFXElement directly and skips the node
                            // creation below.
                            return ParseIFXElement(codeXle, funcMap, verify, condition, isGetCondionValFromDev);
                        }
                    default:
                        {
                            throw new Exception(tag + GARDERA.DRALAVIA.SupportPackage.Properties.Resources.Ex_ErrorCall);
                        }
                }
                #endregion
                // The function object reads its own attributes and children, with verify passed
                // on. Only when that succeeds is it appended to FunNode, which keeps document
                // order.
                if (function.XMLNode2FuncNode(codeXle, verify))
                {
                    funcMap.FunNode.Add(function);
                    return true;
                }
            }
            catch (Exception)
            {
 
            }
            return false;
        }
    }

}
