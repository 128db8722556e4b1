/*
 * Holds the settings of one analog channel: identity, phase and kind, unit, scaling factors, value
 * limits, primary and secondary ratios, and value type. It carries no logic of its own. Callers
 * either create it with the parameterless constructor and set properties one by one, or fill
 * everything in a single call through the full constructor.
 */
using System;

namespace GARDERA.DRALAVIA.Toolkits.Src.Entity
{
    /// <summary>
    /// 模拟通道值范围类
    /// </summary>
    public class AnalogChan
    {
        /// <summary>
        /// 序号
        /// </summary>
        public int Order { get; set; }
        /// <summary>
        /// 通道名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// phase:a\b\c\n
        /// </summary>
        public string PH { get; set; }
        /// <summary>
        /// current/voltage/other 电流/电压/其它
        /// </summary>
        public string CCBM { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// 比例系数
        /// </summary>
        public double Gain { get; set; }
        /// <summary>
        /// 相位平移量
        /// </summary>
        public double Offset { get; set; }
        /// <summary>
        /// 归算系数
        /// </summary>
        public double Skew { get; set; }
        /// <summary>
        /// 最大值
        /// </summary>
        public int Max { get; set; }
        /// <summary>
        /// 最小值
        /// </summary>
        public int Min { get; set; }
        /// <summary>
        /// 一次值
        /// </summary>
        public double PrimaryRatio { get; set; }
        /// <summary>
        /// 二次值
        /// </summary>
        public double SecondaryRatio { get; set; }
        /// <summary>
        /// S:瞬时值/E:有效值/A:累加值/P:功率/O:其它
        /// </summary>
        public string ValueType { get; set; }

        /// <summary>
        /// Order, Name, Unit, Gain, Offset, Max, Min and both ratios keep their type defaults, zero
        /// or null, so Name and Unit stay null until they are assigned.
        /// </summary>
        public AnalogChan()
        {
            // The value type defaults to "S", the instantaneous kind listed in the ValueType
            // comment.
            this.ValueType = "S";
            this.PH = "";
            this.CCBM = "";
            this.Skew = 0;
        }

        /// <summary>
        /// Phase, kind and skew are optional and come last; when they are left out they get the
        /// same empty strings and zero skew as the parameterless constructor, while Name, Unit and
        /// ValueType take whatever is passed, null included.
        /// </summary>
        public AnalogChan(int _order, string _name, string _unit, double _gain, double _offset,
            int _max, int _min, double _primary, double _secondary, string _valueType,
            string _ph = "", string _ccbm = "", double _skew = 0)
        {
            this.Order = _order;
            this.Name = _name;
            this.PH = _ph;
            this.CCBM = _ccbm;
            this.Unit = _unit;
            this.Gain = _gain;
            this.Offset = _offset;
            this.Max = _max;
            this.Min = _min;
            this.PrimaryRatio = _primary;
            this.SecondaryRatio = _secondary;
            this.ValueType = _valueType;
            this.Skew = _skew;
        }
    }
}
