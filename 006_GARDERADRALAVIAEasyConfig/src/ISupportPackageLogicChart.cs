using GARDERA.DRALAVIA.SupportPackage.Interface;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 支持包逻辑图信息接口
    /// </summary>
    public interface ISupportPackageLogicChart
    {
        /// <summary>
        /// 逻辑图接口
        /// </summary>
        /// <param name="supportPackageId">支持包标识</param>
        /// <param name="dataType">指定的数据类型</param>
        /// <returns></returns>
        int QueryLogicChartsCount(string supportPackageId, string dataType);

        /// <summary>
        /// 查询指定逻辑图信息
        /// </summary>
        /// <param name="supportPackageId">支持包标识</param>
        /// <param name="dataType">指定的数据类型</param>
        /// <returns></returns>
        LogicChartInfo QueryLogicChartInfo(string supportPackageId, string dataType);

        /// <summary>
        /// 查询指定逻辑图下的数据对象配置
        /// </summary>
        /// <param name="supportPackageId">支持包标识</param>
        /// <param name="dataType">指定的数据类型</param>
        /// <param name="chartIndex">逻辑图序号</param>
        /// <returns></returns>
        ModbusReg QueryModbusRegOfLogicChartData(string supportPackageId, string dataType, int chartIndex);

        /// <summary>
        /// 寄存器操作接口
        /// </summary>
        /// <param name="supportPackageId">支持包标识</param>
        /// <param name="dataType">指定的数据类型</param>
        /// <param name="chartIndex">逻辑图序号</param>
        /// <returns></returns>
        ModbusReg QueryModbusRegOfClearingLogicChart(string supportPackageId, string dataType, int chartIndex = -1);
    }
}
