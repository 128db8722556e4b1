/*
 * Checks the names and reference syntax found in XML rule attributes before they become
 * PlatFormData or DataExpression objects. Internal variables are matched against a fixed list plus
 * a few allowed name prefixes. Registers are checked against the RegisterInfo given at
 * construction. Var attributes are split into a prefix, a name and an optional byte index.
 */
using System;

using System.Text.RegularExpressions;

using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.SupportPackage.Src.XmlParser
{
    public class XmlVarVerify
    {
        public readonly RegisterInfo regInfo;

        public XmlVarVerify(RegisterInfo regInfo_)
        {
            regInfo = regInfo_;
        }


        /// <summary>
        /// A name passes if it matches one of the listed names exactly, or starts with one of the
        /// prefixes below, such as "Fault_Inter.Value3" or "SOE_Inter.RecordVal7". Matching is
        /// case-sensitive.
        /// </summary>
        public static bool VerifyInternalVarName(string dataName)
        {
            switch(dataName)
            {
                case "DateTime_Inter.Year":
                case "DateTime_Inter.Month":
                case "DateTime_Inter.Day":
                case "DateTime_Inter.Hour":
                case "DateTime_Inter.Min":
                case "DateTime_Inter.Sec":
                case "DateTime_Inter.MSec":
                case "SOE_Inter.SOEProperty":
                case "SOE_Inter.Position":
                case "SOE_Inter.Class":
                case "SOE_Inter.SubClass":
                case "SOE_Inter.OnOffState":
                case "SOE_Inter.AlarmLevel":
                case "SOE_Inter.RecordVal0":
                case "SOE_Inter.RecordVal1":
                case "SOE_Inter.RecordVal2":
                case "SOE_Inter.RecordVal3":
                case "SOE_Inter.RecordVal4":
                case "SOE_Inter.RecordVal5":
                case "SOE_Inter.RecordVal6":
                case "SOE_Inter.RecordValHi":
                case "SOE_Inter.RecordValLo":
                case "SOE_Inter.ChanNumber":
                case "SOE_Inter.ProtectClass":
                case "SOE_Inter.ProtectSubClass":
                case "SOE_Inter.ProtectRecordVal0":
                case "Fault_Inter.TriggerTime.Year":
                case "Fault_Inter.TriggerTime.Month":
                case "Fault_Inter.TriggerTime.Day":
                case "Fault_Inter.TriggerTime.Hour":
                case "Fault_Inter.TriggerTime.Min":
                case "Fault_Inter.TriggerTime.Sec":
                case "Fault_Inter.TriggerTime.MSec":
                case "Fault_Inter.StartTime.Year":
                case "Fault_Inter.StartTime.Month":
                case "Fault_Inter.StartTime.Day":
                case "Fault_Inter.StartTime.Hour":
                case "Fault_Inter.StartTime.Min":
                case "Fault_Inter.StartTime.Sec":
                case "Fault_Inter.StartTime.MSec":
                case "Fault_Inter.Valid":
                case "Fault_Inter.Type":
                case "Fault_Inter.CurrCoeff":
                case "Fault_Inter.VoltCoeff":
                case "Fault_Inter.InCoeff":
                case "Fault_Inter.RecordParam":
                case "Fault_Inter.TriggerDpi":
                case "Fault_Inter.TimeFlag":
                case "Fault_Inter.Frequency":
                case "Fault_Inter.SampleCount":
                case "Fault_Inter.SampleFrequency":
                case "Fault_Inter.SampleEnd":
                case "Audit_Inter.RecodeCode":
                case "Audit_Inter.TaskCode":
                case "Audit_Inter.UserCode":
                case "Audit_Inter.ResultCode":
                case "Audit_Inter.UnixTime":
                case "Audit_Inter.Ms":
                case "Audit_Inter.Res":
                case "CachedVarManager.DailyFrozenData_Number":
                case "CachedVarManager.MonthlyFrozenData_Number":
                case "OccupiedVar_Inter.Var1":
                case "OccupiedVar_Inter.Var2":
                case "OccupiedVar_Inter.Var3":
                    {
                        return true;
                    }
            }

            if (dataName.StartsWith("Fault_Inter.Value") ||
                dataName.StartsWith("Fault_Inter.Rated") ||
                dataName.StartsWith("Fault_Inter.SampleFrequency")||
                dataName.StartsWith("Fault_Inter.SampleEnd")||
                dataName.StartsWith("Audit_Inter.ParamCode")||
                dataName.StartsWith("SOE_Inter.RecordVal"))
            {
                return true;
            }
            
            return false;
            
        }

        /// <summary>
        /// A register name must be two word-character groups joined by one dot, and must exist in
        /// regInfo.
        /// </summary>
        public bool VerifyRegName(string dataName)
        {
            Regex regex = new Regex(@"^(?<region>\w+)\.(?<regset>\w+)$");
            if (!regex.IsMatch(dataName))
                return false;

            if (!regInfo.IsExistRegister(dataName))
                return false;

            return true;
        }
        /// <summary>
        /// Only the "$" and "reg" prefixes, in any letter case, can pass here. Every other prefix,
        /// including Option, Par and User, returns false unless a subclass overrides this method.
        /// </summary>
        public virtual bool VerifyVarName(string prefix, string dataName)
        {
            bool flag = true;
            switch (prefix.ToLowerInvariant())
            {
                case "$":
                    {
                        flag = VerifyInternalVarName(dataName);
                        break;
                    }
                case "reg":
                    {
                        flag = VerifyRegName(dataName);
                        break;
                    }
                default:
                    flag = false;
                    break;
            }
            return flag;
        }

        /// <summary>
        /// Only the variable references are checked; operators and literals are left to evaluation
        /// time. Each checked reference is removed from the working copy, so the loop ends once
        /// none remain.
        /// </summary>
        public bool VerifyCondition(string condiStr)
        {
            if (condiStr.ToLowerInvariant() == "true")
            {
                return true;
            }
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"(?<type>Reg|Par|User|\$)\((?<name>[\w\.]+)\)");
            string processString = condiStr;
            System.Text.RegularExpressions.Match match = regex.Match(processString);
            while (match.Success)
            {
                string str_type = match.Groups["type"].Value;
                string str_name = match.Groups["name"].Value;
                if (!VerifyVarName(str_type,str_name))
                    return false;
                processString = regex.Replace(processString, "", 1);
                match = regex.Match(processString);
            }
            return true;
        }

        /// <summary>
        /// Accepts "prefix(name)" with optional surrounding whitespace and an optional ":n" byte
        /// index, so "Reg(A.B):2" gives "Reg", "A.B" and 2. byteIndex is left unchanged when there
        /// is no suffix, so callers start it at -1.
        /// </summary>
        public bool VerifySplitRegVar(string RegName, ref string prefix, ref string name, ref int byteIndex)
        {
            // Text with two or more colons is not split and then fails the checks below.
            string[] regField = RegName.Split(':');
            if (regField.Length == 2)
            {
                RegName = regField[0];
                int tempIndex = -1;
                if (!int.TryParse(regField[1], out tempIndex))
                    return false;
                byteIndex = tempIndex;
            }

            // Option names are taken from between "Option(" and the final ")" without the name
            // pattern, so "Option(My Key)" yields "My Key".
            if (RegName.StartsWith("Option("))
            {
                if (!RegName.EndsWith(")"))
                    return false;

                prefix = "Option";
                name = RegName.Substring(7, RegName.Length - 8);                
                return true;
            }

            // The prefix may be any run of word characters or '$'; whether it is a known prefix is
            // left to VerifyVarName.
            Regex regex = new System.Text.RegularExpressions.Regex(@"^\s*(?<type>[\w\$]+)\((?<name>[\w\.]+)\)\s*$");
            System.Text.RegularExpressions.Match match = regex.Match(RegName);


            if (!match.Success)
                return false;           

            prefix = match.Groups["type"].Value;
            name = match.Groups["name"].Value;
            return true;
        }
    }
}
