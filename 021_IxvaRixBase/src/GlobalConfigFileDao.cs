/*
 * Reads and writes the application's global settings as a SharpConfig sectioned text file, mapping
 * each key to a field of GlobalConfigInfo and its Option. The constructor fixes the section and
 * key names once, and Load and Save both use them, so a name changed here must match files already
 * on disk. Load keeps older files readable: it skips an absent save-path flag, accepts a
 * True/False communication type, and substitutes a default remote server when the remote section
 * is missing or fails the verification rules. Save rebuilds the whole file from a new
 * Configuration each time.
 */
using System;
using IxvaRix.Base;
using SharpConfig;
using System.IO;
using IxvaRix.Base.Entity;
using IxvaRix.Base.Properties;
namespace IxvaRix.Base
{
    public class GlobalConfigFileDao
    {
        /// <summary>
        /// The recent-project list is stored as two parallel arrays in one section, with names
        /// under one key and paths under another.
        /// </summary>
        private readonly string _recentFileBlock;
        private readonly string _recentFileNameItem;
        private readonly string _recentFilePathItem;
        /// <summary>
        /// _projectPathBlock, _tempFileItem and _recentFilePathItem share the same text. They stay
        /// distinct because a key is looked up within its section, so the recent-project paths and
        /// the project root path sit in different sections.
        /// </summary>
        private readonly string _projectPathBlock;
        private readonly string _tempFileItem;
        private readonly string _driverFileItem;
        private readonly string _configBlock;
        private readonly string _changeConfigurationAutoSave;
        private readonly string _saveConfigurationConfirm;
        private readonly string _saveConfigurationWhenExit;
        private readonly string _configurationAutoSave;
        private readonly string _configurationAutoSaveTime;
        private readonly string _saveDriverConfirm;
        private readonly string _changeDriverAutoSave;
        private readonly string _saveDriverWhenExit;
        private readonly string _driverAutoSave;
        private readonly string _driverAutoSaveTime;
        private readonly string _welcomeMode;
        private readonly string _appInfoVersion;
        private readonly string _runingDataBlock;
        private readonly string _runingDataSyncIp;
        private readonly string _commonDataBlock;
        private readonly string _commonDataCheckUpdateStart;
        private readonly string _commonDataUserSetSavePath;
        private readonly string _commonLocalCommType;
        private readonly string _remoteDataBlock;
        private readonly string _remoteServerAddr;
        private readonly string _remoteServerPort;
        private readonly string _realTimeDataRefreshIntervalDataBlock;
        private readonly string _realTimeDataRefreshInterval;
        /// <summary>
        /// Changing any of these strings renames the key in saved files, and Load will then miss
        /// values written under the old name.
        /// </summary>
        public GlobalConfigFileDao()
        {
            _recentFileBlock = "RecentProject";
            _recentFileNameItem = "ProjectList";
            _recentFilePathItem = "ProjectPath";
            _projectPathBlock = "ProjectPath";
            _tempFileItem = "ProjectPath";
            _driverFileItem = "DriverProjectPath";
            _configBlock = "Config";
            _saveConfigurationConfirm = "SaveConfigurationConfirm";
            _changeConfigurationAutoSave = "ChangeConfigurationAutoSave";
            _saveConfigurationWhenExit = "SaveConfigurationWhenExit";
            _configurationAutoSave = "ConfigurationAutoSave";
            _configurationAutoSaveTime = "ConfigurationAutoSaveTime";
            _saveDriverConfirm = "SaveDriverConfirm";
            _changeDriverAutoSave = "ChangeDriverAutoSave";
            _saveDriverWhenExit = "SaveDriverWhenExit";
            _driverAutoSave = "DriverAutoSave";
            _driverAutoSaveTime = "DriverAutoSaveTime";
            _welcomeMode = "WelcomeMode";
            _appInfoVersion = "AppInfoVersion";
            _runingDataBlock = "RuningDataBlock";
            _runingDataSyncIp = "RuningDataSyncIp";
            _commonDataBlock = "CommonDataBlock";
            _commonDataCheckUpdateStart = "CommonDataCheckUpdateStart";
            _commonDataUserSetSavePath = "CommonDataUserSetSavePath";
            _commonLocalCommType = "commonLocalCommType";
            _remoteDataBlock = "RemoteDataBlock";
            _remoteServerAddr = "RemoteServerAddress";
            _remoteServerPort = "RemoteServerPort";
            _realTimeDataRefreshIntervalDataBlock = "RealTimeDataRefreshIntervalDataBlock";
            _realTimeDataRefreshInterval = "RealTimeDataRefreshInterval";
        }


