using System;
using System.Collections.Generic;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.ZENRIREX.Framework.Presentation;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.FontConfig
{
    /// <summary>
    ///     Pane hosting the offline font config view.
    /// </summary>
    public class OfflineFontConfigPane : AbstractViewContent
    {
        #region Variables

        /// <summary>
        ///     receive and analysis character font config
        /// </summary>
        private readonly BasicFontConfig _service;

        /// <summary>
        ///     Creat a new instance for attach to tabcontrol.
        /// </summary>
        private readonly System.Windows.Controls.Control _content;

        #endregion

        #region Constructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="OfflineFontConfigPane" /> class.
        /// </summary>
        /// <param name="uri"></param>
        public OfflineFontConfigPane(Uri uri) : base(uri)
        {
            // The service must exist before its control is taken and before Load fills its grid.
            _service = new OfflineFontConfig(uri);

            _content = _service.CreatPageControl(uri);
            // Loading comes last, so the tab is registered and the grid is filled after the
            // control is ready.
            Load(uri);
        }

        #endregion

        #region Override of AbstractViewContent

        /// <summary>
        ///     Gets the content.
        /// </summary>
        /// <value>The content.</value>
        public override object Control
        {
            get { return _content; }
        }

        /// <summary>
        ///     Gets the title.
        /// </summary>
        public override string Title
        {
            get { return TabMangerService.GetTitle(UriForView); }
        }

        /// <summary>
        ///     Gets the information tip.
        /// </summary>
        public override string InfoTip
        {
            get { return TabMangerService.GetTip(UriForView); }
        }

        /// <summary>
        ///     Loads the specified URI.
        /// </summary>
        /// <param name="uri">The URI.</param>
        public override void Load(Uri uri)
        {
            ParamConfigGroup configGroup = OfflineConfigService.GetConfigGroupData(uri);
            // When the group is missing, no tab is added and the grid stays empty.
            if (configGroup != null)
            {
                TabMangerService.AddTab(uri, configGroup.GroupName);
                _service.LoadGrid(configGroup);
            }
        }

        /// <summary>
        ///     Saves the specified URI.
        /// </summary>
        /// <param name="uri">The URI.</param>
        public override void Save(Uri uri)
        {
            _service.Save();
        }

        /// <summary>
        ///     Disposes this instance.
        /// </summary>
        public override void Dispose()
        {
            // The tab entry is removed before the close event fires, so listeners no longer see
            // this pane as open.
            TabMangerService.Remove(UriForView);
            _service.FireEvent();
        }

        /// <summary>
        ///     Determines whether this document have error.
        /// </summary>
        /// <returns>
        ///     The URIs of the records that have errors.
        /// </returns>
        public override IList<Uri> HasError()
        {
            return _service.HasError();
        }

        /// <summary>
        ///     Activeds the changed.
        /// </summary>
        /// <param name="oldValue">if set to <c>true</c> [old value].</param>
        /// <param name="newValue">if set to <c>true</c> [new value].</param>
        public override void ActiveChanged(bool oldValue, bool newValue)
        {
            // Only activation is handled. Deactivation leaves the current tab unchanged.
            if (newValue)
            {
                TabMangerService.CurrentActiveTab = UriForView;
                DockerMangerService.ActivedTab(UriForView);
            }
        }

        /// <summary>
        /// Actived the specified is active.
        /// </summary>
        /// <param name="isActive">if set to <c>true</c> [is active].</param>
        public override void Actived(bool isActive)
        {
        }

        #endregion Overrides
    }
}
