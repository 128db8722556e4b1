/*
 * Describes a parameter whose value is chosen from Candidates, a map from numeric key to display
 * text, with an optional unit and a grouping flag. Clone returns a new object that shares the
 * Candidates dictionary, and CloneConfigFrom copies another EnumerableConfig's settings in place.
 */
using System;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 枚举型参数配置
    /// </summary>
    public class EnumerableConfig : ParameterConfig
    {
        /// <summary>
        /// 候选列表
        /// </summary>
        public Dictionary<Int64, string> Candidates { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 是否需要分组（频繁切换页面的别名，框架会在识别不同枚举值对应的含义后，自动分组。如果GUI显示器支持这样功能才设置该属性为true）
        /// </summary>
        public bool NeedGrouping { get; set; }

        public EnumerableConfig(Uri uri)
            : base(uri)
        {
            // Starts empty rather than null, so lookups on a fresh config need no null check.
            Candidates = new Dictionary<long, string>();
        }

        public override ParameterConfig Clone()
        {
            EnumerableConfig config = new EnumerableConfig(this.Uri);
            config.Unit = Unit;
            config.NeedGrouping = NeedGrouping;
            config.Candidates = Candidates;
            CopyConfigTo(config);
            return config;
        }

        public override void CloneConfigFrom(ParameterConfig sourceConfig)
        {
            // Common fields and Value are copied first; a source that is not an EnumerableConfig
            // stops there.
            base.CloneConfigFrom(sourceConfig);
            var enumberableConfig = sourceConfig as EnumerableConfig;
            if (enumberableConfig != null)
            {
                this.Unit = enumberableConfig.Unit;
                NotifyPropertyChanged("Unit");
                this.NeedGrouping = enumberableConfig.NeedGrouping;
                NotifyPropertyChanged("NeedGrouping");
                this.Candidates = enumberableConfig.Candidates;
                NotifyPropertyChanged("Candidates");
            }
        }
    }
}
