using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 表示EC与设备或装置之间的通信状态
    /// </summary>
    public enum CommState
    {
        /// <summary>
        /// 空闲状态
        /// </summary>
        Idle,

        /// <summary>
        /// EC与设备保持一个正常通信时的状态
        /// </summary>
        Normal,

        /// <summary>
        /// EC与设备之间通信时发生异常的状态
        /// </summary>
        Exception
    }
}
