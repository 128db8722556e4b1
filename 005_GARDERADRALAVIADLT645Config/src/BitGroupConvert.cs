/*
 * Maps a bit-packed device parameter to and from a display group; its sub-values sit at bit
 * offsets inside one integer. The single shared instance builds a GroupConfig of bit-range configs
 * from the device metadata. It copies current or edited values between the two sides by matching
 * Uris after the host is replaced. It packs and unpacks the raw integer through ConvertHelper, and
 * the group's NeedBcd flag decides whether BCD is used.
 */
using System;
using System.Linq;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.DLT645Config
{
    public class BitGroupConvert : IDeviceConvert<BitGroupDataParam>
    {
        private BitGroupConvert() { }

        public static BitGroupConvert GetInstance()
        {
            return _instance;
        }

        private static readonly BitGroupConvert _instance = new BitGroupConvert();

        /// <summary>
        /// Each SubParams key is the start bit of its field, so EndIndex is that key plus the bit
        /// length: a 4-bit field at key 8 gets StartIndex 8 and EndIndex 12. A sub-param that is
        /// neither numerical nor enumerable gets no display entry.
        /// </summary>
        public ParameterConfig ConvertDeviceToDisplay(BitGroupDataParam source)
        {
            var groupParam = new GroupConfig(source.Uri);
            groupParam.Name = source.Uri.Segments[source.Uri.Segments.Length - 1];
            groupParam.Remark = source.Remark;
            foreach (var kvp in source.SubParams)
            {
                if (kvp.Value is NumericalDataParam)
                {
                    var param = kvp.Value as NumericalDataParam;
                    var numParam = new BitsConfig(param.Uri);
                    numParam.StartIndex = kvp.Key;
                    numParam.EndIndex = kvp.Key + param.Length;
                    numParam.Format = param.Format;
                    numParam.Max = param.Max;
                    numParam.Min = param.Min;
                    // The display side takes the inverse scale and the decimal step count. A
                    // device multiplicator of 100 gives a display multiplicator of 0.01 and a Step
                    // of 2.
                    numParam.Multiplicator = 1d / param.Multiplicator;
                    numParam.Step = Math.Log10(param.Multiplicator);
                    numParam.Unit = param.Unit;
                    numParam.Name = param.Uri.Segments[param.Uri.Segments.Length - 1];
                    numParam.Value = param.DispValue;
                    numParam.DefaultValue = param.DefaultValue;
                    numParam.Authority = param.Authority;
                    numParam.Remark = param.Remark;
                    groupParam.SubConfigs.Add(numParam);
                }
                else if (kvp.Value is EnumerableDataParam)
                {
                    var param = kvp.Value as EnumerableDataParam;
                    var numParam = new BitsEnumerableConfig(param.Uri);
                    numParam.StartIndex = kvp.Key;
                    numParam.EndIndex = kvp.Key + param.Length;
                    numParam.Unit = param.Unit;
                    numParam.Name = param.Uri.Segments[param.Uri.Segments.Length - 1];
                    numParam.Value = param.DispValue;
                    numParam.DefaultValue = param.DefaultValue;
                    numParam.Authority = param.Authority;
                    numParam.Remark = param.Remark;
                    foreach (var s in param.Candidates)
                    {
                        numParam.Candidates.Add(s.Key, s.Value);
                    }
                    groupParam.SubConfigs.Add(numParam);
                }
            }
            return groupParam;
        }

        /// <summary>
        /// Refreshes only the Value of display entries whose Uri equals the source sub-param's Uri
        /// with that entry's host put in. Sub-params with no match are skipped, and dest has to be
        /// a GroupConfig.
        /// </summary>
        public void ConvertDeviceToDisplay(BitGroupDataParam source, ParameterConfig dest)
        {
            var groupParam = dest as GroupConfig;
            foreach (var sourceSubParam in source.SubParams)
            {
                if (groupParam.SubConfigs.Exists(x => sourceSubParam.Value.Uri.ReplaceHost(x.Uri.Host) == x.Uri))
                {
                    var destSubParam = groupParam.SubConfigs.Find(x => sourceSubParam.Value.Uri.ReplaceHost(x.Uri.Host) == x.Uri);
                    destSubParam.Value = sourceSubParam.Value.DispValue;
                }
            }
        }

        public void ConvertDisplayValueToDevice(ParameterConfig source, BitGroupDataParam dest)
        {
            var groupParam = source as GroupConfig;
            foreach (var config in groupParam.SubConfigs)
            {
                // First throws if a display entry has no device sub-param with a matching Uri.
                // Both sides must therefore come from the same group.
                var param = dest.SubParams.Values.First(o => o.Uri.ReplaceHost(config.Uri.Host) == config.Uri);
                if (param is NumericalDataParam)
                {
                    NumericalConvert.GetInstance().ConvertDisplayValueToDevice(config, param as NumericalDataParam);
                }
                else if (param is EnumerableDataParam)
                {
                    EnumerableConvert.GetInstance().ConvertDisplayValueToDevice(config, param as EnumerableDataParam);
                }
            }
        }

        public void SetDeviceRawData(BitGroupDataParam source, byte[] rawBytes)
        {
            // The whole raw field is parsed once into one integer, and each field is then cut out.
            // A key of 4 with a length of 3 gives (sumVal >> 4) & 7.
            long sumVal = ConvertHelper.ParseIntVal(rawBytes, source.NeedBcd);
            foreach (var kvp in source.SubParams)
            {
                var tempVal = (sumVal >> kvp.Key) & (int)(Math.Pow(2, kvp.Value.Length) - 1);
                kvp.Value.SetSimpleValue(tempVal);
            }
        }

        public byte[] GetDeviceRawData(BitGroupDataParam source)
        {
            long sumVal = 0x00000000;
            foreach (var kvp in source.SubParams)
            {
                // Fields are combined by adding shifted values. This matches a bitwise OR only
                // while each value fits within its Length bits and no two fields share bits.
                sumVal += (kvp.Value.GetSimpleValue()) << kvp.Key;
            }
            return ConvertHelper.GenerateIntArray(sumVal, source.Length, source.NeedBcd);
        }
    }
}
