/*
 * Backs the offline font configuration view. It binds itself to the view's layout root and binds a
 * FontConfigGridViewModel to the data grid, then forwards fill, save, error checks and reset-all
 * to that grid model. From construction it listens to the static DeviceFunction.PropertyChanged
 * event and passes on only changes under its own Uri. FireEvent removes that handler and must be
 * called to stop the notifications. When the grid model reports that analysis is complete, the
 * prompt shade is closed.
 */
using System.Collections.Generic;
using System.Windows;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.FontConfig.Properties;
using System.Windows.Input;

namespace GARDERA.DRALAVIA.FontConfig
{
    /// <summary>
    /// 离线字模配置
    /// </summary>
    public class OfflineFontViewModel
    {
        private OfflineFontView _configView;
        private Uri _configUri;
        private readonly FontConfigGridViewModel _baseViewModel;

        /// <summary>
        /// 字符重置命令
        /// </summary>
        private DelegateCommand _resetAllCmd;
        public ICommand ResetAllCmd
        {
            get
            {
                // Created on first access and reused. It delegates to the grid model's
                // ResetAllData.
                return _resetAllCmd ?? (_resetAllCmd = new DelegateCommand(ResetAllData));
            }
        }

        private void ResetAllData(object o)
        {
            _baseViewModel.ResetAllData();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OfflineFontViewModel" /> class.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="uri">The URI.</param>
        public OfflineFontViewModel(OfflineFontView view, Uri uri)
        {
            _configView = view;
            _configUri = uri;
            view.LayoutRoot.DataContext = this;
            // The data grid gets the grid model as its own DataContext, which replaces the one it
            // would otherwise inherit from the layout root.
            _baseViewModel = new FontConfigGridViewModel(view.DataGrid, uri);
            view.DataGrid.DataContext = _baseViewModel;
            _baseViewModel.AnalysisComplete += OnAnalysisComplete;
            HireEvent();
        }


        /// <summary>
        /// 显示配置数据
        /// </summary>
        /// <param name="contentList"></param>
        public void FillDataGridContent(List<ParameterConfig> contentList)
        {
            _baseViewModel.FillDataGridContent(contentList);

        }

        /// <summary>
        /// 显示配置数据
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
            DeviceFunction.PropertyChanged -= ParameterConfigChanged;
        }

        public IList<Uri> CheckErrors()
        {
            return _baseViewModel.CheckErrors();
        }


        /// <summary>
        /// Called when [analysis complete].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="arg">The arg.</param>
        private void OnAnalysisComplete(object sender, System.EventArgs arg)
        {
            PromptService.CloseShade();
        }


        /// <summary>
        /// 数据发生变化，需同步更新
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="arg">The arg.</param>
        private void ParameterConfigChanged(object sender, ConfigPropertyChangedEventArgs arg)
        {
            // IsBaseOf keeps changes from other configuration nodes out of this grid. An event for
            // a Uri under this page's Uri is forwarded, while one for an unrelated Uri is ignored.
            if (_configUri.IsBaseOf(arg.ConfigUri))
            {
                _baseViewModel.FontConfigChanged(sender, arg);
            }
        }

        /// <summary>
        ///  订阅事件
        /// </summary>
        private void HireEvent()
        {
            // Paired with FireEvent. The static event holds a reference to this instance until the
            // handler is removed.
            DeviceFunction.PropertyChanged += ParameterConfigChanged;
        }

    }
}
