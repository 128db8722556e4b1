/*
 * Hosts an offline logic configuration as a tab. The constructor creates an OfflineLogicConfig,
 * takes its control and loads the group data for the Uri. Load registers the tab under the group
 * name with TabMangerService before filling the grid, and Dispose removes that tab and asks the
 * service to release its events. Title and InfoTip are looked up from TabMangerService by the
 * view's Uri.
 */
using System.Collections.Generic;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.ZENRIREX.Framework.Presentation;
using System;
using System.Windows.Controls;
using GARDERA.ZENRIREX.Framework;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.LogicConfig
{
    public class OfflineLogicConfigPane : AbstractViewContent
    {
        private readonly BasicLogicConfig _service;
        private readonly Control _content;

        public OfflineLogicConfigPane(Uri uri)
            : base(uri)
        {
            _service = new OfflineLogicConfig(uri);
            _content = _service.CreatPageControl(uri);
            // Load runs last in the constructor because it needs _service to be set already.
            Load(uri);            
        }

        public override object Control
        {
            get { return _content; }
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
            var data = OfflineConfigService.GetConfigGroupData(uri);
            // A Uri with no offline group returns early, so neither the tab entry nor the grid is
            // set up.
            if (data == null)
            {
                return;
            }
            TabMangerService.AddTab(uri, data.GroupName);

            _service.LoadGrid(data);
        }

        public override void Save(Uri uri)
        {
            _service.Save();
        }

        public override void Dispose()
        {
            TabMangerService.Remove(UriForView);
            _service.FireEvent();
        }

        public override IList<Uri> HasError()
        {
            return _service.HasError();
        }

        public override void ActiveChanged(bool oldValue, bool newValue)
        {
            // Only the change to active is handled; becoming inactive changes nothing.
            if (newValue == true)
            {
                TabMangerService.CurrentActiveTab = UriForView;
                DockerMangerService.ActivedTab(UriForView);
            }
        }

        public override void Actived(bool isActive)
        {
           
        }
    }
}
