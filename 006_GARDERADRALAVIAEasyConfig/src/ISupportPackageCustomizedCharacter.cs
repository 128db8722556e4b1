using GARDERA.DRALAVIA.SupportPackage.Interface;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 支持包自定义特征曲线接口
    /// </summary>
    public interface ISupportPackageCustomizedCharacter
    {
        /// <summary>
        /// 查询指定类型下特征曲线的最大数量
        /// </summary>
        /// <param name="supportPackageId">支持包标识</param>
        /// <param name="dataType">指定的数据类型id</param>
        /// <returns></returns>
        int QueryCustomizedCharactersCount(string supportPackageId, string dataType);

        /// <summary>
        /// 查询指定类型和序号下特征曲线的属性
        /// </summary>
        /// <param name="supportPackageId">支持包标识</param>
        /// <param name="dataType">指定的数据类型id</param>
        /// <param name="characterIndex">指定的曲线序号</param>
        /// <returns></returns>
        CustomizedCharacterInfo QueryCustomizedCharacterInfo(string supportPackageId, string dataType, int characterIndex);

        /// <summary>
        /// 查询指定类型和序号下特征曲线的修改区寄存器信息
        /// </summary>
        /// <param name="supportPackageId">支持包标识</param>
        /// <param name="dataType">指定的数据类型id</param>
        /// <param name="characterIndex">指定的曲线序号</param>
        /// <returns></returns>
        ModbusReg QueryModbusRegOfCustomizedCharacterConfig(string supportPackageId, string dataType, int characterIndex);
    }
}
