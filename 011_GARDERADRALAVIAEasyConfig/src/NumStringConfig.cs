/*
 * Describes a parameter holding a digit string in a given base, with a maximum length, a padding
 * character and a count of characters per bus register. Clone copies every setting into a new
 * object, and CloneConfigFrom copies them in place, announcing each one.
 */
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 数字型参数配置
    /// </summary>
    public class NumStringConfig : ParameterConfig
    {
        /// <summary>
        /// 数字类型的基数（2/8/10/16）
        /// </summary>
        public int NumberBase { get; set;}
        /// <summary>
        /// 最大长度
        /// </summary>
        public int MaxLen { get; set; }
        /// <summary>
        /// 填充字符
        /// </summary>
        public char PaddingCharacter { get; set; }
        /// <summary>
        /// 每个总线寄存器的字符数
        /// </summary>
        public int CharactersPerReg { get; set; }

        public NumStringConfig(Uri uri)
            : base(uri)
        {
            // Defaults to 16; the other settings keep their type defaults of 0 and '\0'.
            NumberBase = 16;
        }

        public override ParameterConfig Clone()
        {
            NumStringConfig config = new NumStringConfig(this.Uri);
            config.NumberBase = NumberBase;
            config.MaxLen = MaxLen;
            config.PaddingCharacter = PaddingCharacter;
            config.CharactersPerReg = CharactersPerReg;
            CopyConfigTo(config);
            return config;
        }

        public override void CloneConfigFrom(ParameterConfig sourceConfig)
        {
            // Inherited fields and Value come first; a source that is not a NumStringConfig leaves
            // the four digit-string settings as they were.
            base.CloneConfigFrom(sourceConfig);
            var numStrConfig = sourceConfig as NumStringConfig;
            if (numStrConfig != null)
            {
                this.NumberBase = numStrConfig.NumberBase;
                NotifyPropertyChanged("NumberBase");
                this.MaxLen = numStrConfig.MaxLen;
                NotifyPropertyChanged("MaxLen");
                this.PaddingCharacter = numStrConfig.PaddingCharacter;
                NotifyPropertyChanged("PaddingCharacter");
                this.CharactersPerReg = numStrConfig.CharactersPerReg;
                NotifyPropertyChanged("CharactersPerReg");
            }
        }
    }
}
