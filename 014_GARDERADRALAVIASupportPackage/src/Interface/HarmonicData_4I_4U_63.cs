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
    public class HarmonicData_4I_4U_63
    {
        /// <summary>
        /// 谐波正向
        /// </summary>
        public float[,] HarmonicData = new float[62, 8];
        /// <summary>
        /// regPrefix is expected to hold exactly one '.'; the text after it, extended with the
        /// channel and order suffix, becomes each Register's name, while RegionName and RegionType
        /// come from regRegion. For example, "A.Harm" yields "Harm_Ia_HD2" for the first register.
        /// </summary>
        public static List<RegisterBase> GenerateClassRegLst(SupportPackage.Src.XmlParser.RegisterRegion regRegion, ushort addrStart, string regPrefix, RWType rw)
        {
            List<RegisterBase> retRegs = new List<RegisterBase>();
            ushort addrGen = addrStart;
            // Index i maps to harmonic order i + 2, so the loop covers orders 2 to 63 and matches
            // the 62 rows of HarmonicData.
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

                // The suffixes contain no '.', so all eight split counts depend only on regPrefix:
                // either every order passes or none does. A prefix without exactly one dot returns
                // an empty list and consumes no addresses.
                if (varNameSplit4.Count() == 2 && varNameSplit5.Count() == 2 && varNameSplit6.Count() == 2 && varNameSplit7.Count() == 2
                    && varNameSplit0.Count() == 2 && varNameSplit1.Count() == 2 && varNameSplit2.Count() == 2 && varNameSplit3.Count() == 2)
                {
                    // Each FP32 takes two register addresses. With addrStart 100, order 2 runs Ia
                    // 100, Ib 102, Ic 104, I4 106, Ua 108, Ub 110, Uc 112, U4 114, and order 3
                    // begins at 116, so the whole block spans 992 addresses. addrGen is a ushort,
                    // so the sum wraps past 65535.
                    Register reg0 = new Register(regRegion.RegionName, varNameSplit0[1], VarType.FP32, rw, regRegion.RegionType, addrGen);
                    addrGen += 2;
                    Register reg1 = new Register(regRegion.RegionName, varNameSplit1[1], VarType.FP32, rw, regRegion.RegionType, addrGen);
                    addrGen += 2;
                    Register reg2 = new Register(regRegion.RegionName, varNameSplit2[1], VarType.FP32, rw, regRegion.RegionType, addrGen);
                    addrGen += 2;
                    Register reg3 = new Register(regRegion.RegionName, varNameSplit3[1], VarType.FP32, rw, regRegion.RegionType, addrGen);
                    addrGen += 2;

                    Register reg4 = new Register(regRegion.RegionName, varNameSplit4[1], VarType.FP32, rw, regRegion.RegionType, addrGen);
                    addrGen += 2;
                    Register reg5 = new Register(regRegion.RegionName, varNameSplit5[1], VarType.FP32, rw, regRegion.RegionType, addrGen);
                    addrGen += 2;
                    Register reg6 = new Register(regRegion.RegionName, varNameSplit6[1], VarType.FP32, rw, regRegion.RegionType, addrGen);
                    addrGen += 2;
                    Register reg7 = new Register(regRegion.RegionName, varNameSplit7[1], VarType.FP32, rw, regRegion.RegionType, addrGen);
                    addrGen += 2;


                    retRegs.AddRange(new RegisterBase[] { reg0, reg1, reg2, reg3, reg4, reg5, reg6, reg7, });
                }
            }

            return retRegs;
        }

        /// <summary>
        /// Unlike GenerateClassRegLst, this does no '.' split and uses intervalNumber as the order
        /// directly: prefix "P" with 5 gives "P_Ia_HD5" through "P_U4_HD5".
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

            return new string[] { varName0, varName1, varName2, varName3, varName4, varName5, varName6, varName7 };
        }

    }
}
