using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 寄存器上的数据类型
    /// </summary>
    public enum DataFormat
    {
        /// <summary>
        /// 段，高低交换
        /// </summary>
        Section = 0,

        /// <summary>
        /// 无符号16整数 高低字节
        /// </summary>
        Uint16 = 1,

        /// <summary>
        /// 带符号的16整数 低高字节
        /// </summary>
        Int16 = 2,

        /// <summary>
        /// 无符号数的32整数 低高 字
        /// </summary>
        Uint32 = 3,

        /// <summary>
        /// 带符号的32整数 低高 字
        /// </summary>
        Int32 = 4,

        /// <summary>
        /// 无符号64整数 低高 字
        /// </summary>
        Uint64 = 5,

        /// <summary>
        /// 带符号64整数 低高 字
        /// </summary>
        Int64 = 6,

        /// <summary>
        /// 浮点数32 低高 字
        /// </summary>
        Fp32 = 7,

        /// <summary>
        /// 浮点数64 低高 字
        /// </summary>
        Fp64 = 8,

        /// <summary>
        /// 小端的32位无符号数：寄存器字节(DataBytes)中第一个字节为最低字节
        /// </summary>
        UInt32Le = 9,

        /// <summary>
        /// 小端的32位有符号数
        /// </summary>
        Int32Le = 10


    }
}
