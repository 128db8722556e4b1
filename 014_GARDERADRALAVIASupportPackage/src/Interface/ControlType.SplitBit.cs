/*
 * Field covering a range of bits in a register, from StartIndex to EndIndex, with default, minimum
 * and maximum values held as objects and an optional unit. It has no children, since the
 * constructor passes null to the base. Clone copies every setting into a new instance through that
 * constructor. SetValue returns false and GetValStr returns an empty string.
 */
using System;

namespace GARDERA.DRALAVIA.SupportPackage.Interface
{
    /// <summary>
    /// 寄存器Split,Bit拆分
    /// </summary>
    public class SplitBitConfigContent : ConfigContentBase
    {
        public byte StartIndex { get; set; }
        public byte EndIndex { get; set; }

        public object MinVal { get; set; }
        public object MaxVal { get; set; }

        public object DefaultVal { get; set; }
        public string Unit { get; set; }
        public SplitBitConfigContent()
        {
            Type = ConfigContentType.SplitBit;
        }

        public SplitBitConfigContent(string name, string nameEn, string desc, RegisterBase reg, object defaultVal, object max, object min,
            byte stIndex, byte edIndex, string unit = "", byte hide = 0, string cmd = null)
            : base(name, nameEn, desc, reg, null, hide, cmd)
        {
            DefaultVal = defaultVal;
            MaxVal = max;
            MinVal = min;
            StartIndex = stIndex;
            EndIndex = edIndex;
            Unit = unit;
            Type = ConfigContentType.SplitBit;
        }

        public override ConfigContentBase Clone()
        {
            // The constructor takes default, then max, then min, so MaxVal and MinVal must be
            // passed in that order to keep their places in the copy.
            ConfigContentBase model = new SplitBitConfigContent(Name, Name_En, Desc, Reg, DefaultVal, MaxVal, MinVal, StartIndex, EndIndex, Unit, Hide, Command);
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
