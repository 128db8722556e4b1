using System;
using System.Collections.Generic;
using System.Linq;
using GARDERA.DRALAVIA.EasyConfig;
using System.Text.RegularExpressions;

namespace GARDERA.DRALAVIA.SupportPackage.Interface
{
    /// <summary>
    /// 配置视图某元素公共属性类型（适应的特性是：属性的数值可读）
    /// </summary>
    public enum DataValType
    {
        //共公属性
        Val,
        Max,
        Min,
        Default,
        Mag,
        Step,
        Unit,
        Format,
        Valid,
        Hide,

        //命令或者开关
        ValidEnum,
        InvalidEnum,
        ValidBit,
        InvalidBit,

        //归约属性
        RegDataType,

        Name,
    }

    public enum OrderType
    {
        /// <summary>
        /// These values are set explicitly; any stored or transmitted order code depends on 0, 1
        /// and 2 keeping their meaning.
        /// </summary>
        Descend = 0,		//降序排列
        Ascend = 1,		    //升序排列
        NoSort = 2		    //不排序
    }

    /// <summary>
    /// 协议类型
    /// </summary>
    public enum ProtocolType
    {
        /// <summary>
        /// Zero means no protocol; the remaining members are numbered by position, so new types
        /// should be appended at the end.
        /// </summary>
        NoProtocol = 0,
        Modbus,
        Profibus,
        Ftp,
        FixedHeaderModbus,
        QualatiaModbusRtu,
        DLT645,
    }

    /// <summary>
    /// 读写类型
    /// </summary>
    public enum RWType
    {
        /// <summary>
        /// Zero is the unset state, so a default-initialized field reads as NoType rather than
        /// read-only.
        /// </summary>
        NoType = 0,
        RO,
        WO,
        RW,
    }

    /// <summary>
    /// 配置内容类型
    /// </summary>
    public enum ConfigContentType
    {
        /// <summary>
        /// The members carry implicit sequential values, so reordering them changes any numeric
        /// value that has been persisted.
        /// </summary>
        Numerical,//数值(以及编辑添加类控件)
        NumericalWithTime,//带时间数值
        Datagrid,//通用数据列表
        Enumerable,//枚举常规控件

        SplitByte,//分字节
        SplitByteEnum,//分字节枚举

        Command,//命令
        CommandBit,//位命令

        State, //遥信量

        SplitBit, //分位
        SplitBitEnum,//分位枚举

        Group,
        Vector,
        String,
    }

    public interface IDateTimeConfig
    {
        /// <summary>
        /// 时标
        /// </summary>
        DateTime_T Time { get; set; }

        /// <summary>
        /// 获取时间格式
        /// </summary>
        /// <returns></returns>
        string GetTimeFormat();
    }

    public interface OperationUnit
    {
        OperationUnitType unitType { get; }
        string CmdName { get; }
    }

    public enum OperationUnitType
    {
        /// <summary>
        /// This is the only unit type so far, so OperationUnit currently always describes a
        /// set-parameter command.
        /// </summary>
        Command_SetParam,
    }

    public interface IDevSupportService
    {
        /// <summary>
        /// This must run before the other members; msg carries the reason when it returns false.
        /// </summary>
        bool Initialization(String packageRootPath, ref string msg);

        /// <summary>
        /// 根据协议文件包路径构建协议插件实体
        /// </summary>
        /// <param name="packagePath"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        String BuildDevSupportEntity(String devType, ProtocolType protocolType, String version, ref TNode rootNode, ref String msg);

        /// <summary>
        /// 载入插件完成处理
        /// </summary>
        void BuildDevSupportCompleteHandle( String supportId );

        /// <summary>
        /// 清除协议文件包实体
        /// </summary>
        /// <param name="packagePath"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        bool ClearDevSupportPackageEntity(String supportId, ref string msg);

        DeviceSupportList GetDevSupportLst();

