/*
 * Tells the view framework which uris open an online parameter configuration pane, and creates
 * that pane.
 */
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.ZENRIREX.Framework;
using GARDERA.ZENRIREX.Framework.Presentation;

namespace GARDERA.DRALAVIA.ParamConfig
{
    /// <summary>
    /// 定义的装置参数Bind转换服务
    /// </summary>
    public class OnlineParamConfigDisplayBinding : IDisplayBinding
    {
        public bool CanCreateViewContent(Uri uri)
        {
            // Accepted only for online devices whose function group exists and whose FunctionType
            // contains "parameterconfig" in any letter case. For example, "ParameterConfig" is
            // lowered and matches, while an offline uri returns false before any lookup.
            if (uri.HostKind == Uri.UriHostKind.OnlineDevice)
            {
                var func = OnlineConfigService.GetFunctionGroupData(uri);
                if (func != null)
                {
                    var ft = func.FunctionType.ToLowerInvariant();
                    if (ft.Contains("parameterconfig"))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        ///创建定值面板
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public IViewContent CreateViewContent(Uri uri)
        {
            return new OnlineParamConfigPane(uri);
        }

    }
}
