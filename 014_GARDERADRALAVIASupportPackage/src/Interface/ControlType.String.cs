/*
 * Text field node. MaxLen, MaxByteLen, DefaultValue, CharactersPerReg and PaddingCharacter are
 * kept as given, and IllegalCharacters and ValidCharacters hold character lists. Code and Encode
 * both default to "ASCII" in the parameterless constructor, and the full constructor takes encode
 * as an optional last argument with the same default. Clone copies IllegalCharacters into a new
 * list and clones each child, while ValidCharacters is shared with the original. SetValue returns
 * false and GetValStr returns an empty string.
 */
using System;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.SupportPackage.Interface
{
    

   
    /// <summary>
    /// 字符型
    /// </summary>
    public class StringContent : ConfigContentBase
    {
        public int MaxLen { get; set; }

        public int MaxByteLen { get; set; }// 最大字符串byte

        public string DefaultValue { get; set; }
        public int CharactersPerReg { get; set; }
        public char PaddingCharacter { get; set; }
        public List<char> IllegalCharacters { get; set; }
        public List<char> ValidCharacters { get; set; }

        public string Code { get; set; }
        /// <summary>
        /// 数据编码方式：ASCII或者GBK
        /// </summary>
        public string Encode { get; set; }
        public StringContent()
        {
            Type = ConfigContentType.String;

            Code = "ASCII";
            Encode = "ASCII";
        }

        public StringContent(string name, string nameEn, string desc, RegisterBase reg, int maxLen, int maxByteLen,
            string defaultVal, int charactersPerReg, char paddingCharacter, List<char> illegalLst, List<char> validLst, string code, List<ConfigContentBase> childrenLst,
            byte hide = 0, string cmd = null, string encode="ASCII")
            : base(name, nameEn, desc, reg, childrenLst, hide, cmd)
        {
            Type = ConfigContentType.String;

            MaxLen = maxLen;
            MaxByteLen = maxByteLen;
            DefaultValue = defaultVal;
            CharactersPerReg = charactersPerReg;
            PaddingCharacter = paddingCharacter;
            IllegalCharacters = illegalLst;
            ValidCharacters = validLst;
            Code = code;
            Encode = encode;
        }
        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override ConfigContentBase Clone()
        {
            // IllegalCharacters must not be null, since ToArray is called on it. The copy gets its
            // own list, so adding a character to one node's list does not change the other's.
            List<char> illegalLst = new List<char>();
            illegalLst.AddRange(this.IllegalCharacters.ToArray());

            // ValidCharacters, unlike IllegalCharacters, is passed as the same list instance, so
            // both nodes see any change to it.
            ConfigContentBase model = new StringContent(Name, Name_En, Desc, Reg, MaxLen, MaxByteLen, DefaultValue, CharactersPerReg, PaddingCharacter,
                illegalLst, ValidCharacters, Code, new List<ConfigContentBase>(), Hide, Command, Encode);

            // Children are cloned one by one into the fresh list passed above, so the copy's
            // subtree is separate from the original's.
            foreach (var item in ChildrenLst)
            {
                model.ChildrenLst.Add(item.Clone());
            }
            return model;

        }


        /// <summary>
        /// 设置值
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override bool SetValue(byte[] data)
        {
            return false;
        }

        public override string GetValStr()
        {
            string str = "";
            return str;
        }
    }
}