        /// <summary>
        /// 获取协议模型树形结构根节点
        /// </summary>
        /// <param name="packagePath"></param>
        /// <returns></returns>
        TNode GetModelRootNode( String supportId );

        /// <summary>
        /// 获取记录节点的基础信息
        /// </summary>
        /// <param name="supportId"></param>
        /// <param name="recordName"></param>
        /// <returns></returns>
        RecordBasicInfo GetRecordBasicInfo( String supportId, string recordName );

        /// <summary>
        /// 获取指定指定类型下对象名称
        /// </summary>
        /// <param name="supportId"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        List<string> GetFiledNames( String supportId, string field );

        /// <summary>
        /// 模型树插件类型
        /// </summary>
        /// <param name="supportId"></param>
        List<string> GetPluginTypesOfTreeNode( String supportId );
        /// <summary>
        /// 菜单栏插件类型
        /// </summary>
        /// <param name="supportId"></param>
        /// <returns></returns>
        Dictionary<string, string> GetPluginTypesOfMenuBar( String supportId);


        /// <summary>
        /// 获取当前需要主动上送的Modbus寄存器集合
        /// </summary>
        /// <param name="supportId"></param>
        /// <returns></returns>
        List<String> GetTriggeredRegLst( String supportId );

        /// <summary>
        /// 根据寄存器Tag查询寄存器信息
        /// </summary>
        /// <param name="supportId"></param>
        /// <param name="regName"></param>
        /// <returns></returns>
        RegisterBase QueryRegEntity( String supportId, String regName );

        /// <summary>
        /// 查询录波文件变量配置信息
        /// </summary>
        /// <returns></returns>
        DataRecorderVar QueryRecorderVarConfig( String supportId, String recordName, Int32 varId );


        /// <summary>
        /// 根据备句ID查询协议路径
        /// </summary>
        /// <param name="packageId"></param>
        /// <returns></returns>
        string QueryDevSupportPackagePathByPackageId( String supportId );

        /// <summary>
        /// 根据协议包物理路径查询协议ID
        /// </summary>
        /// <param name="packagePath"></param>
        /// <returns></returns>
        string QueryDevSupportPackageIDByPackagePath( String packagePath );

        /// <summary>
        /// 根据协议包物理路径查询默认选项
        /// </summary>
        /// <param name="packagePath"></param>
        /// <returns></returns>
        String QueryDevSupportPackageDefaultOption( String supportId );

        /// <summary>
        /// 导入数据包
        /// </summary>
        /// <param name="packagePath"></param>
        /// <returns></returns>
        bool ImportDevSupportPackage( String packagePath, ref String supportId, ref string msg );

        /// <summary>
        /// 卸载协议数据包
        /// </summary>
        /// <param name="packagePath"></param>
        /// <returns></returns>
        bool UnloadDevSupportPackage( String packagePath, ref string msg );

        /// <summary>
        /// 解析记录数据
        /// </summary>
        /// <param name="supportId"></param>
        /// <param name="recordName"></param>
        /// <param name="startAddr"></param>
        /// <param name="inData"></param>
        /// <param name="outResult"></param>
        /// <returns></returns>
        bool ParseRecordData(String supportId, String recordName, UInt16 startAddr, Byte[] inData,
                              out List<IParsedRawData> outResult);
        /// <summary>
        /// 解析记录数据
        /// </summary>
        /// <param name="supportId"></param>
        /// <param name="recordName"></param>
        /// <param name="startAddr"></param>
        /// <param name="inData"></param>
        /// <param name="outResult"></param>
        /// <returns></returns>
        bool ParseRecordData(String supportId, String recordName, UInt16 startAddr, Byte[] inData, Int32 validLength,
                              out List<IParsedRawData> outResult);

        /// <summary>
        /// 读取记录
        /// </summary>
        /// <param name="supportId"></param>
        /// <param name="recordName"></param>
        /// <param name="regAccess"></param>
        /// <param name="recordDataNumber"></param>
        /// <returns></returns>
        bool ReadRecordData( String supportId, String recordName, IRegisterAccessor regAccess, Int32 recordDataNumber = -1 );

