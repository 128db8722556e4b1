/*
 * Holds the tree of configuration file nodes shown in the offline view and changes it on the main
 * window's thread through ThreadTransform. Nodes are identified by their NodeId URI. Adding skips
 * a node whose id is already at the top level, removing drops the first top-level match, and
 * selecting walks the whole tree, setting every node's selection from whether its id matches.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GARDERA.DRALAVIA.DLT645Config;
using GARDERA.ZENRIREX.Framework.Presentation;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 离线视图ViewModel
    /// </summary>
    internal class OfflineViewModel
    {
        /// <summary>
        /// 节点集合对象
        /// </summary>
        public ObservableCollection<TreeItemViewModel> ConfigTreeNodeCollection { get; set; }
        public OfflineViewModel()
        {
            ConfigTreeNodeCollection = new ObservableCollection<TreeItemViewModel>();
        }

        /// <summary>
        /// 添加一个节点到菜单下
        /// </summary>
        /// <param name="fileNode"></param>
        public void AddTreeNode(TreeItemViewModel fileNode)
        {
            ThreadTransform.BeginInvoke(WorkbenchSingleton.MainWindow, () =>
            {
                // The node is marked selected even when a node with the same id already exists and
                // this one is not added.
                fileNode.IsSelected = true;
                // Duplicates are checked only at the top level, by NodeId.
                if (!CheckNodeExist(fileNode))
                {
                    ConfigTreeNodeCollection.Add(fileNode);
                }
            }, true);
        }

        /// <summary>
        /// 移除节点
        /// </summary>
        /// <param name="nodeUri"></param>
        public void RemoveTreeNode(Uri nodeUri)
        {
            ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () =>
            {
                Predicate<TreeItemViewModel> Judge = delegate (TreeItemViewModel node)
                {
                    // Uri equality compares values, so two separate Uri objects with the same
                    // address match.
                    return node.NodeId == nodeUri;
                };
                foreach (var item in ConfigTreeNodeCollection.Where(p => Judge(p)))
                {
                    ConfigTreeNodeCollection.Remove(item);
                    // The break limits removal to one node and stops enumerating the collection
                    // right after changing it, which would otherwise throw.
                    break;
                }
            }, true);
        }

        /// <summary>
        /// 获取所有的配置项
        /// </summary>
        /// <returns></returns>
        public IList<TreeItemViewModel> GetAllConfigNode()
        {
            // Returns the live bound collection rather than a copy, so callers' changes show in
            // the view.
            return ConfigTreeNodeCollection;
        }

        /// <summary>
        /// 保存配置文件
        /// </summary>
        /// <param name="fileUri"></param>
        public void SaveConfig(Uri fileUri)
        {
        }

        /// <summary>
        /// 选中节点
        /// </summary>
        /// <param name="nodeUri"></param>
        public void SelectedNode(Uri nodeUri)
        {
            SelectedSpecifiedNode(nodeUri, ConfigTreeNodeCollection);
        }

        /// <summary>
        /// 检查当前导入节点是否已存在
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private bool CheckNodeExist(TreeItemViewModel node)
        {
            return ConfigTreeNodeCollection.Any(item => item.NodeId == node.NodeId);
        }
        /// <summary>
        /// 选中指定Uri的节点
        /// </summary>
        /// <param name="nodeUri"></param>
        private void SelectedSpecifiedNode(Uri nodeUri, Collection<TreeItemViewModel> collection)
        {
            // Depth-first over the whole tree: each node is selected if its id matches and
            // deselected otherwise, so an earlier selection anywhere is cleared.
            for (int i = 0; i < collection.Count; ++i)
            {
                if (collection[i].NodeId == nodeUri)
                {
                    collection[i].IsSelected = true;
                }
                else
                {
                    collection[i].IsSelected = false;
                }
                SelectedSpecifiedNode(nodeUri, collection[i].Children);
            }
        }
    }
}
