/*
 * Describes an enumerated parameter stored in the byte at Index. Clone shares the Candidates
 * dictionary with the copy, and CloneConfigFrom copies settings in place with notifications.
 */
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 针对一个字节的枚举型参数
    /// </summary>
    public class ByteEnumerableConfig : EnumerableConfig
    {
        /// <summary>
        /// 索引
        /// </summary>
        public int Index { get; set; }
        public ByteEnumerableConfig(Uri uri)
            : base(uri)
        {
        }

        public override ParameterConfig Clone()
        {
            ByteEnumerableConfig config = new ByteEnumerableConfig(this.Uri);
            config.Index = Index;
            config.Unit = Unit;
            config.NeedGrouping = NeedGrouping;
            // Shared reference: the copy and the original see the same candidate entries.
            config.Candidates = Candidates;
            CopyConfigTo(config);
            return config;
        }

        public override void CloneConfigFrom(ParameterConfig sourceConfig)
        {
            base.CloneConfigFrom(sourceConfig);
            // A source of another type leaves Index untouched after the inherited copy.
            var byteConfig = sourceConfig as ByteEnumerableConfig;
            if (byteConfig != null)
            {
                this.Index = byteConfig.Index;
                NotifyPropertyChanged("Index");
            }
        }
    }
}
