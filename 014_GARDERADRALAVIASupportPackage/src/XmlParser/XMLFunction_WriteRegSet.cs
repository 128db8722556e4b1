/*
 * Parses a node that names a register region, a start register and a count, then builds the list
 * of register names to write. It does this by walking from the start register through the
 * following addresses until the count is covered. At run time, when the condition holds, it passes
 * that whole list to the device writer in one call. XMLNode2FuncNode must run before execution,
 * because it creates the list that execution reads.
 */
using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.EasyConfig;
using System.Xml.Linq;
using System.Collections.Generic;
namespace GARDERA.DRALAVIA.SupportPackage.Src.XmlParser
{
    public class XMLFunction_WriteRegSet : XMLFunctionBase
    {
        private string regionName_;
        private string regStart_;
        private ushort regNum_;
        private XmlVarVerify verify_;


        private List<string> regNameLst_;

        public XMLFunction_WriteRegSet(string condi, string msg, bool isGetConditionValFromDev)
            : base(XMLFunctionType.WriteRegSet, condi, msg, DataValType.Val, isGetConditionValFromDev)
        {
        }
        public string RegionName
        {
            get { return regionName_; }
        }
        public string RegName
        {
            get { return regionName_ + "." + regStart_; }
        }
        public string StartRegName
        {
            get { return regStart_; }
        }
        public ushort RegNum
        {
            get { return regNum_; }
        }
        public override bool XMLNode2FuncNode(XElement node, XmlVarVerify verify)
        {
            string regionName = GetAttr_t(node, "RegionName");
            string regStart = GetAttr_t(node, "RegStart");
            string regNum = GetAttr_t(node, "RegNum");
            verify_ = verify;
            string fullName = regionName + "." + regStart;
            bool res = verify.regInfo.IsExistRegister(fullName);
            if (!res)
            {
                return false;
            }
            res = verify.VerifyCondition(condition);
            if (!res)
            {
                return false;
            }
            {
                this.regionName_ = regionName;
                this.regStart_ = regStart;
                // Parsed as a double and truncated, so "4.0" gives 4. It must be set before
                // QueryWrittenRegLst runs, because the walk compares against it.
                this.regNum_ = (ushort)double.Parse(regNum);

                QueryWrittenRegLst(verify.regInfo);
            }
            return true;
        }
        protected override bool XMLNodeExcute(IRegisterAccessor regAccess, ref string desc)
        {
            bool res = false;
            if (GetNodeCondition(regAccess))
            {
                // When the start register is not an entity register, no names were collected, so
                // only the start name is written.
                if (regNameLst_.Count == 0)
                {
                    regNameLst_.Add(RegName);
                }
                regAccess.WriteToDev(regNameLst_);
                res = true;
            }
            return res;
        }

        /// <summary>
        /// 包含分组寄存器
        /// </summary>
        private void QueryWrittenRegLst(RegisterInfo regInfo)
        {
            regNameLst_ = new List<string>();
            RegisterBase reg = regInfo.GetRegister(RegName);
            if (reg.RegType == RegisterType.Entity)
            {
                Register oneReg = reg as Register;
                int addr = oneReg.Addr;

                ushort count = oneReg.RegCount();
                regNameLst_.Add(RegName);

                // For example, a start register at address 10 covering 2 registers, with regNum_
                // 5: the next lookup is address 12. If that register covers 2, count becomes 4 and
                // address 14 is looked up next. The loop stops once count reaches 5 or when an
                // address has no register.
                while (count < regNum_)
                {
                    addr = oneReg.Addr + count;
                    RegisterBase nextReg = regInfo.GetRegister(addr);
                    if (nextReg == null)
                    {
                        break;
                    }
                    // Each following register is added by its RegGroupName rather than its own
                    // full name.
                    regNameLst_.Add(nextReg.RegGroupName);
                    count += nextReg.RegCount();
                }
            }
        }
    }
}
