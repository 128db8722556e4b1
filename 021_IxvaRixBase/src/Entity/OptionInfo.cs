/*
 * Holds the user's application options as a serializable object. The two root-path setters derive
 * ProjectPath and DriverPath, so assigning a root overwrites the matching path. GetDefaultOption
 * builds an instance from ConfigFileHelper's default folders. NowCommType, RemoteServerAddress and
 * RemoteServerPort are not set by the constructor and keep their type defaults.
 */
using System;
using System.IO;

namespace IxvaRix.Base.Entity
{
    [Serializable]
    public class OptionInfo
    {
        public OptionInfo()
        {
            DriverPath = string.Empty;
            ProjectPath = string.Empty;
            // These run after ProjectPath is assigned, so the ProjectRootPath setter replaces it
            // with "ConfigurationProject" combined onto an empty root. The empty DriverRootPath
            // leaves DriverPath as empty text.
            DriverRootPath = string.Empty;
            ProjectRootPath = string.Empty;
            SaveConfigurationConfirm = true;
            ChangeConfigurationAutoSave = false;
            SaveConfigurationWhenExit = false;
            ConfigurationAutoSave = false;
            ConfigurationAutoSaveTime = 10;
            SaveDriverConfirm = true;
            ChangeDriverAutoSave = false;
            SaveDriverWhenExit = false;
            DriverAutoSave = false;
            DriverAutoSaveTime = 10;
            WelcomeMode = 0;
            CheckUpdateStart = true;
            UserSetSavePathStart = true;
            RealTimeDataRefreshInterval = 0;
            IsLocalCommType = true;
            AppInfoVersion = "v1.2";
        }

        public static OptionInfo GetDefaultOption()
        {
            OptionInfo option = new OptionInfo();
            option.ProjectRootPath = ConfigFileHelper.GetDefaultProjectPath();
            option.DriverRootPath = ConfigFileHelper.GetDefaultDriverPath();
            // These assignments run after the root setters and replace what they derived, so here
            // DriverPath is always the DriverProject subfolder, even when the root holds
            // Driver.pecproj.
            option.ProjectPath = Path.Combine(option.DriverRootPath, "ConfigurationProject");
            option.DriverPath = Path.Combine(option.DriverRootPath, "DriverProject");
            option.IsLocalCommType = true;
            return option;
        }

        //主项目缓存目录
        public static string ProjectPathCache { get; set; }

        //驱动配置文件缓存目录
        public static string DriverPathCache { get; set; }

        public string ProjectPath { get; set; }

        public bool SaveConfigurationConfirm { get; set; }

        public bool ChangeConfigurationAutoSave { get; set; }

        public bool SaveConfigurationWhenExit { get; set; }

        public bool ConfigurationAutoSave { get; set; }

        public int ConfigurationAutoSaveTime { get; set; }

        public int WelcomeMode { get; set; }

        //主项目目录
        private string _projectRootPath;

        public string ProjectRootPath
        {
            get { return _projectRootPath; }
            set
            {
                _projectRootPath = value;
                // Every assignment recomputes ProjectPath, so any earlier ProjectPath value is
                // lost. Path.Combine throws ArgumentNullException if null is assigned.
                ProjectPath = Path.Combine(_projectRootPath, "ConfigurationProject");
            }
        }

        //驱动工程目录
        private string _driverRootPath;

        public string DriverRootPath
        {
            get { return _driverRootPath; }
            set
            {
                _driverRootPath = value;
                // An empty root leaves DriverPath as it was. A null root passes this test, and
                // Path.Combine then throws.
                if (_driverRootPath != "")
                {
                    string path = Path.Combine(_driverRootPath, "Driver.pecproj");
                    // The disk is checked at assignment time. If Work contains Driver.pecproj,
                    // DriverPath becomes Work itself; otherwise it becomes Work\DriverProject.
                    if (File.Exists(path))
                    {
                        DriverPath = _driverRootPath;
                    }
                    else
                    {
                        DriverPath = Path.Combine(_driverRootPath, "DriverProject");
                    }
                }
            }
        }

        public string DriverPath { get; set; }

        public string AppInfoVersion { get; set; }

        public bool SaveDriverConfirm { get; set; }

        public bool ChangeDriverAutoSave { get; set; }

        public bool SaveDriverWhenExit { get; set; }

        public bool DriverAutoSave { get; set; }

        public int DriverAutoSaveTime { get; set; }

        public int RealTimeDataRefreshInterval { get; set; }

        public bool CheckUpdateStart { get; set; }

        public bool UserSetSavePathStart { get; set; }

        public bool IsLocalCommType { get; set; }

        public int NowCommType { get; set; }

        public string RemoteServerAddress { get; set; }

        public int RemoteServerPort { get; set; }
    }
}
