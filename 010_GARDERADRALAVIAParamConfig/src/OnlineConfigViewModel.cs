/*
 * Connects an online parameter page to a grid view model, a search box view model and device read
 * and write commands. The constructor subscribes to the static DeviceFunction.PropertyChanged
 * until FireEvent detaches it. Changes under ConfigUri go to the grid, and then the current search
 * runs again. When the grid reports AnalysisComplete, the page's values are read from the device.
 * Later RefreshDataGridContent calls read again, but the first call only marks the page as
 * initialized.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using GARDERA.DRALAVIA.ControlLibrary;
using GARDERA.DRALAVIA.EasyConfig;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;
using DataGridBaseViewModel = GARDERA.DRALAVIA.ControlLibrary.DataGridBaseViewModel;

namespace GARDERA.DRALAVIA.ParamConfig
{
    /// <summary>
    /// OnlineConfigViewModel Class
    /// </summary>
    public class OnlineConfigViewModel
    {
        #region Private Variables

        private OnlineConfigView _configView;
        private readonly ParamConfigGridViewModel _baseViewModel;
        private readonly SearchViewModel _searchViewModel;
        /// <summary>
        /// Stays false until the first RefreshDataGridContent call, which therefore skips the
        /// device read.
        /// </summary>
        private bool _hasInitialed;
        #endregion

        #region Public Properties
        public ICommand ReadCommand { get; private set; }
        public ICommand WriteCommand { get; private set; }
        public Uri ConfigUri { get; private set; }
        #endregion
        #region Constructor Summary
        /// <summary>
        /// Initializes a new instance of the OnlineConfigViewModel class.
        /// </summary>
        public OnlineConfigViewModel(OnlineConfigView view, Uri uri)
        {
            _configView = view;
            ConfigUri = uri;
            // A new pair of commands for each view model, executed with ConfigUri as the
            // parameter.
            ReadCommand = new ReadFromDeviceCommand();
            WriteCommand = new WriteToDeviceCommand();
            _hasInitialed = false;        

            _baseViewModel = new ParamConfigGridViewModel(view.ConfigGrid, uri);
            view.ConfigGrid.DataContext = _baseViewModel;
            _baseViewModel.AnalysisComplete += OnAnalysisComplete;

            _searchViewModel = new SearchViewModel();
            view.SearchTextBox.DataContext = _searchViewModel;
            _searchViewModel.Search += OnSearch;
            _searchViewModel.CurrentCellChanged += OnCurrentCellChanged;
            
            HireEvent();
        }
        #endregion Constructor Summary
     
        #region Operation Summary
        public void FillDataGridHeader(List<DatagridHeader> headList)
        {
            _baseViewModel.FillDataGridHeader(headList,null);
        }

        public void FillDataGridContent(List<ParameterConfig> contentList)
        {
            _baseViewModel.FillDataGridContent(contentList);
        }

        /// <summary>
        /// Refresh
        /// </summary>
        public void RefreshDataGridContent()
        {
            // Trace: the first call skips the read and sets the flag, and the second and each
            // later call run ReadCommand.Execute(ConfigUri).
            if(_hasInitialed && ReadCommand!=null)
            {
                ReadCommand.Execute(ConfigUri);
            }
            _hasInitialed = true;
        }

        public void Save()
        {
            _baseViewModel.Save();
        }

        public void FireEvent()
        {
            // Detaches the handler added by HireEvent. While it is attached, the static event
            // holds a reference to this instance.
            DeviceFunction.PropertyChanged -= ParameterConfigChanged;
        }


        public IList<Uri> CheckErrors()
        {
            return _baseViewModel.CheckErrors();
        }
        #endregion Operation Summary
        #region Private

        #region Control Event
        private void ParameterConfigChanged(object sender, ConfigPropertyChangedEventArgs arg)
        {
            // Ignores changes for other pages. Only a ConfigUri that passes IsBaseOf against this
            // page's Uri reaches the grid.
            if (ConfigUri.IsBaseOf(arg.ConfigUri))
            {
                _baseViewModel.ParameterConfigChanged(sender, arg);
                // Runs the search again so its matches reflect the changed value.
                OnSearch(null,null);
            }
        }

        private void OnAnalysisComplete(object sender, EventArgs arg)
        {
            // After the grid has analysed its content, the page's values are read from the device,
            // so loading a grid leads to a read.
            if (ReadCommand != null)
            {
                ReadCommand.Execute(ConfigUri);
            }
        }

        private void HireEvent()
        {
            // Called once, from the constructor. FireEvent undoes it.
            DeviceFunction.PropertyChanged += ParameterConfigChanged;
        }

        private void OnSearch(object sender, EventArgs arg)
        {
            string searchStr = _searchViewModel.SearchStr;
            DataGridBaseViewModel currentCell;
            List<DataGridBaseViewModel> searchedCellList = new List<DataGridBaseViewModel>();
            // Fills the new list with matching cells and returns the cell to make current, and
            // both go to the search view model.
            _baseViewModel.Search(searchStr,searchedCellList,out currentCell);
            _searchViewModel.CurrentCell = currentCell;
            _searchViewModel.SearchedCellList = searchedCellList;
        }

        private void OnCurrentCellChanged(object sender, EventArgs arg)
        {
            // With no current cell, the scroll position stays as it is.
            if(_searchViewModel.CurrentCell!=null)
            {
                _configView.ConfigGrid.DataGrid.ScrollIntoView(_searchViewModel.CurrentCell.Row);
            }
        }
        #endregion
        #endregion
    }
}
