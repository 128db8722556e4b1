/*
 * Connects an offline parameter page to a grid view model and a search box view model, each bound
 * to its own part of the view. The constructor subscribes to the static
 * DeviceFunction.PropertyChanged, and the handler stays attached until FireEvent removes it.
 * Changes under this page's Uri go to the grid, and then the current search runs again. Each
 * search sets the current cell, and a change of current cell scrolls its row into view.
 */
using System;
using System.Collections.Generic;
using GARDERA.DRALAVIA.ControlLibrary;
using GARDERA.DRALAVIA.EasyConfig;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;
using DataGridBaseViewModel = GARDERA.DRALAVIA.ControlLibrary.DataGridBaseViewModel;

namespace GARDERA.DRALAVIA.ParamConfig
{
    /// <summary>
    /// OfflineConfigViewModel Class
    /// </summary>
    public class OfflineConfigViewModel
    {
        #region Private Variables

        private OfflineConfigView _configView;
        private Uri _configUri;
        private readonly ParamConfigGridViewModel _baseViewModel;
        private readonly SearchViewModel _searchViewModel;
        #endregion
        #region Constructor Summary
        /// <summary>
        /// Initializes a new instance of the OfflineConfigViewModel class.
        /// </summary>
        public OfflineConfigViewModel(OfflineConfigView view, Uri uri)
        {
            _configView = view;
            _configUri = uri;

            // The grid view model gets the page Uri. Its AnalysisComplete closes the shade through
            // PromptService.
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
        /// <param name="contentList"></param>
        public void RefreshDataGridContent(List<ParameterConfig> contentList)
        {
           
        }

        public void Save()
        {
            _baseViewModel.Save();
        }

        public void FireEvent()
        {
            // Detaches the handler added by HireEvent. While it is attached, the static event
            // holds a reference to this instance and keeps forwarding changes.
            DeviceFunction.PropertyChanged -= ParameterConfigChanged;
        }


        public IList<Uri> CheckErrors()
        {
            return _baseViewModel.CheckErrors();
        }
        #endregion Operation Summary
        
        #region Control Event
        private void OnAnalysisComplete(object sender, EventArgs arg)
        {
            PromptService.CloseShade(null);
        }

        private void ParameterConfigChanged(object sender, ConfigPropertyChangedEventArgs arg)
        {
            // Changes for other pages are ignored. Only those whose ConfigUri passes IsBaseOf
            // against this page's Uri reach the grid.
            if (_configUri.IsBaseOf(arg.ConfigUri))
            {
                _baseViewModel.ParameterConfigChanged(sender, arg);
                // Runs the search again with the current text, since a changed value can add or
                // remove matches.
                OnSearch(null,null);
            }
        }

        private void OnSearch(object sender, EventArgs arg)
        {
            string searchStr = _searchViewModel.SearchStr;
            DataGridBaseViewModel currentCell;
            List<DataGridBaseViewModel> searchedCellList = new List<DataGridBaseViewModel>();
            // Search fills the new list with matching cells and returns the cell to make current,
            // and both go to the search view model.
            _baseViewModel.Search(searchStr, searchedCellList, out currentCell);
            _searchViewModel.CurrentCell = currentCell;
            _searchViewModel.SearchedCellList = searchedCellList;
        }

        private void OnCurrentCellChanged(object sender, EventArgs arg)
        {
            // With no current cell, the scroll position stays as it is.
            if (_searchViewModel.CurrentCell != null)
            {
                _configView.ConfigGrid.DataGrid.ScrollIntoView(_searchViewModel.CurrentCell.Row);
            }
        }
        #endregion

        /// <summary>
        /// Called once, from the constructor. FireEvent undoes it.
        /// </summary>
        private void HireEvent()
        {
            DeviceFunction.PropertyChanged += ParameterConfigChanged;
        }
    }
}
