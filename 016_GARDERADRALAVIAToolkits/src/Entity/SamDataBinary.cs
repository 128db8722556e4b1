/*
 * Holds one sample row in binary form: an unsigned 32-bit order for aligning data, an unsigned
 * 32-bit timestamp, and signed 16-bit analog and unsigned 16-bit digital values in separate lists.
 */
using System;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.Toolkits.Src.Entity
{
    /// <summary>
    /// sam文件二进制采样数据
    /// </summary>
    public class SamDataBinary : ISamData
    {
        /// <summary>
        /// 采样序号，用于数据对齐
        /// </summary>
        public UInt32 Order { get; set; }

        /// <summary>
        /// 采样时间戳
        /// </summary>
        public UInt32 TimeStamp { get; set; }

        /// <summary>
        /// 模拟数据
        /// </summary>
        public List<Int16> LstAChanSamValue { get; set; }

        /// <summary>
        /// 数字数据
        /// </summary>
        public List<UInt16> LstDChanSamValue { get; set; }

        /// <summary>
        /// null构造函数
        /// </summary>
        public SamDataBinary()
        {
            // Lists start empty so values can be added at once; Order and TimeStamp default to
            // zero.
            LstAChanSamValue = new List<short>();
            LstDChanSamValue = new List<UInt16>();
        }

        public SamDataBinary(UInt32 _order, UInt32 _time, List<Int16> _lstAChanSamValue, List<UInt16> _lstDChanSamValue)
        {
            Order = _order;
            TimeStamp = _time;
            // Stores the caller's lists by reference rather than copying them; a null argument
            // leaves that list null.
            LstAChanSamValue = _lstAChanSamValue;
            LstDChanSamValue = _lstDChanSamValue;
        }
    }
}
