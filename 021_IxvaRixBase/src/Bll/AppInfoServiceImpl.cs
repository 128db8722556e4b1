/*
 * Supplies the application's about, help and option data, backed by three files: the global config
 * file, an INI app-info file and a project-path text file. About info is built from settings
 * templates filled in with string.Format, and the first successful query also creates the INI
 * file, whose build date is then read back on later runs. Option queries create the config file
 * with defaults when it is missing, then overlay the static ProjectPathCache and DriverPathCache
 * unless called as inner. UpdateOptionInfo can move directories, writes "project|driver" to the
 * path file, and keeps the previously stored paths in the config, so new paths reach the config
 * file only when ExecRestart copies the caches into it. Every method except QueryHelpInfo catches
 * and logs exceptions instead of throwing.
 */
using System;
using System.IO;

using IxvaRix.Base.Entity;
using IxvaRix.Base.Properties;

namespace IxvaRix.Base.Bll
{
	public class AppInfoServiceImpl :IAppInfoService
	{
		/// <summary>
		/// Builds the about info and then seeds the INI file from it, so the INI file is only
		/// written from a fully built object; if either step throws, the error is logged and the
		/// result may be null.
		/// </summary>
		public AboutInfo QueryAboutInfo()
		{
			AboutInfo aboutInfo = null;
			try {
				aboutInfo = _queryAboutInfo();
				_writeAppInfo(aboutInfo);
			} catch (System.Exception ex) {
				LogHelper.WriteToFile(System.Reflection.MethodBase.GetCurrentMethod(), LogType.ToFileError, ex);
			}
			
			return aboutInfo;
		}
		
		/// <summary>
		/// The path is the executing path, then the help document folder, then the document name;
		/// for example "C:\App", "Help" and "Manual.pdf" give "C:\App\Help\Manual.pdf".
		/// Path.Combine drops the earlier parts if a later part is rooted.
		/// </summary>
		public HelpInfo QueryHelpInfo()
		{
			var helpInfo = new HelpInfo {
				Name = Settings.Default.HelpDocumentName,
				Path = ConfigFileHelper.GetExecutingPath()
			};
			helpInfo.Path = Path.Combine(helpInfo.Path, Settings.Default.HelpDocumentPath);
			helpInfo.Path = Path.Combine(helpInfo.Path, helpInfo.Name);
			return helpInfo;
		}

		/// <summary>
		/// With isInner true the cache overlay is skipped, so the paths come back exactly as stored
		/// in the config file. The result can be null if loading fails and saving the default
		/// config then throws, because info has already been set to null.
		/// </summary>
		public OptionInfo QueryOptionInfo(bool isInner = false)
		{
			var info = new OptionInfo();
			try {
				var globalConfigFileDao = new GlobalConfigFileDao();
				info = _tryQueryOptionInfo();
				// Null means _tryQueryOptionInfo failed and has already logged it; the config file
				// is then overwritten with a default GlobalConfigInfo and its default Option is
				// returned.
				if (info == null) {
					var configInfo = new GlobalConfigInfo();
					var configFile = ConfigFileHelper.GetAppConfigFileName();
					globalConfigFileDao.Save(configInfo, configFile);
					info = configInfo.Option;
				}
				
				// The static caches take precedence over the stored paths, so callers see the
				// paths that ExecRestart would write, not the ones still in the file.
				if (!isInner) {
					if (!string.IsNullOrEmpty(OptionInfo.ProjectPathCache)) {
						info.ProjectPath = OptionInfo.ProjectPathCache;
					}
					if (!string.IsNullOrEmpty(OptionInfo.DriverPathCache)) {
						info.DriverPath = OptionInfo.DriverPathCache;
					}
				}
			} catch (System.Exception ex) {
				LogHelper.WriteToFile(System.Reflection.MethodBase.GetCurrentMethod(), LogType.ToFileError, ex);
			}
			
			return info;
		}
		
