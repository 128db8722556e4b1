/*
 * Builds a tree of configuration nodes, each holding child nodes, a list of settings, and display,
 * table and command metadata. Children are attached through InsertNode, which sets their Parent,
 * and FullPath and RootNode walk those Parent links upward. GetRegList walks downward through
 * every node's settings to gather the registers they use, then caches the result. Clone copies the
 * whole subtree, cloning the settings and relinking each copied child to its new parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARDERA.DRALAVIA.SupportPackage.Interface
{
    /// <summary>
    /// 树节点
    /// </summary>
    public class TNode
    {
        /// <summary>
        /// Cache filled by the first GetRegList call. Nothing in this class clears it, so later
        /// changes to the subtree are not reflected in it.
        /// </summary>
        private List<RegisterBase> _regList = null;
        /// <summary>
        /// 节点数据
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 节点数据1
        /// </summary>
        public string Name_En { get; set; }
        public string Desc { get; set; }
        /// <summary>
        /// get 节点数据
        /// </summary>
        public string FullPath
        {
            // Recomputed on every read by walking up through each ancestor.
            get { return GetFullPath(); }
        }
        /// <summary>
        /// 深度
        /// </summary>
        public int Level { get; set; }
        /// <summary>
        /// 附加数据
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// 分级排序
        /// </summary>
        public OrderType SortOrder { get; set; }

        /// <summary>
        /// 父结点指针
        /// </summary>
        public TNode Parent { get; set; }
        /// <summary>
        /// 获取根结点指针
        /// </summary>
        public TNode RootNode
        {
            get { return GetRootNode(); }
        }
        /// <summary>
        /// 子结点列表
        /// </summary>
        public List<TNode> ChildrenNodes { get; set; }
        /// <summary>
        /// 折线图子节点
        /// </summary>
        public List<ConfigContentBase> ConfigContentLst { get; set; }
        /// <summary>
        /// 配置中的显示风格
        /// </summary>
        public string ConfigDispStyle { get; set; }
        /// <summary>
        /// 配置中的类型，什么配置
        /// </summary>
        public string ConfigType { get; set; }
        /// <summary>
        /// Datagrid 表头的列数和名字
        /// </summary>
        public List<string> HeadlineLst { get; set; }
        /// <summary>
        /// Datagrid 的过滤条件
        /// </summary>
        public List<string> FilterLst { get; set; }
        /// <summary>
        /// Datagrid 的排序依据
        /// </summary>
        public List<string> SortLst { get; set; }
        /// <summary>
        /// 文件属性
        /// </summary>
        public string Attribute { get; set; }
        /// <summary>
        /// button 的选择列表
        /// </summary>
        public List<string> MenuItemLst { get; set; }
        /// <summary>
        /// 读命令
        /// </summary>
        public string ReadCommand { get; set; }
        /// <summary>
        /// 写命令
        /// </summary>
        public string WriteCommand { get; set; }

        /// <summary>
        /// 多回路类型
        /// </summary>
        public string MultiCircuitType { get; set; }

        /// <summary>
        /// 多回路地址
        /// </summary>
        public long MultiCircuitAddress { get; set; }
        /// <summary>
        /// 输出节点数据
        /// </summary>
        /// <param name="level"></param>
        public TNode(string name, string name2, string desc, int level, string attri = null, string dispStyle = null, string configType = null, string readCmd = null, string writeCmd = null,
            List<string> headlineLst = null, List<string> filterLst = null, List<string> sortLst = null, List<string> menuItemLst = null)
        {
            // Only the child and settings lists are created here. HeadlineLst, FilterLst, SortLst
            // and MenuItemLst stay null unless passed, and SortOrder starts as Descend.
            Name = name;
            Name_En = name2;
            Desc = desc;
            Level = level;
            Attribute = attri;
            ChildrenNodes = new List<TNode>();
            ConfigContentLst = new List<ConfigContentBase>();
            ConfigDispStyle = dispStyle;
            ConfigType = configType;
            ReadCommand = readCmd;
            WriteCommand = writeCmd;
            HeadlineLst = headlineLst;
            FilterLst = filterLst; 
            SortLst = sortLst;
            MenuItemLst = menuItemLst;
            SortOrder = OrderType.Descend;
        }

        /// <summary>
        /// The top copy keeps the original's Parent, so it points into the old tree without
        /// appearing in that parent's ChildrenNodes. Each copied child instead gets the new node as
        /// its Parent. Tag is shared, not copied.
        /// </summary>
        public TNode Clone()
        {
            List<string> headlineTemp = new List<string>();
            List<string> filterTemp = new List<string>();
            List<string> sortTemp = new List<string>();
            // A null list, which the constructor allows by default, is copied as an empty list;
            // MenuItemLst, MultiCircuitType and MultiCircuitAddress are not carried over.
            if (HeadlineLst != null) headlineTemp.AddRange(HeadlineLst.ToArray());
            if (FilterLst != null) filterTemp.AddRange(FilterLst.ToArray());
            if (SortLst != null) sortTemp.AddRange(SortLst.ToArray());
            List<ConfigContentBase> configTemp = new List<ConfigContentBase>();
            foreach (ConfigContentBase config in ConfigContentLst)
            {
                configTemp.Add(config.Clone());
            }
            // The clone starts with an empty register cache, so its GetRegList reads the copied
            // settings.
            TNode node = new TNode(Name, Name_En, Desc, Level, Attribute, ConfigDispStyle, ConfigType, ReadCommand, WriteCommand, headlineTemp, filterTemp, sortTemp);
            node.Tag = Tag;
            node.ConfigContentLst = configTemp;
            node.Parent = Parent;
            node.SortOrder = SortOrder;
            foreach (TNode childNode in ChildrenNodes)
            {
                TNode newChildNode = childNode.Clone();
                if (newChildNode != null)
                {
                    newChildNode.Parent = node;
                    node.ChildrenNodes.Add(newChildNode);
                }
            }
            return node;
        }

        /// <summary>
        /// 结点插入/删除
        /// </summary>
        /// <param name="name"></param>
        /// <param name="desc"></param>
        public void InsertNode(string name, string name2, string desc)
        {
            // The new child's Level is one more than this node's. The overloads that take a ready
            // node keep whatever Level it already has.
            TNode node = new TNode(name, name2, desc, Level + 1);
            InsertNode(node);
        }

        public void InsertNode(TNode node)
        {
            ChildrenNodes.Add(node);
            node.Parent = this;
        }
        public void InsertNode(int index,TNode node)
        {
            // index must lie between 0 and the child count, or List.Insert throws.
            ChildrenNodes.Insert(index, node);
            node.Parent = this;
        }
        public void RemoveAll()
        {
            ChildrenNodes.Clear();
        }

        /// <summary>
        /// Only detaches the node from the list; the removed node keeps its Parent reference.
        /// </summary>
        public void Remove(TNode node)
        {
            ChildrenNodes.Remove(node);
        }

        /// <summary>
        /// 获得树节点挂接的所有寄存器
        /// </summary>
        /// <returns></returns>
        public List<RegisterBase> GetRegList()
        {
            // Built only on the first call and then returned as the same list instance, so a
            // caller that modifies the returned list changes the cache.
            if (_regList == null)
            {
                _regList = new List<RegisterBase>();
                QueryNodeLinkedRegLst(this, _regList);
            }

            return _regList;
        }
        private string GetFullPath()
        {
            // Joins names from the root down with a backslash: a root "A" with child "B" gives
            // "A\B".
            if (Parent == null)
                return Name;
            else
                return Parent.FullPath + "\\" + Name;
        }

        private TNode GetRootNode()
        {
            if (Parent == null)
                return this;
            else
                return Parent.GetRootNode();
        }

        /// <summary>
        /// Visits this node's settings before its children, depth first, and adds each non-null
        /// register only once. IndexOf decides sameness through the register's Equals.
        /// </summary>
        private void QueryNodeLinkedRegLst(TNode node, List<RegisterBase> regList)
        {
            foreach (var content in node.ConfigContentLst)
            {
                if (content.Reg != null && regList.IndexOf(content.Reg) == -1)
                    regList.Add(content.Reg);
            }

            foreach(var child in node.ChildrenNodes)
            {
                QueryNodeLinkedRegLst(child, regList);
            }
        }
    }
}
