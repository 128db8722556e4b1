/*
 * Checks that GlobalConfigFileDao writes a GlobalConfigInfo to a config file and reads it back. It
 * also checks how Load treats files with missing keys, a legacy key and an out-of-range server
 * port. Each test works on its own file in the temp folder, which Dispose removes.
 */
using System;
using System.IO;
using IxvaRix.Base;
using IxvaRix.Base.Entity;
using Xunit;

namespace IxvaRix.Tests
{
    /// <summary>
    /// The option file written and read by GlobalConfigFileDao (through the SharpConfig stand-in).
    /// </summary>
    public class GlobalConfigFileDaoTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own GUID-named file
        /// and no test reads another's output.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".cfg");

        public void Dispose()
        {
            if (File.Exists(_file))
            {
                File.Delete(_file);
            }
        }

        [Fact]
        public void SavedOptionsLoadBack()
        {
            var config = new GlobalConfigInfo { LastSyncIp = "192.168.1.20" };
            // The name holds a comma and the path holds a '#', which starts a comment line in the
            // hand-written file below; both must come back unchanged.
            config.ProjectList.Add(new RecentProject { Name = "Plant, north", Path = @"C:\Projects\north #1" });
            config.ProjectList.Add(new RecentProject { Name = "south", Path = @"C:\Projects\south" });
            config.Option.ConfigurationAutoSave = true;
            config.Option.SaveConfigurationConfirm = false;
            config.Option.ConfigurationAutoSaveTime = 25;
            config.Option.AppInfoVersion = "v2.0";
            config.Option.NowCommType = 5;
            config.Option.UserSetSavePathStart = false;
            config.Option.RemoteServerAddress = "http://127.0.0.1";
            config.Option.RemoteServerPort = 8443;
            config.Option.RealTimeDataRefreshInterval = 3;

            var dao = new GlobalConfigFileDao();
            dao.Save(config, _file);
            var loaded = dao.Load(_file);

            // Projects come back in the order they were added.
            Assert.Equal(2, loaded.ProjectList.Count);
            Assert.Equal("Plant, north", loaded.ProjectList[0].Name);
            Assert.Equal(@"C:\Projects\north #1", loaded.ProjectList[0].Path);
            Assert.Equal("south", loaded.ProjectList[1].Name);
            Assert.Equal("192.168.1.20", loaded.LastSyncIp);
            Assert.True(loaded.Option.ConfigurationAutoSave);
            Assert.False(loaded.Option.SaveConfigurationConfirm);
            Assert.Equal(25, loaded.Option.ConfigurationAutoSaveTime);
            Assert.Equal("v2.0", loaded.Option.AppInfoVersion);
            Assert.Equal(5, loaded.Option.NowCommType);
            Assert.False(loaded.Option.UserSetSavePathStart);
            Assert.Equal("http://127.0.0.1", loaded.Option.RemoteServerAddress);
            Assert.Equal(8443, loaded.Option.RemoteServerPort);
            Assert.Equal(3, loaded.Option.RealTimeDataRefreshInterval);
        }

        [Fact]
        public void OlderFileLoadsWithDefaultsAndLegacyCommType()
        {
            // This file is written by hand in the older layout: a comment line, "yes" for a
            // boolean, and only the legacy comm-type key under CommonDataBlock.
            File.WriteAllLines(_file, new[]
            {
                "# written by an older version",
                "[Config]",
                "ConfigurationAutoSave = yes",
                "[CommonDataBlock]",
                "commonLocalCommType = True",
            });

            var loaded = new GlobalConfigFileDao().Load(_file);

            // Keys absent from the file give an empty project list, an auto-save time of 0 and the
            // default server pair.
            Assert.Empty(loaded.ProjectList);
            Assert.True(loaded.Option.ConfigurationAutoSave);
            Assert.Equal(0, loaded.Option.ConfigurationAutoSaveTime);
            // The legacy key set to True maps onto the ONLINE comm type.
            Assert.Equal((int)CommType.ONLINE, loaded.Option.NowCommType);
            // The key is missing, so the option keeps its default instead of reading false.
            Assert.True(loaded.Option.UserSetSavePathStart);
            Assert.Equal(OemSettingsManager.GetRemoteServerAddr("http"), loaded.Option.RemoteServerAddress);
            Assert.Equal(10080, loaded.Option.RemoteServerPort);
        }

        [Fact]
        public void InvalidRemoteServerFallsBackToTheDefaultPair()
        {
            // The address alone is valid, but 70000 is above 65535, the largest TCP port.
            File.WriteAllLines(_file, new[]
            {
                "[RemoteDataBlock]",
                "RemoteServerAddress = http://127.0.0.1",
                "RemoteServerPort = 70000",
            });

            var loaded = new GlobalConfigFileDao().Load(_file);

            // The invalid port discards the address as well, so both fall back to the default pair
            // rather than only the port.
            Assert.Equal(OemSettingsManager.GetRemoteServerAddr("http"), loaded.Option.RemoteServerAddress);
            Assert.Equal(10080, loaded.Option.RemoteServerPort);
            // Saving a null configuration is refused with ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => new GlobalConfigFileDao().Save(null, _file));
        }
    }
}
