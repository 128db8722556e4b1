using System.Collections.Generic;
using GARDERA.DRALAVIA.SupportPackage.Src.Util;

namespace GARDERA.DRALAVIA.SupportPackage.Interface
{
    /// <summary>
    /// SOE记录的描述表
    /// </summary>
    public class SOEParseTable : IRecordVar
    {
        /// <summary>
        /// SOE的大类
        /// </summary>
        public int SOEClass { get; set; }

        /// <summary>
        /// SOE的子类
        /// </summary>
        public int SOESubclass { get; set; }

        /// <summary>
        /// 解析规则
        /// </summary>
        public string SOEType { get; set; }

        /// <summary>
        /// SOE记录所包含的数值信息
        /// </summary>
        public List<RecordValueRawConfig> RecordValLst{ get; set; }

        /// <summary>
        /// DPI值所表达的描述信息
        /// </summary>
        public List<string> DPILst { get; set; }

        /// <summary>
        /// SOE分类
        /// </summary>
        public List<string> DescLst { get; set; }

		/// <summary>
        /// 构造函数
        /// </summary>
        public SOEParseTable()
        {
            // All lists start empty so parsing code can append to them without null checks. The
            // filling constructor below stores the caller's lists by reference instead.
            DPILst = new List<string>();
            DescLst = new List<string>();
            RecordValLst = new List<RecordValueRawConfig>();
        }

        /// <summary>
        /// 填充构造函数
        /// </summary>
        /// <param name="soeClass">SOE的大类</param>
        /// <param name="soeSubClass">SOE的子类</param>
        /// <param name="soeType">SOE的类型</param>
        /// <param name="recordValLst">SOE记录所包含的数值信息</param>
        /// <param name="dpiLst">DPI值所表达的描述信息</param>
        /// <param name="descLst">SOE分类</param>
        public SOEParseTable(int soeClass, int soeSubClass, string soeType, List<RecordValueRawConfig> recordValLst, List<string> dpiLst, List<string> descLst)
        {
            SOEClass = soeClass;
            SOESubclass = soeSubClass;
            SOEType = soeType;
            // These lists are shared with the caller, not copied, and may be null if the caller
            // passes null.
            RecordValLst = recordValLst;
            DPILst = dpiLst;
            DescLst = descLst;
        }
    }

    /// <summary>
    /// SOE记录的描述表
    /// </summary>
    public class SOEParseTable_DLT645 : IRecordVar
    {
        /// <summary>
        /// SOE的大类
        /// </summary>
        public int SOEClass { get; set; }
        /// <summary>
        /// SOE的子类
        /// </summary>
        public int SOESubclass { get; set; }
        /// <summary>
        /// 解析类型
        /// </summary>
        public string SOEType { get; set; }
        /// <summary>
        /// SOE对应的数值信息
        /// </summary>
        public List<RecordValueRawConfig_DLT645> RecordValLst { get; set; }
        /// <summary>
        /// DPI解析类型
        /// </summary>
        public List<string> DPILst { get; set; }
        /// <summary>
        /// SOE分类描述
        /// </summary>
        public List<string> DescLst { get; set; }
        /// <summary>  
        /// 构造函数  
        /// </summary>  
        public SOEParseTable_DLT645()
        {
            // The lists start empty, matching SOEParseTable, so a default-built table can be
            // filled by appending.
            DPILst = new List<string>();
            DescLst = new List<string>();
            RecordValLst = new List<RecordValueRawConfig_DLT645>();
        }
        /// <summary>  
        /// 填充构造函数  
        /// </summary>  
        /// <param name="soeClass">SOE的大类</param>  
        /// <param name="soeSubClass">SOE的子类</param>  
        /// <param name="soeType">SOE的类型</param>  
        /// <param name="recordValLst">SOE记录所包含的数值信息</param>  
        /// <param name="dpiLst">DPI值所表达的描述信息</param>  
        /// <param name="descLst">SOE分类</param>  
        public SOEParseTable_DLT645(int soeClass, int soeSubClass, string soeType, List<RecordValueRawConfig_DLT645> recordValLst, List<string> dpiLst, List<string> descLst)
        {
            SOEClass = soeClass;
            SOESubclass = soeSubClass;
            SOEType = soeType;
            RecordValLst = recordValLst;
            DPILst = dpiLst;
            DescLst = descLst;
        }
    }

    /// <summary>
    /// 存储录波器变量信息
    /// </summary>
    public class DataRecorderVar : IRecordVar
    {
        /// <summary>
        /// 变量ID，也就是中间变量的类中的（Int）偏移量
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 变量的名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 变量的数据类型
        /// </summary>
        public VarType DataType { get; set; }

        /// <summary>
        /// 变量的数据格式
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        /// Scaling因子
        /// </summary>
        public double Mag { get; set; }

        /// <summary>
        /// 变量的单位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 数据的无效值，当录波触发时，且为第一次解析时，需要对头部的最近一次数值赋无效值
        /// </summary>
        public int Invalid { get; set; }
        
        /// <summary>
        /// 记录了包括自身的一组记录中包含的子变量
        /// </summary>
        public List<DataRecorderVar> SubRecorderVars { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public DataRecorderVar()
        {
            // -1 marks a variable whose ID is not yet set, and a Mag of 1.0 leaves raw values
            // unscaled until a real factor is set.
            ID = -1;
            Mag = 1.0;
            SubRecorderVars = new List<DataRecorderVar>();
        }

        /// <summary>
        /// Unlike the default constructor, this one leaves SubRecorderVars null, so callers must
        /// assign it before adding sub-variables.
        /// </summary>
        public DataRecorderVar(int id, string name, VarType type, string format, double mag, string unit, int invalid)
        {
            ID = id;
            Name = name;
            DataType = type;
            Format = format;
            Mag = mag;
            Unit = unit;
            Invalid = invalid;
        }
    }

