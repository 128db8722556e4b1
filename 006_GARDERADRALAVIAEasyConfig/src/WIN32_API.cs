using System;
using System.Runtime.InteropServices;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Sequential layout is required so that the struct matches the native layout that WM_COPYDATA
    /// expects across processes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct COPYDATASTRUCT
    {
        /// <summary>
        /// 自定义数据域，可设任意整数
        /// </summary>
        public IntPtr dwData;
        /// <summary>
        /// 数据内容长度
        /// </summary>
        public int cbData;
        /// <summary>
        /// 数据块指针
        /// </summary>
        public IntPtr lpData;
    }

    /// <summary>
    /// 用于跨进程通讯的消息定义 与 Win32Defines重复
    /// </summary>
    [Flags]
    public enum WindowMessage
    {
        /// <summary>
        /// 跨进程通讯消息定义
        /// </summary>
        WM_COPYDATA = 0x4A,
    }
}
