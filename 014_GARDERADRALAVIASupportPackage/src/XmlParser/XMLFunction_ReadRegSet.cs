/*
 * Parses a node that names a register region, a start register and a register count. At parse time
 * it checks that the register exists and that the condition verifies. At run time it reads that
 * many registers from the device as raw 16-bit words. The read counts as a success only when the
 * condition holds and the device returns exactly RegNum words, and the words stay available in
 * RawData.
 */
using System.Xml.Linq;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.SupportPackage.Src.XmlParser
{
    public class XMLFunction_ReadRegSet : XMLFunctionBase
    {
        private string regionName_;
        private string regStart_;
        private ushort regNum_;

        private ushort[] rawData_;

        public XMLFunction_ReadRegSet(string condi, string msg, bool isGetConditionValFromDev)
            : base(XMLFunctionType.ReadRegSet, condi, msg, DataValType.Val, isGetConditionValFromDev)
        {
        }
        public ushort[] RawData
        {
            get
            {
                return rawData_;
            }
        }
        public string RegionName
        {
            get { return regionName_; }
        }
        public string StartRegName
        {
            get { return regStart_; }
        }
        /// <summary>
        /// Joins region and start with a dot, so region "A" and start "R1" give "A.R1", the same
        /// form that XMLNode2FuncNode checks.
        /// </summary>
        public string RegName
        {
            get { return regionName_ + "." + regStart_; }
        }
        public ushort RegNum
        {
            get { return regNum_; }
        }
        protected override bool XMLNodeExcute(IRegisterAccessor regAccess, ref string desc)
        {
            bool res = false;
            if (GetNodeCondition(regAccess))
            {
                string fn = RegName;
                // rawData_ is overwritten even when the read then fails, so after a false result
                // RawData may hold null or an array of the wrong length.
                rawData_ = regAccess.ReadFromDev(fn, regNum_);
                // A null result or an array of the wrong length fails.
                if (RawData == null || RawData.Length != regNum_)
                {
                    return res;
                }
                res = true;
            }
            return res;
        }

        public override bool XMLNode2FuncNode(XElement node, XmlVarVerify verify)
        {
            string regionName = GetAttr_t(node, "RegionName");
            string regStart = GetAttr_t(node, "RegStart");
            string regNum = GetAttr_t(node, "RegNum");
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
                // Parsed as a double and then truncated to ushort, so "3.7" gives 3; a non-numeric
                // value throws instead of returning false.
                this.regNum_ = (ushort)double.Parse(regNum);
            }
            return true;
        }
    }
}
