/*
 * Menu command that logs its run and then shows the About window as a modal dialog, returning only
 * after that window closes.
 */
using System.Windows;
using GARDERA.DRALAVIA.EasyConfig.Properties;
using GARDERA.ZENRIREX.Framework;
using GARDERA.ZENRIREX.Framework.Presentation;
using MessageBox = System.Windows.MessageBox;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 关于菜单右键命令
    /// </summary>
    public class AboutCommand : AbstractCommand
    {
        public override void Run()
        {
            LoggingService.Info("Executing AboutCommand...");
            //弹出About对话框
            var aboutWin = new About();
            aboutWin.ShowDialog();
        }
    }
}