    /// <summary>
    /// 存储故障记录器的参数的解析信息
    /// </summary>
    public class FaultRecordParamParseTable : IRecordVar
    {
        /// <summary>
        /// 参数的分类
        /// </summary>
        public int FaultClass { get; set; }
        /// <summary>
        /// 基准值
        /// </summary>
        public float FaultMag { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string FaultUnit { get; set; }
        /// <summary>
        /// 由各Bit的含义组成的描述信息，从高位到低位记录，20130425已经废弃
        /// </summary>
        public List<string> DescLst { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public FaultRecordParamParseTable()
        {
            // The list is still created so that older readers of DescLst see an empty list rather
            // than null.
            DescLst = new List<string>();
        }

        /// <summary>
        /// 填充构造函数
        /// </summary>
        /// <param name="faultClass">参数的分类</param>
        /// <param name="faultMag">基准值</param>
        /// <param name="faultUnit">单位</param>
        /// <param name="descLst">由各Bit的含义组成的描述信息，从高位到低位记录</param>
        public FaultRecordParamParseTable(int faultClass, float faultMag, string faultUnit, List<string> descLst)
        {
            FaultClass = faultClass;
            FaultMag = faultMag;
            FaultUnit = faultUnit;
            DescLst = descLst;
        }
    }

    public class RecordValueRawConfig
    {
        /// <summary>
        /// 数值信息的基准值
        /// </summary>
        public float Mag { get; set; }
        /// <summary>
        /// 数值信息的格式
        /// </summary>
        public string Format { get; set; }
        /// <summary>
        /// 数值信息的单位
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// DescThreshold信息，当<code>ParseType</code>的值为<code>Threshold</code>时，<code>SOE_Inter</code>
        /// 中的<code>SOE_Ctl_Threshold</code>的描述生成。
        /// 1、原始值正常
        /// 2、原始值过DescThreshold[0]
        /// 3、原始值自恢复值过DescThreshold[1]
        /// </summary>
        public List<string> DescLst { get; set; }

        /// <summary>
        /// 原始数值信息的解析类型
        /// </summary>
        public string ParseType { get; set; }

        /// <summary>
        /// StateString信息中的选项
        /// </summary>
        public string ParseTypeOpts { get; set; }
        public string RegType { get; set; }

        // For enum_other type register, record the desc.
        public List<KeyValuePair<long, string>> EnumList { get; set; }

        /// <summary>
        /// EnumList holds value-to-description pairs for enum-type registers, and a list rather
        /// than a dictionary keeps its entries in order.
        /// </summary>
        public RecordValueRawConfig()
        {
            DescLst = new List<string>();
            EnumList = new List<KeyValuePair<long, string>>();
        }
    }

    public class RecordValueRawConfig_DLT645
    {
        /// <summary>  
        /// 数值信息的基准值  
        /// </summary>  
        public float Mag { get; set; }
        /// <summary>  
        /// 数值信息的格式  
        /// </summary>  
        public string Format { get; set; }
        /// <summary>  
        /// 数值信息的单位  
        /// </summary>  
        public string Unit { get; set; }
        /// <summary>  
        /// DescThreshold信息，当<code>ParseType</code>的值为<code>Threshold</code>时，<code>SOE_Inter</code>  
        /// 中的<code>SOE_Ctl_Threshold</code>的描述生成。  
        /// 1、原始值正常  
        /// 2、原始值过DescThreshold[0]  
        /// 3、原始值自恢复值过DescThreshold[1]  
        /// </summary>  
        public List<string> DescLst { get; set; }
        /// <summary>  
        /// 原始数值信息的解析类型  
        /// </summary>  
        public string ParseType { get; set; }
        /// <summary>  
        /// StateString信息中的选项  
        /// </summary>  
        public string ParseTypeOpts { get; set; }
        /// <summary>
        /// 控制高低位解析的方向
        /// </summary>
        public string HighBitDirection { get; set; }
        /// <summary>
        /// 代表解析的内容是否是bcd码
        /// </summary>
        public string IsBcd { get; set; }

        /// <summary>
        /// This constructor has no EnumList, so DLT645 value configs carry no enum descriptions.
        /// </summary>
        public RecordValueRawConfig_DLT645()
        {
            DescLst = new List<string>();
        }
    }

    /// <summary>
    /// 录波组的配置
    /// </summary>
    public class RecorderGroupConfig
    {
        /// <summary>
        /// 录波器的组数（这个组数不等同与1,2,4三个值）
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// 录波器每组的起始地址
        /// </summary>
        public int AddrStart { get; set; }

        /// <summary>
        /// 存储总指针寄存器
        /// </summary>
        public RegisterBase TotalPointerReg { get; set; }

        /// <summary>
        /// 录波器每组录波的数量
        /// </summary>
        public string RecordNum { get; set; }

        /// <summary>
        /// 录波的时间间隔
        /// </summary>
        public string Interval { get; set; }

		/// <summary>
        /// 录波的时间间隔的单位
        /// </summary>
        public string IntervalUnit { get; set; }

        /// <summary>
        /// 当前录波指针
        /// </summary>
        public string VarNumPointer { get; set; }

        /// <summary>
        /// 录波器的变量寄存器列表
        /// </summary>
        public List<RegisterBase> VarRegLst { get; set; }

        public RecorderGroupConfig()
        {
            // The register list starts empty. TotalPointerReg stays null until configuration sets
            // it.
            VarRegLst = new List<RegisterBase>();
        }
    }
}
