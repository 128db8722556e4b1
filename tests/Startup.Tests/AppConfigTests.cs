/*
 * Checks that AppConfig writes its settings and recent lists and that a fresh start reads them
 * back. Each test saves or writes appConfig.xml under the private LocalAppData. It then reads
 * through NextStart in a new application domain, where AppConfig's static constructor loads the
 * file again. The domain is unloaded after one read, so every read is a fresh start. Dispose
 * deletes the file so the next test begins with no saved settings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using GARDERA.DRALAVIA.EasyConfig;
using Xunit;

namespace Startup.Tests
{
    /// <summary>
    /// The settings and the recent file and project lists written when the main window closes are read
    /// back at the next start (AppConfig's static constructor, run here in a new application domain).
    /// </summary>
    public class AppConfigTests : IDisposable
    {
        public AppConfigTests()
        {
            // Forces TestEnvironment's static constructor, which points XDG_DATA_HOME at the
            // private folder before AppConfig first runs in this domain.
            TestEnvironment.Prepare();
        }

        public void Dispose()
        {
            // File.Delete does nothing when the file is absent.
            File.Delete(Path.Combine(AppConfig.AppDataPath, "appConfig.xml"));
        }

        private static T AtNextStart<T>(Func<NextStart, T> read)
        {
            // The same base directory lets the new domain load the test assembly and the program's
            // assemblies from the same place.
            AppDomain domain = AppDomain.CreateDomain("NextStart", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            try
            {
                // NextStart derives from MarshalByRefObject, so its methods run inside the new
                // domain and only the returned strings cross back.
                NextStart nextStart = (NextStart)domain.CreateInstanceAndUnwrap(typeof(NextStart).Assembly.FullName, typeof(NextStart).FullName);
                return read(nextStart);
            }
            finally
            {
                // Unloading discards that domain's static AppConfig, so the next AtNextStart reads
                // the file anew.
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void SettingsAndRecentListsAreReadBackAtTheNextStart()
        {
            Assert.Equal(Path.Combine(AppConfig.AppDataPath, "appLayout.xml"), AppConfig.AppLayoutFilePath);
            Assert.StartsWith(TestEnvironment.LocalAppData, AppConfig.AppDataPath);
            AppConfig.CommSettings.CommunicationType = CommType.ModbusTcp;
            AppConfig.CommSettings.DeviceId = 300UL;
            AppConfig.CommSettings.ReadTimeout = 1500;
            AppConfig.CommSettings.DtrOn = false;
            AppConfig.CommSettings.EthernetConfig.IpAddr = "127.0.0.1";
            AppConfig.CommSettings.EthernetConfig.Port = 1502;
            AppConfig.CommSettings.SerialConfig.Parity = Parity.None;
            AppConfig.DeviceModel.Model = "PMC-53A";
            AppConfig.DeviceModel.Options.Add("Wiring", "3P4W");
            AppConfig.RealtimeInfoSettings.Add(new RealtimeInfoSetting { Protocol = "Modbus", Version = "1.0", RefreshPeriod = "500" });
            OpenedFilesHistory files = new OpenedFilesHistory();
            // meter0 to meter10 make eleven entries, and meter5 is then opened again.
            for (int i = 0; i < 11; i++)
            {
                files.AddFileToHistory("meter" + i + ".ecfg");
            }
            // Reopening an entry already in the list moves it to the front rather than adding a
            // second copy.
            files.AddFileToHistory("meter5.ecfg");
            OpenedFilesHistory projects = new OpenedFilesHistory(new[] { "plant.eproj" });

            AppConfig.SaveAppConfig(new OpenedHistory(files.RecentFiles, projects.RecentFiles));

            // Language is not set here, so the default "zh-CHS" is what gets saved and read back.
            Assert.Equal(
                new[] { "zh-CHS", "ModbusTcp", "300", "1500", "False", "127.0.0.1:1502", "None", "PMC-53A", "Wiring=3P4W", "Modbus 1.0 500" },
                AtNextStart(nextStart => nextStart.Settings()));
            string[][] recent = AtNextStart(nextStart => nextStart.RecentLists());
            // The last opened first, at most ten: meter0 has dropped out.
            Assert.Equal(new[] { "meter5", "meter10", "meter9", "meter8", "meter7", "meter6", "meter4", "meter3", "meter2", "meter1" },
                recent[0].Select(Path.GetFileNameWithoutExtension));
            Assert.Equal(new[] { "plant.eproj" }, recent[1]);
        }

        [Fact]
        public void AnUnreadableFileGivesTheDefaultsAndNoRecentLists()
        {
            // The folder may not exist yet when no test has saved before.
            Directory.CreateDirectory(AppConfig.AppDataPath);
            // A repeated option key cannot be loaded.
            File.WriteAllText(Path.Combine(AppConfig.AppDataPath, "appConfig.xml"),
                "<AppConfig Language=\"en\"><DeviceModel DevType=\"PMC-53A\" Options=\"a:1,a:2\"/><CommPara Type=\"ModbusTcp\" DevId=\"7\"/></AppConfig>");

            // The file has Language "en", a model and a TCP type, yet all of them come back as
            // defaults, because one failing part drops the whole file.
            Assert.Equal(new[] { "zh-CHS", "ModbusRtu", "1", "5000", "True", "192.168.0.100:502", "Even", "", "", "" }, AtNextStart(nextStart => nextStart.Settings()));

            // The XML is cut off inside an attribute.
            File.WriteAllText(Path.Combine(AppConfig.AppDataPath, "appConfig.xml"), "<AppConfig><FileRecord><Record FilePath=");

            string[][] recent = AtNextStart(nextStart => nextStart.RecentLists());
            Assert.Empty(recent[0]);
            Assert.Empty(recent[1]);
        }

        [Fact]
        public void TheSavedLanguageIsTheUiCultureAfterTheSettingsStepOfTheStart()
        {
            // Saves an empty history; then only the Language attribute is changed in the file.
            AppConfig.SaveAppConfig(new OpenedHistory());
            string file = Path.Combine(AppConfig.AppDataPath, "appConfig.xml");
            XDocument saved = XDocument.Load(file);
            saved.Root.SetAttributeValue("Language", "en");
            saved.Save(file);

            Assert.Equal("en", AtNextStart(nextStart => nextStart.UiCultureAfterTheSettingsStep()));
        }
    }

    /// <summary>Reads AppConfig in another application domain, where its static constructor loads the file again.</summary>
    public class NextStart : MarshalByRefObject
    {
        public string[] Settings()
        {
            // Runs TestEnvironment's static constructor in this domain before AppConfig's, so the
            // file is looked up in the private folder.
            TestEnvironment.Prepare();
            CommunicationSettings comm = AppConfig.CommSettings;
            return new[]
            {
                AppConfig.Language, comm.CommunicationType.ToString(), comm.DeviceId.ToString(), comm.ReadTimeout.ToString(), comm.DtrOn.ToString(),
                comm.EthernetConfig.IpAddr + ":" + comm.EthernetConfig.Port, comm.SerialConfig.Parity.ToString(),
                AppConfig.DeviceModel.Model ?? string.Empty,
                string.Join(",", AppConfig.DeviceModel.Options.Select(option => option.Key + "=" + option.Value)),
                string.Join(",", AppConfig.RealtimeInfoSettings.Select(info => info.Protocol + " " + info.Version + " " + info.RefreshPeriod)),
            };
        }

        public string UiCultureAfterTheSettingsStep()
        {
            TestEnvironment.Prepare();
            CultureInfo machine = Thread.CurrentThread.CurrentUICulture;
            // Setting the invariant culture first means "en" can only come from LoadAppConfig. The
            // machine culture is put back in finally.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
            try
            {
                new WorkbenchStartUp().LoadAppConfig();
                return Thread.CurrentThread.CurrentUICulture.Name;
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = machine;
            }
        }

        public string[][] RecentLists()
        {
            // There is no Prepare call here. Environment variables are process-wide, so the
            // XDG_DATA_HOME set by the test's constructor already holds in this domain.
            OpenedHistory history = AppConfig.LoadRecentFileRecord();
            return new[] { history.Files.ToArray(), history.Projects.ToArray() };
        }
    }
}