        /// <summary>
        /// 执行某个寄存器相应的触发器
        /// </summary>
        /// <param name="supportId"></param>
        /// <param name="srcRegId"></param>
        /// <param name="regAccess"></param>
        /// <returns></returns>
        bool ExecuteTrigger( String supportId, String srcRegId, IRegisterAccessor regAccess );

        /// <summary>
        /// 执行某个指定名称的命令
        /// </summary>
        /// <param name="supportId"></param>
        /// <param name="cmdName"></param>
        /// <param name="regAccess"></param>
        /// <returns></returns>
        bool ExecuteCommand( String supportId, String cmdName, IRegisterAccessor regAccess );

        /// <summary>
        /// 执行某个指定名称的命令
        /// </summary>
        /// <param name="supportId"></param>
        /// <param name="cmdName"></param>
        /// <param name="regAccess"></param>
        /// <returns></returns>
        bool ExecuteCommand( String supportId, String cmdName, IRegisterAccessor regAccess, ref IDictionary<string, string> optionDictionary );

        /// <summary>
        /// 计算表达式返回结果
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        bool CalcExpressionValue(String expression, IRegisterAccessor regAccess, ref double result,Boolean isReadFromDev = false);

        /// <summary>
        /// 执行脚本
        /// </summary>
        /// <param name="scriptName"></param>
        /// <param name="parameters"></param>
        /// <param name="results"></param>
        /// <returns></returns>
        bool ExecScript( String supportId, String scriptName, String[] parameters, ref String result );

        /// <summary>
        /// 获取字模配置信息
        /// </summary>
        /// <param name="supportId"></param>
        /// <returns></returns>
        FontBasicInfo GetFontConfigInfo(String supportId);

        /// <summary>
        /// 获取模型逻辑配置信息
        /// </summary>
        /// <param name="supportId"></param>
        /// <returns></returns>
        LogicConfigInfo GetLogicConfigInfo(String supportId);


        /// <summary>
        /// 获取权限配置信息
        /// </summary>
        /// <param name="supportId"></param>
        /// <returns></returns>
        RoleStruct GetRoleInfoData(String supportId);
    }

    #region 协议插件配置类型定义

    /// <summary>
    /// 逻辑读取规则
    /// </summary>
    public enum ReadRuleProperty
    {
        /// <summary>
        /// Zero means no rule, so an unset field applies no read ordering.
        /// </summary>
        kNoRule = 0, //无规则
        kIndex, //索引
        kYear,  //年
        kMonth, //月
        kYearMonth,   //年月
        kDay, //日
        kHour, //时
        kDayHour, //日时
        kMin, //分
        kSec,// 秒
        kMinSec,  //分秒
        kMsec,  //毫秒
        kVar,   //变量
    }

    /// <summary>
    /// 记录数据类型
    /// </summary>
    public enum RecordDataType
    {
        /// <summary>
        /// GeneralRecord is zero, so an unset record type defaults to a general record.
        /// </summary>
        kGeneralRecord = 0,
        kSOE,
        kMonthlyFrozenData,
        kSimpleRecord,
        kFaultRecord,
        kAuditRecord,
    }

    /// <summary>
    /// 寄存器类型
    /// </summary>
    public enum RegisterType
    {
        NoType = 0,
        Entity,  //实体变量
        Virtual,  //虚拟变量
    }

