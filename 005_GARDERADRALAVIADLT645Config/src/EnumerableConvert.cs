/*
 * Converts enumerated device parameters between their device form, a display configuration and raw
 * bytes. GetInstance hands out one shared instance built when the type loads. The one-argument
 * display conversion builds a full EnumerableConfig, while the two-argument overloads copy only
 * the value. Raw bytes pass through ConvertHelper, using the parameter's BCD flag and length.
 */
using System;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.DLT645Config
{
    /// <summary>
    /// 将枚举量参数转换到界面参数转化器
    /// </summary>
    public class EnumerableConvert : IDeviceConvert<EnumerableDataParam>
    {
        private static readonly EnumerableConvert _instance = new EnumerableConvert();

        private EnumerableConvert()
        {
        }

        public static EnumerableConvert GetInstance()
        {
            return _instance;
        }

        public ParameterConfig ConvertDeviceToDisplay(EnumerableDataParam source)
        {
            var dest = new EnumerableConfig(source.Uri);
            foreach (var candidate in source.Candidates)
            {
                dest.Candidates.Add(candidate.Key, candidate.Value);
            }
            dest.Unit = source.Unit;
            // The display name is the URI's last segment, so "/meter/Baud" gives "Baud";
            // Uri.Segments keeps trailing slashes, so "/meter/Baud/" gives "Baud/".
            dest.Name = source.Uri.Segments[source.Uri.Segments.Length - 1];
            dest.Value = source.DispValue;
            dest.DefaultValue = source.DefaultValue;
            dest.Authority = source.Authority;
            dest.Remark = source.Remark;
            return dest;
        }

        public void ConvertDeviceToDisplay(EnumerableDataParam source, ParameterConfig dest)
        {
            // Only the value is refreshed; candidates, unit and other metadata stay as first
            // built.
            dest.Value = source.DispValue;
        }

        public void ConvertDisplayValueToDevice(ParameterConfig source, EnumerableDataParam dest)
        {
            dest.DispValue = source.Value;
        }

        public void SetDeviceRawData(EnumerableDataParam source, byte[] rawBytes)
        {
            source.SetSimpleValue(ConvertHelper.ParseIntVal(rawBytes, source.NeedBcd));
        }

        public byte[] GetDeviceRawData(EnumerableDataParam source)
        {
            // The integer is encoded into source.Length bytes, as BCD when NeedBcd is set.
            return ConvertHelper.GenerateIntArray(source.GetSimpleValue(), source.Length, source.NeedBcd);
        }
    }
}
