/*
 * Describes an enumerated parameter held in the bit range StartIndex..EndIndex, with its candidate
 * values taken from EnumerableConfig. Clone returns a separate object that still shares the
 * Candidates dictionary, and CloneConfigFrom copies a source's settings into this instance,
 * raising notifications.
 */
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 针对位的枚举型参数
    /// </summary>
    public class BitsEnumerableConfig : EnumerableConfig
    {
        /// <summary>
        /// 起始索引
        /// </summary>
        public int StartIndex { get; set; }

        /// <summary>
        /// 结束索引
        /// </summary>
        public int EndIndex { get; set; }

        public BitsEnumerableConfig(Uri uri)
            : base(uri)
        {
        }

        public override ParameterConfig Clone()
        {
            BitsEnumerableConfig config = new BitsEnumerableConfig(this.Uri);
            config.StartIndex = StartIndex;
            config.EndIndex = EndIndex;
            config.Unit = Unit;
            config.NeedGrouping = NeedGrouping;
            // Assigns the reference, so adding or removing candidates on either object affects
            // both.
            config.Candidates = Candidates;
            CopyConfigTo(config);
            return config;
        }

        public override void CloneConfigFrom(ParameterConfig sourceConfig)
        {
            // Common fields, Unit, NeedGrouping and Candidates are copied first; a source of
            // another type leaves the indices unchanged.
            base.CloneConfigFrom(sourceConfig);
            var constConfig = sourceConfig as BitsEnumerableConfig;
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
