 /*
  * Abstract base for one parameter-configuration tab. Subclasses build its page control, fill the
  * grid from a group, save it, report error Uris and detach events.
  */
 using System.Collections.Generic;
using System.Windows.Controls;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.ParamConfig
{
    internal abstract class BasicParamConfig
    {
      #region Field
      /// <summary>
      /// The tab Uri, which the subclass constructors set from their argument.
      /// </summary>
      protected Uri _uri;
        #endregion

        #region Method

        public abstract Control CreatPageControl(Uri tabUri);

        public abstract void LoadGrid(ParamConfigGroup dataGroup);

        public abstract void FireEvent();

        public abstract void RefreshData();

        public abstract void Save();

        public abstract IList<Uri> HasError();
        
        #endregion
    }
}
