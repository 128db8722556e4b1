/*
 * Control command that writes one parameter to a device instead of sending a text command; it is
 * marked complex, keeps its parameter in step when cloned or relocated, and sends it through the
 * executor's parameter-writing call.
 */
using System;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class WriteParameterCommand : DeviceControlCommand
    {
        /// <summary>
        /// Gets or sets the parameter which will be writen to the device.
        /// </summary>
        public ParameterConfig CommandParameter { get; set; }

        public WriteParameterCommand(Uri commandUri) : base(commandUri)
        {
            ControlCommand = string.Empty;
            IsComplexCommand = true;
        }

        public override DeviceControlCommand Clone()
        {
            return new WriteParameterCommand(Uri)
            {
                CommandName = CommandName,
                ControlCommand = ControlCommand,
                CommandParameter = CommandParameter.Clone()
            };
        }

        public override void Relocate(UriHost newHost)
        {
            base.Relocate(newHost);
            // The parameter moves to the new host together with the command.
            CommandParameter.Relocate(newHost);
        }

        public override void SendCommand(RemoteControlCommandExecutor executor)
        {
            executor.WriteParameters(ControlCommand, new List<ParameterConfig>() { CommandParameter });
        }
    }
}
