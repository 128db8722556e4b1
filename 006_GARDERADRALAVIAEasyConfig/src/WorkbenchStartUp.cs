using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using FeedbackHelper;
using GARDERA.DRALAVIA.EasyConfig.Properties;
using GARDERA.ZENRIREX.Framework;
using GARDERA.ZENRIREX.Framework.Presentation;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 提供EasyConfig应用程序启动服务的类。
    /// </summary>
    public class WorkbenchStartUp : IWorkbenchStartUp
    {
        /// <summary>
        /// 构造并返回程序的主窗口。
        /// </summary>
        /// <returns></returns>
        public IWorkbench BuildWorkbench()
        {
            // Advanced options must load before the window is built, because later code reads
            // them.
            LoadAppConfig();

            EasyConfigWorkbench window = new MainWindow();
            window.WorkbenchLayout = new AvalonDockLayout(window);
            DisplayBindingService.InitializeService();
            return window;
        }

        /// <summary>
        /// 使用提供的参数运行主窗口。
        /// </summary>
        /// <param name="commadLineArgs"></param>
        public void RunWorkbench(string[] commadLineArgs)
        {
            SingleInstanceApplicationWrapper wrapper = new SingleInstanceApplicationWrapper();
            if (commadLineArgs == null)
            {
                // A null argument array is replaced with an empty one before it is passed on.
                commadLineArgs = new string[0];
            }

            // The application runs on this thread's dispatcher: an exception it leaves unhandled is
            // reported through the error report window.
            Dispatcher.CurrentDispatcher.UnhandledException += OnUnhandledException;
            wrapper.Run(commadLineArgs);
        }

        private static void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            LoggingService.Error(e.Exception);
            FeedbackWindow.ShowErrorReport(
                string.Format("{0}({1}-{2})", Resources.AboutWin_SoftEnName, Resources.AboutWin_Ver, Resources.AboutWin_Date), e.Exception);
        }

        internal void LoadAppConfig()
        {
            // The path is relative to the working directory, not to the executable's folder.
            string optionsDllPath = ".\\" + "AdvancedOptions.dll";
            AdvancedConfigManager.MqttTopicConfig.Load(optionsDllPath);

            AdvancedConfigManager.DevTypeMatchConfig.Load(optionsDllPath);

            AdvancedConfigManager.OemConfig.Load(optionsDllPath);

            AdvancedConfigManager.CommTypeHideConfig.Load(optionsDllPath);

            AdvancedConfigManager.AboutConfig.Load(optionsDllPath);

            // The saved language is the UI culture, which the menus' and dialogs' "en" rules read.
            // AppConfig is read here, after the OEM options that name its folder.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(AppConfig.Language);
        }
    }
}
