/*
 * Hosts the vector realtime page as a tab, built like the grid pane but around a VectorRealtime
 * service: the constructor creates the service, asks it for the page control, then loads the
 * function group for the Uri. Title, tip and tab registration go through TabMangerService under
 * the view Uri, and activation and disposal reach the service through ActiveTab and FireEvent.
 */
using System;
using System.Collections.Generic;

using GARDERA.DRALAVIA.EasyConfig;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.Realtime
{
    /// <summary>
    /// ContentPane of VerctorRealTime
    /// </summary>
    public class VercotRealTimePane : AbstractViewContent
    {
        private readonly BaseRealTime _service;
        private readonly System.Windows.Controls.Control _content;

        public VercotRealTimePane(Uri uri)
            : base(uri)
        {
            _service = new VectorRealtime(uri);
            _content = _service.CreatPageControl(uri);
            Load(uri);
        }

        public override object Control 
        {
            get{ return _content; }
        }

        public override string Title 
        {
            get { return TabMangerService.GetTitle(UriForView); }
        }

        public override string InfoTip
        {
            get { return TabMangerService.GetTip(UriForView); }
        }

        public override void Load(Uri uri)
        {
            // The as cast yields null for any other group type, and Load then neither adds a tab
            // nor loads the grid.
            var function = OnlineConfigService.GetFunctionGroupData(uri) as RealtimeDataGroup;
            if (function != null)
            {
                TabMangerService.AddTab(uri, function.GroupName);
                _service.LoadGrid(function);
            }
        }

        public override void Save(Uri uri)
        { }

        public override void Dispose()
        {
            TabMangerService.Remove(UriForView);
            _service.FireEvent();
            _service.ActiveTab(false);
        }

        public override IList<Uri> HasError()
        {
            return null;
        }

        public override void ActiveChanged(bool oldValue, bool newValue)
        {
            _service.ActiveTab(newValue);
            if (newValue)
            {
                TabMangerService.CurrentActiveTab = UriForView;
                DockerMangerService.ActivedTab(UriForView);
            }
        }

        /// <summary>
        /// Unlike ActiveChanged, this only forwards the state and does not update the current tab
        /// or the docker.
        /// </summary>
        public override void Actived(bool isActive)
        {
            _service.ActiveTab(isActive);
        }
    }
}
