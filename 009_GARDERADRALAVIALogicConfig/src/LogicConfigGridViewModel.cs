/*
 * Backs a DataGrid of logic chart rows. FillDataGridContent clears the row collection, starts
 * AnalysisRowConfig to build one LogicDataViewModel per config on a thread-pool thread, and sets
 * the three-state select-all flag from how many entries are marked SkipToWrite. Rows are added to
 * DataCollection on the main window's thread and recorded by Uri in RowDictionary, which Save,
 * CheckErrors and LogicConfigChanged later walk or look up. Each row's ClickCmd is
 * SelectedSingleCmd, so a row click recomputes IsAllSelected and raises CheckChanged.
 * AnalysisComplete fires after the worker's loop over the configs ends, or at once when the list
 * is empty.
 */
using System;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;
using GARDERA.DRALAVIA.LogicConfig.Properties;
using GARDERA.ZENRIREX.Framework.Presentation;
using System.Windows;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;
using ThreadTransform = GARDERA.DRALAVIA.EasyConfig.ThreadTransform;

namespace GARDERA.DRALAVIA.LogicConfig
{
    public class LogicConfigGridViewModel : BaseViewModel
    {
        #region members

        private DataGrid BaseGridView;
        //记录Uri与数据行的映射关系
        private Dictionary<Uri, LogicDataViewModel> RowDictionary;

        #endregion

        #region Event
        public event EventHandler AnalysisComplete;
        public event EventHandler CheckChanged;
        #endregion

        #region public property

        private bool? _isAllSelected;
        /// <summary>
        /// True when every row is checked, false when none are, null when they are mixed;
        /// SelectedSingle and FillDataGridContent set it, and SelectedAll reads it to push one
        /// value into every row.
        /// </summary>
        public bool? IsAllSelected
        {
            get { return _isAllSelected; }
            set
            {
                if (!object.Equals(_isAllSelected, value))
                {
                    _isAllSelected = value;
                    Notify("IsAllSelected");
                }
            }
        }

        private bool _isAllSelectedEnable;
        /// <summary>
        /// False after a fill with an empty list and true after any non-empty one.
        /// </summary>
        public bool IsAllSelectedEnable
        {
            get { return _isAllSelectedEnable; }
            set
            {
                if (!object.Equals(_isAllSelectedEnable, value))
                {
                    _isAllSelectedEnable = value;
                    Notify("IsAllSelectedEnable");
                }
            }
        }

        /// <summary>
        /// Cleared at the start of each fill; rows are added from the worker through the main
        /// window's thread.
        /// </summary>
        public ObservableCollection<LogicDataViewModel> DataCollection { get; set; }

        #endregion

        #region command

        private DelegateCommand _selectedAllCmd;
        public ICommand SelectedAllCmd
        {
            get { return _selectedAllCmd ?? (_selectedAllCmd = new DelegateCommand(SelectedAll)); }
        }

        private DelegateCommand _selectedSingleCmd;
        public ICommand SelectedSingleCmd
        {
            get { return _selectedSingleCmd ?? (_selectedSingleCmd = new DelegateCommand(SelectedSingle)); }
        }

        /// <summary>
        /// A null (mixed) state is first turned into false, so select-all from mixed unchecks every
        /// row. The recheck at the end then recomputes the state and raises CheckChanged.
        /// </summary>
        private void SelectedAll(object o)
        {
            if (!_isAllSelected.HasValue)
            {
                IsAllSelected = false;
            }

            foreach (var item in DataCollection)
            {
                // _isAllSelected cannot be null here because of the step above; the test only
                // guards the cast.
                if (_isAllSelected != null)
                {
                    item.IsChecked = (bool)_isAllSelected;
                }
            }

            ResetAllSelectState();
        }