        #region Methods: public
        public GlobalConfigInfo Load(string file)
        {
            // Each call builds a new GlobalConfigInfo, so nothing from an earlier Load carries
            // over. The code relies on its ProjectList and Option being non-null from the start.
            var globalConfigInfo = new GlobalConfigInfo();
            // These flags are static on SharpConfig's Configuration, so setting them here also
            // affects every later load elsewhere in the process.
            Configuration.IgnoreInlineComments = true;
            Configuration.IgnorePreComments = true;
            var configuration = Configuration.LoadFromFile(file);
            string[] projectNames = configuration[_recentFileBlock][_recentFileNameItem].StringValueArray;
            string[] projectPaths = configuration[_recentFileBlock][_recentFilePathItem].StringValueArray;
            // Names and paths pair by index, and the loop stops at the shorter array; for example,
            // three names with two paths yield two projects.
            for (int i = 0; i < projectNames.Length && i < projectPaths.Length; i++)
            {
                var project = new RecentProject() { Name=projectNames[i],Path=projectPaths[i] };
                globalConfigInfo.ProjectList.Add(project);
            }
            globalConfigInfo.Option.ProjectRootPath = configuration[_projectPathBlock][_tempFileItem].StringValue;
            globalConfigInfo.Option.DriverRootPath = configuration[_projectPathBlock][_driverFileItem].StringValue;
            globalConfigInfo.Option.ChangeConfigurationAutoSave = configuration[_configBlock][_changeConfigurationAutoSave].BoolValue;
            globalConfigInfo.Option.SaveConfigurationConfirm = configuration[_configBlock][_saveConfigurationConfirm].BoolValue;
            globalConfigInfo.Option.SaveConfigurationWhenExit = configuration[_configBlock][_saveConfigurationWhenExit].BoolValue;
            globalConfigInfo.Option.ConfigurationAutoSave = configuration[_configBlock][_configurationAutoSave].BoolValue;
            globalConfigInfo.Option.ConfigurationAutoSaveTime = configuration[_configBlock][_configurationAutoSaveTime].IntValue; ;
            globalConfigInfo.Option.WelcomeMode = configuration[_configBlock][_welcomeMode].IntValue;
            globalConfigInfo.Option.AppInfoVersion = configuration[_configBlock][_appInfoVersion].StringValue;
            globalConfigInfo.Option.SaveDriverConfirm = configuration[_configBlock][_saveDriverConfirm].BoolValue;
            globalConfigInfo.Option.ChangeDriverAutoSave = configuration[_configBlock][_changeDriverAutoSave].BoolValue;
            globalConfigInfo.Option.SaveDriverWhenExit = configuration[_configBlock][_saveDriverWhenExit].BoolValue;
            globalConfigInfo.Option.DriverAutoSave = configuration[_configBlock][_driverAutoSave].BoolValue;
            globalConfigInfo.Option.DriverAutoSaveTime = configuration[_configBlock][_driverAutoSaveTime].IntValue; ;
            // The last sync IP is kept on GlobalConfigInfo itself rather than on Option.
            globalConfigInfo.LastSyncIp = configuration[_runingDataBlock][_runingDataSyncIp].StringValue;
            globalConfigInfo.Option.CheckUpdateStart= configuration[_commonDataBlock][_commonDataCheckUpdateStart].BoolValue;
            // An absent flag reads as an empty string here. The check then leaves
            // UserSetSavePathStart at its initial value instead of converting that empty text to a
            // bool.
            if (configuration[_commonDataBlock][_commonDataUserSetSavePath].StringValue != "")//兼容没有此字段的情况
            {
                globalConfigInfo.Option.UserSetSavePathStart = configuration[_commonDataBlock][_commonDataUserSetSavePath].BoolValue;
            }
            // Older files store the type as True or False. False maps to CommType.BOOL and True to
            // CommType.ONLINE, and any other text is read as an integer and stored as is.
            switch (configuration[_commonDataBlock][_commonLocalCommType].StringValue)//兼容BOOL = 0,ONLINE = 1 这种描述
            {
                case "False"://FALSE ,属于BOOL
                    globalConfigInfo.Option.NowCommType = (int)CommType.BOOL;
                    break;
                case "True":
                    globalConfigInfo.Option.NowCommType = (int)CommType.ONLINE;
                    break;
                default:
                    globalConfigInfo.Option.NowCommType = configuration[_commonDataBlock][_commonLocalCommType].IntValue;
                    break;
            }
            // When the remote section exists, its address and port must pass
            // ValidateRemoteServerConfig. If either fails, or the section is missing, the OEM http
            // address and port 10080 are set together, so a stored address is never paired with
            // the default port or the reverse.
            if (configuration.Contains(_remoteDataBlock))
            {
                globalConfigInfo.Option.RemoteServerAddress = configuration[_remoteDataBlock][_remoteServerAddr].StringValue;
                globalConfigInfo.Option.RemoteServerPort = configuration[_remoteDataBlock][_remoteServerPort].IntValue;
                // The port is turned into text because the verification rules take strings.
                if (!ValidateRemoteServerConfig(globalConfigInfo.Option.RemoteServerAddress,
                    globalConfigInfo.Option.RemoteServerPort.ToString()))
                {
                    globalConfigInfo.Option.RemoteServerAddress = OemSettingsManager.GetRemoteServerAddr("http");
                    globalConfigInfo.Option.RemoteServerPort = 10080;
                }
            }
            else
            {
                globalConfigInfo.Option.RemoteServerAddress = OemSettingsManager.GetRemoteServerAddr("http");
                globalConfigInfo.Option.RemoteServerPort = 10080;
            }
            globalConfigInfo.Option.RealTimeDataRefreshInterval = configuration[_realTimeDataRefreshIntervalDataBlock][_realTimeDataRefreshInterval].IntValue;
            return globalConfigInfo;
        }


