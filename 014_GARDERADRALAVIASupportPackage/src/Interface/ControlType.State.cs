/*
 * State display node. BitDict maps names to bit values, StateDesc holds description texts, and
 * DefaultVal is a list of longs, while DisplayMode is Character and Format is "STATE" unless set.
 * Clone makes its own copy of BitDict and clones every child, but hands DefaultVal and StateDesc
 * to the copy as the same list and array. SetValue returns true, where every other control in this
 * group returns false, and GetValStr returns an empty string.
 */
using System;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.SupportPackage.Interface
{
   

   
    /// <summary>
    /// 状态信息
    /// </summary>
    public class StateConfigContent : ConfigContentBase
    {
        public string Format { get; set; }
        public List<long> DefaultVal { get; set; }

        /// <summary>
        /// 比特位字典
        /// </summary>
        public Dictionary<string, long> BitDict { get; set; }

        public string[] StateDesc { get; set; }

        public StateDispMode DisplayMode { get; set; }
        public StateConfigContent()
        {
            Type = ConfigContentType.State;
            Format = "STATE";
            DisplayMode = StateDispMode.Character;
        }

        public StateConfigContent(string name, string nameEn, string desc, RegisterBase reg, string format, List<long> defaultVal, Dictionary<string, long> bitDict, 
            string[] stateDesc, List<ConfigContentBase> childrenLst, byte hide = 0, string cmd = null, StateDispMode dispMode = StateDispMode.Character)
            : base(name, nameEn, desc, reg, childrenLst, hide, cmd)
        {
            Type = ConfigContentType.State;
            DefaultVal = defaultVal;
            BitDict = bitDict;
            StateDesc = stateDesc;
            Format = format;
            DisplayMode = dispMode;
        }

        public override ConfigContentBase Clone()
        {
            // BitDict must be non-null here. Copying it entry by entry keeps later edits to one
            // node's dictionary out of the other.
            Dictionary<string, long> dict = new Dictionary<string, long>();
            foreach (var item in BitDict)
            {
                dict.Add(item.Key, item.Value);
            }

            // DisplayMode goes last because in the constructor it follows the optional hide and
            // cmd parameters.
            ConfigContentBase model = new StateConfigContent(Name, Name_En, Desc, Reg, Format, DefaultVal, dict, StateDesc, new List<ConfigContentBase>(), Hide, Command, DisplayMode);
            foreach (var lst in ChildrenLst)
            {
                model.ChildrenLst.Add(lst.Clone());
            }

            return model;
        }

        public override bool SetValue(byte[] data)
        {
            return true;
        }

        public override string GetValStr()
        {
            string str = "";
            return str;
        }

    }
}
