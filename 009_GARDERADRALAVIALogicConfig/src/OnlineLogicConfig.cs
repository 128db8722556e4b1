/*
 * Online counterpart of the offline adapter. The constructor builds an OnlineLogicView with an
 * OnlineLogicViewModel as its DataContext, CreatPageControl returns that view, and the overrides
 * forward to the view model. RefreshData here calls RefreshDataGridContent, which runs the device
 * read command on every call after the first.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.LogicConfig
{
    /// <summary>
    /// 在线配置中的逻辑配置
    /// </summary>
    internal class OnlineLogicConfig : BasicLogicConfig
    {
        #region Private members
        private readonly OnlineLogicView _configView;
        private readonly OnlineLogicViewModel _configViewModel;
        #endregion

        public OnlineLogicConfig(Uri tabUri)
        {
            _uri = tabUri;
            _configView = new OnlineLogicView();
            _configViewModel = new OnlineLogicViewModel(_configView, _uri);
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
            // The first call only sets a flag; later calls run the read command.
            _configViewModel.RefreshDataGridContent();
        }

        public override void Save()
        {
            _configViewModel.Save();
        }

        public override IList<Uri> HasError()
        {
            return _configViewModel.CheckErrors();
        }
    }
}
