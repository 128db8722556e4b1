/*
 * Drives a historical-records view by wiring filter, page and grid view models to the view's
 * sub-controls and reading records through a RecordDataReader built for ConfigUri. Refresh starts
 * an asynchronous read behind a progress shade. The final progress event loads filter candidates,
 * sets the time range once and fills the current page. Filter, page-size, page and column-sort
 * events all rewrite the shared _queryCondition and query the reader again. Export writes the
 * filtered rows to a chosen file asynchronously. Both completion handlers close the shade and
 * write an operation log for error, cancel or success.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.ControlLibrary;
using BaseViewModel = GARDERA.DRALAVIA.ControlLibrary.BaseViewModel;
using GARDERA.ZENRIREX.Framework;
using Microsoft.Win32;
using SortDirection = System.Web.UI.WebControls.SortDirection;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.Historical
{
    public class SoeRecordsViewModel : BaseViewModel
    {
        #region Fields

        private SoeRecordsView _recordView;
        private SoeGridViewModel _baseViewModel;
        private FilterViewModel _filterViewModel;
        private PageVeiwModel _pageViewModel;
        /// <summary>
        /// Shared query state. Filter and Page are rebuilt before each query, but Sort carries over
        /// between queries and can be set to null by OnColumnSorted.
        /// </summary>
        private DataQueryCondition _queryCondition;
        /// <summary>
        /// Starts empty and is replaced in FillDataGridHeader by the data group's filterable
        /// properties; those names get candidates after a full read.
        /// </summary>
        private List<string> _filterPropertyList;

        private RecordDataReader _dataReader;
        #endregion

        #region Commands
        public DelegateCommand RefreshCommand { get; private set; }
        public DelegateCommand ExportCommand { get; private set; }
        #endregion

        public Uri ConfigUri { get; private set; }

        public SoeRecordsViewModel(SoeRecordsView view, Uri uri)
        {
            _recordView = view;
            // ConfigUri is set before the Initial calls because InitialGrid and InitialReader pass
            // it on.
            ConfigUri = uri;

            RefreshCommand = new DelegateCommand(Refresh);
            ExportCommand = new DelegateCommand(Export);

            // InitialFilter runs first because it creates _queryCondition, which the handlers
            // wired by the later calls all use.
            InitialFilter();
            InitialPage();
            InitialGrid();

            InitialReader();
        }

        /// <summary>
        /// Uses the reader's DataGroup to build the headers and returns that group's name.
        /// </summary>
        public string FillGrid()
        {
            FillDataGridHeader(_dataReader.DataGroup);
            return _dataReader.DataGroup.GroupName;
        }

        public void RefreshDataGridContent()
        {
            if (RefreshCommand != null)
            {
                // RefreshCommand is always set by the constructor. ConfigUri is passed as the
                // command parameter, but Refresh does not read it.
                RefreshCommand.Execute(ConfigUri);
            }
        }

        #region InitialLize

        private void InitialFilter()
        {
            _filterViewModel = new FilterViewModel(_recordView.Filter);
            _filterViewModel.CountPerPageChanged += OnCountPerPageChanged;
            _filterViewModel.FilterConditionChanged += OnFilterConditionChanged;
            _recordView.Filter.DataContext = _filterViewModel;
            // The starting query sorts by time, descending, with the filter view model's current
            // filter and no Page.
            _queryCondition = new DataQueryCondition
            {
                DefaultDisplayDirection = SortDirection.Descending,
                Filter = _filterViewModel.GetFilterInfo(),
                Sort = new SortInfo { SortByTime = true, Direction = SortDirection.Descending }
            };
            _filterPropertyList = new List<string>();
        }
        private void InitialPage()
        {
            _pageViewModel = new PageVeiwModel(Properties.Resources.Event);
            _pageViewModel.PageChanged += OnPageChanged;
            _recordView.Page.DataContext = _pageViewModel;
        }
        private void InitialGrid()
        {
            _baseViewModel = new SoeGridViewModel(_recordView.RecordGrid, ConfigUri);
            _recordView.RecordGrid.DataContext = _baseViewModel;
            _baseViewModel.ColumnSorted += OnColumnSorted;
        }
        private void InitialReader()
        {
            _dataReader = new RecordDataReader(ConfigUri);
            _dataReader.ReadingProgressChanged += OnReadingProgressChanged;
            _dataReader.ReadDataCompleted += OnReadDataCompleted;
            _dataReader.ExportDataCompleted += OnExportDataCompleted;
        }
        #endregion

        #region Method

        private void FillDataGridHeader(HistoricDataGroup dataGroup)
        {
            // One header per DataPropertyName entry, in the same order.
            var headerList = dataGroup.DataPropertyName.Select(headStr => new DatagridHeader { HeaderDesc = headStr }).ToList();
            _baseViewModel.FillDataGridHeader(headerList, _dataReader.DataGroup.PropertiesCanSort);

            // With a default sort, the grid shows that direction and the query copies it, keeping
            // SortByTime true. For example, Ascending sets the grid to Ascending and
            // Sort.Direction to Ascending. Without a default sort, only time sorting is turned off
            // and the direction is left as it was.
            if (_dataReader.DataGroup.NeedSortByDefault)
            {
                if (_dataReader.DataGroup.DefaultSortDirection == SortDirection.Ascending)
                {
                    _baseViewModel.SetDefaultOrder(ListSortDirection.Ascending);
                }
                else if (_dataReader.DataGroup.DefaultSortDirection == SortDirection.Descending)
                {
                    _baseViewModel.SetDefaultOrder(ListSortDirection.Descending);
                }
                _queryCondition.Sort.Direction = _dataReader.DataGroup.DefaultSortDirection;
            }
            else
            {
                _queryCondition.Sort.SortByTime = false;
            }

            // The filter view model is told which properties it can filter on. Their candidate
            // values are filled only after a read completes.
            _filterPropertyList = _dataReader.DataGroup.PropertiesCanFilter;
            _filterViewModel.SetFilterProperty(_filterPropertyList);
        }

        private void Refresh(object o)
        {
            // The same token source is handed to ShowShade. The shade opens with progress text
            // "0.00" until the first progress event.
            CancellationTokenSource tokenSource = new CancellationTokenSource();
            _dataReader.BeginReadData(tokenSource.Token);
            PromptService.ShowShade(null, string.Format(Properties.Resources.Soe_Reading, "0.00"), tokenSource);
        }

        private void OnReadingProgressChanged(object sender, ReadingRecordsProgressChangedEventArgs arg)
        {
            // Progress is reported off the view's thread, so all work here is queued onto the view
            // through ThreadTransform.BeginInvoke.
            ThreadTransform.BeginInvoke(_recordView, () =>
                                                         {
                                                             // The cast to double avoids integer division. For
                                                             // example, 250 of 1000 records gives 25.0, which
                                                             // "{0:F}" formats as "25.00".
                                                             var progress = (double)arg.ReadRecordsCount / arg.RecordsTotalCount * 100;
                                                             var shadeString = string.Format(Properties.Resources.Soe_Reading,
                                                                 string.Format("{0:F}", progress));
                                                             PromptService.SetShadeMsg(shadeString);
                                                             // Only the event where the read count reaches the
                                                             // total loads the filter candidates and fills the
                                                             // grid.
                                                             if (arg.ReadRecordsCount == arg.RecordsTotalCount)
                                                             {
                                                                 foreach (var propertyname in _filterPropertyList)
                                                                 {
                                                                     _filterViewModel.SetFilterContent(propertyname, _dataReader.QueryPropertyFilterCandidates(propertyname));
                                                                 }

                                                                 // The time range is set from the data only once. The
                                                                 // query has no filter or page and sorts by time
                                                                 // ascending, so the first and last rows are the
                                                                 // earliest and latest records.
                                                                 if (!_filterViewModel.HasInitialed)
                                                                 {
                                                                     var queryCondition = new DataQueryCondition
                                                                                              {
                                                                                                  Sort =
                                                                                                      new SortInfo
                                                                                                      {
                                                                                                          SortByTime = true,
                                                                                                          Direction =
                                                                                                              SortDirection.Ascending
                                                                                                      }
                                                                                              };
                                                                     int filterResultsCount;
                                                                     var recordsData = _dataReader.QueryDataUnderCondition(queryCondition,
                                                                                                                           out
                                                                                                                               filterResultsCount);
                                                                     if (recordsData.Count > 0)
                                                                     {
                                                                         var beginRecord = recordsData[0];
                                                                         var endRecord = recordsData[recordsData.Count - 1];
                                                                         // The order of assignment depends on where the data
                                                                         // lies. If the earliest record is already after the
                                                                         // current EndTime, EndTime is moved first, so
                                                                         // StartTime is never set past the old EndTime. For
                                                                         // example, with EndTime at T and records from T+10
                                                                         // to T+20, EndTime becomes T+20 and then StartTime
                                                                         // becomes T+10.
                                                                         if (beginRecord.Time > _filterViewModel.EndTime)
                                                                         {
                                                                             _filterViewModel.EndTime = endRecord.Time;
                                                                             _filterViewModel.StartTime = beginRecord.Time;
                                                                         }
                                                                         else
                                                                         {
                                                                             _filterViewModel.StartTime = beginRecord.Time;
                                                                             _filterViewModel.EndTime = endRecord.Time;
                                                                         }
                                                                         // This is set only when records exist, so an empty
                                                                         // read leaves HasInitialed false and a later full
                                                                         // read tries again.
                                                                         _filterViewModel.HasInitialed = true;
                                                                     }
                                                                 }
                                                                 _pageViewModel.SetCountPerPage(_filterViewModel.GetCountPerPage());
                                                                 _queryCondition.Filter = _filterViewModel.GetFilterInfo();
                                                                 // The current page is shown with the current filter
                                                                 // and sort. The total count from this query drives
                                                                 // the page control.
                                                                 _queryCondition.Page =
                                                                     new PageInfo(_filterViewModel.GetCountPerPage(), _pageViewModel.GetPage());
                                                                 int totalRecordsCount;
                                                                 var records = _dataReader.QueryDataUnderCondition(_queryCondition,
                                                                                                                   out totalRecordsCount);

                                                                 _pageViewModel.SetTotalRecords(totalRecordsCount);
                                                                 _baseViewModel.FillDataGridContent(records);
                                                             }
                                                         }, true);
        }

        private void OnReadDataCompleted(object sender, AsyncCompletedEventArgs arg)
        {
            PromptService.CloseShadeImmediately();
            // The model name stays empty when no device is online, and the log entry is still
            // written.
            OnlineDevice _OnlineDevice = OnlineConfigService.GetConnectedDeviceByUri(ConfigUri).OnlineDevice;
            string modelName = "";
            if (_OnlineDevice != null)
            {
                modelName = _OnlineDevice.ModelInfo.Model;
            }

            // Error takes precedence over Cancelled, and only errors are also shown to the user.
            // The log keeps just the first row of the error message.
            if (arg.Error != null)
            {
                LogMangerService.WriteOperateLog(DateTime.Now, string.Format(Properties.Resources.Log_ReadFromDevice_Failed, modelName, _dataReader.DataGroup.GroupName, LogMangerService.GetFirstRowStr(arg.Error.Message)));
                PromptService.ShowExceptionMessageBox(Properties.Resources.Prompt_Warn, arg.Error.Message);
            }
            else if (arg.Cancelled)
            {
                LogMangerService.WriteOperateLog(DateTime.Now, string.Format(Properties.Resources.Log_ReadFromDevice_Cancel, modelName, _dataReader.DataGroup.GroupName));
            }
            else
            {
                LogMangerService.WriteOperateLog(DateTime.Now, string.Format(Properties.Resources.Log_ReadFromDevice, modelName, _dataReader.DataGroup.GroupName));
            }
        }

        private void Export(object o)
        {
            SaveFileDialog saveFileDlg = new SaveFileDialog
            {
                InitialDirectory = AppConfig.DefaultReportDirectory,
                Title = Properties.Resources.Export_SelectPath,
                Filter = string.Format(Properties.Resources.Export_SelectFilter,"xlsx"),
            };
            if (saveFileDlg.ShowDialog() == true)
            {
                // Only the first selected file name is used. The dialog's filter text is built
                // with "xlsx".
                var path = saveFileDlg.FileNames[0];
                var tokenSource = new CancellationTokenSource();
                // The export query copies the current filter and the same Sort object but sets no
                // Page, so it is not limited to the page on screen.
                var queryCondition = new DataQueryCondition { DefaultDisplayDirection = SortDirection.Descending, Filter = _filterViewModel.GetFilterInfo(), Sort = _queryCondition.Sort };
                // The chosen folder is remembered as the next default report directory.
                AppConfig.DefaultReportDirectory = Path.GetDirectoryName(path);
                _dataReader.BeginExportData(path,tokenSource.Token, queryCondition);
                // Unlike Refresh, this shade is opened without the token source.
                PromptService.ShowShade(null, Properties.Resources.Prompt_ExportingData);
            }
        }

        /// <summary>
        /// Follows the same pattern as OnReadDataCompleted, using the export log messages instead.
        /// </summary>
        private void OnExportDataCompleted(object sender, AsyncCompletedEventArgs arg)
        {
            PromptService.CloseShadeImmediately();
            OnlineDevice _OnlineDevice = OnlineConfigService.GetConnectedDeviceByUri(ConfigUri).OnlineDevice;
            string modelName = "";
            if (_OnlineDevice != null)
            {
                modelName = _OnlineDevice.ModelInfo.Model;
            }

            if (arg.Error != null)
            {
                LogMangerService.WriteOperateLog(DateTime.Now, string.Format(Properties.Resources.Log_ExportHistory_Failed, modelName, _dataReader.DataGroup.GroupName, LogMangerService.GetFirstRowStr(arg.Error.Message)));
                PromptService.ShowExceptionMessageBox(Properties.Resources.Prompt_Warn, arg.Error.Message);
            }
            else if (arg.Cancelled)
            {
                LogMangerService.WriteOperateLog(DateTime.Now, string.Format(Properties.Resources.Log_ExportHistory_Cancel, modelName, _dataReader.DataGroup.GroupName));
            }
            else
            {
                LogMangerService.WriteOperateLog(DateTime.Now, string.Format(Properties.Resources.Log_ExportHistory, modelName, _dataReader.DataGroup.GroupName));
            }
        }

        private void OnFilterConditionChanged(object sender, EventArgs eventArgs)
        {
            _queryCondition.Filter = _filterViewModel.GetFilterInfo();
            // A changed filter always returns to page 1. The total is updated because the number
            // of matching rows may have changed.
            _queryCondition.Page = new PageInfo(_filterViewModel.GetCountPerPage(), 1);
            int resultsCount;
            var records = _dataReader.QueryDataUnderCondition(_queryCondition, out resultsCount);
            _pageViewModel.SetTotalRecords(resultsCount);
            _baseViewModel.FillDataGridContent(records);
        }

        private void OnPageChanged(object sender, EventArgs eventArgs)
        {
            _queryCondition.Filter = _filterViewModel.GetFilterInfo();
            // The filter is unchanged, so only the grid rows are replaced and the total record
            // count is not reset.
            _queryCondition.Page = new PageInfo(_filterViewModel.GetCountPerPage(), _pageViewModel.GetPage());
            int resultsCount;
            var records = _dataReader.QueryDataUnderCondition(_queryCondition, out resultsCount);
            _baseViewModel.FillDataGridContent(records);
        }

        private void OnCountPerPageChanged(object sender, EventArgs eventArgs)
        {
            // The page view model gets the new page size before the query is built. The page
            // number is read back from it afterwards.
            _pageViewModel.SetCountPerPage(_filterViewModel.GetCountPerPage());
            _queryCondition.Filter = _filterViewModel.GetFilterInfo();
            _queryCondition.Page = new PageInfo(_filterViewModel.GetCountPerPage(), _pageViewModel.GetPage());
            int resultsCount;
            var records = _dataReader.QueryDataUnderCondition(_queryCondition, out resultsCount);
            _baseViewModel.FillDataGridContent(records);
        }

        /// <summary>
        /// Runs only when a header was clicked. Each click moves that column through none,
        /// Ascending, Descending and back to none, and clears every other column's arrow so only
        /// one column sorts at a time.
        /// </summary>
        private void OnColumnSorted(object sender, ColumnSortArg arg)
        {
            if (arg.Header != null)
            {
                DataGridColumn clickColumn = null;
                foreach (var column in _recordView.RecordGrid.DataGrid.Columns)
                {
                    if (Equals(column, arg.Header.Column))
                    {
                        // This reads the header's previous direction and writes the next one onto
                        // the column.
                        if (!arg.Header.SortDirection.HasValue)
                            column.SortDirection = ListSortDirection.Ascending;
                        else if (arg.Header.SortDirection == ListSortDirection.Ascending && arg.Header.SortDirection.HasValue)
                            column.SortDirection = ListSortDirection.Descending;
                        else if (arg.Header.SortDirection == ListSortDirection.Descending && arg.Header.SortDirection.HasValue)
                            column.SortDirection = null;
                        clickColumn = column;
                    }
                    else
                        column.SortDirection = null;
                }
                if (clickColumn != null)
                {
                    // When the clicked column ends with no direction, Sort becomes null and the
                    // query runs without sorting.
                    if (clickColumn.SortDirection.HasValue)
                    {
                        if (_queryCondition.Sort == null)
                        {
                            _queryCondition.Sort = new SortInfo();
                        }

                        // Sort by time
                        if (_recordView.RecordGrid.DataGrid.Columns.IndexOf(clickColumn) == 2)
                        {
                            _queryCondition.Sort.SortByTime = true;
                            _queryCondition.Sort.Direction = clickColumn.SortDirection == ListSortDirection.Ascending ? SortDirection.Ascending : SortDirection.Descending;
                        }
                        // Sort by property
                        else
                        {
                            _queryCondition.Sort.SortByTime = false;
                            // The column header text is used as the property name to sort by.
                            _queryCondition.Sort.SortByPropertyName = clickColumn.Header.ToString();
                            _queryCondition.Sort.Direction = clickColumn.SortDirection == ListSortDirection.Ascending ? SortDirection.Ascending : SortDirection.Descending;
                        }
                    }
                    else
                        _queryCondition.Sort = null;
                }

                // The current page is queried again under the new sort, with the same filter and
                // page size.
                _pageViewModel.SetCountPerPage(_filterViewModel.GetCountPerPage());
                _queryCondition.Filter = _filterViewModel.GetFilterInfo();
                _queryCondition.Page = new PageInfo(_filterViewModel.GetCountPerPage(), _pageViewModel.GetPage());
                int resultsCount;
                var records = _dataReader.QueryDataUnderCondition(_queryCondition, out resultsCount);
                _baseViewModel.FillDataGridContent(records);
            }
        }
        #region Override

        public override void RefreshView()
        {

        }
        #endregion

        #endregion
    }
}
