/*
 * Wraps an OnlineView together with an OnlineViewModel that the constructor creates and sets as
 * the view's DataContext. Add, remove and select calls go to the view model, while the current
 * node is read back from the view. Each selection change in the view's tree raises
 * SelectedNodeChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class OnlineTree
    {
        OnlineViewModel _onlineViewModel;

        OnlineView _onlineView;


        /// <summary>
        /// Backing delegate for the custom add and remove accessors. It is invoked with this as the
        /// sender and null event args.
        /// </summary>
        EventHandler tv;
        public event EventHandler SelectedNodeChanged
        {
            add { tv += value; }
            remove { tv -= value; }
        }


        public OnlineTree(OnlineView view)
        {
            _onlineView = view;

            _onlineViewModel = new OnlineViewModel();

            _onlineView.DataContext = _onlineViewModel;

            _onlineView.OnlineTree.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(OnSelectedItemChanged);
        }

        public void AddNode(TreeItemViewModel fileNode)
        {
            _onlineViewModel.AddTreeNode(fileNode);
        }

        public void RemoveNode(Uri nodeUri)
        {
            _onlineViewModel.RemoveTreeNode(nodeUri);
        }

        public Uri CurrentNode()
        {
            // Returns null when nothing is selected, otherwise the selected item's NodeId.
            TreeItemViewModel item = _onlineView.GetCurentSelectedNode();
            if (item == null)
            {
                return null;
            }
            return item.NodeId;
        }

        public void SelectedNode(Uri nodeUri)
        {
            _onlineViewModel.SelectedNode(nodeUri);
        }


        #region  private method

        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> arg)
        {
            // Subscribers are notified first, then commands are requeried, so CanExecute checks
            // see whatever they changed.
            RaiseEvent();

            //update the selected status of command
            CommandManager.InvalidateRequerySuggested();
        }




        private void RaiseEvent()
        {
            if (tv != null)
            {
                tv(this, null);
            }
        }
        #endregion
    }
}
