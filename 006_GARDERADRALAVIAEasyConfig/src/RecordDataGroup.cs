/*
 * Historic data group for event records that adds the field lists and default sort settings a
 * record view uses for sorting and filtering. The constructor starts with empty lists and
 * ascending order. Clone builds a new group with the same Uri and name, then CopyTo copies the
 * base settings and these record settings onto it.
 */
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 事件记录类历史数据功能组（SOE、审计记录等），带排序和筛选设置
    /// </summary>
    public class RecordDataGroup : HistoricDataGroup
    {
        public RecordDataGroup(Uri uri, string groupName)
            : base(uri, groupName)
        {
            PropertiesCanSort = new List<string>();
            PropertiesCanFilter = new List<string>();
            DefaultSortDirection = SortDirection.Ascending;
        }

        /// <summary>可排序的字段名称</summary>
        public List<string> PropertiesCanSort { get; set; }

        /// <summary>可筛选的字段名称</summary>
        public List<string> PropertiesCanFilter { get; set; }

        /// <summary>是否默认排序</summary>
        public bool NeedSortByDefault { get; set; }

        /// <summary>默认排序方向</summary>
        public SortDirection DefaultSortDirection { get; set; }

        public override IDeviceFunctionGroup Clone()
        {
            var clone = new RecordDataGroup(Uri, GroupName);
            CopyTo(clone);
            return clone;
        }

        protected void CopyTo(RecordDataGroup clone)
        {
            // Base fields are copied first, then the record-specific ones.
            base.CopyTo(clone);
            // New lists are built so adding or removing fields on the clone leaves this group's
            // lists untouched, while the strings themselves are shared.
            clone.PropertiesCanSort = new List<string>(PropertiesCanSort);
            clone.PropertiesCanFilter = new List<string>(PropertiesCanFilter);
            clone.NeedSortByDefault = NeedSortByDefault;
            clone.DefaultSortDirection = DefaultSortDirection;
        }
    }
}
