/*
 * Command node in the configuration tree. It is a container whose ChildrenLst holds the controls
 * under it, and its Format string defaults to "CMD". Clone rebuilds the node through the full
 * constructor, then clones every child into the new list, so the copy's subtree is separate from
 * the original's. SetValue returns false and GetValStr returns an empty string.
 */
using System;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.SupportPackage.Interface
{
    /// <summary>
    /// 命令控件，一级菜单里包含的的命令
    /// </summary>
    public class CommandConfigContent : ConfigContentBase
    {
        public string Format { get; set; }


        public CommandConfigContent()
        {
            Type = ConfigContentType.Command;
            Format = "CMD";
            ChildrenLst = new List<ConfigContentBase>();
        }

        public CommandConfigContent(string name, string nameEn, string desc, RegisterBase reg, string format, List<ConfigContentBase> childrenLst, byte hide = 0, string cmd = null)
            : base(name, nameEn, desc, reg, childrenLst, hide, cmd)
        {
            Type = ConfigContentType.Command;
            Format = format;
        }

        public override ConfigContentBase Clone()
        {
            // A fresh empty list is passed so that the loop below fills it with child clones
            // instead of sharing the original's children.
            ConfigContentBase model = new CommandConfigContent(Name, Name_En, Desc, Reg, Format, new List<ConfigContentBase>(), Hide, Command);
            foreach (var cnt in ChildrenLst)
            {
                model.ChildrenLst.Add(cnt.Clone());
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
