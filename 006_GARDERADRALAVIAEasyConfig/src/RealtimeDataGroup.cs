/*
 * Holds a group of ParameterConfig items that are read from a device as one block. Clone makes a
 * copy whose items are cloned one by one, and Relocate moves the group URI and every item to a new
 * host. ReadFromDevice raises PrepareForReading first. When MultiCircuitType is set and the
 * accessor is a Modbus accessor, it switches the circuit id to MultiCircuitAddress for the read
 * and reverts it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig.Properties;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 实时数据列表功能组
    /// </summary>
    public class RealtimeDataGroup : IDeviceFunctionGroup, IDeviceResource, IDataItemCollection, IReadableFunctionGroup, IExportableFunctionGroup
    {
        /// <summary>
        /// 功能组URI
        /// 组合生成顺序： 
        /// 1. 设备型号uri
        /// 2. 功能组缩写
        /// </summary>
        public Uri Uri { get; private set; }

        /// <summary> 功能组名称 </summary>
        public string GroupName { get; private set; }

        /// <summary> 功能组类型 </summary>
        public string FunctionType { get; set; }

        /// <summary> 功能组描述 </summary>
        public string Description { get; set; }

        /// <summary>分类备注</summary>
        public string Tag { get; set; }

        /// <summary> 导出模式下默认显示的字段名称 </summary>
        public List<String> DataPropertyName { get; set; }

        /// <summary>
        /// 数组数据集合：整个文件数据，一一对应实时数据列表的索引。
        /// </summary>
        public List<ParameterConfig> DataItemCollection { get; private set; }

        /// <summary>
        /// Any non-empty value turns on circuit switching in ReadFromDevice; its contents are not
        /// looked at.
        /// </summary>
        public string MultiCircuitType { get; set; }

        /// <summary>
        /// Cast to byte before use, so in the default unchecked context only the low 8 bits count;
        /// for example, 258 selects circuit 2.
        /// </summary>
        public long MultiCircuitAddress { get; set; }

        /// <summary>
        /// Returns the same list instance as DataItemCollection, not a copy, so changes made
        /// through it change the group.
        /// </summary>
        public List<ParameterConfig> GroupData { get { return DataItemCollection; } }

        public RealtimeDataGroup(Uri uri, string groupName)
        {
            Uri = uri;
            GroupName = groupName;
            // Default export columns, taken from localized resources.
            DataPropertyName = new List<String>(){Resources.Generate_Content_DataItem,Resources.Generate_Content_DataValue};
            DataItemCollection = new List<ParameterConfig>();
        }

        public IDeviceFunctionGroup Clone()
        {
            // The clone shares the Uri object, but gets its own DataPropertyName list and its own
            // cloned items, so editing either group's items leaves the other alone.
            var clone = new RealtimeDataGroup(Uri, GroupName);
            clone.FunctionType = FunctionType;
            clone.Description = Description;
            clone.Tag = Tag;
            clone.DataPropertyName = new List<string>(DataPropertyName);

            for (int i = 0; i < DataItemCollection.Count; i++)
            {
                ParameterConfig param = DataItemCollection[i].Clone();
                clone.DataItemCollection.Add(param);
            }

            clone.MultiCircuitType = this.MultiCircuitType;
            clone.MultiCircuitAddress = this.MultiCircuitAddress;

            return clone;
        }

        public void Relocate(UriHost newHost)
        {
            // The group URI and each item URI are moved, so lookups by URI keep matching after
            // relocation.
            Uri = Uri.ReplaceHost(newHost);
            foreach (ParameterConfig param in DataItemCollection)
            {
                param.Relocate(newHost);
            }
        }

        /// <summary>
        /// may be other functions need read file, so open this API to other modules
        /// </summary>
        public event EventHandler PrepareForReading;

        public void ReadFromDevice(DeviceDataAccessor accessor, CancellationToken token)
        {
            // Handlers run on the caller's thread and finish before any circuit switch or read.
            if(PrepareForReading != null)
                PrepareForReading(this,EventArgs.Empty);

            if (!string.IsNullOrEmpty(MultiCircuitType))
            {
                // Accessors that are not Modbus accessors read without switching the circuit; the
                // finally block makes the same check, so a revert happens only when a switch did.
                DeviceDataModbusAccessor modbusAccessor = accessor as DeviceDataModbusAccessor;
                if (modbusAccessor != null)
                {
                    modbusAccessor.ChangeToCircuitId((byte) MultiCircuitAddress);
                }
            }

            try
            {
                accessor.ReadFromDevice(DataItemCollection, token);
            }
            finally
            {
                // The circuit id is reverted even if the read throws.
                if (!string.IsNullOrEmpty(MultiCircuitType))
                {
                    DeviceDataModbusAccessor modbusAccessor = accessor as DeviceDataModbusAccessor;
                    if (modbusAccessor != null)
                    {
                        modbusAccessor.RevertCircuitId();
                    }
                }
            }
        }
    }
}
