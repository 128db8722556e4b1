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
        private static ushort FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = (ushort)((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static AsyncCompletedEventArgs Wait(Action<EventHandler<AsyncCompletedEventArgs>> subscribe, Action begin)
        {
            AsyncCompletedEventArgs result = null;
            using (var done = new ManualResetEvent(false))
            {
                subscribe((s, a) => { result = a; done.Set(); });
                begin();
                Assert.True(done.WaitOne(10000));
            }
            return result;
        }

        [Fact]
        public void AddsAndDeletesADeviceUser()
        {
            ushort port = FreePort();
            var slave = SamplePackageModel.Apply(new ModbusSlave(1) { Log = TextWriter.Null });
            using (var device = new QualatiaDevice.QualatiaDevice(slave, "127.0.0.1", port, "Q-0001"))
            {
                Task connecting = Task.Run(() =>
                {
                    for (int attempt = 0; ; attempt++)
                    {
                        try
                        {
                            device.Connect();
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
                using (var session = OnlineSession.Connect(settings, "PMC-53A"))
                {
                    connecting.Wait();
                    var users = UserManagementService.BuildUserManagementService(session.Device);

                    var refreshed = Wait(h => users.RefreshUsersCompleted += h, users.BeginRefeshUsersInfo);
                    Assert.Null(refreshed.Error);
                    Assert.Equal("admin", users.Users.Single().UserName);
                    Assert.False(users.IsUserEditable("admin"));

                    var added = Wait(h => users.AddUserCompleted += h,
                        () => users.BeginAddUser(new UserInfo { RoleId = 2, UserName = "op1", Password = "Op#12345" }));
                    Assert.Null(added.Error);
                    Assert.True(slave.Coils[9704]);
                    Assert.Equal(2, slave.HoldingRegisters[9712]);
                    Assert.Equal(new ushort[] { 0x6F70, 0x3100, 0 }, Enumerable.Range(9713, 3).Select(a => slave.HoldingRegisters[(ushort)a]));

                    var deleted = Wait(h => users.DeleteUserCompleted += h, () => users.BeginDeleteUser(0));
                    Assert.Null(deleted.Error);
                    Assert.True(slave.Coils[9705]);
                    Assert.Equal(0, slave.HoldingRegisters[9729]);
                }
            }
        }
    }
}
