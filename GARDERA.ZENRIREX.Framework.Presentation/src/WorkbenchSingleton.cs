using System.Windows;

namespace GARDERA.ZENRIREX.Framework.Presentation
{
    /// <summary>
    /// The running workbench. The program's start sets it, after building the workbench and before
    /// running it.
    /// </summary>
    public static class WorkbenchSingleton
    {
        public static IWorkbench Workbench { get; private set; }

        /// <summary>The workbench's window.</summary>
        public static Window MainWindow { get; private set; }

        public static void InitializeWorkbench(IWorkbench workbench)
        {
            Workbench = workbench;
            MainWindow = workbench as Window;
        }
    }
}
