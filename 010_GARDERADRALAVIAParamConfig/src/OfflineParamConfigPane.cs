/*
 * Shows one offline parameter configuration group as a tab view. The constructor builds an
 * OfflineParamConfig service from the uri, takes the page control it creates, and then loads the
 * group's data into it. Tab title, tooltip and active-tab tracking go through TabMangerService
 * keyed by UriForView. Saving, error checks and the close notification are handed to the service,
 * which, like the control, is created once per pane.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.ParamConfig.Properties;
using GARDERA.ZENRIREX.Framework;
using GARDERA.ZENRIREX.Framework.Presentation;

namespace GARDERA.DRALAVIA.ParamConfig
{
    public class OfflineParamConfigPane : AbstractViewContent
    {
        private readonly BasicParamConfig _service;
        private readonly Control _content;
        public OfflineParamConfigPane(Uri uri)
            : base(uri)
        {
            // The service must exist before CreatPageControl and Load run, because both are called
            // on it. Load comes last so that the grid fills a control that already exists.
            _service = new OfflineParamConfig(uri);
            _content = _service.CreatPageControl(uri);
            Load(uri);
        }

        #region 绑定属性
        public override object Control
        {
            get { return _content; }
        }

        public override string Title
        {
            get { return TabMangerService.GetTitle(UriForView); }
        }

        public override string InfoTip
        {
            get { return TabMangerService.GetTip(UriForView); }
        }

        public override void Load(Uri uri)
        {
            // When no group data is found for the uri, no tab is registered and the grid stays
            // empty, with no error raised.
            var func = OfflineConfigService.GetConfigGroupData(uri);
            if (func != null)
            {
                TabMangerService.AddTab(uri, func.GroupName);
                _service.LoadGrid(func);
            }
        }

        public override void Save(Uri uri)
        {
            _service.Save();
        }
        #endregion

        /// <summary>
        /// 界面移除时调用
        /// </summary>
        public override void Dispose()
        {
            TabMangerService.Remove(UriForView);
            _service.FireEvent();
        }

        /// <summary>
        /// 当前界面有错误则返回错误集
        /// </summary>
        /// <returns></returns>
        public override IList<Uri> HasError()
        {
            return _service.HasError();
        }

        public override void ActiveChanged(bool oldValue, bool newValue)
        {
            // Only the change to active is handled. Losing focus does nothing.
            if (newValue)
            {
                TabMangerService.CurrentActiveTab = UriForView;
                DockerMangerService.ActivedTab(UriForView);
            }
        }

        /// <summary>
        /// 获得分组名
        /// </summary>
        /// <param name="groupUri"></param>
        /// <returns></returns>
        private string GetConfigGroupName(Uri groupUri)
        {
            // Builds a base uri from the host part and returns the rest of groupUri relative to
            // it. On any exception the message is shown to the user and the stack trace is logged,
            // and an empty string is returned instead of the exception being passed on.
            Uri host = new Uri(groupUri.Host);
            try
            {
                var xx = host.MakeRelativeUri(groupUri);
                if (xx != null)
                {
                    return xx.ToString();
                }
                return string.Empty;
            }
            catch (System.Exception ex)
            {
                PromptService.ShowExceptionMessageBox(
                            Resources.Prompt_Warn,
                            ex.Message,
                            MessageBoxButton.OK,
                            MessageImage.Failed);
                LoggingService.Warn(ex.StackTrace);
                return string.Empty;
            }
        }


        /// <summary>
        /// IViewContent 更新是否Active状态
        /// </summary>
        /// <param name="isActive"></param>
        public override void Actived(bool isActive)
        {
        }
    }
}
