/*
 * Converts a ByteGroupDataParam, whose packet value is split into several sub-parameters at byte
 * offsets, between its device form, its raw packet bytes and a display GroupConfig. The
 * sub-parameter dictionary key is the byte offset. SetDeviceRawData cuts one parsed integer into
 * sub-values by powers of 100, and GetDeviceRawData sums them back the same way before encoding.
 * Only NumericalDataParam sub-items become display ByteConfig entries, and their values pass
 * through the shared NumericalConvert singleton. Sub-items are matched across the two sides by
 * URI, using the display config's host.
 */
using System;
using GARDERA.DRALAVIA.EasyConfig;
using System.Linq;

namespace GARDERA.DRALAVIA.DLT645Config {
    /// <summary>
    /// 设备类型为ByteGroupDataParam的转换器类
    /// </summary>
    public class ByteGroupConvert : IDeviceConvert<ByteGroupDataParam> {
        /// <summary>
        /// Created once when the class is first used; the private constructor leaves GetInstance as
        /// the only way to get the converter, which holds no state of its own.
        /// </summary>
        private static readonly ByteGroupConvert _instance = new ByteGroupConvert();

        /// <summary>
        /// 单子模式的构造器
        /// </summary>
        private ByteGroupConvert() {
        }

        /// <summary>
        /// 静态方法，返回ByteGroupConvert的单例
        /// </summary>
        /// <returns>返回ByteGroupConvert单例的引用</returns>
        public static ByteGroupConvert GetInstance() {
            return _instance;
        }

        #region 转换方法
        /// <summary>
        /// 将设备数据类实例转换成显示的配置类实例的引用
        /// </summary>
        /// <param name="source">源参数source是ByteGroupDataParam类型的实例引用</param>
        /// <returns>返回显示的配置类实例的引用</returns>
        public ParameterConfig ConvertDeviceToDisplay(ByteGroupDataParam source) {
            var config = new GroupConfig(source.Uri);
            // The display name is the last URI path segment, so a URI ending in /Group/ItemA gives
            // ItemA.
            config.Name = source.Uri.Segments[source.Uri.Segments.Length - 1];
            config.Remark = source.Remark;

            foreach(var pair in source.SubParams) {
                // Sub-items of any other DataParam type get no display entry, so they cannot be
                // edited through the GroupConfig.
                if(!(pair.Value is NumericalDataParam)) continue;
                var param = (NumericalDataParam)pair.Value;
                var subConfig = new ByteConfig(param.Uri);
                // Index keeps the dictionary key, which is the byte offset SetDeviceRawData and
                // GetDeviceRawData use; key k covers decimal digits 2k and 2k+1 of the packed
                // value.
                subConfig.Index = pair.Key;
                subConfig.Format = param.Format;
                subConfig.Max = param.Max;
                subConfig.Min = param.Min;
                // Display scaling is the reciprocal of the device multiplicator, and the step is
                // its base-10 logarithm: a multiplicator of 100 gives Multiplicator 0.01 and Step
                // 2.
                subConfig.Multiplicator = 1.0 / param.Multiplicator;
                subConfig.Step = Math.Log10(param.Multiplicator);
                subConfig.Unit = param.Unit;
                subConfig.Name = param.Uri.Segments[param.Uri.Segments.Length - 1];
                subConfig.Value = param.DispValue;
                subConfig.DefaultValue = param.DefaultValue;
                subConfig.Authority = param.Authority;
                subConfig.Remark = param.Remark;
                config.SubConfigs.Add(subConfig);
            }
            return config;
        }

