using System.Collections.Generic;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.FontConfig
{
    class OnlineFontConfig : BasicFontConfig
    {

        private readonly OnlineFontView _configView;

        /// <summary>
        /// Gets the config view model.
        /// </summary>
        /// <value>
        /// The config view model.
        /// </value>
        private readonly OnlineFontViewModel _configViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="OnlineFontConfig"/> class.
        /// </summary>
        /// <param name="tabUri">The tab URI.</param>
        public OnlineFontConfig(Uri tabUri)
        {
            _uri = tabUri;
            _configView = new OnlineFontView();
            _configViewModel = new OnlineFontViewModel(_configView, _uri);
            _configView.DataContext = _configViewModel;
        }

        /// <summary>
        /// Creats the page control.
        /// </summary>
        /// <param name="tabUri">The tab URI.</param>
        /// <returns>页面界面</returns>
        public override System.Windows.Controls.Control CreatPageControl(Uri tabUri)
        {
            return _configView;
        }

        /// <summary>
        /// Loads the grid.
        /// </summary>
        /// <param name="dataGroup">The data group.</param>
        public override void LoadGrid(ParamConfigGroup dataGroup)
        {
            // Passes the group's parameter list to the grid for display.
            _configViewModel.FillDataGridContent(dataGroup.ParameterConfigData);

        }

        /// <summary>
        /// Fires the event.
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
            // Each refresh after the first re-reads the group from the device.
            _configViewModel.RefreshDataGridContent();
        }

        /// <summary>
        /// Saves this instance.
        /// </summary>
        public override void Save()
        {
            _configViewModel.Save();
        }

        /// <summary>
        /// Check the error tab
        /// </summary>
        /// <returns></returns>
        public override IList<Uri> HasError()
        {
            return _configViewModel.CheckErrors();
        }
    }
}
