/*
 * Converts numeric device parameters between raw device bytes, a display string and UI
 * configuration objects. When reading, NumericalConvert.SetDeviceRawData decodes the bytes into a
 * long and passes it to NumericalDataParam.SetSimpleValue, which stores it as DispValue text. When
 * writing, GetSimpleValue and GetDeviceRawData turn that text back into bytes.
 * ConvertDeviceToDisplay builds a NumericalConfig whose Multiplicator is the reciprocal of the
 * device one, and ConvertDisplayValueToDevice divides by that reciprocal to get the scaled integer
 * back. PlainDataParam only carries raw record bytes in Value for record parsing.
 */
using System;
using System.Linq;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.SupportPackage.Interface;

namespace GARDERA.DRALAVIA.DLT645Config
{
    /// <summary>
    /// 原始数据参数定义,在解析记录时使用
    /// </summary>
    internal class PlainDataParam : DataParam
    {
        /// <summary>
        /// 格式化,此属性优先级别高，如果此属性不为空的话，优先格式化此属性
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        /// 倍率
        /// </summary>
        public int Multiplicator { get; set; }

        /// <summary>
        /// 最小值
        /// </summary>
        public double Min { get; set; }

        /// <summary>
        /// 最大值
        /// </summary>
        public double Max { get; set; }

        /// <summary>
        /// 原始数据
        /// </summary>
        public byte[] Value { get; set; }

        public PlainDataParam(int indentifier, int length, AccessAuthority authority, int multiplicator, bool needBcd = true)
            : base(indentifier, length, authority, needBcd)
        {

        }
    }

    /// <summary>
    /// 数字量参数定义,在转换控件时使用
    /// </summary>
    public class NumericalDataParam : DataParam
    {
        /// <summary>
        /// 格式化,此属性优先级别高，如果此属性不为空的话，优先格式化此属性
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        /// 倍率
        /// </summary>
        public int Multiplicator { get; set; }

        /// <summary>
        /// 最小值
        /// </summary>
        public double Min { get; set; }

        /// <summary>
        /// 最大值
        /// </summary>
        public double Max { get; set; }

        /// <summary>
        /// 高位方向字段
        /// </summary>
        public bool HighBitDirection { get; set; }

        /// <summary>
        /// Multiplicator defaults to 1, so SetSimpleValue and GetSimpleValue treat the value as an
        /// unscaled integer. HighBitDirection starts false, so raw bytes are read as a plain
        /// magnitude unless a caller turns on sign-bit handling.
        /// </summary>
        public NumericalDataParam(int indentifier, int length, AccessAuthority authority, int multiplicator = 1, bool needBcd = true)
            : base(indentifier, length, authority, needBcd)
        {
            this.Multiplicator = multiplicator;
            this.HighBitDirection = false;
        }

        /// <summary>
        /// Turns the device integer into DispValue text. With a multiplicator other than 1 the
        /// value is divided, so 1234 with Multiplicator 100 gives "12.34". With 1, Format chooses
        /// between hex and decimal text, so Format must be non-null here or ToLowerInvariant
        /// throws.
        /// </summary>
        public override void SetSimpleValue(long val)
        {
            if (Multiplicator == 1)
            {
                if (Format.ToLowerInvariant().Contains("x"))
                {
                    string formatFull = Format.TrimStart(new char[] { '%' });
                    string format1 = formatFull.TrimStart(new char[] { '.' });
                    // A C-style format such as "%.4X" is stripped to "4X", then rotated so its
                    // last character comes first, giving the .NET format "X4"; 255 then displays
                    // as "00FF".
                    format1 = format1.Last() + format1.Substring(0, format1.Length - 1);
                    DispValue = val.ToString(format1);
                }
                else
                {
                    DispValue = val.ToString();
                }
            }
            else
            {
                DispValue = ((double)val / (double)Multiplicator).ToString();
            }
        }

        /// <summary>
        /// Reverses SetSimpleValue by parsing DispValue back into the device integer. Hex formats
        /// are parsed in base 16, so "00FF" gives 255. A scaled value is multiplied back, so
        /// "12.34" with Multiplicator 100 gives 1234. Convert.ToInt64 rounds to the nearest
        /// integer, so a floating result such as 1233.9999 still becomes 1234. Text that is not a
        /// number throws FormatException.
        /// </summary>
        public override long GetSimpleValue()
        {
            long _val = 0;
            if (Multiplicator == 1)
            {
                if (this.Format.ToLowerInvariant().Contains("x"))
                {
                    return Convert.ToInt64(this.DispValue, 16);
                }
                else
                {
                    _val = Int64.Parse(this.DispValue);
                }
            }
            else
            {
                double tmpval = double.Parse(this.DispValue);
                _val = (long)(tmpval * Multiplicator);
                _val = Convert.ToInt64(tmpval * Multiplicator);
            }
            return _val;
        }
    }

