/*
 * Exception that carries an ExceptionType code and turns it into user-facing text when Message is
 * read. Most codes map to a localized string in the Resources class. The GUID-repeat,
 * lower-version and same-version codes return the text supplied by the thrower instead. Any other
 * code falls back to a generic resource string. The code is fixed at construction and is exposed
 * unchanged through ExceptionCode.
 */
using System;
using System.Windows;
using ExtensionService.Properties;

namespace ExtensionService.ExtensionsException
{
    /// <summary>
    /// 插件接口异常，包含失败的错误码，该错误码的意义详见ExceptionType
    /// </summary>
    public class ExtensionException : Exception
    {
        /// <summary>
        /// Assigned once in the constructor and never changed; it drives both ExceptionCode and the
        /// Message lookup.
        /// </summary>
        private ExceptionType _exceptionCode;
        /// <summary>
        /// Read only for the three codes whose message comes from the thrower; for every other code
        /// it is ignored.
        /// </summary>
        private string _outMsg;

        /// <summary>
        /// 相关构造函数
        /// </summary>
        /// <param name="exceptionCode">接口错误码，枚举类型ExceptionType</param>
        /// <param name="outMsg">外部带入的错误错</param>
        public ExtensionException(ExceptionType exceptionCode, string outMsg = "")
        {
            // No message is passed to the base Exception constructor. Message is overridden
            // instead, so the text is looked up in Resources again on every read.
            _exceptionCode = exceptionCode;
            _outMsg = outMsg;
        }

        /// <summary>
        /// 异常码
        /// </summary>
        public ExceptionType ExceptionCode
        {
            get
            {
                return _exceptionCode;
            }
        }

        /// <summary>
        /// 默认异常信息
        /// </summary>
        public override string Message
        {
            get
            {
                // Each read maps the stored code to text; no result is cached between reads.
                switch (_exceptionCode)
                {
                    case ExceptionType.kUnzipExtensionFail :
                        return Resources.Ext_ex11;
                    case ExceptionType.kGetFileMD5Fail :
                        return Resources.Ext_ex2;
                    case ExceptionType.kExtensionValidateMD5Fail:
                        return Resources.Ext_ex3;
                    case ExceptionType.kExtensionValidateFail :
                        return Resources.Ext_ex4;
                    case ExceptionType.kDownloadFileFail :
                        return Resources.Ext_ex5;
                    case ExceptionType.kParseXmlFileFail :
                        return Resources.Ext_ex6;
                    case ExceptionType.kServerInfolIniError :
                        return Resources.Ext_ex7;
                    case ExceptionType.kServerPathFileEmpty :
                        return Resources.Ext_ex8;
                    case ExceptionType.kPackInfoIniError :
                        return Resources.Ext_ex9;
                    case ExceptionType.kClearFileError :
                        return Resources.Ext_ex10;
                    case ExceptionType.kExtensionUsing :
                        return Resources.Ext_ex11;
                    case ExceptionType.kExtensionNotExist :
                        return Resources.Ext_ex12;
                    case ExceptionType.kCreateTempDirectoryFail :
                        return Resources.Ext_ex13;
                    case ExceptionType.kInstallFail :
                        return Resources.Ext_ex14;
                    case ExceptionType.kUninstallFail :
                        return Resources.Ext_ex15;
                    case ExceptionType.kDirNotExist :
                        return Resources.Ext_ex16;
                    case ExceptionType.kPathSearchExtensionFail :
                        return Resources.Ext_ex17;
                    case ExceptionType.kExtensionNotAllowedUninstall :
                        return Resources.Ext_ex18;
                    case ExceptionType.kMainProgramNotifyFailBeforeInstall :
                        return Resources.Ext_ex19;
                    case ExceptionType.kMainProgramNotifyFailAfterInstall :
                        return Resources.Ext_ex20;
                    case ExceptionType.kSignatureValidateFailed :
                        return Resources.Ext_ex21;
                    // The thrower builds these messages itself. If no outMsg was given, the
                    // empty-string default makes Message empty; for example, new
                    // ExtensionException(ExceptionType.kVersionSameFailed).Message is "".
                    case ExceptionType.kGuidRepeatFailed:
                        return _outMsg;
                    case ExceptionType.kVersionLowFailed:
                        return _outMsg;
                    case ExceptionType.kVersionSameFailed:
                        return _outMsg;
                    // Any code without its own case, including enum values added later, gets the
                    // generic Ext_ex22 text.
                    default :
                        return Resources.Ext_ex22;
                }

            }
        }
    }
}
