using GARDERA.ZENRIREX.Framework.Presentation;


namespace GARDERA.DRALAVIA.Historical
{
    /// <summary>
    /// the display binding creator of frozen data
    /// </summary>
    public class FrozenDataDisplayBinding : GARDERA.DRALAVIA.EasyConfig.IDisplayBinding
    {

        #region Implementation of IDisplayBinding

        /// <summary>
        /// check if it is interested in this configuration
        /// </summary>
        /// <param name="uri">Configuration address</param>
        /// <returns>true if it can create view content of this configuration, false otherwise.</returns>
        public bool CanCreateViewContent(GARDERA.DRALAVIA.EasyConfig.Uri uri)
        {
            if (uri.HostKind == EasyConfig.Uri.UriHostKind.OnlineDevice)
            {
                // A null result means no function group exists for this uri, so no view is
                // created.
                EasyConfig.IDeviceFunctionGroup configData = GARDERA.DRALAVIA.EasyConfig.OnlineConfigService.GetFunctionGroupData(uri);
                if (configData != null)
                {
                    string type = configData.FunctionType.ToLowerInvariant();
                    // Both markers must appear, compared case-insensitively, because historic data
                    // types other than frozen data are not handled here.
                    if (type.Contains("historicdata") && type.Contains("frozendata"))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Creates the view content.
        /// </summary>
        /// <param name="uri">Configuration address</param>
        /// <returns>A new view content object.</returns>
        public IViewContent CreateViewContent(GARDERA.DRALAVIA.EasyConfig.Uri uri)
        {
            return new FrozenDataPane(uri);
        }

        #endregion
    }
}
