/*
 * Describes device registers for a register map. An abstract base holds the table name, register
 * name, data type, communication feature and merge mode, and works out how many 16-bit points a
 * register spans. Entity registers add an address and read/write access, while virtual ones carry
 * no communication feature. Each subclass stamps its own RegisterType in its constructor. RegCount
 * lets an explicit count take precedence and otherwise derives the count from the data type, and
 * Clone duplicates a register as its own runtime type.
 */
namespace GARDERA.DRALAVIA.SupportPackage.Interface
{
    #region module explanation

    /*          
     一级
     寄存器


     二级
     一级寄存器的基类。
    */
    #endregion

    /// <summary>
    /// 基础的寄存器类，派生于此的类有实体寄存器和虚拟寄存器两种
    /// </summary>
    public abstract class RegisterBase
    {
        // 寄存器的点数
        private int regNum_;

        // 寄存器对应的表
        public string RegionName;
        // 寄存器的名称
        public string RegName;
        // 寄存器的类型（实体或虚拟寄存器）
        public RegisterType RegType;
        // 通讯相关的特征
        public RegCommFeature CommFeature;
        // 寄存器的变量类型
        public VarType RegDataType;
        // 如果变量的类型为2字节或4字节，这里记录具体的模式
        public string RegDataTypeString;
        // 合并类型
        public MergeType RegMergeType;
        

        /// <summary>
        /// Joins the table and register names with a dot, so region A and name B give "A.B". It is
        /// recomputed on every read, so it follows later changes to either field.
        /// </summary>
        public string RegGroupName { get { return RegionName + "." + RegName; } }

        /// <summary>
        /// RegType is not set here; each derived constructor assigns it. RegDataTypeString stays
        /// null until assigned, and RegMergeType starts as Allowed.
        /// </summary>
        public RegisterBase(string region, string name, VarType dataType, RegCommFeature commType, int regNum)
        {
            RegionName    = region;
            RegName       = name;
            RegDataType   = dataType;
            CommFeature   = commType;
            regNum_        = regNum;

            RegMergeType = MergeType.Allowed;
        }

        /// <summary>
        /// 返回寄存器的点数
        /// </summary>
        /// <returns></returns>
        public ushort RegCount()
        {
            // 点数为指定值，直接返回
            if(regNum_ > 0)
            {
                // Any positive regNum_ wins over the type table. The -1 default used by both
                // subclasses, and zero, fall through to the switch.
                return (ushort)regNum_;
            }

            // 点数没有指定，根据数据类型返回点数
            switch (RegDataType)
            {
                case VarType.UINT16:
                case VarType.INT16:
                    return 1;
                case VarType.UINT32:
                case VarType.INT32:
                case VarType.FP32:
                    return 2;
                case VarType.DATETIMENOMS:
                case VarType.DATETIMENOMIN:
                    return 3;
                case VarType.FP64:
                case VarType.INT64:
                case VarType.UINT64:
                case VarType.DATETIME:
                    return 4;
// 只有录波使用
                case VarType.DAILYPROFILEPARAM:
                    return 24;
                case VarType.HARMONICDATA_3I_31:
                case VarType.HARMONICDATA_3U_31:
                    // Sizes count 16-bit registers: 90 floats of 4 bytes over 2-byte registers
                    // gives 90*4/2 = 180, and 124 floats on the next case give 248.
                    return 90 * sizeof(float) / sizeof(ushort);
                case VarType.HARMONICDATA_63:
                    return 124 * sizeof(float) / sizeof(ushort);
                case VarType.SPECIALDAYPARAM://特殊日至6
                case VarType.SPECIALDAYPARAM_HIGHESTBYTEFIXED_0://特殊日至6
                    return 270;
                case VarType.HARMONICDATA_3U_4I_63_UINT16:
                    return 434;
                case VarType.HARMONICDATA_4I_4U_63_UINT16:
                    return 496;
                case VarType.HARMONICDATA_4U_4I_63:
                case VarType.HARMONICDATA_4I_4U_63:
                    return 992;
                case VarType.HARMONICDATA_COMMON:
                    // The count for this type is derived from RegDataTypeString, which the
                    // constructor does not set, so that string must be assigned before RegCount is
                    // called.
                    HarmonicData_Common harmonicData = new HarmonicData_Common(RegDataTypeString);
                    return harmonicData.GetRegCount();
// end of 只有录波使用
                default:
                    // Types without an entry yield 0 points rather than an error, so callers see a
                    // zero-length register.
                    return 0;
            }
        }

        /// <summary>
        /// 克隆一个完全相同的寄存器
        /// </summary>
        /// <returns></returns>
        public abstract RegisterBase Clone();
    }

    /// <summary>
    /// 实体寄存器
    /// </summary>
    public class Register : RegisterBase
    {
        // 地址
        public int Addr { get; set; }
        // 读写属性
        public RWType RwType;

        /// <summary>
        /// regNum defaults to -1, so the register size comes from dataType unless a count is given.
        /// </summary>
        public Register(string region, string name, VarType dataType, RWType rw, RegCommFeature commFeature, int addr, int regNum = -1)
            : base(region, name, dataType, commFeature, regNum)
        {
            RegType = RegisterType.Entity;

            RwType  = rw;
            Addr    = addr;            
        }

        public override RegisterBase Clone()
        {
            // The clone copies every field, including the explicit register count,
            // RegMergeType and RegDataTypeString.
            return (Register)MemberwiseClone();
        }
    }

    /// <summary>
    /// 虚拟寄存器
    /// </summary>
    public class VirtualRegister : RegisterBase
    {
        public VirtualRegister(string region, string name, VarType dataType, int regNum = -1)
            : base(region, name, dataType, RegCommFeature.NoFeature, regNum)
        {
            RegType = RegisterType.Virtual;
        }

        public override RegisterBase Clone()
        {
            // As with Register.Clone, an explicit register count, RegDataTypeString and
            // RegMergeType are carried over to the clone.
            return (VirtualRegister)MemberwiseClone();
        }
    }
}
