using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.ZENRIREX.Framework.Presentation;

namespace GARDERA.DRALAVIA.ParamConfig
{
    /// <summary>
    /// 离线配置文件的参数组Bind转换服务
    /// </summary>
    public class OfflineParamConfigDisplayBinding : IDisplayBinding
    {
        /// <summary>
        /// Accepts config file URIs of any parameter group an opened file holds. Unlike the online
        /// binding there is no function type check: a file holds parameter groups only, and the
        /// font and logic bindings, asked first, take their own groups.
        /// </summary>
        public bool CanCreateViewContent(Uri uri)
        {
            if (uri.HostKind == Uri.UriHostKind.ConfigFile)
            {
                return OfflineConfigService.GetConfigGroupData(uri) != null;
            }
            return false;
        }

        /// <summary>
        /// 创建离线定值面板
        /// </summary>
        public IViewContent CreateViewContent(Uri uri)
        {
            return new OfflineParamConfigPane(uri);
        }
    }
}
