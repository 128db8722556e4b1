/*
 * Describes a numeric parameter occupying the bit range StartIndex..EndIndex of a bus value, with
 * limits, scaling and formatting inherited from NumericalConfig. Clone builds a separate copy,
 * while CloneConfigFrom overwrites this instance in place and raises property notifications as it
 * copies.
 */
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 基于位的数值型参数
    /// </summary>
    public class BitsConfig : NumericalConfig
    {
        /// <summary>
        /// 起始索引（低位索引为0）
        /// </summary>
        public int StartIndex { get; set; }

        /// <summary>
        /// 结束索引（高位索引为SIZE-1）
        /// </summary>
        public int EndIndex { get; set; }
        public BitsConfig(Uri uri)
            : base(uri)
        {
            // The C-style "%d" becomes "{0:d}" in NumericalConfig, so values print as integers.
            Format = "%d";
        }

        public override ParameterConfig Clone()
        {
            BitsConfig config = new BitsConfig(this.Uri);
            config.StartIndex = StartIndex;
            config.EndIndex = EndIndex;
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
            // The base call copies the common fields, the numeric settings and Value before the
            // bit indices are copied.
            base.CloneConfigFrom(sourceConfig);
            var constConfig = sourceConfig as BitsConfig;
            if (constConfig != null)
            {
                this.StartIndex = constConfig.StartIndex;
                NotifyPropertyChanged("StartIndex");
                this.EndIndex = constConfig.EndIndex;
                NotifyPropertyChanged("EndIndex");
            }
        }
    }
}
