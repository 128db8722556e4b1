/*
 * Offline implementation of BasicParamConfig. It creates one OfflineConfigView and its view model
 * up front, and forwards grid loading, saving, error checks and event detaching to that view
 * model. CreatPageControl ignores its argument and returns the same view on every call.
 * RefreshData does nothing here.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.ParamConfig.Properties;

namespace GARDERA.DRALAVIA.ParamConfig
{
    internal class OfflineParamConfig : BasicParamConfig
    {
        private readonly OfflineConfigView _configView;
        private readonly OfflineConfigViewModel _configViewModel;
       
        public OfflineParamConfig(Uri tabUri)
        {
            // _uri must be set before the view model is built, which keeps it to filter change
            // events.
            _uri = tabUri;
            _configView = new OfflineConfigView();
            _configViewModel = new OfflineConfigViewModel(_configView, _uri);
            // The view model is the DataContext of the whole view, while its constructor has
            // already given the grid and the search box their own contexts.
            _configView.DataContext = _configViewModel;
        }

        public override Control CreatPageControl(Uri tabUri)
        {
            return _configView;
        }

        public override void LoadGrid(ParamConfigGroup param)
        {
            // Each call rebuilds the columns from GetHeaders, then fills the rows from the group's
            // ParameterConfigData.
            _configViewModel.FillDataGridHeader(GetHeaders());
            _configViewModel.FillDataGridContent(param.ParameterConfigData);
        }
       
        public override void FireEvent()
        {
            _configViewModel.FireEvent();
        }

        public override void Save()
        {
            _configViewModel.Save();
        }

        public override IList<Uri> HasError()
        {
            return _configViewModel.CheckErrors();
        }

        public override void RefreshData()
        {
          
        }

        #region private
        /// <summary>
        /// Builds three columns, each 150 wide, with localized option, config and description
        /// captions in that order.
        /// </summary>
        private List<DatagridHeader> GetHeaders()
        {
            List<DatagridHeader> headers = new List<DatagridHeader>();

            DatagridHeader header1 = new DatagridHeader();
            header1.ColumnWidth = 150;
            header1.HeaderDesc = Resources.DataGid_Header_Option;
            headers.Add(header1);

            DatagridHeader header2 = new DatagridHeader();
            header2.ColumnWidth = 150;
            header2.HeaderDesc = Resources.DataGid_Header_Config;
            headers.Add(header2);

            DatagridHeader header3 = new DatagridHeader();
            header3.ColumnWidth = 150;
            header3.HeaderDesc = Resources.DataGid_Header_Desc;
            headers.Add(header3);

            return headers;
        }
    #endregion
    }
}
