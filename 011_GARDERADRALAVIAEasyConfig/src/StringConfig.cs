/*
 * Describes a text parameter with length limits in characters and in bytes, lists of allowed and
 * forbidden characters, padding, characters per bus register and an encoding name. Clone gives a
 * new object that shares both character lists, and CloneConfigFrom copies every setting in place,
 * announcing each one.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 字符串型参数
    /// </summary>
    public class StringConfig : ParameterConfig
    {
        /// <summary>
        /// 字符串最大长度
        /// </summary>
        public int MaxLen { get; set; }
        /// <summary>
        /// 字符串最大字节数
        /// </summary>
        public int MaxByteLen { get; set; }
        /// <summary>
        /// 只能包含这些字符
        /// </summary>
        public List<char> ValidCharacters { get; set; }
        /// <summary>
        /// 不能包含这些字符
        /// </summary>
        public List<char> IllegalCharacters { get; set; }
        /// <summary>
        /// 填充字符
        /// </summary>
        public char PaddingCharacter { get; set; }
        /// <summary>
        /// 每个总线寄存器包含的字符数
        /// </summary>
        public int CharactersPerReg { get; set; }
        /// <summary>
        /// 字符编码
        /// </summary>
        public string Encoding { get; set; }

        public StringConfig(Uri uri)
            : base(uri)
        {
            // Both lists start empty rather than null. MaxByteLen starts at 0, MaxLen and
            // CharactersPerReg keep their default of 0, and Encoding stays null.
            ValidCharacters = new List<char>();
            IllegalCharacters = new List<char>();
            MaxByteLen = 0;
        }

        public override ParameterConfig Clone()
        {
            StringConfig config = new StringConfig(this.Uri);

            config.MaxLen = MaxLen;
            config.MaxByteLen = MaxByteLen;
            // ValidCharacters and IllegalCharacters are assigned by reference, so adding a
            // character to one object's list also changes the other's.
            config.ValidCharacters = ValidCharacters;
            config.IllegalCharacters = IllegalCharacters;
            config.PaddingCharacter = PaddingCharacter;
            config.CharactersPerReg = CharactersPerReg;
            config.Encoding = Encoding;
            CopyConfigTo(config);
            return config;
        }

        public override void CloneConfigFrom(ParameterConfig sourceConfig)
        {
            // Inherited fields and Value are copied before the string settings; a source of
            // another type stops after that step.
            base.CloneConfigFrom(sourceConfig);
            var strConfig = sourceConfig as StringConfig;
            if (strConfig != null)
            {
                this.MaxLen = strConfig.MaxLen;
                NotifyPropertyChanged("MaxLen");
                this.MaxByteLen = strConfig.MaxByteLen;
                NotifyPropertyChanged("MaxByteLen");
                // Shares the source's list instances, as Clone does.
                this.ValidCharacters = strConfig.ValidCharacters;
                NotifyPropertyChanged("ValidCharacters");
                this.IllegalCharacters = strConfig.IllegalCharacters;
                NotifyPropertyChanged("IllegalCharacters");
                this.PaddingCharacter = strConfig.PaddingCharacter;
                NotifyPropertyChanged("PaddingCharacter");
                this.CharactersPerReg = strConfig.CharactersPerReg;
                NotifyPropertyChanged("CharactersPerReg");
                this.Encoding = strConfig.Encoding;
                NotifyPropertyChanged("Encoding");
            }
        }
    }
}
