/*
 * Checks two things against AppConfig's shared static state. First, the DL/T 645 tool service must
 * launch the external tool with the program's Data.xml. Second, communication timeouts set as the
 * settings dialog sets them must reach newly built settings and survive a save and a fresh load in
 * a second application domain. The second test restores every value it changes.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig;
using Xunit;

namespace Batch.Tests
{
    public class ToolAndSettingsTests
    {
        public ToolAndSettingsTests()
        {
            // Calling any member of Sample runs its static constructor, which points the data
            // folder at a temporary root before AppConfig is read.
            Sample.Prepare();
        }

        [Fact]
        public void Dlt645ToolIsStartedWithTheDataFile()
        {
            // The service joins the program folder and the tool's name without a separator; under
            // Mono the folder has no trailing '/', so the stand-in is also put where that join points.
            string toolPath = AppDomain.CurrentDomain.BaseDirectory + "DLT645Tool.exe";
            // When the folder already ends with a separator, both paths name the same file and
            // nothing is copied.
            if (!File.Exists(toolPath))
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DLT645Tool.exe"), toolPath);
            }
            string log = Path.Combine(Path.GetDirectoryName(toolPath), "DLT645Tool.log");
            // A log left by an earlier run would satisfy the wait below.
            File.Delete(log);
            var service = ExternalProcessService.Instance<DLT645ExternalProcessService>();
            string failure = null;
            service.ClearEventsHandler();
            service.OperateFailed += (s, e) => failure = e.UserState as string;

            // As DLT645ToolCommand runs it.
            service.StartExternalTool(DataXmlFile.CombinFullName);

            // Polls up to 200 × 50 ms, about 10 s, until the log holds a complete line.
            for (int i = 0; i < 200 && (!File.Exists(log) || !File.ReadAllText(log).EndsWith(Environment.NewLine)); i++)
            {
                Thread.Sleep(50);
            }
            Assert.Null(failure);
            // The first '|'-separated field is the data file path the tool was started with.
            string[] started = File.ReadAllText(log).Trim().Split('|');
            Assert.Equal(Path.Combine(AppConfig.AppDataPath, "Data.xml"), started[0]);
        }
    

        [Fact]
        public void CommunicationSettingsOfTheDialogAreUsedBySettingsBuiltLaterAndKeptForTheNextStart()
        {
            CommunicationSettings settings = AppConfig.CommSettings;
            // AppConfig.CommSettings is one shared object, so these values are put back in the
            // finally block.
            var kept = new[] { settings.ReadTimeout, settings.WriteTimeout, settings.ModbusFrameInterval };
            bool dtr = settings.DtrOn, rts = settings.RtsOn;
            try
            {
                // As the dialog's confirm sets them.
                settings.ReadTimeout = 1500;
                settings.WriteTimeout = 1600;
                settings.ModbusFrameInterval = 20;
                settings.DtrOn = false;
                settings.RtsOn = false;

                var built = new TimeBroadcastingService().BuildCommunicationSettings("COM1", 9600, "8N1");
                Assert.Equal(1500, built.ReadTimeout);
                Assert.Equal(1600, built.WriteTimeout);

                // Saved with the application settings and read by the next start.
                AppConfig.SaveAppConfig(new OpenedHistory());
                // A new domain loads AppConfig's statics afresh from the saved file, like a new
                // start of the program.
                var nextStart = AppDomain.CreateDomain("next start", null, AppDomain.CurrentDomain.SetupInformation);
                try
                {
                    nextStart.DoCallBack(ReadCommSettings);
                    // The callback hands its values back as one string, in the order ReadTimeout,
                    // WriteTimeout, frame interval, DTR, RTS.
                    Assert.Equal("1500,1600,20,False,False", nextStart.GetData("CommSettings"));
                }
                finally
                {
                    AppDomain.Unload(nextStart);
                }
            }
            finally
            {
                settings.ReadTimeout = kept[0];
                settings.WriteTimeout = kept[1];
                settings.ModbusFrameInterval = kept[2];
                settings.DtrOn = dtr;
                settings.RtsOn = rts;
            }
        }

        private static void ReadCommSettings()
        {
            CommunicationSettings settings = AppConfig.CommSettings;
            AppDomain.CurrentDomain.SetData("CommSettings", string.Join(",", settings.ReadTimeout, settings.WriteTimeout,
                settings.ModbusFrameInterval, settings.DtrOn, settings.RtsOn));
        }
    }
}
