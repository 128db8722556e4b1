using System.Collections.Generic;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 表示待显示记录数据集的接口
    /// 此类实现了简单分页功能（主要用于避免在小内存设备中一次性显示大量数据，当需要一次显示大量数据时UI基本上已经卡死）
    /// </summary>
    public interface IRecordDataSet
    {
        /// <summary>
        /// 供界面绑定数据过滤的候选项
        /// Key是数据属性名
        /// Value是候选的数据属性值
        /// </summary>
        IDictionary<string, List<string>> FilterCandidates { get; }

        /// <summary>
        /// 数据集中的数据个数
        /// </summary>
        int Count { get; }

        /// <summary>
        /// 将作为过滤候选项的数据特性
        /// 此函数的执行将导致FilterCandidates属性的重置与更新
        /// 该方法只需要在切换了需要显示的列表类型(界面控件切换了数据源)时调用
        /// </summary>
        /// <param name="propertiesNeedFilter">可过滤的数据特性，如"类型"、"设备型号"和"设备选项"等</param>
        void InitFilterCandidates(IList<string> propertiesNeedFilter);


        /// <summary>
        /// 添加单条记录
        /// </summary>
        /// <param name="data"></param>
        void Add(RecordData data);

        /// <summary>
        /// 添加批量数据
        /// </summary>
        /// <param name="datas"></param>
        void AddRange(IList<RecordData> datas);

        /// <summary>
        /// 清空数据集
        /// </summary>
        void Clear();

        /// <summary>
        /// 在满足当前过滤和排序条件下分页获取要显示的数据
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <param name="totalCount">满足当前过滤和排序条件下的数据总个数</param>
        /// <returns></returns>
        List<RecordData> QueryDataUnderCondition(DataQueryCondition condition, out int totalCount);
    }
}
