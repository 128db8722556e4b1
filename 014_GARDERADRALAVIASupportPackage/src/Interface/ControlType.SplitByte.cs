/*
 * Field held in one byte of a register, chosen by Index, with minimum, maximum, default and Mag
 * values kept as objects and a unit string. It takes no children, since the constructor passes
 * null to the base. Clone copies every setting through the constructor. SetValue returns false and
 * GetValStr returns an empty string.
 */
using System;

namespace GARDERA.DRALAVIA.SupportPackage.Interface
{
    /// <summary>
    /// 寄存器Split,Byte拆分
    /// </summary>
    public class SplitByteConfigContent : ConfigContentBase
    {

        public byte Index { get; set; }
        public object MinVal { get; set; }
        public object MaxVal { get; set; }
        public object DefaultVal { get; set; }
        public object Mag { get; set; }
        public string Unit { get; set; }

        public SplitByteConfigContent()
        {

        }

        /// <summary>
        /// The argument order is max, min, default, mag, unit, index, which differs from
        /// SplitBitConfigContent, where the default comes first.
        /// </summary>
        public SplitByteConfigContent(string name, string nameEn, string desc, RegisterBase reg, object max, object min, object defaultVal, object mag, string unit, byte index , byte hide=0, string cmd=null)
            : base(name, nameEn, desc, reg, null, hide, cmd)
        {
            MaxVal = max;
            MinVal = min;
            DefaultVal = defaultVal;
            Mag = mag;
            Unit = unit;
            Index = index;
            Type = ConfigContentType.SplitByte;
        }

        public override ConfigContentBase Clone()
        {
            ConfigContentBase model = new SplitByteConfigContent(Name, Name_En, Desc, Reg, MaxVal, MinVal, DefaultVal, Mag, Unit, Index, Hide, Command);
            return model;
        }

        public override bool SetValue(byte[] data)
        {
            return false;
        }

        public override string GetValStr()
        {
            string str = "";
            return str;
        }

    }
}
