/*
 * Adapts an offline logic view and its OfflineLogicViewModel to the BasicLogicConfig contract. The
 * constructor builds the view, creates its view model and sets it as DataContext, so
 * CreatPageControl returns that same view on every call. The other overrides forward grid loading,
 * event release, saving and error checks to the view model, and RefreshData does nothing.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.LogicConfig
{
    /// <summary>
    /// 逻辑配置的服务类
    /// </summary>
    internal class OfflineLogicConfig : BasicLogicConfig
    {
        #region MEMBER

        private readonly OfflineLogicView _configView;
        private readonly OfflineLogicViewModel _configViewModel;

        #endregion

        #region Method
        public OfflineLogicConfig(Uri tabUri)
        {
            // _uri is set before the view model is created because the view model is built from
            // it.
            _uri = tabUri;
            _configView = new OfflineLogicView();
            _configViewModel = new OfflineLogicViewModel(_configView, _uri);
            _configView.DataContext = _configViewModel;
        }

        public override Control CreatPageControl(Uri tabUri)
        {
            return _configView;
        }

        public override void LoadGrid(ParamConfigGroup dataGroup)
        {
            _configViewModel.FillDataGridContent(dataGroup.ParameterConfigData);
        }

        public override void FireEvent()
        {
            _configViewModel.FireEvent();
        }

        public override void RefreshData()
        {
        }

        public override void Save()
        {
            _configViewModel.Save();
        }

        public override IList<Uri> HasError()
        {
            return _configViewModel.CheckErrors();
        }
        #endregion
    }
}
