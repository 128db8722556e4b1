using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using MaintainPlatform;
using MaintainPlatformServer;
using Xunit;

namespace IxvaRix.Tests
{
    /// <summary>
    /// The maintenance-platform client (PlatformFunc) against the platform stand-in on
    /// 127.0.0.1. PlatformFunc is a process-wide singleton, so these tests stay in one class.
    /// </summary>
    public class PlatformFuncTests : IDisposable
    {
        private readonly PlatformServer _server;
        private readonly PlatformFunc _platform;

        public PlatformFuncTests()
        {
            _server = new PlatformServer(new Dictionary<string, string> { { "anon2", "secret-pwd" } });
            _server.Start();
            _platform = PlatformFunc.GetInstance();
            // A new port each time, so the client drops any session of an earlier test.
            _platform.SetPlateformAddress(_server.Address, _server.Port);
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public void LoginThenQueryMqttClientIdGivesLeasedIdsAndFreesThem()
        {
            _platform.LoginToPlatform("anon2", "secret-pwd");

            Assert.True(_platform.IsLogin());
            Assert.Equal("anon2", _platform.GetCurrUserName());
            Assert.Equal("DEV-7_1", _platform.QueryMqttClientId("DEV-7").token);
            Assert.Equal("DEV-7_2", _platform.QueryMqttClientId("DEV-7").token);

            _platform.RenewMqttClientId("DEV-7_1");
            _platform.FreeMqttClientId("DEV-7_1");
            // The freed id is leased again; an id the platform never leased is refused with its message.
            Assert.Equal("DEV-7_1", _platform.QueryMqttClientId("DEV-7").token);
            var ex = Assert.Throws<Exception>(() => _platform.FreeMqttClientId("DEV-9_1"));
            Assert.Contains("DEV-9_1", ex.Message);
        }

        [Fact]
        public void LoginWithWrongPasswordThrowsThePlatformMessageAndStaysLoggedOut()
        {
            var ex = Assert.Throws<Exception>(() => _platform.LoginToPlatform("anon2", "wrong"));

            Assert.Equal("wrong user name or password", ex.Message);
            Assert.False(_platform.IsLogin());
        }

        [Fact]
        public void QueryWithoutSessionFailsOnTheTokenRefresh()
        {
            // No login: the platform answers 701, the refresh of the missing token is refused too.
            var ex = Assert.Throws<Exception>(() => _platform.QueryMqttClientId("DEV-7"));

            Assert.Equal("当前登录认证已过期，请退出并重新登录", ex.Message);
        }

        [Fact]
        public void UploadedFileDownloadsWithTheSameContent()
        {
            _platform.LoginToPlatform("anon2", "secret-pwd");
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var source = Path.Combine(folder, "driver.bin");
                File.WriteAllBytes(source, new byte[] { 0x7B, 1, 2, 3, 0, 255, 0x7D });

                var fileId = _platform.UploadFile(source);
                var target = Path.Combine(folder, "copy.bin");
                _platform.DownloadFile(fileId.ToString(), target, IxvaRix.Base.Src.Util.EncriptionHelper.CalculateMd5(source));

                Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(target));
                var ex = Assert.Throws<Exception>(() => _platform.DownloadFile("999", target));
                Assert.Equal("unknown file 999", ex.Message);

                // An empty file is no platform answer either: it is saved, and the download ends.
                var empty = Path.Combine(folder, "empty.bin");
                File.WriteAllBytes(empty, new byte[0]);
                var emptyId = _platform.UploadFile(empty);
                var emptyCopy = Path.Combine(folder, "empty-copy.bin");
                var download = Task.Run(() => _platform.DownloadFile(emptyId.ToString(), emptyCopy));
                Assert.True(download.Wait(TimeSpan.FromSeconds(30)));
                Assert.Empty(File.ReadAllBytes(emptyCopy));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
