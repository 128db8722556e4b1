namespace IxvaRix.Base.Entity
{
    /// <summary>
    /// 验证值的类型
    /// </summary>
    public enum ClassType
    {
        KeyValueElement,
        Int,
        UInt,
        String,
        Float,
        Double,
        UShort,
        Class
    }

    /// <summary>
    /// 本地模块错误信息类型. ServiceErrorCode adds the value to its own code, so each module owns
    /// a separate range of 0x10000 codes.
    /// </summary>
    public enum ErrorCodeType : uint
    {
        Ok = 0,
        Customized = 0x10000,
        Programmable = 0x20000,
        Synchronization = 0x30000,
        ComDevice = 0x40000,
        DriverTemplate = 0x50000,
        Driver = 0x60000,
        MeasurePoint = 0x70000,
        Device = 0x80000,
        Channel = 0x90000,
        Project = 0xA0000,
        Base = 0xB0000,
        Unknown = 0xF0000
    }

    /// <summary>
    /// 消息级别
    /// </summary>
    public enum ServiceErrorCodeType
    {
        Ok,
        Warn,
        Error
    }

    /// <summary>
    /// 公式元素类型
    /// </summary>
    public enum FormulaEnum
    {
        ConstantVariable,
        UnitaryFunction,
        DualisticOperator,
        UnitaryOperator,
        LfetParentheses,
        RightParentheses,
        CustomizedVariable
    }

    /// <summary>
    /// 参数编辑状态
    /// </summary>
    public enum EditStatusType
    {
        Show,
        ShowAndEdit,
        Disabled,
        Hide
    }

    /// <summary>
    /// Local communication type kept in the option file; older files stored it as a bool, so BOOL
    /// is 0 and ONLINE is 1.
    /// </summary>
    public enum CommType
    {
        BOOL = 0,
        ONLINE = 1
    }
}
