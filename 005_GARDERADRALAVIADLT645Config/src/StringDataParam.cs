/*
 * Extends DataParam with string settings: a maximum length, an encoding name and a list of allowed
 * characters.
 */
using System.Collections.Generic;
using GARDERA.DRALAVIA.EasyConfig;


namespace GARDERA.DRALAVIA.DLT645Config
{
    public class StringDataParam : DataParam
    {
        public int MaxLen
        {
            get;
            set;
        }

        public string Encoding
        {
            get;
            set;
        }

        public List<char> ValidCharacters
        {
            get;
            set;
        }

        /// <summary>
        /// MaxLen stays 0 and Encoding stays null until set, while ValidCharacters starts as an
        /// empty list.
        /// </summary>
        public StringDataParam(int indentifier, int length, AccessAuthority authority, bool needBcd) : base(indentifier, length, authority, needBcd)
        {
            this.ValidCharacters = new List<char>();
        }
    }
}