    /// <summary>
    /// 将数字量参数转换到界面参数转化器
    /// </summary>
    public class NumericalConvert : IDeviceConvert<NumericalDataParam>
    {
        /// <summary>
        /// 转换器
        /// </summary>
        static readonly NumericalConvert _instance = new NumericalConvert();

        public NumericalConvert()
        { }

        public static NumericalConvert GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// Builds a new display config from the device parameter. Multiplicator becomes the
        /// reciprocal and Step its decimal exponent, so a device multiplicator of 100 gives 0.01
        /// and Step 2. The name is the last URI segment, and the current DispValue becomes the
        /// shown value.
        /// </summary>
        public ParameterConfig ConvertDeviceToDisplay(NumericalDataParam source)
        {
            NumericalConfig dest = new NumericalConfig(source.Uri);
            dest.Format = source.Format;
            dest.Max = source.Max;
            dest.Min = source.Min;
            dest.Multiplicator = (1.0 / (double)source.Multiplicator);
            dest.Step = Math.Log10(source.Multiplicator);
            dest.Unit = source.Unit;
            dest.Name = source.Uri.Segments[source.Uri.Segments.Length - 1];
            dest.Value = source.DispValue;
            dest.DefaultValue = source.DefaultValue;
            dest.Authority = source.Authority;
            dest.Remark = source.Remark;
            return dest;
        }

        /// <summary>
        /// This overload only refreshes an existing config: it copies the display text and leaves
        /// format, limits and the other fields as they were built.
        /// </summary>
        public void ConvertDeviceToDisplay(NumericalDataParam source, ParameterConfig dest)
        {
            dest.Value = source.DispValue;
        }

        public void ConvertDisplayValueToDevice(ParameterConfig source, NumericalDataParam Dest)
        {
            string newValue = source.Value;
            // source must be a NumericalConfig with a non-null Format, because both the cast and
            // the hex check depend on it. Hex text is first turned into decimal text, so the
            // single double.Parse below handles both forms.
            var paramString = (source as NumericalConfig).Format.ToLowerInvariant();
            if (paramString.Contains("x"))
            {
                newValue = System.Convert.ToInt64(newValue, 16).ToString();
            }
            double dblVal = 0;
            // Unparsable text throws rather than writing 0. Dividing by the reciprocal
            // multiplicator turns 12.34 back into 1234.
            dblVal = double.Parse(newValue);
            long newval = System.Convert.ToInt64((dblVal) / (source as NumericalConfig).Multiplicator);
            Dest.SetSimpleValue(newval);
        }

        /// <summary>
        /// Decodes raw bytes into the parameter's display value. With HighBitDirection, the top bit
        /// of the last byte is a sign flag. For example, a last byte of 0x85 sets the sign and is
        /// cleared to 0x05 inside rawBytes itself, so the caller's array changes. The remaining
        /// bytes are parsed as the magnitude and then negated.
        /// </summary>
        public void SetDeviceRawData(NumericalDataParam source, byte[] rawBytes)
        {
            if (source.HighBitDirection)
            {
                int val = (rawBytes[rawBytes.Length - 1] >> 7) & 0x01;
                rawBytes[rawBytes.Length - 1] ^= ((byte)(rawBytes[rawBytes.Length - 1] & 0x80));
                long value = ConvertHelper.ParseIntVal(rawBytes, source.NeedBcd);
                if (val == 1)
                {
                    value = -value;
                }
                source.SetSimpleValue(value);
            }
            else
            {
                long value = ConvertHelper.ParseIntVal(rawBytes, source.NeedBcd);
                source.SetSimpleValue(value);
            }
        }

        /// <summary>
        /// Encodes the value from GetSimpleValue into Length bytes, as BCD or binary depending on
        /// NeedBcd.
        /// </summary>
        public byte[] GetDeviceRawData(NumericalDataParam source)
        {
            long value = source.GetSimpleValue();
            return ConvertHelper.GenerateIntArray(value, source.Length, source.NeedBcd);
        }
    }
}
