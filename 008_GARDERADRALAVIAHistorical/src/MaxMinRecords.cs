/*
 * Wraps a MaxMinRecordsView and its MaxMinRecordsViewModel as a tab service. The constructor
 * builds the view, gives it the view model as DataContext, and LoadGrid, FireEvent and RefreshData
 * hand their work to that view model. LoadContent, ActiveTab and Save do nothing, and HasError
 * returns null.
 */
using GARDERA.DRALAVIA.EasyConfig;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.ServiceModel;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.Historical
{
    /// <summary>
    /// 历史最值服务类
    /// </summary>
    class MaxMinRecords : BaseService
    {
        private readonly MaxMinRecordsView _historyView;
        private readonly MaxMinRecordsViewModel _historyViewModel;

        public MaxMinRecords(Uri tabUri)
        {
            _historyView = new MaxMinRecordsView();
            _historyViewModel = new MaxMinRecordsViewModel(_historyView, tabUri);
            _historyView.DataContext = _historyViewModel;
        }

        /// <summary>
        /// Returns the view built in the constructor whatever tabUri is passed, so every call gives
        /// the same control.
        /// </summary>
        public override Control CreatPageControl(Uri tabUri)
        {
            return _historyView;
        }

        public override string LoadGrid(Uri tabUri)
        {
            // The string that FillGrid returns is passed through unchanged as this tab's result.
            return _historyViewModel.FillGrid();
        }

        public override void LoadContent(HistoricDataGroup dataGroup)
        {
        }

        public override void FireEvent()
        {
            _historyViewModel.FireEvent();
        }

        public override void RefreshData()
        {
            _historyViewModel.RefreshDataGridContent();
        }

        public override void ActiveTab(bool isActive)
        {
        }

        public override void Save()
        { }

        public override IList<Uri> HasError()
        {
            return null;
        }
    }
}
