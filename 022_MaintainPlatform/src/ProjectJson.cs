/*
 * Plain data holder for a project record: numbering, location, customer and debugger contacts,
 * label ids, remark and creator.
 */
namespace MaintainPlatform
{
    public class ProjectJson
    {
        public long id { get; set; }
        public long treeRootId { get;set; }
        public string projectName { get; set; }
        public string projectNumber { get; set; }
        public string contractNumber { get; set; }
        public string projectLocation { get; set; }
        public string customer { get; set; }
        public string customerContact { get; set; }
        public string debugger { get; set; }
        public string debuggerContact { get; set; }
        /// <summary>
        /// An array of long label ids that stays null until assigned.
        /// </summary>
        public long[] labelIds { get; set; }
        public string remark { get; set; }
        public string creator { get; set; }
        /// <summary>
        /// Unlike the long timestamps in other records, createTime and lastModifyTime here are
        /// unsigned longs.
        /// </summary>
        public ulong createTime { get; set; }
        public ulong lastModifyTime { get; set; } 
    }
}
