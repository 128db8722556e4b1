/*
 * Defines the XML shape of an OEM configuration. The root carries a Version attribute and three
 * repeated element kinds: app name mappings, device type mappings, and the device types each type
 * matches. Because XmlElement is placed on List properties, each entry is written as a sibling
 * element straight under the root, with no wrapping element. Every type has a public parameterless
 * constructor, which XmlSerializer needs to create instances.
 */
using ExtensionService.Command;
using ExtensionService.Entity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ExtensionService
{
    /// <summary>
    /// OEM 配置类
    /// </summary>
    [Serializable]
    public class OemOption
    {
        /// <summary>
        /// OEM Config Version
        /// </summary>
        [XmlAttribute(AttributeName = "Version")]
        public string Version { get; set; }

        /// <summary>
        /// AppId 对应的应用名称
        /// </summary>
        [XmlElement(ElementName = "AppNameMapping")]
        public List<AppNameMapping> AppNameMappings { get; set; }

        /// <summary>
        /// 原始设备类型 -> 新的设备名称
        /// </summary>        
        [XmlElement(ElementName = "DevTypeMapping")]
        public List<DevTypeMapping> DevTypeMappings { get; set; }


        /// <summary>
        /// 匹配的设备类型
        /// </summary>
        [XmlElement(ElementName = "MatchDevType")]
        public List<MatchDevType> MatchDevTypes { get; set; }


        /// <summary>
        /// Constructor
        /// </summary>
        public OemOption()
        {
            // Defaults give a fresh instance version "1.0" and empty lists. Callers can then add
            // entries without null checks, and an unfilled instance serializes with no mapping
            // elements.
            this.Version = "1.0";
            this.AppNameMappings = new List<AppNameMapping>();
            this.DevTypeMappings = new List<DevTypeMapping>();
            this.MatchDevTypes = new List<MatchDevType>();
        }

        
    }
    /// <summary>
    ///  编号 对应的 名称
    /// </summary>
    [Serializable]
    public class AppNameMapping
    {
        /// <summary>
        /// Each AppNameMapping element pairs an OriginalName attribute with the NewName that
        /// replaces it.
        /// </summary>
        [XmlAttribute(AttributeName = "OriginalName")]
        public string OriginalName { get; set; }

        [XmlAttribute(AttributeName = "NewName")]
        public string NewName { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public AppNameMapping() { }
    }
    /// <summary>
    /// 原始设备类型 对应的 新的类型
    /// </summary>
    [Serializable]
    public class DevTypeMapping
    {
        /// <summary>
        /// Same pattern as AppNameMapping, but it maps an OriginalType attribute to a NewType.
        /// </summary>
        [XmlAttribute(AttributeName = "OriginalType")]
        public string OriginalType { get; set; }

        [XmlAttribute(AttributeName = "NewType")]
        public string NewType { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public DevTypeMapping() { }
    }

    /// <summary>
    /// 匹配设备类型
    /// </summary>
    [Serializable]
    public class MatchDevType
    {
        /// <summary>
        /// The source type is an attribute, while its matches are child elements.
        /// </summary>
        [XmlAttribute(AttributeName = "OriginalType")]
        public string OriginalType { get; set; }

        /// <summary>
        /// Every MatchType child holds one string. For example, two MatchType children under one
        /// element give a list of two.
        /// </summary>
        [XmlElement(ElementName = "MatchType")]
        public List<string> MatchTypes { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public MatchDevType() {
            // The list starts empty, so a MatchDevType without children still has a usable list.
            this.MatchTypes = new List<string>();
        }
    }
}
