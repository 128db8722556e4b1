/*
 * Groups a device's digital outputs and control commands under one Uri and routes lookups, reads
 * and commands to them. Clone fills fresh lists with each child's own Clone result, and Relocate
 * moves the group and every child to a new host. A read raises PrepareForReading and then reads
 * only the digital outputs. ExecuteCommand resolves its target through FindControl, which searches
 * outputs before commands, so if a Uri appears in both lists it resolves to the output.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows;
    using System.Windows.Documents;

    public class DeviceControlGroup : IDeviceFunctionGroup, IDeviceResource, IReadableFunctionGroup
    {
        public DeviceControlGroup(Uri uri, string groupName)
        {
            this.Uri = uri;
            this.GroupName = groupName;
            this.DigitalOutputData = new List<DigitalOutput>();
            this.DeviceControlCommandData = new List<DeviceControlCommand>();
        }

        public IDeviceFunctionGroup Clone()
        {
            // The copy shares Uri and GroupName but gets its own lists, so adding to or removing
            // from them leaves the original's lists untouched.
            var clone = new DeviceControlGroup(this.Uri, this.GroupName);
            clone.FunctionType = this.FunctionType;
            clone.Description = this.Description;
            clone.Tag = this.Tag;

            for (int i = 0; i < this.DigitalOutputData.Count; i++)
            {
                var output = this.DigitalOutputData[i].Clone();
                clone.DigitalOutputData.Add(output);
            }
            for (int i = 0; i < this.DeviceControlCommandData.Count; i++)
            {
                var cmd = this.DeviceControlCommandData[i].Clone();
                clone.DeviceControlCommandData.Add(cmd);
            }

            return clone;
        }

        #region IDeviceResource
        public Uri Uri { get; private set; }
        #endregion

        public String GroupName { get; private set; }
        public String FunctionType { get; set; }
        public String Description { get; set; }
        public String Tag { get; set; }
        public List<DigitalOutput> DigitalOutputData { get; private set; }
        public List<DeviceControlCommand> DeviceControlCommandData { get; private set; }

        public void Relocate(UriHost newHost)
        {
            // ReplaceHost's result is assigned back to the group; each child then updates its own
            // Uri.
            this.Uri = this.Uri.ReplaceHost(newHost);
            foreach (DigitalOutput dido in this.DigitalOutputData)
            {
                dido.Relocate(newHost);
            }
            foreach (DeviceControlCommand cmd in this.DeviceControlCommandData)
            {
                cmd.Relocate(newHost);
            }
        }

        #region IReadableFunctionGroup
        public event EventHandler PrepareForReading;

        public void ReadFromDevice(DeviceDataAccessor accessor, CancellationToken token)
        {
            // Handlers run synchronously before the accessor read; with no subscribers the read
            // goes ahead directly.
            if (this.PrepareForReading != null)
            {
                this.PrepareForReading(this, EventArgs.Empty);
            }

            // Only the digital outputs are read; DeviceControlCommandData is not passed to the
            // accessor.
            accessor.ReadFromDevice(this.DigitalOutputData, token);
        }
        #endregion

        #region IDeviceFunctionGroup

        public IDeviceResource FindControl(Uri controlUri)
        {
            foreach (DigitalOutput outputDo in this.DigitalOutputData)
            {
                // Compares with the Uri == operator, and the first match wins.
                if (outputDo.Uri == controlUri)
                {
                    return outputDo;
                }
            }
            foreach (DeviceControlCommand cmd in this.DeviceControlCommandData)
            {
                if (cmd.Uri == controlUri)
                {
                    return cmd;
                }
            }
            return null;
        }

        public ParameterConfig FindConfig(Uri configUri)
        {
            foreach (DeviceControlCommand cmd in this.DeviceControlCommandData)
            {
                var writeParamCmd = cmd as WriteParameterCommand;
                if (writeParamCmd != null)
                {
                    // The single CommandParameter is wrapped in a one-element list so
                    // ParameterConfig.FindConfig can be reused. The first command whose parameter
                    // yields a match is returned.
                    var configList = new List<ParameterConfig> { writeParamCmd.CommandParameter };

                    var foundConfig = ParameterConfig.FindConfig(configList, configUri);
                    if (foundConfig != null)
                    {
                        return foundConfig;
                    }
                }
            }
            return null;
        }

        public void ExecuteCommand(Uri controlUri, RemoteControlCommandExecutor executor, object commandParameter)
        {
            IDeviceResource cmdResource = FindControl(controlUri);
            var outputDo = cmdResource as DigitalOutput;
            if (outputDo != null)
            {
                // For an output, commandParameter must be a boxed bool: a null or a value of
                // another type makes the unboxing cast throw. Commands ignore commandParameter,
                // and an unknown Uri does nothing.
                outputDo.SetDo(executor, (bool)commandParameter);
                return;
            }

            var deviceCmd = cmdResource as DeviceControlCommand;
            if (deviceCmd != null)
            {
                deviceCmd.SendCommand(executor);
                return;
            }
        }
        #endregion
    }
}
