using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.ZENRIREX.Framework.Presentation;


namespace GARDERA.DRALAVIA.Historical
{
    /// <summary>
    /// the display binding creator of SOE records
    /// </summary>
    public class SoeRecordsDisplayBinding : GARDERA.DRALAVIA.EasyConfig.IDisplayBinding
    {

        #region Implementation of IDisplayBinding

        /// <summary>
        /// check if it is interested in this configuration
        /// </summary>
        /// <param name="uri">Configuration address</param>
        /// <returns>true if it can create view content of this configuration, false otherwise.</returns>
        public bool CanCreateViewContent(Uri uri)
        {
            if (uri.HostKind == Uri.UriHostKind.OnlineDevice)
            {
                IDeviceFunctionGroup configData = OnlineConfigService.GetFunctionGroupData(uri);
                if (configData != null)
                {
                    string type = configData.FunctionType.ToLowerInvariant();
                    // Matching is by substring on the lower-cased type, so SOE, audit record and
                    // PQ log groups all open the same pane.
                    if (type.Contains("historicdata"))
                    {
                        // Only historic data groups of these three kinds are accepted.
                        if (type.Contains("soe") || type.Contains("auditrecord") || type.Contains("pqlog"))

                            return true;
                    }

                }
            }

            return false;
        }

        /// <summary>
        /// Creates the view content.
        /// </summary>
        /// <param name="uri">Configuration address</param>
        /// <returns>A new view content object.</returns>
        public IViewContent CreateViewContent(Uri uri)
        {
            return new SoeRecordsPane(uri);
        }

        #endregion
    }
}
