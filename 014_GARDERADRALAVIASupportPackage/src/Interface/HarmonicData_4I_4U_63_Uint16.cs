using System.Collections.Generic;
using System.Linq;

namespace GARDERA.DRALAVIA.SupportPackage.Interface
{
    /// <summary>
    /// 变量名定义： _I_HDx.xxx 正向；
    /// REG格式 总(x+y)多个数值，以逗号分隔，GROUP/GROUP3字段不写； 例：I,U,TYPE,COUNT,INTERVAL
    /// I/U Count 为零时，_HDx.xxx为一个谐波数值；
    /// INTERVAL 默认为1
    /// UI ORDER 写在 REG 格式的 TYPE 之前
    /// </summary>
    public class HarmonicData_4I_4U_63_Uint16
    {
        /// <summary>
        /// 谐波正向总和
        /// </summary>
        public ushort[,] HarmonicData = new ushort[62, 8];
        /// <summary>
        /// regPrefix must contain exactly one '.'; only the part after it, extended with channel
        /// and order, is used as the register name. For example, "A.Harm" gives "Harm_Ub_HD7" for
        /// Ub of order 7.
        /// </summary>
        public static List<RegisterBase> GenerateClassRegLst(SupportPackage.Src.XmlParser.RegisterRegion regRegion, ushort addrStart, string regPrefix, RWType rw)
        {
            List<RegisterBase> retRegs = new List<RegisterBase>();
            ushort addrGen = addrStart;
            // The order number is i + 2, so the 62 passes produce orders 2 to 63.
            for (int i = 0; i < 62; i++)
            {
                string varName0 = regPrefix + "_" + "Ia" + "_HD" + (i + 2);
                string varName1 = regPrefix + "_" + "Ib" + "_HD" + (i + 2);
                string varName2 = regPrefix + "_" + "Ic" + "_HD" + (i + 2);
                string varName3 = regPrefix + "_" + "I4" + "_HD" + (i + 2);

                string varName4 = regPrefix + "_" + "Ua" + "_HD" + (i + 2);
                string varName5 = regPrefix + "_" + "Ub" + "_HD" + (i + 2);
                string varName6 = regPrefix + "_" + "Uc" + "_HD" + (i + 2);
                string varName7 = regPrefix + "_" + "U4" + "_HD" + (i + 2);

                string[] varNameSplit4 = varName4.Split('.');
                string[] varNameSplit5 = varName5.Split('.');
                string[] varNameSplit6 = varName6.Split('.');
                string[] varNameSplit7 = varName7.Split('.');

                string[] varNameSplit0 = varName0.Split('.');
                string[] varNameSplit1 = varName1.Split('.');
                string[] varNameSplit2 = varName2.Split('.');
                string[] varNameSplit3 = varName3.Split('.');

                // Only regPrefix can contribute a '.', so this test either accepts every order or
                // rejects all of them; on rejection the method returns an empty list.
                if (varNameSplit4.Count() == 2 && varNameSplit5.Count() == 2 && varNameSplit6.Count() == 2 && varNameSplit7.Count() == 2
                    && varNameSplit0.Count() == 2 && varNameSplit1.Count() == 2 && varNameSplit2.Count() == 2 && varNameSplit3.Count() == 2)
                {
                    // UINT16 occupies one address. From addrStart 100, order 2 uses 100 to 107 and
                    // order 3 starts at 108, so 62 orders span 496 addresses. Because addrGen is a
                    // ushort, a start near 65535 wraps around to low addresses.
                    Register reg0 = new Register(regRegion.RegionName, varNameSplit0[1], VarType.UINT16, rw, regRegion.RegionType, addrGen);
                    addrGen += 1;
                    Register reg1 = new Register(regRegion.RegionName, varNameSplit1[1], VarType.UINT16, rw, regRegion.RegionType, addrGen);
                    addrGen += 1;
                    Register reg2 = new Register(regRegion.RegionName, varNameSplit2[1], VarType.UINT16, rw, regRegion.RegionType, addrGen);
                    addrGen += 1;
                    Register reg3 = new Register(regRegion.RegionName, varNameSplit3[1], VarType.UINT16, rw, regRegion.RegionType, addrGen);
                    addrGen += 1;

                    Register reg4 = new Register(regRegion.RegionName, varNameSplit4[1], VarType.UINT16, rw, regRegion.RegionType, addrGen);
                    addrGen += 1;
                    Register reg5 = new Register(regRegion.RegionName, varNameSplit5[1], VarType.UINT16, rw, regRegion.RegionType, addrGen);
                    addrGen += 1;
                    Register reg6 = new Register(regRegion.RegionName, varNameSplit6[1], VarType.UINT16, rw, regRegion.RegionType, addrGen);
                    addrGen += 1;
                    Register reg7 = new Register(regRegion.RegionName, varNameSplit7[1], VarType.UINT16, rw, regRegion.RegionType, addrGen);
                    addrGen += 1;


                    // Registers are appended in I-then-U order so the list lines up with
                    // GetRegNames and the HarmonicData columns.
                    retRegs.AddRange(new RegisterBase[] { reg0, reg1, reg2, reg3, reg4, reg5, reg6, reg7, });
                }
            }

            return retRegs;
        }

        /// <summary>
        /// Returns full names that keep the prefix and its dot, with intervalNumber taken as the
        /// order itself rather than as an index offset by 2.
        /// </summary>
        public static string[] GetRegNames(string regNamePrefix, int intervalNumber)
        {
            string varName0 = regNamePrefix + "_" + "Ia" + "_HD" + intervalNumber;
            string varName1 = regNamePrefix + "_" + "Ib" + "_HD" + intervalNumber;
            string varName2 = regNamePrefix + "_" + "Ic" + "_HD" + intervalNumber;
            string varName3 = regNamePrefix + "_" + "I4" + "_HD" + intervalNumber;

            string varName4 = regNamePrefix + "_" + "Ua" + "_HD" + intervalNumber;
            string varName5 = regNamePrefix + "_" + "Ub" + "_HD" + intervalNumber;
            string varName6 = regNamePrefix + "_" + "Uc" + "_HD" + intervalNumber;
            string varName7 = regNamePrefix + "_" + "U4" + "_HD" + intervalNumber;

            return new string[]{varName0,varName1,varName2,varName3,varName4,varName5,varName6,varName7};
        }

    }
}
