/*
 * Holds one row of a parameter grid: its cells, its sub rows, and the flags that decide whether
 * the row is shown, enabled and expanded. Visibility runs down the tree: sub rows are shown only
 * while their parent is expanded and their own CanVisible is true. A row that cannot be shown is
 * collapsed and hides all its descendants. Expanding or collapsing a row that has sub rows raises
 * RowExpand before the sub rows' visibility is updated. Contains and SetIsEdit work on the row's
 * RecordUri and cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARDERA.DRALAVIA.ControlLibrary
{
    using EasyConfig;

    /// <summary>
    /// 参数配置每一行的数据
    /// </summary>
    public class RowDataViewModel : BaseViewModel
    {
        private bool _isVisibility;

        private bool _isEnable;

        private bool _isExpand;

        private string _index;

        private double _rowHeight;

        private bool _isRowDetailsVisible;

        private RowDataViewModel _parentRow;

        private bool _canVisible;

        private bool _expandFlag;

        private bool _isSelected;

        public event EventHandler RowExpand;

        public RowDataViewModel(Uri uri, RowDataViewModel parent)
        {
            RecordUri = uri;
            _parentRow = parent;
            _isVisibility = true;
            _isExpand = false;
            _isEnable = true;
            // New rows start visible, enabled, collapsed and at level 0, with a row height of 24.
            _rowHeight = 24;
            _isRowDetailsVisible = false;
            _canVisible = true;
            _expandFlag = false;
            _isSelected = false;
            this.Level = 0;
            CellCollection = new List<DataGridBaseViewModel>();
            SubRowDataViewModels = new List<RowDataViewModel>();
        }

        /// <summary>
        /// 存储字段和值的对象
        /// </summary>
        public List<DataGridBaseViewModel> CellCollection { get; set; }

        /// <summary>
        /// 子行的集合
        /// </summary>
        public List<RowDataViewModel> SubRowDataViewModels { get; set; }

        #region 属性

        /// <summary>
        /// 是否可见
        /// </summary>
        public bool IsVisibility
        {
            get { return _isVisibility; }
            set
            {
                if (_isVisibility != value)
                {
                    _isVisibility = value;
                    Notify("IsVisibility");
                }
            }
        }

        /// <summary>
        /// 是否可用
        /// </summary>
        public bool IsEnable
        {
            get { return _isEnable; }
            set
            {
                // Unlike the other setters, this one always notifies and re-applies sub row
                // visibility, even for an unchanged value. It does not change the sub rows'
                // IsEnable; SetSubRowEnable does that.
                _isEnable = value;
                Notify("IsEnable");
                SetSubRowVisible();
            }
        }

        /// <summary>
        /// 是否扩展
        /// </summary>
        public bool IsExpand
        {
            get { return _isExpand; }
            set
            {
                if (_isExpand != value)
                {
                    // A row whose CanVisible is false stays collapsed: setting true keeps false,
                    // yet the notification, the event and the visibility pass still run.
                    _isExpand = !_canVisible ? false : value;
                    Notify("IsExpand");
                    // RowExpand is raised before SetSubRowVisible, so handlers run while the sub
                    // rows still have their old visibility.
                    RaiseExpandEvent();
                    SetSubRowVisible();
                }
            }
        }

        /// <summary>
        /// 序号
        /// </summary>
        public string Index
        {
            get { return _index; }
            set
            {
                if (_index != value)
                {
                    _index = value;
                    Notify("Index");
                }
            }
        }

        /// <summary>
        /// 层级
        /// </summary>
        public int Level { get; set; }

        public Uri RecordUri { get; private set; }

        public DelegateCommand DoubleClickCommand { get; set; }

        public DelegateCommand SingleClickCommand { get; set; }

        public string RowDetails { get; set; }

        /// <summary>
        /// 是否序号可见
        /// </summary>
        public bool IsRowDetailsVisible
        {
            get { return _isRowDetailsVisible; }
            set
            {
                if (_isRowDetailsVisible != value)
                {
                    _isRowDetailsVisible = value;
                    Notify("IsRowDetailsVisible");
                }
            }
        }

        /// <summary>
        /// 是否能够出现
        /// </summary>
        public bool CanVisible
        {
            get { return _canVisible; }
            set
            {
                if (_canVisible != value)
                {
                    _canVisible = value;
                    // SetRowVisible may collapse the row, which already hides the sub rows;
                    // SetSubRowVisible then applies the rule for the new CanVisible value.
                    SetRowVisible();
                    SetSubRowVisible();
                }
            }
        }

        public RowDataViewModel ParentRow { get; set; }

        #endregion

        public override void RefreshView()
        {
        }

        private void SetSubRowVisible()
        {
            if (CanVisible)
            {
                foreach (var row in SubRowDataViewModels)
                {
                    // Example: an expanded row shows a sub row whose CanVisible is true and hides
                    // one whose CanVisible is false. A hidden sub row is collapsed, and its
                    // IsExpand setter then hides its own sub rows.
                    row.IsVisibility = _isExpand && row.CanVisible;
                    if (!row.IsVisibility)
                    {
                        row.IsExpand = false;
                    }
                }
            }
            else
            {
                // When this row cannot be shown, every descendant is hidden recursively, and their
                // IsExpand values are left as they are.
                SetSubNodeVisibility(this, false);
            }
        }

        /// <summary>
        /// 设置子节点和孙节点可见性
        /// </summary>
        /// <param name="row">行</param>
        /// <param name="visibility">可见性</param>
        private void SetSubNodeVisibility(RowDataViewModel row, bool visibility)
        {
            foreach (var rowdata in row.SubRowDataViewModels)
            {
                rowdata.IsVisibility = visibility;
                SetSubNodeVisibility(rowdata, visibility);
            }
        }

        private void SetRowVisible()
        {
            if (_canVisible)
            {
                IsVisibility = true;
            }
            else
            {
                IsVisibility = false;
                // If the row was expanded, collapsing it runs SetSubRowVisible while CanVisible is
                // already false, which hides all descendants.
                IsExpand = false;
            }
        }

        /// <summary>
        /// 扩展事件
        /// </summary>
        private void RaiseExpandEvent()
        {
            // Needs a subscriber, a cleared _expandFlag and at least one sub row. The event passes
            // null arguments and fires for collapsing as well as expanding.
            if (RowExpand != null && !_expandFlag && SubRowDataViewModels.Count > 0)
            {
                RowExpand(this, null);

            }
        }

        public void SetSubRowEnable(bool isEnable)
        {
            foreach (var row in SubRowDataViewModels)
            {
                // A sub row is enabled only if both the argument and this row are enabled, e.g.
                // false when this row is disabled even if isEnable is true. Its visibility is
                // derived again from its CanVisible and this row's expansion.
                row.IsEnable = isEnable && _isEnable;
                row.IsVisibility = row.CanVisible && _isExpand;
            }
        }

        public void SetSubRowCanVisible(bool canVisible)
        {
            foreach (var row in SubRowDataViewModels)
            {
                // Setting CanVisible runs the sub row's own visibility logic first; the next line
                // then overrides IsVisibility with the argument and this row's expansion.
                row.CanVisible = canVisible;
                row.IsVisibility = canVisible && _isExpand;
            }
        }

        /// <summary>
        /// 所在行是否包含记录URI
        /// </summary>
        /// <param name="configUri">参数URI</param>
        /// <returns></returns>
        public bool Contains(Uri configUri)
        {
            if (configUri == RecordUri)
            {
                return true;
            }
            // True when the URI belongs to the row itself or to any of its cells.
            return CellCollection.Any(cell => cell.RecordUri == configUri);
        }

        public virtual void SetIsEdit(bool isEdit)
        {
            foreach (var cell in CellCollection)
            {
                // Virtual so rows such as StateRowViewModel can ignore it; sub rows are not
                // visited.
                cell.IsEdited = isEdit;
            }
        }
    }
}
