/*
 * Shapes for paged results: a generic class with a nested page info object and a data list, and
 * structs whose DevDataResp fixes the items to DeviceJson. PageInfo and PageInfoResp carry the
 * same three ints.
 */
using System.Collections.Generic;

namespace MaintainPlatform
{
    public sealed class PagingEntityJson<T>
    {
        public PageInfo pageInfo { get; set; }
        public List<T> data { get; set; }
        public class PageInfo
        {
            public int pageNo { get; set; }
            public int pageSize { get; set; }
            public int totalCount { get; set; }
        };
    }


    /// <summary>
    /// As a struct, PageInfoResp is copied on assignment, so changing a copy leaves the original
    /// unchanged.
    /// </summary>
    public struct PageInfoResp
    {
        public int pageNo { get; set; }
        public int pageSize { get; set; }
        public int totalCount { get; set; }
    }

    /// <summary>
    /// Keeps four of DeviceJson's string fields.
    /// </summary>
    public struct DevInfoResp
    {
        public string devName { get; set; }
        public string serialNumber { get; set; }
        public string landmark { get; set; }
        public string projectName { get; set; }
    }

    public struct DevDataResp
    {
        public PageInfoResp pageInfo { get; set; }
        public List<DeviceJson> data { get; set; }
    }
}
