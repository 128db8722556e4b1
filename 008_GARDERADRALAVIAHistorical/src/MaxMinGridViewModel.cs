/*
 * Builds a read-only grid with one row per parameter group: column 0 holds the group name and each
 * later column holds one sub-parameter's value, with the unit appended for numeric ones.
 * TransformData walks the parameter list, on a thread-pool thread when it has more than 20
 * entries. AnalysisRowConfig passes each GroupConfig to AnalysisGroupConfig, which builds the row
 * and registers it in DataCollection, RowDictionary and rowGroupConfigs. When that finishes,
 * AnalysisComplete is raised and its handler renumbers the rows through ResetIndex. Later,
 * ParameterConfigChanged finds the row that holds a changed config and updates its cell text or
 * visibility on the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Controls;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.ControlLibrary;
using System.Windows;
using System.Windows.Threading;
using GARDERA.ZENRIREX.Framework.Presentation;
using ThreadTransform = GARDERA.DRALAVIA.EasyConfig.ThreadTransform;
using System.Threading;
using GARDERA.DRALAVIA.Historical.Properties;
using GARDERA.ZENRIREX.Framework;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.Historical
{
    public class MaxMinGridViewModel : BaseGridViewModel
    {
        /// <summary>
        /// 创建网格完成时触发的事件
        /// </summary>
        public event EventHandler AnalysisComplete;

        /// <summary>
        /// Group config that each row was built from.
        /// </summary>
        private readonly Dictionary<RowDataViewModel, GroupConfig> rowGroupConfigs = new Dictionary<RowDataViewModel, GroupConfig>();

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="view">数据网格控件</param>
        /// <param name="uri">标识网格内容的Id</param>
        public MaxMinGridViewModel(BaseGridView view, Uri uri)
            : base(view, uri)
        {
            // The resource merge below reads the view back through BaseGridView, so the property
            // is set first.
            base.BaseGridView = view;
            // The dictionary is merged into the grid view's own resources, so resource lookups
            // made from that view include whatever it defines.
            ResourceDictionary resourceDictionary = new ResourceDictionary()
            {
                Source = new System.Uri("GARDERA.DRALAVIA.Historical;component/Src/UI/UIHelper/Recources/SelectorResources.xaml", System.UriKind.RelativeOrAbsolute)
            };
            this.BaseGridView.Resources.MergedDictionaries.Add(resourceDictionary);

            // This subscription is made in the constructor, before any outside subscriber, so on
            // every AnalysisComplete this handler runs first and schedules ResetIndex.
            this.AnalysisComplete += OnAnalysisComplete;
        }

        /// <summary>
        /// 创建数据网格的列
        /// </summary>
        /// <param name="headlist">列头信息列表</param>
        /// <param name="sortList">排序信息列表</param>
        protected override void CreateColumn(List<DatagridHeader> headlist, List<string> sortList)
        {
            // Column i binds to CellCollection[i], which matches the cell order built in
            // AnalysisGroupConfig: index 0 is the group name and index k is sub-config k-1. For
            // example, with three headers the columns bind CellCollection[0] through
            // CellCollection[2], so headlist must follow the same order.
            for (int i = 0; i < headlist.Count; i++)
            {
                TemplateBoundColumn col = new TemplateBoundColumn();
                // Only the last column takes a star width and stretches over the leftover space;
                // the others are fixed at 200, and no column can shrink below 150.
                if (i == (headlist.Count - 1))
                {
                    DataGridLength width = new DataGridLength(1, DataGridLengthUnitType.Star);
                    col.Width = width;
                }
                else
                {
                    col.Width = 200;
                }
                col.MinWidth = 150;
                col.Header = headlist[i].HeaderDesc;
                col.IsReadOnly = true;
                col.Binding = new Binding(string.Format("CellCollection[{0}]", i));
                col.ElementTemplateName = "ColumnTextBlockTemple";
                BaseGridView.DataGrid.Columns.Add(col);
            }
        }

        /// <summary>
        /// 数据转换
        /// </summary>
        /// <param name="contentList">参数配置列表</param>
        protected override void TransformData(List<ParameterConfig> contentList)
        {
            // The caller's cultures are captured here so the worker thread below can be set to
            // match them, which keeps resource strings and formatting the same as on the caller.
            var currentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            var currentUiCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;

            // Existing rows are cleared before any new rows are added, on both the background path
            // and the direct path.
            this.DataCollection.Clear();
            // A list of more than 20 configs is analysed on a pool thread while a shade prompt is
            // shown; 20 or fewer are analysed synchronously. For example, 21 configs take the
            // background path and 20 do not.
            if (contentList.Count > 20)
            {
                ThreadPool.QueueUserWorkItem((o) =>
                    {
                        Thread.CurrentThread.CurrentCulture = currentCulture;//保持线程间资源设置的一致
                        Thread.CurrentThread.CurrentUICulture = currentUiCulture;

                        this.AnalysisRowConfig(contentList, null);
                        if (this.AnalysisComplete != null)
                        {
                            this.AnalysisComplete(this, null);
                        }
                    });
                // QueueUserWorkItem returns at once, so the shade may appear while the worker is
                // already building rows.
                PromptService.ShowShade(null, Resources.Prompt_CreatingGrid);
            }
            else
            {
                this.AnalysisRowConfig(contentList, null);
                if (this.AnalysisComplete != null)
                {
                    this.AnalysisComplete(this, null);
                }
            }
        }

        /// <summary>
        /// 分析参数配置，创建显示网格的列
        /// </summary>
        /// <param name="contentList">参数配置列表</param>
        /// <param name="parentRow">上级数据行</param>
        /// <param name="level">参数所在层级结构关系值，值越大表示套的层级越高</param>
        protected override void AnalysisRowConfig(IList<ParameterConfig> contentList, RowDataViewModel parentRow, int level = 0)
        {
            Action parametersConfigIterator = null;
            for (int i = 0; i < contentList.Count; ++i)
            {
                // Each config's analysis is handed to ThreadTransform.Invoke with the main window,
                // the same way OnAnalysisComplete runs ResetIndex, instead of running directly on
                // the current thread.
                ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, parametersConfigIterator = () =>
                {
                    Type type = contentList[i].GetType();
                    // The switch compares the exact runtime type name, so only classes named
                    // GroupConfig produce rows; any other type, including a subclass of
                    // GroupConfig, is skipped.
                    switch (type.Name)
                    {
                        case "GroupConfig":
                            // The position i + 1 becomes the row's 1-based index, so the third
                            // config gets "3".
                            RowDataViewModel rowData = this.AnalysisGroupConfig(contentList[i], parentRow, i + 1, level);
                            // A row with a parent is also added to the parent's
                            // SubRowDataViewModels and its index text is cleared. With a null
                            // parent, as TransformData passes, the row keeps its number.
                            if (rowData != null && parentRow != null)
                            {
                                parentRow.SubRowDataViewModels.Add(rowData);
                                rowData.Index = "";
                            }
                            break;
                        default:
                            break;
                    }
                }, true);
            }
        }

        /// <summary>
        /// 分析参数组配置，同时将分析的参数子配置也放入网格中需要显示
        /// </summary>
        /// <param name="config">参数组配置</param>
        /// <param name="parent">上级数据行</param>
        /// <param name="index">索引值</param>
        /// <param name="level">参数所在层级结构关系值，值越大表示套的层级越高</param>
        /// <returns>返回参数组对应的数据行</returns>
        private RowDataViewModel AnalysisGroupConfig(ParameterConfig config, RowDataViewModel parent, int index, int level)
        {
            // A config that is not a GroupConfig returns null and adds nothing.
            GroupConfig groupConfig = config as GroupConfig;
            RowDataViewModel rowData = null;
            if (groupConfig != null)
            {
                try
                {
                    rowData = new RowDataViewModel(groupConfig.Uri, parent) { Level = level };
                    if (index > 0)
                    {
                        rowData.Index = index.ToString();
                    }
                    // Cell 0 holds the group name, which column 0 in CreateColumn binds to.
                    TextBlockViewModel nameColume = new TextBlockViewModel(groupConfig.Uri, rowData, 0)
                    {
                        ContentStr = groupConfig.Name
                    };
                    rowData.CellCollection.Add(nameColume);
                    // Sub-config i goes into cell i + 1, so the cell position, the column index
                    // given to TextBlockViewModel and the binding path all line up.
                    for (int i = 0; i < groupConfig.SubConfigs.Count; i++)
                    {
                        var param = groupConfig.SubConfigs[i];
                        if (param is NumericalConfig)
                        {
                            var numParam = param as NumericalConfig;
                            // A numeric value has its unit appended directly, so a value of 12.5
                            // with unit V shows as "12.5V"; other configs show Value unchanged.
                            var column = new TextBlockViewModel(param.Uri, rowData, i + 1)
                            {
                                ContentStr = numParam.Value + numParam.Unit
                            };
                            rowData.CellCollection.Add(column);
                        }
                        else
                        {
                            var column = new TextBlockViewModel(param.Uri, rowData, i + 1)
                            {
                                ContentStr = param.Value
                            };
                            rowData.CellCollection.Add(column);
                        }
                    }
                    // The row is added to DataCollection first and its visibility is set next.
                    // Only then is it registered under its Uri in RowDictionary and in
                    // rowGroupConfigs, which is how ParameterConfigChanged and
                    // ChangeRecordProperty find it later.
                    DataCollection.Add(rowData);
                    SetAllRowState(rowData, groupConfig);
                    RowDictionary.Add(groupConfig.Uri, rowData);
                    rowGroupConfigs[rowData] = groupConfig;
                }
                catch (Exception ex)
                {
                    // Any exception while building is shown to the user and its stack trace is
                    // logged. Whatever row was created before the exception is still returned, so
                    // the caller may attach it to its parent.
                    PromptService.ShowExceptionMessageBox(Resources.Prompt_Warn, ex.Message, MessageBoxButton.OK, MessageImage.Warn);
                    LoggingService.Warn(ex.StackTrace);
                }
            }
            return rowData;
        }

        /// <summary>
        /// 设置网格行的状态
        /// </summary>
        /// <param name="row">网格行对象</param>
        /// <param name="config">参数组配置</param>
        private void SetAllRowState(RowDataViewModel row, GroupConfig config)
        {
            // If either the row or the config is null, the row is left untouched.
            if (row != null && config != null)
            {
                // All returns true for a group with no sub-configs, so an empty group counts as
                // visible. A single Disable or Hidden sub-config makes the result false.
                var result = config.SubConfigs.All(subConfig => subConfig.State != ConfigableState.Disable && subConfig.State != ConfigableState.Hidden);
                if (result)
                {
                    row.IsVisibility = true;
                    row.CanVisible = true;
                }
                else
                {
                    // Only CanVisible is cleared here; IsVisibility keeps whatever value it
                    // already had.
                    row.CanVisible = false;
                }
            }
        }

        /// <summary>
        /// 处理参数配置发生变化的事件
        /// </summary>
        /// <param name="sender">事件触发源</param>
        /// <param name="arg">事件触发参数</param>
        public override void ParameterConfigChanged(object sender, ConfigPropertyChangedEventArgs arg)
        {
            ParameterConfig config = sender as ParameterConfig;
            if (config != null)
            {
                // Only the first row whose Contains matches arg.ConfigUri is updated, because the
                // loop breaks after it. The update uses the sender config and the property name.
                foreach (var item in RowDictionary.Values)
                {
                    if (item.Contains(arg.ConfigUri))
                    {
                        ChangeRecordProperty(item, config, arg.PropertyName);
                        break;
                    }
                }
            }
        }

        private void ChangeRecordProperty(RowDataViewModel item, ParameterConfig config, string property)
        {
            // The update is passed to ThreadTransform.BeginInvoke on the grid view, so it may be
            // applied after this method returns.
            ThreadTransform.BeginInvoke(BaseGridView, () =>
                {
                    // A change to the row's own group config is handled here: Name rewrites cell
                    // 0, and State recomputes visibility and then renumbers. Any other group
                    // property is ignored.
                    if (config is GroupConfig && item.RecordUri == config.Uri)
                    {
                        if (property == "Name")
                        {
                            if (item.CellCollection.Count >= 1)
                            {
                                var cell = item.CellCollection[0] as TextBlockViewModel;
                                if (cell != null)
                                {
                                    cell.ContentStr = config.Name;
                                }
                            }
                        }
                        else if (property == "State")
                        {
                            this.SetAllRowState(item, config as GroupConfig);
                            this.ResetIndex();
                        }
                    }
                    else
                    {
                        // Otherwise the change belongs to a sub-config, so each cell whose
                        // RecordUri equals the config's Uri is updated. A Value change is
                        // formatted the same way as in AnalysisGroupConfig.
                        foreach (var cell in item.CellCollection)
                        {
                            var column = cell as TextBlockViewModel;
                            if (column != null && column.RecordUri == config.Uri)
                            {
                                if (property == "Value")
                                {
                                    var numConfig = config as NumericalConfig;
                                    if (numConfig != null)
                                    {
                                        column.ContentStr = numConfig.Value + numConfig.Unit;
                                    }
                                    else
                                    {
                                        column.ContentStr = config.Value;
                                    }
                                }
                                else if (property == "State")
                                {
                                    // config here is a sub config, so the row's own group config
                                    // is used to recompute its state.
                                    GroupConfig rowGroup;
                                    // A row missing from rowGroupConfigs is still renumbered, but
                                    // its visibility flags are left as they were.
                                    if (rowGroupConfigs.TryGetValue(item, out rowGroup))
                                    {
                                        this.SetAllRowState(item, rowGroup);
                                    }
                                    this.ResetIndex();
                                }
                            }
                        }
                    }
                }, true);
        }

        /// <summary>
        /// 参数解析完成，进行网格重排
        /// </summary>
        /// <param name="sender">事件触发对象</param>
        /// <param name="arg">事件参数</param>
        private void OnAnalysisComplete(object sender, EventArgs arg)
        {
            // ResetIndex goes through the main window because AnalysisComplete may be raised from
            // the pool thread that TransformData uses.
            ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, new Action(this.ResetIndex), true);
        }
    }
}
