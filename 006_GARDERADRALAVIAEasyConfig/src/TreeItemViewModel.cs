/*
 * Models the nodes of a WPF tree view. Each TreeItemViewModel holds a Uri id, raw text, level,
 * parent link and an observable list of children, and raises change notifications through
 * BaseViewModel.Notify so bindings update. The displayed text is built on demand from the raw
 * text, an edit mark and optional type info. The device and config subclasses override that format
 * and build their own right-click menus from MenuService paths. Children can be appended, or
 * inserted in order by host kind and then text, and a renamed node moves itself to keep that
 * order. NodePath is derived by walking ParentNode, which the add methods set, while Level is
 * stored separately and only changes through the constructors and AdjustLevel.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GARDERA.ZENRIREX.Framework.Presentation;
using System.IO;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public abstract void RefreshView();

        protected void Notify(string propertyName)
        {
            // Copying the delegate to a local first means a subscriber removed between the null
            // check and the call cannot cause a null reference.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public class TreeItemViewModel : BaseViewModel
    {
        #region 公开的属性
        
        /// <summary>
        /// Shared sentinel node built with a null TreeNode, so its NodeId, text and
        /// DoubleClickCommand stay null. Callers can compare against it instead of passing null
        /// around.
        /// </summary>
        public static readonly TreeItemViewModel Null = new NullTreeItemViewModel();

        private class NullTreeItemViewModel : TreeItemViewModel
        {
            public NullTreeItemViewModel()
                : base(null, 0)
            {
                
            }

            /// <summary>
            /// Does nothing, so refreshing the sentinel never touches its empty state.
            /// </summary>
            public override void RefreshView()
            {
            }
        }

        public string NodeText
        {
            // Computed on each read, so the edit mark and type info appear without being stored in
            // the text.
            get { return QueryNodeText(); }
            set
            {
                // Writes the raw text directly. Unlike the OriginText setter, this raises no
                // NodeTextChanged event, so subscribers cannot cancel it and the node is not
                // repositioned.
                CommitNodeTextChange(value);
                Notify("NodeText");
            }
        }

        /// <summary>
        /// 获取或设置该节点对用的原始文本，即不带 IsEditor 指定标记的文本。
        /// </summary>
        public string OriginText 
        {
            get { return _originText; }
            set
            {
                if ( _originText != value )
                {
                    NodeTextChangedEventArgs args = new NodeTextChangedEventArgs(value);
                
                    // Subscribers can set Cancel to reject the rename, or set AdjustPosition to
                    // ask for the node to be moved to its sorted slot.
                    EventNotifier.NotifyEvent(this, NodeTextChanged, args);
                    if ( args.Cancel == false )
                    {
                        _originText = value;
                        if ( args.AdjustPosition )
                        {
                            AdjustPositionAfterTextChanged();
                        }                        
                    }
                
                    // Both notifications fire even when the change was cancelled. A bound editor
                    // then re-reads the unchanged text and shows the old value again.
                    Notify("OriginText");
                    Notify("NodeText");
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if ( _isSelected != value )
                {
                    _isSelected = value;
                    Notify("IsSelected");
                }
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if ( _isExpanded != value )
                {
                    _isExpanded = value;
                    Notify("IsExpanded");
                    
                    // Only the change to expanded triggers the hook. Collapsing just notifies.
                    if ( _isExpanded )
                    {
                        OnTreeNodeExpanded();
                    }
                }
            }
        }

        // 一个节点失却焦点好时，界面的重绘可以导致编辑状态被关闭。
        public bool IsEditor
        {
            get { return _isEditor; }
            set
            {                
                if( _isEditor != value )
                {
                    _isEditor = value;
                    // The mark is part of the displayed text, so NodeText, not IsEditor, is what
                    // the view has to re-read.
                    EditorStateChanged();
                    Notify("NodeText");
                }
            }
        }
        
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if( _isEnabled != value )
                {
                    _isEnabled = value;
                    Notify("IsEnabled");
                }
            }
        }  

        public int Level
        {
            get; private set;
        }
        
        public string Icon
        {
            get { return _icon; }
            set
            {
                if( _icon != value )
                {
                    _icon = value;
                    Notify("Icon");
                }
            }            
        }

        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                if( _isEditing != value )
                {
                    _isEditing = value;
                    Notify("IsEditing");
                }
            }
        }

        public bool IsCut
        {
            get
            {
                return _isCut;
            }
            set
            {
                if (_isCut != value)
                {
                    _isCut = value;
                    Notify("IsCut");
                }
            }
        }

        /// <summary>
        /// Only Project and ConfigFile host kinds can be edited. A ConfigFile node must also equal
        /// the Uri built from its own Host and must not be at level 0.
        /// </summary>
        public bool CanEdit
        {
            get
            {
                // 装置节点或文件节点才可以修改
                if (NodeId.HostKind != Uri.UriHostKind.Project && NodeId.HostKind != Uri.UriHostKind.ConfigFile)
                {
                    return false;
                }
                if (NodeId.HostKind == Uri.UriHostKind.ConfigFile)
                {
                    if (NodeId != new Uri(this.NodeId.Host) || Level == 0)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public TreeItemViewModel Current
        {
            get { return this; }
        }

        public TreeItemViewModel ParentNode { get; set; }

        public Uri NodeId { get; private set; }

        public string NodePath
        {
            get
            {
                StringBuilder path = new StringBuilder(OriginText);
                // Walks up to the root and prepends each ancestor's OriginText and a separator.
                // For example, root "A", child "B" and node "C" give "A\C" becoming "A\B\C" on
                // Windows. Edit marks and type info never appear in the path.
                for (TreeItemViewModel item = ParentNode; item != null; item = item.ParentNode)
                {
                    path.Insert(0, Path.DirectorySeparatorChar);
                    path.Insert(0, item.OriginText);
                }
                return path.ToString();
            }
        }
       
        // 存放该节点的文本改变事件订阅者
        public event EventHandler<NodeTextChangedEventArgs> NodeTextChanged;
        
        // 存放子列表
        public ObservableCollection<TreeItemViewModel> Children { get; private set; }

        public ContextMenu ShortCutMenu { get; set; }

        public string DeviceTypeInfo
        {
            set
            {
                _deviceTypeInfo = value;
            }
            get
            {
                return _deviceTypeInfo;
            }
        }
        #endregion

        public TreeItemViewModel(TreeNode node, int level, string type="")
        {
            // With a null node, as for the sentinel, the id, text, type info and double-click
            // command stay null. Children is still created so traversals can run.
            if (node != null)
            {
                NodeId = node.NodeId;
                _originText = node.NodeText;
                _deviceTypeInfo = type;
                DoubleClickCommand = new DoubleClickItemCommand();
            }
            Children = new ObservableCollection<TreeItemViewModel>();

            Level = level;
        }

        public TreeItemViewModel(Uri uri, string text, int level, string type = "")
        {
            NodeId = uri;
            _originText = text;
            _deviceTypeInfo = type;
            DoubleClickCommand = new DoubleClickItemCommand();
            Children = new ObservableCollection<TreeItemViewModel>();

            Level = level;
        }

        #region 公开的方法
        /// <summary>
        /// 向当前节点的子节点列表里面添加一个子节点。
        /// </summary>
        /// <param name="item"></param>
        public void AddSubNode(TreeItemViewModel item)
        {
            // Sets the parent link but does not sort and does not change Level.
            item.ParentNode = this;
            this.Children.Add(item);
        }

        /// <summary>
        /// 向当前节点的子节点列表里面添加一个子节点。按照装置，文件夹，文件单元排序，
        /// 同等的类型按照 OriginalText 排序
        /// </summary>
        /// <param name="item"></param>
        public void AddSubNodeInOrder(TreeItemViewModel item)
        {
            item.ParentNode = this;
            bool isInsertedInOrder = false;
            for (int i = 0; i < this.Children.Count; i++)
            {
                // Sorts first by the numeric order of the HostKind enum, then by culture-sensitive
                // comparison of the displayed text. The new item goes before the first child that
                // sorts after it. For example, inserting "b" among children "a" and "c" of the
                // same kind puts it at index 1. A child with an equal key keeps its place ahead of
                // the new item, and an empty list simply gets the item appended. Both the item and
                // every child need a non-null NodeId.
                Uri.UriHostKind newType = item.NodeId.HostKind;
                Uri.UriHostKind oldType = this.Children[i].NodeId.HostKind;
                if (newType < oldType || (newType == oldType && String.Compare(item.NodeText, this.Children[i].NodeText) < 0))
                {
                    this.Children.Insert(i, item);
                    isInsertedInOrder = true;
                    break;
                }
            }
            if (!isInsertedInOrder)
            {
                this.Children.Add(item);
            }
        }
        
        public void AdjustPositionAfterTextChanged()
        {
            if( ParentNode == null )
            {
                return;
            }
            
            int originalIndex = ParentNode.Children.IndexOf(this);
            if( originalIndex == -1 )
            {
                return;
            }

            bool isPositionWrong = false;
            // Compares the displayed text only with its immediate neighbours, using the current UI
            // culture. A node that is still in order relative to both stays put.
            if( originalIndex > 0 &&
                String.Compare(NodeText, ParentNode.Children[originalIndex-1].NodeText, false, CultureInfo.CurrentUICulture) < 0 )
            {
                isPositionWrong = true;
            }
            
            if( originalIndex < ParentNode.Children.Count-1 &&
                String.Compare(NodeText, ParentNode.Children[originalIndex+1].NodeText, false, CultureInfo.CurrentUICulture) > 0 )
            {
                isPositionWrong = true;
            }
            
            if( isPositionWrong )
            {
                // Removing and re-adding moves the node to its sorted slot. Toggling IsSelected
                // off and on makes bound views see a selection change for the node at its new
                // position.
                ParentNode.Children.Remove(this);
                this.IsSelected = false;
                ParentNode.AddSubNodeInOrder(this);
                this.IsSelected = true;
            }
        }
        
        /// <summary>
        /// Recursive: each child gets its parent's level plus one. For example, AdjustLevel(2) on a
        /// node gives its children level 3 and its grandchildren level 4.
        /// </summary>
        public void AdjustLevel(int toLevel)
        {
            this.Level = toLevel;
            for (int i = 0; i < Children.Count; i++)
            {
                Children[i].AdjustLevel(this.Level + 1);
            }
        }

        /// <summary>
        /// Re-announces NodeText down the whole subtree so every displayed label is rebuilt.
        /// </summary>
        public override void RefreshView()
        {
            this.Notify("NodeText");
            foreach( var item in this.Children )
            {
                item.RefreshView();
            }
        }
         
        public void Save()
        {
            // Clears the edit mark on this node and its direct children only. Deeper descendants
            // keep theirs.
            IsEditor = false;
            foreach( var item in this.Children )
            {
                item.IsEditor = false;
            }
        }
            
        public void ResetSelectedAndExpandedState()
        {
            this.IsSelected = false;
            // Clearing IsExpanded does not call OnTreeNodeExpanded, so the recursive reset
            // triggers no refresh.
            this.IsExpanded = false;
            for( int i = 0; i < Children.Count; i++ )
            {
                Children[i].ResetSelectedAndExpandedState();
            }
        }

        /// <summary>
        /// 构建右键上下文菜单。
        /// </summary>
        public void BuildContextMenu(string addInTreePath)
        {
            // Builds a new menu on each call, replacing any earlier one.
            this.ShortCutMenu = new ContextMenu();

            System.Collections.IList items;
            // The hard cast throws if the workbench is not an EasyConfigWorkbench. This node is
            // passed as the owner of the created items.
            items = MenuService.CreateMenuItems((EasyConfigWorkbench)WorkbenchSingleton.Workbench, this, addInTreePath, null, true);

            //  所有的菜单项都用同一份 Style.
            foreach (object item in items)
            {
                MenuItem menuItem = item as MenuItem;
                // Entries that are not MenuItem instances are left with their own style.
                if (menuItem != null)
                {
                    menuItem.Style = WorkbenchSingleton.MainWindow.Resources["MenuItemStyle"] as Style;
                }
            }

            this.ShortCutMenu.ItemsSource = items;
        }
        
        /// <summary>
        /// 通过Node Id在树里面发现节点，如果树里面存在该节点，则返回该节点。
        /// </summary>
        /// <param name="nodeId">子节点的Node ID</param>
        /// <returns>树里面存在该节点，则该节点的对象；如果不存在，则为null</returns>
        public TreeItemViewModel Find(Uri nodeId)
        {
            // Depth-first pre-order search that returns the first match, with the node itself
            // checked before its children.
            if (this.NodeId == nodeId)
            {
                return this;
            }
            else
            {
                for (int i = 0; i < this.Children.Count; i++)
                {
                    TreeItemViewModel item = this.Children[i].Find(nodeId);
                    if (item != null)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        public TreeItemViewModel Find(string path)
        {
            // NodePath is rebuilt for every node visited, so each comparison walks back up to the
            // root.
            if (path == this.NodePath)
            {
                return this;
            }
            else
            {
                for (int i = 0; i < this.Children.Count; i++)
                {
                    TreeItemViewModel item = this.Children[i].Find(path);
                    if (item != null)
                    {
                        return item;
                    }
                }
            }
            return null;
        }
        #endregion

        #region 保护方法
        protected virtual string QueryNodeText()
        {
            // Produces the raw text, then the edit mark, then the type in brackets with no space.
            // For example, "Cfg" in edit mode with type "X" gives "Cfg*(X)". A null edit mark is
            // formatted as nothing.
            if (_deviceTypeInfo != "")
            {
                return String.Format("{0}{1}({2})", _originText, _editorMark, _deviceTypeInfo);
            }
            else
            {
                return String.Format("{0}{1}", _originText, _editorMark);
            }            
        }
        
        protected virtual void CommitNodeTextChange(string text)
        {
            _originText = text;
        }

        #region 处理双击菜单项之后的事件，接收回调事件。

        /// <summary>
        /// 是否禁用节点
        /// </summary>
        private bool _isEnabled = true;
        public event EventHandler NodeDoubleClick;  
        /// <summary>
        /// 双击命令
        /// </summary>
        public ICommand DoubleClickCommand { get; private set; }

        private void DoubleClick_Execute(object parameter)
        {
            // Leaf nodes do not change expansion, but NodeDoubleClick is still raised for them.
            this.ToggleExpandState();
            if (NodeDoubleClick != null)
            {
                NodeDoubleClick(this, EventArgs.Empty);
            }
        }

        #endregion
        
        private void ToggleExpandState()
        {
            // Expansion is toggled only for nodes that have children, so leaves never report as
            // expanded through a double-click.
            if( Children.Count > 0 )
            {
                IsExpanded = !IsExpanded;
            }
        }
             
        protected virtual void OnTreeNodeExpanded()
        {
            // By default, expanding re-announces the text of the whole subtree.
            RefreshView();
        }
        
        #endregion
  
        # region TreeItemViewModel私有的方法
        
        /// <summary>
        /// 为每一个装置节点创建所有功能组
        /// </summary>
        public virtual void CreateContextMenu(IDeviceFunctionGroup group)
        {
        }

        private void EditorStateChanged()
        {
            if (_isEditor)
            {
                // The mark is placed right after the raw text by QueryNodeText and is cleared when
                // editing ends.
                _editorMark = "*";
            }
            else
            {
                _editorMark = "";
            }
        }

        #endregion

        #region TreeItemViewModel私有的字段

        // 标志这个节点是否被选中
        private bool _isSelected;

        // 标志这个节点是否是展开的 
        private bool _isExpanded;

        // 标志这个节点是否是编辑的
        private bool _isEditor;
        
        /// <summary>
        /// Null until IsEditor changes for the first time, and formatted as empty until then.
        /// </summary>
        protected string _editorMark;

        protected string _deviceTypeInfo;
        private string _originText;

        #endregion

        private string _icon;

        private bool _isEditing;

        private bool _isCut;
    }

    public class DeviceItemViewModel : TreeItemViewModel
    {
        public DeviceItemViewModel(TreeNode node, int level, string type = "")
            : base(node, level, type)
        {
        }
        /// <summary>
        /// Device nodes show the raw text only, without the edit mark or type info.
        /// </summary>
        protected override string QueryNodeText()
        {
            return this.OriginText;
        }

        public override void CreateContextMenu(IDeviceFunctionGroup group)
        {
            this.ShortCutMenu = new ContextMenu();
            System.Collections.IList items;

            // Device nodes always use the fixed "/WorkSpace/DeviceTreeNode" menu path.
            items = MenuService.CreateMenuItems((EasyConfigWorkbench)WorkbenchSingleton.Workbench, this, "/WorkSpace/DeviceTreeNode", null, true);

            //  所有的菜单项都用同一份 Style.
            foreach (object item in items)
            {
                MenuItem menuItem = item as MenuItem;
                if (menuItem != null)
                {
                    menuItem.Style = WorkbenchSingleton.MainWindow.Resources["MenuItemStyle"] as Style;
                }
            }

            this.ShortCutMenu.ItemsSource = items;
        }
    }

    public class ConfigItemViewModel : TreeItemViewModel
    {
        public ConfigItemViewModel(TreeNode node, int level, string type = "")
            : base(node, level, type)
        {
        }

        public ConfigItemViewModel(Uri uri, string text, int level, string type = "")
            : base(uri, text, level, type)
        {

        }


        protected override string QueryNodeText()
        {
            // If the type info is blank, the raw text is shown alone, and the edit mark is dropped
            // as well. Otherwise there is a space before the brackets. For example, "Cfg" in edit
            // mode with type "X" gives "Cfg* (X)".
            if (String.IsNullOrWhiteSpace(_deviceTypeInfo))
            {
                return OriginText;
            }
            return String.Format("{0}{1} ({2})", OriginText, _editorMark, _deviceTypeInfo);
        }

        public override void CreateContextMenu(IDeviceFunctionGroup group)
        {
            this.ShortCutMenu = new ContextMenu();

            System.Collections.IList items;
            // A level-0 config node gets the tree-root menu path, and deeper config nodes get the
            // file-node path.
            items = MenuService.CreateMenuItems((EasyConfigWorkbench)WorkbenchSingleton.Workbench, this, this.Level == 0 ? "/WorkSpace/ConfigTreeNode" : "/WorkSpace/ConfigFileNode", null, true);

            //  所有的菜单项都用同一份 Style.
            foreach (object item in items)
            {
                MenuItem menuItem = item as MenuItem;
                if (menuItem != null)
                {
                    menuItem.Style = WorkbenchSingleton.MainWindow.Resources["MenuItemStyle"] as Style;
                }
            }

            this.ShortCutMenu.ItemsSource = items;
        }
    }
}
