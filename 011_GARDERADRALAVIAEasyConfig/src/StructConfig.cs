/*
 * Describes a parameter whose layout is named by StructType. Clone and CloneConfigFrom copy that
 * name along with the common fields.
 */
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 结构型参数
    /// </summary>
    public class StructConfig : ParameterConfig
    {
        /// <summary>
        /// 结构体类型名称，类型名称定义的基本上可以和字节流对应起来
        /// </summary>
        public string StructType { get; set; }

        public StructConfig(Uri uri)
            : base(uri)
        { }

        public override ParameterConfig Clone()
        {
            StructConfig config = new StructConfig(this.Uri);
            config.StructType = StructType;
            CopyConfigTo(config);
            return config;
        }

        public override void CloneConfigFrom(ParameterConfig sourceConfig)
        {
            base.CloneConfigFrom(sourceConfig);
            // A source that is not a StructConfig transfers only the common fields and Value.
            var constConfig = sourceConfig as StructConfig;
            if (constConfig != null)
            {
                this.StructType = constConfig.StructType;
                NotifyPropertyChanged("StructType");
            }
        }
    }
}
