/*
 * Describes a numeric parameter with bus-side limits, a scaling factor, a step, a unit and a
 * C-style format, and turns numbers into display strings. FormatNumericalValue and
 * FormatNumericalValue2 multiply the bus value by Multiplicator and format the result.
 * FormatNumber and TransformFormatString are shared helpers that convert a spec such as "%.2f"
 * into a .NET composite format. Formats containing 'd' or 'x' take an integer path; all others
 * take a floating-point path. Clone and CloneConfigFrom copy the six settings.
 */
using System;
using System.Linq;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 数值型参数
    /// </summary>
    public class NumericalConfig : ParameterConfig
    {
        /// <summary>
        /// 格式串，如:0.0##，采用.NET格式串格式
        /// </summary>
        public string Format { get; set; }
        /// <summary>
        /// 数值总线上值的最小值
        /// </summary>
        public double Min { get; set; }
        /// <summary>
        /// 数值总线上值的最大值
        /// </summary>
        public double Max { get; set; }
        /// <summary>
        /// 物理值变换系数，比如：总线上的值为物理值的1/100，则乘子为0.01
        /// 在写参数值前需要用物理值乘以乘子，在读取数据后，需要用总线数值值乘以乘子的倒数。
        /// </summary>
        public double Multiplicator { get; set; }

        /// <summary>
        /// 递增量（用于加减按钮调整该参数物理值时，每步骤增量）
        /// </summary>
        public double Step { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        public string Unit { get; set; }

        public NumericalConfig(Uri uri)
            : base(uri)
        {
            // A value of 1 means the bus value and the displayed value are the same. Format stays
            // null until set, and every formatting method needs it to be non-null and non-empty.
            Multiplicator = 1;
        }

        public override ParameterConfig Clone()
        {

            NumericalConfig config = new NumericalConfig(this.Uri);
            config.Format = Format;
            config.Min = Min;
            config.Max = Max;
            config.Multiplicator = Multiplicator;
            config.Step = Step;
            config.Unit = Unit;
            CopyConfigTo(config);
            return config;
        }

        public override void CloneConfigFrom(ParameterConfig sourceConfig)
        {
            base.CloneConfigFrom(sourceConfig);
            var numericConfig = sourceConfig as NumericalConfig;
            if (numericConfig != null)
            {
                this.Format = numericConfig.Format;
                NotifyPropertyChanged("Format");
                this.Min = numericConfig.Min;
                NotifyPropertyChanged("Min");
                this.Max = numericConfig.Max;
                NotifyPropertyChanged("Max");
                this.Multiplicator = numericConfig.Multiplicator;
                NotifyPropertyChanged("Multiplicator");
                this.Step = numericConfig.Step;
                NotifyPropertyChanged("Step");
                this.Unit = numericConfig.Unit;
                NotifyPropertyChanged("Unit");
            }
        }

        public string FormatNumericalValue(double numericalValue, System.Type valueType)
        {
            // Example: bus value 1234, Multiplicator 0.01 and Format "%.2f" give 12.34, formatted
            // with "{0:f2}" as "12.34"; the current culture decides the decimal separator.
            var phyValue = numericalValue * Multiplicator;
            return FormatNumber(phyValue, valueType, Format);
        }
        public string FormatNumericalValue2(Object numericalValue, System.Type valueType)
        {
            string format = TransformFormatString(Format);
            string formatString = format.ToLowerInvariant();
            // Integer formats: the value is converted to long, multiplied, then truncated back to
            // long. For example, 7 with Multiplicator 0.5 gives 3.5, which prints as 3. A double
            // input is first rounded by Convert.ToInt64.
            if (formatString.Contains("d") || formatString.Contains("x"))
            {
                try
                {
                    long intValue = (long)(System.Convert.ToInt64(numericalValue) * Multiplicator);
                    return string.Format(format, intValue);
                }
                catch (FormatException)
                {
                    long intValue = (long)(System.Convert.ToInt64(numericalValue) * Multiplicator);
                    return string.Format(format, System.Convert.ChangeType(intValue, typeof(long)));
                }
            }
            else
            {

                double value = 0;

                // Dispatches on the exact runtime type. Any type not listed ends in ToUInt64, which
                // throws for negative values.
                if (numericalValue.GetType() == typeof(float))
                {
                    value = (System.Convert.ToSingle(numericalValue) * Multiplicator);
                }
                else if (numericalValue.GetType() == typeof(double))
                {
                    value = (System.Convert.ToDouble(numericalValue) * Multiplicator);
                }
                else if (numericalValue.GetType() == typeof(int))
                {
                    value = (System.Convert.ToInt32(numericalValue) * Multiplicator);
                }
                else if (numericalValue.GetType() == typeof(uint))
                {
                    value = (System.Convert.ToUInt32(numericalValue) * Multiplicator);
                }
                else if (numericalValue.GetType() == typeof(ushort))
                {
                    value = (System.Convert.ToUInt16(numericalValue) * Multiplicator);
                }
                else if (numericalValue.GetType() == typeof(short))
                {
                    value = (System.Convert.ToInt16(numericalValue) * Multiplicator);
                }
                else if (numericalValue.GetType() == typeof(byte))
                {
                    value = (System.Convert.ToByte(numericalValue) * Multiplicator);
                }
                else if (numericalValue.GetType() == typeof(Int64))
                {
                    value = (System.Convert.ToInt64(numericalValue) * Multiplicator);
                }
                else
                {
                    value = (System.Convert.ToUInt64(numericalValue) * Multiplicator);
                }
                // For a float format such as "%.1f" the spec becomes "{0:f1}", so an int 25 with
                // Multiplicator 0.1 prints as "2.5".
                return string.Format(format, value);
            }
        }
        public static string FormatNumber(double value, System.Type valueType, string cStyleFormat)
        {
            string format = TransformFormatString(cStyleFormat);
            string formatString = format.ToLowerInvariant();
            // The check runs on a lowered copy while the original case is kept for formatting, so
            // "%X" takes the integer path and prints uppercase hex.
            if (formatString.Contains("d") || formatString.Contains("x"))
            {
                try
                {
                    // ChangeType converts the double to valueType, rounding to the nearest integer
                    // for integral types. A float or double valueType cannot take "d" or "x" and
                    // raises FormatException, which the catch answers by converting to long
                    // instead. An out-of-range value raises OverflowException, which is not
                    // caught.
                    return string.Format(format, System.Convert.ChangeType(value, valueType));
                }
                catch (FormatException)
                {
                    return string.Format(format, System.Convert.ChangeType(value, typeof(long)));
                }
            }
            else
            {
                return string.Format(format, value);
            }
        }
        private static string TransformFormatString(string format)
        {
            // Worked trace: "%.2f" loses the '%' and then the '.', leaving "2f"; its last char 'f'
            // goes first, giving "{0:f2}". Likewise "%d" gives "{0:d}" and "%08x" gives "{0:x08}".
            // An empty remainder makes Last() throw InvalidOperationException.
            string f = format.TrimStart('%');
            string s = f.TrimStart('.');
            return "{0:" + s.Last() + s.Substring(0, s.Length - 1) + "}";
        }
    }
}
