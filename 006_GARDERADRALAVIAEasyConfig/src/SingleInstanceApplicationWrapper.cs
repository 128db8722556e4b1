/*
 * Makes the application single-instance through the Visual Basic application framework. The first
 * launch runs the WPF App with the shared main window. Later launches hand their command line to
 * that running instance, which brings the window forward and opens any acceptable file named
 * there.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using GARDERA.ZENRIREX.Framework.Presentation;
using Microsoft.VisualBasic.ApplicationServices;


namespace GARDERA.DRALAVIA.EasyConfig
{
    public class SingleInstanceApplicationWrapper : WindowsFormsApplicationBase
    {
        private App _singleInstanceApp;
        
        public SingleInstanceApplicationWrapper()
        {
            // With this set, a second launch does not run OnStartup; the framework passes its
            // command line to OnStartupNextInstance in the first process.
            IsSingleInstance = true;
        }

        protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs eventArgs)
        {
            var filePath = this.ParseFilePathFromCommandLineArgs(eventArgs.CommandLine);
            if (!string.IsNullOrWhiteSpace(filePath) && MainWindow.IsFileAcceptable(filePath))
            {
                // The file is opened only after the main window has loaded.
                WorkbenchSingleton.MainWindow.Loaded += (sender, args) =>
                    {
                        var window = sender as MainWindow;
                        if (window != null)
                        {
                            window.OpenExternalFile(filePath);
                        }
                    };
            }

            this._singleInstanceApp = new App();
            this._singleInstanceApp.Run(WorkbenchSingleton.MainWindow);
            // Run blocks until the WPF app exits; returning false then keeps the framework from
            // starting its own Windows Forms loop.
            return false;
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            WorkbenchSingleton.MainWindow.Activate();

            // Restores a minimized window to Normal but leaves a maximized one maximized.
            if (WorkbenchSingleton.MainWindow.WindowState != WindowState.Maximized)
            {
                WorkbenchSingleton.MainWindow.WindowState = WindowState.Normal;
            }

            WorkbenchSingleton.MainWindow.Show();

            var filePath = this.ParseFilePathFromCommandLineArgs(eventArgs.CommandLine);
            if (!string.IsNullOrWhiteSpace(filePath) && MainWindow.IsFileAcceptable(filePath))
            {
                var window = WorkbenchSingleton.MainWindow as MainWindow;
                if (window != null)
                {
                    window.OpenExternalFile(filePath);
                }
            }
        }

        private string ParseFilePathFromCommandLineArgs(ReadOnlyCollection<string> commandLine)
        {
            // Option o wins; otherwise the first argument is the path, and no arguments give an
            // empty string, which callers ignore.
            var cmdArgs = new CommandLineArgs("o*", commandLine.ToArray());
            if (cmdArgs.Has('o'))
            {
                return cmdArgs.GetString('o');
            }

            if (commandLine.Count > 0)
            {
                return commandLine[0];
            }

            return string.Empty;
        }
    }
}
