/*
 * Holds one sample row as text: an order used to align data, a timestamp, and analog and digital
 * channel values in separate string lists.
 */
using System;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.Toolkits.Src.Entity
{
    /// <summary>
    /// cfg或dat文件中的采样数据
    /// </summary>
    public class SamDataAscii : ISamData
    {
        /// <summary>
        /// 采样序号，用于数据对齐
        /// </summary>
        public string Order { get; set; }

        /// <summary>
        /// 采样时间戳
        /// </summary>
        public string TimeStamp { get; set; }

        /// <summary>
        /// 模拟数据
        /// </summary>
        public List<String> LstAChanSamValue { get; set; }

        /// <summary>
        /// 数字数据
        /// </summary>
        public List<String> LstDChanSamValue { get; set; }

        /// <summary>
        /// null构造函数
        /// </summary>
        public SamDataAscii()
        {
            // Lists start empty so values can be added at once; Order and TimeStamp stay null
            // until set.
            LstAChanSamValue = new List<string>();
            LstDChanSamValue = new List<string>();
        }

        public SamDataAscii(string _order, string _time, List<string> _lstAChanSamValue, List<string> _lstDChanSamValue)
        {
            Order = _order;
            TimeStamp = _time;
            // Stores the caller's lists by reference, so later changes to them show here; null
            // arguments leave the lists null.
            LstAChanSamValue = _lstAChanSamValue;
            LstDChanSamValue = _lstDChanSamValue;
        }
    }
}