		/// <summary>
		/// Creates the config file with defaults when it does not exist, so Load only meets a
		/// missing file if that save failed. Returns null on any exception.
		/// </summary>
		private OptionInfo _tryQueryOptionInfo()
		{
			OptionInfo info = null;
			try {
				var globalConfigFileDao = new GlobalConfigFileDao();
				var configFile = ConfigFileHelper.GetAppConfigFileName();
				if (!File.Exists(configFile))
					globalConfigFileDao.Save(new GlobalConfigInfo(), configFile);

				var globalConfigInfo = globalConfigFileDao.Load(configFile);
				info = globalConfigInfo.Option;				
			} catch (System.Exception ex) {
				LogHelper.WriteToFile(System.Reflection.MethodBase.GetCurrentMethod(), LogType.ToFileError, ex);				
			}
			
			return info;
		}

		/// <summary>
		/// Directories are moved before anything is written, so a failed move leaves every file
		/// unchanged and returns ServiceOptionFileInvalid. The current paths come from the
		/// non-inner QueryOptionInfo, so after an earlier update with isRestartVar the comparison
		/// uses the cached paths, not the stored ones.
		/// </summary>
		public ServiceErrorCode UpdateOptionInfo(OptionInfo optionInfo, bool isMoveFiles, bool isRestartVar = false)
		{
			var errorCode = ServiceErrorCode.ServiceOk;
			try {
				var option = QueryOptionInfo();
				if (isMoveFiles) {
					if (option.DriverPath != optionInfo.DriverPath) {
						FileSystemHelper.DirectoryMove(option.DriverPath, optionInfo.DriverPath);
					}
					if (option.ProjectPath != optionInfo.ProjectPath) {
						FileSystemHelper.DirectoryMove(option.ProjectPath, optionInfo.ProjectPath);
					}
				}
				
				var globalConfigFileDao = new GlobalConfigFileDao();
				var globalConfig = globalConfigFileDao.Load(ConfigFileHelper.GetAppConfigFileName());	
				// The stored paths are kept here and written back before saving, so this method
				// changes every option except the two paths.
				var tempConfigurationProject = globalConfig.Option.ProjectPath;
				var tempDriverProject = globalConfig.Option.DriverPath;
				// This stores the caller's own object, so putting back the stored paths below also
				// changes ProjectPath and DriverPath on optionInfo as the caller sees it; the new
				// paths have already been read into the path file and the caches by then.
				globalConfig.Option = optionInfo;				

				//保存最近使用路径用于下次打开时能够找到文件夹
				var projectPathInfo = optionInfo.ProjectPath;
				// The path file holds one line, "project|driver"; for example "D:\Proj" and
				// "D:\Drv" give "D:\Proj|D:\Drv". It is written on every call, whatever
				// isRestartVar is.
				projectPathInfo += "|";
				projectPathInfo += optionInfo.DriverPath;
				File.WriteAllText(ConfigFileHelper.GetProjectPathFileName(), projectPathInfo);
				// Only with isRestartVar do the new paths enter the static caches that
				// QueryOptionInfo and ExecRestart read. Without it, they are kept only in the path
				// file.
				if (isRestartVar) {
					OptionInfo.ProjectPathCache = optionInfo.ProjectPath;
					OptionInfo.DriverPathCache = optionInfo.DriverPath;
				}
				globalConfig.Option.ProjectPath = tempConfigurationProject;
				globalConfig.Option.DriverPath = tempDriverProject;
				globalConfigFileDao.Save(globalConfig, ConfigFileHelper.GetAppConfigFileName());
			} catch (System.Exception ex) {
				LogHelper.WriteToFile(System.Reflection.MethodBase.GetCurrentMethod(), LogType.ToFileError, ex);
				errorCode = ServiceErrorCodeSources.ServiceOptionFileInvalid;
			}
			
			return errorCode;
		}

