/*
 * Drives the frozen-data page: it reads records from the device through a
 * StorageReuseRecordDataReader, then re-queries that reader to refill the grid on each filter,
 * paging, page-size and column-sort change. All handlers share one DataQueryCondition field, and
 * each one updates its Filter, Page or Sort before querying. FillDataGridHeader must run before a
 * refresh, so that columns, filterable properties and the default sort come from the reader's data
 * group. Reads and exports are started with Begin calls and finish through completion events that
 * close the shade, write an operation log and show any error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using GARDERA.DRALAVIA.ControlLibrary;
using BaseViewModel = GARDERA.DRALAVIA.ControlLibrary.BaseViewModel;
using GARDERA.DRALAVIA.EasyConfig;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.Historical
{
    /// <summary>
    /// 冻结数据视图模型类。
    /// </summary>
    public class FrozenDataViewModel:BaseViewModel
    {
        //记录分页对象。
        private PageVeiwModel _pageVeiwModel;
        //筛选器对象。
        private FilterViewModel _filterViewModel;
        //冻结数据视图对象。
        private readonly FrozenDataView _recordView;
        //冻结数据表格视图模型对象。
        private FrozenDataGridViewModel _baseViewModel;
        //查询活动记录的查询字段与排序字段设置。
        private DataQueryCondition _queryCondition;
        //加载数据的数据读取器。
        private  RecordDataReader _dataReader;
        //支持按记录属性筛选的字段集合。
        private List<string> _filterPropertyList;
        /// <summary>
        /// 加载数据命令。
        /// </summary>
        public DelegateCommand RefreshCommand { get; private set; }
        /// <summary>
        /// 导出数据命令。
        /// </summary>
        public DelegateCommand ExportCommand { get; private set; }
        /// <summary>
        /// 数据对应的Uri对象，相当于冻结数据的ID。
        /// </summary>
        public Uri ConfigUri { get; private set; }

        /// <summary>
        /// ConfigUri is assigned before the Initial* calls because InitialGrid and InitialReader
        /// both pass it on. InitialFilter runs first so that _queryCondition exists before
        /// FillDataGridHeader or any handler touches it.
        /// </summary>
        public FrozenDataViewModel(FrozenDataView view, Uri uri) 
        {
            //初始化内部变量。
            _recordView = view;
            ConfigUri = uri;
            RefreshCommand = new DelegateCommand(Refresh);
            ExportCommand = new DelegateCommand(Export);
            InitialFilter();
            InitialPage();
            InitialGrid();
            InitialReader();
        }
        /// <summary>
        /// 填充视图列数据。
        /// </summary>
        /// <returns>数据组名称。</returns>
        public string FillDataGridHeader()
        {
            //设置数据表格列集合。
            var datagridHeaders = ((HistoricDataGroup)_dataReader.DataGroup).DataPropertyName.Select(headStr => new DatagridHeader { HeaderDesc = headStr }).ToList();
            // One header is built per DataPropertyName entry, in that order, and passed along with
            // the group's sortable-property list.
            _baseViewModel.FillDataGridHeader(datagridHeaders, _dataReader.DataGroup.PropertiesCanSort);
            //设置按属性值筛选的属性集合。
            _filterPropertyList = _dataReader.DataGroup.PropertiesCanFilter;
            // The list is kept in a field because OnReadingProgressChanged later fills candidate
            // values for exactly these properties once a read is complete.
            _filterViewModel.SetFilterProperty(_filterPropertyList);
            //设置默认排序方式为按时间排序。
            if (_dataReader.DataGroup.NeedSortByDefault)
            {
                // The reader gives its direction as a WebControls SortDirection while the grid
                // uses ListSortDirection, so each value is mapped by hand. The query keeps the
                // reader's value directly and stays sorted by time, as set in InitialFilter.
                if (_dataReader.DataGroup.DefaultSortDirection == System.Web.UI.WebControls.SortDirection.Ascending)
                {
                    _baseViewModel.SetDefaultOrder(ListSortDirection.Ascending);
                }
                else if (_dataReader.DataGroup.DefaultSortDirection == System.Web.UI.WebControls.SortDirection.Descending)
                {
                    _baseViewModel.SetDefaultOrder(ListSortDirection.Descending);
                }
                _queryCondition.Sort.Direction = _dataReader.DataGroup.DefaultSortDirection;
            }
            else
            {
                // Without a default sort the query stops ordering by time, leaving record order to
                // the reader until a column header is clicked.
                _queryCondition.Sort.SortByTime = false;
            }
            // The returned group name is the same text used in the reading prompt and in the log
            // messages.
            return ((HistoricDataGroup)_dataReader.DataGroup).GroupName;
        }
        /// <summary>
        /// 更新数据表格视图的数据。
        /// </summary>
        public void RefreshDataGridContent()
        {
            if (RefreshCommand!=null)
            {
                // Refresh ignores its argument, so the Uri passed here does not choose what is
                // read; the reader was bound to ConfigUri when it was created.
                RefreshCommand.Execute(ConfigUri);
            }
        }
        /// <summary>
        /// 初始化筛选器。
        /// </summary>
        private void InitialFilter()
        {
            //初始化筛选器视图模型。
            _filterViewModel = new FilterViewModel(_recordView.Filter);
            // Both filter events re-query the reader. Page-size changes keep the page model's
            // current page, while condition changes go back to page 1.
            _filterViewModel.CountPerPageChanged += OnCountPerPageChanged;
            _filterViewModel.FilterConditionChanged += OnFilterConditionChanged;
            _recordView.Filter.DataContext = _filterViewModel;
            //设置默认查询条件。
            _queryCondition = new DataQueryCondition
            {
                DefaultDisplayDirection = System.Web.UI.WebControls.SortDirection.Ascending,
                Filter = _filterViewModel.GetFilterInfo(),
                Sort = new SortInfo{SortByTime = true,Direction = System.Web.UI.WebControls.SortDirection.Descending}
            };
            // The default query sorts by time, newest first, until FillDataGridHeader or a header
            // click changes it. The property list starts empty, so a complete read that happens
            // before FillDataGridHeader fills no filter candidates.
            _filterPropertyList=new List<string>();
        }
        /// <summary>
        /// 初始化分页显示设置。
        /// </summary>
        private void InitialPage()
        {
            //初始化分页视图模型。
            _pageVeiwModel =new PageVeiwModel(Properties.Resources.Record);
            // Page changes re-query with the current filter and leave the total as it is, because
            // paging does not change which records match.
            _pageVeiwModel.PageChanged += OnPageChanged;
            _recordView.Page.DataContext = _pageVeiwModel;
        }
        /// <summary>
        /// 初始化表格。
        /// </summary>
        private void InitialGrid()
        {
            _baseViewModel = new FrozenDataGridViewModel(_recordView.RecordGrid,ConfigUri);
            _recordView.RecordGrid.DataContext = _baseViewModel;
            // Header clicks go to OnColumnSorted, which turns them into the query's Sort and
            // re-queries the reader.
            _baseViewModel.ColumnSorted += OnColumnSorted;
        }
        /// <summary>
        /// 初始化数据读取器。
        /// </summary>
        private void InitialReader()
        {
            //初始化记录数据读取器。
            _dataReader = new StorageReuseRecordDataReader(ConfigUri);
            // Progress, read completion and export completion are separate events. The grid is
            // filled from the progress handler once the read count reaches the total, while the
            // completion handlers only close the shade and write logs.
            _dataReader.ReadingProgressChanged += OnReadingProgressChanged;
            _dataReader.ReadDataCompleted += OnReadDataCompleted;
            _dataReader.ExportDataCompleted += OnExportDataCompleted;
        }
        /// <summary>
        /// 加载数据。
        /// </summary>
        /// <param name="o"></param>
        private void Refresh(object o)
        {
            //开始读取记录，读完记录之后，填充表格符合筛选和显示条件的记录数据。
            var tokenSource = new System.Threading.CancellationTokenSource();
            // A new token source is made for each refresh and handed to the shade. The prompt
            // starts with the count "0"; later progress events replace that text with the running
            // count.
            _dataReader.BeginReadData(tokenSource.Token);
            PromptService.ShowShade(null, String.Format(Properties.Resources.FrozenData_Reading, ((HistoricDataGroup)_dataReader.DataGroup).GroupName, "0"), tokenSource);
        }
        /// <summary>
        /// 读取记录的进度改变事件处理函数。
        /// </summary>
        private void OnReadingProgressChanged(object sender, ReadingRecordsProgressChangedEventArgs arg)
        {
            ////根据进度信息更新视图进度提示信息，包括进度提示和取消进度选项。
            string promptMsg = String.Format(Properties.Resources.FrozenData_Reading, ((HistoricDataGroup)_dataReader.DataGroup).GroupName, arg.ReadRecordsCount);
            // The prompt is rebuilt on every progress event; for example, after 40 of 100 records
            // are read it shows 40.
            PromptService.SetShadeMsg(promptMsg);
            //设置筛选器备选的属性筛选值
            if (arg.ReadRecordsCount == arg.RecordsTotalCount)
            {
                // Filter candidates, time range and grid content are refreshed only when the read
                // count equals the total; earlier progress events just update the prompt.
                // Candidate values are queried for each filterable property from the records
                // already read.
                foreach (var propertyName in _filterPropertyList)
                {
                    _filterViewModel.SetFilterContent(propertyName,_dataReader.QueryPropertyFilterCandidates(propertyName));
                }
                //设置表格的展示内容。
                //初始化起止时间条件，使得数据表格能直接初始化为显示全部数据。
                if (!_filterViewModel.HasInitialed)
                {
                    // This runs only on the first complete read that returns records. An
                    // unfiltered, unpaged query sorted by time ascending puts the earliest record
                    // first and the latest last, and these become the filter's start and end so
                    // the grid first shows everything. If no records come back, HasInitialed stays
                    // false and the next read tries again.
                    DataQueryCondition condition = new DataQueryCondition();
                    condition.Sort = new SortInfo { SortByTime = true, Direction = System.Web.UI.WebControls.SortDirection.Ascending };
                    int count;
                    var recordDatas = _dataReader.QueryDataUnderCondition(condition, out count);
                    if (recordDatas.Count > 0)
                    {
                        var earliestTime = recordDatas[0].Time; //查询结果按时间升序排序，第一个对象时间为最早时间。
                        var latestTime = recordDatas[recordDatas.Count - 1].Time;
                        // The order of assignment keeps the new start from landing after the old
                        // end. With an old end at time 2 and records spanning 5 to 9, EndTime
                        // becomes 9 before StartTime becomes 5; in every other case the start is
                        // moved first.
                        if (earliestTime > _filterViewModel.EndTime)
                        {
                            _filterViewModel.EndTime = latestTime;
                            _filterViewModel.StartTime = earliestTime;
                        }
                        else
                        {
                            _filterViewModel.StartTime = earliestTime;
                            _filterViewModel.EndTime = latestTime;
                        }
                        _filterViewModel.HasInitialed = true;
                    }
                }
                //设置分页信息，计算总页数并显示。
                _pageVeiwModel.SetCountPerPage(this._filterViewModel.GetCountPerPage());
                //获取符合条件的活动记录。
                _queryCondition.Filter = _filterViewModel.GetFilterInfo();
                // The page size is pushed to the page model before its current page is read, so
                // the query asks for that page at the new size.
                _queryCondition.Page=new PageInfo(_filterViewModel.GetCountPerPage(),_pageVeiwModel.GetPage());
                int total;
                // The out count goes to the page model to set its record total, and the returned
                // list goes to the grid.
                var recordList = _dataReader.QueryDataUnderCondition(_queryCondition, out total);
                _pageVeiwModel.SetTotalRecords(total);
                _baseViewModel.FillDataGridContent(recordList);
            }
        }
        /// <summary>
        /// 读取记录操作完成事件处理函数。
        /// </summary>
        private void OnReadDataCompleted(object sender,System.ComponentModel.AsyncCompletedEventArgs arg)
        {
            // The shade is closed first, whatever the outcome.
            PromptService.CloseShadeImmediately();
            // The model name is used only in the log text. With no online device it stays empty
            // and the logs are still written.
            var onlineDevice = OnlineConfigService.GetConnectedDeviceByUri(ConfigUri).OnlineDevice;
            string deviceModel = "";
            if (onlineDevice != null)
            {
                deviceModel = onlineDevice.ModelInfo.Model;
            }
            // Error takes precedence over Cancelled. Only the first line of the error message goes
            // to the log, while the warning box shows the full message.
            if (arg.Error != null)
            {
                //写日志提示执行失败。
                LogMangerService.WriteOperateLog(System.DateTime.Now,String.Format(Properties.Resources.Log_ReadFromDevice_Failed,deviceModel,((HistoricDataGroup)_dataReader.DataGroup).GroupName,LogMangerService.GetFirstRowStr(arg.Error.Message)));
                PromptService.ShowExceptionMessageBox(Properties.Resources.Prompt_Warn, arg.Error.Message,MessageBoxButton.OK,MessageImage.Warn);
            }
            else if (arg.Cancelled)
            {
                //写日志提示操作取消。
                LogMangerService.WriteOperateLog(System.DateTime.Now,String.Format(Properties.Resources.Log_ReadFromDevice_Cancel, deviceModel, ((HistoricDataGroup)_dataReader.DataGroup).GroupName));
            }
            else
            {
                //写日志提示操作结束。
                LogMangerService.WriteOperateLog(System.DateTime.Now, String.Format(Properties.Resources.Log_ReadFromDevice, deviceModel, ((HistoricDataGroup)_dataReader.DataGroup).GroupName ));
            }
        }
        /// <summary>
        /// 导出记录数据。
        /// </summary>
        /// <param name="o">参数。</param>
        private void Export(object o)
        {
            //选择保存文件。
            Microsoft.Win32.SaveFileDialog fileDialog = new Microsoft.Win32.SaveFileDialog { InitialDirectory = AppConfig.DefaultReportDirectory, Title = Properties.Resources.Export_SelectPath, Filter = String.Format(Properties.Resources.Export_SelectFilter, "xlsx") };
            // ShowDialog returns bool?, so comparing it with true treats both a cancel and a null
            // result as no export.
            if (fileDialog.ShowDialog() == true)
            {
                string filePath = fileDialog.FileNames[0];
                var tokenSource = new System.Threading.CancellationTokenSource();
                //获得查询条件。
                var condition = new DataQueryCondition { DefaultDisplayDirection = System.Web.UI.WebControls.SortDirection.Ascending, Filter = _filterViewModel.GetFilterInfo(), Sort = _queryCondition.Sort };
                // The export condition reuses the current filter and the same Sort object as the
                // grid query, which may be null after a column sort was cleared, and it sets no
                // Page. The chosen folder is saved as the next default before the export starts.
                AppConfig.DefaultReportDirectory = System.IO.Path.GetDirectoryName(filePath);
                _dataReader.BeginExportData(filePath,tokenSource.Token,condition);
                // During the export the shade shows only the fixed exporting message, with no
                // running count.
                PromptService.ShowShade(null,Properties.Resources.Prompt_ExportingData, null);
            }
        }
        /// <summary>
        /// 导出数据操作完成事件处理函数。
        /// </summary>
        private void OnExportDataCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs arg)
        {
            // Mirrors OnReadDataCompleted but with the export log messages. The shade is closed,
            // the device model is looked up for the text, then failure, cancellation or success is
            // logged, in that order of precedence.
            PromptService.CloseShadeImmediately();
            var onlineDevice = OnlineConfigService.GetConnectedDeviceByUri(ConfigUri).OnlineDevice;
            string deviceModel = "";
            if (onlineDevice != null)
            {
                deviceModel = onlineDevice.ModelInfo.Model;
            }
            if (arg.Error != null)
            {
                //写日志提示执行失败。
                LogMangerService.WriteOperateLog(System.DateTime.Now,String.Format(Properties.Resources.Log_ExportHistory_Failed, deviceModel, ((HistoricDataGroup)_dataReader.DataGroup).GroupName,LogMangerService.GetFirstRowStr(arg.Error.Message)));
                PromptService.ShowExceptionMessageBox(Properties.Resources.Prompt_Warn, arg.Error.Message, MessageBoxButton.OK, MessageImage.Warn);
            }
            else if (arg.Cancelled)
            {
                //写日志提示操作取消。
                LogMangerService.WriteOperateLog(System.DateTime.Now,String.Format(Properties.Resources.Log_ExportHistory_Cancel, deviceModel, ((HistoricDataGroup)_dataReader.DataGroup).GroupName));
            }
            else
            {
                //写日志提示操作结束。
                LogMangerService.WriteOperateLog(System.DateTime.Now, String.Format(Properties.Resources.Log_ExportHistory, deviceModel, ((HistoricDataGroup)_dataReader.DataGroup).GroupName ));
            }
        }

        /// <summary>
        /// 筛选条件改变事件处理函数。
        /// </summary>
        private void OnFilterConditionChanged(object sender, EventArgs eventArgs)
        {
            //获取符合条件的活动记录。
            _queryCondition.Filter = _filterViewModel.GetFilterInfo();
            // A filter change restarts at page 1 and refreshes the total, since the number of
            // matching records may change.
            _queryCondition.Page = new PageInfo(_filterViewModel.GetCountPerPage(), 1);
            int total;
            var recordList = _dataReader.QueryDataUnderCondition(_queryCondition, out total);
            _pageVeiwModel.SetTotalRecords(total);
            _baseViewModel.FillDataGridContent(recordList);
        }
        /// <summary>
        /// 分页属性改变事件处理函数。
        /// </summary>
        private void OnPageChanged(object sender, EventArgs eventArgs)
        {
            //获取符合条件的活动记录。
            _queryCondition.Filter = _filterViewModel.GetFilterInfo();
            // Uses the page model's current page with the unchanged filter, and does not reset the
            // total.
            _queryCondition.Page = new PageInfo(_filterViewModel.GetCountPerPage(), _pageVeiwModel.GetPage());
            int total;
            var recordList = _dataReader.QueryDataUnderCondition(_queryCondition, out total);
            _baseViewModel.FillDataGridContent(recordList);
        }
        /// <summary>
        /// 每页显示记录数改变事件处理函数。
        /// </summary>
        private void OnCountPerPageChanged(object sender, EventArgs eventArgs)
        {
            //获取符合筛选条件的记录总数。
            _pageVeiwModel.SetCountPerPage(_filterViewModel.GetCountPerPage());
            //获取符合条件的活动记录。
            _queryCondition.Filter = _filterViewModel.GetFilterInfo();
            // The new page size reaches the page model before its current page is read, so the
            // page requested is the one the model holds after the size change.
            _queryCondition.Page = new PageInfo(_filterViewModel.GetCountPerPage(),_pageVeiwModel.GetPage());
            int total;
            var recordList = _dataReader.QueryDataUnderCondition(_queryCondition, out total);
            _baseViewModel.FillDataGridContent(recordList);
        }
        /// <summary>
        /// 表头排序改变事件处理函数。
        /// </summary>
        private void OnColumnSorted(object sender, ColumnSortArg arg)
        {
            // A sort event without a header is ignored entirely, with no re-query.
            if (arg.Header != null)
            {
                System.Windows.Controls.DataGridColumn curColumn = null;
                foreach (var column in _recordView.RecordGrid.DataGrid.Columns)
                {
                    // The clicked column cycles from none to ascending, then to descending, then
                    // back to none, based on its header's current direction. Every other column
                    // loses its sort mark, so only one column is sorted at a time.
                    if (Equals(column, arg.Header.Column))
                    {
                        //计算排序方式的值。
                        if (arg.Header.SortDirection == null)
                        {
                            column.SortDirection = ListSortDirection.Ascending;
                        }
                        else if (arg.Header.SortDirection == ListSortDirection.Ascending)
                        {
                            column.SortDirection = ListSortDirection.Descending;
                        }
                        else if (arg.Header.SortDirection == ListSortDirection.Descending)
                        {
                            column.SortDirection = null;
                        }
                        curColumn = column;
                    }
                    else
                    {
                        column.SortDirection = null;
                    }
                }
                if (curColumn != null)
                {
                    if (curColumn.SortDirection != null)
                    {
                        
                        if (_queryCondition.Sort == null)
                        {
                            _queryCondition.Sort = new SortInfo();
                        }
                        // Column index 2 is treated as the time column and sorts by record time;
                        // any other column sorts by using its header text as the property name.
                        // For example, clicking an ascending third column makes the query sort by
                        // time, descending.
                        if (_recordView.RecordGrid.DataGrid.Columns.IndexOf(curColumn) == 2)
                        {
                            _queryCondition.Sort.SortByTime = true;
                            _queryCondition.Sort.Direction = curColumn.SortDirection == ListSortDirection.Ascending
                                ? System.Web.UI.WebControls.SortDirection.Ascending
                                : System.Web.UI.WebControls.SortDirection.Descending;
                        }
                        else
                        {
                            _queryCondition.Sort.SortByTime = false;
                            _queryCondition.Sort.SortByPropertyName = curColumn.Header.ToString();
                            _queryCondition.Sort.Direction = curColumn.SortDirection == ListSortDirection.Ascending
                                ? System.Web.UI.WebControls.SortDirection.Ascending
                                : System.Web.UI.WebControls.SortDirection.Descending;
                        }
                    }
                    else
                    {
                        // Clearing the sort removes Sort entirely, so the reader gets no ordering;
                        // a later click recreates it through the null check above.
                        _queryCondition.Sort = null;
                    }
                   
                }
                //设置分页信息，计算总页数并显示。
                _pageVeiwModel.SetCountPerPage(_filterViewModel.GetCountPerPage());
                //获取符合条件的活动记录。
                _queryCondition.Filter = _filterViewModel.GetFilterInfo();
                // The grid is refilled for the current page in the new order. The total is not
                // recomputed because sorting does not change which records match.
                _queryCondition.Page = new PageInfo(_filterViewModel.GetCountPerPage(), _pageVeiwModel.GetPage());
                int total;
                var recordList = _dataReader.QueryDataUnderCondition(_queryCondition, out total);
                _baseViewModel.FillDataGridContent(recordList);
            }
        }

        public override void RefreshView()
        {
           
        }
    }
}
