/*
 * Shows a frozen-data page as a tab: the constructor creates a FrozenData service from the Uri,
 * takes its page control as the pane content, then loads the grid and registers the tab with
 * TabMangerService. Title and InfoTip are read back from TabMangerService by UriForView. Dispose
 * removes that tab and raises the service's event, and becoming active marks the tab current in
 * both the tab and docker managers.
 */
using System;
using System.Windows.Controls;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.ZENRIREX.Framework;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.Historical
{
    public class FrozenDataPane : AbstractViewContent
    {
        private readonly FrozenData _service;
        private readonly Control _content;

        public FrozenDataPane(Uri uri)
            : base(uri)
        {
            // The service must exist before the control is created and before Load runs, since
            // both use it.
            _service = new FrozenData(uri);
            _content = _service.CreatPageControl(uri);
            Load(uri);
        }
        public override object Control { get { return _content; } }

        public override string Title { get { return TabMangerService.GetTitle(UriForView); } }

        public override string InfoTip { get { return TabMangerService.GetTip(UriForView); } }

        public override void Load(Uri uri)
        {
            // The text returned by the service's grid load is stored as the tab's content, keyed
            // by the same Uri that Title and InfoTip later look up.
            string content = _service.LoadGrid(uri);
            TabMangerService.AddTab(uri, content); 
        }

        public override void Save(Uri uri)
        {
        }

        public override void Dispose()
        {
            TabMangerService.Remove(UriForView);
            // The tab is removed before the service event fires.
            _service.FireEvent();
        }

        public override System.Collections.Generic.IList<Uri> HasError()
        {
            return null;
        }

        public override void ActiveChanged(bool oldValue, bool newValue)
        {
            // Only the change to active is handled; losing activation leaves the current tab
            // unchanged.
            if (newValue )
            {
                TabMangerService.CurrentActiveTab = UriForView;
                DockerMangerService.ActivedTab(UriForView);
            }
        }

        /// <summary>
        /// Builds a Uri from the group Uri's host and returns the group Uri relative to it. A null
        /// result or any exception gives an empty string, and an exception also shows a warning and
        /// logs its stack trace.
        /// </summary>
        private string GetConfigGroupName(Uri groupUri, string groupName)
        {
            Uri subUri = new Uri(groupUri.Host);
            try
            {
                var relativeUri = subUri.MakeRelativeUri(groupUri);
                if (relativeUri != null)
                {
                    return relativeUri.ToString();
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                PromptService.ShowExceptionMessageBox(Properties.Resources.Prompt_Warn, ex.Message);
                LoggingService.Warn(ex.StackTrace);
                return string.Empty;
            }
        }

        public override void Actived(bool isActive)
        {
           
        }
    }
}
