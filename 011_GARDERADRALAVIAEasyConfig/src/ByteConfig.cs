/*
 * Describes a numeric parameter stored in the byte selected by Index, with limits, scaling and
 * formatting inherited from NumericalConfig.
 */
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 基于字节的数值型参数
    /// </summary>
    public class ByteConfig : NumericalConfig
    {
        /// <summary>
        /// 索引
        /// </summary>
        public int Index { get; set; }

        public ByteConfig(Uri uri)
            : base(uri)
        {
            // Default C-style format, turned into "{0:d}", so the byte prints as an integer.
            Format = "%d";
        }

        public override ParameterConfig Clone()
        {
            ByteConfig config = new ByteConfig(this.Uri);
            config.Index = Index;
            config.Min = Min;
            config.Max = Max;
            config.Multiplicator = Multiplicator;
            config.Step = Step;
            config.Unit = Unit;
            config.Format = Format;
            CopyConfigTo(config);
            return config;
        }

        public override void CloneConfigFrom(ParameterConfig sourceConfig)
        {
            base.CloneConfigFrom(sourceConfig);
            // If the source is not a ByteConfig, only the inherited fields are copied and Index
            // keeps its current value.
            var byteConfig = sourceConfig as ByteConfig;
            if (byteConfig != null)
            {
                this.Index = byteConfig.Index;
                NotifyPropertyChanged("Index");
            }
        }
    }
}
