/*
 * Describes a historic data group of a device: its Uri, name, function type and the record fields
 * to show. A read from the device only checks cancellation and raises PrepareForReading; the
 * records are not read here. Clone and CopyTo let a subclass copy the shared fields into an
 * instance of its own type, and Relocate moves the group's Uri to another host.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 历史数据功能组：记录本身由DeviceDataAccessor按组读取，组只描述记录的类型和显示字段
    /// </summary>
    public class HistoricDataGroup : IDeviceFunctionGroup, IDeviceResource, IReadableFunctionGroup
    {
        public HistoricDataGroup(Uri uri, string groupName)
        {
            Uri = uri;
            GroupName = groupName;
            DataPropertyName = new List<string>();
        }

        /// <summary>功能组URI</summary>
        public Uri Uri { get; private set; }

        /// <summary>功能组名称</summary>
        public string GroupName { get; private set; }

        /// <summary>功能组类型，形如"HistoricData.SOE"</summary>
        public string FunctionType { get; set; }

        /// <summary>功能组描述</summary>
        public string Description { get; set; }

        /// <summary>分类备注</summary>
        public string Tag { get; set; }

        /// <summary>记录中显示的字段名称</summary>
        public List<string> DataPropertyName { get; set; }

        /// <summary>读取记录之前触发，在线设备借此执行读取前的命令</summary>
        public event EventHandler PrepareForReading;

        /// <summary>
        /// 准备读取本组的记录：通知PrepareForReading的订阅者；记录由调用者随后通过accessor读取
        /// </summary>
        public virtual void ReadFromDevice(DeviceDataAccessor accessor, CancellationToken token)
        {
            // Cancellation is checked before subscribers are told, so a read that is already
            // cancelled raises no event.
            token.ThrowIfCancellationRequested();
            if (PrepareForReading != null)
            {
                PrepareForReading(this, EventArgs.Empty);
            }
        }

        public virtual IDeviceFunctionGroup Clone()
        {
            var clone = new HistoricDataGroup(Uri, GroupName);
            CopyTo(clone);
            return clone;
        }

        public virtual void Relocate(UriHost newHost)
        {
            Uri = Uri.ReplaceHost(newHost);
        }

        protected void CopyTo(HistoricDataGroup clone)
        {
            clone.FunctionType = FunctionType;
            clone.Description = Description;
            clone.Tag = Tag;
            // The field list is copied, so editing the clone's list leaves this group's list
            // unchanged.
            clone.DataPropertyName = new List<string>(DataPropertyName);
        }
    }
}
