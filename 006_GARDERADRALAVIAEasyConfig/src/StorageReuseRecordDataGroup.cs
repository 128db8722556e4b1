/*
 * A record data group that keeps its own list of ParameterConfig items and carries that list
 * through cloning and relocation. Clone copies each item, Relocate moves each item together with
 * the group, and InitPropertyNames rebuilds DataPropertyName from the item names.
 */
using System;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class StorageReuseRecordDataGroup : RecordDataGroup, IDataItemCollection
    {
        public List<ParameterConfig> DataItemCollection { get; private set; }

        public StorageReuseRecordDataGroup(Uri uri, string groupName)
            : base(uri, groupName)
        {
            DataItemCollection = new List<ParameterConfig>();
        }

        /// <summary>
        /// The clone gets new lists and a Clone of every item, so adding to or changing either
        /// group's lists or items does not affect the other.
        /// </summary>
        public override IDeviceFunctionGroup Clone()
        {
            StorageReuseRecordDataGroup clone = new StorageReuseRecordDataGroup(this.Uri, this.GroupName);
            clone.FunctionType = this.FunctionType;
            clone.Description = this.Description;
            clone.Tag = this.Tag;
            clone.DataPropertyName = new List<string>(this.DataPropertyName);
            clone.PropertiesCanSort = new List<string>(this.PropertiesCanSort);
            clone.PropertiesCanFilter = new List<string>(this.PropertiesCanFilter);
            clone.NeedSortByDefault = this.NeedSortByDefault;
            clone.DefaultSortDirection = this.DefaultSortDirection;
            for (int i = 0; i < DataItemCollection.Count; i++)
            {
                ParameterConfig paramConfig = ((ParameterConfig)DataItemCollection[i]).Clone();
                clone.DataItemCollection.Add(paramConfig);
            }
            return clone;
        }

        /// <summary>
        /// The group is relocated first, then every item is moved to the same host.
        /// </summary>
        public override void Relocate(UriHost newHost)
        {
            base.Relocate(newHost);
            foreach (var paramConfig in DataItemCollection)
            {
                paramConfig.Relocate(newHost);
            }
        }

        /// <summary>
        /// Replaces the names in item order and keeps duplicates; for example, items named A and B
        /// give ["A","B"].
        /// </summary>
        public void InitPropertyNames()
        {
            DataPropertyName.Clear();
            for (int i = 0; i < DataItemCollection.Count; i++)
                DataPropertyName.Add(DataItemCollection[i].Name);
        }
    }
}
