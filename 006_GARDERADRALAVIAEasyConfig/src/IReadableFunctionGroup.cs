using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 可从设备中读数据接口
    /// </summary>
    public interface IReadableFunctionGroup
    {
        /// <summary>
        /// 数据准备事件
        /// 例如在下装配置时，可用来重置设备预装参数修改区
        /// </summary>
        event EventHandler PrepareForReading;

        /// <summary>
        /// 从设备上获取数据
        /// </summary>
        /// <param name="accessor">设备读写访问器</param>
        /// <param name="token">用来接收取消通知的Token</param>
        void ReadFromDevice(DeviceDataAccessor accessor,System.Threading.CancellationToken token);
    }
}
