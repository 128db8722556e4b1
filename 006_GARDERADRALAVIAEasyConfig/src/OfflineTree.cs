/*
 * Wraps the offline tree view: it creates the view model, makes it the view's DataContext and
 * listens for tree selection changes. Each selection change is forwarded as SelectedNodeChanged,
 * followed by a requery of command state. Adding, removing and selecting nodes go through the view
 * model by node Uri, while reading the current selection asks the view directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 左边树
    /// </summary>
    public class OfflineTree
    {
        /// <summary>
        /// 节点集合选择变化
        /// </summary>
        public event EventHandler SelectedNodeChanged;


        /// <summary>
        /// The view's DataContext is replaced here, so any context set earlier on the view is lost.
        /// </summary>
        public OfflineTree(OfflineView view)
        {
            _offlineView = view;
            _offlineViewModel=new OfflineViewModel();
            _offlineView.DataContext = _offlineViewModel;
            _offlineView.OfflineTree.SelectedItemChanged += OnSelectedItemChanged;

        }

        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> arg)
        {
            RaiseEvent();
            CommandManager.InvalidateRequerySuggested();//通知更新可执行状态

        }

        /// <summary>
        /// 添加树节点
        /// </summary>
        /// <param name="fileNode"></param>
        public void AddNode(TreeItemViewModel fileNode)
        {
            _offlineViewModel.AddTreeNode(fileNode);
        }
        /// <summary>
        /// 移除树节点
        /// </summary>
        /// <param name="nodeUri"></param>
        public void RemoveNode(Uri nodeUri)
        {
            _offlineViewModel.RemoveTreeNode(nodeUri);

        }
        /// <summary>
        /// 获取当前选中设备快捷方式
        /// </summary>
        /// <returns></returns>
        public Uri CurrentNode()
        {
            // Returns null when nothing is selected; otherwise returns the selected item's NodeId.
            TreeItemViewModel vModel=_offlineView.GetCurentSelectedNode(); 
            if (vModel == null)
            {
                return null;
            }

            return vModel.NodeId;
        }
        /// <summary>
        /// 设置当前选中树节点
        /// </summary>
        /// <param name="nodeUri"></param>
        public void SelectedNode(Uri nodeUri)
        {
            _offlineViewModel.SelectedNode(nodeUri);
        }
        /// <summary>
        /// 触发通知
        /// </summary>
        private void RaiseEvent()
        {
            if (SelectedNodeChanged != null)
            {
                // Subscribers receive a null EventArgs, not EventArgs.Empty.
                SelectedNodeChanged(this, null);
            }
        }

        private readonly OfflineViewModel _offlineViewModel;
        private readonly OfflineView _offlineView;
    }
}
