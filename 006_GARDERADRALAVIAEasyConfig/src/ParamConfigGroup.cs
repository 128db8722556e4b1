/*
 * Holds a named, Uri-addressed group of ParameterConfig items that can be cloned, moved to another
 * host, and read from or written to a device through a DeviceDataAccessor. Two static helpers find
 * a config by Uri across several groups and copy values between lists that line up by position.
 * Reading and writing follow the same order. The Prepare event is raised first. Then, if
 * MultiCircuitType is set and the accessor is a DeviceDataModbusAccessor, the accessor switches to
 * MultiCircuitAddress. All configs are transferred, and a finally block switches the circuit back
 * even when the transfer throws or is cancelled.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class ParamConfigGroup : IDeviceFunctionGroup, IDeviceResource,
                                    IReadableFunctionGroup, IWritableFunctionGroup, IExportableFunctionGroup
    {
        public Uri Uri { get; private set; }

        public string GroupName { get; private set; }

        public string FunctionType { get; set; }

        public string Description { get; set; }

        public string Tag { get; set; }

        public List<ParameterConfig> ParameterConfigData { get; private set; }

        public string MultiCircuitType { get; set; }

        public long MultiCircuitAddress { get; set; }

        /// <summary>
        /// Returns the same list object as ParameterConfigData, so changes made through either
        /// property are seen by both.
        /// </summary>
        public List<ParameterConfig> GroupData
        {
            get { return ParameterConfigData; }
        }

        public ParamConfigGroup(Uri uri, string groupName)
        {
            Uri = uri;
            GroupName = groupName;
            ParameterConfigData = new List<ParameterConfig>();
        }

        public static ParameterConfig FindConfig(IList<ParamConfigGroup> configData, Uri configUri)
        {
            foreach (ParamConfigGroup group in configData)
            {
                // Only the first group whose Uri is a base of configUri is searched. If the config
                // is not in that group, the loop breaks and returns null without trying later
                // groups, so group order decides the result when base Uris overlap.
                if (group.Uri.IsBaseOf(configUri))
                {
                    ParameterConfig config = ParameterConfig.FindConfig(group.ParameterConfigData, configUri);
                    if (config != null)
                    {
                        return config;
                    }
                    break;
                }
            }
            return null;
        }

        public static void CopyConfigs(IList<ParameterConfig> sourceConfigs, IList<ParameterConfig> destConfigs)
        {
            // Lists of different lengths are left untouched, because the copy pairs entries by
            // index.
            if (sourceConfigs.Count != destConfigs.Count)
            {
                return;
            }

            for (int index = 0; index < sourceConfigs.Count; index++)
            {
                // Only enabled, visible entries of the same concrete type are overwritten, so
                // disabled and hidden values are kept.
                if (destConfigs[index].State == ConfigableState.Enable
                    && destConfigs[index].Authority != AccessAuthority.Invisible
                    && destConfigs[index].GetType() == sourceConfigs[index].GetType())
                {
                    destConfigs[index].CloneConfigFrom(sourceConfigs[index]);
                }
            }
        }

        public IDeviceFunctionGroup Clone()
        {
            // The constructor gives the copy a new list. Each config is added through its own
            // Clone, so the two groups never share a list.
            var copy = new ParamConfigGroup(Uri, GroupName);
            copy.FunctionType = FunctionType;
            copy.Description = Description;
            copy.Tag = Tag;
            for (int index = 0; index < ParameterConfigData.Count; index++)
            {
                var newConfig = ParameterConfigData[index].Clone();
                copy.ParameterConfigData.Add(newConfig);
            }
            copy.MultiCircuitType = MultiCircuitType;
            copy.MultiCircuitAddress = MultiCircuitAddress;
            return copy;
        }

        public void Relocate(UriHost newHost)
        {
            // The group Uri and every config Uri move to the new host together. Uri.IsBaseOf
            // compares hosts, so FindConfig can only keep matching the group's configs if both are
            // moved.
            this.Uri = this.Uri.ReplaceHost(newHost);
            foreach (var config in ParameterConfigData)
            {
                config.Relocate(newHost);
            }
        }

        public event EventHandler PrepareForReading;

        public event EventHandler PrepareForWriting;

        public void ReadFromDevice(DeviceDataAccessor accessor, CancellationToken token)
        {
            if (PrepareForReading != null)
            {
                // The event is raised before any circuit switch or transfer, so handlers can
                // adjust the configs that are about to be read.
                PrepareForReading(this, EventArgs.Empty);
            }

            //如果设置了相关地址，发送信道切换指令
            if (!string.IsNullOrEmpty(this.MultiCircuitType))
            {
                var modbusAccessor = accessor as DeviceDataModbusAccessor;
                if (modbusAccessor != null)
                {
                    // The long address is cast to byte, so only its low 8 bits select the circuit;
                    // for example, 257 selects circuit 1.
                    modbusAccessor.ChangeToCircuitId((byte)MultiCircuitAddress);
                }
            }

            try
            {
                //读取
                accessor.ReadFromDevice(ParameterConfigData, token);
            }
            finally
            {
                //读取完后恢复信道
                if (!string.IsNullOrEmpty(this.MultiCircuitType))
                {
                    // The revert uses the same two checks as the switch, so a circuit is restored
                    // only when one was changed.
                    var modbusAccessor = accessor as DeviceDataModbusAccessor;
                    if (modbusAccessor != null)
                    {
                        modbusAccessor.RevertCircuitId();
                    }
                }
            }
        }

        public void WriteToDevice(DeviceDataAccessor accessor, CancellationToken token)
        {
            if (PrepareForWriting != null)
            {
                // Raised before the circuit switch, so handlers can prepare the values before they
                // are written.
                PrepareForWriting(this, EventArgs.Empty);
            }

            //如果设置了相关地址，发送信道切换指令
            if (!string.IsNullOrEmpty(this.MultiCircuitType))
            {
                var modbusAccessor = accessor as DeviceDataModbusAccessor;
                if (modbusAccessor != null)
                {
                    // The write path uses the same low-byte circuit selection as the read path.
                    modbusAccessor.ChangeToCircuitId((byte)MultiCircuitAddress);
                }
            }

            try
            {
                //写入
                accessor.WriteToDevice(ParameterConfigData, token);
            }
            finally
            {
                //写入后恢复信道
                if (!string.IsNullOrEmpty(this.MultiCircuitType))
                {
                    var modbusAccessor = accessor as DeviceDataModbusAccessor;
                    if (modbusAccessor != null)
                    {
                        modbusAccessor.RevertCircuitId();
                    }
                }
            }
        }
    }
}
