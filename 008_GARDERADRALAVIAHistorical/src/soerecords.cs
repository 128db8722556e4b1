/*
 * Adapts the SOE records view and its SoeRecordsViewModel to the BaseService tab contract, in the
 * same shape as FrozenData. The constructor creates the view, builds the model around it with the
 * tab Uri and sets the model as the view's DataContext. LoadGrid returns the model's FillGrid
 * result, and RefreshData forwards to the model's refresh.
 */
using System;
using System.Collections.Generic;
using GARDERA.DRALAVIA.ControlLibrary;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.ZENRIREX.Framework.Presentation;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.Historical
{
    class SoeRecords : BaseService
    {
        private readonly SoeRecordsView _historyView;
        private readonly SoeRecordsViewModel _historyViewModel;

        public SoeRecords(Uri tabUri)
        {
            _historyView = new SoeRecordsView();
            _historyViewModel = new SoeRecordsViewModel(_historyView, tabUri);
            _historyView.DataContext = _historyViewModel;
        }

        public override System.Windows.Controls.Control CreatPageControl(Uri tabUri)
        {
            return _historyView;
        }
       
        public override string LoadGrid(Uri tabUri)
        {
            return _historyViewModel.FillGrid();
        }

        public override void LoadContent(HistoricDataGroup dataGroup)
        {

        }

        public override void FireEvent()
        {

        }

        public override void RefreshData()
        {
            // The refresh goes through the model instance created in the constructor, which is the
            // one bound to the view.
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
