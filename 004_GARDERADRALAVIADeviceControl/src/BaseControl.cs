using System.Windows.Controls;
using GARDERA.DRALAVIA.EasyConfig;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.DeviceControl
{
    /// <summary>
    /// Tab service of a device-control pane: builds the page and hands it the control group.
    /// </summary>
    internal abstract class BaseControl
    {
        /// <summary>
        /// 根据URI创建页面
        /// </summary>
        public abstract Control CreatPageControl(Uri tabUri);

        /// <summary>
        /// 加载控制组内容
        /// </summary>
        public abstract void LoadContent(DeviceControlGroup dataGroup);

        /// <summary>
        /// 注销事件
        /// </summary>
        public abstract void FireEvent();

        /// <summary>
        /// 刷新数据
        /// </summary>
        public abstract void RefreshData();

        public abstract void ActiveTab(bool isActive);
    }
}
