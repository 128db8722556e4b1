/*
 * Enumerated field held in one byte of a register, chosen by Index. Its selectable values are the
 * name-to-long pairs in ValDict, alongside a default, a unit, a Mag value and a ConfigMode that
 * starts as "COMBOBOX". The node has no children, as the constructor passes null to the base.
 * Clone builds a new instance from the same settings. SetValue returns false and GetValStr returns
 * an empty string.
 */
using System;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.SupportPackage.Interface
{
    

    public class SplitByteEnumerableConfigContent : ConfigContentBase
    {
        public byte Index { get; set; }
        public object DefaultVal { get; set; }
        public Dictionary<string, long> ValDict { get; set; }
        public string Unit { get; set; }

        /// <summary>
        /// "SELECT"或"COMBOBOX#
        /// </summary>
        public string ConfigMode { get; set; }
        public object Mag { get; set; }

        public SplitByteEnumerableConfigContent()
        {
            Type = ConfigContentType.SplitByteEnum;
            ConfigMode = "COMBOBOX";
        }

        public SplitByteEnumerableConfigContent(string name, string nameEn, string desc, RegisterBase reg, object defaultVal, string unit,
            Dictionary<string, long> valDict, byte index, object mag, string mode = "COMBOBOX", byte hide=0, string cmd=null)
            : base(name, nameEn, desc, reg, null, hide, cmd)
        {
            DefaultVal = defaultVal;
            Unit = unit;
            ValDict = valDict;
            Index = index;
            ConfigMode = mode;
            Mag = mag;
            Type = ConfigContentType.SplitByteEnum;
        }

        public override ConfigContentBase Clone()
        {
            // The clone receives the same ValDict instance as the original, so both nodes share
            // its entries.
            ConfigContentBase model = new SplitByteEnumerableConfigContent(Name, Name_En, Desc, Reg, DefaultVal, Unit, ValDict, Index, Mag, ConfigMode, Hide, Command);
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
