using System;
using System.IO;
using GARDERA.DRALAVIA.EasyConfig;
using Xunit;

namespace Online.Tests
{
    public class SessionTests
    {
        [Fact]
        public void LogInTakesTheAuthoritiesOfTheRoleTheDeviceReports()
        {
            using (var device = new DeviceOnPorts(role: 2))
            using (var session = OnlineSession.Connect(device.Settings(CommType.ModbusTcp), "PMC-53A"))
            {
                var manager = session.Info.DevSessionManager;
                Assert.True(device.Slave.Coils[9700]);
                Assert.True(manager.HasAuthority(AuthorityOnDevice.WriteConfig));
                Assert.False(manager.HasAuthority(AuthorityOnDevice.UserManagement));

                // Logging out sets coil 9701 and drops even the read authority.
                manager.LogOut();
                Assert.True(device.Slave.Coils[9701]);
                Assert.False(manager.HasAuthority(AuthorityOnDevice.ReadConfig));
            }
        }

        [Fact]
        public void UnknownRoleGetsNoRightToWrite()
        {
            using (var device = new DeviceOnPorts(role: 7))
            using (var session = OnlineSession.Connect(device.Settings(CommType.ModbusTcp), "PMC-53A"))
            {
                // OnlineConfigService.ValiateAuthority refuses the write on this answer.
                Assert.False(session.Info.DevSessionManager.HasAuthority(AuthorityOnDevice.WriteConfig));
            }
        }
    
        [Fact]
        public void PackageWithoutRoleDataNeedsNoLogIn()
        {
            using (var device = new DeviceOnPorts(model: "PMC-53B"))
            using (var session = OnlineSession.Connect(device.Settings(CommType.ModbusTcp), "PMC-53B"))
            {
                // Coil 9700 stays clear because no log-in was sent to the device.
                Assert.False(device.Slave.Coils[9700]);
                Assert.True(session.Info.DevSessionManager.HasAuthority(AuthorityOnDevice.WriteConfig));
            }
        }
    }
}
