/*
 * Builds a three-column WPF grid of parameter rows from a tree of ParameterConfig objects, keeps
 * it in step with later config changes and offers text search over it. TransformData clears the
 * grid, and AnalysisRowConfig walks the tree on a thread-pool thread while each row is built on
 * the main window's thread through ThreadTransform.Invoke. The AnalysisRowComplete event then
 * links each finished row either to its parent or to the top-level DataCollection, and
 * AnalysisComplete renumbers the rows. Rows are shared through RowDictionary, keyed by config Uri,
 * and through _allRowList, which keeps creation order for search. Rows whose config has a
 * DisplayPath wait in _noSavedRowDictionary until a group with that path is built, and
 * ParameterConfigChanged re-reads a changed config and patches the matching row's cells by
 * property name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using GARDERA.DRALAVIA.ControlLibrary;
using GARDERA.DRALAVIA.EasyConfig;
using System.Globalization;
using System.Threading;
using GARDERA.ZENRIREX.Framework;
using GARDERA.ZENRIREX.Framework.Presentation;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;
using ThreadTransform = GARDERA.DRALAVIA.EasyConfig.ThreadTransform;
using DataGridBaseViewModel = GARDERA.DRALAVIA.ControlLibrary.DataGridBaseViewModel;




namespace GARDERA.DRALAVIA.ParamConfig
{
    /// <summary>
    /// Grid view model whose rows each get three cells from the builders: index 0 holds the name,
    /// index 1 the value or editor, and index 2 a range or remark text. The Change methods further
    /// down reach cells by these positions, so a new builder has to keep the same layout.
    /// </summary>
    public class ParamConfigGridViewModel : BaseGridViewModel
    {

        /// <summary>
        /// Raised once for each row that is ready to be linked, carrying the intended parent row,
        /// the new row and its config. The constructor subscribes OnAnalysisRowComplete, which does
        /// the linking on the main window's thread. It can be raised from the analysis worker
        /// thread as well as from inside main-window callbacks when parked rows are released.
        /// </summary>
        public event EventHandler<AnalysisRowCompleteArg> AnalysisRowComplete;
        /// <summary>
        /// Raised after a whole AnalysisRowConfig pass has returned. The subscribed
        /// OnAnalysisComplete renumbers all rows. For a non-empty list it fires on the thread-pool
        /// thread.
        /// </summary>
        public event EventHandler AnalysisComplete;


        /// <summary>
        /// Every row created by the builders, in creation order, including state bit rows. Search
        /// walks this list instead of DataCollection, so rows inside collapsed parents are still
        /// found. ChangeStateConfig removes trimmed bit rows from it.
        /// </summary>
        List<RowDataViewModel> _allRowList;

        //卡片的 Display 属性中的路径，在该字典中保存反射出配置文件

        private Dictionary<Uri, List<RowInfo>> _noSavedRowDictionary;

        /// <summary>
        /// Assigns BaseGridView again after the base call and starts both row stores empty. The
        /// resource dictionary is merged here because SetColumnTemple and the two selector methods
        /// look up their templates by key in BaseGridView's resources, so the dictionary has to be
        /// present before they run.
        /// </summary>
        public ParamConfigGridViewModel(BaseGridView view, Uri uri)
            : base(view, uri)
        {
            base.BaseGridView = view;
            _allRowList = new List<RowDataViewModel>();
            _noSavedRowDictionary = new Dictionary<Uri, List<RowInfo>>();

            //加载DataGird Template资源
            ResourceDictionary dictionary = new ResourceDictionary();
            dictionary.Source = new System.Uri("GARDERA.DRALAVIA.ParamConfig;component/Src/UI/UIHelper/Recources/SelectorResources.xaml",  UriKind.RelativeOrAbsolute);
            this.BaseGridView.Resources.MergedDictionaries.Add(dictionary);
            // The view model subscribes to its own events, so rows get linked and renumbered even
            // with no outside listener. Handlers added later by other code run after these, since
            // multicast delegates invoke in subscription order.
            AnalysisRowComplete += new EventHandler<AnalysisRowCompleteArg>(OnAnalysisRowComplete);
            AnalysisComplete += new EventHandler(OnAnalysisComplete);
        }

        #region 表格的构建

        /// <summary>
        /// Adds one template column per header, in header order. Every column but the last is 200
        /// wide and the last takes the remaining star width, all with a minimum of 150. With three
        /// headers, columns 0 and 1 get 200 and column 2 stretches. Cell templates and selectors
        /// come from the three Set overrides, which return null for any index past 2. sortList is
        /// not read here.
        /// </summary>
        protected override void CreateColumn(List<DatagridHeader> headlist, List<string> sortList = null)
        {
            for (int i = 0; i < headlist.Count; i++)
            {
                DataGridTemplateColumn column = new DataGridTemplateColumn();
                if (i == headlist.Count - 1)
                {
                    DataGridLength length = new DataGridLength(1, DataGridLengthUnitType.Star);
                    column.Width = length;
                }
                else
                {
                    column.Width = 200;
                }
                column.MinWidth = 150;
                column.Header = headlist[i].HeaderDesc;
                column.CellTemplate = this.SetColumnTemple(i);
                column.CellTemplateSelector = this.SetColumnTemplateSelector(i);
                column.CellEditingTemplateSelector = this.SetColumnEditTemplateSelector(i);
                ((DataGrid)BaseGridView.DataGrid).Columns.Add(column);
            }
        }
        #endregion




        /// <summary>
        /// Replaces the grid contents: the top-level rows are cleared, then the list is analysed
        /// with no parent row so its configs become top-level rows. RowDictionary, _allRowList and
        /// _noSavedRowDictionary are left as they are.
        /// </summary>
        protected override void TransformData(List<DRALAVIA.EasyConfig.ParameterConfig> contentList)
        {
            this.DataCollection.Clear();
            //设置卡片的层级
            AnalysisRowConfig(contentList, null);
        }


        /// <summary>
        /// For a non-empty list the walk runs on a thread-pool thread, and the method returns right
        /// after showing the creating-grid prompt. An empty list is handled synchronously and only
        /// raises AnalysisComplete. The level argument is not passed on, so the walk starts at
        /// level 0.
        /// </summary>
        protected override void AnalysisRowConfig(IList<DRALAVIA.EasyConfig.ParameterConfig> contentList, RowDataViewModel parentRow, int level = 0)
        {
            if (contentList.Count > 0)
            {
                // Culture settings belong to each thread, so the caller's culture and UI culture
                // are captured here and set again on the worker. Without this, resource lookups
                // and formatting done on the worker would follow the pool thread's own defaults.
                CultureInfo cultureInfo = Thread.CurrentThread.CurrentCulture;
                CultureInfo UICultureInfo = Thread.CurrentThread.CurrentUICulture;

                ThreadPool.QueueUserWorkItem(o =>
                {
                    Thread.CurrentThread.CurrentCulture = cultureInfo;
                    Thread.CurrentThread.CurrentUICulture = UICultureInfo;
                    // AnalysisComplete is raised only after the full recursive walk returns, so
                    // ResetIndex runs once every row raised during the walk has been handed to
                    // OnAnalysisRowComplete.
                    AnalysisConfigs(contentList, parentRow, 0);
                    if (AnalysisComplete != null)
                        AnalysisComplete(this, null);
                }, null);
                // Shown on the calling thread after the work item is queued, so the worker may
                // already be running when the prompt appears.
                PromptService.ShowExceptShade(null, DRALAVIA.ParamConfig.Properties.Resources.Prompt_CreatingGrid);
            }
            else
            {
                // With nothing to analyse the loop does nothing, but AnalysisComplete still fires
                // so the indexes are reset for the now empty grid.
                AnalysisConfigs(contentList, parentRow, 0);
                if (AnalysisComplete != null)
                    AnalysisComplete(this, null);
            }
        }



        /// <summary>
        /// Walks one level of the tree. The index counter moves on only after a config whose State
        /// is Enable. For example, states Enable, non-Enable, Enable get indexes 1, 2, 2.
        /// ResetIndex renumbers everything after analysis completes.
        /// </summary>
        private void AnalysisConfigs(IList<DRALAVIA.EasyConfig.ParameterConfig> contentList, RowDataViewModel parentRow, int level = 0)
        {
            //元素的index
            int index = 1;
            for (int i = 0; i < contentList.Count; i++)
            {
                // AnalysisConfig builds and links the row. For group and extend-enumerable configs
                // it also recurses one level deeper, where a fresh counter starts again at 1.
                AnalysisConfig(contentList[i], parentRow, index, level);
                if (contentList[i].State == ConfigableState.Enable)
                    index++;
            }

        }

        /// <summary>
        /// Chooses a builder by the exact runtime type name, so a subclass with a different name
        /// falls through to the default read-only text row. Each builder runs on the main window's
        /// thread through ThreadTransform.Invoke, and currentRow is read right after the call, so
        /// the code relies on the builder having finished by then. Finally the row goes to
        /// AnalysisRowComplete with parentRow, unless its config has a DisplayPath; in that case
        /// the builder has already parked the row for a later group.
        /// </summary>
        private void AnalysisConfig(ParameterConfig config, RowDataViewModel parentRow, int index, int level = 0)
        {

            Type configType = config.GetType();
            RowDataViewModel currentRow = null;
            switch (configType.Name)
            {
                case "NumericalConfig":
                    ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () => currentRow = this.AnalysisNumericalConfig(config, parentRow, index, level), true);
                    break;

                case "StringConfig":
                    ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () => currentRow = this.AnalysisStringConfig(config, parentRow, index, level), true);
                    break;


                case "NumStringConfig":
                    ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () => currentRow = this.AnalysisNumStringConfig(config, parentRow, index, level), true);
                    break;

                case "EnumerableConfig":
                // All three enumerable kinds share one builder, which casts to EnumerableConfig
                // and returns null when the config is not one.
                case "BitsEnumerableConfig":
                case "ByteEnumerableConfig":
                    ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () => currentRow = this.AnalysisEnumerableConfig(config, parentRow, index, level), true);
                    break;

                case "StateConfig":
                    ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () => currentRow = this.AnalysisStateConfig(config, parentRow, index, level), true);
                    break;

                case "BitsConfig":
                // Bits and byte configs reuse the numeric layout. AnalysisByteConfig casts to
                // NumericalConfig and yields null for anything else.
                case "ByteConfig":
                    ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () => currentRow = this.AnalysisByteConfig(config, parentRow, index, level), true);
                    break;

                case "GroupConfig":
                    ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () =>
                    {
                        currentRow = this.AnalysisGroupConfig(config, parentRow, index, level);
                        // Rows whose DisplayPath resolved to this group's Uri were parked by their
                        // builders. Each one is now raised with this group as parent, and then the
                        // key is dropped. Parked rows are released only here and in the
                        // extend-enumerable case, so only rows parked before the matching group is
                        // built are attached this way.
                        if (_noSavedRowDictionary.ContainsKey(config.Uri))
                        {
                            List<RowInfo> list = _noSavedRowDictionary[config.Uri];
                            foreach (RowInfo info in list)
                            {
                                RaiseEvent(AnalysisRowComplete, new AnalysisRowCompleteArg(currentRow, info.Row, info.Config));
                            }
                            _noSavedRowDictionary.Remove(config.Uri);
                        }
                    }, true);
                    // The recursion runs outside the Invoke callback, on the analysing thread,
                    // with currentRow as parent and level + 1. The children are therefore built
                    // and raised before this group's own row is raised at the end of the method.
                    // If the group builder returned null, the children are analysed with a null
                    // parent and become top-level rows.
                    var groupConfig = config as GroupConfig;
                    if (groupConfig != null)
                        this.AnalysisConfigs(groupConfig.SubConfigs, currentRow, level + 1);
                    break;

                case "ExtendEnumerableConfig":
                    ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () =>
                    {
                        currentRow = this.AnalysisEnumerableGroupConfig(config, parentRow, index, level);
                        if (_noSavedRowDictionary.ContainsKey(config.Uri))
                        {
                            List<RowInfo> list = _noSavedRowDictionary[config.Uri];
                            foreach (RowInfo info in list)
                            {
                                RaiseEvent(AnalysisRowComplete, new AnalysisRowCompleteArg(currentRow, info.Row, info.Config));
                            }
                            _noSavedRowDictionary.Remove(config.Uri);
                        }
                    }, true);

                    // As with groups, the sub configs are analysed under this row first. Then, on
                    // the main thread, each sub row with at least two cells has its offline
                    // validity recorded. When IsSubConfigEnabled is true, a sub row counts as
                    // invalid only if it is visible and its value cell is in error; otherwise
                    // every such sub row is recorded as valid.
                    var enumConfig = config as ExtendEnumerableConfig;
                    if (enumConfig != null)
                    {
                        this.AnalysisConfigs(enumConfig.SubConfigs, currentRow, level + 1);

                        ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () =>
                        {
                            // SubRowDataViewModels has been filled by OnAnalysisRowComplete, which
                            // ran for each child during the recursion above.
                            foreach (var row in currentRow.SubRowDataViewModels)
                            {
                                if (row.CellCollection.Count >= 2)
                                {
                                    if (enumConfig.IsSubConfigEnabled)
                                    {
                                        this.RecordInValid(row.RecordUri, row.CanVisible && row.CellCollection[1].IsError);
                                    }
                                    else
                                    {
                                        this.RecordInValid(row.RecordUri, false);
                                    }
                                }
                            }

                        }, true);
                    }
                    break;

                case "StructConfig":
                    var structConfig = (StructConfig)config;
                    // The IP check ignores case, so "IP" and "Ip" also match. Non-IP structs that
                    // are read-only get a plain text row, and the rest get the editable date and
                    // time row.
                    if (structConfig.StructType.ToLowerInvariant() == "ip") //处理IP的编辑
                    {
                        ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () => currentRow = this.AnalysisIpStructConfig(config, parentRow, index, level), true);
                    }
                    else if (config.Authority == AccessAuthority.ReadOnly)
                    {
                        ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () => currentRow = this.AnalysisReadOnlyTimeConfig(config, parentRow, index, level), true);
                    }
                    else
                    {
                        ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () => currentRow = this.AnalysisTimeStructConfig(config, parentRow, index, level), true);
                    }
                    break;


                default:
                    ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () => currentRow = this.AnalysisCommonConfig(config, parentRow, index, level), true);
                    break;
            }
            // An empty DisplayPath means the row belongs to parentRow, or to the top level when
            // parentRow is null. This runs after any group recursion, so OnAnalysisRowComplete
            // sees a group's children already attached.
            if (string.IsNullOrEmpty(config.DisplayPath))
            {
                this.RaiseEvent(AnalysisRowComplete, new AnalysisRowCompleteArg(parentRow, currentRow, config));
            }
        }



        /// <summary>
        /// Builds an expander row for a NumericalConfig and returns null for any other config. Cell
        /// 1 is a number box carrying the format, bounds, step, unit and current value. Cell 2
        /// shows the range as min~max plus unit, with the remark added in full-width parentheses.
        /// For example, Min 0, Max 100, Unit ms and Remark fast give 0~100ms（fast）, provided
        /// FormatedValue prints the bounds as 0 and 100. Any exception shows a warning box, logs
        /// the stack trace and still returns whatever row was built.
        /// </summary>
        private RowDataViewModel AnalysisNumericalConfig(ParameterConfig config, RowDataViewModel parent, int index, int level = 0)
        {
            NumericalConfig numConfig = config as NumericalConfig;
            RowDataViewModel row = null;
            if (numConfig != null)
            {
                try
                {

                    row = new ExpanderRowViewModel(numConfig.Uri, parent) { Level = level };
                    // The index is set only for positive values. AnalysisConfigs passes counters
                    // starting at 1, while bit rows and date and time sub rows set Index to an
                    // empty string instead.
                    if (index > 0)
                        row.Index = index.ToString();
                    TextBlockViewModel nameCell = new TextBlockViewModel(numConfig.Uri, row, 0) { ContentStr = numConfig.Name };
                    row.CellCollection.Add(nameCell);

                    NumberTextBoxViewModel cell = new NumberTextBoxViewModel(numConfig.Uri, row, 1)
                    {
                        Format = numConfig.Format,
                        Max = numConfig.Max,
                        Min = numConfig.Min,
                        Step = numConfig.Step,
                        Unit = numConfig.Unit,
                        ContentStr = numConfig.Value
                    };

                    row.CellCollection.Add(cell);
                    TextBlockViewModel parameterValueCell = new TextBlockViewModel(numConfig.Uri, row, 2)
                    { ContentStr = string.Format("{0}~{1}{2}", cell.FormatedValue(numConfig.Min), cell.FormatedValue(numConfig.Max), numConfig.Unit) };
                    // An empty remark adds nothing. A null remark is not equal to "", so it would
                    // pass this test, and string.Format would then add an empty pair of
                    // parentheses.
                    if (numConfig.Remark != "")
                        parameterValueCell.ContentStr += string.Format("（{0}）", numConfig.Remark);
                    row.CellCollection.Add(parameterValueCell);

                    // A read-only config still gets its row, but the row is disabled. It is
                    // registered and searchable like any other row.
                    if (config.Authority == AccessAuthority.ReadOnly)
                        row.IsEnable = false;

                    // Dictionary.Add throws if the Uri is already present. The catch below then
                    // shows the warning, and the row is returned without being added to
                    // _allRowList or parked.
                    this.RowDictionary.Add(numConfig.Uri, row);
                    _allRowList.Add(row);
                    // RecordInValid forwards the cell's initial error state to the offline
                    // service, and it does so only for config-file Uris.
                    RecordInValid(numConfig.Uri, cell.IsError);
                    if (!string.IsNullOrEmpty(numConfig.DisplayPath))
                    {
                        // The park key is the tab Uri joined with DisplayPath by Path.Combine,
                        // which inserts the platform directory separator between the two parts. A
                        // rooted DisplayPath makes Path.Combine return it unchanged. The key must
                        // equal the Uri of the group or extend-enumerable row that AnalysisConfig
                        // releases parked rows for, so both sides have to produce the same string.
                        Uri uri = new Uri(Path.Combine(base.TabUri.ToString(), numConfig.DisplayPath));
                        // Several rows can target the same path. They share one list and are
                        // raised in insertion order when their group is built.
                        if (_noSavedRowDictionary.ContainsKey(uri))
                        {
                            _noSavedRowDictionary[uri].Add(new RowInfo(row, config));
                        }
                        else
                        {
                            _noSavedRowDictionary.Add(uri, new List<RowInfo>() { new RowInfo(row, config) });
                        }
                    }

                }
                catch (Exception ex)
                {
                    // The exception is not rethrown, so the walk goes on with the next config and
                    // only this row is affected.
                    PromptService.ShowExceptionMessageBox(DRALAVIA.ParamConfig.Properties.Resources.Prompt_Warn, ex.Message, System.Windows.MessageBoxButton.OK, DRALAVIA.EasyConfig.MessageImage.Warn);
                    LoggingService.Warn(ex.StackTrace);
                }
            }
            return row;
        }

        /// <summary>
        /// Builds a StringConfig row in the same shape as the numeric builder. Cell 1 is a
        /// character text box limited by maximum character and byte lengths, the encoding, the
        /// allowed and forbidden characters and a padding character. Cell 2 holds only the remark
        /// and stays empty when the remark is an empty string.
        /// </summary>
        private RowDataViewModel AnalysisStringConfig(ParameterConfig config, RowDataViewModel parent, int index, int level = 0)
        {
            StringConfig stringConfig = config as StringConfig;
            RowDataViewModel row = null;
            if (stringConfig != null)
            {
                try
                {
                    row = new ExpanderRowViewModel(stringConfig.Uri, parent) { Level = level };
                    if (index > 0)
                        row.Index = index.ToString();
                    TextBlockViewModel nameCell = new TextBlockViewModel(stringConfig.Uri, row, 0) { ContentStr = stringConfig.Name };
                    row.CellCollection.Add(nameCell);

                    CharacterTextBoxViewModel cell = new CharacterTextBoxViewModel(stringConfig.Uri, row, 1, stringConfig.MaxLen, stringConfig.MaxByteLen, stringConfig.Encoding, stringConfig.ValidCharacters, stringConfig.IllegalCharacters, stringConfig.PaddingCharacter)
                    {
                        ContentStr = stringConfig.Value
                    };
                    row.CellCollection.Add(cell);
                    TextBlockViewModel parameterValueCell = new TextBlockViewModel(stringConfig.Uri, row, 2);
                    if (stringConfig.Remark != "")
                        parameterValueCell.ContentStr = stringConfig.Remark;
                    row.CellCollection.Add(parameterValueCell);


                    if (config.Authority == AccessAuthority.ReadOnly)
                        row.IsEnable = false;

                    this.RowDictionary.Add(stringConfig.Uri, row);
                    _allRowList.Add(row);
                    RecordInValid(stringConfig.Uri, cell.IsError);
                    if (!string.IsNullOrEmpty(stringConfig.DisplayPath))
                    {
                        Uri uri = new Uri(Path.Combine(base.TabUri.ToString(), stringConfig.DisplayPath));
                        if (_noSavedRowDictionary.ContainsKey(uri))
                        {
                            _noSavedRowDictionary[uri].Add(new RowInfo(row, config));
                        }
                        else
                        {
                            _noSavedRowDictionary.Add(uri, new List<RowInfo>() { new RowInfo(row, config) });
                        }
                    }
                }
                catch (Exception ex)
                {
                    PromptService.ShowExceptionMessageBox(Properties.Resources.Prompt_Warn, ex.Message, System.Windows.MessageBoxButton.OK, DRALAVIA.EasyConfig.MessageImage.Warn);
                    LoggingService.Warn(ex.StackTrace);
                }

            }

            return row;
        }

        /// <summary>
        /// Works like AnalysisStringConfig, but the text box receives only the maximum length and
        /// the padding character. No encoding, byte-length or character-set limits are passed.
        /// </summary>
        private RowDataViewModel AnalysisNumStringConfig(ParameterConfig config, RowDataViewModel parent, int index, int level = 0)
        {
            NumStringConfig numStringConfig = config as NumStringConfig;
            RowDataViewModel row = null;
            if (numStringConfig != null)
            {
                try
                {
                    row = new ExpanderRowViewModel(numStringConfig.Uri, parent) { Level = level };
                    if (index > 0)
                        row.Index = index.ToString();
                    TextBlockViewModel nameCell = new TextBlockViewModel(numStringConfig.Uri, row, 0) { ContentStr = numStringConfig.Name };
                    row.CellCollection.Add(nameCell);

                    CharacterTextBoxViewModel cell = new CharacterTextBoxViewModel(numStringConfig.Uri, row, 1, numStringConfig.MaxLen, numStringConfig.PaddingCharacter)
                    {
                        ContentStr = numStringConfig.Value
                    };
                    row.CellCollection.Add(cell);
                    TextBlockViewModel parameterValueCell = new TextBlockViewModel(numStringConfig.Uri, row, 2);
                    if (numStringConfig.Remark != "")
                        parameterValueCell.ContentStr = numStringConfig.Remark;
                    row.CellCollection.Add(parameterValueCell);

                    if (config.Authority == AccessAuthority.ReadOnly)
                        row.IsEnable = false;

                    this.RowDictionary.Add(numStringConfig.Uri, row);
                    _allRowList.Add(row);
                    RecordInValid(numStringConfig.Uri, cell.IsError);
                    if (!string.IsNullOrEmpty(numStringConfig.DisplayPath))
                    {
                        Uri uri = new Uri(Path.Combine(base.TabUri.ToString(), numStringConfig.DisplayPath));
                        if (_noSavedRowDictionary.ContainsKey(uri))
                        {
                            _noSavedRowDictionary[uri].Add(new RowInfo(row, config));
                        }
                        else
                        {
                            _noSavedRowDictionary.Add(uri, new List<RowInfo>() { new RowInfo(row, config) });
                        }
                    }
                }
                catch (Exception ex)
                {
                    PromptService.ShowExceptionMessageBox(Properties.Resources.Prompt_Warn, ex.Message, System.Windows.MessageBoxButton.OK, DRALAVIA.EasyConfig.MessageImage.Warn);
                    LoggingService.Warn(ex.StackTrace);
                }

            }

            return row;
        }

        /// <summary>
        /// Returns the value cell, at index 1, for enumerable configs. Without grouping it is a
        /// combo box listing the candidate texts in the dictionary's enumeration order, without
        /// their keys, with the current value selected. With grouping it is a link cell whose click
        /// opens a modal EnumerableConfigDialog bound to the config; the candidates argument is not
        /// used on that path.
        /// </summary>
        private DataGridBaseViewModel BuildEnumerableConfigCellViewModel(IDictionary<long, string> candidates, string unit, bool needGrouping, RowDataViewModel row, ParameterConfig enumConfig)
        {
            DataGridBaseViewModel cellViewModel = null;
            if (!needGrouping)
            {
                cellViewModel = new ComboboxViewModel(enumConfig.Uri, row, 1)
                {
                    SelectedItems = new ObservableCollection<string>(candidates.Values),
                    Unit = unit,
                    SelectedValue = enumConfig.Value
                };
            }
            else
            {
                // The lambda reads cellViewModel when the link is clicked, and by then the
                // variable holds this LinkViewModel. Only a true dialog result writes the chosen
                // value back; a false or null result leaves the text unchanged.
                cellViewModel = new LinkViewModel(enumConfig.Uri, row, 1, o =>
                {
                    EnumerableConfigDialog dialog = new EnumerableConfigDialog();
                    EnumerableConfigDialogViewModel dialogViewModel = new EnumerableConfigDialogViewModel(dialog, enumConfig);

                    var result = dialog.ShowDialog();
                    if (result == true)
                    {
                        (cellViewModel as LinkViewModel).ContentStr = dialogViewModel.SelectedValue;
                    }
                }, false);
                (cellViewModel as LinkViewModel).ContentStr = enumConfig.Value;
                (cellViewModel as LinkViewModel).Unit = unit;
            }
            return cellViewModel;
        }

        /// <summary>
        /// Builds an expander row for EnumerableConfig and for the bit and byte enumerable kinds
        /// routed here by type name. Cell 1 comes from BuildEnumerableConfigCellViewModel, and cell
        /// 2 carries the remark as it is.
        /// </summary>
        private RowDataViewModel AnalysisEnumerableConfig(ParameterConfig config, RowDataViewModel parent, int index, int level = 0)
        {
            EnumerableConfig enumConfig = config as EnumerableConfig;
            RowDataViewModel row = null;
            if (enumConfig != null)
            {
                try
                {
                    row = new ExpanderRowViewModel(enumConfig.Uri, parent) { Level = level };
                    if (index > 0)
                        row.Index = index.ToString();
                    TextBlockViewModel nameCell = new TextBlockViewModel(enumConfig.Uri, row, 0) { ContentStr = enumConfig.Name };
                    row.CellCollection.Add(nameCell);
                    var cell = BuildEnumerableConfigCellViewModel(enumConfig.Candidates, enumConfig.Unit, enumConfig.NeedGrouping, row, enumConfig);
                    row.CellCollection.Add(cell);


                    TextBlockViewModel parameterValueCell = new TextBlockViewModel(enumConfig.Uri, row, 2) { ContentStr = enumConfig.Remark };

                    row.CellCollection.Add(parameterValueCell);

                    if (config.Authority == AccessAuthority.ReadOnly)
                        row.IsEnable = false;

                    this.RowDictionary.Add(enumConfig.Uri, row);
                    _allRowList.Add(row);
                    if (!string.IsNullOrEmpty(enumConfig.DisplayPath))
                    {
                        Uri uri = new Uri(Path.Combine(base.TabUri.ToString(), enumConfig.DisplayPath));
                        if (_noSavedRowDictionary.ContainsKey(uri))
                        {
                            _noSavedRowDictionary[uri].Add(new RowInfo(row, config));
                        }
                        else
                        {
                            _noSavedRowDictionary.Add(uri, new List<RowInfo>() { new RowInfo(row, config) });
                        }
                    }
                }
                catch (Exception ex)
                {
                    PromptService.ShowExceptionMessageBox(Properties.Resources.Prompt_Warn, ex.Message, System.Windows.MessageBoxButton.OK, DRALAVIA.EasyConfig.MessageImage.Warn);
                    LoggingService.Warn(ex.StackTrace);
                }

            }

            return row;
        }

        /// <summary>
        /// Same layout and registration as AnalysisNumericalConfig. It serves BitsConfig and
        /// ByteConfig, and it builds a row only when the config is a NumericalConfig instance.
        /// </summary>
        private RowDataViewModel AnalysisByteConfig(ParameterConfig config, RowDataViewModel parent, int index, int level = 0)
        {
            NumericalConfig numConfig = config as NumericalConfig;
            RowDataViewModel row = null;
            if (numConfig != null)
            {
                try
                {
                    row = new ExpanderRowViewModel(numConfig.Uri, parent) { Level = level };
                    if (index > 0)
                        row.Index = index.ToString();
                    TextBlockViewModel nameCell = new TextBlockViewModel(numConfig.Uri, row, 0) { ContentStr = numConfig.Name };
                    row.CellCollection.Add(nameCell);

                    NumberTextBoxViewModel cell = new NumberTextBoxViewModel(numConfig.Uri, row, 1)
                    {
                        Format = numConfig.Format,
                        Max = numConfig.Max,
                        Min = numConfig.Min,
                        Step = numConfig.Step,
                        Unit = numConfig.Unit,
                        ContentStr = numConfig.Value
                    };

                    row.CellCollection.Add(cell);
                    TextBlockViewModel parameterValueCell = new TextBlockViewModel(numConfig.Uri, row, 2)
                    { ContentStr = string.Format("{0}~{1}{2}", cell.FormatedValue(numConfig.Min), cell.FormatedValue(numConfig.Max), numConfig.Unit) };
                    if (numConfig.Remark != "")
                        parameterValueCell.ContentStr += string.Format("（{0}）", numConfig.Remark);
                    row.CellCollection.Add(parameterValueCell);

                    if (config.Authority == AccessAuthority.ReadOnly)
                        row.IsEnable = false;

                    this.RowDictionary.Add(numConfig.Uri, row);
                    _allRowList.Add(row);
                    RecordInValid(numConfig.Uri, cell.IsError);
                    if (!string.IsNullOrEmpty(numConfig.DisplayPath))
                    {
                        Uri uri = new Uri(Path.Combine(base.TabUri.ToString(), numConfig.DisplayPath));
                        if (_noSavedRowDictionary.ContainsKey(uri))
                        {
                            _noSavedRowDictionary[uri].Add(new RowInfo(row, config));
                        }
                        else
                        {
                            _noSavedRowDictionary.Add(uri, new List<RowInfo>() { new RowInfo(row, config) });
                        }
                    }
                }
                catch (Exception ex)
                {
                    PromptService.ShowExceptionMessageBox(DRALAVIA.ParamConfig.Properties.Resources.Prompt_Warn, ex.Message, System.Windows.MessageBoxButton.OK, DRALAVIA.EasyConfig.MessageImage.Warn);
                    LoggingService.Warn(ex.StackTrace);
                }
            }
            return row;
        }

        /// <summary>
        /// Builds a collapsed StateRowViewModel whose value cell is empty text, plus one checkbox
        /// sub row for each entry in BitFunction. The sub rows are attached here directly with
        /// AddSubRow instead of through AnalysisRowComplete. AnalysisStateSubConfig registers them
        /// in RowDictionary and _allRowList.
        /// </summary>
        private RowDataViewModel AnalysisStateConfig(ParameterConfig config, RowDataViewModel parent, int index, int level = 0)
        {
            StateConfig stateConfig = config as StateConfig;
            StateRowViewModel row = null;
            if (stateConfig != null)
            {
                try
                {
                    row = new StateRowViewModel(stateConfig.Uri, parent) { Level = level };
                    if (index > 0)
                        row.Index = index.ToString();
                    TextBlockViewModel nameCell = new TextBlockViewModel(stateConfig.Uri, row, 0) { ContentStr = stateConfig.Name };
                    row.CellCollection.Add(nameCell);

                    TextBlockViewModel valueCell = new TextBlockViewModel(stateConfig.Uri, row, 1);
                    row.CellCollection.Add(valueCell);

                    TextBlockViewModel parameterValueCell = new TextBlockViewModel(stateConfig.Uri, row, 2);

                    if (stateConfig.Remark != "")
                        parameterValueCell.ContentStr = stateConfig.Remark;

                    row.CellCollection.Add(parameterValueCell);

                    if (config.Authority == AccessAuthority.ReadOnly)
                        row.IsEnable = false;

                    this.RowDictionary.Add(config.Uri, row);
                    _allRowList.Add(row);
                    if (!string.IsNullOrEmpty(config.DisplayPath))
                    {
                        Uri uri = new Uri(Path.Combine(base.TabUri.ToString(), config.DisplayPath));
                        if (_noSavedRowDictionary.ContainsKey(uri))
                        {
                            _noSavedRowDictionary[uri].Add(new RowInfo(row, config));
                        }
                        else
                        {
                            _noSavedRowDictionary.Add(uri, new List<RowInfo>() { new RowInfo(row, config) });
                        }
                    }
                    // The keys are bit positions into the Value string, sorted in ascending order
                    // so that sub row i matches the i-th smallest key. ChangeStateConfig depends
                    // on this order when it updates the values.
                    List<long> keys = (from x in stateConfig.BitFunction.Keys select x).ToList<long>();
                    keys.Sort();
                    for (int i = 0; i < keys.Count; i++)
                    {
                        //获取指定位的状态
                        string statusStr = "0";
                        // A position at or past the end of Value reads as 0, and any character
                        // other than "0" counts as checked. For example, Value "101" with keys 0,
                        // 2 and 5 gives checked, checked, unchecked.
                        if ((int)keys[i] < stateConfig.Value.Length)
                        {
                            statusStr = stateConfig.Value.Substring((int)keys[i], 1);
                        }
                        bool value = (statusStr == "0" ? false : true);
                        // The sub row is created with the state row's own parent, and ParentRow is
                        // then pointed at the state row so that expansion and search walk through
                        // it. The key's BitFunction text becomes both the row name and the suffix
                        // of its Uri.
                        RowDataViewModel subRow = this.AnalysisStateSubConfig(stateConfig, parent, stateConfig.BitFunction[keys[i]], value, level + 1);
                        if (subRow != null)
                        {
                            subRow.ParentRow = row;
                            row.AddSubRow(subRow);
                        }
                    }
                    // The row starts collapsed, so RowExpand inserts the bit rows into
                    // DataCollection only when the row is expanded.
                    row.IsExpand = false;
                }
                catch (Exception ex)
                {
                    PromptService.ShowExceptionMessageBox(DRALAVIA.ParamConfig.Properties.Resources.Prompt_Warn, ex.Message, System.Windows.MessageBoxButton.OK, DRALAVIA.EasyConfig.MessageImage.Warn);
                    LoggingService.Warn(ex.StackTrace);
                }
            }

            return row;
        }

        /// <summary>
        /// Builds a collapsed expander row for a GroupConfig, with the name in cell 0 and empty
        /// text in cells 1 and 2. The children are attached later through AnalysisRowComplete.
        /// </summary>
        private RowDataViewModel AnalysisGroupConfig(ParameterConfig config, RowDataViewModel parent, int index, int level = 0)
        {
            GroupConfig groupConfig = config as GroupConfig;
            RowDataViewModel row = null;
            if (groupConfig != null)
            {
                try
                {
                    row = new ExpanderRowViewModel(groupConfig.Uri, parent) { Level = level };
                    if (index > 0)
                        row.Index = index.ToString();
                    TextBlockViewModel nameCell = new TextBlockViewModel(groupConfig.Uri, row, 0) { ContentStr = groupConfig.Name };
                    row.CellCollection.Add(nameCell);
                    TextBlockViewModel valueCell = new TextBlockViewModel(groupConfig.Uri, row, 1);
                    row.CellCollection.Add(valueCell);
                    TextBlockViewModel parameterValueCell = new TextBlockViewModel(groupConfig.Uri, row, 2);
                    row.CellCollection.Add(parameterValueCell);
                    if (config.Authority == AccessAuthority.ReadOnly)
                        row.IsEnable = false;

                    // A repeated Uri is logged with the text after its last colon: a Uri string
                    // a:b:c logs c, and a string without a colon is logged whole. The Add that
                    // follows then throws on the same key, and the catch reports it.
                    if (this.RowDictionary.ContainsKey(groupConfig.Uri))
                    {
                        string[] arr = groupConfig.Uri.ToString().Split(':');
                        string name = arr.Length > 1 ? arr.Last() : groupConfig.Uri.ToString();
                        LoggingService.Warn(string.Format("元素: {0}已存在，请检查Model.xml是否配置正确！", name));
                    }
                    this.RowDictionary.Add(groupConfig.Uri, row);
                    _allRowList.Add(row);
                    row.IsExpand = false;
                    if (!string.IsNullOrEmpty(config.DisplayPath))
                    {
                        Uri uri = new Uri(Path.Combine(base.TabUri.ToString(), config.DisplayPath));
                        if (_noSavedRowDictionary.ContainsKey(uri))
                        {
                            _noSavedRowDictionary[uri].Add(new RowInfo(row, config));
                        }
                        else
                        {
                            _noSavedRowDictionary.Add(uri, new List<RowInfo>() { new RowInfo(row, config) });
                        }
                    }
                }
                catch (Exception ex)
                {
                    PromptService.ShowExceptionMessageBox(DRALAVIA.ParamConfig.Properties.Resources.Prompt_Warn, ex.Message, System.Windows.MessageBoxButton.OK, DRALAVIA.EasyConfig.MessageImage.Warn);
                    LoggingService.Warn(ex.StackTrace);
                }

            }

            return row;
        }

        /// <summary>
        /// Builds the row for an ExtendEnumerableConfig: an enumerable value cell as in
        /// AnalysisEnumerableConfig, on an expander row whose IsSubRowValid mirrors
        /// IsSubConfigEnabled. JudgeRowValid reads that flag to keep the children out of search
        /// while the sub configs are disabled.
        /// </summary>
        private RowDataViewModel AnalysisEnumerableGroupConfig(ParameterConfig config, RowDataViewModel parent, int index, int level = 0)
        {
            ExtendEnumerableConfig enumConfig = config as ExtendEnumerableConfig;
            RowDataViewModel row = null;
            if (enumConfig != null)
            {
                try
                {
                    row = new ExpanderRowViewModel(enumConfig.Uri, parent) { Level = level, IsSubRowValid = enumConfig.IsSubConfigEnabled };
                    if (index > 0)
                        row.Index = index.ToString();
                    TextBlockViewModel nameCell = new TextBlockViewModel(enumConfig.Uri, row, 0) { ContentStr = enumConfig.Name };
                    row.CellCollection.Add(nameCell);
                    var cell = BuildEnumerableConfigCellViewModel(enumConfig.Candidates, enumConfig.Unit, enumConfig.NeedGrouping, row, enumConfig);
                    row.CellCollection.Add(cell);


                    TextBlockViewModel parameterValueCell = new TextBlockViewModel(enumConfig.Uri, row, 2) { ContentStr = enumConfig.Remark };

                    row.CellCollection.Add(parameterValueCell);

                    if (config.Authority == AccessAuthority.ReadOnly)
                        row.IsEnable = false;

                    this.RowDictionary.Add(enumConfig.Uri, row);
                    _allRowList.Add(row);
                    if (!string.IsNullOrEmpty(enumConfig.DisplayPath))
                    {
                        Uri uri = new Uri(Path.Combine(base.TabUri.ToString(), config.DisplayPath));
                        if (_noSavedRowDictionary.ContainsKey(uri))
                        {
                            _noSavedRowDictionary[uri].Add(new RowInfo(row, config));
                        }
                        else
                        {
                            _noSavedRowDictionary.Add(uri, new List<RowInfo>() { new RowInfo(row, config) });
                        }
                    }
                    row.IsExpand = false;
                }
                catch (Exception ex)
                {
                    PromptService.ShowExceptionMessageBox(Properties.Resources.Prompt_Warn, ex.Message, System.Windows.MessageBoxButton.OK, DRALAVIA.EasyConfig.MessageImage.Warn);
                    LoggingService.Warn(ex.StackTrace);
                }

            }

            return row;
        }

        /// <summary>
        /// Builds a plain row, not an expander, whose value cell is an IP text box. The box's
        /// initial error state is recorded for offline validation.
        /// </summary>
        private RowDataViewModel AnalysisIpStructConfig(ParameterConfig config, RowDataViewModel parent, int index, int level = 0)
        {
            StructConfig structConfig = config as StructConfig;
            RowDataViewModel row = null;
            if (structConfig != null)
            {
                try
                {

                    row = new RowDataViewModel(structConfig.Uri, parent) { Level = level };
                    if (index > 0)
                        row.Index = index.ToString();
                    TextBlockViewModel nameCell = new TextBlockViewModel(structConfig.Uri, row, 0) { ContentStr = structConfig.Name };
                    row.CellCollection.Add(nameCell);

                    IpTextBoxViewModel cell = new IpTextBoxViewModel(structConfig.Uri, row, 1)
                    { ContentStr = structConfig.Value };
                    row.CellCollection.Add(cell);

                    TextBlockViewModel parameterValueCell = new TextBlockViewModel(structConfig.Uri, row, 2);
                    if (structConfig.Remark != "")
                        parameterValueCell.ContentStr = structConfig.Remark;
                    row.CellCollection.Add(parameterValueCell);
                    if (config.Authority == AccessAuthority.ReadOnly)
                        row.IsEnable = false;

                    this.RowDictionary.Add(structConfig.Uri, row);
                    _allRowList.Add(row);
                    RecordInValid(structConfig.Uri, cell.IsError);
                    if (!string.IsNullOrEmpty(structConfig.DisplayPath))
                    {
                        Uri uri = new Uri(Path.Combine(base.TabUri.ToString(), config.DisplayPath));
                        if (_noSavedRowDictionary.ContainsKey(uri))
                        {
                            _noSavedRowDictionary[uri].Add(new RowInfo(row, config));
                        }
                        else
                        {
                            _noSavedRowDictionary.Add(uri, new List<RowInfo>() { new RowInfo(row, config) });
                        }
                    }
                }
                catch (Exception ex)
                {
                    PromptService.ShowExceptionMessageBox(DRALAVIA.ParamConfig.Properties.Resources.Prompt_Warn, ex.Message, System.Windows.MessageBoxButton.OK, DRALAVIA.EasyConfig.MessageImage.Warn);
                    LoggingService.Warn(ex.StackTrace);
                }
            }
            return row;
        }

        /// <summary>
        /// Builds a collapsed TimeRowViewModel that shows the full date and time as text, with two
        /// editable sub rows, one for the date and one for the time. Both sub rows are registered
        /// under Uris made from the config Uri with the suffixes date and time. The time row's
        /// combined error state is recorded at the end.
        /// </summary>
        private RowDataViewModel AnalysisTimeStructConfig(ParameterConfig config, RowDataViewModel parent, int index, int level = 0)
        {
            StructConfig structConfig = config as StructConfig;
            TimeRowViewModel row = null;
            if (structConfig != null)
            {
                try
                {
                    string timeFormat = "";
                    // StructType is compared here with case. DATETIME keeps milliseconds and
                    // DATETIMENOMS drops them. Any other type leaves the time format empty, so the
                    // row format becomes only the date part plus a trailing space, and the time
                    // editor gets an empty format.
                    if (structConfig.StructType == "DATETIME")
                    {
                        timeFormat = "HH:mm:ss.fff";
                    }
                    else if (structConfig.StructType == "DATETIMENOMS")
                    {
                        timeFormat = "HH:mm:ss";
                    }

                    DateTime dateTime;
                    // An unparsable or empty value falls back to a fixed DateTime instead of
                    // failing. TryParse follows the current thread's culture.
                    if (!DateTime.TryParse(structConfig.Value, out dateTime))
                        dateTime = new DateTime(1970, 1, 1, 8, 0, 0, 0);

                    // In the custom format yyyy/MM/dd, each / is replaced by the current culture's
                    // date separator, so the text shown depends on the culture.
                    row = new TimeRowViewModel(structConfig.Uri, parent) { Format = "yyyy/MM/dd " + timeFormat, Level = level };
                    if (index > 0)
                        row.Index = index.ToString();
                    TextBlockViewModel nameCell = new TextBlockViewModel(structConfig.Uri, row, 0) { ContentStr = structConfig.Name };

                    row.CellCollection.Add(nameCell);

                    // With DATETIME, a value whose time is 12:34:56.789 shows that time with its
                    // milliseconds; with DATETIMENOMS it shows 12:34:56.
                    TextBlockViewModel valueCell = new TextBlockViewModel(structConfig.Uri, row, 1) { ContentStr = dateTime.ToString(row.Format) };
                    row.CellCollection.Add(valueCell);

                    TextBlockViewModel parameterValueCell = new TextBlockViewModel(structConfig.Uri, row, 2);
                    if (structConfig.Remark != "")
                        parameterValueCell.ContentStr = structConfig.Remark;

                    row.CellCollection.Add(parameterValueCell);


                    if (config.Authority == AccessAuthority.ReadOnly)
                        row.IsEnable = false;
                    row.IsExpand = false;
                    this.RowDictionary.Add(structConfig.Uri, row);
                    _allRowList.Add(row);
                    if (!string.IsNullOrEmpty(structConfig.DisplayPath))
                    {
                        Uri uri = new Uri(Path.Combine(base.TabUri.ToString(), config.DisplayPath));
                        if (_noSavedRowDictionary.ContainsKey(uri))
                        {
                            _noSavedRowDictionary[uri].Add(new RowInfo(row, config));
                        }
                        else
                        {
                            _noSavedRowDictionary.Add(uri, new List<RowInfo>() { new RowInfo(row, config) });
                        }
                    }
                    //日期
                    Uri dateUri = structConfig.Uri.CreateUriBasedSelf("date");
                    // The date sub row has no index and sits one level deeper. Like the state bit
                    // rows, it is created with the time row's parent and then re-pointed to the
                    // time row.
                    RowDataViewModel dateSubRow = new RowDataViewModel(dateUri, parent) { Index = "", Level = level + 1 };
                    TextBlockViewModel subNameCell = new TextBlockViewModel(dateUri, row, 0)
                    {
                        ContentStr = Properties.Resources.Date
                    };
                    dateSubRow.CellCollection.Add(subNameCell);

                    // Only the date part goes to the date editor. The time editor below receives
                    // the time text in timeFormat.
                    DateEditViewModel subDateEdit = new DateEditViewModel(dateUri, row, 1, "yyyy/MM/dd")
                    {
                        Date = dateTime.Date
                    };
                    dateSubRow.CellCollection.Add(subDateEdit);

                    TextBlockViewModel subValueCell = new TextBlockViewModel(dateUri, row, 2)
                    {
                        ContentStr = ""
                    };
                    dateSubRow.CellCollection.Add(subValueCell);
                    dateSubRow.ParentRow = row;
                    row.AddSubRow(dateSubRow);
                    RowDictionary.Add(dateUri, dateSubRow);
                    _allRowList.Add(row);

                    //时间

                    Uri timeUri = structConfig.Uri.CreateUriBasedSelf("time");
                    RowDataViewModel timeSubRow = new RowDataViewModel(timeUri, parent) { Index = "", Level = level + 1 };
                    TextBlockViewModel timeSubNameCell = new TextBlockViewModel(timeUri, row, 0)
                    {
                        ContentStr = Properties.Resources.Time
                    };
                    timeSubRow.CellCollection.Add(timeSubNameCell);

                    TimeEditViewModel subTimeEdit = new TimeEditViewModel(timeUri, row, 1, timeFormat)
                    {
                        ContentStr = dateTime.ToString(timeFormat)
                    };
                    timeSubRow.CellCollection.Add(subTimeEdit);

                    TextBlockViewModel subTimeValueCell = new TextBlockViewModel(timeUri, row, 2)
                    {
                        ContentStr = ""
                    };
                    timeSubRow.CellCollection.Add(subTimeValueCell);
                    timeSubRow.ParentRow = row;
                    row.AddSubRow(timeSubRow);
                    RowDictionary.Add(timeUri, timeSubRow);
                    _allRowList.Add(row);
                    // GetIsError is read only after both sub rows are attached to the row.
                    RecordInValid(structConfig.Uri, row.GetIsError());
                }
                catch (Exception ex)
                {
                    PromptService.ShowExceptionMessageBox(DRALAVIA.ParamConfig.Properties.Resources.Prompt_Warn, ex.Message, System.Windows.MessageBoxButton.OK, DRALAVIA.EasyConfig.MessageImage.Warn);
                    LoggingService.Warn(ex.StackTrace);
                }
            }
            return row;
        }

        /// <summary>
        /// Fallback for config types without their own builder: read-only text showing Value
        /// followed by the config's Unit property, which is found by reflection when the type has
        /// one. Value 5 with Unit V shows 5V, and a type without a Unit property shows the value
        /// alone. A Unit value that is not a string makes the cast throw, which the catch reports.
        /// Cell 2 stays empty.
        /// </summary>
        private RowDataViewModel AnalysisCommonConfig(ParameterConfig config, RowDataViewModel parent, int index, int level = 0)
        {
            RowDataViewModel row = null;
            if (config != null)
            {
                try
                {
                    row = new RowDataViewModel(config.Uri, parent) { Level = level };
                    if (index > 0)
                        row.Index = index.ToString();
                    TextBlockViewModel nameCell = new TextBlockViewModel(config.Uri, row, 0) { ContentStr = config.Name };
                    row.CellCollection.Add(nameCell);
                    Type type = config.GetType();
                    PropertyInfo unitProperty = type.GetProperty("Unit");
                    string unit = "";
                    if (unitProperty != null)
                    {
                        unit = (string)unitProperty.GetValue(config, null);
                    }

                    TextBlockViewModel valueCell = new TextBlockViewModel(config.Uri, row, 1) { ContentStr = config.Value + unit };

                    row.CellCollection.Add(valueCell);

                    TextBlockViewModel parameterValueCell = new TextBlockViewModel(config.Uri, row, 2);

                    row.CellCollection.Add(parameterValueCell);

                    if (config.Authority == AccessAuthority.ReadOnly)
                        row.IsEnable = false;

                    this.RowDictionary.Add(config.Uri, row);
                    _allRowList.Add(row);
                    RecordInValid(config.Uri, valueCell.IsError);
                    if (!string.IsNullOrEmpty(config.DisplayPath))
                    {
                        Uri uri = new Uri(Path.Combine(base.TabUri.ToString(), config.DisplayPath));
                        if (_noSavedRowDictionary.ContainsKey(uri))
                        {
                            _noSavedRowDictionary[uri].Add(new RowInfo(row, config));
                        }
                        else
                        {
                            _noSavedRowDictionary.Add(uri, new List<RowInfo>() { new RowInfo(row, config) });
                        }
                    }
                }
                catch (Exception ex)
                {
                    PromptService.ShowExceptionMessageBox(DRALAVIA.ParamConfig.Properties.Resources.Prompt_Warn, ex.Message, System.Windows.MessageBoxButton.OK, DRALAVIA.EasyConfig.MessageImage.Warn);
                    LoggingService.Warn(ex.StackTrace);
                }

            }
            return row;
        }


        /// <summary>
        /// Builds one checkbox row for a single bit of a StateConfig. Its Uri extends the state Uri
        /// with the bit name, its state is copied from the state config through SetRowState, and
        /// cell 2 lists the off and on descriptions as off / on. The row is neither parked nor
        /// raised through AnalysisRowComplete; the callers attach the returned row themselves and
        /// skip it when it is null.
        /// </summary>
        private RowDataViewModel AnalysisStateSubConfig(StateConfig config, RowDataViewModel parent, string name, bool value, int level = 0)
        {
            RowDataViewModel row = null;

            try
            {
                Uri uri = config.Uri.CreateUriBasedSelf(name);
                row = new StateRowViewModel(uri, parent) { Level = level };
                base.SetRowState(row, config);
                row.Index = "";
                TextBlockViewModel nameCell = new TextBlockViewModel(uri, row, 0) { ContentStr = name };
                row.CellCollection.Add(nameCell);


                CheckBoxViewModel valueCell = new CheckBoxViewModel(uri, row, 1) { IsChecked = value };
                row.CellCollection.Add(valueCell);

                TextBlockViewModel parameterValueCell = new TextBlockViewModel(uri, row, 2) { ContentStr = string.Format("{0} / {1}", config.StateOffDesc, config.StateOnDesc) };

                row.CellCollection.Add(parameterValueCell);

                if (config.Authority == AccessAuthority.ReadOnly)
                    row.IsEnable = false;

                this.RowDictionary.Add(uri, row);
                _allRowList.Add(row);
            }
            catch (Exception ex)
            {
                PromptService.ShowExceptionMessageBox(DRALAVIA.ParamConfig.Properties.Resources.Prompt_Warn, ex.Message, System.Windows.MessageBoxButton.OK, DRALAVIA.EasyConfig.MessageImage.Warn);
                LoggingService.Warn(ex.StackTrace);
            }


            return row;
        }

        /// <summary>
        /// Shows the raw Value string of a read-only struct as plain text, with no date or time
        /// editors. AnalysisConfig routes only read-only configs here, so on that path the IsEnable
        /// check below disables the row.
        /// </summary>
        private RowDataViewModel AnalysisReadOnlyTimeConfig(ParameterConfig config, RowDataViewModel parent, int index, int level = 0)
        {
            RowDataViewModel row = null;
            if (config != null)
            {
                try
                {
                    row = new RowDataViewModel(config.Uri, parent) { Level = level };
                    if (index > 0)
                        row.Index = index.ToString();
                    TextBlockViewModel nameCell = new TextBlockViewModel(config.Uri, row, 0) { ContentStr = config.Name };
                    row.CellCollection.Add(nameCell);
                    TextBlockViewModel valueCell = new TextBlockViewModel(config.Uri, row, 1) { ContentStr = config.Value };

                    row.CellCollection.Add(valueCell);

                    TextBlockViewModel parameterValueCell = new TextBlockViewModel(config.Uri, row, 2);

                    row.CellCollection.Add(parameterValueCell);

                    if (config.Authority == AccessAuthority.ReadOnly)
                        row.IsEnable = false;

                    this.RowDictionary.Add(config.Uri, row);
                    _allRowList.Add(row);
                    RecordInValid(config.Uri, valueCell.IsError);

                    if (!string.IsNullOrEmpty(config.DisplayPath))
                    {
                        Uri uri = new Uri(Path.Combine(base.TabUri.ToString(), config.DisplayPath));
                        if (_noSavedRowDictionary.ContainsKey(uri))
                        {
                            _noSavedRowDictionary[uri].Add(new RowInfo(row, config));
                        }
                        else
                        {
                            _noSavedRowDictionary.Add(uri, new List<RowInfo>() { new RowInfo(row, config) });
                        }
                    }
                }
                catch (Exception ex)
                {
                    PromptService.ShowExceptionMessageBox(DRALAVIA.ParamConfig.Properties.Resources.Prompt_Warn, ex.Message, System.Windows.MessageBoxButton.OK, DRALAVIA.EasyConfig.MessageImage.Warn);
                    LoggingService.Warn(ex.StackTrace);
                }
            }
            return row;
        }

        #region 配置刷新
        /// <summary>
        /// Receives config change notifications. Only Uris that have a row in RowDictionary are
        /// handled, and the work is passed to ChangeRecordProperty together with the name of the
        /// changed property.
        /// </summary>
        public override void ParameterConfigChanged(object sender, ConfigPropertyChangedEventArgs arg)
        {
            if (this.RowDictionary.ContainsKey(arg.ConfigUri))
            {
                RowDataViewModel item = this.RowDictionary[arg.ConfigUri];
                if (item != null)
                    this.ChangeRecordProperty(item, arg.PropertyName);
            }
        }

        /// <summary>
        /// On the main window's thread, re-reads the current config for the row's Uri and routes it
        /// to the handler for its type. The is checks are tried in order and the first match wins,
        /// so a type derived from one listed earlier goes to that earlier handler. A null config,
        /// or a type that none of the checks matches, changes nothing.
        /// </summary>
        private void ChangeRecordProperty(RowDataViewModel item, string property)
        {

            ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () =>
            {
                ParameterConfig config = this.ChangedConfig(item.RecordUri);
                if (config != null)
                {
                    if (config is NumericalConfig)
                        this.ChangeNumericalConfig(item, property, config);
                    else if (config is StringConfig)
                        this.ChangeStringConfig(item, property, config);
                    else if (config is NumStringConfig)
                        this.ChangeNumStringConfig(item, property, config);
                    else if (config is StructConfig)
                        this.ChangeStructConfig(item, property, config);
                    else if (config is EnumerableConfig)
                        this.ChangeEnumerableConfig(item, property, config);
                    else if (config is StateConfig)
                        this.ChangeStateConfig(item, property, config);
                    else if (config is ExtendEnumerableConfig)
                        this.ChangeEnumerableConfigGroup(item, property, config);
                    else if (config is GroupConfig)
                        this.ChangeConfigGroup(item, property, config);
                }
            }, true);
        }


        /// <summary>
        /// Uris hosted in a config file are read from the offline service. Every other host kind,
        /// online devices included, is read from the online service.
        /// </summary>
        private ParameterConfig ChangedConfig(Uri uri)
        {
            if (uri.HostKind == Uri.UriHostKind.ConfigFile)
            {
                return OfflineConfigService.GetConfigData(uri);
            }
            return OnlineConfigService.GetConfigData(uri);
        }

        /// <summary>
        /// Applies one changed NumericalConfig property to a row built by AnalysisNumericalConfig
        /// or AnalysisByteConfig, reaching cells by position: 0 name, 1 number box, 2 range text.
        /// Value, Min and Max record validity again because each can move the value in or out of
        /// range. Format, Min, Max, Unit and Remark rebuild the range text in the same form used
        /// when the row was built. Property names not listed here are ignored.
        /// </summary>
        private void ChangeNumericalConfig(RowDataViewModel item, string property, ParameterConfig config)
        {
            NumericalConfig numConfig = config as NumericalConfig;
            if (numConfig == null)
            {
                return;
            }

            if (property == "Name")
            {
                if (item.CellCollection.Count > 0)
                {
                    TextBlockViewModel translateCell = item.CellCollection[0] as TextBlockViewModel;
                    if (translateCell != null)
                    {
                        translateCell.ContentStr = numConfig.Name;
                    }
                }
            }
            else if (property == "Value")
            {
                if (item.CellCollection.Count > 0)
                {
                    NumberTextBoxViewModel numberCell = item.CellCollection[1] as NumberTextBoxViewModel;
                    if (numberCell != null)
                    {
                        if (numConfig.Format.ToLowerInvariant().Contains("x")) //16进制
                        {
                            numberCell.ContentStr = numConfig.Value;
                        }
                        else
                        {
                            numberCell.ContentStr = numConfig.Value;
                        }
                        // Validity is read after the new content is set, so RecordInValid receives
                        // the cell's error state for the new value.
                        RecordInValid(item.RecordUri, numberCell.IsError);
                    }
                }
            }
            else if (property == "Remark")
            {
                if (item.CellCollection.Count > 0)
                {
                    TextBlockViewModel parameterValueCell = item.CellCollection[2] as TextBlockViewModel;
                    NumberTextBoxViewModel numberCell = item.CellCollection[1] as NumberTextBoxViewModel;
                    if (parameterValueCell != null && numberCell != null)
                    {
                        parameterValueCell.ContentStr = string.Format("{0}~{1}{2}", numberCell.FormatedValue(numConfig.Min), numberCell.FormatedValue(numConfig.Max), numConfig.Unit);
                        if (numConfig.Remark != "")
                            parameterValueCell.ContentStr += string.Format("（{0}）", numConfig.Remark);
                    }


                }
            }
            else if (property == "State")
            {
                // A change of enable state can change the numbering, because AnalysisConfigs
                // advances its counter only for enabled configs. So after the row's state is set,
                // the indexes are computed again for the whole grid.
                base.SetRowState(item, config);
                base.ResetIndex();
            }
            else if (property == "Format")
            {
                if (item.CellCollection.Count > 0)
                {
                    NumberTextBoxViewModel numberCell = item.CellCollection[1] as NumberTextBoxViewModel;
                    if (numberCell != null)
                    {
                        // The format is set on the number box before the range text is rebuilt, so
                        // FormatedValue renders the bounds in the new format.
                        numberCell.Format = numConfig.Format;

                    }
                    TextBlockViewModel parameterValueCell = item.CellCollection[2] as TextBlockViewModel;
                    if (parameterValueCell != null && numberCell != null)
                    {
                        parameterValueCell.ContentStr = string.Format("{0}~{1}{2}", numberCell.FormatedValue(numConfig.Min), numberCell.FormatedValue(numConfig.Max), numConfig.Unit);
                        if (numConfig.Remark != "")
                            parameterValueCell.ContentStr += string.Format("（{0}）", numConfig.Remark);
                    }
                }
            }
            else if (property == "Min")
            {
                if (item.CellCollection.Count > 0)
                {
                    NumberTextBoxViewModel numberCell = item.CellCollection[1] as NumberTextBoxViewModel;
                    if (numberCell != null)
                    {
                        // Min is updated on the box before its error state is read, so a value
                        // that is now below the bound is recorded as invalid.
                        numberCell.Min = numConfig.Min;
                        RecordInValid(item.RecordUri, numberCell.IsError);
                    }
                    TextBlockViewModel parameterValueCell = item.CellCollection[2] as TextBlockViewModel;
                    if (parameterValueCell != null && numberCell != null)
                    {
                        parameterValueCell.ContentStr = string.Format("{0}~{1}{2}", numberCell.FormatedValue(numConfig.Min), numberCell.FormatedValue(numConfig.Max), numConfig.Unit);

                        if (numConfig.Remark != "")
                            parameterValueCell.ContentStr += string.Format("（{0}）", numConfig.Remark);

                    }
                }
            }
            else if (property == "Max")
            {
                if (item.CellCollection.Count > 0)
                {
                    NumberTextBoxViewModel numberCell = item.CellCollection[1] as NumberTextBoxViewModel;
                    if (numberCell != null)
                    {
                        // Same order as for Min: the new upper bound is set first, so a value now
                        // above it is recorded as invalid.
                        numberCell.Max = numConfig.Max;
                        RecordInValid(item.RecordUri, numberCell.IsError);
                    }
                    TextBlockViewModel parameterValueCell = item.CellCollection[2] as TextBlockViewModel;
                    if (parameterValueCell != null && numberCell != null)
                    {
                        parameterValueCell.ContentStr = string.Format("{0}~{1}{2}", numberCell.FormatedValue(numConfig.Min), numberCell.FormatedValue(numConfig.Max), numConfig.Unit);

                        if (numConfig.Remark != "")
                            parameterValueCell.ContentStr += string.Format("（{0}）", numConfig.Remark);

                    }

                }
            }
            else if (property == "Multiplicator")
            {
                if (item.CellCollection.Count > 0)
                {


                }
            }
            else if (property == "Step")
            {
                if (item.CellCollection.Count > 0)
                {
                    NumberTextBoxViewModel numberCell = item.CellCollection[1] as NumberTextBoxViewModel;
                    if (numberCell != null)
                    {
                        numberCell.Step = numConfig.Step;
                    }
                }
            }
            else if (property == "Unit")
            {
                if (item.CellCollection.Count > 0)
                {
                    NumberTextBoxViewModel numberCell = item.CellCollection[1] as NumberTextBoxViewModel;
                    if (numberCell != null)
                    {
                        numberCell.Unit = numConfig.Unit;
                    }
                    TextBlockViewModel parameterValueCell = item.CellCollection[2] as TextBlockViewModel;
                    if (parameterValueCell != null && numberCell != null)
                    {
                        parameterValueCell.ContentStr = string.Format("{0}~{1}{2}", numberCell.FormatedValue(numConfig.Min), numberCell.FormatedValue(numConfig.Max), numConfig.Unit);

                        if (numConfig.Remark != "")
                            parameterValueCell.ContentStr += string.Format("（{0}）", numConfig.Remark);

                    }
                }
            }
        }

        /// <summary>
        /// Handles Name, Value and State for StringConfig rows. The Value branch needs at least two
        /// cells before it touches the character box at index 1, and then it records the box's
        /// error state.
        /// </summary>
        private void ChangeStringConfig(RowDataViewModel item, string property, ParameterConfig config)
        {
            StringConfig stringConfig = config as StringConfig;
            if (stringConfig == null)
            {
                return;
            }
            if (property == "Name")
            {
                if (item.CellCollection.Count >= 1)
                {
                    TextBlockViewModel translateCell = item.CellCollection[0] as TextBlockViewModel;
                    if (translateCell != null)
                    {
                        translateCell.ContentStr = stringConfig.Name;
                    }
                }
            }
            else if (property == "Value")
            {
                if (item.CellCollection.Count >= 2)
                {
                    CharacterTextBoxViewModel stringTextBox = item.CellCollection[1] as CharacterTextBoxViewModel;
                    if (stringTextBox != null)
                    {
                        stringTextBox.ContentStr = stringConfig.Value;
                        RecordInValid(item.RecordUri, stringTextBox.IsError);

                    }


                }
            }
            else if (property == "Remark")
            {
                if (item.CellCollection.Count > 0)
                { }
            }
            else if (property == "State")
            {
                base.SetRowState(item, config);
                base.ResetIndex();
            }
        }

        /// <summary>
        /// Same handling as ChangeStringConfig, applied to NumStringConfig rows.
        /// </summary>
        private void ChangeNumStringConfig(RowDataViewModel item, string property, ParameterConfig config)
        {
            NumStringConfig stringConfig = config as NumStringConfig;
            if (stringConfig == null)
            {
                return;
            }
            if (property == "Name")
            {
                if (item.CellCollection.Count >= 1)
                {
                    TextBlockViewModel translateCell = item.CellCollection[0] as TextBlockViewModel;
                    if (translateCell != null)
                    {
                        translateCell.ContentStr = stringConfig.Name;
                    }
                }
            }
            else if (property == "Value")
            {
                if (item.CellCollection.Count >= 2)
                {
                    CharacterTextBoxViewModel stringTextBox = item.CellCollection[1] as CharacterTextBoxViewModel;
                    if (stringTextBox != null)
                    {
                        stringTextBox.ContentStr = stringConfig.Value;
                        RecordInValid(item.RecordUri, stringTextBox.IsError);

                    }


                }
            }
            else if (property == "Remark")
            {
                if (item.CellCollection.Count > 0)
                { }
            }
            else if (property == "State")
            {
                base.SetRowState(item, config);
                base.ResetIndex();
            }
        }

        /// <summary>
        /// Updates IP, editable time and read-only time rows for a StructConfig. On a Value change
        /// it tries each kind of cell that can sit at index 1, and only the branch whose cast
        /// succeeds does anything. An IP box takes the text and records its error; a checkbox cell
        /// whose IsChecked is false leads to SetValue on the row as a TimeRowViewModel; a text cell
        /// shows the raw value.
        /// </summary>
        private void ChangeStructConfig(RowDataViewModel item, string property, ParameterConfig config)
        {
            StructConfig structConfig = config as StructConfig;
            if (structConfig == null)
            {
                return;
            }
            if (property == "Name")
            {
                if (item.CellCollection.Count >= 1)
                {
                    TextBlockViewModel translateCell = item.CellCollection[0] as TextBlockViewModel;
                    if (translateCell != null)
                    {
                        translateCell.ContentStr = structConfig.Name;
                    }
                }
            }
            else if (property == "Value")
            {
                if (item.CellCollection.Count >= 2)
                {
                    IpTextBoxViewModel stringTextBox = item.CellCollection[1] as IpTextBoxViewModel;
                    if (stringTextBox != null)
                    {
                        stringTextBox.ContentStr = structConfig.Value;
                        RecordInValid(item.RecordUri, stringTextBox.IsError);
                    }

                    CheckBoxViewModel valueCell = item.CellCollection[1] as CheckBoxViewModel;
                    if (valueCell != null)
                    {
                        if (valueCell.IsChecked == false)
                        {
                            TimeRowViewModel timeRow = (TimeRowViewModel)item;
                            timeRow.SetValue(structConfig.Value);
                            this.RecordInValid(item.RecordUri, timeRow.GetIsError());
                        }
                    }

                    // For online-device Uris, any TimeRowViewModel is refreshed through SetValue,
                    // whatever kind of cell it has at index 1.
                    if (structConfig.Uri.HostKind == Uri.UriHostKind.OnlineDevice)
                    {
                        if (item is TimeRowViewModel)
                        {
                            TimeRowViewModel timeRow = (TimeRowViewModel)item;
                            timeRow.SetValue(structConfig.Value);
                        }
                    }

                    TextBlockViewModel stateValueCell = item.CellCollection[1] as TextBlockViewModel;
                    if (stateValueCell != null)
                    {
                        stateValueCell.ContentStr = structConfig.Value;
                    }
                }
            }
            else if (property == "Remark")
            {
                if (item.CellCollection.Count > 0)
                { }
            }
            else if (property == "State")
            {
                base.SetRowState(item, config);
                base.ResetIndex();
            }
        }

        /// <summary>
        /// A Value change updates whichever cell kind was created: the combo box gets a new
        /// SelectedValue, and the link cell gets new text. Unit and Candidates affect only
        /// combo-box cells, and SetItems replaces the combo box's list from the candidate
        /// dictionary.
        /// </summary>
        private void ChangeEnumerableConfig(RowDataViewModel item, string property, ParameterConfig config)
        {
            EnumerableConfig enumConfig = config as EnumerableConfig;
            if (enumConfig == null)
            {
                return;
            }
            if (property == "Name")
            {
                if (item.CellCollection.Count >= 1)
                {
                    TextBlockViewModel translateCell = item.CellCollection[0] as TextBlockViewModel;
                    if (translateCell != null)
                    {
                        translateCell.ContentStr = enumConfig.Name;
                    }
                }
            }
            else if (property == "Value")
            {
                if (item.CellCollection.Count >= 2)
                {
                    ComboboxViewModel cell = item.CellCollection[1] as ComboboxViewModel;
                    if (cell != null)
                    {
                        cell.SelectedValue = enumConfig.Value;
                    }
                    if (item.CellCollection[1] is LinkViewModel)
                    {
                        (item.CellCollection[1] as LinkViewModel).ContentStr = enumConfig.Value;

                    }

                }
            }
            else if (property == "Remark") { }
            else if (property == "State")
            {
                base.SetRowState(item, config);
                base.ResetIndex();
            }
            else if (property == "Unit")
            {
                if (item.CellCollection.Count > 0)
                {
                    ComboboxViewModel cell = item.CellCollection[1] as ComboboxViewModel;
                    if (cell != null)
                    {
                        cell.Unit = enumConfig.Unit;
                    }
                }
            }
            else if (property == "Candidates")
            {
                if (item.CellCollection.Count > 0)
                {
                    ComboboxViewModel cell = item.CellCollection[1] as ComboboxViewModel;
                    if (cell != null)
                    {
                        cell.SetItems(enumConfig.Candidates);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps a state row's checkbox sub rows in step with its StateConfig. Value reads each bit
        /// again with the same sorted keys and the same rule used when the row was built, pairing
        /// sub row i with the i-th smallest key. BitFunction resizes the list of sub rows: surplus
        /// rows are removed from the end, and missing ones are added unchecked.
        /// </summary>
        private void ChangeStateConfig(RowDataViewModel item, string property, ParameterConfig config)
        {
            StateConfig stateConfig = config as StateConfig;
            if (stateConfig == null)
            {
                return;
            }
            if (property == "Name")
            {
                if (item.CellCollection.Count >= 1)
                {
                    TextBlockViewModel translateCell = item.CellCollection[0] as TextBlockViewModel;
                    if (translateCell != null)
                    {
                        translateCell.ContentStr = stateConfig.Name;
                    }
                }
            }
            else if (property == "Value")
            {
                if (item.CellCollection.Count >= 2)
                {
                    List<long> keys = (from x in stateConfig.BitFunction.Keys select x).ToList<long>();
                    keys.Sort();
                    // The loop runs over the existing sub rows, not over the keys, and reads
                    // keys[i] for each sub row. It therefore needs at least as many keys as there
                    // are sub rows.
                    for (int i = 0; i < item.SubRowDataViewModels.Count; i++)
                    {
                        string statusStr = "0";
                        if ((int)keys[i] < stateConfig.Value.Length)
                        {
                            statusStr = stateConfig.Value.Substring((int)keys[i], 1);
                        }
                        bool value = (statusStr == "0" ? false : true);
                        CheckBoxViewModel cell = item.SubRowDataViewModels[i].CellCollection[1] as CheckBoxViewModel;
                        if (cell != null)
                        {
                            cell.IsChecked = value;
                        }
                    }

                }
            }
            else if (property == "Remark") { }
            else if (property == "State")
            {
                base.SetRowState(item, config);
                base.ResetIndex();
            }
            else if (property == "BitFunction")
            {
                if (item.CellCollection.Count > 0)
                {
                    // Shrinking: with 5 sub rows and 3 bits, rows 3 and 4 are removed from
                    // RowDictionary, _allRowList and the visible DataCollection, and then cut from
                    // the sub-row list with one RemoveRange. The trailing rows are the ones
                    // removed, whichever bits were dropped.
                    if (item.SubRowDataViewModels.Count > stateConfig.BitFunction.Count)
                    {
                        for (int j = stateConfig.BitFunction.Count; j < item.SubRowDataViewModels.Count; j++)
                        {
                            this.RowDictionary.Remove(item.SubRowDataViewModels[j].RecordUri);
                            _allRowList.Remove(item.SubRowDataViewModels[j]);
                            base.DataCollection.Remove(item.SubRowDataViewModels[j]);
                        }
                        item.SubRowDataViewModels.RemoveRange(stateConfig.BitFunction.Count, item.SubRowDataViewModels.Count - stateConfig.BitFunction.Count);
                    }
                    else
                    {
                        StateRowViewModel stateRow = item as StateRowViewModel;
                        List<long> keys = (from x in stateConfig.BitFunction.Keys select x).ToList<long>();

                        // Growing: new rows start unchecked and take their names from BitFunction
                        // in the order its Keys yield, beginning at the current sub-row count.
                        // They are created with the state row's parent and its Level + 1, then
                        // attached to the state row, which is collapsed again. Equal counts also
                        // land in this branch and add nothing.
                        for (int i = item.SubRowDataViewModels.Count; i < stateConfig.BitFunction.Count; i++)
                        {
                            RowDataViewModel subRow = this.AnalysisStateSubConfig(stateConfig, stateRow.ParentRow, stateConfig.BitFunction[keys[i]], false, stateRow.Level + 1);
                            if (subRow != null)
                            {
                                subRow.ParentRow = stateRow;
                                stateRow.AddSubRow(subRow);
                            }
                        }
                        stateRow.IsExpand = false;
                    }


                }
            }
            else if (property == "StateOnDesc")
            {
                if (item.CellCollection.Count > 0)
                { }
            }
            else if (property == "StateOnDesc")
            {
                if (item.CellCollection.Count > 0)
                { }
            }
        }

        /// <summary>
        /// Group rows react only to Name and State. A State change applies the row state again and
        /// renumbers the grid.
        /// </summary>
        private void ChangeConfigGroup(RowDataViewModel item, string property, ParameterConfig config)
        {
            GroupConfig groupConfig = config as GroupConfig;
            if (groupConfig == null)
            {
                return;
            }

            if (property == "Name")
            {
                if (item.CellCollection.Count > 0)
                {
                    TextBlockViewModel translateCell = item.CellCollection[0] as TextBlockViewModel;
                    if (translateCell != null)
                    {
                        translateCell.ContentStr = groupConfig.Name;
                    }
                }
            }
            else if (property == "Remark")
            {
                if (item.CellCollection.Count >= 3)
                { }
            }
            else if (property == "State")
            {
                base.SetRowState(item, config);
                base.ResetIndex();
            }
        }

        /// <summary>
        /// Handles ExtendEnumerableConfig rows. Besides the enumerable value updates, a Value
        /// change reads IsSubConfigEnabled again, stores it on the row for JudgeRowValid and
        /// recomputes each sub row's offline validity, because a new value can enable or disable
        /// the whole list of sub rows.
        /// </summary>
        private void ChangeEnumerableConfigGroup(RowDataViewModel item, string property, ParameterConfig config)
        {
            ExtendEnumerableConfig enumConfig = (ExtendEnumerableConfig)config;
            ExpanderRowViewModel groupItem = (ExpanderRowViewModel)item;
            if (enumConfig == null || groupItem == null)
            {
                return;
            }

            if (property == "Name")
            {
                if (groupItem.CellCollection.Count >= 1)
                {
                    TextBlockViewModel translateCell = groupItem.CellCollection[0] as TextBlockViewModel;
                    if (translateCell != null)
                    {
                        translateCell.ContentStr = enumConfig.Name;
                    }
                }
            }
            else if (property == "Value")
            {
                if (groupItem.CellCollection.Count >= 2)
                {
                    ComboboxViewModel cell = groupItem.CellCollection[1] as ComboboxViewModel;
                    if (cell != null)
                    {
                        cell.SelectedValue = enumConfig.Value;
                    }
                    if (groupItem.CellCollection[1] is LinkViewModel)
                    {
                        (groupItem.CellCollection[1] as LinkViewModel).ContentStr = enumConfig.Value;

                    }
                    // Validity is refreshed only when the value cell is a combo box or a link, the
                    // two kinds that BuildEnumerableConfigCellViewModel creates.
                    if (groupItem.CellCollection[1] is ComboboxViewModel || groupItem.CellCollection[1] is LinkViewModel)
                    {
                        // With the sub configs disabled, every sub row is recorded as valid. With
                        // them enabled, a sub row is invalid only if it is visible and its value
                        // cell reports an error.
                        groupItem.IsSubRowValid = enumConfig.IsSubConfigEnabled;
                        foreach (var subItem in groupItem.SubRowDataViewModels)
                        {
                            if (subItem.CellCollection.Count >= 2)
                            {
                                if (enumConfig.IsSubConfigEnabled)
                                {
                                    this.RecordInValid(subItem.RecordUri, subItem.CanVisible && subItem.CellCollection[1].IsError);
                                }
                                else
                                {
                                    this.RecordInValid(subItem.RecordUri, false);
                                }

                            }
                        }
                    }
                }
            }
            else if (property == "Remark")
            {
                if (groupItem.CellCollection.Count >= 3)
                { }
            }
            else if (property == "State")
            {
                base.SetRowState(groupItem, config);
                base.ResetIndex();
            }
            else if (property == "Unit")
            {
                if (groupItem.CellCollection.Count > 0)
                {
                    ComboboxViewModel cell = groupItem.CellCollection[1] as ComboboxViewModel;
                    if (cell != null)
                    {
                        cell.Unit = enumConfig.Unit;
                    }
                }
            }
            else if (property == "Candidates")
            {
                if (groupItem.CellCollection.Count > 0)
                {
                    ComboboxViewModel cell = groupItem.CellCollection[1] as ComboboxViewModel;
                    if (cell != null)
                    {
                        cell.SetItems(enumConfig.Candidates);
                    }
                }
            }
        }



        #endregion
        /// <summary>
        /// Calls the handler synchronously on the current thread when it is not null. With no
        /// subscribers the argument is dropped.
        /// </summary>
        private void RaiseEvent(EventHandler<AnalysisRowCompleteArg> handler, AnalysisRowCompleteArg arg)
        {
            if (handler != null)
            {
                handler(this, arg);
            }
        }

        /// <summary>
        /// Links one finished row into the grid on the main window's thread. A null row, or a
        /// GroupConfig row with no sub rows, is ignored; this works because a group's children are
        /// raised before the group itself. Otherwise the first column is made visible once a group
        /// row, a state row or any row with sub rows appears, and it is not hidden again here.
        /// </summary>
        private void OnAnalysisRowComplete(object sender, AnalysisRowCompleteArg arg)
        {
            ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () =>
            {
                if (arg == null)
                    return;
                if (arg.CurrentRow == null || (arg.Data is GroupConfig && arg.CurrentRow.SubRowDataViewModels.Count == 0))
                    return;
                //解析有子集的组，或者状态组就把详细的列显示
                if (arg.Data is GroupConfig || arg.Data is StateConfig)
                {
                    ((DataGrid)this.BaseGridView.DataGrid).Columns[0].Visibility = System.Windows.Visibility.Visible;
                }
                else if (arg.CurrentRow.SubRowDataViewModels.Count > 0)
                {
                    ((DataGrid)this.BaseGridView.DataGrid).Columns[0].Visibility = System.Windows.Visibility.Visible;
                }
                // Subscribing RowExpand lets expanding or collapsing this row insert or remove its
                // sub rows in DataCollection.
                if (arg.CurrentRow != null)
                {
                    arg.CurrentRow.RowExpand += this.RowExpand;
                    arg.CurrentRow.ParentRow = arg.ParentRow;
                    if (arg.ParentRow != null)
                    {
                        ParameterConfig config = (ParameterConfig)arg.Data;
                        // The child is added to the parent's sub rows when it has no DisplayPath,
                        // or when it has one and the parent's RecordUri.IsBaseOf(config.Uri) is
                        // false, as for rows released from _noSavedRowDictionary. When that check
                        // is true for a DisplayPath row, the row keeps its ParentRow link but is
                        // not added to the parent's list here.
                        if (string.IsNullOrEmpty(config.DisplayPath) || (!string.IsNullOrEmpty(config.DisplayPath) && !arg.ParentRow.RecordUri.IsBaseOf(config.Uri)))
                        {
                            arg.ParentRow.SubRowDataViewModels.Add(arg.CurrentRow);
                            // Sub rows carry no index text.
                            arg.CurrentRow.Index = "";
                        }
                    }
                    else
                    {
                        // Only top-level rows go straight into DataCollection. Sub rows enter it
                        // when their parent is expanded.
                        this.DataCollection.Add(arg.CurrentRow);

                    }
                    // The config's state is applied once the row is linked, so the parent and
                    // top-level cases end the same way.
                    base.SetRowState(arg.CurrentRow, (ParameterConfig)arg.Data);
                }
            }, true);
        }


        /// <summary>
        /// The indexes given during the walk are counters kept per level. ResetIndex computes them
        /// again, on the main window's thread, once the whole tree has been linked.
        /// </summary>
        private void OnAnalysisComplete(object sender, EventArgs arg)
        {
            ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () =>
                {

                    base.ResetIndex();
                }, true);

        }


        /// <summary>
        /// Returns the fixed cell template for a column. Column 0 uses Column3TextBlockTemple
        /// through FindResource, which throws if the key cannot be found. Column 1 has none, so its
        /// selectors decide. Column 2 uses Column5TextBlockTemple through the resource indexer,
        /// which returns null when the key is missing. Columns past 2 get null.
        /// </summary>
        protected override DataTemplate SetColumnTemple(int column)
        {
            List<DataTemplate> columnTemples = new List<DataTemplate>() { (DataTemplate)this.BaseGridView.FindResource("Column3TextBlockTemple"), null, (DataTemplate)this.BaseGridView.Resources["Column5TextBlockTemple"] };
            if (column < columnTemples.Count)
                return columnTemples[column];
            return null;
        }

        /// <summary>
        /// Only column 1, the value column, gets an edit template selector, so it is the only
        /// column with an editing template. Columns 0 and 2, and any beyond, get null.
        /// </summary>
        protected override DataTemplateSelector SetColumnEditTemplateSelector(int column)
        {
            List<DataTemplateSelector> columnEditTemples = new List<DataTemplateSelector>() { null, (DataTemplateSelector)this.BaseGridView.Resources["Column4EditSelector"], null };
            if (column < columnEditTemples.Count)
            {
                return columnEditTemples[column];
            }
            return null;
        }

        /// <summary>
        /// Column 1 chooses its display template for each cell through Column4Selector, because
        /// that column holds cells of different view model types. The other columns use the fixed
        /// templates from SetColumnTemple.
        /// </summary>
        protected override DataTemplateSelector SetColumnTemplateSelector(int column)
        {
            List<DataTemplateSelector> columnTemples = new List<DataTemplateSelector>() { null, (DataTemplateSelector)this.BaseGridView.Resources["Column4Selector"], null };
            if (column < columnTemples.Count)
            {
                return columnTemples[column];
            }
            return null;
        }


        /// <summary>
        /// Shows or hides a row's direct sub rows in the flat DataCollection. Expanding inserts
        /// them right after the row in their stored order: a row at position 4 with sub rows A and
        /// B puts A at 5 and B at 6. Collapsing removes each direct sub row from DataCollection.
        /// </summary>
        private void RowExpand(object o, EventArgs arg)
        {
            RowDataViewModel item = (RowDataViewModel)o;
            if (item != null)
            {
                if (item.IsExpand)
                {
                    int index = this.DataCollection.IndexOf(item);
                    if (index >= 0)
                    {
                        foreach (var childItem in item.SubRowDataViewModels)
                        {
                            this.DataCollection.Insert(index + 1, childItem);
                            index++;
                        }
                    }
                    else if (item.ParentRow != null)
                    {
                        // A row that is not yet in DataCollection has its parent expanded first.
                        // The row's position is then looked up again, and the sub rows are
                        // inserted only if the row is now present.
                        item.ParentRow.IsExpand = true;
                        int theIndex = this.DataCollection.IndexOf(item);
                        if (theIndex >= 0)
                        {
                            foreach (var childItem in item.SubRowDataViewModels)
                            {
                                this.DataCollection.Insert(theIndex + 1, childItem);
                                theIndex++;
                            }
                        }

                    }

                }
                else
                {
                    foreach (var childItem in item.SubRowDataViewModels)
                    {
                        this.DataCollection.Remove(childItem);
                    }
                }
            }
        }




        #region 搜索功能
        /// <summary>
        /// Walks up from the row and expands each collapsed ancestor, the nearest first. It stops
        /// at the first ancestor that is already expanded, without looking further up.
        /// </summary>
        private void ExpandRow(RowDataViewModel row)
        {
            RowDataViewModel parent = row.ParentRow;
            while (parent != null)
            {
                if (!parent.IsExpand)
                {
                    parent.IsExpand = true;
                    parent = parent.ParentRow;
                }
                else
                    parent = null;
            }
        }

        /// <summary>
        /// 离线模式下记录校验结果
        /// </summary>
        private void RecordInValid(Uri uri, bool isError)
        {
            // Only config-file Uris are recorded. For online Uris this method stores nothing.
            if (uri.HostKind == Uri.UriHostKind.ConfigFile)
            {
                OfflineConfigService.UpdateParameterValidState(uri, isError);
            }
        }

        /// <summary>
        /// 行的所有父亲节点都是启用状态才启用搜索
        /// </summary>
        private bool JudgeRowValid(RowDataViewModel row)
        {
            // Only ExpanderRowViewModel ancestors are checked, and the first one whose
            // IsSubRowValid is false ends the walk. The row's own flag is not consulted, so an
            // extend-enumerable row stays searchable while its children are excluded.
            bool result = true;
            RowDataViewModel parent = row.ParentRow;
            while (parent != null)
            {
                ExpanderRowViewModel expandRow = parent as ExpanderRowViewModel;
                if (expandRow != null)
                {
                    if (!expandRow.IsSubRowValid)
                    {
                        result = false;
                        break;
                    }
                }
                parent = parent.ParentRow;
            }
            return result;
        }
        /// <summary>
        /// Marks matching cells across all rows in _allRowList, appends them to searchcellList in
        /// row and cell order, and returns through currentCell the first match whose row is
        /// visible, or null. searchcellList is only added to, so the caller decides whether it
        /// starts empty. Rows under a disabled extend-enumerable are skipped entirely, so their
        /// cells keep any earlier IsSearched flag.
        /// </summary>
        public void Search(string searchStr, List<DataGridBaseViewModel> searchcellList, out DataGridBaseViewModel currentCell)
        {
            DataGridBaseViewModel cell = null;

            foreach (RowDataViewModel row in _allRowList)
            {
                if (JudgeRowValid(row))
                {
                    foreach (DataGridBaseViewModel cellItem in row.CellCollection)
                    {
                        Type type = cellItem.GetType();
                        // Each cell type is probed by reflection for a ContentWidthUnit property.
                        // Cells without one are searched as empty text and never match.
                        PropertyInfo unitProperty = type.GetProperty("ContentWidthUnit");
                        string wholeContent = "";
                        if (unitProperty != null)
                        {
                            wholeContent = (string)unitProperty.GetValue(cellItem, null);
                        }

                        // Case-insensitive substring match using invariant lowercasing; for
                        // example, searching volt matches a cell whose text is Volt 12V. An empty
                        // search string matches nothing, even though every string contains the
                        // empty string.
                        if (wholeContent.ToLowerInvariant().Contains(searchStr.ToLowerInvariant()) && !string.IsNullOrEmpty(searchStr))
                        {
                            cellItem.IsSearched = true;
                            if (row.ParentRow != null)
                            {
                                // Ancestors are expanded so that RowExpand inserts a matched sub
                                // row into DataCollection.
                                this.ExpandRow(row);
                            }

                            if (cell == null)
                            {
                                // The first match becomes current only if its row is visible. A
                                // later match can take its place only while none has been chosen.
                                if (row.CanVisible)
                                    cell = cellItem;
                            }
                            searchcellList.Add(cellItem);
                        }
                        else
                        {
                            // Non-matching cells are cleared, so highlights from an earlier search
                            // go away.
                            cellItem.IsSearched = false;
                        }
                    }
                }

            }
            currentCell = cell;
        }

        #endregion
    }
}
