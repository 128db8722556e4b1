/*
 * Decides which Uris open an online logic configuration pane, and creates that pane.
 */
using System;
using System.Linq;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.ZENRIREX.Framework;
using GARDERA.ZENRIREX.Framework.Presentation;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.LogicConfig
{
    public class OnlineLogicDisplayBinding : IDisplayBinding
    {
        public bool CanCreateViewContent(Uri uri)
        {
            // Accepts only online device Uris whose group is a ParamConfigGroup, whose first
            // GroupData entry is exactly LogicChartConfig, and whose FunctionType contains
            // "parameterconfig". A subclass of LogicChartConfig fails the GetType equality test.
            if (uri.HostKind == Uri.UriHostKind.OnlineDevice)
            {
                // 逻辑配置只有一个
                var paramGroupConfig = OnlineConfigService.GetFunctionGroupData(uri) as ParamConfigGroup;
                // Only the first entry's type is checked; an empty GroupData is not claimed.
                if (paramGroupConfig != null && paramGroupConfig.GroupData.Count > 0 && paramGroupConfig.GroupData[0].GetType() == typeof(LogicChartConfig)  )
                {
                    // ToLowerInvariant makes the match case-insensitive, so "ParameterConfig" and
                    // "PARAMETERCONFIG" both pass.
                    string functionType = paramGroupConfig.FunctionType.ToLowerInvariant();
                    if (functionType.Contains("parameterconfig"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public IViewContent CreateViewContent(Uri uri)
        {
            return new OnlineLogicConfigPane(uri);
        }
    }
}
