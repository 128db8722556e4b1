using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 可向设备中写数据接口
    /// </summary>
    public interface IWritableFunctionGroup
    {
        /// <summary>
        /// 数据准备事件
        /// </summary>
        event EventHandler PrepareForWriting;

        /// <summary>
        /// 向设备中写数据
        /// </summary>
        /// <param name="accessor">设备读写访问器</param>
        /// <param name="token">用来接收取消通知的Token</param>
        void WriteToDevice(DeviceDataAccessor accessor, System.Threading.CancellationToken token);
    }
}