        /// <summary>
        /// 当选择了单个DataRow，判断是否需要更改所有Data选择状态
        /// </summary>
        /// <param name="o"></param>
        private void SelectedSingle(object o)
        {
            // Compares each row's IsChecked with the first row's. For example, true,true,false
            // gives null and true,true gives true. A null first value gives null as soon as a
            // second row exists. With zero rows the loop is skipped and the state becomes true;
            // with one row it becomes that row's value.
            bool? firstItem = true;
            bool isAllConsistent = true;

            for (var index = 0; index < DataCollection.Count; index++)
            {
                if (index == 0)
                {
                    firstItem = DataCollection[index].IsChecked;
                    continue;
                }

                if (firstItem != DataCollection[index].IsChecked || firstItem == null)
                {
                    IsAllSelected = null;
                    isAllConsistent = false;
                    break;
                }
            }

            if (isAllConsistent)
            {
                IsAllSelected = firstItem;
            }

            // Raised whether or not the select-all state changed, so owners can requery their
            // commands after any click.
            if (CheckChanged != null)
            {
                CheckChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 重设All状态
        /// </summary>
        public void ResetAllSelectState()
        {
            // Public entry used by SelectedAll and by owners after rows change outside a click.
            SelectedSingle(null);
        }

        #endregion

        /// <summary>
        /// Creates the empty row stores; only AnalysisRowConfig fills them.
        /// </summary>
        public LogicConfigGridViewModel(DataGrid view, Uri uri)
        {
            BaseGridView = view;
            DataCollection = new ObservableCollection<LogicDataViewModel>();
            RowDictionary = new Dictionary<Uri, LogicDataViewModel>();
        }

        /// <summary>
        /// 填充DataGrid的内容
        /// </summary>
        /// <param name="contentList"></param>
        public void FillDataGridContent(List<ParameterConfig> contentList)
        {
            // Rows are rebuilt asynchronously, so DataCollection may still be empty when this
            // method returns.
            DataCollection.Clear();

            IsAllSelectedEnable = contentList.Count > 0;

            #region 分解配置数据

            AnalysisRowConfig(contentList);

            #endregion

            // Computed from the config data rather than the rows, which may not exist yet. No
            // skipped entries gives true and all skipped gives false; anything in between gives
            // null. For example, 2 of 5 skipped gives null. An empty list has zero skipped and so
            // gives true.
            var selectedCount = contentList.Count(o => o.SkipToWrite);
            if (selectedCount == 0)
            {
                IsAllSelected = true;
            }
            else if (selectedCount == contentList.Count)
            {
                //未选中
                IsAllSelected = false;
            }
            else
            {
                IsAllSelected = null;
            }

            // Raised once here so command states follow the new contents even before any row
            // arrives.
            if (CheckChanged != null)
                CheckChanged(this, EventArgs.Empty);
        }

        private void AnalysisRowConfig(List<ParameterConfig> contentList)
        {
            //当前线程的参数格式化语言环境
            var currentCulture = Thread.CurrentThread.CurrentCulture;
            var currentUiCulture = Thread.CurrentThread.CurrentUICulture;
            //待更新数据首先计算解析，然后再slot填入
            if (contentList.Count > 0)
            {
                #region

                // Reapplies the captured cultures on the worker thread, so rows built there format
                // values as the calling thread would.
                ThreadPool.QueueUserWorkItem((o) =>
                {
                    Thread.CurrentThread.CurrentCulture = currentCulture;
                    Thread.CurrentThread.CurrentUICulture = currentUiCulture;
                    foreach (var config in contentList)
                    {
                        // The as-cast yields null for entries that are not LogicChartConfig, and
                        // that null is passed to the row constructor.
                        var funcObj = config as LogicChartConfig;
                        var recordItem = new LogicDataViewModel(funcObj) { ClickCmd = SelectedSingleCmd };
                        // The grid is bound to DataCollection, so rows are added on the main
                        // window's thread.
                        ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () => DataCollection.Add(recordItem), true);
                        // Written from the worker thread and keyed by config Uri; Dictionary.Add
                        // throws if two entries share a Uri.
                        RowDictionary.Add(config.Uri, recordItem);
                    }

                    // Raised on the worker thread, not the UI thread, after every row has been
                    // passed to ThreadTransform.Invoke.
                    if (AnalysisComplete != null)
                        AnalysisComplete(this, null);

                });
                //正在创建列表...
                PromptService.ShowExceptShade(null, Resources.Prompt_CreatingGrid, null, true);
                #endregion
            }
            else
            {
                // With no configs nothing is queued, and AnalysisComplete is raised at once on the
                // calling thread.
                if (AnalysisComplete != null)
                    AnalysisComplete(this, null);
            }
        }

        /// <summary>
        /// 保存修正, 清除各行的编辑状态
        /// </summary>
        public void Save()
        {
            // Only clears each row's edit flag; no config data is written here.
            foreach (var kv in RowDictionary)
            {
                kv.Value.IsEdited = false;
            }
        }

        /// <summary>
        /// 保存时，检查配置的错误，如果有错误，就提示不能保存
        /// </summary>
        /// <returns>返回错误项的Uri列表</returns>
        public IList<Uri> CheckErrors()
        {
            IList<Uri> result = new List<Uri>();
            // Collects the RecordUri of each row flagged IsError; an empty list means no row
            // reported an error.
            foreach (var row in RowDictionary.Values)
            {
                if (row.IsError)
                {
                    result.Add(row.RecordUri);
                }
            }

            return result;
        }

        /// <summary>
        /// 配置项属性发生改变，事件的响应
        /// </summary>
        public void LogicConfigChanged(object sender, ConfigPropertyChangedEventArgs arg)
        {
            // Events for Uris that have no row, for example before the worker has added that row,
            // are ignored.
            if (RowDictionary.ContainsKey(arg.ConfigUri))
            {
                var row = RowDictionary[arg.ConfigUri];
                if (row != null)
                    ChangeRecordProperty(row, arg.PropertyName);
            }
        }
        /// <summary>
        /// 当属性改变时，实时改变相应UI的界面
        /// </summary>
        /// <param name="item"></param>
        /// <param name="property"></param>
        private void ChangeRecordProperty(LogicDataViewModel item, string property)
        {
            // Runs on the main window's thread because the rows sit in the grid-bound collection.
            // Only ChartName and ChartFileBytes changes are copied to the row; other property
            // names do nothing.
            ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () =>
            {
                var funcConfig = ChangedConfig(item.RecordUri);
                var logicConfig = funcConfig as LogicChartConfig;
                if (funcConfig != null && logicConfig != null)
                {
                    //名称改变
                    if (property == "ChartName")
                    {
                        item.DevEditName(logicConfig.ChartName);
                    }
                    else if (property == "ChartFileBytes")
                    {
                        item.ChartFileBytes = logicConfig.ChartFileBytes;
                    }
                }
            }, true);
        }

        private ParameterConfig ChangedConfig(Uri uri)
        {
            // ConfigFile Uris are read from the offline store and every other Uri from the online
            // one.
            if (uri.HostKind == Uri.UriHostKind.ConfigFile)
            {
                return OfflineConfigService.GetConfigData(uri);
            }
            else
            {
                return OnlineConfigService.GetConfigData(uri);
            }
        }

        /// <summary>
        /// 重设记录内容,逻辑配置图不清空
        /// </summary>
        public void ResetAllData()
        {
            foreach (var item in DataCollection)
            {
                item.ClearData();
            }
        }

        public override void RefreshView()
        {

        }
    }
}
