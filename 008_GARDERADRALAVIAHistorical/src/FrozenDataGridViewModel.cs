/*
 * Shows historic record rows in a data grid whose first column is the record time and whose other
 * columns are looked up by header text. CreateColumn builds the columns once from the header list,
 * stores the header texts in _headList and adds a zero-height empty row so the grid has a row
 * before data arrives. FillDataGridContent later passes the records to TransformData through
 * ThreadTransform.BeginInvoke with the main window. TransformData restores the saved row heights,
 * rebuilds every row, and falls back to the hidden empty row when nothing was built. CreateColumn
 * must run before content is filled, because the cell count of each row comes from _headList.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using GARDERA.DRALAVIA.ControlLibrary;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.EasyConfig.Properties;
using GARDERA.ZENRIREX.Framework;
using GARDERA.ZENRIREX.Framework.Presentation;
using ThreadTransform = GARDERA.DRALAVIA.EasyConfig.ThreadTransform;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.Historical
{
    /// <summary>
    /// 冻结数据数据网格
    /// </summary>
    public class FrozenDataGridViewModel : BaseGridViewModel
    {
        /// <summary>
        /// Header texts in column order, filled by CreateColumn; index 0 is the time column and
        /// indexes 1 and up are keys into each record's Properties. It is only ever appended to, so
        /// a second CreateColumn call would add the headers again.
        /// </summary>
        private List<string> _headList;

        /// <summary>
        /// 默认最小行高
        /// </summary>
        private double _defaultMinRowHeight;

        /// <summary>
        /// 默认行高
        /// </summary>
        private double _defaultRowHeight;

        /// <summary>
        /// Initializes a new instance of the FrozenDataGridViewModel.
        /// </summary>
        /// <param name="view">数据网格视图</param>
        /// <param name="uri">配置信息资源地址</param>
        public FrozenDataGridViewModel(BaseGridView view, Uri uri) : base(view, uri)
        {
            // Merges the SelectorResources.xaml dictionary from this assembly into the view's own
            // resources, making its entries available to the grid.
            this.BaseGridView = view;
            this._headList = new List<string>();
            ResourceDictionary resource = new ResourceDictionary { Source = new System.Uri("GARDERA.DRALAVIA.Historical;component/Src/UI/UIHelper/Recources/SelectorResources.xaml", UriKind.RelativeOrAbsolute) };
            this.BaseGridView.Resources.MergedDictionaries.Add(resource);
        }

        /// <summary> 
        /// 添加行配置结果集合
        /// </summary> 
        /// <param name="contentList">行配置结果集合</param>
        public void FillDataGridContent(List<RecordData> contentList)
        {
            // Rows are not built here; the rebuild is passed as a delegate to
            // ThreadTransform.BeginInvoke with the main window, and contentList is read when that
            // delegate runs, so the caller should not change the list afterwards.
            ThreadTransform.BeginInvoke(
                WorkbenchSingleton.MainWindow,
                () =>
                {
                    this.TransformData(contentList);
                },
                true);
        }

        /// <summary>
        /// 设置默认排序规则
        /// </summary>
        /// <param name="direction">排序方向</param>
        public void SetDefaultOrder(ListSortDirection? direction)
        {
            var columns = this.BaseGridView.DataGrid.Columns; 
            // With zero or one column nothing is set. A null direction clears the sort mark on the
            // first column.
            if (columns.Count > 1)
            {
                columns[0].SortDirection = direction;
            }
        }

        /// <summary>
        /// 通过表头集合创建列
        /// </summary>
        /// <param name="headlist">表头集合</param>
        protected override void CreateColumn(List<DatagridHeader> headlist, List<string> sortList)
        {
            // Template row with one empty cell per column. After the loop it becomes the grid's
            // only row, at zero height.
            RowDataViewModel rowConfigView = new RowDataViewModel(new Uri(string.Empty), null);
            for (int colIndex = 0; colIndex < headlist.Count; colIndex++)
            {
                this._headList.Add(headlist[colIndex].HeaderDesc);
                TemplateBoundColumn column = new TemplateBoundColumn();
                // The last column takes the remaining width (star 1) and the others are fixed at
                // 200, with every column at least 150 wide. For three headers this gives 200, 200,
                // then the rest.
                if (colIndex == headlist.Count - 1)
                {
                    System.Windows.Controls.DataGridLength lenth = new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star);
                    column.Width = lenth;
                } 
                else
                {
                    column.Width = 200;
                }

                column.MinWidth = 150;
                column.Header = headlist[colIndex].HeaderDesc;
                column.IsReadOnly = true;
                // Each column binds to the cell at its own index in the row's CellCollection, so
                // the cell order in every row must match the header order.
                column.Binding = new System.Windows.Data.Binding(string.Format("CellCollection[{0}]", colIndex));
                column.ElementTemplateName = "ColumnTextBlockTemple";
                // Sorting is off unless the header text is in sortList. Sorting then compares the
                // cell's ContentStr text, not a typed value.
                column.CanUserSort = false;
                if (sortList != null && sortList.Contains(headlist[colIndex].HeaderDesc))
                {
                    column.CanUserSort = true;
                    column.SortMemberPath = string.Format("CellCollection[{0}].ContentStr", colIndex);
                }

                // The first column is always sortable and starts marked descending, whatever
                // sortList holds. The time is compared as formatted text.
                if (colIndex == 0)
                {
                    column.CanUserSort = true;
                    column.SortMemberPath = string.Format("CellCollection[{0}].ContentStr", colIndex);
                    column.SortDirection = ListSortDirection.Descending;
                }

                this.BaseGridView.DataGrid.Columns.Add(column);
                rowConfigView.CellCollection.Add(new TextBlockViewModel(new Uri(string.Empty), rowConfigView, colIndex));
            }

            // Saves the grid's row heights before zeroing them, so TransformData can put them back
            // once real rows arrive. The zero heights hide the template row.
            this._defaultMinRowHeight = this.BaseGridView.DataGrid.MinRowHeight;
            this._defaultRowHeight = this.BaseGridView.DataGrid.RowHeight;
            this.BaseGridView.DataGrid.MinRowHeight = 0;
            this.BaseGridView.DataGrid.RowHeight = 0;
            this.DataCollection.Add(rowConfigView);
        }

        /// <summary>
        /// Rows are rebuilt from scratch on each call and the heights are restored before building.
        /// If no row was built (an empty list, all-null entries, or every row failing), the
        /// template row returns at zero height.
        /// </summary>
        private void TransformData(List<RecordData> contentList)
        {
            // 解析数据
            this.DataCollection.Clear();
            this.BaseGridView.DataGrid.MinRowHeight = this._defaultMinRowHeight;
            this.BaseGridView.DataGrid.RowHeight = this._defaultRowHeight;
            this.AnsysRowConfig(contentList);
            if (this.DataCollection.Count == 0)
            {
                RowDataViewModel rowConfigView = new RowDataViewModel(new Uri(string.Empty), null);
                for (int colIndex = 0; colIndex < this._headList.Count; colIndex++)
                {
                    rowConfigView.CellCollection.Add(new TextBlockViewModel(new Uri(string.Empty), rowConfigView, colIndex));
                }

                this.BaseGridView.DataGrid.MinRowHeight = 0;
                this.BaseGridView.DataGrid.RowHeight = 0;
                this.DataCollection.Add(rowConfigView);
            }
        }


        /// <summary>
        /// 解析并构建行集合为BaseRowViewModel图形界面
        /// </summary>
        /// <param name="contentList">行数据集合</param>
        private void AnsysRowConfig(IList<RecordData> contentList)
        {
            // Index is the position in contentList plus one, counted before nulls are skipped, so
            // a null in the second slot gives rows numbered 1 and 3.
            for (int i = 0; i < contentList.Count; i++)
            {
                if (contentList[i] != null)
                {
                    try
                    {
                        RowDataViewModel viewModel = new RowDataViewModel(null, null)
                        {
                            Index = (i + 1).ToString()
                        };
                        // Cell 0 is always the record time formatted with
                        // Resources.Format_DateTime; the first header's text is never used for a
                        // lookup.
                        TextBlockViewModel timeCell = new TextBlockViewModel(
                            contentList[i].Time.ToString(Resources.Format_DateTime),
                            null,
                            viewModel,
                            0);
                        viewModel.CellCollection.Add(timeCell);
                        for (int j = 1; j < this._headList.Count; j++)
                        {
                            // A missing key gives an empty cell instead of a skipped one, so every
                            // row has exactly _headList.Count cells and the index bindings stay
                            // aligned.
                            if (contentList[i].Properties.ContainsKey(this._headList[j]))
                            {
                                TextBlockViewModel commandCell = new TextBlockViewModel(
                                    contentList[i].Properties[this._headList[j]],
                                    null,
                                    viewModel,
                                    j);
                                viewModel.CellCollection.Add(commandCell);
                            }
                            else
                            {
                                TextBlockViewModel commandCell = new TextBlockViewModel(
                                    string.Empty,
                                    null,
                                    viewModel,
                                    j);
                                viewModel.CellCollection.Add(commandCell);
                            }
                        }
                        this.DataCollection.Add(viewModel);
                    }
                    catch (Exception ex)
                    {
                        // A row that throws is left out and reported with a message box and a
                        // logged stack trace. The loop then continues with the next record.
                        PromptService.ShowExceptionMessageBox(
                            Properties.Resources.Prompt_Warn, ex.Message, MessageBoxButton.OK, MessageImage.Failed);
                        LoggingService.Warn(ex.StackTrace);
                    }
                }
            }
        }
    }
}
