/*
 * Menu command that opens the help file stored beside the running executable; when the UI culture
 * name is exactly "en", it is disabled and does nothing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using GARDERA.DRALAVIA.EasyConfig.Properties;
using GARDERA.ZENRIREX.Framework;
using GARDERA.ZENRIREX.Framework.Presentation;
using Path = System.IO.Path;

namespace GARDERA.DRALAVIA.EasyConfig
{
	/// <summary>
	/// 帮助菜单右键命令
	/// </summary>
	public class HelperCommand: AbstractMenuCommand
    {
        public override void Run()
        {
            var language = Thread.CurrentThread.CurrentUICulture;
            if (language.Name.Equals("en"))
                return;
            LoggingService.Info("Executing DefaultCommand...");

            Process currentProcess = Process.GetCurrentProcess();
            ProcessModule module = currentProcess.MainModule;
            string dirPath = Path.GetDirectoryName(module.FileName);
            // The help file is Help\help.chm under the folder of the process's main module.
            string helpPath = dirPath + Path.DirectorySeparatorChar + "Help" + Path.DirectorySeparatorChar + "help.chm";
            // A missing file shows an information message instead of opening help.
            if (!File.Exists(helpPath))
            {
                PromptService.ShowMessageBox(Resources.Prompt_Info, Resources.Prompt_NoHelp, MessageBoxButton.OK, MessageImage.Information);
                return;
            }
            System.Windows.Forms.Help.ShowHelp(null, helpPath);
        }

        public override bool IsEnabled
        {
            get
            {
                // Uses the same culture test as Run, so the menu entry is disabled exactly when
                // Run would return early.
                var language = Thread.CurrentThread.CurrentUICulture;
                if (language.Name.Equals("en"))
                    return false;
                return true;
            }
        }
    }
}
