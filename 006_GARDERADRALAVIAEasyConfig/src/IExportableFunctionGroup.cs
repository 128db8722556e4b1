using System;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 表示一个可导出到导出文件中的功能组的接口
    /// </summary>
    public interface IExportableFunctionGroup
    {
        /// <summary>
        /// 功能组在选择检验树中的URI
        /// </summary>
        Uri Uri { get; }

        /// <summary>
        /// 功能组名称
        /// 与检验树节点中的名称相（现阶段和选择树节点的名称相同）同，但存在可重写的可能
        /// </summary>
        string GroupName { get; }

        /// <summary>
        /// 功能组描述信息
        /// 可能为空字符串，但一定不能为null
        /// </summary>
        string Description { get; }

        /// <summary>
        /// 需要导出的功能组数据内容
        /// </summary>
        List<ParameterConfig> GroupData { get; }
    }
}
