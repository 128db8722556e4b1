using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.ZENRIREX.Framework.Presentation;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.DeviceControl
{
    /// <summary>
    /// 设备控制组Bind转换服务
    /// </summary>
    public class DeviceOperateDisplayBinding : IDisplayBinding
    {
        /// <summary>
        /// Accepts online device URIs whose function group type contains "devicecontrol",
        /// compared without regard to case.
        /// </summary>
        public bool CanCreateViewContent(Uri uri)
        {
            if (uri.HostKind == Uri.UriHostKind.OnlineDevice)
            {
                var func = OnlineConfigService.GetFunctionGroupData(uri);
                if (func != null)
                {
                    var ft = func.FunctionType.ToLowerInvariant();
                    if (ft.Contains("devicecontrol"))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 创建设备控制面板
        /// </summary>
        public IViewContent CreateViewContent(Uri uri)
        {
            return new DeviceOperatePane(uri);
        }
    }
}
