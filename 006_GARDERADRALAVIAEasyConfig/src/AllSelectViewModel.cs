/*
 * Backs a data grid whose rows each have a check box and whose header has a tri-state select-all
 * box. A row click runs SelectedSingleCmd, which works out the header state from the rows. A
 * header click runs SelectedAllCmd, which pushes the header state onto every selectable row and
 * then works out the header state again. Columns are built at runtime into the view passed to the
 * constructor, and each column is bound by index to a row's cell list. The selected count is
 * recomputed on every read.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// AllSelectGridViewModel 的视图模型类
    /// </summary>
    public class DataGridBaseViewModel : BaseViewModel
    {
        public DataGridBaseViewModel()
        {
            RowCollection = new ObservableCollection<RowBaseViewModel>();
           
        }

        /// <summary>
        /// AllSelectViewModel hides this with a same-named property, so code holding a base-typed
        /// reference reads this separate, empty collection rather than the derived rows.
        /// </summary>
        public ObservableCollection<RowBaseViewModel> RowCollection { set; get; }

        public override void RefreshView()
        {
            
        }
    }

    /// <summary>
    /// BaseViewModel 基类的视图模型类
    /// </summary>
    public class AllSelectViewModel : DataGridBaseViewModel
    {
        /// <summary>
        /// Null means the rows differ in selection; true or false means every row has that value.
        /// It starts as true.
        /// </summary>
        private bool? _isAllSelected;
        private bool _isAllSelectedEnable;
        private readonly AllSelectGridView _allSelectGridView;
        private readonly DelegateCommand _selectedAllCmd;
        private readonly DelegateCommand _selectedSingleCmd;

        /// <summary>
        /// 获取或设置 IsAllSelected
        /// </summary>
        /// <value>
        /// IsAllSelected
        /// </value>
        public bool? IsAllSelected
        {
            set
            {
                if (!Equals(_isAllSelected, value))
                {
                    _isAllSelected = value;
                    Notify("IsAllSelected");
                }
            }

            get { return _isAllSelected; }
        }

        public bool IsAllSelectedEnable
        {
            set
            {
                if (!Equals(_isAllSelectedEnable, value))
                {
                    _isAllSelectedEnable = value;
                    Notify("IsAllSelectedEnable");
                }
            }

            get { return _isAllSelectedEnable; }
        }

        /// <summary>
        /// SelectedRows
        /// </summary>
        public int SelectedRowCount
        {
            get { return CalcSelectedCount(); }
        }

        /// <summary>
        /// 获取设置 RowCollection
        /// </summary>
        /// <value>
        /// 行集合
        /// </value>
        public new ObservableCollection<AllSelectRowViewModel> RowCollection { private set; get; }

        /// <summary>
        /// 全局选择
        /// </summary>

        public ICommand SelectedAllCmd
        {
            get { return _selectedAllCmd; }
        }
        public ICommand SelectedSingleCmd
        {
            get { return _selectedSingleCmd; }
        }

        /// <summary>
        /// 全选
        /// </summary>
        /// <param name="o"></param>
        void SelectedAll(object o)
        {
            // Clicking the header while it is indeterminate resolves to false, which clears every
            // row.
            if (_isAllSelected == null)
            {
                this.IsAllSelected = false;
            }
            foreach (var row in RowCollection)
            {
                // Rows whose IsSelectEnable is false are always set to false. So selecting all
                // with one disabled row leaves a mixed set, and the recount below gives null
                // rather than true.
                if (_isAllSelected != null) row.IsSelect = _isAllSelected.Value && row.IsSelectEnable;
            }
            ResetAllSelectState();
        }

        void SelectedSingle(object o)
        {
            // Stays true when the collection is empty, so an empty grid shows the header as
            // checked.
            bool? value =new Nullable<bool>(true);

            bool first = true;
            for (int i = 0; i < RowCollection.Count; i++)
            {
                if (i == 0)
                {
                    value = RowCollection[i].IsSelect;
                }
                else
                {
                    // Example: for rows true, true, false, the third row differs from the first,
                    // so the header becomes null and the loop stops.
                    if (value != RowCollection[i].IsSelect)
                    {
                        IsAllSelected = null;
                        first = false;
                        break;
                    }
                }
            }

            if (first)
            {
                IsAllSelected = value;
            }

        }

        /// <summary>
        /// The chained parameterless constructor runs first and creates the commands and the row
        /// collection before the view is stored.
        /// </summary>
        public AllSelectViewModel(AllSelectGridView view)
            : this()
        {
            _allSelectGridView = view;          
        }

        public AllSelectViewModel()
        {
            _selectedSingleCmd = new DelegateCommand(SelectedSingle);
            _selectedAllCmd = new DelegateCommand(SelectedAll);
            RowCollection = new ObservableCollection<AllSelectRowViewModel>();
            _isAllSelected = true;
            _isAllSelectedEnable = true;
        }

        public void CreateColumn(System.Collections.Generic.List<DatagridHeader> heads)
        {
            for (int i = 0; i < heads.Count; i++)
            {
                TemplateBoundColumn col = new TemplateBoundColumn();
                // The last column takes the remaining width as 1 star; the other columns use the
                // width given in their header.
                if (i == heads.Count - 1)
                {
                    System.Windows.Controls.DataGridLength width = new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star);
                    col.Width = width;
                }
                else
                {
                    col.Width = heads[i].ColumnWidth;
                }
                col.MinWidth = 50;
                col.Header = heads[i].HeaderDesc;
                col.IsReadOnly = true;
                // Each column binds to the cell at its own index in the row's CellCollection, so
                // the header order must match the cell order.
                col.Binding = new System.Windows.Data.Binding(string.Format("CellCollection[{0}]", i));               
                col.ElementTemplateName = "SelectGridColumn";
                _allSelectGridView.ConfigGrid.Columns.Add(col);
            }
        }

        /// <summary>
        /// 重置全局选择框状态
        /// </summary>
        public void ResetAllSelectState()
        {
            SelectedSingle(null);
        }

        /// <summary>
        /// 重置单个选择框状态
        /// </summary>
        public void ResetSingleSelecteState()
        {
            SelectedAll(null);
        }

        /// <summary>
        /// 计数选择的个数
        /// </summary>
        /// <returns></returns>
        private int CalcSelectedCount()
        {
            // Relies on IsAllSelected matching the rows: true counts every row and false counts
            // none without scanning, and only null walks the rows.
            if (this.IsAllSelected == true)
            {
                return this.RowCollection.Count;
            }
            else if (this.IsAllSelected == false)
            {
                return 0;
            }

            int count = 0;
            foreach (var row in this.RowCollection)
            {
                if (row.IsSelect)
                    count++;
            }
            return count;

        }
    }

}
