/*
 * Hosts the device-operation page as a tab view. The constructor builds a DeviceOperate service
 * from the Uri, takes that service's page control as the view content, and then loads the Uri's
 * function group. Load adds the tab and passes a DeviceControlGroup to the service. Activation and
 * disposal update the tab and docking services and pass the active state on to the same service
 * object.
 */
using System;
using System.Collections.Generic;
using GARDERA.DRALAVIA.EasyConfig;
using System.Windows.Controls;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.DeviceControl
{
    public class DeviceOperatePane : AbstractViewContent 
    {
        private readonly Control _content = null;
        private readonly BaseControl _service = null;

        public DeviceOperatePane(Uri uri) : base(uri)
        {
            // _service has to be created first, because CreatPageControl and Load both go through
            // it.
            _service = new DeviceOperate(uri);
            _content = _service.CreatPageControl(uri);
            Load(uri);
        }

        #region 抽象类接口

        /// <summary>
        /// 返回当前视图的内容。
        /// </summary>
        public override object Control
        {
            get { return _content; }
        }

        //窗体标题名称
        public override string Title
        {
            get
            {
                return TabMangerService.GetTitle(base.UriForView);
            }
        }

        public override string InfoTip
        {
            get
            {
                return TabMangerService.GetTip(UriForView);
            }
        }


        /// <summary>
        /// 加载Uri对应的数据组。
        /// </summary>
        /// <param name="uri">模型绑定项的Uri</param>
        public override void Load(Uri uri)
        {
            // A group that is missing, or is not a DeviceControlGroup, is ignored: no tab is added
            // and no content is loaded.
            var group = OnlineConfigService.GetFunctionGroupData(uri) as DeviceControlGroup;
            if (group != null)
            {
                TabMangerService.AddTab(uri, group.GroupName);
                _service.LoadContent(group);


            }
        }

        /// <summary>
        /// 这个UI界面没有可以配置修改的功能
        /// </summary>
        public override void Save(Uri uri)
        {
        }

        /// <summary>
        /// 释放窗体资源
        /// </summary>
        public override void Dispose()
        {
            // The tab entry is removed before the service is told to detach and go inactive.
            TabMangerService.Remove(UriForView);
            _service.FireEvent();
            _service.ActiveTab(false);
        }

        /// <summary>
        /// 输入信号检查相关的，UI界面没有相关测试
        /// </summary>
        /// <returns></returns>
        public override IList<Uri> HasError()
        {
            // Returns null rather than an empty list, because this view has no input to check.
            return null;
        }


        /// <summary>
        /// 设置活动UI窗体
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        public override void ActiveChanged(bool oldValue, bool newValue)
        {
            // On activation, this tab is recorded as current before the service is told. The
            // docking call and the data refresh run only after the service is active. Deactivation
            // only passes false on.
            if (newValue)
            {
                TabMangerService.CurrentActiveTab = UriForView;
            }

            _service.ActiveTab(newValue);

            if (newValue)
            {
                DockerMangerService.ActivedTab(UriForView);
                _service.RefreshData();
            }
        }


        /// <summary>
        /// Unlike ActiveChanged, this only passes the flag on. It does not update the current tab,
        /// touch docking or refresh data.
        /// </summary>
        public override void Actived(bool isActive)
        {
            _service.ActiveTab(isActive);
        }


        #endregion 抽象类接口



     }
}
