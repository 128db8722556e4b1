/*
 * Group node that collects child controls, with a display style defaulting to "Datagrid" plus
 * Format, Mag and Step values kept as plain objects. Clone builds a new group from the same
 * settings and clones each child into a fresh list, giving a separate subtree. GetValStr returns
 * null, as VectorContent's does, where the other controls return an empty string.
 */
using System;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.SupportPackage.Interface
{
    



    /// <summary>
    /// 分组
    /// </summary>
    public class GroupContent : ConfigContentBase
    {
        public string DispStyle { get; set; }
        public string Format { get; set; }
        public object Mag { get; set; }
        public object Step { get; set; }

        public GroupContent()
        {
            Type = ConfigContentType.Group;
            DispStyle = "Datagrid";
        }

        public GroupContent(string name, string nameEn, string desc, string format, RegisterBase reg, object mag,
            object step, List<ConfigContentBase> childrenLst, string dispStyle = "Datagrid", byte hide=0, string cmd=null)
            : base(name, nameEn, desc, reg, childrenLst, hide, cmd)
        {
            Type = ConfigContentType.Group;
            DispStyle = dispStyle;
            Format = format;
            Mag = mag;
            Step = step;
        }

        public override ConfigContentBase Clone()
        {
            // Mag and Step are object references and are passed to the copy as they are, not
            // duplicated.
            ConfigContentBase model = new GroupContent(Name, Name_En, Desc, Format, Reg, Mag, Step, new List<ConfigContentBase>(), DispStyle, Hide, Command);
            foreach (var item in ChildrenLst)
            {
                model.ChildrenLst.Add(item.Clone());
            }
            return model;
        }

        public override bool SetValue(byte[] data)
        {
            return false;
        }

        public override string GetValStr()
        {
            return null;
        }
    }
}
