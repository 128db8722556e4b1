using System;
using System.Collections.Generic;

namespace MaintainPlatform
{
    /// <summary>
    /// Paged result that is itself a List of the page's items, so callers can enumerate it
    /// directly.
    /// </summary>
    public class PagingEntity<T> : List<T>
    {
        /// <summary>
        /// 实体数据总数
        /// </summary>
        public int TotalCount { get; set; }

        /// <summary>
        /// 获取数据集中的实际记录数量
        /// </summary>
        public int DataCount { get; set; }

        /// <summary>
        /// 获取数据集中的页码总数
        /// </summary>
        public int PageCount { get; set; }

        /// <summary>
        /// 获取数据集中的当前页码值
        /// </summary>
        public int PageNo { get; set; }

        /// <summary>
        /// 获取数据集中单是的页显示记录数量
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// 获取和设置查询的返回结果状态
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 获取分页数据结果集中的第一页页码
        /// </summary>
        public int FirstPageNo { get { return 1; } }

        /// <summary>
        /// 获取分页数据结果集中的最后一页页码
        /// </summary>
        public int LastPageNo { get { return PageCount; } }

        /// <summary>
        /// 获取分页数据结果集中的上一页页码
        /// </summary>
        public int PreviousPageNo { get { return PageNo <= 1 ? 1 : PageNo - 1; } }

        /// <summary>
        /// 获取分页数据结果集中的下一页页码
        /// </summary>
        public int NextPageNo { get { return PageNo >= PageCount ? PageCount : PageNo + 1; } }

        /// <summary>
        /// 获取一个值，该值指示是否存在上一步页
        /// </summary>
        public bool HasPreviousPage { get { return PageNo > 1; } }

        /// <summary>
        /// 获取一个值，该值指示是否存在下一页
        /// </summary>
        public bool HasNextPage { get { return PageNo < PageCount; } }

        /// <summary>
        /// Leaves PageCount and PageNo at 0 and Message null, so IsPagingDataOk is false until they
        /// are set.
        /// </summary>
        public PagingEntity() { }

        /// <summary>
        /// 是否分页数据据为正确状态
        /// </summary>
        /// <returns></returns>
        public bool IsPagingDataOk()
        {
            // Exact, case-sensitive match; only the filling constructor sets "OK".
            return Message == "OK";
        }

        /// <summary>
        /// 构造一个分页数据
        /// </summary>
        /// <param name="dataList">实际数据</param>
        /// <param name="pageSize">分页显示记录数量</param>
        /// <param name="pageNo">第几页</param>
        /// <param name="totalCount">总记录</param>
        public PagingEntity(List<T> dataList, int pageSize, int pageNo, int totalCount)
        {
            PageSize = pageSize;
            PageNo = pageNo;
            TotalCount = totalCount;
            // Rounds up so a partial last page counts, e.g. 45 records at 20 per page gives 3
            // pages. Zero records still gives 1 page; a pageSize of 0 with records throws
            // DivideByZeroException.
            PageCount = totalCount == 0 ? 1 : (int)Math.Ceiling((decimal)totalCount / (decimal)pageSize);
            // Taken before AddRange, so DataCount is the supplied page size; TotalCount is the
            // overall record count.
            DataCount = dataList.Count;
            // Throws if dataList is null.
            AddRange(dataList);

            Message = "OK";
        }
    }
}
