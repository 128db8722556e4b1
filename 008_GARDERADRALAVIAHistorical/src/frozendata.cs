/*
 * Adapts the frozen-data view and its FrozenDataViewModel to the BaseService tab contract. The
 * constructor binds the model to the view as its DataContext. LoadGrid sets up columns, filter
 * properties and default sort, and returns the group name. RefreshData starts a device read
 * through the model.
 */
using System;
using System.Collections.Generic;
using GARDERA.DRALAVIA.ControlLibrary;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.ZENRIREX.Framework.Presentation;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.Historical
{
    class FrozenData : BaseService
    {
        private readonly FrozenDataView _historyView;
        private readonly FrozenDataViewModel _historyViewModel;

        public FrozenData(Uri tabUri) 
        {
            _historyView = new FrozenDataView();
            _historyViewModel = new FrozenDataViewModel(_historyView, tabUri);
            _historyView.DataContext = _historyViewModel;
        }

        public override System.Windows.Controls.Control CreatPageControl(Uri tabUri)
        {
            return _historyView;
        }

        /// <summary>
        /// Call this before RefreshData. Until the header step runs, the filterable-property list
        /// stays empty and the query keeps its initial newest-first time sort.
        /// </summary>
        public override string LoadGrid(Uri tabUri)
        {
            return _historyViewModel.FillDataGridHeader();
        }

        public override void LoadContent(HistoricDataGroup dataGroup)
        {

        }

        public override void FireEvent()
        {
            
        }

        public override void RefreshData()
        {
            _historyViewModel.RefreshDataGridContent();
        }

        public override void ActiveTab(bool isActive)
        { 
            
        }

        public override void Save()
        {

        }

        public override IList<Uri> HasError()
        {
            return null;
        }
    }
}
