/*
 * The window loads its XAML, takes the main workbench window as owner and hands itself and the
 * upgrade settings to a new BatchUpgradeViewModel. IsValidateSuccess reports success only when
 * none of the three error markers (addrErr, portErr, typeErr) is visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GARDERA.ZENRIREX.Framework.Presentation;
using GARDERA.DRALAVIA.RemoteUpgrading;

namespace GARDERA.DRALAVIA.EasyConfig
{
  /// <summary>
  /// BatchUpgradeView.xaml 的交互逻辑
  /// </summary>
  public partial class BatchUpgradeView : Window
  {
    #region 构造函数
    /// <summary>
    /// 构造函数
    /// </summary>
    public BatchUpgradeView(UpgradingSettings settings)
    {
      InitializeComponent();
      this.Owner = WorkbenchSingleton.MainWindow;
      new BatchUpgradeViewModel(this, settings);
    }
    #endregion

    #region override定义在基类里的方法
    protected override void OnSourceInitialized(EventArgs e)
    {
      // Runs in OnSourceInitialized because the native window handle exists by this point, which
      // is when the icon can be hidden.
      WindowHelper.SetWindowIconVisibility(this, false);
      base.OnSourceInitialized(e);
    }
    #endregion

    #region 事件处理
    public bool IsValidateSuccess()
    {
      if (addrErr.Visibility == System.Windows.Visibility.Visible || portErr.Visibility == System.Windows.Visibility.Visible
        || typeErr.Visibility == System.Windows.Visibility.Visible)
      {
        return false;
      }
      return true;
    }
    #endregion
  }
}
