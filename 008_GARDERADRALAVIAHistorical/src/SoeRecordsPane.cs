/*
 * Hosts an SoeRecords service as a tab pane. The constructor creates the service, takes its page
 * control, then loads it, which registers the tab with TabMangerService under the string that
 * LoadGrid returns. Title and InfoTip are looked up from TabMangerService by UriForView. Dispose
 * removes that registration and then calls the service's FireEvent.
 */
using System;
using System.Collections.Generic;
using GARDERA.DRALAVIA.EasyConfig;
using System.Windows.Controls;
using System.Web;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.Historical
{
    /// <summary>
    /// SOE记录窗口类
    /// </summary>
    public class SoeRecordsPane : AbstractViewContent
    {
        private readonly SoeRecords _service;
        private readonly Control _content;

        public SoeRecordsPane(Uri uri)
            : base(uri)
        {
            _service = new SoeRecords(uri);
            _content = _service.CreatPageControl(uri);

            // Load runs last, once the service and its control both exist.
            Load(uri);
        }

        public override object Control
        {
            get
            {
                return _content;
            }
        }

        public override string Title
        {
            get
            {
                return TabMangerService.GetTitle(UriForView);
            }
        }

        public override string InfoTip
        {
            get
            {
                return TabMangerService.GetTip(UriForView);
            }
        }

        public override void Load(Uri uri)
        {
            string tabUriForView = _service.LoadGrid(uri);
            TabMangerService.AddTab(uri, tabUriForView);
        }

        public override void Save(Uri uri)
        {
        }

        public override void Dispose()
        {
            TabMangerService.Remove(UriForView);
            _service.FireEvent();
        }

        public override IList<Uri> HasError()
        {
            return null;
        }

        /// <summary>
        /// 激活状态改变事件
        /// </summary>
        /// <param name="oldValue">旧状态</param>
        /// <param name="newValue">新状态</param>
        public override void ActiveChanged(bool oldValue, bool newValue)
        {
            // Only activation is acted on: it records this tab as current and tells
            // DockerMangerService; deactivation does nothing here.
            if (newValue)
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
