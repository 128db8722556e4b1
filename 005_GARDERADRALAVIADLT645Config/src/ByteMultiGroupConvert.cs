/*
 * Converts a meter parameter made of several byte groups, each packing sub-values as decimal digit
 * pairs, between its raw device bytes and a tree of display configs. SetDeviceRawData splits each
 * group's integer into sub-values and GetDeviceRawData packs them back into bytes.
 * ConvertDeviceToDisplay builds a GroupConfig tree from the parameter; its overload refreshes
 * values in an existing tree. ConvertDisplayValueToDevice writes edited display values back
 * through NumericalConvert. Sub-configs are matched to parameters by URI, with the host taken from
 * the config.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using GARDERA.DRALAVIA.EasyConfig;

#endregion

namespace GARDERA.DRALAVIA.DLT645Config
{
    public class ByteMultiGroupConvert : IDeviceConvert<ByteMultiGroupDataParam>
    {
        /// <summary>
        /// Single shared instance; the private constructor means GetInstance is the only way to
        /// obtain a converter.
        /// </summary>
        private static readonly ByteMultiGroupConvert _instance = new ByteMultiGroupConvert();

        private ByteMultiGroupConvert()
        {
        }

        public static ByteMultiGroupConvert GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// Numerical children become ByteConfig leaves and ByteGroupDataParam children become
        /// nested GroupConfigs; any other parameter type is left out of the tree.
        /// </summary>
        public ParameterConfig ConvertDeviceToDisplay(ByteMultiGroupDataParam source)
        {
            var config = new GroupConfig(source.Uri)
                {
                    Name = source.Uri.Segments[source.Uri.Segments.Length - 1],
                    Remark = source.Remark
                };
            foreach (var subParamPair in source.SubParams)
            {
                foreach (var subDataParamPair in subParamPair.Value)
                {
                    if (subDataParamPair.Value is NumericalDataParam)
                    {
                        var subDataParam = subDataParamPair.Value as NumericalDataParam;
                        // Index adds the group offset to the digit-pair position. For a device
                        // multiplicator of 100, Multiplicator becomes 0.01 and Step becomes 2.
                        var subConfig = new ByteConfig(subDataParam.Uri)
                            {
                                Index = subParamPair.Key + subDataParamPair.Key,
                                Format = subDataParam.Format,
                                Max = subDataParam.Max,
                                Min = subDataParam.Min,
                                Multiplicator = 1d/subDataParam.Multiplicator,
                                Step = Math.Log10(subDataParam.Multiplicator),
                                Unit = subDataParam.Unit,
                                Name = subDataParam.Uri.Segments[subDataParam.Uri.Segments.Length - 1],
                                Value = subDataParam.DispValue,
                                DefaultValue = subDataParam.DefaultValue,
                                Authority = subDataParam.Authority,
                                Remark = subDataParam.Remark
                            };
                        config.SubConfigs.Add(subConfig);
                    }
                    if (subDataParamPair.Value is ByteGroupDataParam)
                    {
                        var subConfig = new GroupConfig(subDataParamPair.Value.Uri)
                            {
                                Name = subDataParamPair.Value.Uri.Segments[subDataParamPair.Value.Uri.Segments.Length - 1],
                                Remark = subDataParamPair.Value.Remark
                            };
                        foreach (var pair in ((ByteGroupDataParam)subDataParamPair.Value).SubParams)
                        {
                            if (pair.Value is NumericalDataParam)
                            {
                                var subDataParam = pair.Value as NumericalDataParam;
                                // Leaves of a nested group reuse the Index of the group that
                                // contains them, since they share its position.
                                var pConfig = new ByteConfig(subDataParam.Uri)
                                    {
                                        Index = subParamPair.Key + subDataParamPair.Key,
                                        Format = subDataParam.Format,
                                        Max = subDataParam.Max,
                                        Min = subDataParam.Min,
                                        Multiplicator = 1d / subDataParam.Multiplicator,
                                        Step = Math.Log10(subDataParam.Multiplicator),
                                        Unit = subDataParam.Unit,
                                        Name = subDataParam.Uri.Segments[subDataParam.Uri.Segments.Length - 1],
                                        Value = subDataParam.DispValue,
                                        DefaultValue = subDataParam.DefaultValue,
                                        Authority = subDataParam.Authority,
                                        Remark = subDataParam.Remark
                                    };
                                subConfig.SubConfigs.Add(pConfig);
                            }
                        }
                        config.SubConfigs.Add(subConfig);
                    }
                }
            }
            return config;
        }

        /// <summary>
        /// Only updates configs that already exist in dest. Numerical parameters with no matching
        /// sub-config are skipped, and only the top level of dest is searched, so leaves inside
        /// nested groups are not refreshed.
        /// </summary>
        public void ConvertDeviceToDisplay(ByteMultiGroupDataParam source, ParameterConfig dest)
        {
            var groupConfig = dest as GroupConfig;
            foreach (var subParamPair in source.SubParams)
            {
                foreach (var subDataParam in subParamPair.Value)
                {
                    if (subDataParam.Value is NumericalDataParam)
                    {
                        var dataParam = subDataParam.Value as NumericalDataParam;
                        // Replacing the parameter's host with the config's host makes the URIs
                        // compare equal even when they were built with different hosts.
                        if (groupConfig.SubConfigs.Exists(x => dataParam.Uri.ReplaceHost(x.Uri.Host) == x.Uri))
                        {
                            var config = groupConfig.SubConfigs.Find(x => dataParam.Uri.ReplaceHost(x.Uri.Host) == x.Uri);
                            config.Value = dataParam.DispValue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each sub-config must match a parameter, because First throws InvalidOperationException
        /// if none does. Matched nested groups are not forwarded.
        /// </summary>
        public void ConvertDisplayValueToDevice(ParameterConfig source, ByteMultiGroupDataParam dest)
        {
            var groupConfig = source as GroupConfig;
            foreach (var config in groupConfig.SubConfigs)
            {
                var dataParam =
                    dest.SubParams.SelectMany(x => x.Value).Where(o => o.Value.Uri.ReplaceHost(config.Uri.Host) == config.Uri).Select(
                        o => o.Value).First();
                if (dataParam is NumericalDataParam)
                {
                    NumericalConvert.GetInstance().ConvertDisplayValueToDevice(config, dataParam as NumericalDataParam);
                }
            }
        }

        public void SetDeviceRawData(ByteMultiGroupDataParam source, byte[] rawBytes)
        {
            foreach (var pair in source.SubParams)
            {
                // The whole group is read as one integer spanning the combined length of its
                // sub-values, starting at the group's byte offset.
                var length = pair.Value.Sum(x => x.Value.Length);
                foreach (var subPair in pair.Value)
                {
                    var value = ConvertHelper.ParseIntVal(rawBytes.Skip(pair.Key).Take(length).ToArray(), subPair.Value.NeedBcd);
                    // Each sub-value is extracted by dropping the digit pairs below it and keeping
                    // Length pairs. For example, a group value of 123456 with a one-byte sub at
                    // key 0 gives 56, and a two-byte sub at key 1 gives 1234.56 mod 10000, which
                    // the long cast cuts to 1234.
                    var div = Math.Pow(10, subPair.Key*2);
                    var val = (long) ((value/div)%(Math.Pow(10, subPair.Value.Length*2)));
                    subPair.Value.SetSimpleValue(val);
                    if (subPair.Value is NumericalDataParam)
                    {
                        // Passes the value just set through NumericalConvert's get and set, so
                        // that converter's own raw-data handling is applied to it.
                        var rawData = NumericalConvert.GetInstance().GetDeviceRawData(subPair.Value as NumericalDataParam);
                        NumericalConvert.GetInstance().SetDeviceRawData(subPair.Value as NumericalDataParam, rawData);
                    }
                }
            }
        }

        public byte[] GetDeviceRawData(ByteMultiGroupDataParam source)
        {
            var ret = new List<byte>();
            foreach (var pair in source.SubParams)
            {
                long val = 0;
                foreach (var subPair in pair.Value)
                {
                    // This is the inverse of SetDeviceRawData: it shifts each sub-value up by 100
                    // to the power of its key, so the values 56 at key 0 and 1234 at key 1 sum to
                    // 123456.
                    val += subPair.Value.GetSimpleValue()*(long) Math.Pow(10, subPair.Key*2);
                }
                var length = pair.Value.Sum(x => x.Value.Length);
                // Groups are appended in SubParams iteration order, with the group-level NeedBcd
                // flag deciding the encoding.
                ret.AddRange(ConvertHelper.GenerateIntArray(val, length, source.NeedBcd));
            }
            return ret.ToArray();
        }
    }
}
