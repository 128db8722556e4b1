using System.Collections.Generic;
using GARDERA.DRALAVIA.SupportPackage.Interface;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 表示一个可以访问的数据集合的接口
    /// </summary>
    public interface IDataItemCollection
    {
        /// <summary>
        /// 系统中的数据集合
        /// </summary>
        List<ParameterConfig> DataItemCollection { get; }
    }
}
