/*
 * Shows an About window whose text blocks are filled from AboutConfig getters, each given a
 * resource string as its argument. Clicking the website text opens the website unless AboutConfig
 * disables it, and the confirm button closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Diagnostics;

using GARDERA.DRALAVIA.EasyConfig.Properties;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public partial class About : Window
    {
        #region 构造函数
        public About()
        {
            InitializeComponent();
            // Centers the window on its owner before the text is filled in.
            this.SetWindowStartLocationCenterOwner();
            this.UrlTxtBlk.MouseUp += this.UrlTxtBlk_MouseUp;
            this.ConfirmBtn.Click += this.ConfirmBtn_Click;
            AppVersion.Text = AdvancedConfigManager.AboutConfig.GetAppVersion(Properties.Resources.AboutWin_Ver);
            SoftEnName.Text = AdvancedConfigManager.AboutConfig.GetEnAppName(Properties.Resources.AboutWin_SoftEnName);
            SoftZhName.Text = AdvancedConfigManager.AboutConfig.GetAppName(Properties.Resources.AboutWin_SoftZhName);
            AppBuildDate.Text = AdvancedConfigManager.AboutConfig.GetAppBuildDate(Properties.Resources.AboutWin_Build);
            CompanyName.Text = AdvancedConfigManager.AboutConfig.GetCompanyName(Properties.Resources.AboutWin_Company);
            UrlTxtBlk.Text = AdvancedConfigManager.AboutConfig.GetCompanyWebsite(Properties.Resources.AboutWin_Net);
        }
        #endregion

        #region 重写的方法
        protected override void OnSourceInitialized(System.EventArgs e)
        {
            // The icon is hidden in OnSourceInitialized because the native window handle first
            // exists at this point in WPF.
            WindowHelper.SetWindowIconVisibility(this, false);
            base.OnSourceInitialized(e);
        }
        #endregion

        #region 私有方法
        private void UrlTxtBlk_MouseUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            // The check runs at click time, so the website text is still shown when opening it is
            // disabled.
            if (AdvancedConfigManager.AboutConfig.DisableWebsite()) return;
            // Reads the website again from AboutConfig instead of using UrlTxtBlk.Text and passes
            // it to Process.Start.
            System.Diagnostics.Process.Start(AdvancedConfigManager.AboutConfig.GetCompanyWebsite(Properties.Resources.AboutWin_Net));
        }
        private void ConfirmBtn_Click(object sender, RoutedEventArgs routedEventArgs)
        {
            base.Close();
        }
        #endregion
    }
}
