/*
 * Singleton converter between an EnumerableGroupDataParam and its ExtendEnumerableConfig display
 * form, and between the parameter and raw device bytes. A group is either one of its labelled
 * candidates or, when its display value is the label under EnableSubConfigKey, a composite of
 * numeric sub-parameters packed into the same integer in two-decimal-digit slots. SetDeviceRawData
 * and GetDeviceRawData are inverses over those slots. The display conversions copy sub-parameter
 * values by matching Uris after aligning their host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.DLT645Config
{
    /// <summary>
    /// 组合属性转化类
    /// </summary>
    public class EnumerableGroupConvert : IDeviceConvert<EnumerableGroupDataParam>
    {
        /// <summary>
        /// Created once when the type is initialised. The private constructor keeps GetInstance the
        /// only source.
        /// </summary>
        private static readonly EnumerableGroupConvert _instance = new EnumerableGroupConvert();

        private EnumerableGroupConvert()
        {

        }

        /// <summary>
        /// 获取转换类实例
        /// </summary>
        /// <returns></returns>
        public static EnumerableGroupConvert GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// 转为显示实体
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public ParameterConfig ConvertDeviceToDisplay(EnumerableGroupDataParam source)
        {
            ExtendEnumerableConfig result = new ExtendEnumerableConfig(source.Uri);
            // The display name is the last Uri segment.
            result.Name = source.Uri.Segments[source.Uri.Segments.Length - 1];
            result.EnableSubConfigKey = source.EnableSubConfigKey;
            result.Candidates = new Dictionary<long, string>();
            foreach (var kv in source.Candidates)
            {
                result.Candidates.Add(kv.Key, kv.Value);
            }

            result.Value = source.DispValue;

            // Requires at least one candidate, because First throws on an empty dictionary.
            result.DefaultValue = source.Candidates.First().Value;
            result.Unit = source.Unit;
            result.Remark = source.Remark;

            foreach (var kv in source.SubParams)
            {
                // Only NumericalDataParam sub-parameters get a display ByteConfig. Others are left
                // out of SubConfigs.
                if (kv.Value is NumericalDataParam)
                {
                    NumericalDataParam subParam = kv.Value as NumericalDataParam;
                    ByteConfig subConfig = new ByteConfig(subParam.Uri);
                    // The dictionary key is the sub-parameter's slot, counted in pairs of decimal
                    // digits from the low end (see SetDeviceRawData).
                    subConfig.Index = kv.Key;
                    subConfig.Format = subParam.Format;
                    subConfig.Max = subParam.Max;
                    subConfig.Min = subParam.Min;
                    // Inverts the device multiplier for display. For example, a Multiplicator of
                    // 100 gives 0.01 here and a Step of log10(100) = 2.
                    subConfig.Multiplicator = 1.0 / subParam.Multiplicator;
                    subConfig.Step = Math.Log10((double)subParam.Multiplicator);
                    subConfig.Unit = subParam.Unit;


                    subConfig.Name = subParam.Uri.Segments[subParam.Uri.Segments.Length - 1];
                    subConfig.Value = subParam.DispValue;
                    subConfig.DefaultValue = subParam.DefaultValue;
                    subConfig.Authority = subParam.Authority;
                    subConfig.Remark = subParam.Remark;

                    result.SubConfigs.Add(subConfig);
                }
            }
            return result;
        }

        /// <summary>
        /// 转为显示实体
        /// </summary>
        /// <param name="source"></param>
        /// <param name="dest"></param>
        public void ConvertDeviceToDisplay(EnumerableGroupDataParam source, ParameterConfig dest)
        {
            // dest is expected to be an ExtendEnumerableConfig, built by the other overload. Only
            // values are refreshed here, not the structure.
            ExtendEnumerableConfig destObj = dest as ExtendEnumerableConfig;
            destObj.Value = source.DispValue;
            foreach (var kv in source.SubParams)
            {
                if (kv.Value is NumericalDataParam)
                {
                    NumericalDataParam subParam = kv.Value as NumericalDataParam;
                    if (destObj.SubConfigs.Exists(x =>
                    {
                        // Uris are compared after the sub-parameter's host is replaced by the
                        // config's host, so the same path matches under a different host.
                        if (subParam.Uri.ReplaceHost(x.Uri.Host) == x.Uri)
                        {
                            return true;
                        }
                        return false;
                    }))
                    {
                        // Sub-parameters with no matching sub-config are skipped silently.
                        var subEN = destObj.SubConfigs.Find(x =>
                        {
                            if (subParam.Uri.ReplaceHost(x.Uri.Host) == x.Uri)
                            {
                                return true;
                            }
                            return false;
                        });

                        subEN.Value = subParam.DispValue;
                    }
                }
            }
        }

        /// <summary>
        /// 显示值转换为设备值
        /// </summary>
        /// <param name="source"></param>
        /// <param name="dest"></param>
        public void ConvertDisplayValueToDevice(ParameterConfig source, EnumerableGroupDataParam dest)
        {
            // source must be an ExtendEnumerableConfig.
            ExtendEnumerableConfig sourceObj = source as ExtendEnumerableConfig;
            dest.DispValue = source.Value;

            foreach (var config in sourceObj.SubConfigs)
            {
                var og = dest.SubParams.Values;
                // First throws if a sub-config has no sub-parameter with a matching Uri.
                var matchConfig = og.First(o =>
                {
                    var test = o.Uri.ReplaceHost(config.Uri.Host);
                    if (test == config.Uri)
                    {
                        return true;
                    }
                    return false;
                });
                if (matchConfig is NumericalDataParam)
                {
                    // Each numeric sub-value is converted by NumericalConvert. Non-numeric matches
                    // are ignored.
                    NumericalConvert.GetInstance().ConvertDisplayValueToDevice(config, matchConfig as NumericalDataParam);
                }
            }

        }

        /// <summary>
        /// 设置设备原始数据
        /// </summary>
        /// <param name="source"></param>
        /// <param name="rawBytes"></param>
        public void SetDeviceRawData(EnumerableGroupDataParam source, byte[] rawBytes)
        {
            // Matching order: an exact candidate key, then a truncated match, then the special
            // byte pattern, and only then the composite sub-parameter form.
            long val = ConvertHelper.ParseIntVal(rawBytes, source.NeedBcd);
            // The enable key is excluded, so a raw value equal to it is still decoded as the
            // composite form.
            var candidate2 = from o in source.Candidates
                             where (o.Key != source .EnableSubConfigKey)
                             select o;
            #region 在候选项中匹配类型
            if (candidate2.Any(o => o.Key == val))
            {
                source.DispValue = candidate2.First(o => o.Key == val).Value;
                return;
            }
            #endregion

            #region 需要根据数据位数忽略的选项匹配类型
            if (source.SubGetInvalidNum > 0)
            {
                // Both values are divided by 10^SubGetInvalidNum and truncated to whole numbers,
                // e.g. with 2, values 1234 and 1250 both give 12 and match.
                var candInvalid = candidate2.Where(o => ((long)(o.Key / Math.Pow(10, source.SubGetInvalidNum)) == (long)(val / Math.Pow(10, source.SubGetInvalidNum))));
                if (candInvalid.Any())
                {
                    source.DispValue = candInvalid.First().Value;
                    return;
                }
            }
            #endregion

            #region 匹配后期类
            //特殊值做匹配
            if (source.OxFF0000Compacity == true)
            {
                // Only an exact four-byte array equal to this pattern matches. Any other length
                // fails in byteEquls.
                if (byteEquls(rawBytes, new byte[]{ 255, 0, 0, 0 }) == true)
                {
                    // Picks the first candidate other than the enable key, in dictionary
                    // enumeration order.
                    source.DispValue = candidate2.First(o => o.Key != source.EnableSubConfigKey).Value;
                    return;
                }
            }
            #endregion
            // The Candidates indexer throws if EnableSubConfigKey has no label.
            source.DispValue = source.Candidates[source.EnableSubConfigKey];
            foreach (var kv in source.SubParams)
            {
                // Each slot holds two decimal digits per unit of Length. For val = 123456, key 1
                // with Length 1 gives (long)((123456 / 100) % 100) = 34, and key 0 gives 56.
                double val1 = Math.Pow(10, kv.Key * 2);
                long val2 = (long)((val / val1) % Math.Pow(10, kv.Value.Length * 2));
                kv.Value.SetSimpleValue(val2);
            }
        }

        /// <summary>
        /// 获取设备原始数据
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public byte[] GetDeviceRawData(EnumerableGroupDataParam source)
        {
            byte[] emptyRawV;
            // In this mode any non-composite selection is written as four bytes of 99, whatever
            // its candidate key or Length.
            if(source.Ox99Compacity ==true)
            {
                emptyRawV = new byte[] {99,99,99,99  };
                if (source.DispValue != source.Candidates[source.EnableSubConfigKey])
                {
                    return emptyRawV;
                }
            }
            if (source.DispValue == source.Candidates[source.EnableSubConfigKey])
            {
                long val = 0;
                // With the sub-values from the example, 34 * 100 + 56 rebuilds 3456.
                foreach (var kv in source.SubParams)
                {
                    // Reverses the split in SetDeviceRawData.
                    val += kv.Value.GetSimpleValue() * (long)Math.Pow(10, kv.Key * 2);
                }
                return ConvertHelper.GenerateIntArray(val, source.Length, source.NeedBcd);
            }
            else
            {
                long val;
                // First throws if DispValue matches no candidate label. If labels repeat, the
                // first matching key wins.
                val = source.Candidates.First(x => x.Value == source.DispValue).Key;
                return ConvertHelper.GenerateIntArray(val, source.Length, source.NeedBcd);
            }
        }

        /// <summary>
        /// Returns false if either array is null or the lengths differ; otherwise it compares
        /// element by element.
        /// </summary>
        private bool byteEquls(byte[] byte1, byte[] byte2)
        {
            if (byte1 == null || byte2 == null)
            {
                return false;
            }
            if (byte1.Length == byte2.Length)
            {
                for (int i = 0; i < byte1.Length; i++)
                {
                    if( byte1[i]!=byte2[i])
                    {
                        return false;
                    }
                }
                return true;
            }
            else
            {return false;}
        }
    }
}
