using System.Linq;
using GARDERA.DRALAVIA.DeviceControl;
using GARDERA.DRALAVIA.EasyConfig;
using Xunit;

namespace ConfigPlugins.Tests
{
    /// <summary>
    /// The buttons of the device-control pane send their command through
    /// OnlineConfigService.SendControlCommand to the device.
    /// </summary>
    [Collection("Device")]
    public class DeviceControlTests
    {
        private readonly DeviceFixture _device;

        public DeviceControlTests(DeviceFixture device)
        {
            _device = device;
        }

        private static System.Exception SendAndWait(System.Action send)
        {
            return DeviceFixture.RunAndWait(h => OnlineConfigService.SendControlCommandCompleted += h,
                                            h => OnlineConfigService.SendControlCommandCompleted -= h, send);
        }

        [Fact]
        public void ControlCommandDigitalOutputAndParameterWriteReachTheDevice()
        {
            var group = _device.Group<DeviceControlGroup>("Commands");

            // A command button.
            var clearEnergy = group.DeviceControlCommandData.Single(c => c.CommandName == "Clear Energy");
            Assert.Null(SendAndWait(() => new DeviceOperateCommand(group.Uri).Execute(clearEnergy.Uri)));
            Assert.True(_device.Slave.Coils[9600]);

            // An output button: the inactive relay is switched on.
            var relay = group.DigitalOutputData.Single();
            Assert.False(relay.IsActive);
            Assert.Null(SendAndWait(() => new RemoteControlCommand(group.Uri).Execute(relay.Uri)));
            Assert.True(_device.Slave.Coils[9601]);

            // A command that writes a parameter, once WriteParametersView has edited it and the
            // user has confirmed.
            var pulse = group.DeviceControlCommandData.OfType<WriteParameterCommand>().Single();
            pulse.CommandParameter.Value = "250";
            Assert.Null(SendAndWait(() => OnlineConfigService.SendControlCommand(pulse.Uri, null)));
            Assert.Equal(250, _device.Slave.HoldingRegisters[6180]);
        }
    }
}
