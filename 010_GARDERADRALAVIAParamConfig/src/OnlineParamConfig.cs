/*
 * Online implementation of BasicParamConfig. It builds one OnlineConfigView with its view model
 * and forwards grid loading, saving, error checks, event detaching and refresh to that view model.
 * CreatPageControl returns that same view whatever Uri is passed. RefreshData delegates to
 * RefreshDataGridContent, which reads from the device on each call after the first.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.ParamConfig.Properties;

namespace GARDERA.DRALAVIA.ParamConfig
{
    internal class OnlineParamConfig : BasicParamConfig
    {
        private readonly OnlineConfigView _configView;
        private readonly OnlineConfigViewModel _configViewModel;
       
        public OnlineParamConfig(Uri tabUri)
        {
            // _uri must be set first, because the view model keeps it for filtering changes and
            // for device reads.
            _uri = tabUri;
            _configView = new OnlineConfigView();
            _configViewModel = new OnlineConfigViewModel(_configView, _uri);
            // The view needs the view model as its DataContext, because the grid and the search
            // box get their own contexts inside it.
            _configView.DataContext = _configViewModel;
        }

        public override Control CreatPageControl(Uri tabUri)
        {
            return _configView;
        }

        public override void LoadGrid(ParamConfigGroup param)
        {
            // Each call rebuilds the columns, then fills the rows. Once the grid finishes its
            // analysis, the view model reads from the device.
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
            _configViewModel.RefreshDataGridContent();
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
