/*
 * Lists the failure kinds the extension service reports: unpacking, MD5 checks, downloads, XML and
 * ini parsing, file cleanup, in-use or missing extensions, install and uninstall, host
 * notification around install, signature checks, and GUID or version conflicts.
 */
namespace ExtensionService.ExtensionsException
{
    /// <summary>
    /// 扩展服务的异常类型
    /// </summary>
    public enum ExceptionType
    {
        kUnzipExtensionFail,
        kGetFileMD5Fail,
        kExtensionValidateMD5Fail,
        kExtensionValidateFail,
        kDownloadFileFail,
        kParseXmlFileFail,
        kServerInfolIniError,
        kServerPathFileEmpty,
        kPackInfoIniError,
        kClearFileError,
        kExtensionUsing,
        kExtensionNotExist,
        kCreateTempDirectoryFail,
        kInstallFail,
        kUninstallFail,
        kDirNotExist,
        kPathSearchExtensionFail,
        kExtensionNotAllowedUninstall,
        kMainProgramNotifyFailBeforeInstall,
        kMainProgramNotifyFailAfterInstall,
        kSignatureValidateFailed,
        kGuidRepeatFailed,
        kVersionLowFailed,
        kVersionSameFailed
    }
}
