/*
 * Parses a register-write node into a register type, an address, a register count and one platform
 * variable. It rejects the node when the type is invalid, when either number is not a ushort, or
 * when the variable cannot be resolved. At run time it only checks the node's condition and
 * reports whether it held.
 */
using System.Xml.Linq;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.SupportPackage.Src.XmlParser
{
    public class XMLFunction_WriteRegAddr : XMLFunctionBase
    {
        int regionAddrStart;
        VarType regType;
        ushort regNum;
        ushort regAddr;
        PlatFormData varData;

        public XMLFunction_WriteRegAddr(string condi, string msg, int addrStart, bool isGetConditionValFromDev)
            : base(XMLFunctionType.WriteRegAddr, condi, msg, DataValType.Val, isGetConditionValFromDev)
        {
            regionAddrStart = addrStart;
        }
        public ushort RegNum
        {
            get
            {
                return regNum;
            }
            set
            {
                regNum = value;
            }
        }
        protected override bool XMLNodeExcute(IRegisterAccessor regAccess, ref string desc)
        {
            bool res = false;
            if (GetNodeCondition(regAccess))
            {
                res = true;
            }
            return res;
        }
        public override bool XMLNode2FuncNode(XElement node, XmlVarVerify verify)
        {
            regType = ConvertVarType(GetAttr_t(node, "RegType"));
            if (regType == VarType.INVALID)
            {
                return false;
            }
            // ushort.TryParse rejects negative values and values above 65535, so an Addr of
            // "70000" fails the node.
            if (!ushort.TryParse(GetAttr_t(node, "Addr"), out regAddr)
                || !ushort.TryParse(GetAttr_t(node, "RegNum"), out regNum))
            {
                return false;
            }
            // Val names a single variable here, not a comma-separated list.
            varData = GetPlatFormData(GetAttr_t(node, "Val"), verify);
            if (varData == null)
            {
                return false;
            }
            return true;
        }
    }
}
