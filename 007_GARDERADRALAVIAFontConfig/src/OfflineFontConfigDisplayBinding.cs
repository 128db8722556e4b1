using System;
using System.Linq;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.ZENRIREX.Framework.Presentation;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.FontConfig
{
    public class OfflineFontConfigDisplayBinding : IDisplayBinding
    {
        #region Implementation of IDisplayBinding

        /// <summary>
        /// Determines whether this instance [can create view content] the specified URI.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <returns><c>true</c> if this instance [can create view content] the specified URI; otherwise, <c>false</c>.</returns>
        public bool CanCreateViewContent(Uri uri)
        {
            // Unlike the online binding, there is no function type check. A custom-character first
            // entry is enough.
            if (uri.HostKind == Uri.UriHostKind.ConfigFile)
            {
                ParamConfigGroup configGroup = OfflineConfigService.GetConfigGroupData(uri);

                // An empty group returns false.
                if (configGroup != null && configGroup.GroupData.Any() && configGroup.GroupData[0].GetType() == typeof (CustomizedCharacterConfig))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Create a new AbstractViewContent
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public IViewContent CreateViewContent(Uri uri)
        {
            return new OfflineFontConfigPane(uri);
        }

        #endregion
    }
}
