using System;
using System.Linq;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.ZENRIREX.Framework.Presentation;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.FontConfig
{
    /// <summary>
    ///     Class OnlineFontConfigDisplayBinding.
    /// </summary>
    public class OnlineFontConfigDisplayBinding : IDisplayBinding
    {
        #region Implementation of IDisplayBinding

        /// <summary>
        ///     Determines whether this instance [can create view content] the specified URI.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <returns><c>true</c> if this instance [can create view content] the specified URI; otherwise, <c>false</c>.</returns>
        public bool CanCreateViewContent(Uri uri)
        {
            // Only online config URIs are accepted here. The group type and the function type are
            // then both checked before a font pane is offered.
            if (uri.HostKind == Uri.UriHostKind.OnlineDevice)
            {
                ParamConfigGroup configGroup = OnlineConfigService.GetFunctionGroupData(uri) as ParamConfigGroup;

                // Only the first entry of the group decides the type. An empty group returns false.
                if (configGroup != null && configGroup.GroupData.Any() && configGroup.GroupData[0].GetType() == typeof (CustomizedCharacterConfig))
                {
                    // The match ignores case, so any function type containing "parameterconfig" in
                    // any casing qualifies.
                    String type = configGroup.FunctionType.ToLowerInvariant();
                    if (type.Contains("parameterconfig"))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        ///     Create a new AbstractViewContent
        /// </summary>
        /// <param name="uri"></param>
        /// <returns>
        /// </returns>
        public IViewContent CreateViewContent(Uri uri)
        {
            // Assumes CanCreateViewContent returned true for this URI. No check is repeated here.
            return new OnlineFontConfigPane(uri);
        }

        #endregion
    }
}
