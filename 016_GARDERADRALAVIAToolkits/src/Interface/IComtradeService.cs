using GARDERA.DRALAVIA.Toolkits.Src.Entity;

namespace GARDERA.DRALAVIA.Toolkits.Interface
{
    /// <summary>
    /// 通过报文录波反演文件服务
    /// </summary>
    public interface IComtradeService
    {
        /// <summary>
        /// 生成报文录波配置文件
        /// </summary>
        bool MakeComtradeCfgFile(string cfgPath, CfgFileInfo cfgInfo);

        /// <summary>
        /// 初始化录波数据文件流
        /// </summary>
        bool InitComtradeDataFile(string datPath, DatFormat format);

        /// <summary>
        /// 生成报文录波数据文件
        /// </summary>
        bool WriteComtradeDatFile(DatFileInfo datInfo, bool isEnd);
    }
}
