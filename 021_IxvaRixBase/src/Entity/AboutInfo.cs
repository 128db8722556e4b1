/*
 * Holds descriptive and version data about the application as a serializable record. The
 * constructor fills every string with empty text and sets fixed defaults, and callers overwrite
 * them through the setters.
 */
using System;
using System.Resources;

namespace IxvaRix.Base.Entity
{
    [Serializable]
    public class AboutInfo
    {
        public AboutInfo()
        {
            AppId = string.Empty;

            AppPublisherUrl = string.Empty;
            AppBuildInfo = string.Empty;
            AppCopyright = string.Empty;
            AppName = string.Empty;
            AppPublisher = string.Empty;
            AppVersion = string.Empty;
            AppDescrible = string.Empty;
            
            // The default version parts give 0.1.0. Nothing here keeps them in step with the
            // AppVersion string, so both must be set if either changes.
            MajorVersion = 0;
            MinorVersion = 1;
            Revision = 0;
            // Read from the local clock when the object is built, as an eight-digit year, month,
            // day string.
            AppBuildDate = DateTime.Now.ToString("yyyyMMdd");
            AppBuildSerialNumber = 1;
            UsingChinese = true;
            UsingEnglish = false;
            NeededDotNetFramework = true;
        }

        public string AppId { get; set; }
        public string AppName { get; set; }
        public string AppDescrible { get; set; }
        public string AppVersion { get; set; }
        public string AppBuildInfo { get; set; }

        public string AppCopyright { get; set; }

        public string AppPublisher { get; set; }

        public string AppPublisherUrl { get; set; }

        public byte MajorVersion { get; set; }

        public byte MinorVersion { get; set; }

        public byte Revision { get; set; }

        public string AppBuildDate { get; set; }

        public int AppBuildSerialNumber { get; set; }

        public bool UsingChinese { get; set; }

        public bool UsingEnglish { get; set; }

        public bool NeededDotNetFramework { get; set; }
    }
}
