/*
 * Enumerated control whose ValDict maps display names to long values, with a default, an invalid
 * marker and a unit. The parameterless constructor sets Type, InvalidValue to -1, Format to
 * "SELECT" and ConfigMode to "COMBOBOX", while the full constructor takes all of these from its
 * arguments. Clone copies ValDict entry by entry and clones each child, so the copy can be edited
 * without touching the original. SetValue returns false and GetValStr returns an empty string.
 */
using System;
using System.Collections.Generic;
using IronPython.Runtime;
using IronPython.Hosting;
using GARDERA.DRALAVIA.SupportPackage.Interface;

namespace GARDERA.DRALAVIA.SupportPackage.Interface
{

    
    public class EnumerableConfigContent : ConfigContentBase
    {
        public string Format { get; set; }

        public long DefaultVal { get; set; }
        public string Unit { get; set; }
        public Dictionary<string, long> ValDict { get; set; }

        public long InvalidValue { get; set; }


        public string ConfigMode { get; set; }

        public EnumerableConfigContent()
        {
            Type = ConfigContentType.Enumerable;
            InvalidValue = -1;

            Format = "SELECT";
            ConfigMode = "COMBOBOX";
        }

        public EnumerableConfigContent(string name, string nameEn, string desc, RegisterBase reg, string format, long defaultVal,
            long invalidValue, string unit, Dictionary<string, long> valDict, List<ConfigContentBase> childrenLst, string mode="COMBOBOX", byte hide = 0, string cmd = null)
            : base(name, nameEn, desc, reg, childrenLst, hide, cmd)
        {
            Type = ConfigContentType.Enumerable;
            this.DefaultVal = defaultVal;
            this.Unit = unit;
            InvalidValue = invalidValue;
            ValDict = valDict;

            Format = format;

            ConfigMode = mode;
        }

        public override ConfigContentBase Clone()
        {
            // ValDict must be non-null here. The copy gets its own dictionary, so adding or
            // removing entries in one node leaves the other unchanged.
            Dictionary<string, long> dict = new Dictionary<string, long>();
            foreach (var item in ValDict)
            {
                dict.Add(item.Key, item.Value);
            }

            // The fresh empty child list is filled by the loop below with clones, never with the
            // original children.
            ConfigContentBase model = new EnumerableConfigContent(Name, this.Name_En, Desc, Reg, Format, DefaultVal, InvalidValue, Unit, dict, new List<ConfigContentBase>(), ConfigMode, Hide, Command);

            foreach (var ccb in ChildrenLst)
            {
                model.ChildrenLst.Add(ccb.Clone());
            }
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
