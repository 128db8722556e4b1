/*
 * Builds the file and folder paths the program reads and writes, from three roots: the directory
 * of the assembly holding this class, where the shipped Resources folders sit; an OEM app-data
 * folder from OemSettingsManager, often with a version subfolder; and a folder that
 * OemSettingsManager derives from the user's Personal folder. Getters call one another, so
 * GetExecutingPath, GetAppConfigPath(true) and GetAppdataPath are where those roots are chosen.
 * Many getters create the folder they return, while those that list files expect their folder to
 * exist already. Project and driver folders come from the registered IAppInfoService instead.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using IxvaRix.Base.Bll;
using IxvaRix.Base.Entity;
using IxvaRix.Base.Properties;

namespace IxvaRix.Base
{
    public static class ConfigFileHelper
    {
        #region 测试目录
        /// <summary>
        /// 是否运行单元测试
        /// 如果单元测试运行中，有些目录需要指向别的目录
        /// </summary>
        public static bool IsUnitTest;
        #endregion

        /// <summary>
        /// 程序名称
        /// </summary>
        private const string AppName = "LORRETOR-EasyCom";

        /// <summary>
        /// 检查Appdata是否存在及被锁定
        /// </summary>
        /// <returns></returns>
        public static ValidationResult CheckAppdataPath()
        {
            var vr = new ValidationResult();
            string fileName = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // Personal is the user's Documents folder; GetFolderPath returns an empty string when
            // it is unavailable, which counts as a failure here, and that empty name is formatted
            // into the message.
            if (string.IsNullOrEmpty(fileName) || !Directory.Exists(fileName))
            {
                string appDataFolderFault = Resources.AppdataPathCheckSystem;
                appDataFolderFault = string.Format(appDataFolderFault, fileName);
                vr.Merge(appDataFolderFault);
            }
            // The derived app-data folder is checked on its own because GetAppdataPath does not
            // create it; this check runs even after the first one fails, so the result can hold
            // both messages.
            fileName = GetAppdataPath();
            if (!Directory.Exists(fileName))
            {
                string equipmentSoftwareWillNotWorkProperlyWithoutAccessToAppData = Resources.AppdataPathCheck;
                equipmentSoftwareWillNotWorkProperlyWithoutAccessToAppData =
                    string.Format(equipmentSoftwareWillNotWorkProperlyWithoutAccessToAppData, fileName);
                vr.Merge(equipmentSoftwareWillNotWorkProperlyWithoutAccessToAppData);
            }
            return vr;
        }

        /// <summary>
        /// 获取本地appcofing文件目录
        /// </summary>
        public static string GetUserAppConfigPath()
        {
            // The app-data root gets a version subfolder, e.g. MajorVersion 2 and MinorVersion 5
            // add v2.5, so each program version has its own settings folder, created on first use.
            var configFileName = GetLocalAppDataPath();
            configFileName = Path.Combine(configFileName, GetSystemVersion());
            if (!Directory.Exists(configFileName))
            {
                Directory.CreateDirectory(configFileName);
            }
            return configFileName;
        }
        /// <summary>
        /// 获取用户目录
        /// </summary>
        /// <returns></returns>
        public static string GetAppdataPath()
        {
            // The OEM settings decide the folder under Personal; nothing is created here, so
            // CheckAppdataPath can find it missing.
            var fileName = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            fileName = OemSettingsManager.GetAppDataPathOnBasePath(fileName, "EasyCom");
            return fileName;
        }
        /// <summary>
        /// 取得日志文件目录
        /// </summary>
        /// <returns></returns>
        public static string GetLogPath()
        {
            var configFileName = GetUserAppConfigPath();
            // The trailing separator makes the result end in a backslash; the Log folder itself is
            // not created, though its versioned parent is created by GetUserAppConfigPath.
            configFileName = Path.Combine(configFileName, @"Log\");
            return configFileName;
        }
        /// <summary>
        /// 取得可执行文件路径
        /// </summary>
        /// <returns></returns>
        public static string GetExecutingPath()
        {
            // Location is the file of the assembly containing this class, which need not be the
            // entry program, so shipped Resources folders are looked up beside this assembly.
            var fileName = Assembly.GetExecutingAssembly().Location;
            fileName = Path.GetDirectoryName(fileName);
            return fileName;
        }
        /// <summary>
        /// 获取AppConfig目录
        /// </summary>
        /// <param name="isInAppData">是否从Appdata中取AppConfig内容</param>
        /// <returns></returns>
        public static string GetAppConfigPath(bool isInAppData = false)
        {
            // False selects the folder beside the assembly and true the OEM app-data folder; the
            // null check only skips creation, so a null path is returned as it is.
            var fileName = isInAppData ? OemSettingsManager.GetAppDataPath("EasyCom") : GetExecutingPath();
            if (!Directory.Exists(fileName))
            {
                if (fileName != null) Directory.CreateDirectory(fileName);
            }
            return fileName;
        }
        /// <summary>
        /// 取得App配置文件路径
        /// </summary>
        /// <returns></returns>
        public static string GetAppConfigFileName()
        {
            //获取本地设置Appconfing文件目录
            var fileName = GetUserAppConfigPath();
            // AppConfig is a file name without extension inside the versioned user folder; only
            // that folder is created, not the file.
            fileName = Path.Combine(fileName, "AppConfig");
            return fileName;
        }
        /// <summary>
        /// 取得工程路径配置文件存储路径
        /// </summary>
        /// <returns></returns>
        public static string GetProjectPathFileName()
        {
            //获取本地设置Appconfing文件目录
            var fileName = GetUserAppConfigPath();
            // Sits beside AppConfig in the same versioned user folder; the file itself is not
            // created.
            fileName = Path.Combine(fileName, "ProjectPath.cfg");
            return fileName;
        }
        /// <summary>
        /// 取得驱动模板Xsd文件目录
        /// </summary>
        /// <returns></returns>
        public static string GetDriverXsdRoot()
        {
            var fileName = GetExecutingPath();
            // A shipped folder beside the assembly, neither checked nor created.
            fileName = Path.Combine(fileName, @"Resources\DriverXsd");
            return fileName;
        }


        /// <summary>
        /// 取得目前已收集的设备型号配置文件
        /// </summary>
        /// <returns></returns>
        public static string[] GetComDeviceModelFiles()
        {
            //获取COM设备配置文件
            var configFileName = GetAppConfigPath();
            // The shipped DeviceModel folder is not created here, so Directory.GetFiles throws
            // DirectoryNotFoundException when it is absent; the result holds full paths of its
            // top-level files only.
            configFileName = Path.Combine(configFileName, @"Resources\DeviceModel");
            var files = Directory.GetFiles(configFileName);
            return files;
        }

        /// <summary>
        /// 取得目前已收集的Protocol配置文件，再目前版本中是以静态文件为主的。
        /// </summary>
        /// <returns></returns>
        public static string[] GetProtocolFiles()
        {
            //获取通讯文件文件
            var configFileName = GetAppConfigPath();
            // Same rule as the device model list: the shipped Protocol folder must exist, and
            // subfolders are not searched.
            configFileName = Path.Combine(configFileName, @"Resources\Protocol");
            var files = Directory.GetFiles(configFileName);
            return files;
        }
        /// <summary>
        /// 获取工程目录
        /// </summary>
        /// <returns></returns>
        public static string GetDefaultProjectPath()
        {
            // The default project folder and the default driver folder below both resolve to the
            // same app-data folder.
            var projectPath = GetAppdataPath();
            return projectPath;
        }
        /// <summary>
        /// 获取驱动工程目录
        /// </summary>
        /// <returns></returns>
        public static string GetDefaultDriverPath()
        {
            var projectPath = GetAppdataPath();
            return projectPath;
        }

        /// <summary>
        /// 获取工程目录
        /// 从服务层获取工程目录
        /// </summary>
        /// <returns></returns>
        public static string GetProjectPath()
        {
            // Returns an empty string when no IAppInfoService is registered, so callers must
            // handle an empty path; otherwise the stored ProjectPath is created if missing before
            // it is returned.
            var services = BaseServiceManagement.GetServiceCase<IAppInfoService>();
            if (services == null)
            {
                return string.Empty;
            }
            OptionInfo optionInfo = services.QueryOptionInfo(true);
            if (!Directory.Exists(optionInfo.ProjectPath))
            {
                Directory.CreateDirectory(optionInfo.ProjectPath);
            }
            return optionInfo.ProjectPath;
        }

        /// <summary>
        /// 取得驱动工程目録
        /// </summary>
        /// <returns></returns>
        public static string GetDriverPath()
        {
            var services = BaseServiceManagement.GetServiceCase<IAppInfoService>();
            if (services == null)
            {
                return string.Empty;
            }
            OptionInfo optionInfo = services.QueryOptionInfo(true);
            // Unlike GetProjectPath, an empty DriverPath is passed back unchanged rather than
            // created, so the result can be empty even when the service exists.
            if (!string.IsNullOrEmpty(optionInfo.DriverPath) && !Directory.Exists(optionInfo.DriverPath))
            {
                Directory.CreateDirectory(optionInfo.DriverPath);
            }
            return optionInfo.DriverPath;
        }

        /// <summary>
        /// 取得驱动编译工程录
        /// </summary>
        /// <returns></returns>
        public static string GetDriverProjectFile()
        {
            var driverPath = GetDriverPath();
            // When GetDriverPath returns an empty string, Path.Combine yields just main, a path
            // relative to the current directory.
            var driverComplileProject = Path.Combine(driverPath, "main");
            return driverComplileProject;
        }
        /// <summary>
        /// 取得设备缓存文件所在目录
        /// </summary>
        /// <param name="projectDataPath"></param>
        /// <returns></returns>
        public static string GetDeviceTempPath(string projectDataPath)
        {
            //组装路径
            var deviceTempPath = Path.Combine(projectDataPath, @"ram0\web\cfg");
            if (!Directory.Exists(deviceTempPath))
            {
                Directory.CreateDirectory(deviceTempPath);
            }
            return deviceTempPath;
        }
        /// <summary>
        /// 取得设备配置文件
        /// </summary>
        /// <param name="projectDataPath"></param>
        /// <returns></returns>
        public static string GetDeviceConfigFile(string projectDataPath)
        {
            // Calling GetDeviceTempPath creates the cfg folder, so the folder of the returned file
            // exists, though the file may not.
            var deviceTempPath = GetDeviceTempPath(projectDataPath);
            //组装设备配置文件路径
            var deviceConfig = Path.Combine(deviceTempPath, @"cmdata.cfg");
            return deviceConfig;
        }
        /// <summary>
        /// 取得设备临时目录
        /// </summary>
        /// <returns></returns>
        public static string GetDeviceDataPath()
        {
            //组装路径
            var deviceData = Path.Combine(GetAppdataPath(), "DeviceData");
            if (!Directory.Exists(deviceData))
            {
                Directory.CreateDirectory(deviceData);
            }
            return deviceData;
        }
        /// <summary>
        /// 取得设备数据库文件型存储的操作文件
        /// </summary>
        /// <returns></returns>
        public static string GetDeviceDatabaseOpFile()
        {
            //组装路径
            var deviceData = Path.Combine(GetDeviceDataPath(), @"cfg\db\LORRETOR-1380-3.table.op");
            return deviceData;
        }
        /// <summary>
        /// 取得设备数据库文件
        /// </summary>
        /// <returns></returns>
        public static string GetDeviceDatabaseTableFile()
        {
            //组装路径
            var deviceData = Path.Combine(GetDeviceDataPath(), @"cfg\db\LORRETOR-1380-3.table");
            return deviceData;
        }
        /// <summary>
        /// 获取用户导入驱动模板文件目录
        /// </summary>
        public static string GetUserDriverTemplatePath()
        {
            var configFileName = GetUserAppConfigPath();

            // User-imported templates live in the versioned user folder, created on demand, so
            // each program version keeps its own set.
            configFileName = Path.Combine(configFileName, "Resources\\DriverTemplate");
            if (!Directory.Exists(configFileName))
            {
                Directory.CreateDirectory(configFileName);
            }
            return configFileName;
        }
        /// <summary>
        /// 取得驱动配置文件
        /// </summary>
        /// <returns></returns>
        public static ReadOnlyCollection<string> GetDriverTemplateFiles()
        {
            //获取AppConfig文件
            var configFileName = GetAppConfigPath(false);
            // The shipped template folder beside the assembly must exist or GetFiles throws; the
            // user folder is created by GetUserDriverTemplatePath and may be empty.
            configFileName = Path.Combine(configFileName, @"Resources\DriverTemplate");
            var files = Directory.GetFiles(configFileName);
            //获取用户模板文件
            var userFiles = Directory.GetFiles(GetUserDriverTemplatePath());
            // Shipped files come first, then user files; a user file named like a shipped one
            // appears as a second entry, since the full paths differ.
            var urs = new System.Collections.Generic.List<string>();
            foreach (var f in files)
            {
                urs.Add(f);
            }
            foreach (var f in userFiles)
            {
                urs.Add(f);
            }
            return new ReadOnlyCollection<string>(urs);
        }
        /// <summary>
        /// 取得程序信息文件路径
        /// </summary>
        /// <returns></returns>
        public static string GetAppInfoFile()
        {
            var configFileName = GetExecutingPath();
            // GetDirectoryName returns null for a root path, and then an empty string is returned;
            // otherwise the Info folder beside the assembly is created and the AppInfo.ini path
            // inside it returned, without creating the file.
            if (configFileName != null)
            {
                configFileName = Path.Combine(configFileName, @"Info");
                if (!Directory.Exists(configFileName))
                {
                    Directory.CreateDirectory(configFileName);
                }
                configFileName = Path.Combine(configFileName, @"AppInfo.ini");
                return configFileName;
            }
            return string.Empty;
        }

        #region MeasurePoint

        /// <summary>
        /// 取得用户专用的测量点编码相关资料
        /// </summary>
        /// <returns></returns>
        public static string UserImportMeasPointCodeFilePath()
        {
            //获取AppConfig文件
            var configFileName = GetAppConfigPath(true);
            // The user's copy directly under the app-data root; the variant below adds the version
            // folder.
            configFileName = Path.Combine(configFileName, @"Resources\MeasurePointCode\gardera_measurepointcode.xls");
            return configFileName;
        }

        public static string UserImportMeasPointCodeFilePathWithVersion()
        {
            //获取AppConfig文件
            var configFileName = GetAppConfigPath(true);
            // With version v2.5 the spreadsheet is looked for under the app-data root's
            // v2.5\Resources\MeasurePointCode; GetMeasurePointCodeFiles and
            // GetMeasurePointCodeFilePath test this path to choose their base folder.
            configFileName = Path.Combine(configFileName, GetSystemVersion());
            configFileName = Path.Combine(configFileName, @"Resources\MeasurePointCode\gardera_measurepointcode.xls");
            return configFileName;
        }

        public static string GetSystemVersion()
        {
            // Builds v plus major dot minor from the application settings, e.g. 3 and 1 give v3.1;
            // this string names every versioned folder in this class, so changing its format moves
            // those folders.
            string configFileName = string.Format("v{0}.{1}",Settings.Default.MajorVersion, Settings.Default.MinorVersion);
            return configFileName;
        }

        /// <summary>
        /// 取得测量点编码相关资料
        /// </summary>
        /// <returns></returns>
        public static ReadOnlyCollection<string> GetMeasurePointCodeFiles()
        {
            //获取测量点编码资料
            var configFileName = GetAppConfigPath();
            // The presence of that one spreadsheet switches the whole listing: if it exists, every
            // file of the user's versioned MeasurePointCode folder is listed instead of the
            // shipped folder, and shipped files are not merged in.
            if (File.Exists(UserImportMeasPointCodeFilePathWithVersion()))
            {
                configFileName = GetAppConfigPath(true);
                configFileName = Path.Combine(configFileName, GetSystemVersion());
            }

            configFileName = Path.Combine(configFileName, @"Resources\MeasurePointCode");
            // When no user copy exists the shipped folder must exist, or GetFiles throws.
            var files = Directory.GetFiles(configFileName);
            return new ReadOnlyCollection<string>(files);
        }

        /// <summary>
        /// 取得测量点编码相关资料
        /// </summary>
        /// <returns></returns>
        public static string GetMeasurePointCodeFilePath()
        {
            //获取AppConfig文件
            var configFileName = GetAppConfigPath();
            // The user's versioned copy, when present, is returned instead of the shipped file.
            if (File.Exists(UserImportMeasPointCodeFilePathWithVersion()))
            {
                configFileName = GetAppConfigPath(true);
                configFileName = Path.Combine(configFileName, GetSystemVersion());
            }
            // Both branches end in the same relative file name, so only the base folder differs.
            configFileName = Path.Combine(configFileName, @"Resources\MeasurePointCode\gardera_measurepointcode.xls");
            return configFileName;
        }

        #endregion

        #region 固定参数
        /// <summary>
        /// 固定参数源文件路径
        /// </summary>
        /// <returns></returns>
        public static string GetFixedParameterSourcesFile()
        {
            // Creates Resources\FixedParameter beside the assembly and returns the extensionless
            // file FixedParameter inside it; the file itself is not created.
            var userFolder = GetAppConfigPath();
            userFolder = Path.Combine(userFolder, @"Resources\FixedParameter");
            if (!Directory.Exists(userFolder))
            {
                Directory.CreateDirectory(userFolder);
            }
            userFolder = Path.Combine(userFolder, "FixedParameter");
            return userFolder;
        }
        #endregion

        /// <summary>
        /// 取得设备Dll
        /// </summary>
        /// <param name="deviceType"></param>
        /// <returns></returns>
        public static string GetDeviceDll(string deviceType)
        {
            var fileName = GetExecutingPath();
            // deviceType must not be null, since Equals is called on it, and the comparison is
            // ordinal and case-sensitive against the resource strings; both iSmartGate models
            // share one DLL, and any unmatched type falls back to the 1304 DLL.
            if (deviceType.Equals(Resources.ComDeviceModel1380))
            {
                fileName = Path.Combine(fileName, "libCmcfg_1380.dll");
            }
            else if (deviceType.Equals(Resources.ComDeviceModel1308))
            {
                fileName = Path.Combine(fileName, "libCmcfg_1308.dll");
            }
            else if (deviceType.Equals(Resources.ComDeviceModel1304))
            {
                fileName = Path.Combine(fileName, "libCmcfg_1304.dll");
            }
            else if (deviceType.Equals(Resources.ComDeviceModel1304J))
            {
                fileName = Path.Combine(fileName, "libCmcfg_1304J.dll");
            }
            else if (deviceType.Equals(Resources.ComDeviceModelIsmartGate2) || deviceType.Equals(Resources.ComDeviceModelIsmartGate1))
            {
                fileName = Path.Combine(fileName, "libCmcfg_iSmartGate2.dll");
            }
            else
            {
                fileName = Path.Combine(fileName, "libCmcfg_1304.dll");
            }
            return fileName;
        }

        /// <summary>
        /// 获取设备缓存路径
        /// </summary>
        /// <param name="deviceType"></param>
        /// <returns></returns>
        public static string[] GetDeviceConfigCachePath(string deviceType)
        {
            //获取AppConfig文件
            var configFileName = GetAppConfigPath();
            configFileName = Path.Combine(configFileName, @"Resources\Database");
            // The Database folder is created but the chosen model subfolder is not, so
            // GetDirectories throws when it is missing.
            if (!Directory.Exists(configFileName))
            {
                Directory.CreateDirectory(configFileName);
            }
            // Unlike GetDeviceDll, the two iSmartGate models get separate folders and an unmatched
            // type falls back to 1380; the result lists the model folder's immediate subfolders as
            // full paths.
            if (deviceType.Equals(Resources.ComDeviceModel1380))
            {
                configFileName = Path.Combine(configFileName, "1380");
            }
            else if (deviceType.Equals(Resources.ComDeviceModel1308))
            {
                configFileName = Path.Combine(configFileName, "1308");
            }
            else if (deviceType.Equals(Resources.ComDeviceModel1304))
            {
                configFileName = Path.Combine(configFileName, "1304");
            }
            else if (deviceType.Equals(Resources.ComDeviceModel1304J))
            {
                configFileName = Path.Combine(configFileName, "1304J");
            }
            else if (deviceType.Equals(Resources.ComDeviceModelIsmartGate2))
            {
                configFileName = Path.Combine(configFileName, "iSmartGate2");
            }
            else if (deviceType.Equals(Resources.ComDeviceModelIsmartGate1))
            {
                configFileName = Path.Combine(configFileName, "iSmartGate1");
            }
            else
            {
                configFileName = Path.Combine(configFileName, "1380");
            }
            var files = Directory.GetDirectories(configFileName);
            return files;
        }
        /// <summary>
        /// 取得Oem设置文件路径
        /// </summary>
        /// <returns></returns>
        public static string GetOemSettingFile()
        {
            var configFileName = GetAppConfigPath();
            // The shipped OEM settings file beside the assembly, neither checked nor created.
            configFileName = Path.Combine(configFileName, @"Resources\Oem\setting.xml");
            return configFileName;
        }

        /// <summary>
        /// 获取本地AppData目录
        /// </summary>
        /// <returns></returns>
        public static string GetLocalAppDataPath()
        {
            // Same as GetAppConfigPath(true); GetUserAppConfigPath builds its versioned folder on
            // this.
            return GetAppConfigPath(true);
        }
    }
}
