/*
 * Describes one bit of a register at position Index, with a default value, a normally-open flag
 * and separate open and close command strings. The node has no children, because the full
 * constructor passes null as the child list to the base. Clone copies each setting into a new
 * instance through that constructor. SetValue returns false and GetValStr returns an empty string.
 */
using System;

namespace GARDERA.DRALAVIA.SupportPackage.Interface
{
    /// <summary>
    /// 寄存器命名-Bit
    /// </summary>
    public class CommandBitConfigContent : ConfigContentBase
    {
        public string Format { get; set; }
        public byte Index { get; set; }
        public byte DefaultVal { get; set; }
        /// <summary>
        /// 默认是否开启，0 = close, 1 = open
        /// </summary>
        public byte IsNormallyOpen { get; set; }

        public string CommandOpen { get; set; }
        public string CommandClose { get; set; }


        public CommandBitConfigContent()
        {

        }

        public CommandBitConfigContent(string name, string nameEn, string desc, RegisterBase reg, string format, byte defaultVal,
            byte index, byte isNormallyOpen, string cmdOpen, string cmdClose, byte hide=0, string cmd="")
            : base(name, nameEn, desc, reg, null, hide, cmd)
        {
            Format = format;
            DefaultVal = defaultVal;
            Index = index;
            IsNormallyOpen = isNormallyOpen;
            CommandOpen = cmdOpen;
            CommandClose = cmdClose;
            Type = ConfigContentType.CommandBit;
        }

        public override ConfigContentBase Clone()
        {
            // Every setting goes through the constructor, so the clone matches the original, while
            // Reg is handed over as the same reference.
            CommandBitConfigContent model = new CommandBitConfigContent(Name, Name_En, Desc, Reg, Format, DefaultVal, Index, IsNormallyOpen, CommandOpen, CommandClose, Hide, Command);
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
