namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 表示设备各功能组的接口
    /// </summary>
    public interface IDeviceFunctionGroup : IDeviceResource
    {
        /// <summary>
        /// 功能组名称
        /// </summary>
        string GroupName { get; }

        /// <summary>
        /// 功能组类型Name
        /// 该字段只能是以下字符串之一
        /// 配置----Name值为"Configuration"
        /// 额定值与标定----Name值为"NRV"
        /// 遥信----Name值为"RYX"
        /// 控制----Name值为"Control"
        /// 保护相关----Name值为"Protection"
        /// 波形----Name值为"Waveform"
        /// 报告----Name值为"Report"
        /// 录波-----Name值为"Wave"
        /// </summary>
        string FunctionType { get; }

        /// <summary>
        /// 与该功能组相关的描述信息
        /// 可为null或空字符串
        /// </summary>
        string Description { get; }

        /// <summary>
        /// 功能组对应的协议标识
        /// </summary>
        string Tag { get; }
               
        /// <summary>
        /// 复制一份功能组资源
        /// </summary>
        /// <returns>功能组拷贝结果引用</returns>
        IDeviceFunctionGroup Clone();
    }
}