		/// <summary>
		/// Unlike UpdateOptionInfo, this writes the paths straight into the config file, moves no
		/// directories and leaves the static caches alone. The path file gets the same
		/// "project|driver" line.
		/// </summary>
		public ServiceErrorCode SetDefaultProjectPath(string configurationProjPath, string configureRootPath, string driverProjPath, string driverRootPath, bool showSettingOnStart)
		{
			var errorCode = ServiceErrorCode.ServiceOk;
			try {
				var globalConfigFileDao = new GlobalConfigFileDao();
				var globalConfig = globalConfigFileDao.Load(ConfigFileHelper.GetAppConfigFileName());
				globalConfig.Option.ProjectPath = configurationProjPath;
				globalConfig.Option.DriverPath = driverProjPath;
				globalConfig.Option.ProjectRootPath = configureRootPath;
				globalConfig.Option.DriverRootPath = driverRootPath;
				globalConfig.Option.UserSetSavePathStart = showSettingOnStart;

				//保存最近使用路径用于下次打开时能够找到文件夹
				var projectPathInfo = configurationProjPath;
				projectPathInfo += "|";
				projectPathInfo += driverProjPath;
				File.WriteAllText(ConfigFileHelper.GetProjectPathFileName(), projectPathInfo);
				
				globalConfigFileDao.Save(globalConfig, ConfigFileHelper.GetAppConfigFileName());
			} catch (System.Exception ex) {
				LogHelper.WriteToFile(System.Reflection.MethodBase.GetCurrentMethod(), LogType.ToFileError, ex);
				errorCode = ServiceErrorCodeSources.ServiceOptionFileInvalid;
			}
			
			return errorCode;
		}

		/// <summary>
		/// Copies each non-empty cache into the stored option and saves it; a null or empty cache
		/// keeps the stored path. The caches are not cleared afterwards.
		/// </summary>
		public ServiceErrorCode ExecRestart()
		{
			var errorCode = ServiceErrorCode.ServiceOk;
			try {
				var globalConfigFileDao = new GlobalConfigFileDao();
				var globalConfig = globalConfigFileDao.Load(ConfigFileHelper.GetAppConfigFileName());
				if (!string.IsNullOrEmpty(OptionInfo.ProjectPathCache)) {
					globalConfig.Option.ProjectPath = OptionInfo.ProjectPathCache;
				}
				if (!string.IsNullOrEmpty(OptionInfo.DriverPathCache)) {
					globalConfig.Option.DriverPath = OptionInfo.DriverPathCache;
				}
				globalConfigFileDao.Save(globalConfig, ConfigFileHelper.GetAppConfigFileName());
			} catch (System.Exception ex) {
				LogHelper.WriteToFile(System.Reflection.MethodBase.GetCurrentMethod(), LogType.ToFileError, ex);
				errorCode = ServiceErrorCodeSources.ServiceOptionFileInvalid;
			}
			
			return errorCode;
		}

