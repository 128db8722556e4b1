/*
 * Builds the register list for three-phase current harmonics of orders 2 to 31, plus the full
 * names for one order. GenerateClassRegLst places FP32 registers for phases A, B and C of each
 * order in turn, starting at addrStart. HarmonicData has the same 30-by-3 shape as that layout.
 */
using System.Collections.Generic;
using GARDERA.DRALAVIA.SupportPackage.Src.XmlParser;
using System.Linq;

namespace GARDERA.DRALAVIA.SupportPackage.Interface
{
    public class HarmonicData_3I_31
    {

        /// <summary>
        /// Row i holds order i + 2, and columns 0 to 2 hold phases A, B and C, matching the order
        /// of the generated registers.
        /// </summary>
        public float[,] HarmonicData = new float[30, 3];

        /// <summary>
        /// 根据region内的信息生成2～31次电流谐波数据的寄存器队列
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
            // The address of order n, phase p (A = 0) is addrStart + ((n - 2) * 3 + p) * 2. For
            // example, with addrStart 100, order 5 phase B gives 100 + 10 * 2 = 120.
            for (int i = 0; i < 30; i++)
            {
                string regNameA = regPrefix + "_Ia_HD" + (i + 2).ToString();
                string regNameB = regPrefix + "_Ib_HD" + (i + 2).ToString();
                string regNameC = regPrefix + "_Ic_HD" + (i + 2).ToString();
                string[] regASplit = regNameA.Split(new char[] { '.' });
                string[] regBSplit = regNameB.Split(new char[] { '.' });
                string[] regCSplit = regNameC.Split(new char[] { '.' });
                // regPrefix must contain exactly one '.'. The suffixes add no dots, so this test
                // gives the same result on every pass, and a prefix with no dot or with several
                // dots yields an empty list. Only the text after the dot becomes the register
                // name.
                if (regASplit.Count() == 2 && regBSplit.Count() == 2 && regCSplit.Count() == 2)
                {
                    Register regA = new Register(regRegion.RegionName, regASplit[1], VarType.FP32, rw, regRegion.RegionType, currAddrStart, -1);
                    // Each FP32 value takes two address units. The whole block spans 180 units,
                    // and the ushort counter wraps silently past 65535.
                    currAddrStart += 2;
                    Register regB = new Register(regRegion.RegionName, regBSplit[1], VarType.FP32, rw, regRegion.RegionType, currAddrStart, -1);
                    currAddrStart += 2;
                    Register regC = new Register(regRegion.RegionName, regCSplit[1], VarType.FP32, rw, regRegion.RegionType, currAddrStart, -1);
                    currAddrStart += 2;
                    regLst.AddRange(new RegisterBase[] { regA, regB, regC });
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
            // Unlike GenerateClassRegLst, this keeps the prefix whole. intervalNumber is not
            // range-checked.
            string regNameA = regNamePrefix + "_Ia_HD" + intervalNumber.ToString();
            string regNameB = regNamePrefix + "_Ib_HD" + intervalNumber.ToString();
            string regNameC = regNamePrefix + "_Ic_HD" + intervalNumber.ToString();
            return new string[] { regNameA, regNameB, regNameC };
        }

    }
}
