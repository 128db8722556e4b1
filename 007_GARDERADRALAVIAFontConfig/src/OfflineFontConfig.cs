using System.Windows.Controls;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.FontConfig
{
    /// <summary>
    ///     OfflineFontConfig process main frame.
    /// </summary>
    internal class OfflineFontConfig : BasicFontConfig
    {
        /// <summary>
        ///     View
        /// </summary>
        private readonly OfflineFontView _configView;

        /// <summary>
        ///     ViewModel
        /// </summary>
        private readonly OfflineFontViewModel _configViewModel;

        /// <summary>
        ///     Initializes a new instance of the <see cref="OfflineFontConfig" /> class.
        /// </summary>
        /// <param name="tabUri"></param>
        public OfflineFontConfig(Uri tabUri)
        {
            // The URI is stored first because the view model is built with it.
            _uri = tabUri;
            _configView = new OfflineFontView();
            _configViewModel = new OfflineFontViewModel(_configView, _uri);
            // The DataContext is set here so the view binds to this view model.
            _configView.DataContext = _configViewModel;
        }

        #region Override of BasicFontConfig

        /// <summary>
        ///     Creates the page control.
        /// </summary>
        /// <param name="tabUri">The tab URI.</param>
        /// <returns>Control.</returns>
        public override Control CreatPageControl(Uri tabUri)
        {
            return _configView;
        }

        /// <summary>
        ///     Loads the grid.
        /// </summary>
        public override void LoadGrid(ParamConfigGroup dataGroup)
        {
            // Only the parameter entries of the group are passed to the grid.
            _configViewModel.FillDataGridContent(dataGroup.ParameterConfigData);
        }

        /// <summary>
        ///     Fires the event after pane close.
        /// </summary>
        public override void FireEvent()
        {
            _configViewModel.FireEvent();
        }

        /// <summary>
        /// Refreshes the data.
        /// </summary>
        public override void RefreshData()
        {
        }

        /// <summary>
        ///     Save dit content.
        /// </summary>
        public override void Save()
        {
            _configViewModel.Save();
        }

        /// <summary>
        ///     Check error.
        /// </summary>
        public override System.Collections.Generic.IList<Uri> HasError()
        {
            return _configViewModel.CheckErrors();
        }

        #endregion Overrides
    }
}
