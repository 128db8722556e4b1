/*
 * Shows event records in a data grid. CreateColumn builds one text column per header and stores
 * the header texts in _headList. FillDataGridContent later rebuilds all rows through
 * ThreadTransform.BeginInvoke with the main window. In each row the first cell is the record time
 * with milliseconds and the other cells are looked up by header text. The last cell's text, with
 * spaces turned into line breaks, becomes the row's details. No placeholder row is kept, so an
 * empty list leaves the grid empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using GARDERA.DRALAVIA.ControlLibrary;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.EasyConfig.Properties;
using GARDERA.ZENRIREX.Framework.Presentation;
using ThreadTransform = GARDERA.DRALAVIA.EasyConfig.ThreadTransform;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.Historical
{
    /// <summary>
    /// SOE实体数据网格
    /// </summary>
    public class SoeGridViewModel : BaseGridViewModel
    {
        /// <summary>
        /// Header texts in column order. Entries from index 1 are keys into each record's
        /// Properties, and the count sets how many cells each row gets.
        /// </summary>
        private List<string> _headList;

        /// <summary>
        /// Initializes a new instance of the SoeGridViewModel.
        /// </summary>
        /// <param name="view">SOE数据网格视图</param>
        /// <param name="uri">配置信息资源地址</param>
        public SoeGridViewModel(BaseGridView view, Uri uri) : base(view, uri)
        {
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
            if (columns.Count > 1)
            {
                columns[0].SortDirection = direction;
            }
        }

        /// <summary>
        /// 通过表头集合创建列
        /// </summary>
        /// <param name="headlist">表头集合</param>
        protected override void CreateColumn(List<DatagridHeader> headlist, List<string> sortList = null)
        {
            for (int colIndex = 0; colIndex < headlist.Count; colIndex++)
            {
                this._headList.Add(headlist[colIndex].HeaderDesc);
                TemplateBoundColumn column = new TemplateBoundColumn();
                // Only the last column of a grid with at most four headers stretches to fill the
                // rest; with five or more headers it keeps the column's default width. Every other
                // column is 200 wide, and each is at least 150.
                if (colIndex == headlist.Count - 1)
                {
                    if (headlist.Count <= 4)
                    {
                        System.Windows.Controls.DataGridLength lenth = new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star);
                        column.Width = lenth;
                    } 
                }
                else
                {
                    column.Width = 200;
                }

                column.MinWidth = 150;
                column.Header = headlist[colIndex].HeaderDesc;
                column.IsReadOnly = true;
                column.Binding = new System.Windows.Data.Binding(string.Format("CellCollection[{0}]", colIndex));
                column.ElementTemplateName = "ColumnTextBlockTemple";
                // Columns named in sortList sort on their ContentStr text. CanUserSort is never
                // set to false here, so other columns keep the column's default.
                if (sortList != null && sortList.Contains(headlist[colIndex].HeaderDesc))
                {
                    column.CanUserSort = true;
                    column.SortMemberPath = string.Format("CellCollection[{0}].ContentStr", colIndex);
                }

                // The first column is always sortable, but no starting sort direction is set.
                if (colIndex == 0)
                {
                    column.CanUserSort = true;
                    column.SortMemberPath = string.Format("CellCollection[{0}].ContentStr", colIndex);
                }

                this.BaseGridView.DataGrid.Columns.Add(column);
            }
        }


        private void TransformData(List<RecordData> contentList)
        {
            // 解析数据
            this.DataCollection.Clear();
            // No placeholder row is added after parsing, so an empty or all-null list leaves the
            // grid with no rows.
            this.AnsysRowConfig(contentList);
        }


        /// <summary>
        /// 解析并构建行集合为BaseRowViewModel图形界面
        /// </summary>
        /// <param name="contentList">行数据集合</param>
        private void AnsysRowConfig(IList<RecordData> contentList)
        {
            for (int i = 0; i < contentList.Count; i++)
            {
                if (contentList[i] != null)
                {
                    // Index is the list position plus one, counted before nulls are skipped. There
                    // is no try/catch in this loop, so an exception in one row stops the remaining
                    // rows.
                    SoeRowViewModel viewModel = new SoeRowViewModel(null, null)
                    {
                        Index = (i + 1).ToString()
                    };
                    TextBlockViewModel timeCell = new TextBlockViewModel(
                        contentList[i].Time.ToString(Resources.Format_DateTimeWithMs),
                        null,
                        viewModel,
                        0);
                    // DateTime.MaxValue marks a record without a valid time, and its formatted
                    // text is replaced by Resources.InvalidData.
                    if (contentList[i].Time == DateTime.MaxValue)
                    {
                        timeCell =
                            new TextBlockViewModel(Resources.InvalidData, null, viewModel, 0);
                    }

                    viewModel.CellCollection.Add(timeCell);
                    for (int j = 1; j < this._headList.Count; j++)
                    {
                        // A missing key gives an empty cell, which keeps exactly one cell per
                        // header so the index bindings line up.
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

                        // At the last column its text becomes RowDetails with each space turned
                        // into a line break, so "A B C" becomes three lines. With a single header
                        // the loop never runs and RowDetails is not set.
                        if (j == this._headList.Count - 1)
                        {
                            string msg = ((TextBlockViewModel)viewModel.CellCollection[j]).ContentStr;
                            viewModel.RowDetails = msg.Contains(" ") ? msg.Replace(" ", Environment.NewLine) : msg;
                        }
                    }

                    this.DataCollection.Add(viewModel);
                }
            }
        }
    }
}
