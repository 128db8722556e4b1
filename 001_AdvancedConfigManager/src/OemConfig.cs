/*
 * Applies OEM renaming and device-type matching rules read from XML resource entries.
 * OemConfig.Load turns its entry into three dictionaries: app-name renames, device-type renames,
 * and a reverse table from each alternative type to its original type. Its query methods then
 * translate names in either direction and test whether two types match. DevTypeMatchConfig.Load
 * builds a TypeMatchInfo per type, and its delimiter lists are what OemConfig.DevTypeMatches takes
 * as input. Both loaders swallow every failure, after which lookups return the input unchanged or
 * false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace AdvancedConfigManager
{
    //!Oem配置
    [Serializable]
    public class OemOption
    {
        [XmlAttribute(AttributeName = @"Version")]
        public string Version { get; set; }

        [XmlElement(ElementName = @"AppNameMapping")]
        public List<AppNameMapping> AppNameMappings { get; set; }

        [XmlElement(ElementName = @"DevTypeMapping")]
        public List<DevTypeMapping> DevTypeMappings { get; set; }
        
        [XmlElement(ElementName = @"MatchDevType")]
        public List<MatchDevType> MatchDevTypes { get; set; }

        /// <summary>
        /// Lists start empty, so an entry without these elements still gives OemConfig.Load valid
        /// collections for ForEach and Count. Version reads "1.0" if its attribute is absent.
        /// </summary>
        public OemOption()
        {
            Version = "1.0";
            AppNameMappings = new List<AppNameMapping>();
            DevTypeMappings = new List<DevTypeMapping>();
            MatchDevTypes = new List<MatchDevType>();
        }
    }

    //!应用名称映射
    [Serializable]
    public class AppNameMapping
    {
        [XmlAttribute(AttributeName = @"OriginalName")]
        public string OriginalName { get; set; }

        [XmlAttribute(AttributeName = @"NewName")]
        public string NewName { get; set; }

    }

    //!设备类型名称映射
    [Serializable]
    public class DevTypeMapping
    {
        [XmlAttribute(AttributeName = @"OriginalType")]
        public string OriginalType { get; set; }

        [XmlAttribute(AttributeName = @"NewType")]
        public string NewType { get; set; }
        
    }
    
    //!设备类型匹配
    [Serializable]
    public class MatchDevType
    {
        [XmlAttribute(AttributeName = @"OriginalType")]
        public string OriginalType { get; set; }

        /// <summary>
        /// Each MatchType element becomes one alternative type name that should match OriginalType.
        /// </summary>
        [XmlElement(ElementName = @"MatchType")]
        public List<string> MatchTypes { get; set; }

        public MatchDevType()
        {
            MatchTypes = new List<string>();
        }
    }
    
    
    //!Oem配置工厂
    public static class OemConfig
    {
        private static readonly Dictionary<string, string> AppNameMappings = new Dictionary<string, string>(); //!应用名称映射
        private static readonly Dictionary<string, string> DevTypeMappings = new Dictionary<string, string>(); //!设备类型名称映射
        /// <summary>
        /// Keyed by alternative type and valued by its OriginalType, the reverse of how the XML
        /// nests them.
        /// </summary>
        private static readonly Dictionary<string, string> MatchDevTypes = new Dictionary<string, string>(); //!设备类型匹配

        /// <summary>
        /// Load never resets this, so an early return on a missing file keeps the previous value
        /// while the dictionaries are emptied.
        /// </summary>
        public static bool IsEnabled { get; private set; }
        private static readonly string OemDirName;//!Oem目录名称
        private static readonly string OrigionDirName;//!原始目录名称
        
        static OemConfig()
        {
            OemDirName = "ConfigAppData";
            OrigionDirName = "GARDERA";

            IsEnabled = false;
        }

        //!加载Xml
        public static void Load(string path)
        {
            AppNameMappings.Clear();
            DevTypeMappings.Clear();
            MatchDevTypes.Clear();
            
            try
            {
                if (path == null || !System.IO.File.Exists(path))
                {
                    return;
                }
                // Reads the entry keyed OemConfig; a failure at any point is swallowed and leaves
                // the entries added before it.
                var options = ObjectXmlFile.Load<OemOption>(path, "OemConfig");
                options.AppNameMappings.ForEach(
                    delegate(AppNameMapping appName)
                    {
                        // A later mapping with the same OriginalName overwrites an earlier one.
                        AppNameMappings[appName.OriginalName] = appName.NewName;
                    });
                options.DevTypeMappings.ForEach(
                    delegate(DevTypeMapping devType)
                    {
                        DevTypeMappings[devType.OriginalType] = devType.NewType;
                    });
                options.MatchDevTypes.ForEach(
                    delegate(MatchDevType matchDev)
                    {
                        // 将xml中独立的匹配列表转为字典进行匹配
                        matchDev.MatchTypes.ForEach(
                            delegate(string devType)
                            {
                                // Example: OriginalType "A" with MatchTypes "A1" and "A2" stores
                                // A1→A and A2→A. If one alternative appears under two originals,
                                // the later original wins.
                                MatchDevTypes[devType] = matchDev.OriginalType;
                            });
                    });

                // The first two tests count XML entries, but the third counts the built
                // dictionary, so it reflects distinct alternative types rather than MatchDevType
                // elements.
                IsEnabled = (options.AppNameMappings.Count > 0
                             || options.DevTypeMappings.Count > 0
                             || MatchDevTypes.Count > 0);
            }
            catch
            {
            }
            
        }
            
        //!匹配应用名称
        public static bool AppNameMatches(string appName, string matchName)
        {
            // True when the names are equal or when matchName is an original name renamed to
            // appName. With "Old"→"New", AppNameMatches("New","Old") is true and
            // AppNameMatches("Old","New") is false.
            if (appName == matchName)
            {
                return true;
            }

            if (AppNameMappings.ContainsKey(matchName)
                && AppNameMappings[matchName] == appName)
            {
                return true;
            }

            return false;
        }
        
        //!获取应用名称对应的新的应用名称
        public static string ObtainNewAppName(string oldName)
        {
            // Unmapped names come back unchanged, including when nothing is loaded. ContainsKey
            // throws on null here, whereas ObtainMappingDevType checks for null first.
            if (AppNameMappings.ContainsKey(oldName))
            {
                return AppNameMappings[oldName];
            }

            return oldName;
        }
        
        //!获取设备类型对应的映射设备类型
        public static string ObtainMappingDevType(string devType)
        {
            if (devType != null && DevTypeMappings.ContainsKey(devType))
            {
                return DevTypeMappings[devType];
            }

            return devType;
        }

        //!获取设备类型对应的原始设备类型
        public static string ObtainOriginalDevType(string devType)
        {
            // Linear reverse lookup. If several originals map to the same new type, whichever the
            // dictionary enumerates first is returned; unmapped types come back unchanged.
            foreach (var entry in DevTypeMappings)
            {
                if (entry.Value == devType)
                {
                    return entry.Key;
                }
            }

            return devType;
        }

        //!匹配设备类型
        public static bool DevTypeMatches(string devType, string matchType, List<string> delimitersOfAdditionalInfo)
        {
            if (devType == matchType)
            {
                return true;
            }
            
            // Covers devType being an alternative name whose original is matchType.
            if (MatchDevTypes.ContainsKey(devType) && MatchDevTypes[devType] == matchType)
            {
                return true;
            }

            // 存在附加信息时需要进行匹配
            if (delimitersOfAdditionalInfo != null)
            {
                // Prefix match for types that carry extra info after a delimiter. Example: devType
                // "X" with delimiter "-" matches "X-01"; if "X" is an alternative of "Y", "Y-01"
                // matches too.
                foreach (var delimiter in delimitersOfAdditionalInfo)
                {
                    if (matchType.StartsWith(devType + delimiter) || 
                        ( MatchDevTypes.ContainsKey(devType) && matchType.StartsWith(MatchDevTypes[devType] + delimiter)))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        
        
        //!获取基础目录名称
        public static string GetBaseDirName()
        {
            // Picks the OEM directory name whenever any OEM rule was loaded, and the default name
            // otherwise.
            return IsEnabled ? OemDirName : OrigionDirName;
        }
        
    }    

    //!设备类型匹配配置
    [Serializable]
    public class DevTypeMatchOption
    {
        [XmlAttribute(AttributeName = @"Version")]
        public string Version { get; set; }

        [XmlElement(ElementName = @"TypeMatch")]
        public List<TypeMatch> TypeMatches { get; set; }

        public DevTypeMatchOption()
        {
            Version = "1.0";
            TypeMatches = new List<TypeMatch>();
        }
    }

    //!类型匹配
    [Serializable]
    public class TypeMatch
    {
        [XmlAttribute(AttributeName = @"DevType")]
        public string DevType { get; set; }

        [XmlElement(ElementName = @"AdditionalInfo")]
        public TypeAdditionalInfo TypeAdditionalInfo { get; set; }

        [XmlElement(ElementName = @"MatchType")]
        public List<string> MatchTypes { get; set; }

        public TypeMatch()
        {
            MatchTypes = new List<string>();
        }
    }

    //!附加信息
    [Serializable]
    public class TypeAdditionalInfo
    {
        [XmlElement(ElementName = @"Delimiter")]
        public List<string> Delimiters { get; set; }

        public TypeAdditionalInfo()
        {
            Delimiters = new List<string>();
        }
    }

    //!设备类型匹配配置
    public static class DevTypeMatchConfig
    {
        private static readonly Dictionary<string, TypeMatchInfo> TypeMatchDict = new Dictionary<string, TypeMatchInfo>();

        // 读取XML中的设备类型匹配设置
        public static void Load(string path)
        {
            TypeMatchDict.Clear();
            
            try
            {
                if (path == null || !System.IO.File.Exists(path))
                {
                    return;
                }

                var options = ObjectXmlFile.Load<DevTypeMatchOption>(path, "DevTypeMatchConfig");
                options.TypeMatches.ForEach(
                delegate(TypeMatch typeMatch)
                {
                    var match = new TypeMatchInfo();
                    // An AdditionalInfo element marks the type as carrying extra info even if it
                    // lists no Delimiter; in that case no prefix match can succeed.
                    if (typeMatch.TypeAdditionalInfo != null)
                    {
                        match.HasAdditionalInfo = true;
                        match.DelimitersOfAdditionalInfo.AddRange(typeMatch.TypeAdditionalInfo.Delimiters);
                    }
                    match.MatchTypes.AddRange(typeMatch.MatchTypes);

                    // A repeated DevType replaces the earlier entry instead of merging with it.
                    TypeMatchDict[typeMatch.DevType] = match;
                });
            }
            catch
            {
            }

        }
        
        //!获取设备类型附加信息的分隔符
        public static List<string> ObtainDelimitersOfAdditionalInfo(string devType)
        {
            if (TypeMatchDict.ContainsKey(devType))
            {
                // Returns the stored list itself. For unknown types the result is null, which
                // OemConfig.DevTypeMatches treats as having no delimiters.
                return TypeMatchDict[devType].DelimitersOfAdditionalInfo;
            }
            
            return null;
        }
        
        //!匹配设备类型
        public static bool DevTypeMatches(string devType, string matchType)
        {
            // Tests run in order: equality, then a listed MatchType, then devType plus a delimiter
            // as a prefix of matchType. Unlike OemConfig.DevTypeMatches, only devType itself is
            // tried as the prefix.
            if (devType == matchType)
            {
                return true;
            }

            if (TypeMatchDict.ContainsKey(devType))
            {
                var match = TypeMatchDict[devType];
                if (match.MatchTypes.Contains(matchType))
                {
                    return true;
                }

                // 存在附加信息时需要进行匹配
                if (match.HasAdditionalInfo)
                {
                    foreach (var delimiter in match.DelimitersOfAdditionalInfo)
                    {
                        if (matchType.StartsWith(devType + delimiter))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
        
        
    }  

    /// <summary>
    /// Per-type rule built by DevTypeMatchConfig.Load. The constructor creates both lists, so the
    /// AddRange calls there always have a target.
    /// </summary>
    public class TypeMatchInfo
    {
        //!存在附加信息
        public bool HasAdditionalInfo { get; set; }

        //!附加信息分隔符
        public List<string> DelimitersOfAdditionalInfo { get; set; }

        //!匹配列表
        public List<string> MatchTypes { get; set; }

        public TypeMatchInfo()
        {
            HasAdditionalInfo = false;
            DelimitersOfAdditionalInfo = new List<string>();
            MatchTypes = new List<string>();
        }
    }
}
