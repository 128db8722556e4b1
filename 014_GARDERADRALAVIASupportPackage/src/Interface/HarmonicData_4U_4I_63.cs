/*
 * Builds the FP32 register list for harmonics of orders 2 to 63 on eight channels, plus the full
 * names for one order. For each order, the registers run in this order: voltage phases A, B and C,
 * the fourth voltage channel, current phases A, B and C, then the fourth current channel. Each
 * register takes two address units. HarmonicData is sized 62 by 8 to match. GetRegNames returns
 * the eight names for a single order in the same channel order.
 */
using System.Collections.Generic;
using GARDERA.DRALAVIA.SupportPackage.Src.XmlParser;
using System.Linq;

namespace GARDERA.DRALAVIA.SupportPackage.Interface
{
    public class HarmonicData_4U_4I_63
    {

        /// <summary>
        /// Row i holds order i + 2. Columns 0 to 7 follow the channel order Ua, Ub, Uc, U4, Ia, Ib,
        /// Ic, I4.
        /// </summary>
        public float[,] HarmonicData = new float[62, 8];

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
            // The address of order n, channel c is addrStart + ((n - 2) * 8 + c) * 2. For example,
            // with addrStart 1000, order 3 on U4 (c = 3) gives 1000 + 11 * 2 = 1022. The whole
            // block spans 62 * 8 * 2 = 992 units.
            for (int i = 0; i < 62; i++)
            {
                string regNameUa = regPrefix + "_Ua_HD" + (i + 2).ToString();
                string regNameUb = regPrefix + "_Ub_HD" + (i + 2).ToString();
                string regNameUc = regPrefix + "_Uc_HD" + (i + 2).ToString();
                string regNameU4 = regPrefix + "_U4_HD" + (i + 2).ToString();
                string regNameIa = regPrefix + "_Ia_HD" + (i + 2).ToString();
                string regNameIb = regPrefix + "_Ib_HD" + (i + 2).ToString();
                string regNameIc = regPrefix + "_Ic_HD" + (i + 2).ToString();
                string regNameI4 = regPrefix + "_I4_HD" + (i + 2).ToString();
                string[] regUaSplit = regNameUa.Split(new char[] { '.' });
                string[] regUbSplit = regNameUb.Split(new char[] { '.' });
                string[] regUcSplit = regNameUc.Split(new char[] { '.' });
                string[] regU4Split = regNameU4.Split(new char[] { '.' });
                string[] regIaSplit = regNameIa.Split(new char[] { '.' });
                string[] regIbSplit = regNameIb.Split(new char[] { '.' });
                string[] regIcSplit = regNameIc.Split(new char[] { '.' });
                string[] regI4Split = regNameI4.Split(new char[] { '.' });
                // The suffixes contain no '.', so all eight checks depend only on regPrefix having
                // exactly one dot. When that fails, no order adds anything and the returned list
                // is empty. When it holds, the text after the dot is the register name and the
                // region name comes from regRegion.
                if (regUaSplit.Count() == 2 && regUbSplit.Count() == 2 && regUcSplit.Count() == 2 && regU4Split.Count() == 2 &&
                    regIaSplit.Count() == 2 && regIbSplit.Count() == 2 && regIcSplit.Count() == 2 && regI4Split.Count() == 2)
                {
                    Register regUa = new Register(regRegion.RegionName, regUaSplit[1], VarType.FP32, rw, regRegion.RegionType, currAddrStart, -1);
                    // Each FP32 value spans two address units, so every step is 2. The ushort
                    // counter wraps silently if addrStart + 992 passes 65535.
                    currAddrStart += 2;
                    Register regUb = new Register(regRegion.RegionName, regUbSplit[1], VarType.FP32, rw, regRegion.RegionType, currAddrStart, -1);
                    currAddrStart += 2;
                    Register regUc = new Register(regRegion.RegionName, regUcSplit[1], VarType.FP32, rw, regRegion.RegionType, currAddrStart, -1);
                    currAddrStart += 2;
                    Register regU4 = new Register(regRegion.RegionName, regU4Split[1], VarType.FP32, rw, regRegion.RegionType, currAddrStart, -1);
                    currAddrStart += 2;
                    Register regIa = new Register(regRegion.RegionName, regIaSplit[1], VarType.FP32, rw, regRegion.RegionType, currAddrStart, -1);
                    currAddrStart += 2;
                    Register regIb = new Register(regRegion.RegionName, regIbSplit[1], VarType.FP32, rw, regRegion.RegionType, currAddrStart, -1);
                    currAddrStart += 2;
                    Register regIc = new Register(regRegion.RegionName, regIcSplit[1], VarType.FP32, rw, regRegion.RegionType, currAddrStart, -1);
                    currAddrStart += 2;
                    Register regI4 = new Register(regRegion.RegionName, regI4Split[1], VarType.FP32, rw, regRegion.RegionType, currAddrStart, -1);
                    currAddrStart += 2;
                    // The list order must match the address order just assigned: four voltages,
                    // then four currents, for each order.
                    regLst.AddRange(new RegisterBase[] { regUa, regUb, regUc, regU4, regIa, regIb, regIc, regI4 });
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
            // Here the prefix keeps its part before the dot, so these are full names, not the
            // split names stored in registers. intervalNumber is not range-checked.
            string regNameUa = regNamePrefix + "_Ua_HD" + intervalNumber.ToString();
            string regNameUb = regNamePrefix + "_Ub_HD" + intervalNumber.ToString();
            string regNameUc = regNamePrefix + "_Uc_HD" + intervalNumber.ToString();
            string regNameU4 = regNamePrefix + "_U4_HD" + intervalNumber.ToString();
            string regNameIa = regNamePrefix + "_Ia_HD" + intervalNumber.ToString();
            string regNameIb = regNamePrefix + "_Ib_HD" + intervalNumber.ToString();
            string regNameIc = regNamePrefix + "_Ic_HD" + intervalNumber.ToString();
            string regNameI4 = regNamePrefix + "_I4_HD" + intervalNumber.ToString();
            // The returned names follow the same eight-channel order as the HarmonicData columns.
            return new string[] { regNameUa, regNameUb, regNameUc, regNameU4, regNameIa, regNameIb, regNameIc, regNameI4 };
        }

    }
}