        /// <summary>
        /// Writes every known key from configInfo into a new Configuration and saves it to file, so
        /// sections or keys not listed here are not written back. configInfo.Option must be set,
        /// since it is read without a check.
        /// </summary>
        public void Save(GlobalConfigInfo configInfo, string file)
        {
            if (configInfo == null || string.IsNullOrEmpty(file))
            {
                // A null configInfo and a null or empty path raise the same ArgumentNullException,
                // with no parameter name.
                throw new ArgumentNullException();
            }
            var configuration = new Configuration();
            if (configInfo.ProjectList != null)
            {
                // The list is copied into two parallel arrays at matching indexes, the layout Load
                // reads back.
                int rowCount = configInfo.ProjectList.Count;
                string[] projectNames = new string[rowCount];
                string[] projectPaths = new string[rowCount];
                RecentProject[] projectList = configInfo.ProjectList.ToArray();
                for (int i = 0; i < rowCount; i++)
                {
                    projectNames[i] = projectList[i].Name;
                    projectPaths[i] = projectList[i].Path;
                }
                configuration[_recentFileBlock][_recentFileNameItem].StringValueArray = projectNames;
                configuration[_recentFileBlock][_recentFilePathItem].StringValueArray = projectPaths;
            }
            else
            {
                // A null list is written as two empty arrays, so both keys still exist in the
                // file.
                configuration[_recentFileBlock][_recentFileNameItem].StringValueArray = new string[0];
                configuration[_recentFileBlock][_recentFilePathItem].StringValueArray = new string[0];
            }

            configuration[_projectPathBlock][_tempFileItem].StringValue = configInfo.Option.ProjectRootPath;
            configuration[_projectPathBlock][_driverFileItem].StringValue = configInfo.Option.DriverRootPath;
            configuration[_configBlock][_changeConfigurationAutoSave].BoolValue = configInfo.Option.ChangeConfigurationAutoSave;
            configuration[_configBlock][_saveConfigurationConfirm].BoolValue = configInfo.Option.SaveConfigurationConfirm;
            configuration[_configBlock][_saveConfigurationWhenExit].BoolValue = configInfo.Option.SaveConfigurationWhenExit;
            configuration[_configBlock][_configurationAutoSave].BoolValue = configInfo.Option.ConfigurationAutoSave;
            configuration[_configBlock][_configurationAutoSaveTime].IntValue = configInfo.Option.ConfigurationAutoSaveTime;
            configuration[_configBlock][_welcomeMode].IntValue = configInfo.Option.WelcomeMode;
            configuration[_configBlock][_appInfoVersion].StringValue = configInfo.Option.AppInfoVersion;
            configuration[_configBlock][_saveDriverConfirm].BoolValue = configInfo.Option.SaveDriverConfirm;
            configuration[_configBlock][_changeDriverAutoSave].BoolValue = configInfo.Option.ChangeDriverAutoSave;
            configuration[_configBlock][_saveDriverWhenExit].BoolValue = configInfo.Option.SaveDriverWhenExit;
            configuration[_configBlock][_driverAutoSave].BoolValue = configInfo.Option.DriverAutoSave;
            configuration[_configBlock][_driverAutoSaveTime].IntValue = configInfo.Option.DriverAutoSaveTime;
            configuration[_runingDataBlock][_runingDataSyncIp].StringValue = configInfo.LastSyncIp;
            configuration[_commonDataBlock][_commonDataCheckUpdateStart].BoolValue = configInfo.Option.CheckUpdateStart;
            // The save-path flag and the communication type are always written, the type as a
            // number. A file saved here therefore no longer needs Load's empty-text and True/False
            // handling.
            configuration[_commonDataBlock][_commonDataUserSetSavePath].BoolValue = configInfo.Option.UserSetSavePathStart;
            configuration[_commonDataBlock][_commonLocalCommType].IntValue = configInfo.Option.NowCommType;
            // The remote section is always written, so the next Load takes its Contains branch and
            // validates these values.
            configuration[_remoteDataBlock][_remoteServerAddr].StringValue = configInfo.Option.RemoteServerAddress;
            configuration[_remoteDataBlock][_remoteServerPort].IntValue = configInfo.Option.RemoteServerPort;
            configuration[_realTimeDataRefreshIntervalDataBlock][_realTimeDataRefreshInterval].IntValue = configInfo.Option.RealTimeDataRefreshInterval;
            configuration.SaveToFile(file);
        }

        /// <summary>
        /// Checks the address against the platform URL rule and then the port against the client
        /// port rule, stopping at the first failure.
        /// </summary>
        bool ValidateRemoteServerConfig(string addr, string port)
        {
            if (!Verify(VerifySources.PlatformUrl, ref addr))
                return false;
            if (!Verify(VerifySources.ClientPort, ref port))
                return false;
            return true;
        }
        /// <summary>
        /// Wraps the string in an object for VerifyRuleInfo.Check, which takes it by reference, and
        /// copies the checked value back as text only when the rule passes. In
        /// ValidateRemoteServerConfig that copy stays local, so Load keeps the values it read.
        /// </summary>
        bool Verify(VerifyRuleInfo verifyRule, ref string value)
        {
            object item = value;
            if (!VerifyRuleInfo.Check(verifyRule, ref item))
                return false;
            value = item.ToString();
            return true;
        }
        #endregion

    }
}
