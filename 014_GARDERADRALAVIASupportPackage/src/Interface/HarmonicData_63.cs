/*
 * Builds the FP32 register list for harmonics of orders 2 to 63 on a single channel, and the one
 * name for a given order. Registers sit two address units apart from addrStart, one per order, and
 * HarmonicData holds 62 values to match.
 */
using System.Collections.Generic;
using GARDERA.DRALAVIA.SupportPackage.Src.XmlParser;
using System.Linq;

namespace GARDERA.DRALAVIA.SupportPackage.Interface
{
    public class HarmonicData_63
    {

        /// <summary>
        /// Index i holds order i + 2.
        /// </summary>
        public float[] HarmonicData = new float[62];

        /// <summary>
        /// 根据region内的信息生成2～63次谐波数据的寄存器队列
        /// FP32类型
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
            // The address of order n is addrStart + (n - 2) * 2. For example, order 63 lands at
            // addrStart + 122, and the block spans 124 units.
            for (int i = 0; i < 62; i++)
            {
                string regName = regPrefix + "_HD" + (i + 2).ToString();
                string[] regSplit = regName.Split(new char[] { '.' });
                // A prefix without exactly one '.' fails this test on every pass and leaves the
                // list empty. Otherwise the text after the dot names the register.
                if (regSplit.Count() == 2)
                {
                    Register reg = new Register(regRegion.RegionName, regSplit[1], VarType.FP32, rw, regRegion.RegionType, currAddrStart, -1);
                    currAddrStart += 2;
                    regLst.Add(reg);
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
            // The full prefix is kept, and the result is a one-element array.
            string regName = regNamePrefix + "_HD" + intervalNumber.ToString();
            return new string[] { regName };
        }

    }
}
