/*
 * Describes a switch parameter: texts for the on and off states, a map from bit index to function
 * text, and a display style. MaxBitIndex reports the highest mapped bit. Clone shares BitFunction
 * with the copy, and CloneConfigFrom copies the four settings in place with notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 开关定义，一个总线数据（五）字节内包含的与位有关的开关量
    /// </summary>
    public class StateConfig : ParameterConfig
    {
        /// <summary>
        /// 开启状态的文字说明，单信号量。对于多信号量，某位为1输出时，小于16bit，如果大于16bit，此处为设置信号量数量。
        /// 如果只有一个bit，对应的文字说明1-开启，0-关闭,1：最后结果是开启。
        /// </summary>
        public string StateOnDesc { get; set; }

        /// <summary>
        /// 关闭状态的文字说明，只针对单信号量。对于多信号量，某位为1输出时，小于16bit，如果大于16bit，此处为设置信号量起始编号
        /// </summary>
        public string StateOffDesc { get; set; }

        /// <summary>
        /// 位功能定义，为Dictionary结构，其中Key为位序号，Value为该位的功能文字描述，位序号从0开始起计。
        /// 对于单信号量和多信号量，此处为设置开关位数对应的描述内容， 只设置描述内容的实际数量（如果设置的描述内容数量少于要求的实际数量，剩下的补充为空）
        /// </summary>
        public Dictionary<long, string> BitFunction { get; set; }

        /// <summary>
        /// 设置的位功能定义的最大的key对应的bit索引
        /// </summary>
        public int MaxBitIndex
        {
            get
            {
                // Example: keys {0, 3, 7} give 7. An empty BitFunction, as after construction,
                // makes Max() throw InvalidOperationException.
                return (int)BitFunction.Keys.Max();
            }
        }

        /// <summary>
        /// 开关的图形化显示形式，部分界面显示控件支持的支持功能（默认的用文本显示，1和0分别代表开和关）。
        /// 拓展用容器，方便后续支持图形化形式
        /// </summary>
        public string DisplayStyle { get; set; }

        public StateConfig(Uri uri)
            : base(uri)
        {
            // Empty rather than null, so lookups work at once, though MaxBitIndex still needs at
            // least one entry.
            BitFunction = new Dictionary<long, string>();
        }

        public override ParameterConfig Clone()
        {
            StateConfig config = new StateConfig(this.Uri);
            config.StateOnDesc = StateOnDesc;
            config.StateOffDesc = StateOffDesc;
            // Reference copy: the clone and the original share one dictionary of bit texts.
            config.BitFunction = BitFunction;
            config.DisplayStyle = DisplayStyle;
            CopyConfigTo(config);
            return config;
        }

        public override void CloneConfigFrom(ParameterConfig sourceConfig)
        {
            // Common fields and Value are copied first; a source that is not a StateConfig leaves
            // the switch settings unchanged.
            base.CloneConfigFrom(sourceConfig);
            var constConfig = sourceConfig as StateConfig;
            if (constConfig != null)
            {
                this.StateOnDesc = constConfig.StateOnDesc;
                NotifyPropertyChanged("StateOnDesc");
                this.StateOffDesc = constConfig.StateOffDesc;
                NotifyPropertyChanged("StateOffDesc");
                this.BitFunction = constConfig.BitFunction;
                NotifyPropertyChanged("BitFunction");
                this.DisplayStyle = constConfig.DisplayStyle;
                NotifyPropertyChanged("DisplayStyle");
            }
        }
    }
}
