/*
 * Defines node types that set properties of a variable. Each numeric setter evaluates its
 * expression as a double when the node's condition holds and writes the value through Var. The
 * setters differ only in function type and in the type written: float for FP, int for Valid and
 * Hide, and double for the rest. String setters and multiple-value setters only pass their
 * function type to a base class, while SetRegDataType converts its stored string into a register
 * data type. SetOptionVal also carries a fixed option string, which it writes into an option
 * dictionary.
 */
using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.SupportPackage.Src.XmlParser
{
    public class XMLFunction_SetVarFP : XMLFunction_SetVarBase
    {
        public XMLFunction_SetVarFP(string condi, string msg, DataValType valType, bool isGetConditionValFromDev,bool isGetExpressionValueFromDev)
            :base(XMLFunctionType.SetVarFP, condi, msg, valType, isGetConditionValFromDev,isGetExpressionValueFromDev )
        {
        }

        protected override bool XMLNodeExcute(IRegisterAccessor regAccess, ref string desc)
        {
            // res stays false when the condition does not hold, so a skipped node reports the same
            // result as a failed one.
            bool res = false;
            if (GetNodeCondition(regAccess))
            {
                double data = 0;
                // The value is fetched as DataValType.Val here, not as the valType given to the
                // constructor; if evaluation fails, the method returns before anything is written.
                res = Expression.GetDataVal<double>(ref data, regAccess, DataValType.Val);
                if (!res)
                {
                    return res;
                }
                // Narrowing to float drops precision past about seven significant digits, so
                // 1.23456789 is written as roughly 1.234568.
                res = Var.SetVal<float>((float)data, regAccess);
            }
            return res;
        }
    }

    /// <summary>
    /// Same flow as SetVarFP, except that the value is written as a full double.
    /// </summary>
    public class XMLFunction_SetVarMax : XMLFunction_SetVarBase
    {
        public XMLFunction_SetVarMax(string condi, string msg, DataValType valType, bool isGetConditionValFromDev, bool isGetExpressionValueFromDev)
            : base(XMLFunctionType.SetVarMax, condi, msg, valType, isGetConditionValFromDev, isGetExpressionValueFromDev)
        {
        }

        protected override bool XMLNodeExcute(IRegisterAccessor regAccess, ref string desc)
        {
            bool res = false;
            if (GetNodeCondition(regAccess))
            {
                double data = 0d;
                res = Expression.GetDataVal<double>(ref data, regAccess, DataValType.Val);
                if (!res)
                {
                    return res;
                }
                res = Var.SetVal<double>(data, regAccess);
            }
            return res;
        }
    }

    /// <summary>
    /// Same flow as SetVarMax, tagged as SetVarMin.
    /// </summary>
    public class XMLFunction_SetVarMin : XMLFunction_SetVarBase
    {
        public XMLFunction_SetVarMin(string condi, string msg, DataValType valType, bool isGetConditionValFromDev, bool isGetExpressionValueFromDev)
            : base(XMLFunctionType.SetVarMin, condi, msg, valType, isGetConditionValFromDev, isGetExpressionValueFromDev)
        {
        }

        protected override bool XMLNodeExcute(IRegisterAccessor regAccess, ref string desc)
        {
            bool res = false;
            if (GetNodeCondition(regAccess))
            {
                double data = 0;
                res = Expression.GetDataVal<double>(ref data, regAccess, DataValType.Val);
                if (!res)
                {
                    return res;
                }
                res = Var.SetVal<double>(data, regAccess);
            }
            return res;
        }
    }
    /// <summary>
    /// Same flow as SetVarMax, tagged as SetVarDefault.
    /// </summary>
    public class XMLFunction_SetVarDefault : XMLFunction_SetVarBase
    {
        public XMLFunction_SetVarDefault(string condi, string msg, DataValType valType, bool isGetConditionValFromDev, bool isGetExpressionValueFromDev)
            : base(XMLFunctionType.SetVarDefault, condi, msg, valType, isGetConditionValFromDev, isGetExpressionValueFromDev)
        {
        }

        protected override bool XMLNodeExcute(IRegisterAccessor regAccess, ref string desc)
        {
            bool res = false;
            if (GetNodeCondition(regAccess))
            {
                double data = 0;
                res = Expression.GetDataVal<double>(ref data, regAccess, DataValType.Val);
                if (!res)
                {
                    return res;
                }
                res = Var.SetVal<double>(data, regAccess);
            }
            return res;
        }
    }
    /// <summary>
    /// Same flow as SetVarMax, tagged as SetVarStep.
    /// </summary>
    public class XMLFunction_SetVarStep : XMLFunction_SetVarBase
    {
        public XMLFunction_SetVarStep(string condi, string msg, DataValType valType, bool isGetConditionValFromDev, bool isGetExpressionValueFromDev)
            : base(XMLFunctionType.SetVarStep, condi, msg, valType, isGetConditionValFromDev, isGetExpressionValueFromDev)
        {
        }

        protected override bool XMLNodeExcute(IRegisterAccessor regAccess, ref string desc)
        {
            bool res = false;
            if (GetNodeCondition(regAccess))
            {
                double data = 0;
                res = Expression.GetDataVal<double>(ref data, regAccess, DataValType.Val);
                if (!res)
                {
                    return res;
                }
                res = Var.SetVal<double>(data, regAccess);
            }
            return res;
        }
    }
    /// <summary>
    /// Same flow as SetVarMax, tagged as SetVarMag.
    /// </summary>
    public class XMLFunction_SetVarMag : XMLFunction_SetVarBase
    {
        public XMLFunction_SetVarMag(string condi, string msg, DataValType valType, bool isGetConditionValFromDev, bool isGetExpressionValueFromDev)
            : base(XMLFunctionType.SetVarMag, condi, msg, valType, isGetConditionValFromDev, isGetExpressionValueFromDev)
        {
        }

        protected override bool XMLNodeExcute(IRegisterAccessor regAccess, ref string desc)
        {
            bool res = false;
            if (GetNodeCondition(regAccess))
            {
                double data = 0;
                res = Expression.GetDataVal<double>(ref data, regAccess, DataValType.Val);
                if (!res)
                {
                    return res;
                }
                res = Var.SetVal<double>(data, regAccess);
            }
            return res;
        }
    }
    /// <summary>
    /// Same flow as the other numeric setters, but the value is written as an int.
    /// </summary>
    public class XMLFunction_SetVarValid : XMLFunction_SetVarBase
    {
        public XMLFunction_SetVarValid(string condi, string msg, DataValType valType, bool isGetConditionValFromDev, bool isGetExpressionValueFromDev)
            : base(XMLFunctionType.SetVarValid, condi, msg, valType, isGetConditionValFromDev, isGetExpressionValueFromDev)
        {
        }

        protected override bool XMLNodeExcute(IRegisterAccessor regAccess, ref string desc)
        {
            bool res = false;
            if (GetNodeCondition(regAccess))
            {
                double data = 0;
                res = Expression.GetDataVal<double>(ref data, regAccess, DataValType.Val);
                if (!res)
                {
                    return res;
                }
                // The cast truncates toward zero, so 2.9 becomes 2 and -2.9 becomes -2; values
                // outside the int range give an unspecified result.
                res = Var.SetVal<int>((int)data, regAccess);
            }
            return res;
        }
    }
    public class XMLFunction_SetVarHide : XMLFunction_SetVarBase
    {
        public XMLFunction_SetVarHide(string condi, string msg, DataValType valType, bool isGetConditionValFromDev, bool isGetExpressionValueFromDev)
            : base(XMLFunctionType.SetVarHide, condi, msg, valType, isGetConditionValFromDev, isGetExpressionValueFromDev)
        {
        }

        protected override bool XMLNodeExcute(IRegisterAccessor regAccess, ref string desc)
        {
            bool res = false;
            if (GetNodeCondition(regAccess))
            {
                double data = 0;
                res = Expression.GetDataVal<double>(ref data, regAccess, DataValType.Val);
                if (!res)
                {
                    return res;
                }
                // Truncated to int in the same way as in SetVarValid.
                res = Var.SetVal<int>((int)data, regAccess);
            }
            return res;
        }
    }
    /// <summary>
    /// All behaviour comes from the string base; this class only supplies SetVarUnit as its
    /// function type.
    /// </summary>
    public class XMLFunction_SetVarUnit : XMLFunction_SetVarStringBase
    {
        public XMLFunction_SetVarUnit(string condi, string msg, DataValType valType, bool isGetConditionValFromDev)
            : base(XMLFunctionType.SetVarUnit, condi, msg, valType, isGetConditionValFromDev)
        {
        }
    }

    /// <summary>
    /// Only supplies SetVarFormat to the string base.
    /// </summary>
    public class XMLFunction_SetVarFormat : XMLFunction_SetVarStringBase
    {
        public XMLFunction_SetVarFormat(string condi, string msg, DataValType valType, bool isGetConditionValFromDev)
            : base(XMLFunctionType.SetVarFormat, condi, msg, valType, isGetConditionValFromDev)
        {
        }
    }
    /// <summary>
    /// Only supplies SetVarName to the string base.
    /// </summary>
    public class XMLFunction_SetVarName : XMLFunction_SetVarStringBase
    {
        public XMLFunction_SetVarName(string condi, string msg, DataValType valType, bool isGetConditionValFromDev)
            : base(XMLFunctionType.SetVarName, condi, msg, valType, isGetConditionValFromDev)
        {
        }
    }
    /// <summary>
    /// Overrides the string base's execution so that it changes a register's data type instead of
    /// setting a string.
    /// </summary>
    public class XMLFunction_SetRegDataType : XMLFunction_SetVarStringBase
    {
        public XMLFunction_SetRegDataType(string condi, string msg, DataValType valType, bool isGetConditionValFromDev)
            : base(XMLFunctionType.SetRegDataType, condi, msg, valType, isGetConditionValFromDev)
        {
        }

        protected override bool XMLNodeExcute(IRegisterAccessor regAccess, ref string desc)
        {
            // This stays false when the condition does not hold.
            bool res = false;
            if (GetNodeCondition(regAccess))
            {
                // strVal_ and regName_ are inherited from the string base; the property is named
                // by the string form of ValType.
                VarType varType = ConvertVarType(strVal_);
                regAccess.SetRegProperty(regName_, PlatFormData.ValTypeToString(ValType), varType);
                res = true;
            }
            return res;
        }
    }
    /// <summary>
    /// All behaviour comes from the multiple-value base, which receives SetVarValidEnum as its
    /// type.
    /// </summary>
    public class XMLFunction_SetVarValidEnum : XMLFunction_SetVarMultipleValBase
    {
        public XMLFunction_SetVarValidEnum(string condi, string msg, DataValType valType, bool isGetConditionValFromDev)
            : base(XMLFunctionType.SetVarValidEnum, condi, msg, valType, isGetConditionValFromDev)
        {
        }
    }
    /// <summary>
    /// Only supplies SetVarInvalidEnum to the multiple-value base.
    /// </summary>
    public class XMLFunction_SetVarInvalidEnum : XMLFunction_SetVarMultipleValBase
    {
        public XMLFunction_SetVarInvalidEnum(string condi, string msg, DataValType valType, bool isGetConditionValFromDev)
            : base(XMLFunctionType.SetVarInvalidEnum, condi, msg, valType, isGetConditionValFromDev)
        {
        }
    }
    /// <summary>
    /// Only supplies SetVarValidBit to the multiple-value base.
    /// </summary>
    public class XMLFunction_SetVarValidBit : XMLFunction_SetVarMultipleValBase
    {
        public XMLFunction_SetVarValidBit(string condi, string msg, DataValType valType, bool isGetConditionValFromDev)
            : base(XMLFunctionType.SetVarValidBit, condi, msg, valType, isGetConditionValFromDev)
        {
        }
    }
    /// <summary>
    /// Only supplies SetVarInvalidBit to the multiple-value base.
    /// </summary>
    public class XMLFunction_SetVarInvalidBit : XMLFunction_SetVarMultipleValBase
    {
        public XMLFunction_SetVarInvalidBit(string condi, string msg, DataValType valType, bool isGetConditionValFromDev)
            : base(XMLFunctionType.SetVarInvalidBit, condi, msg, valType, isGetConditionValFromDev)
        {
        }
    }
    /// <summary>
    /// Has two execution paths. The register path writes the evaluated expression as a double, like
    /// SetVarMax. The dictionary path writes the fixed option string given to the constructor.
    /// </summary>
    public class XMLFunction_SetOptionVal : XMLFunction_SetVarBase
    {
        private string _optionVal;
        public XMLFunction_SetOptionVal(string condi, string msg, string val, DataValType valType, bool isGetConditionValFromDev, bool isGetExpressionValueFromDev)
            : base(XMLFunctionType.SetOptionVal, condi, msg, valType, isGetConditionValFromDev, isGetExpressionValueFromDev)
        {
            // Stored as given; only the dictionary overload reads it.
            _optionVal = val;
        }

        protected override bool XMLNodeExcute(IRegisterAccessor regAccess, ref string desc)
        {
            bool res = false;
            if (GetNodeCondition(regAccess))
            {
                double data = 0;
                res = Expression.GetDataVal<double>(ref data, regAccess, DataValType.Val);
                if (!res)
                {
                    return res;
                }
                res = Var.SetVal<double>(data, regAccess);
            }
            return res;
        }

        /// <summary>
        /// optionDictionary is passed by ref, so the caller sees any dictionary that SetOptionVal
        /// assigns, as well as changes to its entries.
        /// </summary>
        protected override bool XMLNodeExcute(IRegisterAccessor regAccess, ref System.Collections.Generic.IDictionary<string,string> optionDictionary, ref string desc)
        {
            bool res = false;
            if (GetNodeCondition(regAccess))
            {
                // No expression is evaluated on this path; when the condition fails, nothing is
                // written and false is returned.
                res = Var.SetOptionVal(_optionVal, ref optionDictionary);
            }
            return res;
        }
    }
}
