namespace GARDERA.DRALAVIA.EasyConfig
{
    using System.Xml.Serialization;

    /// <summary>
    ///     The customized character information.
    /// </summary>
    [XmlType("Character")]
    public class CustomizedCharacterInfo
    {
        #region Properties

        /// <summary>
        /// Gets or sets the index of the text in the text resource.
        /// </summary>
        [XmlAttribute("Index")]
        public int Index
        {
            // Position of the text in the text resource, as an XML attribute.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a character encoding of the Chinese character.
        /// </summary>
        [XmlAttribute("Encoding")]
        public CharacterEncoding Encoding
        {
            // The character's encoding, serialized as the Encoding attribute.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the character matrix of the characte.
        /// </summary>
        [XmlElement("Matrix")]
        public CharacterMatrix Matrix
        {
            // The character's dot matrix, serialized as a child Matrix element rather than an
            // attribute.
            get;
            set;
        }

        #endregion
    }
}