        /// <summary>
        /// 将设备数据类实例转换成显示的配置类实例
        /// </summary>
        /// <param name="source">源参数source是ByteGroupDataParam类型的实例引用</param>
        /// <param name="dest">目标参数dest是ParameterConfig类型的实例引用</param>
        public void ConvertDeviceToDisplay(ByteGroupDataParam source, ParameterConfig dest) {
            // Only Value is refreshed on sub-configs that already exist, so dest must be a
            // GroupConfig such as one built by the overload above.
            var desDataParam = dest as GroupConfig;
            foreach(var pair in source.SubParams) {
                if(!(pair.Value is NumericalDataParam)) continue;
                var subParam = (NumericalDataParam)pair.Value;
                // The device URI takes the display config's host before comparing, so the two
                // sides match on everything except the host; device sub-items without a matching
                // entry are skipped.
                if(desDataParam.SubConfigs.Exists(x => subParam.Uri.ReplaceHost(x.Uri.Host) == x.Uri)) {
                    var desConfig = desDataParam.SubConfigs.Find(x => subParam.Uri.ReplaceHost(x.Uri.Host) == x.Uri);
                    desConfig.Value = subParam.DispValue;
                }
            }
        }

        /// <summary>
        /// 对应于显示数据变换成设备数据
        /// </summary>
        /// <param name="source">源参数的类型是ParameterConfig</param>
        /// <param name="dest">目标参数的类型是ByteGroupDataParam</param>
        public void ConvertDisplayValueToDevice(ParameterConfig source, ByteGroupDataParam dest) {
            var groupDataParam = source as GroupConfig;
            foreach( var config in groupDataParam.SubConfigs) {
                // Each display sub-config needs a device sub-item with the same URI apart from the
                // host, because First throws InvalidOperationException when none matches.
                DataParam subParam = dest.SubParams.Values.First(o => o.Uri.ReplaceHost(config.Uri.Host) == config.Uri);
                if (subParam is NumericalDataParam) {
                    NumericalConvert.GetInstance().ConvertDisplayValueToDevice(config, subParam as NumericalDataParam);
                }
            }
        }
        #endregion
        #region 数据模型方法
        /// <summary>
        /// 设置设备数据模型的数据设置动作
        /// </summary>
        /// <param name="source">源参数source是ByteGroupDataParam类型的实例引用</param>
        /// <param name="rawBytes">原始字节数组</param>
        public void SetDeviceRawData(ByteGroupDataParam source, Byte[] rawBytes) {
            var iValue = ConvertHelper.ParseIntVal(rawBytes, source.NeedBcd);
            foreach(var subParam in source.SubParams) {
                var bitsOffset = Math.Pow(10, subParam.Key * 2);
                // Key is the byte offset and Length the byte count. With iValue 123456, Key 1 and
                // Length 1: 123456 / 100 = 1234.56, modulo 100 gives 34.56, and the cast to long
                // leaves 34.
                var value = (long)((iValue / bitsOffset) % Math.Pow(10, subParam.Value.Length * 2));
                subParam.Value.SetSimpleValue(value);
                if(subParam.Value is NumericalDataParam) {
                    // The value just set is encoded by NumericalConvert and fed straight back into
                    // its SetDeviceRawData, so that converter applies its own handling to the new
                    // value.
                    var bytes = NumericalConvert.GetInstance().GetDeviceRawData(subParam.Value as NumericalDataParam);
                    NumericalConvert.GetInstance().SetDeviceRawData(subParam.Value as NumericalDataParam, bytes);
                }
            }
        }

        /// <summary>
        /// 获取设备数据模型的数据获取动作
        /// </summary>
        /// <param name="source">源参数source是ByteGroupDataParam类型的实例引用</param>
        public Byte[] GetDeviceRawData(ByteGroupDataParam source) {
            long iValue = 0;
            foreach(var subParam in source.SubParams) {
                // Inverse of SetDeviceRawData: value 56 at key 0 and value 34 at key 1 sum to 56 +
                // 3400 = 3456, which is then encoded into Length bytes.
                iValue += subParam.Value.GetSimpleValue()*(long)Math.Pow(10, subParam.Key * 2);
            }
            return ConvertHelper.GenerateIntArray(iValue, source.Length, source.NeedBcd);
        }
        #endregion
    }
}
