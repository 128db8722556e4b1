/*
 * Holds OEM options for XmlSerializer: NickDeviceType pairs ints with strings, and ShowBrand,
 * which defaults to true, is written as a "1"/"0" element.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace IxvaRix.Base.Entity
{
    [Serializable]
    public class OemSettings
    {
        public OemSettings()
        {
            NickDeviceType = new List<KeyValueElement<int, string>>();
            ShowBrand = true;
        }

        public List<KeyValueElement<int, string>> NickDeviceType { get; set; }

        [XmlIgnore]
        public bool ShowBrand { get; set; }

        [XmlElement("ShowBrand")]
        public string ShowBrandSerialize
        {
            get { return ShowBrand ? "1" : "0"; }
            set
            {
                // XmlConvert.ToBoolean accepts "1", "0", "true" or "false", and any other text
                // throws FormatException, which fails deserialization.
                ShowBrand = XmlConvert.ToBoolean(value);
            }
        }
    }
}
