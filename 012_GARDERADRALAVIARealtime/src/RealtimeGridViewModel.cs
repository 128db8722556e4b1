/*
 * Builds and updates a read-only two-column grid of parameter rows, one cell for the name and one
 * for the value, from a list of ParameterConfig objects. TransformData clears the displayed rows
 * and runs AnalysisRowConfig, either inline or on a thread-pool thread for lists of more than 20
 * items, then raises AnalysisComplete so the row indices are renumbered on the main window.
 * AnalysisConfig picks a builder by the config's runtime type name; each builder creates a row
 * with its cells and registers it in RowDictionary under the config's Uri, and group-like builders
 * also create sub rows and leave the row collapsed. Later changes arrive through
 * ParameterConfigChanged, which finds the row by Uri and lets ChangeRecordProperty rewrite its
 * cells on the view's dispatcher. RowExpand shows or hides sub rows in DataCollection, and
 * ResetDefault and ResetCurrentValue walk RowDictionary to overwrite the value cells.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GARDERA.DRALAVIA.ControlLibrary;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.Realtime.Properties;
using GARDERA.ZENRIREX.Framework;
using GARDERA.ZENRIREX.Framework.Presentation;
using ThreadTransform = GARDERA.DRALAVIA.EasyConfig.ThreadTransform;
using System.Linq;


 

namespace GARDERA.DRALAVIA.Realtime
{
	/// <summary>
	/// DataGrid的DataContext
	/// </summary>
	public class RealtimeGridViewModel : BaseGridViewModel
	{
        #region    构造函数与相关

        /// <summary>
        /// 对象构造函数
        /// </summary>
        /// <param name="view"></param>
        public RealtimeGridViewModel(BaseGridView view, EasyConfig.Uri uri)
            : base(view, uri)
        {
            // Merges a XAML resource dictionary into the view's resources, so later lookups by key
            // on BaseGridView.Resources, such as the column templates, can resolve against it.
            var uriSource = new System.Uri("GARDERA.DRALAVIA.Realtime;component/Src/UI/UIHelper/Recources/SelectorResources.xaml", UriKind.RelativeOrAbsolute);
            var dic = new ResourceDictionary() { Source = uriSource };
            BaseGridView.Resources.MergedDictionaries.Add(dic);

            // The class handles its own events, so every raise of AnalysisRowComplete or
            // AnalysisComplete also runs the handlers further down.
            AnalysisRowComplete += OnAnalysisRowComplete;
            AnalysisComplete += OnAnalysisComplete;
        }
        #endregion

        #region 浏览模式


        /// <summary>
        /// 解析行配置完成事件
        /// </summary>
        public event EventHandler<AnalysisRowCompleteArg> AnalysisRowComplete;


        /// <summary>
        /// 分析完成事件
        /// </summary>
        public event EventHandler AnalysisComplete;



        /// <summary>
        /// 构造列视图
        /// </summary>
        protected override void CreateColumn(List<DatagridHeader> headlist,List<string> sortList = null)
        {
            // Adds one template column per header. Every column is 200 wide except the last, which
            // takes the remaining width with a star size, and all columns keep a minimum of 150;
            // three headers give widths 200, 200 and 1*.
            for (var i = 0; i < headlist.Count; i++)
            {
                var column = new DataGridTemplateColumn();
                if (i == headlist.Count - 1)
                {
                    var width = new DataGridLength(1, DataGridLengthUnitType.Star);
                    column.Width = width;
                }
                else
                {
                    column.Width = 200;
                }
                column.MinWidth = 150;
                column.Header = headlist[i].HeaderDesc;
                // The column index picks the visuals: column 0 gets a fixed cell template, column
                // 1 gets a template selector, and any later column gets null for both.
                column.CellTemplate = SetColumnTemple(i);
                column.CellTemplateSelector = SetColumnTemplateSelector(i);
                BaseGridView.DataGrid.Columns.Add(column);
            }
        }

        /// <summary>
        /// 解析配置
        /// </summary>
        protected override void TransformData(List<ParameterConfig> contentList)
        {
            // Empties the displayed rows before rebuilding, so a second call does not append to
            // the previous grid.
            DataCollection.Clear();

            //固化当前culture
            var currentculture = Thread.CurrentThread.CurrentCulture;
            var currentUiCulture = Thread.CurrentThread.CurrentUICulture;

            // More than 20 configs are built on a pool thread behind a shade prompt, and 20 or
            // fewer are built on the calling thread. In both paths AnalysisRowConfig still
            // marshals each top-level item onto the main window.
            if (contentList.Count > 20)
            {
                WaitCallback createGrid = o =>
                {
                    // Pool threads do not take on the caller's culture, so both cultures are set
                    // before any row text is produced.
                    Thread.CurrentThread.CurrentCulture = currentculture;
                    Thread.CurrentThread.CurrentUICulture = currentUiCulture;
                    AnalysisRowConfig(contentList);

                    // AnalysisComplete is raised with null EventArgs once all rows exist.
                    // OnAnalysisComplete then renumbers the rows on the main window.
                    if (AnalysisComplete != null)
                    {
                        AnalysisComplete(this, null);
                    }
                };
                // QueueUserWorkItem returns at once, so the shade is shown while the rows are
                // still being built in the background.
                ThreadPool.QueueUserWorkItem(createGrid);

                PromptService.ShowShade(null,
                    Resources.Prompt_CreatingGrid, null);
            }
            else
            {
                AnalysisRowConfig(contentList);

                if (AnalysisComplete != null)
                {
                    AnalysisComplete(this, null);
                }
            }

        }

        /// <summary>
        /// 封装逐个配置遍历
        /// </summary>
        /// <param name="contentList"></param>
        /// <param name="parentRow"></param>
        protected override void AnalysisRowConfig(IList<ParameterConfig> contentList, [Optional] RowDataViewModel parentRow,
            int level = 0)
        {
            // Numbering starts at 1 and advances only after an Enable config, so rows in other
            // states do not use up a number. For states Enable, Hidden and Enable the rows receive
            // 1, 2 and 2; ResetIndex renumbers them later.
            var index = 1;
            for (var i = 0; i < contentList.Count; i++)
            {
                // Above level zero the item is analysed on the current thread. At level zero each
                // item is marshalled to the main window's thread, because building a row adds to
                // UI-bound collections and may change column visibility.
                if (level > 0)
                {
                    AnalysisConfig(contentList[i], parentRow, index, level);
                    if (contentList[i].State == ConfigableState.Enable)
                    {
                        index++;
                    }
                }
                else
                {
                    // The lambda reads the loop variables i and index directly, so the invoke has
                    // to finish before the loop moves on to the next item.
                    ThreadTransform.Invoke(WorkbenchSingleton.MainWindow,
                    () =>
                    {
                        AnalysisConfig(contentList[i], parentRow, index, level);
                        if (contentList[i].State == ConfigableState.Enable)
                        {
                            index++;
                        }
                    }, true);
                }

            }
        }

        /// <summary>
        /// 遍历行配置
        /// </summary>
        private void AnalysisConfig(ParameterConfig config, [Optional] RowDataViewModel parentRow, int index, int level = 0)
        {
            // Dispatch uses the runtime type's simple name, not type tests, so a derived class
            // with another name falls through to AnalysisCommonConfig. VectorConfig produces no
            // row at all.
            var type = config.GetType();
            RowDataViewModel row = null;
            switch (type.Name)
            {
                case "NumericalConfig":
                    row = AnalysisNumericalConfig(config, parentRow, index, level);
                    break;
                case "EnumerableConfig":
                    row = AnalysisEnumerableConfig(config, parentRow, index, level);
                    break;
                case "StateConfig":
                    row = AnalysisStateConfig(config, parentRow, index, level);
                    // Column 0 is the first column built by CreateColumn. It is made visible
                    // whenever a row that can have sub rows appears.
                    BaseGridView.DataGrid.Columns[0].Visibility = Visibility.Visible;
                    break;
                case "GroupConfig":
                    row = AnalysisGroupConfig(config, parentRow, index, level);
                    BaseGridView.DataGrid.Columns[0].Visibility = Visibility.Visible;
                    break;
                case "ExtendEnumerableConfig":
                    row = AnalysisEnumerableGroupConfig(config, parentRow, index, level);
                    BaseGridView.DataGrid.Columns[0].Visibility = Visibility.Visible;
                    break;
                case "VectorConfig":
                    break;
                default:
                    row = AnalysisCommonConfig(config, parentRow, index, level);
                    break;
            }
            // The row is null for VectorConfig, when a builder caught an exception before creating
            // the row, or when AnalysisStateConfig rejected the bit string.
            if (row != null)
            {
                // Each row is wired to RowExpand so that toggling it inserts or removes its sub
                // rows in DataCollection.
                row.RowExpand += RowExpand;
                //配置是否可见
                //如果是子行，添加到子行集合，否则添加到显示列表
                if (parentRow != null)
                {
                    // A child row gets an empty index and stays out of DataCollection; RowExpand
                    // shows it only when its parent is expanded.
                    parentRow.SubRowDataViewModels.Add(row);
                    row.Index = "";
                }
                else
                {
                    DataCollection.Add(row);
                    // Only top-level rows get SetRowState from their own config; child rows added
                    // above skip it.
                    SetRowState(row, config);
                }

            }
        }


        /// <summary>
        /// 解析数值型行配置
        /// </summary>
        private RowDataViewModel AnalysisNumericalConfig(ParameterConfig config, RowDataViewModel parent, int index, int level = 0)
        {
            // Builds a plain row: cell 0 holds the name and cell 1 holds Value followed by Unit,
            // so Value "5" with Unit "V" shows "5V".
            var numerial = config as NumericalConfig;
            RowDataViewModel row = null;
            if (numerial != null)
            {

                try
                {
                    //创建行
                    row = new RowDataViewModel(numerial.Uri, parent) { Level = level };
                    // Only a positive index is written; otherwise the row's Index stays as the
                    // constructor left it.
                    if (index > 0)
                    {
                        row.Index = index.ToString();
                    }
                    //参数名称
                    var columnViewModel1 = new TextBlockViewModel(numerial.Uri, row, 0)
                    {
                        ContentStr = numerial.Name
                    };
                    row.CellCollection.Add(columnViewModel1);

                    //参数值
                    var columnViewModel2 = new TextBlockViewModel(numerial.Uri, row, 1)
                    {
                        ContentStr = numerial.Value +numerial.Unit
                    };
                    row.CellCollection.Add(columnViewModel2);

                    // The row is registered by Uri so ParameterConfigChanged can find it later. If
                    // this Add throws, the catch below still returns the row that was already
                    // built.
                    RowDictionary.Add(numerial.Uri, row);
                }
                catch (Exception ex)
                {

                    // Any failure while building the row is shown as a warning and its stack trace
                    // is logged, so one bad config does not stop the rest of the list.
                    PromptService.ShowExceptionMessageBox(
                        Resources.Prompt_Warn, ex.Message,
                        MessageBoxButton.OK, MessageImage.Warn);
                    LoggingService.Warn(ex.StackTrace);
                }

            }
            return row;
        }
        /// <summary>
        /// 解析枚举类型行配置
        /// </summary>
        /// <param name="config"></param>
        /// <param name="parent"></param>
        /// <param name="index"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        private RowDataViewModel AnalysisEnumerableConfig(ParameterConfig config, RowDataViewModel parent, int index, int level = 0)
        {
            // Builds an EnumerableConfig row the same way as a numerical row, with cell 1 holding
            // Value followed by Unit.
            var numerial = config as EnumerableConfig;
            RowDataViewModel row = null;
            if (numerial != null)
            {

                try
                {
                    //创建行
                    row = new RowDataViewModel(numerial.Uri, parent) { Level = level };
                    if (index > 0)
                    {
                        row.Index = index.ToString();
                    }
                    //参数名称
                    var columnViewModel1 = new TextBlockViewModel(numerial.Uri, row, 0)
                    {
                        ContentStr = numerial.Name
                    };
                    row.CellCollection.Add(columnViewModel1);

                    //参数值
                    var columnViewModel2 = new TextBlockViewModel(numerial.Uri, row, 1)
                    {
                        ContentStr =  numerial.Value + numerial.Unit
                    };
                    row.CellCollection.Add(columnViewModel2);

                    RowDictionary.Add(numerial.Uri, row);
                }
                catch (Exception ex)
                {

                    PromptService.ShowExceptionMessageBox(
                        Resources.Prompt_Warn, ex.Message,
                        MessageBoxButton.OK, MessageImage.Warn);
                    LoggingService.Warn(ex.StackTrace);
                }

            }
            return row;
        }
        /// <summary>
        /// 解析状态型行配置
        /// </summary>
        private RowDataViewModel AnalysisStateConfig(ParameterConfig config, RowDataViewModel parent, int index, int level = 0)
        {
            // A state config becomes an expander row whose own value cell is empty; the meaning of
            // its bits is shown as one sub row per BitFunction entry.
            var state = config as StateConfig;
            RowDataViewModel row = null;
            if (state != null)
            {
                try
                {
                    //创建行
                    row = new ExpanderRowViewModel(state.Uri, parent) { Level = level };
                    if (index > 0)
                    {
                        row.Index = index.ToString();
                    }
                    //参数名称
                    var columnViewModel1 = new TextBlockViewModel(state.Uri, row, 0)
                    {
                        ContentStr = state.Name
                    };
                    row.CellCollection.Add(columnViewModel1);
                    var columnViewModel2 = new TextBlockViewModel(state.Uri, row, 1)
                    {
                        ContentStr = ""
                    };
                    row.CellCollection.Add(columnViewModel2);

                    // The row is registered before the bit check below, so a rejected bit string
                    // leaves it in RowDictionary even though null is returned.
                    RowDictionary.Add(state.Uri, row);

                    //创建子行
                    if (state.Value.Length < state.BitFunction.Count)
                    {
                        PromptService.ShowExceptionMessageBox(
                            Resources.Prompt_Warn, Resources.Prompt_ValueUnCorrespond,
                            MessageBoxButton.OK, MessageImage.Warn);
                        return null;
                    }

                    
                    //获得有效位的位置
                    var bitkeys = state.BitFunction.Keys.ToList();
                    // Keys are sorted ascending so the sub rows follow bit position. Each key is
                    // used as a character offset into Value, where "0" means off and any other
                    // character means on: Value "0110" with keys 1 and 3 gives on, then off. A key
                    // beyond the string's end makes Substring throw, which the catch below
                    // reports.
                    bitkeys.Sort();
                    for (var i = 0; i < bitkeys.Count; i++)
                    {
                        var valueValid = state.Value.Substring((int)bitkeys[i], 1);
                        var sate = valueValid == "0" ? false : true;
                        // Each bit sub row is created one level deeper and receives this method's
                        // parent argument, not the new row, as its parent.
                        var rowSub = AnalysisStateSubConfig(state, parent, state.BitFunction[bitkeys[i]], sate, level + 1);
                        if (rowSub != null)
                        {
                            row.SubRowDataViewModels.Add(rowSub);
                        }
                    }

                    // The row starts collapsed, so its sub rows are not in DataCollection until
                    // RowExpand inserts them.
                    row.IsExpand = false;
                }
                catch (Exception ex)
                {
                    PromptService.ShowExceptionMessageBox(
                        Resources.Prompt_Warn, ex.Message,
                        MessageBoxButton.OK, MessageImage.Warn);
                    LoggingService.Warn(ex.StackTrace);
                }
            }
            return row;
        }
        /// <summary>
        /// 解析分组型行配置
        /// </summary>
        private RowDataViewModel AnalysisGroupConfig(ParameterConfig config, RowDataViewModel parent, int index, int level = 0)
        {

            // A group becomes an expander row with a name cell and an empty value cell; its
            // children are built by recursing into AnalysisRowConfig with this row as their
            // parent.
            var group = config as GroupConfig;
            RowDataViewModel row = null;
            if (group != null)
            {
                try
                {
                    //创建行
                    row = new ExpanderRowViewModel(group.Uri, parent) { Level = level };
                    if (index > 0)
                    {
                        row.Index = index.ToString();
                    }
                    //参数名称
                    var columnViewModel1 = new TextBlockViewModel(group.Uri, row, 0)
                    {
                        ContentStr = group.Name
                    };
                    row.CellCollection.Add(columnViewModel1);
                    //参数值
                    var columnViewModel2 = new TextBlockViewModel(group.Uri, row, 1);
                    row.CellCollection.Add(columnViewModel2);

                    RowDictionary.Add(group.Uri, row);

                    //创建子行
                    AnalysisRowConfig(group.SubConfigs, row);
                    row.IsExpand = false;
                }
                catch (Exception ex)
                {
                    PromptService.ShowExceptionMessageBox(
                        Resources.Prompt_Warn, ex.Message,
                        MessageBoxButton.OK, MessageImage.Warn);
                    LoggingService.Warn(ex.StackTrace);
                }
            }
            return row;
        }
        /// <summary>
        /// 解析枚举分组型行配置
        /// </summary>
        private RowDataViewModel AnalysisEnumerableGroupConfig(ParameterConfig config, RowDataViewModel parent, int index, int level = 0)
        {
            // An ExtendEnumerableConfig becomes an expander row that, unlike a plain group, shows
            // Value followed by Unit in its value cell, and its SubConfigs become its sub rows.
            var group = config as ExtendEnumerableConfig;
            RowDataViewModel row = null;
            if (group != null)
            {
                try
                {
                    //创建行
                    row = new ExpanderRowViewModel(group.Uri, parent) { Level = level };
                    if (index > 0)
                    {
                        row.Index = index.ToString();
                    }
                    //参数名称
                    var columnViewModel1 = new TextBlockViewModel(group.Uri, row, 0)
                    {
                        ContentStr = group.Name
                    };
                    row.CellCollection.Add(columnViewModel1);
                    //参数值
                    var columnViewModel2 = new TextBlockViewModel(group.Uri, row, 0)
                    {
                        ContentStr = group.Value + group.Unit
                    };
                    row.CellCollection.Add(columnViewModel2);

                    RowDictionary.Add(group.Uri, row);

                    //创建子行
                    AnalysisRowConfig(group.SubConfigs, row);
                    row.IsExpand = false;
                }
                catch (Exception ex)
                {
                    PromptService.ShowExceptionMessageBox(
                        Resources.Prompt_Warn, ex.Message,
                        MessageBoxButton.OK, MessageImage.Warn);
                    LoggingService.Warn(ex.StackTrace);
                }
            }
            return row;
        }

        /// <summary>
        /// 解析通用型行配置
        /// </summary>
        private RowDataViewModel AnalysisCommonConfig(ParameterConfig config, RowDataViewModel parent, int index, int level = 0)
        {
            // Fallback builder for any other config type, using only the ParameterConfig members
            // plus an optional Unit property.
            RowDataViewModel row = null;
            if (config != null)
            {

                try
                {
                    //创建行
                    row = new RowDataViewModel(config.Uri, parent) { Level = level };
                    if (index > 0)
                    {
                        row.Index = index.ToString();
                    }
                    //参数名称
                    var columnViewModel = new TextBlockViewModel(config.Uri, row, 0)
                    {
                        ContentStr = config.Name
                    };
                    row.CellCollection.Add(columnViewModel);
                    //参数值
                    var type = config.GetType();
                    // Unit is found by reflection on the runtime type, so any config class with a
                    // public Unit property has it appended; with no such property the unit is
                    // empty. A Unit that is not a string makes the cast throw, which the catch
                    // reports.
                    var pro = type.GetProperty("Unit");
                    var unit = string.Empty;
                    if (pro != null)
                    {
                        unit = (string)pro.GetValue(config, null);
                    }


                    var columnViewModel2 = new TextBlockViewModel(config.Uri, row, 1)
                    {
                        ContentStr = config.Value + unit
                    };
                    row.CellCollection.Add(columnViewModel2);

                    RowDictionary.Add(config.Uri, row);
                }
                catch (Exception ex)
                {
                    PromptService.ShowExceptionMessageBox(
                        Resources.Prompt_Warn, ex.Message,
                        MessageBoxButton.OK, MessageImage.Warn);
                    LoggingService.Warn(ex.StackTrace);
                }
            }
            return row;
        }

        /// <summary>
        /// 解析状态型行配置子项
        /// </summary>
        private RowDataViewModel AnalysisStateSubConfig(StateConfig config, RowDataViewModel parent, String name, bool value, int level = 0)
        {
            // Builds one bit's sub row. It carries the StateConfig's Uri but is not added to
            // RowDictionary, so later changes reach it only through its parent in
            // ChangeRecordProperty.
            RowDataViewModel row = null;
            try
            {
                //创建行
                row = new RowDataViewModel(config.Uri, parent){ Level = level };
                // Bit sub rows get their state from the parent StateConfig, so they follow its
                // visibility settings.
                SetRowState(row, config);
                row.Index = "";
                //参数名称
                var columnViewModel1 = new TextBlockViewModel(config.Uri, row, 0) { ContentStr = name };
                row.CellCollection.Add(columnViewModel1);
                //参数值
                if (config.DisplayStyle.ToLowerInvariant() == "circlegraph")
                {
                    var columnViewModel2 =
                    new GraphicalStateViewModel(config.Uri, row, 1)
                    {
                        ContentStr = value ? config.StateOnDesc : config.StateOffDesc,
                        IconState = value
                    };
                    row.CellCollection.Add(columnViewModel2);
                }
                else
                {
                    var columnViewModel2 =
                    new TextBlockViewModel(config.Uri, row, 1)
                    {
                        ContentStr = value ? config.StateOnDesc : config.StateOffDesc
                    };
                    row.CellCollection.Add(columnViewModel2);

                }
            }
            catch (Exception ex)
            {
                PromptService.ShowExceptionMessageBox(
                     Resources.Prompt_Warn, ex.Message,
                     MessageBoxButton.OK, MessageImage.Warn);
                LoggingService.Warn(ex.StackTrace);
            }
            return row;
        }

        /// <summary>
        /// 当配置改变时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        public override void ParameterConfigChanged(object sender, ConfigPropertyChangedEventArgs arg)
        {

            // Only configs whose Uri is registered in RowDictionary are handled; a change for any
            // other Uri is ignored.
            var config = sender as ParameterConfig;
            if (config != null && RowDictionary.ContainsKey(arg.ConfigUri))
            {
                var row = RowDictionary[arg.ConfigUri];
                if (row != null)
                    ChangeRecordProperty(row, config, arg.PropertyName);
            }
        }



        /// <summary>
        /// 修改配置
        /// </summary>
        /// <param name="item"></param>
        /// <param name="record"></param>
        private void ChangeRecordProperty(RowDataViewModel item, ParameterConfig record, string property)
        {
            // Updates are posted with BeginInvoke to the view's dispatcher, so a change raised on
            // any thread touches the cells only on the UI thread. The record is read when the
            // posted work runs, not when the change is raised.
            ThreadTransform.BeginInvoke(BaseGridView, () =>
            {
                if (record != null)
                {

                    // The property name picks the update: "Name" rewrites cell 0, "Value" and
                    // "Unit" rewrite cell 1, "State" toggles visibility, and "Format" rewrites the
                    // numeric value itself.
                    if (property == "Name")
                    {
                        var column = item.CellCollection[0] as TextBlockViewModel;
                        if (column != null)
                        {
                            column.ContentStr = record.Name;
                        }
                        
                    }
                    else if (property == "Value")
                    {
                        // Cell 1 must be a text cell for any value update to happen, so a row
                        // whose value cell has another type is left as it is.
                        var column = item.CellCollection[1] as TextBlockViewModel;
                        if (column != null)
                        {
                            if (record is NumericalConfig)
                            {
                                var numerical = (NumericalConfig)record;
                                column.ContentStr = numerical.Value + numerical.Unit;
                            }
                            else if (record is StateConfig)
                            {
                                var state = (StateConfig)record;
                                //获得有效位的位置
                                var bitkeys = state.BitFunction.Keys.ToList();
                                // Sub row i is matched to the i-th sorted bit key, the same order
                                // AnalysisStateConfig used, so the sub rows must still be in
                                // creation order.
                                bitkeys.Sort();
                                for (var i = 0; i < item.SubRowDataViewModels.Count; i++)
                                {
                                    var valueValid = state.Value.Substring((int)bitkeys[i], 1);
                                    var sate = valueValid == "0" ? false : true;
                                    // A bit sub row's value cell is either text or graphical,
                                    // depending on DisplayStyle when it was built, so both kinds
                                    // are tried.
                                    var subColumn = item.SubRowDataViewModels[i].CellCollection[1] as  TextBlockViewModel;
                                    if (subColumn != null)
                                    {
                                        subColumn.ContentStr = sate ? state.StateOnDesc : state.StateOffDesc;
                                    }
                                    else
                                    {
                                        var graphic = item.SubRowDataViewModels[i].CellCollection[1] as GraphicalStateViewModel;
                                        if (graphic != null)
                                        {
                                            graphic.ContentStr = sate ? state.StateOnDesc : state.StateOffDesc;
                                            graphic.IconState = sate;
                                        }
                                    }
                                }

                            }
                            else
                            {
                                // Any other config type is refreshed by the same reflection lookup
                                // of Unit that AnalysisCommonConfig uses.
                                var type = record.GetType();
                                var pro = type.GetProperty("Unit");
                                var unit = string.Empty;
                                if (pro != null)
                                {
                                    unit = (string)pro.GetValue(record, null);
                                }
                                column.ContentStr = record.Value + unit;
                            }
                        }
                    }
                    else if (property == "State")
                    {
                        // Disable and Hidden both hide the row, and any other state shows it.
                        // ResetIndex then renumbers so the visible rows stay in sequence.
                        if ((record.State == ConfigableState.Disable) ||
                        (record.State == ConfigableState.Hidden))
                        {
                            item.IsVisibility = false;
                        }
                        else
                        {
                            item.IsVisibility = true;
                        }
                        ResetIndex();

                    }
                    else if (property == "Unit")
                    {
                        var column = item.CellCollection[1] as TextBlockViewModel;
                        if (column != null)
                        {
                            var type = record.GetType();
                            var pro = type.GetProperty("Unit");
                            var unit = string.Empty;
                            if (pro != null)
                            {
                                unit = (string)pro.GetValue(record, null);
                            }
                            column.ContentStr = record.Value + unit;
                        }
                        
                    }
                    else if (property == "Format")
                    {
                        // Only a NumericalConfig reacts to a format change; its Value string is
                        // rewritten, and the grid shows the new text only if that assignment
                        // raises a Value change.
                        var numeric = record as NumericalConfig;
                        if (numeric != null)
                        {
                            
                            // This rewrites the fractional part and keeps the integer text, adding
                            // one (away from zero) when the fraction rounds up to 1. For example,
                            // Value "12.3456" with Format "0.00" gives "12.35", and "12.996" gives
                            // "13.00". A format without a dot leaves just "12".
                            var valueArray = numeric.Value.Split('.');
                            var intValue = valueArray[0];
                            var floatValue = 0.0;
                            if (valueArray.Length > 1)
                            {
                                var value = string.Format("0.{0}", valueArray[1]);
                                if (!double.TryParse(value, out floatValue))
                                {
                                    floatValue = 0;
                                }
                            }
                            if (numeric.Format.Contains("."))
                            {
                                var formatValue = NumericalConfig.FormatNumber(floatValue, typeof (double), numeric.Format);
                                var formatParts = formatValue.Split('.');
                                decimal intNumber;
                                // A leading part other than "0" means the fraction rounded up to a
                                // whole one, so the integer text is moved one step away from zero:
                                // "-12" becomes "-13". The integer is parsed and printed with the
                                // invariant culture.
                                if (formatParts[0] != "0" && decimal.TryParse(intValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out intNumber))
                                {
                                    intValue = (intValue.StartsWith("-") ? intNumber - 1 : intNumber + 1).ToString(CultureInfo.InvariantCulture);
                                }
                                numeric.Value = string.Format("{0}.{1}", intValue, formatParts[1]);
                            }
                            else
                            {
                                numeric.Value = string.Format("{0}", intValue);
                            }
                        }
                    }
                }
            },
                                          true);

        }


        #endregion


        #region 私有方法


        /// <summary>
        /// 解析行配置完成时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        void OnAnalysisRowComplete(object sender, AnalysisRowCompleteArg arg)
        {
            // Attaches a row built elsewhere in the same way AnalysisConfig does. The first column
            // is shown for group or state data, or for any row that already has sub rows.
            if (arg == null) return;
            if ((arg.Data is GroupConfig) || (arg.Data is StateConfig))
            {
                BaseGridView.DataGrid.Columns[0].Visibility = Visibility.Visible;
            }
            else if (arg.CurrentRow != null && arg.CurrentRow.SubRowDataViewModels.Count>0)
            {
                BaseGridView.DataGrid.Columns[0].Visibility = Visibility.Visible; 
            }
            if (arg.CurrentRow != null)
            {
                arg.CurrentRow.RowExpand += RowExpand;
                // The parent link is set here, unlike in AnalysisConfig, where the row's
                // constructor receives the parent.
                arg.CurrentRow.ParentRow = arg.ParentRow;

                //如果是子行，添加到子行集合，否则添加到显示列表
                if (arg.ParentRow != null)
                {
                    arg.ParentRow.SubRowDataViewModels.Add(arg.CurrentRow);
                    arg.CurrentRow.Index = "";
                }
                else
                {
                    DataCollection.Add(arg.CurrentRow);
                    // For a top-level row, arg.Data must be a ParameterConfig or this cast throws.
                    SetRowState(arg.CurrentRow, (ParameterConfig)arg.Data);
                }

            }
        }

        /// <summary>
        /// 解析完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        void OnAnalysisComplete(object sender, EventArgs arg)
        {
            // AnalysisComplete can be raised from the pool thread in TransformData, so the
            // renumbering is marshalled onto the main window.
            ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, this.ResetIndex, true);
        }





        #endregion


        #region 私有方法


        protected override DataTemplate SetColumnTemple(int column)
        {
            // Column 0 uses the "Column3TextBlockTemple" resource as a fixed template, and column
            // 1 has no template because its cells come from the selector. Any index of 2 or more
            // yields null.
            var  columnTemplelist = new List<DataTemplate>
            {
                //column1的模板
                (DataTemplate) BaseGridView.Resources["Column3TextBlockTemple"],
                //column2的模板
                null,
            };
            if (column >= columnTemplelist.Count)
            {
                return null;
            }
            return columnTemplelist[column];
        }

        /// <summary>
        /// Mirrors SetColumnTemple: column 0 has no selector, column 1 uses the "Column4Selector"
        /// resource, and any index of 2 or more yields null.
        /// </summary>
        protected override DataTemplateSelector SetColumnTemplateSelector(int column)
        {
            var columnTemplelist = new List<DataTemplateSelector>
            {
                //column1的模板
                 null,
                //column2的数据模板
                (DataTemplateSelector) BaseGridView.Resources["Column4Selector"],
            };
            if (column >= columnTemplelist.Count)
            {
                return null;
            }
            return columnTemplelist[column];
        }

        /// <summary>
        /// 展开收缩行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arg"></param>
        void RowExpand(object sender, EventArgs arg)
        {
            // Expanding inserts the direct sub rows right after their parent in their stored
            // order, and only when the parent is itself in DataCollection: a parent at position 4
            // with sub rows A and B puts A at 5 and B at 6. A sender that is not a
            // RowDataViewModel makes the cast throw instead of giving null.
            var row = (RowDataViewModel)sender;
            if (row != null)
            {
                if (row.IsExpand)
                {
                    var rowPosition = this.DataCollection.IndexOf(row);
                    if (rowPosition >= 0)
                    {
                        foreach (var subrow in row.SubRowDataViewModels)
                        {
                            this.DataCollection.Insert(rowPosition + 1, subrow);
                            rowPosition++;
                        }
                    }
                }
                else
                {

                    // Collapsing removes only the direct sub rows; rows shown by expanding one of
                    // those sub rows stay in DataCollection.
                    foreach (var subrow in row.SubRowDataViewModels)
                    {
                        this.DataCollection.Remove(subrow);
                    }

                }
            }
        }
        /// <summary>
        /// 还原相应行的值设置为默认值
        /// </summary>
        /// <param name="isDefalut">是否为默认</param>
        /// <param name="row"></param>
        private void ResetRowDefault(bool isDefalut,RowDataViewModel row)
        {
            // In default mode a value cell that is a text cell with non-empty text is replaced by
            // Resources.DefaultValue. Empty cells, such as those of state or group header rows,
            // stay empty, and all sub rows are handled recursively.
            if (isDefalut)
            {
                if (row.CellCollection.Count >= 2)
                {
                    var column = row.CellCollection[1] as TextBlockViewModel;
                    if (column != null)
                    {
                        if (!string.IsNullOrEmpty(column.ContentStr))
                        {
                            column.ContentStr = Resources.DefaultValue;
                        }
                        
                    }
                    
                }
                foreach (var item in row.SubRowDataViewModels)
                {
                    ResetRowDefault(true, item);
                }
            }
            else
            {
                // In current-value mode the live config is fetched by the row's RecordUri and
                // pushed through the "Value" path of ChangeRecordProperty, so the refresh is
                // queued on the view's dispatcher. A row whose config is not found keeps its text.
                var config = OnlineConfigService.GetDeviceResource(row.RecordUri) as ParameterConfig;
                if (config != null)
                {
                    ChangeRecordProperty(row, config, "Value");
                }

                foreach (var item in row.SubRowDataViewModels)
                {
                    ResetRowDefault(false, item);
                }
            }
        }

        /// <summary>
        /// 还原为默认值
        /// </summary>
        public void ResetDefault()
        {
            // Every registered row is reset, and sub rows are reached again through recursion, so
            // a child that is also registered can be visited twice with the same result.
            foreach (var row in this.RowDictionary)
            {
                ResetRowDefault(true,row.Value);
            }
        }

        /// <summary>
        /// 还原为当前值
        /// </summary>
        public void ResetCurrentValue()
        {
            // Walks every registered row the same way as ResetDefault, but restores each one's
            // current device value instead of the default text.
            foreach (var row in this.RowDictionary)
            {
                ResetRowDefault(false, row.Value);
            }
        }
        #endregion

    }
}
