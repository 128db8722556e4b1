/*
 * Holds two separate static settings stores that are filled from XML resource files: a set of
 * communication type names to hide, and the branding text for the application's about information.
 * Each Load reads a named entry from a resource file through ObjectXmlFile and swallows every
 * failure, so a missing or broken file leaves the defaults in place. Callers query the stores
 * afterwards. HideCommType tests membership, and the about getters return the configured text or
 * fall back to the value the caller passes in. Load must run before the queries for a file to have
 * any effect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace AdvancedConfigManager
{
    [Serializable]
    public class AboutOption
    {
        [XmlAttribute(AttributeName = @"Version")]
        public string Version { get; set; }

        //!应用名称
        [XmlElement(ElementName = @"AppName")]
        public string AppName { get; set; }
        
        //!英文应用名称
        [XmlElement(ElementName = @"AppEnName")]
        public string AppEnName { get; set; }
        
        //!应用版本
        [XmlElement(ElementName = @"AppVersion")]
        public string AppVersion { get; set; }    

        //!应用构建日期
        [XmlElement(ElementName = @"AppBuildDate")]
        public string AppBuildDate { get; set; }

        //!公司名称
        [XmlElement(ElementName = @"CompanyName")]
        public string CompanyName { get; set; }
        
        //!公司官网
        [XmlElement(ElementName = @"CompanyWebsite")]
        public string CompanyWebsite { get; set; }

    }
    
    [Serializable]
    public class CommTypeHideOption//通信类型隐藏
    {
        [XmlAttribute(AttributeName = @"Version")]
        public string Version { get; set; }

        [XmlElement(ElementName = @"CommType")]
        public List<CommType> CommTypes { get; set; }    
    }

    [Serializable]
    public class CommType
    {    
        [XmlAttribute(AttributeName = @"Name")]
        public string Name { get; set; }
    }
    
    //!通信类型隐藏配置
    public static class CommTypeHideConfig
    {        
        /// <summary>
        /// Used as a set: key and value are both the type name, so duplicate names in the file
        /// collapse into one entry.
        /// </summary>
        private static readonly Dictionary<string, string> CommTypeHiding = new Dictionary<string, string>();
        
        // 读取XML中的通信类型隐藏设置
        public static void Load(string path)
        {
            // Clearing first means a null path, a missing file or a failed read leaves nothing
            // hidden, rather than the names from the previous load.
            CommTypeHiding.Clear();

            try
            {
                if (path == null || !File.Exists(path))
                {
                    return;
                }

                // The path names a resource container; the XML comes from its entry keyed
                // CommTypeHideConfig.
                var options = ObjectXmlFile.Load<CommTypeHideOption>(path, "CommTypeHideConfig");
                // If one entry throws part way, for example a null Name used as a dictionary key,
                // the empty catch keeps the names added before it.
                options.CommTypes.ForEach(
                delegate(CommType commType)
                {
                    CommTypeHiding[commType.Name] = commType.Name;
                });
            }
            catch
            {
            }
        }
        
        //!查询通信类型是否需要隐藏
        public static bool HideCommType(string name)
        {
            // Exact, case-sensitive match; a null name makes ContainsKey throw.
            return CommTypeHiding.ContainsKey(name);
        }
    }
    
    // 软件关于的工厂类
    public static class AboutConfig
    {

        private static AboutOption AboutOptions;
        //!是否启用软件关于OEM
        private static bool EnableAboutOem;
        
        static AboutConfig()
        {
            EnableAboutOem = false;
            // Starting with an empty AboutOption means the getters never dereference null, even
            // when Load never succeeds.
            AboutOptions = new AboutOption();
        }
        
        // 加载软件关于设置
        public static void Load(string path)
        {
            // Unlike the other loaders, nothing is reset here: a missing file or a failed read
            // keeps the earlier state, and OEM mode turns on only after a successful read.
            try
            {
                if (path == null || !File.Exists(path))
                {
                    return;
                }
                var options = ObjectXmlFile.Load<AboutOption>(path, "SoftwareAboutConfig");
                AboutOptions = options;
                EnableAboutOem = true;
            }
            catch
            {
            }
        }
        
        // 获取应用名称
        public static string GetAppName(string name)
        {
            // Needs both OEM mode and a non-empty configured value; otherwise the caller's default
            // comes back. For example, GetAppName("Tool") returns "Tool" until a loaded file
            // supplies AppName.
            if (!EnableAboutOem || string.IsNullOrEmpty(AboutOptions.AppName))
            {
                return name;
            }
            return AboutOptions.AppName;
        }

        // 获取英文应用名称
        public static string GetEnAppName(string name)
        {
            if (!EnableAboutOem || string.IsNullOrEmpty(AboutOptions.AppEnName))
            {
                return name;
            }
            return AboutOptions.AppEnName;
        }
        
        // 获取应用版本
        public static string GetAppVersion(string name)
        {
            if (!EnableAboutOem || string.IsNullOrEmpty(AboutOptions.AppVersion))
            {
                return name;
            }
            return AboutOptions.AppVersion;
        }
        
        // 获取应用构建日期
        public static string GetAppBuildDate(string name)
        {
            if (!EnableAboutOem || string.IsNullOrEmpty(AboutOptions.AppBuildDate))
            {
                return name;
            }
            return AboutOptions.AppBuildDate;
        }

        // 获取公司名称
        public static string GetCompanyName(string name)
        {
            if (!EnableAboutOem || string.IsNullOrEmpty(AboutOptions.CompanyName))
            {
                return name;
            }
            return AboutOptions.CompanyName;
        }
        
        // 获取公司官网
        public static string GetCompanyWebsite(string name)
        {
            // Once OEM mode is on, the configured value is returned even when it is null or empty,
            // which is exactly the case DisableWebsite reports.
            if (!EnableAboutOem)
            {
                return name;
            }
            return AboutOptions.CompanyWebsite;
        }
        
        // 是否禁用软件关于中公司官网按钮
        public static bool DisableWebsite()
        {
            // True only when OEM data is loaded and has no website; with OEM mode off the caller's
            // own website stays available.
            return EnableAboutOem && string.IsNullOrEmpty(AboutOptions.CompanyWebsite);
        }
    }
}
