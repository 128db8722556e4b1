/*
 * Menu command that logs its run and starts the online update process with the USER_UPDATE
 * argument.
 */
using System;
using System.Threading;
using System.Windows;
using GARDERA.DRALAVIA.EasyConfig.Properties;
using GARDERA.ZENRIREX.Framework;
using AlbeRia;
using MessageBox = System.Windows.MessageBox;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 升级菜单右键命令
    /// </summary>
    public class UpgradeCommand: AbstractCommand
    {
        public override void Run()
        {
            // Nothing happens when the UI culture name is exactly "en".
            var language = Thread.CurrentThread.CurrentUICulture;
            if (language.Name.Equals("en"))
                return;
            LoggingService.Info("Executing UpgradeCommand...");
            OnlineUpdate.StartOnlineUpdateProcess("USER_UPDATE");
        }
    }
}
