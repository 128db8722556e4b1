/*
 * A group of children treated as one vector; it reuses GroupConfig's copying, comparison and
 * relocation.
 */
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 矢量参数，一般用于同一类参数的连续排列，访问时支持一次性将这些参数数据全部读出
    /// </summary>
    public class VectorConfig : GroupConfig
    {
        public VectorConfig(Uri uri)
            : base(uri)
        { }

        public override ParameterConfig Clone()
        {
            // Overridden so the copy is a VectorConfig; the children are cloned one by one.
            VectorConfig config = new VectorConfig(this.Uri);
            for (int i = 0; i < SubConfigs.Count; i++)
            {
                config.SubConfigs.Add(SubConfigs[i].Clone());
            }
            CopyConfigTo(config);
            return config;
        }
    }
}
