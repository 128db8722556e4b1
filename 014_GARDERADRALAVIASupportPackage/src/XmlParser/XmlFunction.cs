/*
 * Models XML rule nodes that set a register property or an option from a constant, a list or an
 * expression when a condition holds. Each node is first built from an XElement by
 * XMLNode2FuncNode, which checks its Var, Value and condition through XmlVarVerify. It is then run
 * by XMLNodeRun, which appends the node's message to the description, stores an optional
 * precomputed condition result, and calls the subclass's XMLNodeExcute. Executors call
 * GetNodeCondition, which either uses that outer result once or evaluates the condition text as a
 * DataExpression through the register accessor. Helpers build PlatFormData targets and
 * expressions, and read raw registers from the device, joining multi-word values into one integer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.SupportPackage.Src.Util;

namespace GARDERA.DRALAVIA.SupportPackage.Src.XmlParser
{
    public abstract class XMLFunctionBase : XmlFileBase
    {
        public readonly XMLFunctionType Type;
        public readonly string condition;
        public readonly bool IsGetConditionValFromDev;
        public readonly string msg;
        public readonly DataValType ValType; // 变量类型（最大值，最小值，有效性，隐藏..）
        
        /// <summary>
        /// Set by XMLNodeRun on every run, and read by GetNodeCondition only while
        /// IsGetConditionResultOuter is true.
        /// </summary>
        private bool outerCondiResult_; //条件结果：有时，通过其他条件已经判断了 condition

        /// <summary>
        /// 是否使用外部条件结果：为 true 时，GetNodeCondition 忽略 condition，直接返回 XMLNodeRun 传入的 outerCondiResult
        /// 使用后自动被设置为 false
        /// </summary>
        public bool IsGetConditionResultOuter;
     
        public XMLFunctionBase(XMLFunctionType type_,string condi_,string msg_,DataValType valType_,bool isGetConditionValFromDev_)
        {
            Type = type_;
            condition = condi_;
            msg = msg_;
            ValType = valType_;
            IsGetConditionValFromDev = isGetConditionValFromDev_;
            IsGetConditionResultOuter = false;
        }

        public abstract bool XMLNode2FuncNode(XElement node, XmlVarVerify verify);        
        /// <summary>
        /// Appends msg and ": " to desc before executing, so each run node adds its message even
        /// when its condition is false. The outer result is used only if IsGetConditionResultOuter
        /// was set before this call.
        /// </summary>
        public bool XMLNodeRun(IRegisterAccessor regAccess, ref string desc,bool outerCondiResult = false)
        {
            desc += msg + ": ";
            outerCondiResult_ = outerCondiResult;
            return XMLNodeExcute(regAccess, ref desc);
        }
        public bool XMLNodeRun(IRegisterAccessor regAccess, ref string desc, ref IDictionary<string, string> optionDictionary, bool outerCondiResult = false)
        {
            desc += msg + ": ";
            outerCondiResult_ = outerCondiResult;
            return XMLNodeExcute(regAccess, ref optionDictionary, ref desc);
        }

        protected abstract bool XMLNodeExcute(IRegisterAccessor regAccess, ref string desc);

        /// <summary>
        /// Nodes that do not override this overload ignore optionDictionary and run the plain
        /// executor.
        /// </summary>
        protected virtual bool XMLNodeExcute(IRegisterAccessor regAccess, ref IDictionary<string, string> optionDictionary, ref string desc)
        {
            return XMLNodeExcute(regAccess, ref desc);
        }
        
        /// <summary>
        /// Using the outer result resets the flag, so the next run evaluates condition again unless
        /// the caller sets the flag again.
        /// </summary>
        public bool GetNodeCondition(IRegisterAccessor regAccess)
        {
            if (IsGetConditionResultOuter)
            {
                IsGetConditionResultOuter = false;
                return outerCondiResult_;
            }
            else
                return GetCondition(condition, regAccess);
        }

        #region

        /// <summary>
        /// Splits text such as "Reg(A.B):2" into prefix, name and byte index, and builds a
        /// PlatFormData with this node's ValType. Malformed text throws. A well-formed name that
        /// VerifyVarName rejects returns null, which XMLNode2FuncNode reports as a failed parse.
        /// </summary>
        protected PlatFormData GetPlatFormData(string dataInfo, XmlVarVerify verify)
        {
            string prefix = "";
            string name = "";
            int byteIndex = -1;
            if (!verify.VerifySplitRegVar(dataInfo, ref prefix, ref name, ref byteIndex))
            {
                throw new Exception(dataInfo + "属性值不符合规范");
            }
            if (!verify.VerifyVarName(prefix, name))
            {
                return null;
            }
            return PlatFormData.Make(prefix, name, byteIndex, ValType, false);
        }

        /// <summary>
        /// Maps the SetVarMax, SetVarMin, SetVarDefault, SetVarValid and SetVarHide node types to
        /// the value type they target; every other node type gives Val.
        /// </summary>
        internal DataValType GetPlatFormDataValType()
        {
            DataValType dataType = DataValType.Val;
            switch (Type)
            {
                case XMLFunctionType.SetVarMax:
                    {
                        dataType = DataValType.Max;
                        break;
                    }
                case XMLFunctionType.SetVarMin:
                    {
                        dataType = DataValType.Min;
                        break;
                    }
                case XMLFunctionType.SetVarDefault:
                    {
                        dataType = DataValType.Default;
                        break;
                    }
                case XMLFunctionType.SetVarValid:
                    {
                        dataType = DataValType.Valid;
                        break;
                    }
                case XMLFunctionType.SetVarHide:
                    {
                        dataType = DataValType.Hide;
                        break;
                    }
            }
            return dataType;
        }

        internal DataExpression GetDataExpression(string str_dataValue, XmlVarVerify verify, bool isGetValFromDev)
        {
            //expression : Reg(ABC.DEF) + 3
            System.Text.RegularExpressions.Regex regex
                 = new System.Text.RegularExpressions.Regex(@"(?<type>Reg|Par|User|\$)\((?<name>[\w\.]+)\)");
            // Checks every Reg, Par, User or $ reference in the value text and returns null at the
            // first name VerifyVarName rejects. The returned expression keeps the original text,
            // because references are removed only from this working copy.
            string processString = str_dataValue;
            System.Text.RegularExpressions.Match match;
            
            match = regex.Match(processString);
            while (match.Success)
            {
                string str_type = match.Groups["type"].Value;
                string str_name = match.Groups["name"].Value;
                if (!verify.VerifyVarName(str_type,str_name))
                {
                    return null;
                }

                // 已校验的变量引用从表达式中去除，再继续匹配下一个，如 Reg(ABC.DEF)+1234 变为 +1234
                processString = regex.Replace(processString, "", 1);
                match = regex.Match(processString);
            }

            return new DataExpression(str_dataValue,isGetValFromDev);
        }
        /// <summary>
        /// The literal "true", in any letter case, passes without reading anything. Any other text
        /// is evaluated as a bool expression, and a failed evaluation counts as false.
        /// </summary>
        internal bool GetCondition(string str_condition, IRegisterAccessor regAccess,
             Dictionary<string, string> regInfoDict = null)
        {
            if (str_condition.ToLowerInvariant() == "true")
            {
                return true;
            }
            DataExpression expression = new DataExpression(str_condition,IsGetConditionValFromDev);
            bool bo_result = false;
            if (expression.GetDataVal(ref bo_result, regAccess,DataValType.Val,regInfoDict))
            {
                if (bo_result)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads a register's raw words from the device, using the word count from its definition.
        /// An unknown register returns null, and a null or empty read throws.
        /// </summary>
        internal object ReadRegValueFromDev(IRegisterAccessor regAccess,string regName)
        {
            object val = null;
            RegisterBase regInfo = DevSupportServiceImpl.QueryRegEntity_Internal(regAccess.PackageId, regName);
            if (regInfo != null)
            {               
                ushort regCount = regInfo.RegCount();
                ushort[] regValArr = regAccess.ReadFromDev(regName,regCount);
                if (regValArr != null && regValArr.Length > 0)
                {
                    if (regValArr.Length == 1)
                    {
                        val = regValArr[0];
                    }
                    else if(regValArr.Length >= 2)
                    {
                        // Words are copied last-first, so on a little-endian host the first word
                        // becomes the most significant: words 0x1234 and 0x5678 give 0x12345678.
                        byte[] bytes = new byte[regValArr.Length * 2];
                        int count = 0;
                        for (int i = regValArr.Length - 1 ; i >= 0; i--)
                        {
                            byte[] bt = BitConverter.GetBytes(regValArr[i]);
                            bt.CopyTo(bytes, count * 2);
                            count++;
                        }

                        // Two words give a UInt32 and four words give a UInt64; any other count of
                        // two or more leaves val null.
                        switch (regValArr.Length)
                        {
                            case 2:
                                val = BitConverter.ToUInt32(bytes, 0);
                                break;
                            case 4:
                                val = BitConverter.ToUInt64(bytes, 0);
                                break;
                            default:
                                break;
                        }

                    }
                }
                else
                {
                    throw new Exception("read reg:" + regInfo.RegName + "from dev failed");
                }
            }

            return val;
        }
        #endregion



    }

    /// <summary>
    /// Base class for nodes whose Value is an expression, evaluated at run time and written to a
    /// PlatFormData target.
    /// </summary>
    public abstract class XMLFunction_SetVarBase : XMLFunctionBase
    {
        private PlatFormData var_;
        public PlatFormData Var
        {
            get { return var_; }
        }

        private DataExpression expression_;
        public DataExpression Expression
        {
            get { return expression_; }
        }
        /// <summary>
        /// Given to each parsed DataExpression; when true, its references are read from the device.
        /// </summary>
        protected bool IsGetExpressionValueFromDev;

        public XMLFunction_SetVarBase(XMLFunctionType type,
            string condi, string msg, DataValType valType,bool isGetConditionValFromDev,bool isGetExpressionValueFromDev)
            : base(type, condi, msg, valType,isGetConditionValFromDev)
        {
            IsGetExpressionValueFromDev = isGetExpressionValueFromDev;
        }

        /// <summary>
        /// Parses Var into the target and Value into an expression, and checks the condition text;
        /// all three must succeed. The target and the expression are stored even when the result is
        /// false.
        /// </summary>
        public override bool XMLNode2FuncNode(XElement node, XmlVarVerify verify)
        {
            string str_var = GetAttr_t(node, "Var");
            string str_dataValue = GetAttr_t(node, "Value");

            var_ = GetPlatFormData(str_var, verify);
            expression_ = GetDataExpression(str_dataValue, verify,IsGetExpressionValueFromDev);
            bool bo_condition = verify.VerifyCondition(condition);
            if (var_ == null || expression_ == null || !bo_condition)
            {
                return false;
            }
            return true;
        }
        
    }

    /// <summary>
    /// Base class for nodes that write the Value attribute as a literal string, without evaluation,
    /// to a register property.
    /// </summary>
    public abstract class XMLFunction_SetVarStringBase : XMLFunctionBase
    {
        protected string regName_;
        public string RegName
        {
           get { return regName_; }
        }
        /// <summary>
        /// Stays -1 unless Var ends in ":n", in which case the byte-level setter is used.
        /// </summary>
        public int ByteIndex=-1;
        protected string strVal_;

        public XMLFunction_SetVarStringBase(XMLFunctionType type,
            string condi, string msg,  DataValType valType,bool isGetConditionValFromDev)
            : base(type, condi, msg, valType,isGetConditionValFromDev)
        {

        }

        protected override bool XMLNodeExcute(IRegisterAccessor regAccess, ref string desc)
        {
            bool flag = false;
            if (GetNodeCondition(regAccess))
            {
                flag = true;
                if (ByteIndex<0)
                    regAccess.SetRegProperty(regName_, PlatFormData.ValTypeToString(ValType), strVal_);
                else
                    regAccess.SetRegByteProperty(regName_, PlatFormData.ValTypeToString(ValType), ByteIndex, strVal_);
            }
            return flag;
        }
        /// <summary>
        /// Only the Var syntax is checked here: the prefix is dropped, the name is not looked up in
        /// the register info, and the condition text is not checked.
        /// </summary>
        public override bool XMLNode2FuncNode(XElement node, XmlVarVerify verify)
        {
            string str_var = GetAttr_t(node, "Var");
            strVal_ = GetAttr_t(node, "Value");

            string rprefix = "";
            if (verify.VerifySplitRegVar(str_var, ref rprefix, ref regName_,ref ByteIndex))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        
    }

    /// <summary>
    /// Base class for nodes that write a list of 64-bit integers, parsed from a comma-separated
    /// Value, to a register property.
    /// </summary>
    public abstract class XMLFunction_SetVarMultipleValBase : XMLFunctionBase
    {
        private string regName_;
        public string RegName
        {
            get { return regName_; }
        }
        public int ByteIndex = -1;
        private List<long> valLst_;
        public XMLFunction_SetVarMultipleValBase(XMLFunctionType type,
            string condi, string msg, DataValType valType, bool isGetConditionValFromDev)
            : base(type, condi, msg, valType, isGetConditionValFromDev)
        {
            valLst_ = new List<long>();
        }

        protected override bool XMLNodeExcute(IRegisterAccessor regAccess, ref string desc)
        {
            bool flag = false;
            if (GetNodeCondition(regAccess))
            {
                flag = true;
                if (ByteIndex < 0)
                    regAccess.SetRegProperty(regName_, PlatFormData.ValTypeToString(ValType), valLst_);
                else
                    regAccess.SetRegByteProperty(regName_, PlatFormData.ValTypeToString(ValType), ByteIndex, valLst_);
            }
            return flag;
        }
        public override bool XMLNode2FuncNode(XElement node, XmlVarVerify verify)
        {
            string str_var = GetAttr_t(node, "Var");
            string str_dataValue = GetAttr_t(node, "Value");
            valLst_ = new List<long>();
            // Entries that fail long.TryParse are dropped without error, so "1, 2,x" yields [1,
            // 2]; surrounding spaces are accepted.
            string[] strArr = str_dataValue.Split(',');
            long val = -1;
            foreach (string str in strArr)
            {
                if (long.TryParse(str, out val))
                    valLst_.Add(val);
            }

            string rprefix = "";
            if (verify.VerifySplitRegVar(str_var, ref rprefix, ref regName_, ref ByteIndex))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// When the condition holds, evaluates the expression as a long and writes it to the target. A
    /// failed evaluation returns false before any write.
    /// </summary>
    public class XMLFunction_SetVarInt : XMLFunction_SetVarBase
    {
        public XMLFunction_SetVarInt(string condi,string msg,DataValType valType, bool isGetConditionValFromDev, bool isGetExpressionValueFromDev)
            :base(XMLFunctionType.SetVarInt,condi,msg,valType,isGetConditionValFromDev,isGetExpressionValueFromDev)
        {            
        }

        protected override bool XMLNodeExcute(IRegisterAccessor regAccess, ref string desc)
        {
            bool flag = false;
            if (GetNodeCondition(regAccess))
            {
                long vlong = 0;

                flag = Expression.GetDataVal(ref vlong, regAccess);
                if (!flag)
                {                    
                    return flag;
                }
                flag = Var.SetVal(vlong, regAccess);
            }            
            return flag;
        }
    }

    /// <summary>
    /// Evaluates the expression as a double and truncates it to ulong before writing, so 3.9 is
    /// written as 3.
    /// </summary>
    public class XMLFunction_SetVarUint : XMLFunction_SetVarBase
    {
        public XMLFunction_SetVarUint(string condi,string msg,DataValType valType, bool isGetConditionValFromDev, bool isGetExpressionValueFromDev)
            :base(XMLFunctionType.SetVarUint,condi,msg,valType,isGetConditionValFromDev,isGetExpressionValueFromDev)
        {            
        }

        protected override bool XMLNodeExcute(IRegisterAccessor regAccess, ref string desc)
        {
            bool flag = false;
            if (GetNodeCondition(regAccess))
            {
                double vdouble = 0;
                flag = Expression.GetDataVal(ref vdouble, regAccess);
                if (!flag)
                {
                    return flag;
                }
                flag = Var.SetVal((ulong)(vdouble), regAccess);
            }            
            return flag;
        }
    }

    
}
