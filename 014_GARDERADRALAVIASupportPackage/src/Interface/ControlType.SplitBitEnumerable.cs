/*
 * Enumerated field taken from the bit range StartIndex to EndIndex of a register. Its selectable
 * values are the name-to-long pairs in ValDict, and ConfigMode is "COMBOBOX" unless set. The node
 * has no children, as the constructor passes null to the base. Clone rebuilds it from the same
 * settings. SetValue returns false and GetValStr returns an empty string.
 */
using System;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.SupportPackage.Interface
{
   

   
    /// <summary>
    /// 枚举型，拆分， bit拆分
    /// </summary>
    public class SplitBitEnumerableConfigContent : ConfigContentBase
    {
        public byte StartIndex { get; set; }
        public byte EndIndex { get; set; }

        public object DefaultVal { get; set; }
        public string Unit { get; set; }

        public Dictionary<string, long> ValDict { get; set; }

        public string ConfigMode { get; set; }

        public SplitBitEnumerableConfigContent()
        {
            Type = ConfigContentType.SplitBitEnum;
            ConfigMode = "COMBOBOX";
        }

        public SplitBitEnumerableConfigContent(string name, string nameEn, string desc, RegisterBase reg, object defaultVal, byte stIndex, byte edIndex,
            Dictionary<string, long> valDict, string unit="", string mode = "COMBOBOX",  byte hide = 0, string cmd = null)
            : base(name, nameEn, desc, reg, null, hide, cmd)
        {
            Type = ConfigContentType.SplitBitEnum;
            DefaultVal = defaultVal;
            StartIndex = stIndex;
            EndIndex = edIndex;
            ValDict = valDict;
            Unit = unit;
            ConfigMode = mode;
        }

        public override ConfigContentBase Clone()
        {
            // ValDict is passed as the same reference, so the clone and the original share one
            // dictionary, and a change made through either is seen by both.
            // EnumerableConfigContent, by contrast, copies its dictionary.
            ConfigContentBase model = new SplitBitEnumerableConfigContent(Name, Name_En, Desc, Reg, DefaultVal, StartIndex, EndIndex, ValDict, Unit, ConfigMode, Hide, Command);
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
