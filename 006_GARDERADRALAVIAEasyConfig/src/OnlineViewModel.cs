/*
 * Keeps the device tree as an observable collection for the view to bind. Adds and removes go to
 * ThreadTransform with the main window, so changes to the collection are made there rather than on
 * the caller's thread. AddTreeNode replaces the whole tree with the new node unless a node with
 * the same NodeId is already a root. RemoveTreeNode drops the first matching root. SelectedNode
 * walks every level recursively, so after a call only nodes with the given NodeId are selected.
 */
using System.Collections.ObjectModel;
using System.Linq;
using GARDERA.ZENRIREX.Framework.Presentation;

namespace GARDERA.DRALAVIA.EasyConfig
{
    internal class OnlineViewModel
    {
        /// <summary>
        /// 设备Tree
        /// </summary>
        public ObservableCollection<TreeItemViewModel> DeviceTreeNodeCollection { get; set; }

        public OnlineViewModel()
        {
            DeviceTreeNodeCollection = new ObservableCollection<TreeItemViewModel> {};
        }

        /// <summary>
        /// 向Tree中添加节点
        /// </summary>
        /// <param name="deviceNode">设备节点</param>
        public void AddTreeNode(TreeItemViewModel deviceNode)
        {
            ThreadTransform.BeginInvoke(WorkbenchSingleton.MainWindow, () =>
            {
                // The node is marked selected even when a root with the same NodeId exists and the
                // node itself is not added.
                deviceNode.IsSelected = true;
                if (!CheckNodeExist(deviceNode))
                {
                    // Clearing first leaves at most one root after an add; adding node B drops a
                    // previous root A.
                    DeviceTreeNodeCollection.Clear();
                    DeviceTreeNodeCollection.Add(deviceNode);
                }
            }, true);
        }

        /// <summary>
        /// 删除Device节点
        /// </summary>
        /// <param name="nodeUri">节点Uri</param>
        public void RemoveTreeNode(Uri nodeUri)
        {
            ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () =>
            {
                // Where is lazy and still enumerates the collection, so the loop removes only the
                // first match and breaks at once; removing and then continuing would change the
                // collection mid-enumeration and throw.
                var targets = DeviceTreeNodeCollection.Where(node => node.NodeId == nodeUri);
                foreach (var viewModel in targets)
                {
                    DeviceTreeNodeCollection.Remove(viewModel);
                    break;
                }
            }, true);
        }

        /// <summary>
        /// 保存节点
        /// </summary>
        /// <param name="nodeUri">节点Uri</param>
        public void SaveConfig(Uri nodeUri)
        {
        }

        /// <summary>
        /// 节点被选中
        /// </summary>
        /// <param name="nodeUri">节点Uri</param>
        public void SelectedNode(Uri nodeUri)
        {
            SelectedSpecifiedNode(nodeUri, DeviceTreeNodeCollection);
        }


        /// <summary>
        /// 判定节点是否已存在
        /// </summary>
        /// <param name="node">目标节点</param>
        private bool CheckNodeExist(TreeItemViewModel node)
        {
            // Uri overloads == to compare values, so two separate Uri objects for the same address
            // count as the same node.
            return DeviceTreeNodeCollection.Any(item => item.NodeId == node.NodeId);
        }

        /// <summary>
        /// 查找选中节点
        /// </summary>
        /// <param name="nodeUri">节点Uri</param>
        /// <param name="collection">节点集合</param>
        private void SelectedSpecifiedNode(Uri nodeUri, Collection<TreeItemViewModel> collection)
        {
            // Each node is set selected or not in the same pass, which clears an earlier selection
            // anywhere in the tree. Every Children collection is walked, so none may be null.
            foreach (var item in collection)
            {
                if (item.NodeId == nodeUri)
                {
                    item.IsSelected = true;
                }
                else
                {
                    item.IsSelected = false;
                }
                SelectedSpecifiedNode(nodeUri, item.Children);
            }
        }
    }
}