		/// <summary>
		/// Same construction as _queryAboutInfo, but every value comes from DriverSingleSettings,
		/// and neither the OEM app name nor the brand hiding is applied.
		/// </summary>
		private AboutInfo _queryAboutInfoDriverSingle()
		{
			var aboutInfo = new AboutInfo {
				AppName = Properties.DriverSingleSettings.Default.AppName,
				AppId = Properties.DriverSingleSettings.Default.AppId,
				AppBuildInfo = Properties.DriverSingleSettings.Default.AppBuildInfo,
				AppCopyright = Properties.DriverSingleSettings.Default.AppCopyright,
				AppPublisher = Properties.DriverSingleSettings.Default.AppPublisher,
				AppPublisherUrl = Properties.DriverSingleSettings.Default.AppPublisherURL,
				AppVersion = Properties.DriverSingleSettings.Default.AppVersion,
				AppDescrible = Properties.DriverSingleSettings.Default.AppDescrible,
				MajorVersion = Properties.DriverSingleSettings.Default.MajorVersion, 
				MinorVersion = Properties.DriverSingleSettings.Default.MinorVersion, 
				Revision = Properties.DriverSingleSettings.Default.Revision,
				AppBuildSerialNumber = Properties.DriverSingleSettings.Default.AppBuildSerialNumber, 
				UsingChinese = Properties.DriverSingleSettings.Default.UsingChinese,
				UsingEnglish = Properties.DriverSingleSettings.Default.UsingEnglish,
				NeededDotNetFramework = Properties.DriverSingleSettings.Default.NeededDotNETFramework,
			};

			// Reads AppBuildDate from the INI file, passing today's date in yyyyMMdd form as the
			// default. Without the file, today's date is used.
			if (File.Exists(ConfigFileHelper.GetAppInfoFile())) {
				aboutInfo.AppBuildDate
					= IniFileHelper.IniGetStringValue(ConfigFileHelper.GetAppInfoFile(), 
					                                  "AppInfo", "AppBuildDate", DateTime.Now.ToString("yyyyMMdd"));
			} else {
				aboutInfo.AppBuildDate = DateTime.Now.ToString("yyyyMMdd");
			}
			
			// The settings strings serve as format templates: AppBuildInfo takes the build date
			// and serial number, and AppVersion takes major, minor and revision. For example,
			// "{0}.{1}.{2}" with 2, 1 and 5 gives "2.1.5".
			aboutInfo.AppBuildInfo = string.Format(aboutInfo.AppBuildInfo, 
				aboutInfo.AppBuildDate, aboutInfo.AppBuildSerialNumber);			

			aboutInfo.AppVersion = string.Format(aboutInfo.AppVersion, 
				aboutInfo.MajorVersion, aboutInfo.MinorVersion, aboutInfo.Revision);
			
			aboutInfo.AppCopyright = string.Format(aboutInfo.AppCopyright,
				                                       DateTime.Now.ToString("yyyy"));	
			
			return aboutInfo;
		}		
		
		/// <summary>
		/// The app name comes from OemSettingsManager with a fixed fallback argument; every other
		/// value comes from Settings.Default.
		/// </summary>
		private AboutInfo _queryAboutInfo()
		{
			var aboutInfo = new AboutInfo {
				AppName = OemSettingsManager.GetAppName("EasyCom"),
				AppId = Properties.Settings.Default.AppId,
				AppBuildInfo = Properties.Settings.Default.AppBuildInfo,
				AppCopyright = Properties.Settings.Default.AppCopyright,
				AppPublisher = Properties.Settings.Default.AppPublisher,
				AppPublisherUrl = Properties.Settings.Default.AppPublisherURL,
				AppVersion = Properties.Settings.Default.AppVersion,
				AppDescrible = Properties.Settings.Default.AppDescrible,
				MajorVersion = Properties.Settings.Default.MajorVersion, 
				MinorVersion = Properties.Settings.Default.MinorVersion, 
				Revision = Properties.Settings.Default.Revision,
				AppBuildSerialNumber = Properties.Settings.Default.AppBuildSerialNumber, 
				UsingChinese = Properties.Settings.Default.UsingChinese,
				UsingEnglish = Properties.Settings.Default.UsingEnglish,
				NeededDotNetFramework = Properties.Settings.Default.NeededDotNETFramework,
			};

			if (File.Exists(ConfigFileHelper.GetAppInfoFile())) {
				aboutInfo.AppBuildDate
					= IniFileHelper.IniGetStringValue(ConfigFileHelper.GetAppInfoFile(), 
					                                  "AppInfo", "AppBuildDate", DateTime.Now.ToString("yyyyMMdd"));
			} else {
				aboutInfo.AppBuildDate = DateTime.Now.ToString("yyyyMMdd");
			}
			
			aboutInfo.AppBuildInfo = string.Format(aboutInfo.AppBuildInfo, 
				aboutInfo.AppBuildDate, aboutInfo.AppBuildSerialNumber);			

			aboutInfo.AppVersion = string.Format(aboutInfo.AppVersion, 
				aboutInfo.MajorVersion, aboutInfo.MinorVersion, aboutInfo.Revision);
			
			aboutInfo.AppCopyright = string.Format(aboutInfo.AppCopyright,
				                                       DateTime.Now.ToString("yyyy"));	
			
			// When the OEM settings hide the brand, the publisher name and URL are blanked after
			// formatting, so callers get empty strings rather than null.
			var oemSettings = OemSettingsManager.Settings;
			if (!oemSettings.ShowBrand) {
				aboutInfo.AppPublisher = string.Empty;
				aboutInfo.AppPublisherUrl = string.Empty;
			}
			
			return aboutInfo;
		}
		
