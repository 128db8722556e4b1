using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using GARDERA.DRALAVIA.EasyConfig;
using System.Threading;
using System.Globalization;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.FontConfig
{
    /// <summary>
    ///     the using binding source by offlineFont's usercontrol  
    /// </summary>
    public class FontConfigGridViewModel : BaseViewModel
    {
        #region Variables

        /// <summary>
        ///     The current offline font config view
        /// </summary>
        private readonly DataGrid BaseGridView;
             
        /// <summary>
        ///     The row dictionary
        /// </summary>
        private readonly Dictionary<Uri, FontDataViewModel> RowDictionary;

        /// <summary>
        /// The is all selected
        /// </summary>
        private Boolean? _isAllSelected;

        /// <summary>
        /// The is all selected enable
        /// </summary>
        private Boolean _isAllSelectedEnable;

        #endregion Variables

        #region Event

        /// <summary>
        /// Occurs when [analysis complete].
        /// </summary>
        public event EventHandler AnalysisComplete;

        /// <summary>
        /// Occurs when [check changed].
        /// </summary>
        public event EventHandler CheckChanged;

        #endregion

        #region Properties

        /// <summary>
        /// if the data in grid has selected,then it's value is true.
        /// Gets or sets a value indicating whether this instance is all selected.
        /// </summary>
        public Boolean? IsAllSelected
        {
            get { return _isAllSelected; }
            set
            {
                // Notifies only on a real change. Null, true and false are compared as distinct
                // values.
                if (!Object.Equals(_isAllSelected, value))
                {
                    _isAllSelected = value;
                    Notify("IsAllSelected");
                }
            }
        }

        /// <summary>
        /// When the soft open the control select all button enable, other times it should be disable.
        /// Gets or sets a value indicating whether this instance is all selected enable.
        /// </summary>
        public Boolean IsAllSelectedEnable
        {
            get { return _isAllSelectedEnable; }
            set
            {
                if (!Object.Equals(_isAllSelectedEnable, value))
                {
                    _isAllSelectedEnable = value;
                    Notify("IsAllSelectedEnable");
                }
            }
        }

        /// <summary>
        ///     The Observable Collection for datagrid item source
        /// </summary>
        public ObservableCollection<FontDataViewModel> DataCollection { get; set; }

        // Represents the method that will handle some command such as 
        // button clicking and so on.
        private ICommand _selectedAllCmd;
        /// <summary>
        /// This command is created once and shared by every row as its ClickCmd, so each row click
        /// re-evaluates the header state.
        /// </summary>
        private DelegateCommand _selectedSingleCmd;
        /// <summary>
        /// Gets the select all command.
        /// </summary>
        public ICommand SelectedAllCmd
        {
            get { return _selectedAllCmd ?? (_selectedAllCmd = new DelegateCommand(SelectedAll)); }
        }

        /// <summary>
        /// Gets the select single command.
        /// </summary>
        public ICommand SelectedSingleCmd
        {
            get { return _selectedSingleCmd ?? (_selectedSingleCmd = new DelegateCommand(SelectedSingle)); }
        }

        /// <summary>
        /// Selecteds all.
        /// </summary>
        /// <param name="o">The o.</param>
        private void SelectedAll(Object o)
        {
            // An indeterminate header is treated as unchecked before it is applied to the rows.
            if (!_isAllSelected.HasValue)
            {
                IsAllSelected = false;
            }

            foreach (FontDataViewModel item in DataCollection)
            {
                // After the step above this is never null, so every row takes the header value.
                if (_isAllSelected != null)
                    item.IsChecked = (Boolean) _isAllSelected;
            }

            // Recomputes the header from the rows and raises CheckChanged.
            ResetAllSelectState();
        }

        /// <summary>
        /// Selecteds the single.
        /// </summary>
        /// <param name="o">The o.</param>
        private void SelectedSingle(Object o)
        {
            // With no rows the loop does nothing and the header becomes true.
            Boolean? result = true;
            Boolean canUpdate = true;
            for (int i = 0; i < DataCollection.Count; ++i)
            {
                // The first row sets the reference value. Any row that differs from it makes the
                // header indeterminate, for example checked, checked, unchecked gives null.
                if (i == 0) result = DataCollection[i].IsChecked;
                else
                {
                    if (result != DataCollection[i].IsChecked)
                    {
                        IsAllSelected = null;
                        canUpdate = false;
                        break;
                    }
                }
            }

            // The header is set only when all rows agree, and then it takes their shared value.
            if (canUpdate)
                IsAllSelected = result;

            if (CheckChanged != null)
            {
                CheckChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        /// <summary>
        /// States all select.
        /// </summary>
        public void ResetAllSelectState()
        {
            SelectedSingle(null);
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="FontConfigGridViewModel" /> class.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="uri">The uri.</param>
        public FontConfigGridViewModel(DataGrid view, Uri uri)
        {
            BaseGridView = view;
            DataCollection = new ObservableCollection<FontDataViewModel>();
            RowDictionary = new Dictionary<Uri, FontDataViewModel>();
        }

        /// <summary>
        ///     Creates the data grid content from Device.
        /// </summary>
        /// <param name="contentList">The content list.</param>
        public void FillDataGridContent(List<ParameterConfig> contentList)
        {
            DataCollection.Clear();
            RowDictionary.Clear();
            // Select-all is enabled only when there is at least one row.
            IsAllSelectedEnable = contentList.Count > 0;
            AnalysisRowConfig(contentList);

            // Rows flagged SkipToWrite count as unselected. None flagged makes the header true,
            // all flagged makes it false, and a mix makes it null.
            int selectedCount = contentList.Count(o => o.SkipToWrite);
            if (selectedCount == 0)
            {
                IsAllSelected = true;
            }
            else if (selectedCount == contentList.Count)
            {
                IsAllSelected = false;
            }
            else
            {
                IsAllSelected = null;
            }

            if (CheckChanged != null)
            {
                CheckChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Builds one row per config on a pool thread while a prompt is shown, then raises
        /// AnalysisComplete. With an empty list the event is raised at once.
        /// </summary>
        private void AnalysisRowConfig(List<ParameterConfig> contentList)
        {
            // The names are swapped here, but the values go back to the same properties below. The
            // worker therefore runs with the caller's culture and UI culture.
            CultureInfo UICulture = Thread.CurrentThread.CurrentCulture;
            CultureInfo CultureInfo = Thread.CurrentThread.CurrentUICulture;
            
            if (contentList.Count > 0)
            {
                ThreadPool.QueueUserWorkItem(o =>
                {
                    Thread.CurrentThread.CurrentCulture = UICulture;
                    Thread.CurrentThread.CurrentUICulture = CultureInfo;
                    foreach (ParameterConfig config in contentList)
                    {
                        // Entries that are not CustomizedCharacterConfig still get a row, built
                        // from a null config.
                        CustomizedCharacterConfig customConfig = config as CustomizedCharacterConfig;
                        FontDataViewModel font = new FontDataViewModel(customConfig);
                        font.ClickCmd = SelectedSingleCmd;
                        // The grid is bound to DataCollection, so rows are added on the main
                        // window's thread.
                        ThreadTransform.Invoke(GARDERA.ZENRIREX.Framework.Presentation.WorkbenchSingleton.MainWindow, () => DataCollection.Add(font), true);
                        // A duplicate Uri makes Add throw partway through the list on the worker
                        // thread.
                        RowDictionary.Add(config.Uri, font);
                    }

                    if (AnalysisComplete != null)
                    {
                        AnalysisComplete(this, null);
                    }
                });
                PromptService.ShowExceptShade(null, Properties.Resources.Prompt_CreatingGrid, null, true);
            }
            else
            {
                if (AnalysisComplete != null)
                {
                    AnalysisComplete(this, null);
                }
            }
        }

       /// <summary>
        /// Saves this instance.
        /// </summary>
        public void Save()
        {
            // Save only clears the edit flags. Nothing is written from this method.
            foreach (System.Collections.Generic.KeyValuePair<Uri, FontDataViewModel> row in RowDictionary)
            {
                row.Value.IsEdited = false;
            }
        }

        /// <summary>
        /// Check has error or not.
        /// </summary>
        /// <returns>The URIs of the records that have errors.</returns>
        public IList<Uri> CheckErrors()
        {
            IList<Uri> errorList = new List<Uri>();
            // Returns an empty list when no row has an error.
            foreach (FontDataViewModel value in RowDictionary.Values)
            {
                if (value.IsError)
                    errorList.Add(value.RecordUri);
            }
            return errorList;
        }

        /// <summary>
        /// Fonts the config changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="arg">The event data.</param>
        public void FontConfigChanged(object sender, ConfigPropertyChangedEventArgs arg)
        {
            // Changes to configs that have no row here are ignored.
            if (RowDictionary.ContainsKey(arg.ConfigUri))
            {
                FontDataViewModel item = RowDictionary[arg.ConfigUri];
                if (item != null)
                    this.ChangeRecordProperty(item, arg.PropertyName);
            }
        }

        /// <summary>
        /// Changeds the config.
        /// </summary>
        /// <param name="uri">The uri.</param>
        /// <returns>{ParameterConfig}.</returns>
        private ParameterConfig ChangedConfig(Uri uri)
        {
            // Reads from the offline store for offline URIs. Any other host kind goes to the
            // online store.
            if (uri.HostKind == Uri.UriHostKind.ConfigFile)
                return OfflineConfigService.GetConfigData(uri);
            else
                return OnlineConfigService.GetConfigData(uri);
        }

        /// <summary>
        /// Changes the record property.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="property">The property.</param>
        private void ChangeRecordProperty(FontDataViewModel item, String property)
        {
            // Runs on the main window's thread because it changes properties bound to the grid.
            ThreadTransform.Invoke(GARDERA.ZENRIREX.Framework.Presentation.WorkbenchSingleton.MainWindow, () =>
            {
                var changeConfig = ChangedConfig(item.RecordUri);
                
                if (changeConfig != null && changeConfig is CustomizedCharacterConfig)
                {
                    var customizedCharacterConfig = changeConfig as CustomizedCharacterConfig;

                    if (customizedCharacterConfig == null)
                        return;

                    // Only Character and MatrixBytes are copied. Other property names do nothing.
                    if (property == "Character")
                    {
                        item.Character = customizedCharacterConfig.Character;
                    }
                    else if (property == "MatrixBytes")
                    {
                        item.MatrixBytes = customizedCharacterConfig.MatrixBytes;
                    }
                }
            }, true);
        }

        /// <summary>
        /// Resets all data.
        /// </summary>
        public void ResetAllData()
        {
            foreach (FontDataViewModel item in DataCollection)
            {
                item.ClearData();
            }
        }

        #region Overrides of APropertyChangedHelper

        /// <summary>
        /// Refresh DataGrid.
        /// </summary>
        public override void RefreshView()
        {
        }

        #endregion Overrides
    }
}
