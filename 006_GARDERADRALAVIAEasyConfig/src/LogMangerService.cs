/*
 * Turns completion events from the offline configuration service and the online device service
 * into lines on an operation log pad. Connection attempts also go to a debug pad and a traffic
 * file. One shared LogManger instance backs every write. Whichever of InitialOperateLog or
 * InitialDebugLog runs first creates it, and the public Write, Clear and format methods forward to
 * it. InitialOperateLog also attaches the private handlers. Each handler reads the event's
 * UserState, picks an error, cancel or success resource string, fills it and writes it with the
 * current time, after GetFirstRowStr trims any error text to its first line.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Globalization;

using GARDERA.DRALAVIA.EasyConfig.Properties;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Static facade, so both pads share one LogManger and one set of event subscriptions. Callers
    /// reach the log only through these static methods and never hold the instance themselves.
    /// </summary>
    public static class LogMangerService
    {
        /// <summary>
        /// Null until one of the two Initial methods runs. Most forwarding methods below
        /// dereference it without a check, so calling them earlier throws NullReferenceException.
        /// The handlers are attached only after it is set, so they can use it directly.
        /// </summary>
        private static LogManger _logManger;

        /// <summary>
        /// 初始化操作记录
        /// </summary>
        public static void InitialOperateLog(OperateView view)
        {
            // Created lazily so the operation pad and the debug pad can be set up in either order
            // and still share the same instance.
            if (_logManger == null)
            {
                _logManger = new LogManger();
            }
            // The view is handed over before any handler is attached, so the first completion
            // event already has a pad to write to.
            _logManger.InitialOperateLog(view);
            // Subscriptions are added on every call and never removed. Calling InitialOperateLog
            // twice therefore makes each completion event write its line twice.
            MonitorOperateEvent();
        }

        /// <summary>
        /// 初始化调试记录
        /// </summary>
        public static void InitialDebugLog(DebugView view)
        {
            // Same lazy creation as InitialOperateLog. The debug path attaches no handlers, so
            // debug lines come only from explicit WriteDebugLog calls and from ConnectCompleted.
            if (null == _logManger)
            {
                _logManger = new LogManger();
            }
            // Only the view is registered here. Calling this before InitialOperateLog leaves every
            // completion event unobserved until InitialOperateLog also runs.
            _logManger.InitialDebugLog(view);
        }

        /// <summary>
        /// 切换操作记录时间格式
        /// </summary>
        public static void ChangeOperateTimeFormat(string format)
        {
            // Forwards with no null check, so a prior Initial call is required. The format string
            // is passed through unchanged for LogManger to apply.
            _logManger.ChangeOperateTimeFormat(format);
        }

        /// <summary>
        /// 写操作记录
        /// </summary>
        public static void WriteOperateLog(DateTime operateTime, string operate)
        {
            // Keeps the caller's timestamp, unlike the single-argument overload, which stamps
            // DateTime.Now. It has no null guard, so it needs a prior Initial call.
            _logManger.WriteOperateLog(operateTime, operate);
        }

        /// <summary>
        /// 写操作记录
        /// </summary>
        public static void WriteOperateLog(string operateTime, string operate)
        {
            // Takes the time as text that is passed through without conversion, so a caller can
            // supply preformatted or empty time text. There is no null guard here either.
            _logManger.WriteOperateLog(operateTime, operate);
        }

        /// <summary>
        /// 写操作记录
        /// </summary>
        public static void WriteOperateLog(string operate)
        {
            // Operations done before the operation pad exists (no workbench) are not shown.
            if (_logManger == null)
                return;
            // Stamped with local time at the moment of this call, which may be later than when the
            // logged operation actually happened.
            _logManger.WriteOperateLog(DateTime.Now, operate);
        }

        /// <summary>
        /// 写调试记录
        /// </summary>
        public static void WriteDebugLog(DateTime operateTime, string operate)
        {
            // Frames sent before the debug pad exists (no workbench) go only to the traffic file.
            if (_logManger == null)
                return;
            // Only this DateTime overload is guarded. The string-time and single-argument debug
            // overloads below assume an Initial call has already run.
            _logManger.WriteDebugLog(operateTime, operate);
        }

        /// <summary>
        /// 写调试记录
        /// </summary>
        public static void WriteDebugLog(string operateTime, string operate)
        {
            // No null guard, unlike the DateTime overload above, so calling it before a pad is set
            // up throws NullReferenceException.
            _logManger.WriteDebugLog(operateTime, operate);
        }

        /// <summary>
        /// 写调试记录
        /// </summary>
        public static void WriteDebugLog(string operate)
        {
            // Uses the same LogManger overload as the guarded method but skips its null check, so
            // it also requires initialisation.
            _logManger.WriteDebugLog(DateTime.Now, operate);
        }

        /// <summary>
        /// 清空操作记录
        /// </summary>
        public static void ClearOperateLog()
        {
            // Only the operation log can be cleared through this facade. No matching clear method
            // for the debug log appears in this class.
            _logManger.ClearOperateLog();
        }

        /// <summary>
        /// 监控操作事件
        /// </summary>
        private static void MonitorOperateEvent()
        {
            // Captured on the thread that calls InitialOperateLog, so the OpenCompleted lambda
            // below closes over the culture in effect at subscription time.
            CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
            CultureInfo currentUiCulture = Thread.CurrentThread.CurrentUICulture;

            //新建配置文件
            OfflineConfigService.CreateCompleted += CreateConfigCompleted;
            //编辑配置文件
            OfflineConfigService.EditCompleted += EditConfigCompleted;
            //打开配置文件
            OfflineConfigService.OpenCompleted += (sender, args) =>
            {
                // Applies the captured cultures to whatever thread raises OpenCompleted before the
                // message is built, so string.Format and the resource text use the subscriber's
                // culture. The change is not undone afterwards, so that thread keeps these
                // cultures for later work.
                Thread.CurrentThread.CurrentCulture = currentCulture;
                Thread.CurrentThread.CurrentUICulture = currentUiCulture;

                // The handler is wrapped in an anonymous lambda, so this subscription cannot later
                // be removed with -=, unlike the method-group subscriptions around it.
                OpenConfigCompleted(sender, args);
            };
            //保存配置文件
            OfflineConfigService.SaveCompleted += SaveConfigCompleted;
            //关闭配置文件
            OfflineConfigService.CloseCompleted += CloseConfigCompleted;
            //配置文件另存为
            OfflineConfigService.SaveAsCompleted += SaveAsConfigCompleted;
            //生成离线报表
            OfflineConfigService.GenerateReportSheetCompleted += OfflineGenerateConfigSheetCompleted;
            //离线复制配置
            OfflineConfigService.CopyConfigCompleted += OfflineCopyConfigCompleted;
            //新建工程
            OfflineConfigService.CreateProjectCompleted += OnCreateProjectCompleted;
            //打开工程
            OfflineConfigService.OpenProjectCompleted += OnOpenProjectCompleted;
            //关闭工程
            OfflineConfigService.CloseProjectCompleted += OnCloseProjectCompleted;
            //重命名工程
            OfflineConfigService.RenameProjectCompleted += OnRenameProjectCompleted;
            //新建配置文件夹
            OfflineConfigService.AddFolderCompleted += OnAddFolderCompleted;
            //导入配置文件夹
            OfflineConfigService.ImportFolderCompleted += OnImportFolderCompleted;
            //导出配置文件夹
            OfflineConfigService.ExportFolderCompleted += OnExportFolderCompleted;
            //复制配置文件夹
            OfflineConfigService.CopyFolderCompleted += OnCopyFolderCompleted;
            //剪切配置文件夹
            OfflineConfigService.CutFolderCompleted += OnCutFolderCompleted;
            //粘贴配置文件夹
            OfflineConfigService.PasteFolderCompleted += OnPasteFolderCompleted;
            //重命名配置文件夹
            OfflineConfigService.RenameFolderCompleted += OnRenameFolderCompleted;
            //删除配置文件夹
            OfflineConfigService.DeleteFolderCompleted += OnDeleteFolderCompleted;
            //新建配置文件
            OfflineConfigService.AddConfigFileCompleted += OnAddConfigFileCompleted;
            //导入配置文件
            OfflineConfigService.ImportConfigFileCompleted += OnImportConfigFileCompleted;
            //导出配置文件
            OfflineConfigService.ExportConfigFileCompleted += OnExportConfigFileCompleted;
            //复制配置文件
            OfflineConfigService.CopyConfigFileCompleted += OnCopyConfigFileCompleted;
            //剪切配置文件
            OfflineConfigService.CutConfigFileCompleted += OnCutConfigFileCompleted;
            //粘贴配置文件
            OfflineConfigService.PasteConfigFileCompleted += OnPasteConfigFileCompleted;
            //重命名配置文件
            OfflineConfigService.RenameConfigFileCompleted += OnRenameConfigFileCompleted;
            //删除配置文件
            OfflineConfigService.DeleteConfigFileCompleted += OnDeleteConfigFileCompleted;

            //连接设备
            OnlineConfigService.ConnectCompleted += ConnectCompleted;
            //断开设备
            OnlineConfigService.DisconnectCompleted += DisConnectCompleted;
            //导出设备配置
            OnlineConfigService.ExportConfigCompleted += ExportDeviceConfigCompleted;
            //写设备
            OnlineConfigService.WriteToDeviceCompleted += WriteFromDeviceCompleted;
            //在线生成历史数据数据
            OnlineConfigService.GenerateReportSheetCompleted += OnlineGenerateConfigSheetCompleted;
            //在线生成实时数据数据
            OnlineConfigService.ExportRealtimeDataCompleted += OnExportRealtimeDataCompleted;
            //在线遥控
            OnlineConfigService.SendControlCommandCompleted += SendControlCommandCompleted;
            //在线复制配置
            OnlineConfigService.CopyConfigCompleted += OnlineCopyConfigCompleted;
            //清空设备
            OnlineConfigService.ClearLogicChartsCompleted += ClearFromDeviceCompleted;
            // Both clear events share one handler, which expects the same two-string UserState
            // from each. The log line does not say which of the two clears ran.
            OnlineConfigService.ClearCustomizeCharactersCompleted += ClearFromDeviceCompleted;
        }

        #region 操作完成向操作区写日志

        /// <summary>
        /// 创建配置文件完成的处理
        /// </summary>
        private static void CreateConfigCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // UserState is read as the file name. Any other type gives null, which string.Format
            // renders as an empty placeholder instead of throwing.
            var fileName = args.UserState as string;
            // Error is tested before Cancelled, so a run that reports both is logged as a failure.
            // Most handlers in this region test the two in the same order.
            if (args.Error != null)
            {
                // GetFirstRowStr keeps only the first line of the exception message, so stack-like
                // multi-line text does not spill into the pad.
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_NewConfig_Failed, fileName, GetFirstRowStr(args.Error.Message)));
            }
            else if (args.Cancelled)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_NewConfig_Cancel, fileName));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_NewConfig, fileName));
            }
        }

        /// <summary>
        /// 编辑配置文件完成的处理
        /// </summary>
        private static void EditConfigCompleted(object sender, AsyncCompletedEventArgs arg)
        {
            // The array is copied into a list so that a null or wrongly typed UserState becomes an
            // empty list and is rejected by the count check below.
            var args = new List<string>();
            var strArgs = arg.UserState as string[];
            if (strArgs != null)
            {
                args.AddRange(strArgs);
            }
            // The state must hold exactly two entries: the original file name, then the new name,
            // or null when the edit kept the name. Any other count logs nothing, even on error.
            if (args.Count != 2)
            {
                return;
            }
            // The original name is used in every message, including the rename one.
            string fileName = args[0];

            if (arg.Error != null)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_EditConfig_Failed, fileName, GetFirstRowStr(arg.Error.Message)));
            }
            else if (arg.Cancelled)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_EditConfig_Cancel, fileName));
            }
            else
            {
                // A null second entry means the file was not renamed, so the plain edit message is
                // used.
                var newName = args[1];
                if (newName == null)
                {
                    _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_EditConfig, fileName));
                }
                else
                {
                    // The new name arrives without an extension, so the original file's extension
                    // is appended. For fileName "plant.cfg" and newName "plant2" the message shows
                    // "plant2.cfg". If fileName has no extension, GetExtension returns an empty
                    // string and newName is shown as given.
                    var extension = Path.GetExtension(fileName);
                    _logManger.WriteOperateLog(DateTime.Now,
                        string.Format(Resources.Log_EditConfig_Rename, fileName, newName + extension));
                }
            }
        }

        /// <summary>
        /// 打开配置文件完成的处理
        /// </summary>
        private static void OpenConfigCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // Runs after the subscribing lambda has already applied the captured cultures.
            // UserState is read as the file name.
            string fileName = args.UserState as string;
            CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
            CultureInfo currentUiCulture = Thread.CurrentThread.CurrentUICulture;

            Thread.CurrentThread.CurrentCulture = currentCulture;
            Thread.CurrentThread.CurrentUICulture = currentUiCulture;

            // Same error, cancel, success order as the create handler. Only the failure text
            // carries the first line of the exception message.
            if (args.Error != null)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_OpenConfig_Failed, fileName, GetFirstRowStr(args.Error.Message)));
            }
            else if (args.Cancelled)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_OpenConfig_Cancel, fileName));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_OpenConfig, fileName));
            }
        }

        /// <summary>
        /// 保存配置文件完成的处理
        /// </summary>
        private static void SaveConfigCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // Keyed by the file name in UserState. A non-string state still logs, with an empty
            // name in the message.
            string fileName = args.UserState as string;
            if (args.Error != null)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_SaveConfig_Failed, fileName, GetFirstRowStr(args.Error.Message)));
            }
            else if (args.Cancelled)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_SaveConfig_Cancel, fileName));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_SaveConfig, fileName));
            }
        }

        /// <summary>
        /// 关闭配置文件完成的处理
        /// </summary>
        private static void CloseConfigCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // Same pattern as the save handler, with the close resource strings.
            string fileName = args.UserState as string;
            if (args.Error != null)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_CloseConfig_Failed, fileName, GetFirstRowStr(args.Error.Message)));
            }
            else if (args.Cancelled)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_CloseConfig_Cancel, fileName));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_CloseConfig, fileName));
            }
        }

        /// <summary>
        /// 配置文件另存为完成的处理
        /// </summary>
        private static void SaveAsConfigCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // UserState must be a two-element string array: the previous path, then the new path.
            var strArgs = args.UserState as string[];
            // Any other shape logs nothing at all, including when the save-as failed.
            if (strArgs != null && strArgs.Length == 2)
            {
                var preFileNamePath = strArgs[0];
                var curFilePath = strArgs[1];

                // The failure and cancel messages name only the previous path. The new path
                // appears only in the success message.
                if (args.Error != null)
                {
                    _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_SaveAsConfig_Failed,
                        preFileNamePath, GetFirstRowStr(args.Error.Message)));
                }
                else if (args.Cancelled)
                {
                    _logManger.WriteOperateLog(DateTime.Now,
                        string.Format(Resources.Log_SaveAsConfig_Cancel, preFileNamePath));
                }
                else
                {
                    _logManger.WriteOperateLog(DateTime.Now,
                        string.Format(Resources.Log_SaveAsConfig, preFileNamePath, curFilePath));
                }
            }
        }

        /// <summary>
        /// 离线复制配置数据完成
        /// </summary>
        private static void OfflineCopyConfigCompleted(object sender, AsyncCompletedEventArgs arg)
        {
            // UserState is a list of Uris: the first points at the source group, the rest at the
            // groups it was copied to. Fewer than two entries means there is no target to report.
            var userState = arg.UserState as List<Uri>;
            if (userState == null || userState.Count < 2)
            {
                return;
            }
            string filePath = "";
            // The file path comes from the config file that owns the first Uri. It stays empty if
            // no opened file matches, which later suppresses the log line.
            OpenedConfigFile configFile = OfflineConfigService.GetConfigFileByUri(userState[0]);
            if (configFile != null)
            {
                filePath = configFile.OfflineDevice.FilePath;
            }
            string preGroupName = "";
            ParamConfigGroup preGroup = OfflineConfigService.GetConfigGroupData(userState[0]);
            if (preGroup != null)
            {
                preGroupName = preGroup.GroupName;
            }
            string curGroupName = "";
            // Target names are joined with Log_Seperator in list order, and targets whose lookup
            // returns null are skipped. For source A with targets B, an unknown Uri, then C,
            // curGroupName becomes B, the separator, then C.
            for (int i = 1; i < userState.Count; i++)
            {
                ParamConfigGroup curGroup = OfflineConfigService.GetConfigGroupData(userState[i]);
                // The source group is checked inside the loop as well, so a missing source leaves
                // curGroupName empty and the method returns below.
                if (preGroup != null && curGroup != null)
                {
                    if (String.IsNullOrEmpty(curGroupName))
                    {
                        curGroupName = curGroup.GroupName;
                    }
                    else
                    {
                        curGroupName += Resources.Log_Seperator + curGroup.GroupName;
                    }
                }
            }

            // If the file path, the source name or the joined target names could not be resolved,
            // the copy is not logged, even when the event carries an error.
            if (String.IsNullOrEmpty(filePath) || String.IsNullOrEmpty(preGroupName) || String.IsNullOrEmpty(curGroupName))
            {
                return;
            }

            if (arg.Error != null)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_OfflineCopyConfig_Failed, filePath, preGroupName, curGroupName, GetFirstRowStr(arg.Error.Message)));
            }
            else if (arg.Cancelled)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_OfflineCopyConfig_Cancel, filePath, preGroupName, curGroupName));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_OfflineCopyConfig, filePath, preGroupName, curGroupName));
            }
        }


        #region 工程、配置文件夹及配置文件

        /// <summary>
        /// OnCreateProjectCompleted方法
        /// 新建工程完成后向配置运行日志中打印相关信息
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="args">异步计算完成后返回的参数包</param>
        private static void OnCreateProjectCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // A missing or non-string UserState skips logging entirely. The config-file handlers
            // above instead log with an empty name.
            var projectName = args.UserState as string;
            if (projectName == null)
            {
                return;
            }

            // Only Error is inspected and Cancelled is ignored, so a run without an error is
            // logged with the success text. Every handler in this region does the same except
            // OnExportConfigFileCompleted.
            if (args.Error == null)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_NewProject, projectName));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_NewProjectFailed, projectName, GetFirstRowStr(args.Error.Message)));
            }
        }

        /// <summary>
        /// OnOpenProjectCompleted方法
        /// 打开工程完成后向离线配置运行日志中打印相关信息
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="args">异步计算完成后返回的参数包</param>
        private static void OnOpenProjectCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // UserState here is the project path rather than a project name.
            var projectPath = args.UserState as string;
            if (projectPath == null)
            {
                return;
            }

            if (args.Error == null)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_OpenProject, projectPath));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_OpenProjectFailed, projectPath, GetFirstRowStr(args.Error.Message)));
            }
        }

        /// <summary>
        /// OnCloseProjectCompleted方法
        /// 关闭工程完成后向离线配置运行日志中打印相关信息
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="args">异步计算完成后返回的参数包</param>
        private static void OnCloseProjectCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // Same path-based state as opening. A failed close is reported with the first line of
            // its error.
            var projectPath = args.UserState as string;
            if (projectPath == null)
            {
                return;
            }

            if (args.Error == null)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_CloseProject, projectPath));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_CloseProjectFailed, projectPath, GetFirstRowStr(args.Error.Message)));
            }
        }

        /// <summary>
        /// OnRenameProjectCompleted方法
        /// 重命名工程完成后向离线配置运行日志中打印相关信息
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="args">异步计算完成后返回的参数包</param>
        private static void OnRenameProjectCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // Expects the old and new names at indexes 0 and 1. Only null is rejected, so an array
            // shorter than two throws IndexOutOfRangeException when the message is built.
            var paths = args.UserState as string[];
            if (paths == null)
            {
                return;
            }

            if (args.Error == null)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_RenameProject, paths[0], paths[1]));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_RenameProjectFailed, paths[0], paths[1], GetFirstRowStr(args.Error.Message)));
            }
        }

        /// <summary>
        /// OnAddFolderCompleted方法
        /// 新建配置文件夹完成后向离线配置运行日志中打印相关信息
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="args">异步计算完成后返回的参数包</param>
        private static void OnAddFolderCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // UserState is the new folder's path. A non-string state logs nothing.
            var folderPath = args.UserState as string;
            if (folderPath == null)
            {
                return;
            }

            if (args.Error == null)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_AddFolder, folderPath));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_AddFolderFailed, folderPath, GetFirstRowStr(args.Error.Message)));
            }
        }
        /// <summary>
        /// OnImportFolderCompleted方法
        /// 导入配置文件夹完成后向离线配置运行日志中打印相关信息
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="args">异步计算完成后返回的参数包</param>
        private static void OnImportFolderCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // UserState is a folder name, written into the message as it stands.
            var folderName = args.UserState as string;
            if (folderName == null)
            {
                return;
            }

            if (args.Error == null)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_ImportFolder, folderName));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_ImportFolderFailed, folderName, GetFirstRowStr(args.Error.Message)));
            }
        }

        /// <summary>
        /// OnExportFolderCompleted方法
        /// 导出配置文件夹完成后向离线配置运行日志中打印相关信息
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="args">异步计算完成后返回的参数包</param>
        private static void OnExportFolderCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // The export handler reads a string path in the same way. Without one, neither success
            // nor failure is recorded.
            var folderPath = args.UserState as string;
            if (folderPath == null)
            {
                return;
            }

            if (args.Error == null)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_ExportFolder, folderPath));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_ExportFolderFailed, folderPath, GetFirstRowStr(args.Error.Message)));
            }
        }
        /// <summary>
        /// OnCopyFolderCompleted方法
        /// 复制配置文件夹完成后向离线配置运行日志中打印相关信息
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="args">异步计算完成后返回的参数包</param>
        private static void OnCopyFolderCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // Copy records only the one path carried in UserState.
            var folderPath = args.UserState as string;
            if (folderPath == null)
            {
                return;
            }

            if (args.Error == null)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_CopyFolder, folderPath));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_CopyFolderFailed, folderPath, GetFirstRowStr(args.Error.Message)));
            }
        }

        /// <summary>
        /// OnCutFolderCompleted方法
        /// 剪切配置文件夹完成后向离线配置运行日志中打印相关信息
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="args">异步计算完成后返回的参数包</param>
        private static void OnCutFolderCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // Cut follows the same single-path rule as copy.
            var folderPath = args.UserState as string;
            if (folderPath == null)
            {
                return;
            }

            if (args.Error == null)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_CutFolder, folderPath));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_CutFolderFailed, folderPath, GetFirstRowStr(args.Error.Message)));
            }
        }

        /// <summary>
        /// OnPasteFolderCompleted方法
        /// 粘贴配置文件夹完成后向离线配置运行日志中打印相关信息
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="args">异步计算完成后返回的参数包</param>
        private static void OnPasteFolderCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // The paste state is read as a single string, named filePath here although it is a
            // folder operation.
            var filePath = args.UserState as string;
            if (filePath == null)
            {
                return;
            }

            if (args.Error == null)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_PasteFolder, filePath));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_PasteFolderFailed, filePath, GetFirstRowStr(args.Error.Message)));
            }
        }

        /// <summary>
        /// OnRenameFolderCompleted方法
        /// 重命名配置文件夹完成后向离线配置运行日志中打印相关信息
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="args">异步计算完成后返回的参数包</param>
        private static void OnRenameFolderCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // Same two-entry array rule as project rename: old name first, new name second, length
            // not checked.
            var paths = args.UserState as string[];
            if (paths == null)
            {
                return;
            }

            if (args.Error == null)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_RenameFolder, paths[0], paths[1]));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_RenameFolderFailed, paths[0], paths[1], GetFirstRowStr(args.Error.Message)));
            }
        }

        /// <summary>
        /// OnDeleteFolderCompleted方法
        /// 删除配置文件夹完成后向离线配置运行日志中打印相关信息
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="args">异步计算完成后返回的参数包</param>
        private static void OnDeleteFolderCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // Delete logs the path carried in UserState. Whether the folder was actually removed
            // is judged only by Error.
            var folderPath = args.UserState as string;
            if (folderPath == null)
            {
                return;
            }

            if (args.Error == null)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_DeleteFolder, folderPath));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_DeleteFolderFailed, folderPath, GetFirstRowStr(args.Error.Message)));
            }
        }

        /// <summary>
        /// OnAddConfigFileCompleted方法
        /// 新建配置文件完成后向离线配置运行日志中打印相关信息
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="args">异步计算完成后返回的参数包</param>
        private static void OnAddConfigFileCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // The config-file handlers from here mirror the folder ones, each keyed by one string
            // path.
            var filePath = args.UserState as string;
            if (filePath == null)
            {
                return;
            }

            if (args.Error == null)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_AddConfigFile, filePath));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_AddConfigFileFailed, filePath, GetFirstRowStr(args.Error.Message)));
            }
        }

        /// <summary>
        /// OnImportConfigFileCompleted方法
        /// 导入配置文件完成后向离线配置运行日志中打印相关信息
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="args">异步计算完成后返回的参数包</param>
        private static void OnImportConfigFileCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // Import is keyed by the file path and reports success or failure only.
            var filePath = args.UserState as string;
            if (filePath == null)
            {
                return;
            }

            if (args.Error == null)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_ImportConfigFile, filePath));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_ImportConfigFileFailed, filePath, GetFirstRowStr(args.Error.Message)));
            }
        }

        /// <summary>
        /// OnExportConfigFileCompleted方法
        /// 导出配置文件完成后向离线配置运行日志中打印相关信息
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="args">异步计算完成后返回的参数包</param>
        private static void OnExportConfigFileCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // This is the one handler in the region that checks Cancelled, and it does so before
            // Error. A cancelled export is therefore logged as cancelled even if an error is also
            // set.
            var filePath = args.UserState as string;
            if (filePath == null)
            {
                return;
            }

            if (args.Cancelled)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_CancelExportConfigFile, filePath));
            }
            else if (args.Error == null)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_ExportConfigFile, filePath));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_ExportConfigFileFailed, filePath, GetFirstRowStr(args.Error.Message)));
            }
        }

        /// <summary>
        /// OnCopyConfigFileCompleted方法
        /// 复制配置文件完成后向离线配置运行日志中打印相关信息
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="args">异步计算完成后返回的参数包</param>
        private static void OnCopyConfigFileCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // Copy logs the single path from UserState.
            var filePath = args.UserState as string;
            if (filePath == null)
            {
                return;
            }

            if (args.Error == null)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_CopyConfigFile, filePath));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_CopyConfigFileFailed, filePath, GetFirstRowStr(args.Error.Message)));
            }
        }

        /// <summary>
        /// OnCutConfigFileCompleted方法
        /// 剪切配置文件完成后向离线配置运行日志中打印相关信息
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="args">异步计算完成后返回的参数包</param>
        private static void OnCutConfigFileCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // Cut uses the same single-path state.
            var filePath = args.UserState as string;
            if (filePath == null)
            {
                return;
            }

            if (args.Error == null)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_CutConfigFile, filePath));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_CutConfigFileFailed, filePath, GetFirstRowStr(args.Error.Message)));
            }
        }

        /// <summary>
        /// OnPasteConfigFileCompleted方法
        /// 粘贴配置文件完成后向离线配置运行日志中打印相关信息
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="args">异步计算完成后返回的参数包</param>
        private static void OnPasteConfigFileCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // Paste reports the path carried in UserState.
            var filePath = args.UserState as string;
            if (filePath == null)
            {
                return;
            }

            if (args.Error == null)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_PasteConfigFile, filePath));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_PasteConfigFileFailed, filePath, GetFirstRowStr(args.Error.Message)));
            }
        }

        /// <summary>
        /// OnRenameConfigFileCompleted方法
        /// 重命名配置文件完成后向离线配置运行日志中打印相关信息
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="args">异步计算完成后返回的参数包</param>
        private static void OnRenameConfigFileCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // Rename again reads old and new names from indexes 0 and 1, with only a null check
            // before indexing.
            var paths = args.UserState as string[];
            if (paths == null)
            {
                return;
            }

            if (args.Error == null)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_RenameConfigFile, paths[0], paths[1]));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_RenameConfigFileFailed, paths[0], paths[1], GetFirstRowStr(args.Error.Message)));
            }
        }

        /// <summary>
        /// OnDeleteConfigFileCompleted方法
        /// 删除配置文件完成后向离线配置运行日志中打印相关信息
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="args">异步计算完成后返回的参数包</param>
        private static void OnDeleteConfigFileCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // Delete mirrors the folder delete handler, keyed by the file path.
            var filePath = args.UserState as string;
            if (filePath == null)
            {
                return;
            }

            if (args.Error == null)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_DeleteConfigFile, filePath));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_DeleteConfigFileFailed, filePath, GetFirstRowStr(args.Error.Message)));
            }
        }

        #endregion


        /// <summary>
        /// 连接设备完成的处理
        /// </summary>
        private static void ConnectCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // One timestamp is taken up front so the debug pad, the traffic file and the operation
            // pad all show the same time for this connection attempt.
            DateTime dateTime = DateTime.Now;
            // UserState is the port name, used in the failure, cancel and success messages.
            string portName = args.UserState as string;
            string log;

            if (args.Error != null)
            {
                log = string.Format(Resources.Log_Connect_Failed, portName, GetFirstRowStr(args.Error.Message));
                // Failure text is written to three places in order: the debug pad, the traffic
                // file, then the operation pad.
                _logManger.WriteDebugLog(dateTime, log);
                // CommLogFileManager.Write receives a finished string, so the bracketed timestamp
                // is built here with the Format_DateTime pattern.
                CommLogFileManager.Write(string.Format("[{0}] {1}",
                    dateTime.ToString(Resources.Format_DateTime), log));
                _logManger.WriteOperateLog(dateTime, log);
            }
            else if (args.Cancelled)
            {
                // The cancel path writes the same three outputs as the failure path, without error
                // text.
                log = string.Format(Resources.Log_Connect_Cancel, portName);
                _logManger.WriteDebugLog(dateTime, log);
                CommLogFileManager.Write(string.Format("[{0}] {1}",
                    dateTime.ToString(Resources.Format_DateTime), log));
                _logManger.WriteOperateLog(dateTime, log);
            }
            else
            {
                // The connected device is found by the current communication settings, not by the
                // port name in UserState. If no device matches, the detail block is skipped but
                // the connect line is still written.
                ConnectedDevice device = OnlineConfigService.GetConnectedDeviceByCommPara(AppConfig.CommSettings);
                if (device != null)
                {
                    // The detail line names the device model and its serial number.
                    log = string.Format(Resources.Log_ConnectDetail, device.OnlineDevice.ModelInfo.Model,
                     device.OnlineDevice.Device.SerialNumber);
                    // Blank entries before and after set the detail line apart in the debug pad.
                    // The traffic file gets the same framing just below.
                    _logManger.WriteDebugLog(string.Empty, string.Empty);
                    _logManger.WriteDebugLog(dateTime, log);
                    _logManger.WriteDebugLog(string.Empty, string.Empty);
                    CommLogFileManager.Write(string.Empty);
                    CommLogFileManager.Write(string.Format("[{0}] {1}",
                        dateTime.ToString(Resources.Format_DateTime), log));
                    CommLogFileManager.Write(string.Empty);
                }

                // The operation pad gets only the port-level message, not the model and serial
                // detail.
                _logManger.WriteOperateLog(dateTime, string.Format(Resources.Log_Connect, portName));
            }
        }

        /// <summary>
        /// 断开连接完成的处理
        /// </summary>
        private static void DisConnectCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // From here on, handlers write only to the operation pad. ConnectCompleted is the only
            // handler that also writes to the debug pad and the traffic file.
            string portName = args.UserState as string;
            if (args.Error != null)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_Disonnect_Failed, portName, GetFirstRowStr(args.Error.Message)));
            }
            else if (args.Cancelled)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_Disonnect_Cancel, portName));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_Disconnect, portName));
            }
        }

        /// <summary>
        /// 导出设备配置完成的处理
        /// </summary>
        private static void ExportDeviceConfigCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // UserState here is the model name.
            string model = args.UserState as string;
            if (args.Error != null)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_Export_Failed, model, GetFirstRowStr(args.Error.Message)));
            }
            else if (args.Cancelled)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_Export_Cancel, model));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_Export, model));
            }
        }

        /// <summary>
        /// 从设备读取数据完成的处理
        /// </summary>
        public static void ReadFromDeviceCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // Public, and not attached in MonitorOperateEvent, so it writes only when it is
            // subscribed elsewhere or called directly.
            var logedArgs = args.UserState as string[];
            // Requires exactly two strings, the model then the group name. Any other shape is
            // ignored, including on error.
            if (logedArgs == null || logedArgs.Length != 2)
            {
                return;
            }
            string model = logedArgs[0];
            string groupName = logedArgs[1];

            if (args.Error != null)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_ReadFromDevice_Failed, model, groupName, GetFirstRowStr(args.Error.Message)));
            }
            else if (args.Cancelled)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_ReadFromDevice_Cancel, model, groupName));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_ReadFromDevice, model, groupName));
            }
        }

        /// <summary>
        /// 写设备数据完成的处理
        /// </summary>
        private static void WriteFromDeviceCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // Same two-string shape, read as the device name then the file name.
            var logedArgs = args.UserState as string[];
            if (logedArgs == null || logedArgs.Length != 2)
            {
                return;
            }
            string deivceName = logedArgs[0];
            string fileName = logedArgs[1];

            if (args.Error != null)
            {
                _logManger.WriteOperateLog(DateTime.Now,
                    string.Format(Resources.Log_WriteToDevice_Failed, deivceName,
                        fileName, GetFirstRowStr(args.Error.Message)));
            }
            else if (args.Cancelled)
            {
                _logManger.WriteOperateLog(DateTime.Now,
                    string.Format(Resources.Log_WriteToDevice_Cancel, deivceName, fileName));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_WriteToDevice, deivceName, fileName));
            }
        }

        /// <summary>
        /// 离线生成报表数据完成的处理
        /// </summary>
        private static void OfflineGenerateConfigSheetCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // UserState is the selected config file name. A non-string state still logs, with an
            // empty name.
            string selectedConfigFile = args.UserState as string;
            if (args.Error != null)
            {
                _logManger.WriteOperateLog(DateTime.Now,
                    string.Format(Resources.Log_OfflineGenerateConfig_Failed, selectedConfigFile, GetFirstRowStr(args.Error.Message)));
            }
            else if (args.Cancelled)
            {
                _logManger.WriteOperateLog(DateTime.Now,
                    string.Format(Resources.Log_OfflineGenerateConfig_Cancel, selectedConfigFile));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now,
                    string.Format(Resources.Log_OfflineGenerateConfig, selectedConfigFile));
            }
        }

        /// <summary>
        /// 在线生成报表数据完成的处理
        /// </summary>
        private static void OnlineGenerateConfigSheetCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // Two shapes are accepted. A string names a config file and uses the report messages.
            // Otherwise a List<object> holding an operation name and a group Uri selects the
            // history-export messages.
            var configUri = args.UserState as string;
            if (configUri != null)
            {
                var selectedConfigFile = configUri;
                if (args.Error != null)
                {
                    _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_OnlineGenerateConfig_Failed,
                        selectedConfigFile, GetFirstRowStr(args.Error.Message)));
                }
                else if (args.Cancelled)
                {
                    _logManger.WriteOperateLog(DateTime.Now,
                        string.Format(Resources.Log_OnlineGenerateConfig_Cancel, selectedConfigFile));
                }
                else
                {
                    _logManger.WriteOperateLog(DateTime.Now,
                        string.Format(Resources.Log_OnlineGenerateConfig, selectedConfigFile));
                }
            }
            else
            {
                var args2 = args.UserState as List<object>;
                if (args2 != null)
                {
                    List<object> logedArgs = args2;
                    // The list must have exactly two entries. Index 1 is cast with as, so a
                    // non-Uri value passes null to GetFunctionGroupData.
                    if (logedArgs.Count == 2)
                    {
                        IDeviceFunctionGroup group = OnlineConfigService.GetFunctionGroupData(logedArgs[1] as Uri);
                        var opName = logedArgs[0] as string;
                        // Without a resolvable group nothing is written, whatever the outcome.
                        if (group != null)
                        {
                            if (args.Error != null)
                            {
                                _logManger.WriteOperateLog(DateTime.Now,
                                    string.Format(Resources.Log_ExportHistory_Failed, opName, group.GroupName,
                                        GetFirstRowStr(args.Error.Message)));
                            }
                            else if (args.Cancelled)
                            {
                                _logManger.WriteOperateLog(DateTime.Now,
                                    string.Format(Resources.Log_ExportHistory_Cancel, opName, group.GroupName));
                            }
                            else
                            {
                                _logManger.WriteOperateLog(DateTime.Now,
                                    string.Format(Resources.Log_ExportHistory, opName, group.GroupName));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 在线生成实时数据数据完成的处理
        /// </summary>
        private static void OnExportRealtimeDataCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // Only a string UserState is logged. Any other shape produces no entry, not even on
            // failure.
            var configUri = args.UserState as string;

            if (configUri != null)
            {
                var selectedConfigFile = configUri;
                if (args.Error != null)
                {
                    _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_ExportRealtimeData_Failed,
                        selectedConfigFile, GetFirstRowStr(args.Error.Message)));
                }
                else if (args.Cancelled)
                {
                    _logManger.WriteOperateLog(DateTime.Now,
                        string.Format(Resources.Log_ExportRealtimeData_Cancel, selectedConfigFile));
                }
                else
                {
                    _logManger.WriteOperateLog(DateTime.Now,
                        string.Format(Resources.Log_ExportRealtimeData, selectedConfigFile));
                }
            }
        }

        /// <summary>
        /// 设备操作完成的处理
        /// </summary>
        private static void SendControlCommandCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // UserState must be the Uri of the controlled resource. The resource's type decides
            // which message set is used.
            var doUri = args.UserState as Uri;

            if (doUri != null)
            {
                IDeviceResource doParam = OnlineConfigService.GetDeviceResource(doUri);

                // A digital output is named by DoName and a DeviceControlCommand by CommandName.
                // Any other resource type, or an unresolved Uri, logs nothing.
                if (doParam is DigitalOutput)
                {
                    var devicOutput = doParam as DigitalOutput;

                    if (args.Error != null)
                    {
                        _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_RemoteControl_Failed,
                            devicOutput.DoName, GetFirstRowStr(args.Error.Message)));
                    }
                    else if (args.Cancelled)
                    {
                        _logManger.WriteOperateLog(DateTime.Now,
                            string.Format(Resources.Log_CloseConfig_Cancel, devicOutput.DoName));
                    }
                    else
                    {
                        _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_RemoteControl,
                            devicOutput.DoName));
                    }
                }
                else if (doParam is DeviceControlCommand)
                {
                    var deviceControlCommand = doParam as DeviceControlCommand;
                    if (deviceControlCommand != null)
                    {
                        if (args.Error != null)
                        {
                            _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_DeviceOperate_Failed,
                                deviceControlCommand.CommandName, GetFirstRowStr(args.Error.Message)));
                        }
                        else if (args.Cancelled)
                        {
                            _logManger.WriteOperateLog(DateTime.Now,
                                string.Format(Resources.Log_DeviceOperate_Cancel, deviceControlCommand.CommandName));
                        }
                        else
                        {
                            _logManger.WriteOperateLog(DateTime.Now,
                                string.Format(Resources.Log_DeviceOperate, deviceControlCommand.CommandName));
                        }
                    }

                }
            }

        }

        /// <summary>
        /// 在线复制配置数据完成
        /// </summary>
        private static void OnlineCopyConfigCompleted(object sender, AsyncCompletedEventArgs arg)
        {
            // Online counterpart of OfflineCopyConfigCompleted. The first Uri gives the connected
            // device and the source group, the rest give the target groups.
            var userState = arg.UserState as List<Uri>;
            if (userState == null || userState.Count < 2)
            {
                return;
            }
            string deviceName = "";
            ConnectedDevice device = OnlineConfigService.GetConnectedDeviceByUri(userState[0]);
            if (device != null)
            {
                // The device is identified in the message by its model string.
                deviceName = device.OnlineDevice.ModelInfo.Model;
            }
            string preGroupName = "";
            IDeviceFunctionGroup preDeviceFunctionGroup = OnlineConfigService.GetFunctionGroupData(userState[0]);
            if (preDeviceFunctionGroup != null)
            {
                preGroupName = preDeviceFunctionGroup.GroupName;
            }
            string curGroupName = "";
            // Targets are joined with Log_Seperator in list order, skipping unresolved groups.
            // Nothing is added if the source group is missing.
            for (int i = 1; i < userState.Count; i++)
            {
                IDeviceFunctionGroup curDeviceFunctionGroup = OnlineConfigService.GetFunctionGroupData(userState[i]);
                if (preDeviceFunctionGroup != null && curDeviceFunctionGroup != null)
                {
                    if (String.IsNullOrEmpty(curGroupName))
                    {
                        curGroupName = curDeviceFunctionGroup.GroupName;
                    }
                    else
                    {
                        curGroupName += Resources.Log_Seperator + curDeviceFunctionGroup.GroupName;
                    }
                }
            }

            // If the device, the source or every target failed to resolve, the copy goes unlogged
            // regardless of outcome.
            if (String.IsNullOrEmpty(deviceName) || string.IsNullOrEmpty(preGroupName) || string.IsNullOrEmpty(curGroupName))
            {
                return;
            }

            if (arg.Error != null)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_OnlineCopyConfig_Failed, deviceName, preGroupName, curGroupName, GetFirstRowStr(arg.Error.Message)));
            }
            else if (arg.Cancelled)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_OnlineCopyConfig_Cancel, deviceName, preGroupName, curGroupName));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_OnlineCopyConfig, deviceName, preGroupName, curGroupName));
            }
        }

        /// <summary>
        /// 从设备清除数据完成的处理
        /// </summary>
        private static void ClearFromDeviceCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // Shared by the logic-chart and custom-character clear events. UserState must be the
            // device name then the group name, exactly two strings.
            var logedArgs = args.UserState as string[];
            if (logedArgs == null || logedArgs.Length != 2)
            {
                return;
            }
            string deivceName = logedArgs[0];
            string groupName = logedArgs[1];

            if (args.Error != null)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_ClearToDevice_Failed, deivceName, groupName, GetFirstRowStr(args.Error.Message)));
            }
            else if (args.Cancelled)
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_ClearToDevice_Cancel, deivceName, groupName));
            }
            else
            {
                _logManger.WriteOperateLog(DateTime.Now, string.Format(Resources.Log_ClearToDevice, deivceName, groupName));
            }
        }
        #endregion

        /// <summary>
        /// 获取第一行信息
        /// </summary>
        public static string GetFirstRowStr(string message)
        {
            // Only the two-character CR LF sequence counts as a line break, so a message using
            // bare LF is returned whole. A null message throws at Contains.
            if (message.Contains("\r\n"))
            {
                // Keeps the text before the first CR LF. For "Timeout\r\nRetry later" the result
                // is "Timeout", and a message that starts with CR LF yields an empty string.
                return message.Substring(0, message.IndexOf("\r\n", StringComparison.Ordinal));
            }
            // Messages without CR LF come back unchanged.
            return message;
        }
    }

}
