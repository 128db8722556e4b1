/*
 * Supplies brand-dependent names, folders and the remote server address from a single OemSettings
 * loaded once in the static constructor. When Settings.ShowBrand is true, the values come from the
 * application's Properties settings. Otherwise each method returns the caller's fallback argument
 * or a fixed unbranded value.
 */
using IxvaRix.Base;
using IxvaRix.Base.Entity;
using IxvaRix.Base.Properties;
using System;
using System.IO;

namespace IxvaRix.Base
{
    public static class OemSettingsManager
    {
        /// <summary>
        /// Set only by the static constructor, so changes to the settings file take effect on the
        /// next process start.
        /// </summary>
        public static OemSettings Settings { get; private set; }

        static OemSettingsManager()
        {
            Settings = LoadOemSettings();
        }

        /// <summary>
        /// 应用名称
        /// </summary>
        /// <param name="noBrandAppName"></param>
        /// <returns></returns>
        public static string GetAppName(string noBrandAppName = "EasyCom")
        {
            return Settings.ShowBrand ? IxvaRix.Base.Properties.Settings.Default.AppName : noBrandAppName;
        }

        /// <summary>
        /// 厂商名称
        /// </summary>
        /// <param name="noBrandVendorName"></param>
        /// <returns></returns>
        public static string GetVendorName(string noBrandVendorName= "Vendor")
        {
            return Settings.ShowBrand ? IxvaRix.Base.Properties.Settings.Default.CompanyName : noBrandVendorName;
        }

        /// <summary>
        /// 设置目录位置
        /// </summary>
        /// <param name="noBrandAppName"></param>
        /// <returns></returns>
        public static string GetAppDataPath(string noBrandAppName = "EasyCom")
        {
            var localPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            return GetAppDataPathOnBasePath(localPath, noBrandAppName);
        }

        /// <summary>
        /// 设置目录位置 Base
        /// </summary>
        /// <param name="noBrandAppName"></param>
        /// <param name="basePath"></param>
        /// <returns></returns>
        public static string GetAppDataPathOnBasePath(string basePath, string noBrandAppName = "EasyCom")
        {
            if (Settings.ShowBrand)
            {
                // A branded path nests the company name and then the app name under basePath. An
                // unbranded path is basePath joined with the fallback name; for example, base
                // folder X gives X\Company\App in the first case and X\fallback in the second.
                return Path.Combine(basePath,
                    IxvaRix.Base.Properties.Settings.Default.CompanyName,
                    IxvaRix.Base.Properties.Settings.Default.AppName);
            }
            return Path.Combine(basePath, noBrandAppName);
        }

        /// <summary>
        /// 驱动文件夹
        /// </summary>
        /// <param name="noBrandFolderName"></param>
        /// <returns></returns>
        public static string GetDriverFolderName(string noBrandFolderName = "driver")
        {
            return Settings.ShowBrand ? IxvaRix.Base.Properties.Settings.Default.CompanyName : noBrandFolderName;
        }

        public static string GetDriverAuthorName(string noBrandAuthorName = "author")
        {
            // The branded author name is the company name lowercased with the invariant culture.
            return Settings.ShowBrand ? IxvaRix.Base.Properties.Settings.Default.CompanyName.ToLowerInvariant() : noBrandAuthorName;
        }

        public static string GetRemoteServerAddr(string protocol = null)
        {
            var server = Settings.ShowBrand ? "brand-platform.example" : "203.0.113.10";
            if (string.IsNullOrWhiteSpace(protocol))
                return server;
            return string.Format("{0}://{1}", protocol, server);
        }

        #region Private Methods

        private static OemSettings LoadOemSettings()
        {
            // A missing file, or any failure while reading or deserializing, falls back to a
            // default OemSettings, so a bad settings file does not stop startup.
            try
            {
                var file = ConfigFileHelper.GetOemSettingFile();
                if (!File.Exists(file))
                {
                    return new OemSettings();
                }
                var obj=SerializationUtil.DeserializeXml(typeof(OemSettings),file) as OemSettings;
                return obj;
            }
            catch
            {
                return new OemSettings();
            }
        }
        #endregion

    }
}