		/// <summary>
		/// Writes only when the INI file does not exist yet, so it is created once. The
		/// AppBuildDate it stores is the date of that first run, and later about queries read it
		/// back instead of using the current date.
		/// </summary>
		private void _writeAppInfo(AboutInfo aboutInfo)
		{
			if (aboutInfo == null || File.Exists(ConfigFileHelper.GetAppInfoFile()))
				return;
			
			IniFileHelper.IniWriteValue(ConfigFileHelper.GetAppInfoFile(), "AppInfo", "AppName", aboutInfo.AppName);
			IniFileHelper.IniWriteValue(ConfigFileHelper.GetAppInfoFile(), "AppInfo", "AppId", aboutInfo.AppId);
			IniFileHelper.IniWriteValue(ConfigFileHelper.GetAppInfoFile(), "AppInfo", "MajorVersion", aboutInfo.MajorVersion.ToString());
			IniFileHelper.IniWriteValue(ConfigFileHelper.GetAppInfoFile(), "AppInfo", "MinorVersion", aboutInfo.MinorVersion.ToString());
			IniFileHelper.IniWriteValue(ConfigFileHelper.GetAppInfoFile(), "AppInfo", "Revision", aboutInfo.Revision.ToString());
			IniFileHelper.IniWriteValue(ConfigFileHelper.GetAppInfoFile(), "AppInfo", "AppBuildDate", aboutInfo.AppBuildDate);
			IniFileHelper.IniWriteValue(ConfigFileHelper.GetAppInfoFile(), "AppInfo", "AppBuildSerialNumber", aboutInfo.AppBuildSerialNumber.ToString());
			IniFileHelper.IniWriteValue(ConfigFileHelper.GetAppInfoFile(), "AppInfo", "UsingChinese", aboutInfo.UsingChinese.ToString());
			IniFileHelper.IniWriteValue(ConfigFileHelper.GetAppInfoFile(), "AppInfo", "UsingEnglish", aboutInfo.UsingEnglish.ToString());
			IniFileHelper.IniWriteValue(ConfigFileHelper.GetAppInfoFile(), "AppInfo", "NeededDotNETFramework", aboutInfo.NeededDotNetFramework.ToString());
			
			// The shortcut and running-process keys are created empty, so their sections exist in
			// a fresh file.
			IniFileHelper.IniWriteValue(ConfigFileHelper.GetAppInfoFile(), "StartMenuShortcut", "StartMenuShortcut1", string.Empty);
			IniFileHelper.IniWriteValue(ConfigFileHelper.GetAppInfoFile(), "StartMenuShortcut", "StartMenuShortcut2", string.Empty);
			IniFileHelper.IniWriteValue(ConfigFileHelper.GetAppInfoFile(), "StartMenuShortcut", "StartMenuShortcut3", string.Empty);
			IniFileHelper.IniWriteValue(ConfigFileHelper.GetAppInfoFile(), "StartMenuShortcut", "StartMenuShortcut4", string.Empty);
			IniFileHelper.IniWriteValue(ConfigFileHelper.GetAppInfoFile(), "RuningProcessInfo", "RuningProcess1", string.Empty);
			IniFileHelper.IniWriteValue(ConfigFileHelper.GetAppInfoFile(), "RuningProcessInfo", "RuningProcess2", string.Empty);
			IniFileHelper.IniWriteValue(ConfigFileHelper.GetAppInfoFile(), "RuningProcessInfo", "RuningProcess3", string.Empty);
			IniFileHelper.IniWriteValue(ConfigFileHelper.GetAppInfoFile(), "RuningProcessInfo", "RuningProcess4", string.Empty);
		}
	}
}
