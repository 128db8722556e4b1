/*
 * A historic data group that also carries a list of parameter configs, so cloning and relocating
 * the group reach those parameters as well.
 */
using System;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 表示统计数据组。
    /// </summary>
    public class StatisticalDataGroup : HistoricDataGroup, IDataItemCollection
    {
        /// <summary>
        /// 指定组的地址、组名创建一个StatisticalDataGroup实例。
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="groupName"></param>
        public StatisticalDataGroup(Uri uri, string groupName)
            : base(uri, groupName)
        {
            // The list starts empty and, with a private setter, is never replaced from outside,
            // only filled.
            DataItemCollection = new List<ParameterConfig>();
        }

        #region IDataItemCollection实现

        /// <summary>
        /// 获取设备参数寄存器列表。
        /// </summary>
        public List<ParameterConfig> DataItemCollection { get; private set; }

        #endregion

        #region Override

        public override IDeviceFunctionGroup Clone()
        {
            // The clone gets new lists: DataPropertyName is copied and each parameter is replaced
            // by its own Clone(), so adding to or removing from the clone's lists leaves this
            // group unchanged.
            var groupClone = new StatisticalDataGroup(Uri, GroupName);
            groupClone.FunctionType = FunctionType;
            groupClone.Description = Description;
            groupClone.Tag = Tag;
            groupClone.DataPropertyName = new List<string>(DataPropertyName);
            // 克隆寄存器列表
            for (int i = 0; i < DataItemCollection.Count; ++i)
            {
                var paramClone = DataItemCollection[i].Clone();
                groupClone.DataItemCollection.Add(paramClone);
            }

            return groupClone;
        }

        public override void Relocate(UriHost newHost)
        {
            // The base group is relocated first, then each parameter; every parameter must be a
            // DeviceFunction, or the cast throws InvalidCastException.
            base.Relocate(newHost);

            foreach (var param in DataItemCollection)
            {
                ((DeviceFunction)param).Relocate(newHost);
            }
        }
        #endregion
    }
}
