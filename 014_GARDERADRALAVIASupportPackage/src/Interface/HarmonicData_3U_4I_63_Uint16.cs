/*
 * Builds the UINT16 register list for harmonics of orders 2 to 63 on seven channels, plus the full
 * names for one order. For each order, the registers run in this order: voltage phases A, B and C,
 * then current phases A, B and C, then the fourth current channel. Each register takes one address
 * unit. HarmonicData matches this layout as 62 orders by 7 channels. GetRegNames lists the names
 * for a single order in the same channel order.
 */
using System.Collections.Generic;
using GARDERA.DRALAVIA.SupportPackage.Src.XmlParser;
using System.Linq;

namespace GARDERA.DRALAVIA.SupportPackage.Interface
{
    public class HarmonicData_3U_4I_63_Uint16
    {

        /// <summary>
        /// Row i holds order i + 2. Columns 0 to 6 follow the channel order Ua, Ub, Uc, Ia, Ib, Ic,
        /// I4 used by both methods.
        /// </summary>
        public ushort[,] HarmonicData = new ushort[62, 7];

        /// <summary>
        /// 根据region内的信息生成2～63次电压、电流谐波数据的寄存器队列
        /// </summary>
        /// <param name="regRegion"></param>
        /// <param name="addrStart"></param>
        /// <param name="regPrefix"></param>
        /// <param name="rw"></param>
        /// <returns></returns>
        public static List<RegisterBase> GenerateClassRegLst(RegisterRegion regRegion, ushort addrStart, string regPrefix, GARDERA.DRALAVIA.SupportPackage.Interface.RWType rw)
        {
            List<RegisterBase> regLst = new List<RegisterBase>();
            ushort currAddrStart = addrStart;
            // The address of order n, channel c is addrStart + (n - 2) * 7 + c. For example, with
            // addrStart 0, order 10 on Ib (c = 4) gives 8 * 7 + 4 = 60. The full block spans 62 *
            // 7 = 434 units.
            for (int i = 0; i < 62; i++)
            {
                string regNameUa = regPrefix + "_Ua_HD" + (i + 2).ToString();
                string regNameUb = regPrefix + "_Ub_HD" + (i + 2).ToString();
                string regNameUc = regPrefix + "_Uc_HD" + (i + 2).ToString();
                string regNameIa = regPrefix + "_Ia_HD" + (i + 2).ToString();
                string regNameIb = regPrefix + "_Ib_HD" + (i + 2).ToString();
                string regNameIc = regPrefix + "_Ic_HD" + (i + 2).ToString();
                string regNameI4 = regPrefix + "_I4_HD" + (i + 2).ToString();
                string[] regUaSplit = regNameUa.Split(new char[] { '.' });
                string[] regUbSplit = regNameUb.Split(new char[] { '.' });
                string[] regUcSplit = regNameUc.Split(new char[] { '.' });
                string[] regIaSplit = regNameIa.Split(new char[] { '.' });
                string[] regIbSplit = regNameIb.Split(new char[] { '.' });
                string[] regIcSplit = regNameIc.Split(new char[] { '.' });
                string[] regI4Split = regNameI4.Split(new char[] { '.' });
                // All seven names share one prefix with one dot in it, so the seven checks always
                // agree. If the prefix has no dot or several dots, every order is skipped and the
                // list is empty. Otherwise the text after the dot names each register.
                if (regUaSplit.Count() == 2 && regUbSplit.Count() == 2 && regUcSplit.Count() == 2 &&
                    regIaSplit.Count() == 2 && regIbSplit.Count() == 2 && regIcSplit.Count() == 2 && regI4Split.Count() == 2)
                {
                    Register regUa = new Register(regRegion.RegionName, regUaSplit[1], VarType.UINT16, rw, regRegion.RegionType, currAddrStart, -1);
                    // UINT16 values take one address unit, so the step here is 1, not the 2 used
                    // for FP32. The ushort counter wraps silently past 65535.
                    currAddrStart += 1;
                    Register regUb = new Register(regRegion.RegionName, regUbSplit[1], VarType.UINT16, rw, regRegion.RegionType, currAddrStart, -1);
                    currAddrStart += 1;
                    Register regUc = new Register(regRegion.RegionName, regUcSplit[1], VarType.UINT16, rw, regRegion.RegionType, currAddrStart, -1);
                    currAddrStart += 1;
                    Register regIa = new Register(regRegion.RegionName, regIaSplit[1], VarType.UINT16, rw, regRegion.RegionType, currAddrStart, -1);
                    currAddrStart += 1;
                    Register regIb = new Register(regRegion.RegionName, regIbSplit[1], VarType.UINT16, rw, regRegion.RegionType, currAddrStart, -1);
                    currAddrStart += 1;
                    Register regIc = new Register(regRegion.RegionName, regIcSplit[1], VarType.UINT16, rw, regRegion.RegionType, currAddrStart, -1);
                    currAddrStart += 1;
                    Register regI4 = new Register(regRegion.RegionName, regI4Split[1], VarType.UINT16, rw, regRegion.RegionType, currAddrStart, -1);
                    currAddrStart += 1;
                    // The array order fixes the list order, and that order must match the
                    // ascending addresses assigned above.
                    regLst.AddRange(new RegisterBase[] { regUa, regUb, regUc, regIa, regIb, regIc, regI4 });
                }
            }
            return regLst;
        }

        /// <summary>
        /// 根据寄存器名前缀和次数，得到对应的寄存器名数组
        /// </summary>
        /// <param name="regNamePrefix"></param>
        /// <param name="intervalNumber"></param>
        /// <returns></returns>
        public static string[] GetRegNames(string regNamePrefix, int intervalNumber)
        {
            // The prefix stays whole, including its part before the dot. intervalNumber is not
            // checked against the range 2 to 63.
            string regNameUa = regNamePrefix + "_Ua_HD" + intervalNumber.ToString();
            string regNameUb = regNamePrefix + "_Ub_HD" + intervalNumber.ToString();
            string regNameUc = regNamePrefix + "_Uc_HD" + intervalNumber.ToString();
            string regNameIa = regNamePrefix + "_Ia_HD" + intervalNumber.ToString();
            string regNameIb = regNamePrefix + "_Ib_HD" + intervalNumber.ToString();
            string regNameIc = regNamePrefix + "_Ic_HD" + intervalNumber.ToString();
            string regNameI4 = regNamePrefix + "_I4_HD" + intervalNumber.ToString();
            // The names come back in the same seven-channel order as the register list and the
            // HarmonicData columns.
            return new string[] { regNameUa, regNameUb, regNameUc, regNameIa, regNameIb, regNameIc, regNameI4 };
        }

    }
}
