using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using GARDERA.DRALAVIA.EasyConfig;
using ModbusDevice;
using Xunit;

namespace Online.Tests
{
    /// <summary>
    /// Device users over the Qualatia link: the program listens, the device stand-in connects in
    /// with its id, and the user management service the user-management view builds works on it.
    /// </summary>
    public class UserManagementTests
    {
        /// <summary>
        /// Binding to port 0 lets the OS pick an unused loopback port, and the listener is stopped
        /// so the session can bind that number; the cast to ushort fits because ports are at most
        /// 65535.
        /// </summary>
        private static ushort FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = (ushort)((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Begins an operation and waits for its completed event (handlers stay subscribed).</summary>
        private static AsyncCompletedEventArgs Wait(Action<EventHandler<AsyncCompletedEventArgs>> subscribe, Action begin)
        {
            AsyncCompletedEventArgs result = null;
            var done = new ManualResetEvent(false);
            // Handlers stay subscribed, so a second Wait on the same event adds another capture;
            // the earlier one still runs but only sets its own, already finished, signal.
            subscribe((s, a) => { result = a; done.Set(); });
            begin();
            // The test fails if the event does not arrive within 10 seconds.
            Assert.True(done.WaitOne(10000));
            return result;
        }

        /// <summary>Starts the link as QualatiaCommService does and lets the device connect in.</summary>
        internal static OnlineSession ConnectIn(ModbusSlave slave, out QualatiaDevice.QualatiaDevice device)
        {
            ushort port = FreePort();
            var connecting = new QualatiaDevice.QualatiaDevice(slave, "127.0.0.1", port, "Q-0001");
            Task task = Task.Run(() =>
            {
                // Makes up to 52 attempts, 100 ms apart (about five seconds), because the session
                // may not be listening yet; on attempt 51 the exception is rethrown and surfaces
                // at task.Wait.
                for (int attempt = 0; ; attempt++)
                {
                    try
                    {
                        connecting.Connect();
                        return;
                    }
                    catch (Exception)
                    {
                        if (attempt > 50)
                        {
                            throw;
                        }
                        Thread.Sleep(100);
                    }
                }
            });
            var settings = new CommunicationSettings
            {
                CommunicationType = CommType.QualatiaRtu,
                DeviceId = (byte)1,
                QualatiaConfig = new QualatiaSettings { ServicePort = port, DeviceQualatiaId = "Q-0001", Password = "Admin#2024" }
            };
            var session = OnlineSession.Connect(settings, "PMC-53A");
            task.Wait();
            device = connecting;
            return session;
        }

        [Fact]
        public void AddsAndDeletesADeviceUserAndChangesThePassword()
        {
            var slave = SamplePackageModel.Apply(new ModbusSlave(1) { Log = TextWriter.Null });
            QualatiaDevice.QualatiaDevice device;
            using (var session = ConnectIn(slave, out device))
            using (device)
            {
                var users = UserManagementService.BuildUserManagementService(session.Device);

                // A fresh device holds only the admin user, which cannot be edited.
                var refreshed = Wait(h => users.RefreshUsersCompleted += h, users.BeginRefeshUsersInfo);
                Assert.Null(refreshed.Error);
                Assert.Equal("admin", users.Users.Single().UserName);
                Assert.False(users.IsUserEditable("admin"));

                var added = Wait(h => users.AddUserCompleted += h,
                    () => users.BeginAddUser(new UserInfo { RoleId = 2, UserName = "op1", Password = "Op#12345" }));
                Assert.Null(added.Error);
                Assert.True(slave.Coils[9704]);
                Assert.Equal(2, slave.HoldingRegisters[9712]);
                // The name is packed two characters to a register, high byte first, zero-padded:
                // 'o' 0x6F and 'p' 0x70 give 0x6F70, '1' with a zero byte gives 0x3100, and the
                // third register is 0.
                Assert.Equal(new ushort[] { 0x6F70, 0x3100, 0 }, Enumerable.Range(9713, 3).Select(a => slave.HoldingRegisters[(ushort)a]));

                var deleted = Wait(h => users.DeleteUserCompleted += h, () => users.BeginDeleteUser(0));
                Assert.Null(deleted.Error);
                Assert.True(slave.Coils[9705]);
                Assert.Equal(0, slave.HoldingRegisters[9729]);

                // The original password must be the one the link logged in with.
                var refused = Wait(h => users.ModifyPasswordCompleted += h, () => users.BeginModifyCurrentUserPassword("wrong", "New#2025"));
                // A wrong original password is refused before anything is written: the error text
                // comes from the resources and the change coil 9706 stays clear.
                Assert.IsType<UserManagementException>(refused.Error);
                Assert.Equal(ConnectTests.Resources("Exception_Invalid_Original_Password"), refused.Error.Message);
                Assert.False(slave.Coils[9706]);

                var changed = Wait(h => users.ModifyPasswordCompleted += h, () => users.BeginModifyCurrentUserPassword("Admin#2024", "New#2025"));
                Assert.Null(changed.Error);
                Assert.True(slave.Coils[9706]);
                // 0x4E65 holds 'N' and 'e', the first two characters of the new password.
                Assert.Equal(0x4E65, slave.HoldingRegisters[9730]);
            }
        }

        [Fact]
        public void UpgradesTheDeviceFirmware()
        {
            var slave = SamplePackageModel.Apply(new ModbusSlave(1) { Log = TextWriter.Null });
            QualatiaDevice.QualatiaDevice device;
            using (var session = ConnectIn(slave, out device))
            using (device)
            {
                // 3000 bytes of a repeating pattern, i*7 truncated to a byte, so lost or reordered
                // blocks would show in the comparison.
                string firmware = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".bin");
                var image = Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray();
                File.WriteAllBytes(firmware, image);
                try
                {
                    // As the UpgradeDevice window drives the link (QualatiaCommService is internal).
                    var progress = new System.Collections.Concurrent.ConcurrentQueue<int>();
                    ProgressChangedEventHandler onProgress = (s, a) => progress.Enqueue(a.ProgressPercentage);
                    // The service type is internal, so the event and StartUpgrade are reached by
                    // reflection, and the handler is wrapped to the
                    // EventHandler<ProgressChangedEventArgs> type the event takes.
                    session.Service.GetType().GetEvent("UpgradeProgressChanged").AddEventHandler(session.Service,
                        new EventHandler<ProgressChangedEventArgs>((s, a) => onProgress(s, a)));
                    session.Service.GetType().GetMethod("StartUpgrade").Invoke(session.Service, new object[] { firmware });
                    // Polls at most 200 times 50 ms, about ten seconds, until 100 percent is
                    // reported.
                    for (int i = 0; i < 200 && !progress.Contains(100); i++)
                    {
                        Thread.Sleep(50);
                    }

                    Assert.Contains(100, progress);
                    Assert.DoesNotContain(-1, progress);
                    Assert.Equal(image, device.Firmware.ToArray());
                }
                finally
                {
                    File.Delete(firmware);
                }
            }
        }
    }
}
