/*
 * Parses a register-read node into a register type, an address, a register count and a list of
 * platform variables, then converts raw bytes into typed values for those variables.
 * XMLNode2FuncNode must run before ConvertToVarData, because the conversion switches on the
 * regType it sets and, for 16-bit types, on how many variables it collected. GetVarName and
 * ConvertToVarData both follow the variable order that parsing fixes.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using GARDERA.DRALAVIA.SupportPackage.Interface;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.SupportPackage.Src.XmlParser
{
    public class XMLFunction_ReadRegAddr : XMLFunctionBase
    {
        int regionAddrStart;
        /// <summary>
        /// Filled by XMLNode2FuncNode in the order of the comma-separated Val attribute; its Count
        /// selects the INT16 and UINT16 branches of ConvertToVarData.
        /// </summary>
        List<PlatFormData> VarLst;
        VarType regType;
        uint regNum;
        int regAddr;
        int count ;
        string mag ;
        string unit ;

        public XMLFunction_ReadRegAddr(string condi, string msg, int addrStart, bool isGetConditionValFromDev)
            : base(XMLFunctionType.ReadRegAddr, condi, msg, DataValType.Val, isGetConditionValFromDev)
        {
            regionAddrStart = addrStart;

            VarLst = new List<PlatFormData>();
        }
        public int RegionAddrStart
        {
            get
            {
                return regionAddrStart;
            }
            set
            {
                regionAddrStart = value;
            }
        }
        public uint RegNum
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
        public int PlatFormDataNum
        {
            get
            {
                return VarLst.Count;
            }
        }
        public int Count
        {
            get { return count; }
            set { count = value; }
        }
        public string Mag {
            get { return mag; }
            set { mag = value; }
        }
        public string Unit {
            get { return unit; }
            set { unit = value; }
        }
        /// <summary>
        /// Read-only; it keeps its default value until XMLNode2FuncNode sets it.
        /// </summary>
        public VarType RegType
        {
            get
            {
                return regType;
            }
        }
        protected override bool XMLNodeExcute(IRegisterAccessor regAccess, ref string desc)
        {
            bool res = false;
            return res;
        }
        public override bool XMLNode2FuncNode(XElement node, XmlVarVerify verify)
        {
            // A missing or unknown RegType gives INVALID and rejects the node before any other
            // attribute is read.
            regType = ConvertVarType(GetAttr_t(node, "RegType"));
            if (regType == VarType.INVALID)
            {
                return false;
            }
            // Addr and RegNum must both parse; the || short-circuits, so RegNum is not parsed when
            // Addr already failed.
            if (!int.TryParse(GetAttr_t(node, "Addr"), out regAddr)
                || !uint.TryParse(GetAttr_t(node, "RegNum"), out  regNum))
            {
                return false;
            }
            // Each comma-separated name in Val must resolve to a platform variable; the first that
            // does not ends parsing with false, and the variables added before it stay in VarLst.
            string[] varLst = GetAttr_t(node, "Val").Split(',');
            foreach (string var in varLst)
            {
                PlatFormData pdata = GetPlatFormData(var, verify);
                if (pdata == null)
                {
                    return false;
                }
                VarLst.Add(pdata);
            }
            // The TryParse result is ignored, so a missing or non-integer Count leaves count at 0.
            int.TryParse( GetAttr_t(node, "Count" ) , out count);
            // Mag and Unit are stored as given, without checks.
            mag = GetAttr_t(node, "Mag");
            unit = GetAttr_t(node, "Unit");
            return true;
        }
        /// <summary>
        /// Names are returned in the same order as in the Val attribute.
        /// </summary>
        public string[] GetVarName()
        {
            string[] varLst = new string[VarLst.Count];
            for (int i = 0; i < VarLst.Count; i++)
            {
                varLst[i] = VarLst[i].DataName;
            }
            return varLst;
        }
        /// <summary>
        /// Returns null for a type with no case, and for INT16 or UINT16 when the variable count
        /// and byte length match none of the listed pairs. The 32-bit and 64-bit types instead
        /// return one zero value when the length is wrong. BitConverter reads the bytes in the
        /// machine's byte order.
        /// </summary>
        public object[] ConvertToVarData(byte[] data)
        {
            object[] res = null;
            switch (regType)
            {
                // With one variable and 2 bytes the result is one short. With two variables and 2
                // bytes each byte is its own value, so {0x12, 0x34} gives 0x12 and 0x34. With two
                // variables and 4 bytes each 2-byte half becomes a short.
                case VarType.INT16:
                    if (PlatFormDataNum == 1 && data.Length == 2)
                        res = new object[] { BitConverter.ToInt16(data, 0) };
                    if (PlatFormDataNum == 2 && data.Length == 2)
                    {
                        res = new object[] { data[0], data[1] };
                    }
                    else if (PlatFormDataNum == 2 && data.Length == 4)
                    {
                        res = new object[] { BitConverter.ToInt16(data, 0), BitConverter.ToInt16(data, 2) };
                    }
                    break;
                case VarType.UINT16:
                    if (PlatFormDataNum == 1 && data.Length == 2)
                        res = new object[] { BitConverter.ToUInt16(data, 0) };
                    if (PlatFormDataNum == 2 && data.Length == 2)
                    {
                        res = new object[] { data[0], data[1] };
                    }
                    else if (PlatFormDataNum == 2 && data.Length == 4)
                    {
                        res = new object[] { BitConverter.ToUInt16(data, 0), BitConverter.ToUInt16(data, 2) };
                    }
                    break;
                // Only exactly 4 bytes are converted; any other length gives 0 rather than a
                // failure.
                case VarType.INT32:
                    int retInt = 0;
                    if (data.Length == 4)
                    {
                        retInt = BitConverter.ToInt32(data, 0);
                    }
                    res = new object[] { retInt };
                    break;
                case VarType.UINT32:
                    uint retUint = 0;
                    if (data.Length == 4)
                    {
                        retUint = BitConverter.ToUInt32(data, 0);
                    }
                    res = new object[] { retUint };
                    break;
                case VarType.FP32:
                    float retFloat = 0;
                    if (data.Length == 4)
                    {
                        retFloat = BitConverter.ToSingle(data, 0);
                    }
                    res = new object[] { retFloat };
                    break;
                case VarType.INT64:
                    long retInt64 = 0;
                    if (data.Length == 8)
                    {
                        retInt64 = BitConverter.ToInt64(data, 0);
                    }
                    res = new object[] { retInt64 };
                    break;
                case VarType.UINT64:
                    ulong retUint64 = 0;
                    if (data.Length == 8)
                    {
                        retUint64 = BitConverter.ToUInt64(data, 0);
                    }
                    res = new object[] { retUint64 };
                    break;
                case VarType.FP64:
                    double retDouble = 0;
                    if (data.Length == 8)
                    {
                        retDouble = BitConverter.ToDouble(data, 0);
                    }
                    res = new object[] { retDouble };
                    break;
                // The bytes are copied into a new array and returned as one value, whatever their
                // length.
                case VarType.DYNAMIC:
                    res = new object[] { data.ToArray() };
                    break;
                default:
                    break;
            }
            return res;
        }
    }
}
