/*
 * Base for font configuration pages. A subclass builds the page control, fills its grid from a
 * ParamConfigGroup, saves, reports error Uris and releases its event subscriptions in FireEvent.
 */
using System.Collections.Generic;
using GARDERA.DRALAVIA.EasyConfig;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.FontConfig
{
    abstract class BasicFontConfig
    {
        protected Uri _uri;

        public abstract System.Windows.Controls.Control CreatPageControl(Uri tabUri);

        public abstract void LoadGrid(ParamConfigGroup dataGroup);

        public abstract void FireEvent();

        public abstract void RefreshData();

        public abstract void Save();

        public abstract IList<Uri> HasError();
    }
}
