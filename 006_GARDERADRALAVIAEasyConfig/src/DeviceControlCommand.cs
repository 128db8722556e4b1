using System;
using System.Linq;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class DeviceControlCommand : DeviceFunction
    {
        /// <summary>
        /// Gets or sets the name of the control command. The control command name is unique so as to differ from others.
        /// </summary>
        public string CommandName { get; set; }

        /// <summary>
        /// Gets or sets the control command to which will be the device.
        /// </summary>
        public string ControlCommand { get; set; }

        /// <summary>
        /// Gets whether the control command is a complicated command.
        /// </summary>
        public bool IsComplexCommand { get; protected set; }

        public DeviceControlCommand(Uri commandUri) : base(commandUri)
        {
        }

        /// <summary>
        /// Does not copy IsComplexCommand, which subclasses set in their constructors.
        /// </summary>
        public virtual DeviceControlCommand Clone()
        {
            return new DeviceControlCommand(Uri) { CommandName = CommandName, ControlCommand = ControlCommand };
        }

        /// <summary>
        /// Sends ControlCommand as a plain command; subclasses override this for complex writes.
        /// </summary>
        public virtual void SendCommand(RemoteControlCommandExecutor executor)
        {
            executor.ExecuteComannad(ControlCommand);
        }
    }
}
