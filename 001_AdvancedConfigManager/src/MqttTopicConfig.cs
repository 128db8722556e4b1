/*
 * Maps device types to MQTT topics using the MqttTopicConfig entry of an XML resource file. Load
 * clears and refills a list of device types and a type-to-topic dictionary. ObtainMqttTopic then
 * answers lookups, falling back to the device type itself when no mapping exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace AdvancedConfigManager
{
    [Serializable]
    public class MqttTopicOption
    {
        [XmlAttribute(AttributeName = @"Version")]
        public string Version { get; set; }

        [XmlElement(ElementName = @"TopicMatch")]
        public List<TopicMatch> TopicMatches { get; set; }

        /// <summary>
        /// These defaults stand when the XML omits the Version attribute or has no TopicMatch
        /// elements.
        /// </summary>
        public MqttTopicOption()
        {
            Version = "1.0";
            TopicMatches = new List<TopicMatch>();
        }
    }

    //!匹配的主题
    [Serializable]
    public class TopicMatch
    {
        [XmlAttribute(AttributeName = @"DevType")]
        public string DevType { get; set; }

        [XmlAttribute(AttributeName = @"Topic")]
        public string Topic { get; set; }
        
    }
    
    //!设置的主题匹配
    public static class MqttTopicConfig
    {
        /// <summary>
        /// Keeps every DevType in file order, duplicates included, while TopicMatchDict keeps only
        /// the last topic given for a type.
        /// </summary>
        private static readonly List<string> DevTypes = new List<string>();
        private static readonly Dictionary<string, string> TopicMatchDict = new Dictionary<string, string>();

        public static void Load(string path)
        {
            DevTypes.Clear();
            TopicMatchDict.Clear();
            
            try
            {
                if (path == null || !File.Exists(path))
                {
                    return;
                }
                // Any read or parse failure lands in the empty catch, keeping whatever entries
                // were added before it.
                var options = ObjectXmlFile.Load<MqttTopicOption>(path, "MqttTopicConfig");
                options.TopicMatches.ForEach(
                    delegate(TopicMatch topicMatch)
                    {
                        DevTypes.Add(topicMatch.DevType);
                        TopicMatchDict[topicMatch.DevType] = topicMatch.Topic;
                    });
            }
            catch
            {
            }
            
        }

        //!获取设备类型列表
        public static List<string> ObtainDeviceTypes()
        {
            // Returns the stored list itself, so a later Load changes what callers hold, and any
            // edits callers make change the stored list.
            return DevTypes;
        }
        
        //!获取设备类型对应的主题
        public static string ObtainMqttTopic(string devType)
        {
            // Example: with DevType "A" mapped to "t1", "A" gives "t1", while an unmapped "B"
            // gives "B".
            if (TopicMatchDict.ContainsKey(devType))
            {
                return TopicMatchDict[devType];
            }
            return devType;
        }
    }
}
