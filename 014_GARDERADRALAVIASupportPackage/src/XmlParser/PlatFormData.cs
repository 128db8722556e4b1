/*
 * Wraps one named piece of platform data (a register property, an option entry or an internal
 * cached variable) so that XML-driven rules can read it as text or write a value to it. It also
 * evaluates text expressions that mix such references with literals. Make turns a prefix and name
 * into a PlatFormData, GetValString dispatches by type to the register accessor or to the
 * cached-variable store, and SetVal and SetOptionVal write values back. DataExpression.GetDataVal
 * finds each reference in its raw text, reads it through Make and GetValString, and substitutes
 * the text value in place. It then passes the resulting string to Common.Expression.Get to produce
 * the typed result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using GARDERA.ZENRIREX.Framework;
using GARDERA.DRALAVIA.EasyConfig;

using GARDERA.DRALAVIA.SupportPackage.Interface;

namespace GARDERA.DRALAVIA.SupportPackage.Src.XmlParser
{
    public class PlatFormData
    {
        public readonly PlatFormDataType Type;        
        public readonly string DataName;

        /// <summary>
        /// A negative ByteIndex (the default is -1) addresses the whole register. Zero or more
        /// routes reads and writes to the accessor's byte-level calls with that index.
        /// </summary>
        public readonly int ByteIndex;
        public readonly DataValType ValType;
        /// <summary>
        /// Passed unchanged to the accessor's getters; SetVal does not use it.
        /// </summary>
        public readonly bool IsGetValFromDev;
        public PlatFormData(PlatFormDataType type_, string dataName_, int byteIndex_ = -1, DataValType valType = DataValType.Val, bool isGetValFromDev = false)
        {
            Type = type_;
            DataName = dataName_;
            ByteIndex = byteIndex_;
            ValType = valType;
            IsGetValFromDev = isGetValFromDev;
        }

        /// <summary>
        /// Writes val to the REG_DATA register property named by ValTypeToString(ValType), so
        /// ValType Max on "A.B" sets property "Max". DataName must split into exactly two parts on
        /// '.', or false is returned before any write. Only REG_DATA reaches the accessor; every
        /// other type returns true without writing.
        /// </summary>
        public bool SetVal<T>(T val, IRegisterAccessor regAccess) where T : IConvertible
        {
            switch (Type)
            {
                case PlatFormDataType.REG_DATA:
                    {
                        string[] nameArr = DataName.Split('.');
                        if (nameArr.Length != 2)
                            return false;

                        if (ByteIndex < 0)
                            regAccess.SetRegProperty(nameArr[0] + "." + nameArr[1], ValTypeToString(ValType), val);
                        else
                            regAccess.SetRegByteProperty(nameArr[0] + "." + nameArr[1], ValTypeToString(ValType), ByteIndex, val);
                        break;
                    }
                case PlatFormDataType.INTERNAL_VAR_DATA: //获取设备数据
                    {
                       
                        break;
                    }
            }
            return true;
        }
        
        /// <summary>
        /// For OPTION_DATA, inserts val under DataName or overwrites the existing entry, so a
        /// repeated name keeps only the last value. Other types leave the dictionary unchanged, and
        /// the method returns true in every case.
        /// </summary>
        public bool SetOptionVal(string val, ref IDictionary<string, string> optionDictionary)
        {
            switch (Type)
            {
                case PlatFormDataType.OPTION_DATA:
                    if (optionDictionary.ContainsKey(DataName))
                        optionDictionary[DataName] = val;
                    else
                        optionDictionary.Add(DataName, val);
                    break;
                case PlatFormDataType.INTERNAL_VAR_DATA: //获取设备数据
                    {

                        break;
                    }
            }
            return true;
        }
        
        /// <summary>
        /// Builds the data object for a reference such as prefix "Reg" with name "A.B". The prefix
        /// is matched case-insensitively, so "Reg" and "reg" are the same. Only "$" names are
        /// checked here, against the internal-variable list; register and option names are taken as
        /// given. Any other prefix throws, including Par, User and Dev, which DataExpression's
        /// pattern can capture.
        /// </summary>
        public static PlatFormData Make(string prefix, string dataName, int byteIndex=-1, DataValType valType = DataValType.Val, bool isGetValFromDev = false)
        {
            PlatFormData data = null;
            switch (prefix.ToLowerInvariant())
            {
                case "$":
                    {
                        // The internal-variable path ignores byteIndex, valType and
                        // isGetValFromDev, so these objects keep the constructor defaults.
                        CreateInternalVarData(out data, dataName);                        
                        break;
                    }
                case "reg":
                    {
                        data = new PlatFormData(PlatFormDataType.REG_DATA, dataName, byteIndex, valType, isGetValFromDev);
                        break;
                    }
                case "option":
                    {
                        data = new PlatFormData(PlatFormDataType.OPTION_DATA, dataName, byteIndex, valType, isGetValFromDev);
                        break;
                    }
                default:
                    {
                        throw new Exception(prefix + "访问方法不存在");
                    }
            }
            return data;
        }

        /// <summary>
        /// Returns the current value as text for REG_DATA and INTERNAL_VAR_DATA. OPTION_DATA and
        /// any other type give null, which DataExpression.GetDataVal treats as a failed read.
        /// </summary>
        public string GetValString(IRegisterAccessor regAccess)
        {
            switch (Type)
            {
                case PlatFormDataType.REG_DATA:
                    {
                        return GetValStr_reg(regAccess);                        
                    }
                case PlatFormDataType.INTERNAL_VAR_DATA:
                    {
                        return GetValStr_internalVal(regAccess);
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        #region private

        /// <summary>
        /// Reads the register property chosen by ValType. A DataName that is not two word-character
        /// groups joined by one dot returns null, while a null result from the accessor throws.
        /// </summary>
        private string GetValStr_reg(IRegisterAccessor regAccess)
        {
            System.Text.RegularExpressions.Regex regex
                = new System.Text.RegularExpressions.Regex(@"^(?<region>\w+)\.(?<regset>\w+)$");
            System.Text.RegularExpressions.Match match = regex.Match(DataName);
            if (!match.Success)
            {
                return null;
            }

            StringBuilder strBuilder = new StringBuilder(100);
         
                object val = null;
                if (ByteIndex < 0)
                    val = regAccess.GetRegProperty(DataName, ValTypeToString(ValType), IsGetValFromDev);
                else
                    val = regAccess.GetRegByteProperty(DataName, ValTypeToString(ValType), ByteIndex, IsGetValFromDev);
                if (val == null)
                {
                    throw new Exception("get value of reg:" + DataName + " failed");
                }
                else
                {                    
                    strBuilder.Append(val);
                }

            return strBuilder.ToString();
        }

        private string GetValStr_internalVal(IRegisterAccessor regAccess)
        {
            StringBuilder strBuilder = new StringBuilder(100);

            // Two-part names are looked up by their second part only, so "DateTime_Inter.Year"
            // reads "Year". Names with any other number of parts, such as
            // "Fault_Inter.TriggerTime.Year", are looked up whole.
            string varName = DataName;
            string[] varArr = DataName.Split('.');
            if (varArr.Length == 2)
                varName = varArr[1];

            object val = Util.DevSupportServiceImpl.CachedVar.GetPropertyVal(varName);
            if (val == null)
            {
                throw new Exception("get value of internal var:" + DataName + " failed");
            }
            else
            {
                strBuilder.Append(val);
            }
            return strBuilder.ToString();
        }

        /// <summary>
        /// Throws when the name is not an accepted internal variable, so it never returns false.
        /// </summary>
        private static bool CreateInternalVarData(out PlatFormData data, string dataName)
        {
            if (XmlVarVerify.VerifyInternalVarName(dataName))
                data = new PlatFormData(PlatFormDataType.INTERNAL_VAR_DATA, dataName);
            else
                throw new Exception(dataName + "变量不存在");
            return true;
        }


        #endregion

        /// <summary>
        /// Maps each value type to the property name passed to the register accessor; an unmapped
        /// value yields an empty string.
        /// </summary>
        public static string ValTypeToString(DataValType valType)
        {
            string typeStr = "";
            switch (valType)
            {
                case DataValType.Val:
                    typeStr = "Value";
                    break;
                case DataValType.Max:
                    typeStr = "Max";
                    break;
                case DataValType.Min:
                    typeStr = "Min";
                    break;
                case DataValType.Default:
                    typeStr = "Defalut";
                    break;
                case DataValType.Mag:
                    typeStr = "Mag";
                    break;
                case DataValType.Step:
                    typeStr = "Step";
                    break;
                case DataValType.Unit:
                    typeStr = "Unit";
                    break;
                case DataValType.Format:
                    typeStr = "Format";
                    break;
                case DataValType.Valid:
                    typeStr = "Valid";
                    break;
                case DataValType.ValidEnum:
                    typeStr = "ValidEnum";
                    break;
                case DataValType.InvalidEnum:
                    typeStr = "InvalidEnum";
                    break;
                case DataValType.ValidBit:
                    typeStr = "ValidBit";
                    break;
                case DataValType.InvalidBit:
                    typeStr = "InvalidBit";
                    break;
                case DataValType.Hide:
                    typeStr = "Hide";
                    break;
                case DataValType.RegDataType:
                    typeStr = "RegDataType";
                    break;
                case DataValType.Name:
                    typeStr = "Name";
                    break;
                default:
                    break;
            }
            return typeStr;
        }
    }

    /// <summary>
    /// Keeps only the expression text, which is parsed and read again on every GetDataVal call.
    /// </summary>
    public class DataExpression
    {
        public readonly string rawString;
        public readonly bool IsGetExpressionValFromDev; 

        public DataExpression(string rawString_,bool isGetExpressionValFromDev_)
        {
            rawString = rawString_;
            IsGetExpressionValFromDev = isGetExpressionValFromDev_;
        }

        /// <summary>
        /// Resolves the expression to a T. Each Reg, Par, User, Dev or $ reference, with an
        /// optional ":d" single-digit byte index, is read and its text is spliced over the first
        /// remaining match; the string is then rescanned. For example, "Reg(A.B) + 3" with A.B
        /// reading 10 becomes "10 + 3" before conversion. Any exception, including an unknown
        /// prefix thrown by Make, yields false.
        /// </summary>
        public bool GetDataVal<T>(ref T val, IRegisterAccessor regAccess,
            DataValType valType=DataValType.Val, Dictionary<string, string> regInfoDict = null)
        {
            try
            {
                //Reg(ABCDEF) + 3
                System.Text.RegularExpressions.Regex regex
                    = new System.Text.RegularExpressions.Regex(@"(?<type>Reg|Par|User|Dev|\$)\((?<name>[\w\.]+)\)(:(?<index>[0-9]))?");
                string processString = rawString;
                System.Text.RegularExpressions.Match match;

                // A caller-supplied regInfoDict acts as a cache that outlives this call, so a
                // reference shared by several expressions is read only once. A locally created
                // dictionary is cleared before returning.
                bool flag_HasRegInfoDict = true;
                if (regInfoDict == null)
                {
                    flag_HasRegInfoDict = false;
                    regInfoDict = new Dictionary<string, string>();
                }

                match = regex.Match(processString);
                while (match.Success)
                {
                    string str_type = match.Groups["type"].Value;
                    string str_name = match.Groups["name"].Value;
                    string index_name = match.Groups["index"].Value;

                    int index = -1;
                    if (!string.IsNullOrWhiteSpace(index_name))
                    {
                        int.TryParse(index_name, out index);
                    }

                    string val_str = string.Empty;
                    // The key keeps the byte suffix, as in "Reg(A.B):1", so a whole register and
                    // each of its bytes are cached separately.
                    string regInfo_key = index > -1 ? str_type + "(" + str_name + "):" + index.ToString() : str_type + "(" + str_name + ")";

                    if (regInfoDict.ContainsKey(regInfo_key))
                    {
                        val_str = regInfoDict[regInfo_key];
                    }
                    else
                    {
                        PlatFormData platformData = PlatFormData.Make(str_type, str_name,index,valType,IsGetExpressionValFromDev);
                        val_str = platformData.GetValString(regAccess);
                        // A null result is cached as well, so with a caller-supplied dictionary
                        // later lookups of that key fail at once without reading again.
                        regInfoDict.Add(regInfo_key,val_str);
                    }
                    if (val_str == null)
                    {
                        if (!flag_HasRegInfoDict)
                            regInfoDict.Clear();
                        return false;
                    }
                    else
                    {
                        // Replacing with a count of 1 swaps only the first match, which is the one
                        // just read, because matching always restarts at the start of the
                        // rewritten string.
                        processString = regex.Replace(processString, val_str, 1);
                    }
                 
                    match = regex.Match(processString);
                }
                if (!flag_HasRegInfoDict)
                    regInfoDict.Clear();
                // Only text with no references left reaches the converter; its failure also
                // returns false.
                if (!Common.Expression.Get(processString, ref val))
                {
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }
    }

}
