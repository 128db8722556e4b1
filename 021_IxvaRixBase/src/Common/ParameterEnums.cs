namespace IxvaRix.Base.Common
{
    /// <summary>
    /// 参数类型; only Text parameters are checked against their rule.
    /// </summary>
    public enum ParameterType
    {
        Text
    }

    /// <summary>
    /// 值取值方式
    /// </summary>
    public enum ElementValueType
    {
        ValueFromSelf
    }
}
