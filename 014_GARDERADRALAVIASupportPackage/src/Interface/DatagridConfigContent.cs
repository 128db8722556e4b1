/*
 * Represents a table-style setting that holds only child settings and no register of its own.
 * Cloning copies the child list deeply, but reading a value from bytes or producing a value string
 * is not supported.
 */
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.SupportPackage.Interface
{
    /// <summary>
    /// HMI分段配置用的表格定值项，继承自ConfigContentBase。
    /// </summary>
    public class DatagridConfigContent : ConfigContentBase
    {
        public DatagridConfigContent()
        {

        }
        public DatagridConfigContent(string name, string nameEn, string desc, List<ConfigContentBase> childrenLst, byte hide = 0, string cmd = null)
            : base(name, nameEn, desc, null, childrenLst, hide, cmd)
        {

        }
        /// <summary>
        /// Passes no register to the base constructor and rebuilds each child through its own
        /// Clone, so the copy shares no child objects. DisplayPath and Priority come back at their
        /// constructor defaults.
        /// </summary>
        public override ConfigContentBase Clone()
        {
            ConfigContentBase content = new DatagridConfigContent(Name, Name_En, Desc, new List<ConfigContentBase>(), Hide, Command);
            foreach (ConfigContentBase childContent in ChildrenLst)
            {
                content.ChildrenLst.Add(childContent.Clone());
            }
            return content;
        }

        /// <summary>
        /// Always reports failure, and nothing is stored from the bytes.
        /// </summary>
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