    /// <summary>
    /// 寄存器成员变量类型
    /// </summary>
    public enum VarType
    {
        /// <summary>
        /// These numbers are given explicitly because they are matched against stored register
        /// definitions; existing values must not be renumbered.
        /// </summary>
        NoType = 0,
        /// <summary>
        /// Same value as NoType: an unknown or blank type name is what the function parsers reject.
        /// </summary>
        INVALID = NoType,
        BOOL = 1,
        UINT8 = 2,
        INT8 = 3,
        UINT16 = 4,
        INT16 = 5,
        UINT32 = 6,
        INT32 = 7,
        FP32 = 8,
        FP64 = 9,
        INT64 = 10,
        UINT64 = 11,
        STRING = 12,
        DATETIME = 13,
        DATETIMENOMS = 14,
        DATETIMENOMIN = 15,
        DAILYPROFILEPARAM = 16,
        SPECIALDAYPARAM = 17,
        SPECIALDAYPARAM_HIGHESTBYTEFIXED_0 = 18,
        HARMONICDATA_3I_31 = 19,
        HARMONICDATA_3U_31 = 20,
        HARMONICDATA_63 = 21,
        HARMONICDATA_4U_4I_63 = 22,
        HARMONICDATA_3U_4I_63_UINT16 = 23,
        HARMONICDATA_4I_4U_63 = 24,
        HARMONICDATA_4I_4U_63_UINT16 = 25,
        HARMONICDATA_COMMON = 26,
        DYNAMIC = 27,
    }

    /// <summary>
    /// 寄存器信息
    /// </summary>
    public enum RegCommFeature
    {
        /// <summary>
        /// NoFeature is zero, so an unset register has no special communication handling.
        /// </summary>
        NoFeature = 0, //无
        NORMAL = 1,
        SECRET = 2,
        COMMAND = 3, //命令
    }

    /// <summary>
    /// 数据记录解析后的原始数据接口
    /// </summary>
    public interface IParsedRawData
    {
        DateTime StampTime {get;set;}

        RecordDataType DataType { get; set; }
    }

    /// <summary>
    /// 模型树节点合并控制类型
    /// </summary>
    public enum MergeType
    {
        /// <summary>
        /// Allowed is zero, so a node is mergeable unless it says otherwise.
        /// </summary>
        Allowed = 0, //允许合并
        ForcedStart, //启用强制开始
        ProhibitEnd, //禁止结束
        KEbonRegNoAllow_DAYUSINGLEPHASE, //Modbus寄存器默认
        ProfibusRegNoAllow, //Profibus寄存器默认
    }
    #endregion

    public enum StateDispMode
    {
        Character,
        CircleGraph,
    }

    public enum CommCode
    {
        /// <summary>
        /// This member uses the letter O where the others use a zero; keep the name as it is, since
        /// code refers to it by that spelling.
        /// </summary>
        kO3H,
        k10H,
        k05H,
        k14H,
        k46H,
        k47H,
        k15H,
    }
}
namespace GARDERA.DRALAVIA.SupportPackage.Src.XmlParser
{
    /// <summary>
    /// XML控制字段对函数的映射
    /// </summary>
    public enum XMLFunctionMapType
    {
        GeneralCommand, //通用命令
        ReadRecordCommand, //读取记录
        ParseRecordCommand, //解析记录数据
    }


    /// <summary>
    /// xml控制函数类型
    /// </summary>
    public enum XMLFunctionType
    {
        /// <summary>
        /// Members are numbered from zero by position, so new function types should be appended to
        /// keep existing codes stable.
        /// </summary>
        SetVarInt = 0,
        SetVarUint,
        SetVarFP,
        SetVarMax,
        SetVarMin,
        SetVarDefault,
        SetVarMag,
        SetVarStep,
        SetVarUnit,
        SetVarFormat,
        SetVarName,
        SetRegDataType,
        SetVarValidEnum,
        SetVarInvalidEnum,
        SetVarValidBit,
        SetVarInvalidBit,
        SetVarValid,
        SetVarHide,
        WriteRegSet,
        ReadRegSet,
        ReadRegAddr,
        WriteRegAddr,
        SetOptionVal,
    }

    public enum PlatFormDataType
    {
        REG_DATA,
        INTERNAL_VAR_DATA,
        OPTION_DATA
    }
}
