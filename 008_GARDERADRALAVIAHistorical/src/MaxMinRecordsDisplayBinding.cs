/*
 * Decides which online-device function groups open as a MaxMinRecordsPane, and builds that pane
 * for a Uri. CanCreateViewContent filters Uris by host kind and function type. CreateViewContent
 * builds the pane without repeating that check.
 */
using GARDERA.DRALAVIA.ControlLibrary;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.ZENRIREX.Framework.Presentation;

namespace GARDERA.DRALAVIA.Historical
{
    /// <summary>
    /// 呈现历史数据记录功能组里面的最大值最小值表，历史数据免疫力/能量记录表，负载记录表，
    /// 负载日记录表，负载月记录表，失压记录表，掉电记录表，负荷记录表，需量曲线表，负荷日
    /// 统计曲线表，能量汇总曲线表。
    /// </summary>
    public class MaxMinRecordsDisplayBinding :IDisplayBinding
    {
        /// <summary>
        /// see <see cref="IDisplayBinding.CanCreateViewContent"/> for details.
        /// </summary>
        public bool CanCreateViewContent(Uri uri)
        {
            if (uri.HostKind == Uri.UriHostKind.OnlineDevice)
            {
                var functionGroup = OnlineConfigService.GetFunctionGroupData(uri);
                if (functionGroup != null)
                {
                    var functionType = functionGroup.FunctionType.ToLowerInvariant();
                    // Matching ignores case because the type is lowercased first. For example
                    // "HistoricDataDemand" passes, while "HistoricData_PQLog" fails because its
                    // only "log" match lies inside "pqlog".
                    if (functionType.Contains("historicdata") && (functionType.Contains("demand") || (functionType.Contains("log") && (!functionType.Contains("pqlog")))))
                    {
                        return true;
                    }
                }
            }
            // Non-device hosts and Uris with no function group data both fall through to false.
            return false;
        }
        /// <summary>
        /// see <see cref="IDisplayBinding.CreateViewContent"/> for details.
        /// </summary>
        public IViewContent CreateViewContent(Uri uri)
        {
            return new MaxMinRecordsPane(uri);
        }
    }
}
