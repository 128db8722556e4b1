using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using GARDERA.ZENRIREX.Framework;
using GARDERA.ZENRIREX.Framework.Presentation;

[assembly: InternalsVisibleTo("Startup.Tests")]

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// The program's start: loads the add-in tree, builds the workbench through
    /// <see cref="WorkbenchStartUp"/>, hands it to <see cref="WorkbenchSingleton"/> and runs it with
    /// the command line (a .eproj/.ecfg file given there is opened once the window is loaded).
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            // The display bindings, the doozer and the menus must be in the tree before the
            // workbench is built: BuildWorkbench reads /Workbench/DisplayBindings.
            AddInTree.Load(GetAddInFiles(AppDomain.CurrentDomain.BaseDirectory), new List<string>());

            IWorkbenchStartUp startUp = new WorkbenchStartUp();
            IWorkbench workbench = startUp.BuildWorkbench();
            WorkbenchSingleton.InitializeWorkbench(workbench);

            // The installed function extensions live under the support package folder, which is
            // known only once BuildWorkbench has read the OEM options; the main window builds its
            // menus from the tree when it is loaded, so their items are in them.
            LoadInstalledAddIns();

            startUp.RunWorkbench(args);
        }

        /// <summary>
        /// The .addin files in the program's folder in load order: the program's own first, then the
        /// plug-ins by file name, the ParamConfig add-in last. Display bindings are asked in load
        /// order and ParamConfig's take any parameter group, so the FontConfig and LogicConfig
        /// bindings must come before them.
        /// </summary>
        public static List<string> GetAddInFiles(string folder)
        {
            string mainAddInName = Assembly.GetExecutingAssembly().GetName().Name + ".addin";
            List<string> files = new List<string>(Directory.GetFiles(folder, "*.addin"));
            files.Sort((x, y) =>
            {
                int rank = LoadRank(Path.GetFileName(x), mainAddInName).CompareTo(LoadRank(Path.GetFileName(y), mainAddInName));
                return rank != 0 ? rank : string.CompareOrdinal(Path.GetFileName(x), Path.GetFileName(y));
            });
            return files;
        }

        private static int LoadRank(string fileName, string mainAddInName)
        {
            if (string.Equals(fileName, mainAddInName, StringComparison.OrdinalIgnoreCase))
            {
                return 0;
            }
            return fileName.EndsWith(".ParamConfig.addin", StringComparison.OrdinalIgnoreCase) ? 2 : 1;
        }

        /// <summary>
        /// Loads the .addin files of the installed extensions, from every subfolder of the support
        /// package folder, as SurportMangerService does after installing one; each file on its own, so
        /// that a broken one is left out alone.
        /// </summary>
        internal static void LoadInstalledAddIns()
        {
            if (!Directory.Exists(AppConfig.SupportPackageDirectory))
            {
                return;
            }
            foreach (string addInFile in Directory.GetFiles(AppConfig.SupportPackageDirectory, "*.addin", SearchOption.AllDirectories))
            {
                try
                {
                    AddInTree.Load(new List<string> { addInFile }, new List<string>());
                }
                catch (Exception e)
                {
                    // An extension that cannot be loaded leaves the program running without it.
                    LoggingService.Error(e);
                }
            }
        }
    }
}
