using System.Collections.Generic;
using System.Windows.Controls;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.FontConfig
{
    /// <summary>
    /// 在线字模配置的ViewContent
    /// </summary>
    public class OnlineFontConfigPane : AbstractViewContent
    {
        #region Filed

        private readonly BasicFontConfig _service;
        private readonly Control _content;

        #endregion

        #region PublicConstructor

        /// <summary>
        /// Initializes a new instance of the <see cref="OnlineFontConfigPane"/> class.
        /// </summary>
        /// <param name="uri"></param>
        public OnlineFontConfigPane(Uri uri)
            : base(uri)
        {
            // The page control comes from the service, and Load runs last so that the grid exists
            // before data is filled in.
            _service = new OnlineFontConfig(uri);
            _content = _service.CreatPageControl(uri);
            Load(uri);
        }

        #endregion

        #region Implement Abstract Member

        /// <summary>
        /// 获取与该工作区关联的内容.
        /// </summary>
        public override object Control
        {
            get { return _content; }
        }

        /// <summary>
        /// 获取工作区的名称.
        /// </summary>
        public override string Title
        {
            get
            {
                return TabMangerService.GetTitle(UriForView);
            }
        }

        /// <summary>
        /// 获取工作区的简要信息.
        /// </summary>	
        public override string InfoTip
        {
            get { return TabMangerService.GetTip(UriForView); }
        }

        /// <summary>
        /// 读取工具文件.
        /// </summary>
        /// <param name="uri">Uri of current configuration</param>
        public override void Load(Uri uri)
        {
            // If the uri has no group, no tab is added and the grid stays empty.
            ParamConfigGroup dataGroup = OnlineConfigService.GetFunctionGroupData(uri) as ParamConfigGroup;
            if (dataGroup != null)
            {
                TabMangerService.AddTab(uri, dataGroup.GroupName);
                _service.LoadGrid(dataGroup);
            }
        }

        /// <summary>
        /// 保存工具文件.
        /// </summary>
        /// <param name="uri">The URI.</param>
        public override void Save(Uri uri)
        {
            _service.Save();
        }

        /// <summary>
        /// Removes the tab and unsubscribes the configuration events.
        /// </summary>
        public override void Dispose()
        {
            TabMangerService.Remove(UriForView);
            _service.FireEvent();
        }

        /// <summary>
        /// Get the error tabs
        /// </summary>
        /// <returns></returns>
        public override IList<Uri> HasError()
        {
            return _service.HasError();
        }

        /// <summary>
        /// 当该工作区被激活（或失活）时调用
        /// </summary>
        /// <param name="oldValue">Was activated.</param>
        /// <param name="newValue">Is activated.</param>
        public override void ActiveChanged(bool oldValue, bool newValue)
        {
            // Only activation matters: it marks the current tab and refreshes the data, which
            // re-reads from the device after the first time.
            if (newValue)
            {
                TabMangerService.CurrentActiveTab = UriForView;
                DockerMangerService.ActivedTab(UriForView);
                _service.RefreshData();
            }
        }

        /// <summary>
        /// 当该工作区被激活（或失活）时调用 “激活”一个正在加载的窗口。用于不需要激活窗口代码块.
        /// </summary>	
        /// <param name="isActive">Is activated.</param>
        public override void Actived(bool isActive)
        {

        }

        #endregion

    }
}
