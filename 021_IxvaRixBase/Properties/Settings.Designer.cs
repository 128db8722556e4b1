// Application settings the code reads (Settings.Default / DriverSingleSettings.Default); defaults are plain values.
namespace IxvaRix.Base.Properties
{
    [global::System.Configuration.SettingsProvider(typeof(global::System.Configuration.LocalFileSettingsProvider))]
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("EasyCom")]
        public string AppId
        {
            get { return (string)this["AppId"]; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("LORRETOR-EasyCom")]
        public string AppName
        {
            get { return (string)this["AppName"]; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("Communication configuration tool")]
        public string AppDescrible
        {
            get { return (string)this["AppDescrible"]; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("{0}.{1}.{2}")]
        public string AppVersion
        {
            get { return (string)this["AppVersion"]; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("Build {0}.{1}")]
        public string AppBuildInfo
        {
            get { return (string)this["AppBuildInfo"]; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("Copyright (C) {0}")]
        public string AppCopyright
        {
            get { return (string)this["AppCopyright"]; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("GARDERA")]
        public string AppPublisher
        {
            get { return (string)this["AppPublisher"]; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("https://gardera.example")]
        public string AppPublisherURL
        {
            get { return (string)this["AppPublisherURL"]; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("1")]
        public byte MajorVersion
        {
            get { return (byte)this["MajorVersion"]; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("0")]
        public byte MinorVersion
        {
            get { return (byte)this["MinorVersion"]; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("0")]
        public byte Revision
        {
            get { return (byte)this["Revision"]; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("1")]
        public int AppBuildSerialNumber
        {
            get { return (int)this["AppBuildSerialNumber"]; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("True")]
        public bool UsingChinese
        {
            get { return (bool)this["UsingChinese"]; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("False")]
        public bool UsingEnglish
        {
            get { return (bool)this["UsingEnglish"]; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("True")]
        public bool NeededDotNETFramework
        {
            get { return (bool)this["NeededDotNETFramework"]; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("GARDERA")]
        public string CompanyName
        {
            get { return (string)this["CompanyName"]; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("help.chm")]
        public string HelpDocumentName
        {
            get { return (string)this["HelpDocumentName"]; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("Help")]
        public string HelpDocumentPath
        {
            get { return (string)this["HelpDocumentPath"]; }
        }
    }

    [global::System.Configuration.SettingsProvider(typeof(global::System.Configuration.LocalFileSettingsProvider))]
    public sealed partial class DriverSingleSettings : global::System.Configuration.ApplicationSettingsBase
    {
        private static DriverSingleSettings defaultInstance = (DriverSingleSettings)global::System.Configuration.ApplicationSettingsBase.Synchronized(new DriverSingleSettings());

        public static DriverSingleSettings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("Driver")]
        public string AppId
        {
            get { return (string)this["AppId"]; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("LORRETOR-Driver")]
        public string AppName
        {
            get { return (string)this["AppName"]; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("Driver configuration tool")]
        public string AppDescrible
        {
            get { return (string)this["AppDescrible"]; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("{0}.{1}.{2}")]
        public string AppVersion
        {
            get { return (string)this["AppVersion"]; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("Build {0}.{1}")]
        public string AppBuildInfo
        {
            get { return (string)this["AppBuildInfo"]; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("Copyright (C) {0}")]
        public string AppCopyright
        {
            get { return (string)this["AppCopyright"]; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("GARDERA")]
        public string AppPublisher
        {
            get { return (string)this["AppPublisher"]; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("https://gardera.example")]
        public string AppPublisherURL
        {
            get { return (string)this["AppPublisherURL"]; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("1")]
        public byte MajorVersion
        {
            get { return (byte)this["MajorVersion"]; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("0")]
        public byte MinorVersion
        {
            get { return (byte)this["MinorVersion"]; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("0")]
        public byte Revision
        {
            get { return (byte)this["Revision"]; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("1")]
        public int AppBuildSerialNumber
        {
            get { return (int)this["AppBuildSerialNumber"]; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("True")]
        public bool UsingChinese
        {
            get { return (bool)this["UsingChinese"]; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("False")]
        public bool UsingEnglish
        {
            get { return (bool)this["UsingEnglish"]; }
        }

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("True")]
        public bool NeededDotNETFramework
        {
            get { return (bool)this["NeededDotNETFramework"]; }
        }
    }
}
