/*
 * Presents the max/min records page as a workbench tab. The constructor creates a MaxMinRecords
 * service for the Uri, takes the service's page control as the tab content and calls Load. Load
 * loads the grid and registers the tab under the config name it gets back. Title and InfoTip are
 * read from TabMangerService by UriForView, activation marks this tab as current, and Dispose
 * removes the tab and then calls FireEvent on the service.
 */
using GARDERA.DRALAVIA.EasyConfig;
using System;
using System.Windows.Controls;
using GARDERA.DRALAVIA.Historical.Properties;
using GARDERA.ZENRIREX.Framework;
using System.Collections.Generic;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.Historical
{
    public class MaxMinRecordsPane : AbstractViewContent
    {
        private readonly MaxMinRecords _service;
        private readonly Control _content;

        public MaxMinRecordsPane(Uri uri)
            : base(uri)
        {
            this._service = new MaxMinRecords(uri);
            this._content = _service.CreatPageControl(uri);
            this.Load(uri);
        }

        public override object Control
        {
            get { return _content; }
        }

        public override string Title
        {
            get
            {
                return TabMangerService.GetTitle(this.UriForView);
            }
        }

        public override string InfoTip
        {
            get
            {
                return TabMangerService.GetTip(this.UriForView);
            }
        }


        public override void Load(Uri uri)
        {
            // The name returned by LoadGrid is handed to AddTab; Title and InfoTip later ask
            // TabMangerService rather than keeping this value.
            var configName = this._service.LoadGrid(uri);
            TabMangerService.AddTab(uri, configName);
        }

        public override void Save(Uri uri)
        {
        }

        public override void Dispose()
        {
            // The tab registration made in Load is removed before FireEvent is called on the
            // service.
            TabMangerService.Remove(this.UriForView);
            this._service.FireEvent();
        }

        public override IList<Uri> HasError()
        {
            return null;
        }

        public override void ActiveChanged(bool oldValue, bool newValue)
        {
            // Only the change to active updates the current tab and the docker; becoming inactive
            // does nothing.
            if (newValue)
            {
                TabMangerService.CurrentActiveTab = UriForView;
                DockerMangerService.ActivedTab(UriForView);
            }
        }

        private string GetConfigGroupName(Uri groupUri, string groupName)
        {
            var rootUri = new Uri(groupUri.Host);

            try
            {
                var relativeUri = rootUri.MakeRelativeUri(groupUri);
                if (relativeUri != null)
                {
                    return relativeUri.ToString();
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                PromptService.ShowExceptionMessageBox(Resources.Prompt_Warn, ex.Message, System.Windows.MessageBoxButton.OK, MessageImage.Warn);
                LoggingService.Warn(ex.StackTrace);

                return string.Empty;
            }
        }

        public override void Actived(bool isActive)
        {
        }

    }
}
