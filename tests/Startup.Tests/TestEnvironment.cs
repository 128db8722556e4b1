using System;
using System.IO;
using Xunit;

// The add-in tree, AppConfig and the UI culture are process-wide: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Startup.Tests
{
    /// <summary>
    /// The program's folder of this checkout, and a private LocalAppData: AppConfig reads its path once,
    /// under LocalApplicationData, which Mono takes from XDG_DATA_HOME.
    /// </summary>
    internal static class TestEnvironment
    {
        /// <summary>Beside the tests, so each application domain of the run finds the same folder.</summary>
        public static readonly string LocalAppData = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LocalAppData");

        static TestEnvironment()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", LocalAppData);
        }

        /// <summary>Sets the private LocalAppData; call before AppConfig is first used.</summary>
        public static void Prepare()
        {
        }

        /// <summary>bin/Debug beside EasyConfig.sln: the exe, every part's assembly and the .addin files.</summary>
        public static string ProgramFolder
        {
            get
            {
                DirectoryInfo folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (folder != null && !File.Exists(Path.Combine(folder.FullName, "EasyConfig.sln")))
                {
                    folder = folder.Parent;
                }
                Assert.NotNull(folder);
                return Path.Combine(folder.FullName, "bin", "Debug");
            }
        }
    }
}
