/*
 * Declares the application-information service: queries for the about, help and option data, and
 * calls that change the options, set the default configuration and driver project paths, or
 * restart, each of these calls answered with a ServiceErrorCode.
 */
using IxvaRix.Base.Entity;

namespace IxvaRix.Base.Bll
{
    /// <summary>
    /// 程序信息服务, implemented by AppInfoServiceImpl and handed out by BaseServiceManagement.
    /// </summary>
    public interface IAppInfoService
    {
        AboutInfo QueryAboutInfo();

        HelpInfo QueryHelpInfo();

        OptionInfo QueryOptionInfo(bool isInner = false);

        ServiceErrorCode UpdateOptionInfo(OptionInfo optionInfo, bool isMoveFiles, bool isRestartVar = false);

        ServiceErrorCode SetDefaultProjectPath(string configurationProjPath, string configureRootPath, string driverProjPath, string driverRootPath, bool showSettingOnStart);

        ServiceErrorCode ExecRestart();
    }
}
