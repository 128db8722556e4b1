/*
 * Defines the shared view model behind a configuration grid. It holds the rows bound to the grid
 * (DataCollection), a lookup of rows by record Uri, and the Uri of the tab it belongs to. Filling
 * is split into a header step and a content step, each forwarding to a virtual hook, so subclasses
 * decide how columns are built and how ParameterConfig data becomes rows. SortCmd takes a column
 * header and raises ColumnSorted for sortable columns instead of sorting here. Save and
 * CheckErrors walk the row dictionary, while ResetIndex renumbers the bound collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GARDERA.DRALAVIA.ControlLibrary.Properties;
using GARDERA.DRALAVIA.EasyConfig;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.ControlLibrary
{
    /// <summary>
    /// Carries the clicked column header to ColumnSorted subscribers.
    /// </summary>
    public class ColumnSortArg : EventArgs
    {
        public ColumnSortArg(DataGridColumnHeader header)
        {
            Header = header;
        }

        public DataGridColumnHeader Header { get; private set; }
    }

    /// <summary>
    /// Event data pairing a parent row, the row just analysed and an arbitrary data object.
    /// </summary>
    public class AnalysisRowCompleteArg : EventArgs
    {
        public AnalysisRowCompleteArg(RowDataViewModel parent, RowDataViewModel current, object data)
        {
            ParentRow = parent;
            CurrentRow = current;
            Data = data;
        }

        public RowDataViewModel ParentRow { get; private set; }
        public RowDataViewModel CurrentRow { get; private set; }

        public object Data { get; private set; }
    }

    public class BaseGridViewModel
    {
        protected BaseGridView BaseGridView;
        /// <summary>
        /// Rows keyed by record Uri. Save and CheckErrors iterate this map rather than
        /// DataCollection, so only rows entered here are saved or checked.
        /// </summary>
        protected Dictionary<Uri, RowDataViewModel> RowDictionary;

        public BaseGridViewModel(BaseGridView view, Uri uri)
        {

            this.TabUri = uri;
            this.BaseGridView = view;
            this.DataCollection = new ObservableCollection<RowDataViewModel>();
            this.RowDictionary = new Dictionary<Uri, RowDataViewModel>();
            this.SortCmd = new DelegateCommand(Sort);
        }

        public ObservableCollection<RowDataViewModel> DataCollection { get; set; }

        public DelegateCommand SortCmd { get; private set; }

        public event EventHandler<ColumnSortArg> ColumnSorted;

        public Uri TabUri { get; private set; }

        /// <summary>
        ///     列头排序
        /// </summary>
        /// <param name="o"></param>
        private void Sort(object o)
        {
            // Only a DataGridColumnHeader parameter with CanUserSort set raises ColumnSorted. Any
            // other parameter, or a fixed column, is ignored.
            var header = o as DataGridColumnHeader;

            if (header != null)
            {
                if (header.CanUserSort)
                {
                    RaiseEvent(ColumnSorted, new ColumnSortArg(header));
                }
            }
        }

        /// <summary>
        /// Because the handler is passed in as a parameter, the null check and the invoke use the
        /// same delegate reference.
        /// </summary>
        private void RaiseEvent(EventHandler<ColumnSortArg> handler, ColumnSortArg arg)
        {
            if (handler != null)
            {
                handler.Invoke(this, arg);
            }
        }

        /// <summary>
        ///     填充datagrid头部
        /// </summary>
        /// <param name="headList"></param>
        /// <param name="sortList"></param>
        public void FillDataGridHeader(List<DatagridHeader> headList, List<string> sortList = null)
        {
            this.CreateColumn(headList, sortList);
        }

        /// <summary>
        ///     填充datagrid内容
        /// </summary>
        /// <param name="contentList"></param>
        public void FillDataGridContent(List<ParameterConfig> contentList)
        {
            //处理树数据
            this.TransformData(contentList);
        }

        /// <summary>
        /// Clears the edit flag on every row in RowDictionary. Rows that are only in DataCollection
        /// are left alone.
        /// </summary>
        public void Save()
        {
            foreach (var row in RowDictionary)
            {
                row.Value.SetIsEdit(false);
            }
        }

        /// <summary>
        /// Returns the record Uri of each row that is visible (CanVisible) and has at least one
        /// cell with IsError. Hidden rows are never reported, and a grid with no errors gives an
        /// empty list.
        /// </summary>
        public IList<Uri> CheckErrors()
        {
            IList<Uri> erroUris = new List<Uri>();

            foreach (RowDataViewModel row in RowDictionary.Values)
            {
                if (row.CanVisible)
                {
                    if (row.CellCollection.Any(cell => cell.IsError))
                    {
                        erroUris.Add(row.RecordUri);
                    }
                }
            }

            return erroUris;
        }

        /// <summary>
        ///     创建表头
        /// </summary>
        /// <param name="headList">头部名称集合</param>
        /// <param name="sortList">passageway集合</param>
        protected virtual void CreateColumn(List<DatagridHeader> headList, List<string> sortList = null)
        {
        }

        /// <summary>
        ///     解析源数据转换为行数据
        /// </summary>
        /// <param name="contentList"></param>
        protected virtual void TransformData(List<ParameterConfig> contentList)
        {
        }

        /// <summary>
        ///     解析行数据
        /// </summary>
        /// <param name="contentList"></param>
        /// <param name="parentRow"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        protected virtual void AnalysisRowConfig(IList<ParameterConfig> contentList, RowDataViewModel parentRow, int level = 0)
        {
        }

        public virtual void ParameterConfigChanged(object sender, ConfigPropertyChangedEventArgs arg)
        {
        }

        protected virtual DataTemplate SetColumnTemple(int column)
        {
            return null;
        }

        protected virtual DataTemplateSelector SetColumnEditTemplateSelector(int column)
        {
            return null;
        }

        protected virtual DataTemplateSelector SetColumnTemplateSelector(int column)
        {
            return null;
        }

        //设置行可见行
        protected void SetRowState(RowDataViewModel row, ParameterConfig config)
        {
            // A null row or config leaves the row unchanged, as does any state other than the
            // three handled.
            if (row != null && config != null)
            {
                switch (config.State)
                {
                    // Hidden and Disable both hide the row; only Enable brings it
                    // back.
                    case ConfigableState.Hidden:

                        if (row.CanVisible)
                        {
                            row.CanVisible = false;
                        }

                        break;
                    case ConfigableState.Disable:
                        if (row.CanVisible)
                        {
                            row.CanVisible = false;
                        }
                        break;
                    case ConfigableState.Enable:
                        if (!row.CanVisible)
                        {
                            // Enable also restores IsVisibility, which ResetIndex uses to decide
                            // which rows get a number.
                            row.IsVisibility = true;
                            row.CanVisible = true;
                        }
                        break;
                }
            }
        }

        protected void ResetIndex()
        {
            // Numbers visible rows from 1 in DataCollection order. Rows with an empty Index keep
            // it and take no number, and hidden rows keep their old value. Example: A visible "5",
            // B hidden, C visible "", D visible "9" become A "1", B unchanged, C "", D "2".
            int index = 1;

            foreach (RowDataViewModel m in DataCollection)
            {
                if (m.IsVisibility && m.Index != string.Empty)
                {
                    m.Index = index.ToString();
                    index++;
                }
            }
        }
    }
}
