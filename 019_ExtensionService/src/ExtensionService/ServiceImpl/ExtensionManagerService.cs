/*
 * Provides a static facade that turns list, install and uninstall requests into command objects
 * and passes each one to CommandExecutor.AsynExecute. It relays each command's results to callers
 * through its own static events. List requests subscribe to a command's success and error events,
 * while install and uninstall requests subscribe to its operate and non-signature events. Callers
 * subscribe to the static events before issuing a request, and receive results with a null sender.
 * The most recently created command is kept in a shared static field, which every request
 * replaces.
 */
using System;
using ExtensionService.Command;
using ExtensionService.Entity;
using ExtensionService.Interface;
using ExtensionService.UICommand;

namespace ExtensionService.ServiceImpl
{
    public class ExtensionManagerService
    {
        /// <summary>
        /// Starts true and is set to false by the first ListLocalExtension call, so only that first
        /// local listing command is built with true; every later one gets false.
        /// </summary>
        private static bool _isFirstCmd = true;   /// <summary>
        /// 列出本地extension事件
        /// </summary>
        public static event EventHandler<ExtensionListArgs> NotifyListExtensionSuccess;   /// <summary>
        /// 错误事件
        /// </summary>
        public static event EventHandler<ErrorArgs> NotifyListExtensionError;   /// <summary>
        /// 操作（安装，卸载）Extension事件
        /// </summary>
        public static event EventHandler<ExtensionOperateArgs> NotifyOperateExtension;   /// <summary>
        /// 装载非签名类型Extension事件，用于UI层显示
        /// </summary>
        public static event EventHandler<NonSignatrueEventArgs> InstallingNonSignatureExtension;

        /// <summary>
        /// Holds only the latest command; each request overwrites it, and none of the code here
        /// reads it back.
        /// </summary>
        private static CommandBase ctrlExtensionCmd;

        /// <summary>
        /// 列出Kitchen目录下已经安装的extension
        /// </summary>
        public static void ListLocalExtension()
        {
            ctrlExtensionCmd = new ListLocalExtensionCommand(_isFirstCmd);
            if (_isFirstCmd)
            {
                _isFirstCmd = false;
            }
            CommandExcuteList(ctrlExtensionCmd);
        }

        /// <summary>
        /// 列出Extension Server上可安装的Extension
        /// </summary>
        public static void ListRemoteExtension()
        {
            ctrlExtensionCmd = new ListRemoteExtensionCommand(null);
            CommandExcuteList(ctrlExtensionCmd);
        }

        /// <summary>
        /// 列出从Import目录转移到Kitchen目录下可安装的Extension
        /// </summary>
        /// <param name="path">import目录</param>
        public static void ListNotInstallExtensionInPath(string path)
        {
            ctrlExtensionCmd = new ListNotInstallExtensionCommand(path);
            CommandExcuteList(ctrlExtensionCmd);
        }

        /// <summary>
        /// 安装Extension，根据Extension.ExtSource类型判断调用不同的方法。
        /// 1.ExtSource==Remote，调用InstallRemoteExtension。
        /// 2.ExtSource==Import，调用InstallImportExtension，该方法可在ExtensionManger/UI/MainWindow.xaml.cs中循环调用，实现批量安装Extension。
        /// </summary>
        /// <param name="extension"></param>
        public static void InstallExtension(Extension extension)
        {
            // The extension must be non-null because its ExtSource is read here. A source other
            // than remote or import matches neither branch, so no command is created and no event
            // is raised.
            if (extension.ExtSource == ExtSource.kRemote)
            {
                ctrlExtensionCmd = new InstallRemoteExtensionCommand(extension);
                CommandExcuteOperate(ctrlExtensionCmd);
            }
            else
                if (extension.ExtSource == ExtSource.kImport)
                {
                    ctrlExtensionCmd = new InstallImportExtensionCommand(extension);
                    CommandExcuteOperate(ctrlExtensionCmd);
                }
        }

        /// <summary>
        /// 卸载Extension
        /// </summary>
        /// <param name="extension">需要卸载的Extension</param>
        public static void UninstallExtension(Extension extension)
        {
            ctrlExtensionCmd = new UninstallExtensionCommand(extension);
            CommandExcuteOperate(ctrlExtensionCmd);
        }

        /// <summary>
        /// 清空注册事件（关闭时必须调用，否则可能会出现不可预料情况）
        /// </summary>
        public static void ClearEvent()
        {
            // Assigning null drops every handler that callers added to these three events.
            NotifyListExtensionSuccess = null;
            NotifyListExtensionError = null;
            NotifyOperateExtension = null;
        }

        /// <summary>
        /// 获取默认importPath
        /// </summary>
        /// <returns></returns>
        public static string GetDefaultImportPath()
        {
            return ExtensionManager.GetImportPath();
        }

        /// <summary>
        /// 设置默认importPath
        /// </summary>
        /// <param name="path"></param>
        public static void SetDefaultImportPath(string path)
        {
            ExtensionManager.SetImportPath(path);
        }

        /// <summary>
        /// Handlers are attached to the new command before it is handed to the executor, so its
        /// reported results reach the static list events. Each command instance gets its own
        /// subscription to these forwarding methods.
        /// </summary>
        private static void CommandExcuteList(CommandBase cmd)
        {
            cmd.NotifyListExtensionSuccess += ListExtensionSuccess;
            cmd.NotifyListExtensionError += ListExtensionError;
            CommandExecutor.AsynExecute(cmd);
        }

        /// <summary>
        /// Operate requests subscribe to the non-signature event as well, so the UI layer can be
        /// told while an unsigned extension is being installed.
        /// </summary>
        private static void CommandExcuteOperate(CommandBase cmd)
        {
            cmd.InstallingNonSignatureExtension += OnInstallingNonSignatureExtension;
            cmd.NotifyOperateExtension += OperateExtension;
            CommandExecutor.AsynExecute(cmd);
        }

        /// <summary>
        /// Each forwarding handler discards the command it receives as sender and passes only the
        /// event data on.
        /// </summary>
        private static void ListExtensionSuccess(object sender, ExtensionListArgs lst)
        {
            RaiseEvent(NotifyListExtensionSuccess, lst);
        }

        private static void ListExtensionError(object sender, ErrorArgs arg)
        {
            RaiseEvent(NotifyListExtensionError, arg);
        }

        private static void OperateExtension(object sender, ExtensionOperateArgs args)
        {
            RaiseEvent(NotifyOperateExtension, args);
        }

        private static void OnInstallingNonSignatureExtension(object sender, NonSignatrueEventArgs args)
        {
            RaiseEvent(InstallingNonSignatureExtension, args);
        }

        /// <summary>
        /// The event's current delegate arrives as a parameter, so the null check and the call use
        /// the same value. When no one is subscribed, the result is dropped silently.
        /// </summary>
        private static void RaiseEvent<T>(EventHandler<T> handler, T e) where T : EventArgs
        {
            if (handler != null)
                handler(null, e);
        }

    }
}
