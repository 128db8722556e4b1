/*
 * Drives offline editing of device configuration files and projects. Each UI command shows its
 * dialogs and prompts on the calling thread, then either changes the shared _offlineConfig model
 * directly or hands the work to BeginAsyncTask, which runs it on the thread pool behind a shade
 * and reports back through one of the public completed events. Initialize must run first, because
 * it creates the model and the two recent-file histories and hooks the tree whose selected node
 * decides which file, folder or project most commands act on. Creating or opening first closes
 * what is open, asking the user to save dirty files, and stops when that close returns true.
 */
using GARDERA.DRALAVIA.EasyConfig.Properties;
using GARDERA.ZENRIREX.Framework;
using GARDERA.ZENRIREX.Framework.Presentation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public static class OfflineConfigService
    {
        /// <summary>
        /// Completion events for single-file commands; each is raised through NotifyCompletedEvent,
        /// and UserState carries the operation's info, usually the file path or a String array such
        /// as old and new paths.
        /// </summary>
        public static event EventHandler<AsyncCompletedEventArgs> CreateCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> EditCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> OpenCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> SaveCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> SaveAsCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> CloseCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> GenerateReportSheetCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> CopyConfigCompleted;
        /// <summary>
        /// Raised when the tree selection changes and after a standalone rename; UserState is the
        /// project file path, the selected file's path, or an empty string when nothing resolvable
        /// is selected.
        /// </summary>
        public static event EventHandler<AsyncCompletedEventArgs> SelectedConfigChangd;

        /// <summary>
        /// Completion events for project-tree commands; for folder and file items UserState is
        /// usually the project name combined with the item's path inside the project, and for
        /// renames a two-element String array.
        /// </summary>
        public static event EventHandler<AsyncCompletedEventArgs> CreateProjectCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> OpenProjectCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> CloseProjectCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> RenameProjectCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> AddFolderCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> ImportFolderCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> ExportFolderCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> CopyFolderCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> CutFolderCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> PasteFolderCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> RenameFolderCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> DeleteFolderCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> AddConfigFileCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> ImportConfigFileCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> ExportConfigFileCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> CopyConfigFileCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> CutConfigFileCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> PasteConfigFileCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> RenameConfigFileCompleted;
        public static event EventHandler<AsyncCompletedEventArgs> DeleteConfigFileCompleted;

        /// <summary>
        /// Central raiser for every completion event, so cancellation is reported the same way
        /// everywhere.
        /// </summary>
        private static void NotifyCompletedEvent(EventHandler<AsyncCompletedEventArgs> handler, Exception error, Object eventInfo)
        {
            AsyncCompletedEventArgs args;
            // A cancelled task is reported with Cancelled set to true and no Error, so handlers
            // and PromptForError do not treat it as a failure.
            if (error is OperationCanceledException)
            {
                //OperationCanceledException表明线程结束的原因不是错误，而是被取消
                args = new AsyncCompletedEventArgs(null, true, eventInfo);
            }
            else
            {
                args = new AsyncCompletedEventArgs(error, false, eventInfo);
            }
            // Delivery to subscribers is left to EventNotifier; when called from BeginAsyncTask
            // this runs on the worker thread, after the shade has been closed on the UI thread.
            EventNotifier.NotifyEvent(handler, args);
        }

        /// <summary>
        /// Limit on standalone configuration files open at once; PromptForFilesCountExceed applies
        /// it only while no project is open.
        /// </summary>
        private const Int32 OpenedFilesMaxCount = 100;

        #region 最近打开过的文件列表
        /// <summary>
        /// Before Initialize has run there is no history, so callers get a fresh empty list instead
        /// of a null reference.
        /// </summary>
        public static List<String> RecentFiles
        {
            get
            {
                if (_filesHistory == null)
                {
                    return new List<String>();
                }
                return _filesHistory.RecentFiles;
            }
        }

        /// <summary>
        /// Histories of recently opened configuration files and projects, both filled from
        /// AppConfig in Initialize; failed opens remove their entry through the handlers Initialize
        /// attaches.
        /// </summary>
        static OpenedFilesHistory _filesHistory;
        static OpenedFilesHistory _projectsHistory;

        public static List<String> RecentProjects
        {
            get
            {
                if (_projectsHistory == null)
                {
                    return new List<String>();
                }
                return _projectsHistory.RecentFiles;
            }
        }
        #endregion

        /// <summary>
        /// Reads the shared model directly, so it needs Initialize to have created _offlineConfig
        /// first.
        /// </summary>
        public static Int32 ConfigCount
        {
            get { return _offlineConfig.OpenedFilesCount; }
        }


        /// <summary>
        /// The single model of everything open (standalone files or one project) shared by all
        /// commands, and the tree view whose current node is the target of most commands.
        /// </summary>
        static OfflineConfig _offlineConfig;
        static OfflineTree _offlineTree;

        /// <summary>
        /// 应用程序启动时执行此方法
        /// </summary>
        /// <param name="tree"></param>
        public static void Initialize(OfflineTree tree)
        {
            //从应用程序内部读取最近打开过的文件历史
            OpenedHistory record = AppConfig.LoadRecentFileRecord();
            // Files and projects keep separate histories, so one list never crowds the other out.
            _filesHistory = new OpenedFilesHistory(record.Files);
            _projectsHistory = new OpenedFilesHistory(record.Projects);

            _offlineConfig = new OfflineConfig();

            _offlineTree = tree;
            // Selection changes in the tree are turned into SelectedConfigChangd notifications by
            // OnSelectedNodeChanged.
            _offlineTree.SelectedNodeChanged += new EventHandler(OnSelectedNodeChanged);

            // OpenCompleted's UserState is the file path passed by OpenConfigFile, so a failed
            // open drops that path from the recent list; a cancelled open has a null Error and
            // keeps its entry.
            OpenCompleted += (sender, args) =>
            {
                if (args.Error != null)
                {
                    _filesHistory.RemoveFileFromHistory((String)args.UserState);
                }
            };
            // Same cleanup for projects: OpenProject passes the project file path as UserState, so
            // a project that fails to open leaves the recent-projects list.
            OpenProjectCompleted += (sender, args) =>
            {
                if (args.Error != null)
                {
                    _projectsHistory.RemoveFileFromHistory((String)args.UserState);
                }
            };
        }

        /// <summary>
        /// Maps the newly selected node to a file path for SelectedConfigChangd listeners.
        /// </summary>
        static void OnSelectedNodeChanged(Object sender, EventArgs eventArgs)
        {
            Uri uri = _offlineTree.CurrentNode();
            String filePath = "";
            if (uri != null)
            {
                // While a project is open its file path is reported for any selected node, so the
                // per-file lookup below only runs for standalone files.
                OpenedProject project = GetProject();
                if (project != null)
                {
                    filePath = project.Project.ProjectFilePath;
                }
                else
                {
                    // The node URI may point inside a file (a group or parameter);
                    // QueryConfigFileByUri resolves it to the owning opened file, and a null
                    // result leaves the path empty.
                    OpenedConfigFile file = GetConfigFileByUri(uri);
                    if (file != null)
                    {
                        filePath = file.OfflineDevice.FilePath;
                    }
                }
            }
            NotifyCompletedEvent(SelectedConfigChangd, null, filePath);
        }

        /// <summary>
        /// 查找Uri指定的OpenedConfigFile
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static OpenedConfigFile GetConfigFileByUri(Uri uri)
        {
            return _offlineConfig.QueryConfigFileByUri(uri);
        }

        /// <summary>
        /// 获取Uri指定的参数配置组数据
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static ParamConfigGroup GetConfigGroupData(Uri uri)
        {
            // Two-step lookup: first find the opened file that owns the URI, then search that
            // file's device for the group; an unknown file gives null rather than an exception.
            OpenedConfigFile file = _offlineConfig.QueryConfigFileByUri(uri);
            if (file != null)
            {
                return file.OfflineDevice.FindConfigGroupByUri(uri);
            }
            return null;
        }

        /// <summary>
        /// 获取Uri指定的参数配置
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static ParameterConfig GetConfigData(Uri uri)
        {
            // Same two-step lookup as GetConfigGroupData, but for a single parameter
            // configuration.
            OpenedConfigFile file = _offlineConfig.QueryConfigFileByUri(uri);
            if (file != null)
            {
                return file.OfflineDevice.FindConfigByUri(uri);
            }
            return null;
        }

        /// <summary>
        /// Never returns null: callers always get a list, empty when the URI belongs to no opened
        /// file or nothing matches.
        /// </summary>
        public static List<ParamConfigGroup> GetConfigGroupsWithSameTag(Uri uri)
        {
            List<ParamConfigGroup> list = new List<ParamConfigGroup>();
            OpenedConfigFile file = _offlineConfig.QueryConfigFileByUri(uri);
            if (file != null)
            {
                file.FindConfigGroupsWithSameTag(uri, list);
            }
            return list;
        }

        /// <summary>
        /// “新建配置文件”命令
        /// </summary>
        public static void CreateConfigFile()
        {
            // Checked first so the user is not asked for device and path when another standalone
            // file could not be opened anyway.
            if (PromptForFilesCountExceed())
            {
                return;
            }

            DeviceModel deviceInfo;
            String filePath;
            Boolean? result = PromptService.ShowNewConfigView(out deviceInfo, out filePath);
            if (result != true)
            {
                return;
            }

            // CloseProject returns true when the user cancelled or saving failed; in that case the
            // new file is not created, otherwise any open project is closed so the new file opens
            // standalone.
            if (CloseProject() == true)
            {
                return;
            }
            // On the worker thread: resolve the support package for the chosen model, create the
            // device file, put its node in the tree and record it as recent; any exception,
            // including a missing support package, becomes the task error.
            BeginAsyncTask(() =>
            {
                DeviceModelInfo modelInfo = GetModelInfo(deviceInfo);
                _offlineConfig.CreateOfflineDevice(modelInfo, filePath);
                AddFileNodeToOfflineTree(filePath);
                _filesHistory.AddFileToHistory(filePath);
            },
            CreateCompleted, filePath);

            // The shade is closed again by BeginAsyncTask once the task ends, whether it succeeded
            // or failed.
            PromptService.ShowShade(null, Resources.Prompt_CreatingConfig, null);
        }

        /// <summary>
        /// “编辑配置文件”命令
        /// </summary>
        public static void EditConfigFile()
        {
            //显示编辑配置文件对话框，等待用户选择操作类型
            DeviceModel deviceInfo;
            String fileName;
            Boolean isNameChanged, isOptionChanged;
            // The dialog reports separately whether the name and the device options changed, so
            // the task below only does the parts the user actually touched.
            Boolean? result = PromptService.ShowEditConfigView(out deviceInfo, out fileName, out isNameChanged, out isOptionChanged);
            if (result != true)
            {
                return;
            }
            // A null name tells EditCompleted handlers that no rename took place; the event array
            // then holds the old path and null.
            if (!isNameChanged)
            {
                fileName = null;
            }

            // The target file is resolved on the UI thread before the task starts, from the
            // currently selected node.
            Uri uri = GetCurrentNodeUri();
            OpenedConfigFile file = GetConfigFileByUri(uri);
            BeginAsyncTask(() =>
            {
                if (isNameChanged)
                {
                    //修改配置文件名字
                    String oldFilePath = file.OfflineDevice.FilePath;

                    // Renaming changes file.OfflineDevice.FilePath, which is why oldFilePath was
                    // captured before it.
                    _offlineConfig.RenameFile(file.FileUri, fileName);

                    // Inside a project only the tree node needs repositioning under its new name,
                    // and that must happen on the main window's thread; standalone files instead
                    // update the recent list and announce the new path.
                    if (_offlineConfig.ProjectOpened)
                    {
                        //释放句柄并且在UI线程修改文件节点的名字
                        ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () => file.FileNode.AdjustPositionAfterTextChanged(), true);
                    }
                    else
                    {
                        _filesHistory.RemoveFileFromHistory(oldFilePath);
                        _filesHistory.AddFileToHistory(file.OfflineDevice.FilePath);

                        NotifyCompletedEvent(SelectedConfigChangd, null, file.OfflineDevice.FilePath);
                    }
                }

                // Options are applied after the rename, so a rename failure throws first and skips
                // the option change.
                if (isOptionChanged)
                {
                    //修改设备型号
                    file.ModifyDeviceOptions(deviceInfo.Options);
                }
            }, EditCompleted, new String[] { file.OfflineDevice.FilePath, fileName });

            // The event info array is built when BeginAsyncTask is called, before the task runs,
            // so its first element is the path as it was before any rename.
            PromptService.ShowShade(null, Resources.Prompt_EditingConfig, null);
        }

        /// <summary>
        /// 检查配置文件的数量是否已超出限制
        /// </summary>
        /// <returns></returns>
        static Boolean PromptForFilesCountExceed()
        {
            //如果没有打开工程并且打开的文件已达最大数，那么提示并退出执行
            if (!_offlineConfig.ProjectOpened && _offlineConfig.OpenedFilesCount >= OpenedFilesMaxCount)
            {
                PromptService.ShowMessageBox(Resources.Prompt_Info, String.Format(Resources.Prompt_ConfigExceed, OpenedFilesMaxCount), MessageBoxButton.OK, MessageImage.Information);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 如果打开了非工程文件且已存在相同文件名的文件，则提示用户选择操作类型
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static Boolean PromptForFileNameExists(String filePath)
        {
            // Duplicate names only matter for standalone files; inside a project this check always
            // passes.
            if (_offlineConfig.ProjectOpened)
            {
                return false;
            }
            // Comparison is on the name without folder or extension, with ordinal, case-sensitive
            // equality. Example: opening D:\b\pump.ecfg while an opened file's FileName is pump is
            // refused, even though the folders differ.
            String fileName = Path.GetFileNameWithoutExtension(filePath);
            foreach (var file in _offlineConfig)
            {
                if (fileName == file.FileName)
                {
                    PromptService.ShowMessageBox(Resources.Prompt_Info, String.Format(Resources.Prompt_FileNameExist, fileName), MessageBoxButton.OK, MessageImage.Information);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// “打开配置文件”命令，显示选择文件对话框
        /// 如果选择文件成功，执行打开配置文件操作
        /// </summary>
        public static void OpenConfigFile()
        {
            String filePath;
            // Only the file chosen in the dialog goes on; a cancelled dialog ends the command
            // without side effects.
            Boolean result = PromptService.OpenFile(out filePath, "ecfg");
            if (result == false)
            {
                return;
            }
            OpenConfigFile(filePath);
        }

        /// <summary>
        /// 打开配置文件
        /// </summary>
        /// <param name="filePath"></param>
        public static void OpenConfigFile(String filePath)
        {
            // An already opened file skips both limit checks, since reopening it does not add
            // another file.
            if (!_offlineConfig.IsFileOpened(filePath))
            {
                //如果文件未打开并且下面两种情况之一成立：
                //1、配置文件的数量已超出限制
                //2、此为非工程配置文件，并且文件名一致
                //则提示相应错误并不执行打开配置文件的操作
                if (PromptForFilesCountExceed())
                {
                    return;
                }
                if (PromptForFileNameExists(filePath))
                {
                    return;
                }
            }

            //如果关闭工程失败，则不执行打开配置文件操作
            if (CloseProject() == true)
            {
                return;
            }

            BeginAsyncTask(() =>
            {
                // Parsing happens off the UI thread; if it throws, the node is never added and the
                // history is not touched, and OpenCompleted carries the error so the Initialize
                // handler removes the path from the history.
                _offlineConfig.OpenOfflineDevice(filePath);
                //如果上面的函数没有抛出异常，说明文件读取和解析成功
                AddFileNodeToOfflineTree(filePath);
                _filesHistory.AddFileToHistory(filePath);
            },
            OpenCompleted, filePath);

            PromptService.ShowShade(null, Resources.Prompt_OpeningConfig, null);
        }

        /// <summary>
        /// “保存配置文件”命令
        /// </summary>
        /// <returns>保存成功则返回true，否则返回false</returns>
        public static Boolean SaveConfigFile()
        {
            // The current node may be a group or parameter inside a file; a Uri built from its
            // Host alone is the file-level URI used for the lookup and the save.
            Uri fileUri = new Uri(_offlineTree.CurrentNode().Host);
            OpenedConfigFile file = GetConfigFileByUri(fileUri);
            // Validation errors block saving and are shown in an error box, and the command
            // reports failure with false.
            if (PromptForFileError(file))
            {
                return false;
            }
            return SaveConfigFile(fileUri);
        }

        /// <summary>
        /// 如果配置文件存在验证错误，提示用户指定解决方法
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        static Boolean PromptForFileError(OpenedConfigFile file)
        {
            // GetErrorInfo appends to the list, so the same list can collect errors from several
            // files in other callers.
            List<String> fileErrors = new List<String>();
            file.GetErrorInfo(fileErrors);
            if (fileErrors.Count > 0)
            {
                PromptService.ShowErrorBox(fileErrors, null);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 保存配置文件到原始路径上
        /// </summary>
        /// <param name="fileUri">配置文件路径</param>
        /// <returns></returns>
        static Boolean SaveConfigFile(Uri fileUri)
        {
            // The file is looked up before saving because the finally block needs its path for
            // SaveCompleted.
            OpenedConfigFile file = GetConfigFileByUri(fileUri);
            Exception exception = null;
            try
            {
                _offlineConfig.SaveOfflineDevice(fileUri);
                // The finally block still runs after this return, so SaveCompleted is raised on
                // success with a null error, and on failure after the warning box with the
                // exception.
                return true;
            }
            catch (Exception ex)
            {
                PromptService.ShowExceptionMessageBox(Resources.Prompt_Warn, ex.Message, MessageBoxButton.OK, MessageImage.Warn);
                exception = ex;
                return false;
            }
            finally
            {
                NotifyCompletedEvent(SaveCompleted, exception, file.OfflineDevice.FilePath);
            }
        }

        /// <summary>
        /// 保存多个配置文件
        /// </summary>
        /// <param name="fileUris"></param>
        /// <returns></returns>
        public static Boolean SaveConfigFileCollection(List<Uri> fileUris)
        {
            //配置文件集合，元素用于保存编辑的配置文件
            List<OpenedConfigFile> files = new List<OpenedConfigFile>();
            // URIs that match no opened file are skipped rather than treated as failures.
            foreach (var uri in fileUris)
            {
                OpenedConfigFile file = GetConfigFileByUri(uri);
                if (file != null)
                {
                    files.Add(file);
                }
            }
            return SaveConfigFileCollection(files);
        }

        /// <summary>
        /// 保存多个配置文件
        /// </summary>
        /// <param name="files"></param>
        /// <returns></returns>
        private static Boolean SaveConfigFileCollection(IEnumerable<OpenedConfigFile> files)
        {
            //保存文件之前，检查被编辑的文件是否验证通过
            List<String> fileErrors = new List<String>();
            // Materialised once so both passes below walk the same snapshot of files.
            List<OpenedConfigFile> fileList = files.ToList();
            foreach (var file in fileList)
            {
                // Pass one only validates: errors from every dirty file are gathered before
                // anything is written, so one invalid file means no file is saved.
                if (file.IsFileDirty)
                {
                    file.GetErrorInfo(fileErrors);
                }
            }
            if (fileErrors.Count > 0)
            {
                PromptService.ShowErrorBox(fileErrors, null);
                return false;
            }

            // Pass two saves dirty files in order and stops at the first failure; files already
            // saved stay saved, later ones are left unsaved, and the caller gets false.
            foreach (var file in fileList)
            {
                if (file.IsFileDirty)
                {
                    if (!SaveConfigFile(file.FileUri))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 保存所有打开的配置文件
        /// </summary>
        /// <returns></returns>
        public static Boolean SaveAllConfigFile()
        {
            //保存文件之前，检查被编辑的文件是否验证通过
            List<String> fileErrors = new List<String>();
            // Validation, as in SaveConfigFileCollection, only looks at dirty files and blocks the
            // whole save if any of them has errors.
            foreach (var file in _offlineConfig)
            {
                if (file.IsFileDirty)
                {
                    file.GetErrorInfo(fileErrors);
                }
            }
            if (fileErrors.Count > 0)
            {
                PromptService.ShowErrorBox(fileErrors, null);
                return false;
            }

            // Unlike the collection overload, this pass saves every opened file, dirty or not,
            // stopping at the first failed save.
            foreach (var file in _offlineConfig)
            {
                if (!SaveConfigFile(file.FileUri))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// “配置文件另存为”命令
        /// </summary>
        public static void SaveAsConfigFile()
        {
            // Resolves the file-level URI from the selected node's Host, as SaveConfigFile does.
            Uri fileUri = new Uri(_offlineTree.CurrentNode().Host);
            OpenedConfigFile file = GetConfigFileByUri(fileUri);
            if (PromptForFileError(file))
            {
                return;
            }

            //如果保存在原始路径的配置文件数量超出限制，则继续打开的文件数不再增加
            if (PromptForFilesCountExceed())
            {
                return;
            }

            //如果选择文件举行成功，执行保存为操作
            String newFilePath;
            Boolean result = PromptService.SaveFile(AppConfig.DefaultConfigFileDirectory, out newFilePath, "ecfg");
            if (result == false)
            {
                return;
            }
            // The chosen directory becomes the default start folder for later save and folder
            // dialogs, even if the name check below then stops the save.
            AppConfig.DefaultConfigFileDirectory = Path.GetDirectoryName(newFilePath);

            //如果另存为文件到应用程序目录下并且已存在相同文件名的文件，则提示用户选择操作类型
            if (PromptForFileNameExists(newFilePath))
            {
                return;
            }

            Exception exception = null;
            try
            {
                // Runs synchronously on the UI thread without a shade. Only standalone files get a
                // new tree node and history entry; inside a project the tree is not changed here.
                _offlineConfig.SaveAsOfflineDevice(fileUri, newFilePath);
                //如果上面的函数没有抛出异常，说明保存成功
                //如果配置文件是保存到应用程序目录下面的，则将新的节点加入到离线配置树
                if (!_offlineConfig.ProjectOpened)
                {
                    AddFileNodeToOfflineTree(newFilePath);
                    _filesHistory.AddFileToHistory(newFilePath);
                }
            }
            catch (Exception ex)
            {
                PromptService.ShowExceptionMessageBox(Resources.Prompt_Warn, ex.Message, MessageBoxButton.OK, MessageImage.Warn);
                exception = ex;
            }
            finally
            {
                // SaveAsCompleted is raised on success and failure alike; its info is the file's
                // FilePath as read after the save attempt, and the new path.
                NotifyCompletedEvent(SaveAsCompleted, exception, new String[] { file.OfflineDevice.FilePath, newFilePath });
            }
        }

        /// <summary>
        /// “关闭配置文件”命令
        /// </summary>
        public static void CloseConfigFile()
        {
            // The file-level URI is derived from the selected node's Host, so closing from a group
            // node closes the whole file.
            Uri fileUri = new Uri(_offlineTree.CurrentNode().Host);
            OpenedConfigFile file = GetConfigFileByUri(fileUri);

            //监测配置文件是否脏了（已经编辑过），如果脏了则提示用户保存后再关闭配置文件
            if (file.IsFileDirty)
            {
                // The save box lists only this file's edits and returns the URIs the user chose to
                // save; unchosen edits are discarded by the close.
                List<SaveFileInfo> SFData = GetEditedFileInfos(new List<OpenedConfigFile>() { file });
                List<Uri> dirtys;
                bool value = PromptService.ShowSaveBox(SFData, out dirtys);
                if (value == false)
                {
                    //点击了取消按钮，则返回不执行关闭配置文件操作
                    return;
                }

                // A validation error or failed save keeps the file open.
                if (!SaveConfigFileCollection(dirtys))
                {
                    return;
                }
            }

            Exception exception = null;
            try
            {
                // The model entry is closed before its tree node is removed; if either throws, the
                // warning is shown and, because of the finally, CloseCompleted still reports the
                // error.
                _offlineConfig.CloseOfflineDevice(fileUri);
                _offlineTree.RemoveNode(fileUri);
            }
            catch (Exception ex)
            {
                PromptService.ShowExceptionMessageBox(Resources.Prompt_Warn, ex.Message, MessageBoxButton.OK, MessageImage.Warn);
                exception = ex;
                return;
            }
            finally
            {
                // The path is read from the file object fetched before closing, so it is still
                // available after the model entry is gone.
                NotifyCompletedEvent(CloseCompleted, exception, file.OfflineDevice.FilePath);
            }
        }

        /// <summary>
        /// 关闭所有打开的配置文件
        /// </summary>
        /// <returns>关闭成功返回false，否则返回true</returns>
        public static Boolean CloseAllConfigFile()
        {
            // Only files with edits produce save entries; when none are dirty the user is not
            // asked.
            List<SaveFileInfo> SFData = GetEditedFileInfos(_offlineConfig);
            if (SFData.Count > 0)
            {
                List<Uri> dirtys;
                Boolean value = PromptService.ShowSaveBox(SFData, out dirtys);
                if (value == false)
                {
                    //点击了取消选项
                    return true;
                }
                if (!SaveConfigFileCollection(dirtys))
                {
                    return true;
                }
            }
            // Each file's node is removed and its CloseCompleted raised while the model still
            // lists it; ClearOfflineDevice then empties the model in one step.
            foreach (var file in _offlineConfig)
            {
                _offlineTree.RemoveNode(file.FileUri);

                NotifyCompletedEvent(CloseCompleted, null, file.OfflineDevice.FilePath);
            }
            _offlineConfig.ClearOfflineDevice();

            return false;
        }

        //生成配置清册
        public static void GenerateConfigReport(String reportPath, IList<Uri> groupUris, CancellationToken token)
        {
            // The target file is captured before saving, because the task needs it after
            // SaveConfigFile has run.
            Uri fileUri = new Uri(_offlineTree.CurrentNode().Host);
            OpenedConfigFile file = GetConfigFileByUri(fileUri);

            //生成配置清册时，会先对被编辑的配置文件进行保存操作，保存如果失败则不执行生成配置清册
            if (!SaveConfigFile())
            {
                return;
            }

            BeginAsyncTask(() =>
            {
                // The token is passed through to the report builder; if it raises
                // OperationCanceledException the completion event reports Cancelled and no warning
                // box is shown.
                file.OfflineDevice.GenerateConfigReport(reportPath, groupUris, token);
            },
            GenerateReportSheetCompleted, file.OfflineDevice.FilePath);

            PromptService.ShowShade(null, Resources.Prompt_GeneratingConfig, null);
        }

        public static void CopyConfig(Uri srcGroupUri, List<Uri> destGroupUris)
        {
            // The source group is resolved on the UI thread; an unknown source ends the command
            // without a shade or event.
            ParamConfigGroup srcConfigGroup = GetConfigGroupData(srcGroupUri);
            if (srcConfigGroup == null)
            {
                return;
            }

            // Event info lists the source first, then all destinations. Example: source A and
            // destinations B and C give [A, B, C].
            List<Uri> groupUris = new List<Uri>() { srcGroupUri };
            groupUris.AddRange(destGroupUris);
            BeginAsyncTask(() =>
            {
                for (Int32 i = 0; i < destGroupUris.Count; ++i)
                {
                    // Destinations that resolve to no group are skipped silently, so the copy goes
                    // to whichever targets exist.
                    ParamConfigGroup destConfigGroup = GetConfigGroupData(destGroupUris[i]);
                    if (destConfigGroup != null)
                    {
                        ParamConfigGroup.CopyConfigs(srcConfigGroup.ParameterConfigData, destConfigGroup.ParameterConfigData);
                    }
                }
            }, CopyConfigCompleted, groupUris);

            PromptService.ShowShade(null, Resources.Prompt_CopingParam, null);
        }

        //更新某个参数的错误状态
        public static void UpdateParameterValidState(Uri uri, Boolean isInValid)
        {
            // The URI's owning file keeps the set of invalid parameters.
            OpenedConfigFile file = GetConfigFileByUri(uri);
            if (isInValid)
            {
                // The Contains guard keeps each URI listed at most once however often the
                // parameter is flagged invalid.
                if (!file.InvalidParameters.Contains(uri))
                {
                    file.InvalidParameters.Add(uri);
                }
            }
            else
            {
                file.InvalidParameters.Remove(uri);
            }
        }

        /// <summary>
        /// Runs taskAction on a thread-pool thread and reports its end; callers show the shade
        /// right after this call.
        /// </summary>
        private static void BeginAsyncTask(Action taskAction, EventHandler<AsyncCompletedEventArgs> completedEventHandler, Object eventInfo)
        {
            // The caller's synchronization context is captured here, on the calling thread, so the
            // finally block can marshal back to it; callers are UI commands.
            SynchronizationContext context = SynchronizationContext.Current;
            // Worker threads do not inherit these cultures, so they are copied across; resource
            // strings in exception messages then use the same language as the UI.
            CultureInfo mainCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            CultureInfo mainUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;

            ThreadPool.QueueUserWorkItem(o =>
            {
                Exception error = null;
                try
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = mainCulture;
                    System.Threading.Thread.CurrentThread.CurrentUICulture = mainUICulture;
                    taskAction.Invoke();
                }
                catch (Exception ex)
                {
                    // Any exception, including OperationCanceledException, is captured rather than
                    // rethrown, so the worker never ends the process and the failure reaches the
                    // user and the event.
                    error = ex;
                }
                finally
                {
                    // Send blocks the worker until the UI thread has closed the shade and shown
                    // any error, so the completion event is raised only after that.
                    context.Send(obj => PromptService.CloseShade(() => PromptForError(error)), null);
                    NotifyCompletedEvent(completedEventHandler, error, eventInfo);
                }
            });
        }

        private static void PromptForError(Exception error)
        {
            // A null error means success and shows nothing; cancellation is also silent, matching
            // NotifyCompletedEvent's mapping.
            if (error != null)
            {
                //只要不是OperationCanceledException，那就弹出对话提示给用户
                if (!(error is OperationCanceledException))
                {
                    PromptService.ShowExceptionMessageBox(Resources.Prompt_Warn, error.Message, MessageBoxButton.OK, MessageImage.Warn);
                }
            }
        }
        #region worksapce interface api
        public static Uri GetCurrentNodeUri()
        {
            // Returns null before Initialize has supplied the tree.
            if (_offlineTree != null)
            {
                return _offlineTree.CurrentNode();
            }
            return null;
        }

        /// <summary>
        /// Called from inside background tasks; the node comes from the model entry for the path,
        /// so the device must already have been created or opened.
        /// </summary>
        static void AddFileNodeToOfflineTree(String filePath)
        {
            OpenedConfigFile file = _offlineConfig.QueryConfigFileByFilePath(filePath);
            _offlineTree.AddNode(file.FileNode);
            // Docking UI is changed on the main window's thread; the config view is shown and
            // activated only if hidden, so an already open view keeps its layout.
            ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () =>
            {
                if (DockerMangerService.IsConfigViewShow == false)
                {
                    DockerMangerService.ShowConfigView(false);
                    DockerMangerService.ActiveConfigView();
                }
            }, true);
        }

        public static void ActivedNode(Uri tabUri)
        {
            _offlineTree.SelectedNode(tabUri);
        }

        /// <summary>
        /// Turns a chosen device model into the info needed to create a device file.
        /// </summary>
        static DeviceModelInfo GetModelInfo(DeviceModel deviceModel)
        {
            DeviceModelInfo deviceInfo = null;
            //读取设备型号的support.xml文件
            String supportId = GetSupportId(deviceModel);
            // An empty support id means the package could not be loaded; throwing here makes the
            // calling task fail with a load error message.
            if (supportId == String.Empty)
            {
                throw new Exception(Resources.Exception_LoadXmlFailed);
            }
            deviceInfo = new DeviceModelInfo(deviceModel, supportId);
            return deviceInfo;
        }

        static String GetSupportId(DeviceModel deviceModel)
        {
            String id = String.Empty;
            // The package service is looked up on each call; if none is available the id stays
            // empty and GetModelInfo throws.
            ISupportPackageManagementBusiness packageMgmt = BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>();
            if (packageMgmt != null)
            {
                id = packageMgmt.LoadSupportPackage(deviceModel.Model, deviceModel.Protocol, deviceModel.ProtocolVersion);
            }
            return id;
        }

        /// <summary>
        /// Builds a flat text list of edits: for each edited file its path, then an indented line
        /// for changed options and one per changed group. Example: options and group g1 changed
        /// gives [path, option line, g1 line]; unedited files add nothing.
        /// </summary>
        static List<String> GetEditedFiles(IEnumerable<OpenedConfigFile> fileList)
        {
            List<String> results = new List<String>();
            foreach (var file in fileList)
            {
                //保存编辑了的文件信息到列表
                List<String> configInfo = new List<String>();
                // The file-level URI stands for the device options; group URIs come from the
                // editing dictionary.
                if (file.OfflineDevice.IsConfigDirty(file.FileUri))
                {
                    configInfo.Add("      " + Resources.SaveWin_Option);
                }
                List<Uri> uriList = file.OfflineDevice.EditingConfigDict.Select(pair => pair.Key).ToList();
                foreach (var uri in uriList)
                {
                    if (file.OfflineDevice.IsConfigDirty(uri))
                    {
                        configInfo.Add("     " + GetConfigGroupName(uri));
                    }
                }
                if (configInfo.Count > 0)
                {
                    configInfo.Insert(0, file.OfflineDevice.FilePath);
                    results.AddRange(configInfo);
                }
            }
            return results;
        }

        /// <summary>
        /// Builds one SaveFileInfo per edited file for the save box; files with no dirty options or
        /// groups are left out, so an empty result means nothing needs saving.
        /// </summary>
        static List<SaveFileInfo> GetEditedFileInfos(IEnumerable<OpenedConfigFile> fileList)
        {
            List<SaveFileInfo> results = new List<SaveFileInfo>();
            foreach (var file in fileList)
            {
                //保存编辑了的文件信息到列表
                SaveFileInfo singInfo = new SaveFileInfo();
                String configInfo = "";
                if (file.OfflineDevice.IsConfigDirty(file.FileUri))
                {
                    configInfo += Resources.SaveWin_Option;
                }
                List<Uri> uriList = file.OfflineDevice.EditingConfigDict.Select(pair => pair.Key).ToList();
                foreach (var uri in uriList)
                {
                    if (file.OfflineDevice.IsConfigDirty(uri))
                    {
                        // Details are joined with CRLF and no leading separator. Example: options
                        // plus groups G1 and G2 give option text, CRLF, G1, CRLF, G2.
                        if (String.IsNullOrEmpty(configInfo))
                        {
                            configInfo += GetConfigGroupName(uri);
                        }
                        else
                        {
                            configInfo += "\r\n" + GetConfigGroupName(uri);
                        }
                    }
                }
                if (!String.IsNullOrEmpty(configInfo))
                {
                    singInfo.FileDetails = configInfo;
                    singInfo.FileUri = file.FileUri;
                    singInfo.FilePath = file.OfflineDevice.FilePath;

                    results.Add(singInfo);
                }
            }
            return results;
        }

        static String GetConfigGroupName(Uri groupUri)
        {
            // The file-level URI is built from the group URI's Host; the group's display name is
            // its path relative to that file URI.
            Uri fileUri = new Uri(groupUri.Host);
            try
            {
                Uri relativeUri = fileUri.MakeRelativeUri(groupUri);
                if (relativeUri != null)
                {
                    return relativeUri.ToString();
                }
                return String.Empty;
            }
            catch (Exception ex)
            {
                PromptService.ShowExceptionMessageBox(Resources.Prompt_Warn, ex.Message, MessageBoxButton.OK, MessageImage.Warn);
                LoggingService.Warn(ex.StackTrace);
                return String.Empty;
            }
        }

        public static void OpenFile()
        {
            String filePath;
            // Single entry point for the open command; the chosen path is dispatched by its
            // extension.
            Boolean result = PromptService.SelectFile(Resources.Prompt_Win_Open, Resources.OpenFileFilter, out filePath);
            if (!result)
            {
                return;
            }
            OpenFile(filePath);
        }

        public static void OpenFile(String filePath)
        {
            try
            {
                // Extensions are compared exactly, so only lowercase .eproj and .ecfg are opened
                // and any other file is ignored.
                String extension = Path.GetExtension(filePath);
                if (extension == ".eproj")
                {
                    OpenProject(filePath);
                }
                if (extension == ".ecfg")
                {
                    OpenConfigFile(filePath);
                }
            }
            catch
            {
            }
        }

        public static OpenedProject GetProject()
        {
            return _offlineConfig.OpenedProject;
        }

        public static void CreateProject()
        {
            NewProject project = new NewProject();
            // Only an explicit OK continues; closing or cancelling the dialog returns without
            // closing anything.
            Boolean? value = project.ShowDialog();
            if (value != true)
            {
                return;
            }
            // CloseAllFile returns true when the user cancelled or saving failed, and then no
            // project is created.
            if (CloseAllFile())
            {
                return;
            }

            BeginAsyncTask(() =>
            {
                // The project is created, its root node added and the project file recorded as
                // recent, all on the worker thread; a failure leaves the history unchanged.
                _offlineConfig.CreateProject(project.ProjectDirectory, project.ProjectName);
                AddProjectNodeToOfflineTree();
                _projectsHistory.AddFileToHistory(project.ProjectFilePath);
            },
            CreateProjectCompleted, project.ProjectFilePath);
            PromptService.ShowShade(null, Resources.Prompt_CreatingProject, null);
        }

        public static void OpenProject()
        {
            String projectFilePath;
            Boolean result = PromptService.SelectFile(Resources.Prompt_Win_OpenProject, Resources.ProjectFileFilter, out projectFilePath);
            if (!result)
            {
                return;
            }
            OpenProject(projectFilePath);
        }

        public static void OpenProject(String projectFilePath)
        {
            // Whatever is open, standalone files or another project, must close first; a cancelled
            // close keeps the current state.
            if (CloseAllFile())
            {
                return;
            }

            BeginAsyncTask(() =>
            {
                // On failure OpenProjectCompleted carries the error and the Initialize handler
                // drops this path from the recent projects.
                _offlineConfig.OpenProject(projectFilePath);
                AddProjectNodeToOfflineTree();
                _projectsHistory.AddFileToHistory(projectFilePath);
            },
            OpenProjectCompleted, projectFilePath);

            PromptService.ShowShade(null, Resources.Prompt_OpeningProject, null);
        }

        /// <summary>
        /// Shared return rule with its helpers: true means closing was aborted, false means nothing
        /// remains open.
        /// </summary>
        public static Boolean CloseAllFile()
        {
            if (_offlineConfig.ProjectOpened)
            {
                return CloseProject();
            }
            else
            {
                return CloseAllConfigFile();
            }
        }

        public static Boolean CloseProject()
        {
            // With no project open there is nothing to close, so false lets callers go ahead.
            if (!_offlineConfig.ProjectOpened)
            {
                return false;
            }

            List<SaveFileInfo> SFData = GetEditedFileInfos(_offlineConfig);
            if (SFData.Count > 0)
            {
                List<Uri> dirtys;
                // The user picks which edited files to save; cancel returns true and keeps the
                // project open.
                Boolean value = PromptService.ShowSaveBox(SFData, out dirtys);
                if (value == false)
                {
                    //点击了取消选项
                    return true;
                }
                if (!SaveConfigFileCollection(dirtys))
                {
                    return true;
                }
            }
            // Tree node and event use OpenedProject, so they come before CloseProject; the event
            // info is the project file path.
            _offlineTree.RemoveNode(_offlineConfig.OpenedProject.TreeNode.NodeId);

            NotifyCompletedEvent(CloseProjectCompleted, null, _offlineConfig.OpenedProject.Project.ProjectFilePath);
            _offlineConfig.CloseProject();
            return false;
        }

        public static Boolean RenameProject(String newName)
        {
            // The old name is read before renaming so RenameProjectCompleted can report both
            // names.
            String oldName = _offlineConfig.OpenedProject.Project.Name;
            Exception exception = null;
            try
            {
                _offlineConfig.RenameProject(newName);
                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
                // The result tells OnNodeTextChanged whether to cancel the in-place edit; the
                // error is shown and still reported through the event.
                PromptForError(exception);
                return false;
            }
            finally
            {
                NotifyCompletedEvent(RenameProjectCompleted, exception, new String[] { oldName, newName });
            }
        }

        public static void AddFolder()
        {
            Uri currentUri = GetCurrentNodeUri();
            // Event info is computed on the UI thread before the task runs. Example: project Plant
            // and path Line1 give Plant\Line1 on Windows.
            String directoryPath = _offlineConfig.ObtainPathInProjectFromUri(currentUri);
            BeginAsyncTask(() =>
            {
                _offlineConfig.AddFolder(currentUri);
            },
            AddFolderCompleted, Path.Combine(_offlineConfig.OpenedProject.Project.Name, directoryPath));

            PromptService.ShowShade(null, Resources.Prompt_AddingFolder, null);
        }

        public static void ImportFolder()
        {
            String folderPath;
            // The import dialog starts in the last used configuration folder; the chosen source
            // folder becomes the event info.
            Boolean result = PromptService.SelectFolder(Resources.SelectImportFolder, AppConfig.DefaultConfigFileDirectory, out folderPath);
            if (!result)
            {
                return;
            }

            // The new content goes under the currently selected node.
            Uri currentUri = GetCurrentNodeUri();
            BeginAsyncTask(() =>
            {
                _offlineConfig.ImportFolder(folderPath, currentUri);
            },
            ImportFolderCompleted, folderPath);

            PromptService.ShowShade(null, Resources.Prompt_ImportingFolder, null);
        }

        public static void ExportFolder()
        {
            String folderPath;
            Boolean result = PromptService.SelectFolder(Resources.SelectExportFolder, AppConfig.DefaultConfigFileDirectory, out folderPath);
            if (!result)
            {
                return;
            }

            Uri currentUri = GetCurrentNodeUri();
            // Event info names the exported folder by project name plus its path in the project,
            // not the export destination.
            String directoryPath = _offlineConfig.ObtainPathInProjectFromUri(currentUri);
            BeginAsyncTask(() =>
            {
                _offlineConfig.ExportFolder(currentUri, folderPath);
            },
            ExportFolderCompleted, Path.Combine(_offlineConfig.OpenedProject.Project.Name, directoryPath));

            PromptService.ShowShade(null, Resources.Prompt_ExportingFolder, null);
        }

        public static void CopyFolder()
        {
            Uri uri = GetCurrentNodeUri();
            Exception exception = null;
            try
            {
                // Copy only records the item on the project clipboard and runs synchronously
                // without a shade; an error is not shown, only passed to CopyFolderCompleted.
                _offlineConfig.CopyFolder(uri);
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            finally
            {
                // The path is computed in the finally, so the event is raised whether or not the
                // copy succeeded.
                String directoryPath = _offlineConfig.ObtainPathInProjectFromUri(uri);
                NotifyCompletedEvent(CopyFolderCompleted, exception, Path.Combine(_offlineConfig.OpenedProject.Project.Name, directoryPath));
            }
        }

        public static void CutFolder()
        {
            Uri uri = GetCurrentNodeUri();
            Exception exception = null;
            try
            {
                // Same pattern as CopyFolder: the cut is synchronous, silent on error, and the
                // outcome only reaches CutFolderCompleted.
                _offlineConfig.CutFolder(uri);
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            finally
            {
                String directoryPath = _offlineConfig.ObtainPathInProjectFromUri(uri);
                NotifyCompletedEvent(CutFolderCompleted, exception, Path.Combine(_offlineConfig.OpenedProject.Project.Name, directoryPath));
            }
        }

        public static void PasteFolder()
        {
            Uri currentUri = GetCurrentNodeUri();
            // The target is the selected node, while the item to paste comes from the project
            // clipboard inside PasteFolder.
            String directoryPath = _offlineConfig.ObtainPathInProjectFromUri(currentUri);
            BeginAsyncTask(() =>
            {
                _offlineConfig.PasteFolder(currentUri);
            },
            PasteFolderCompleted, Path.Combine(_offlineConfig.OpenedProject.Project.Name, directoryPath));

            PromptService.ShowShade(null, Resources.Prompt_PastingFolder, null);
        }

        public static Boolean RenameFolder(Uri nodeUri, String newName)
        {
            Exception exception = null;
            try
            {
                // A true result lets OnNodeTextChanged keep the edited name; false cancels the
                // edit.
                _offlineConfig.RenameFolder(nodeUri, newName);
                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
                PromptForError(exception);
                return false;
            }
            finally
            {
                // The path is computed in the finally, after the rename attempt; the array pairs
                // it with the new name.
                NotifyCompletedEvent(RenameFolderCompleted, exception, new String[] 
                { Path.Combine(_offlineConfig.OpenedProject.Project.Name, 
                    _offlineConfig.ObtainPathInProjectFromUri(nodeUri)), newName });
            }
        }

        public static void DeleteFolder()
        {
            Uri currentUri = GetCurrentNodeUri();
            String directoryPath = _offlineConfig.ObtainPathInProjectFromUri(currentUri);
            // The confirmation shows only the last path segment. Example: Line1\Pumps is shown as
            // Pumps.
            Boolean? result = PromptService.ShowMessageBox(Resources.Prompt_Warn,
                String.Format(Resources.Prompt_Delete_Folder, directoryPath.Split(System.IO.Path.DirectorySeparatorChar).Last()), MessageBoxButton.OKCancel, MessageImage.Warn);
            // Only OK proceeds; cancelling or closing the box leaves the folder in place.
            if (result != true)
            {
                return;
            }

            BeginAsyncTask(() =>
                _offlineConfig.DeleteFolder(currentUri),
                DeleteFolderCompleted, Path.Combine(_offlineConfig.OpenedProject.Project.Name, directoryPath));

            PromptService.ShowShade(null, Resources.Prompt_DeletingFolder, null);
        }

        public static void AddConfigFile()
        {
            Uri currentUri = GetCurrentNodeUri();
            String directoryPath = _offlineConfig.ObtainPathInProjectFromUri(currentUri);
            // The dialog gets an absolute directory: the project root combined with the selected
            // node's path inside the project.
            String configDirectory = Path.Combine(_offlineConfig.OpenedProject.Project.RootDirectory, directoryPath);
            DeviceModel deviceInfo;
            String filePath;
            Boolean? result = PromptService.ShowAddConfigView(configDirectory, out deviceInfo, out filePath);
            if (result != true)
            {
                return;
            }

            // GetModelInfo runs inside the task, so a missing support package shows up as the task
            // error rather than a UI-thread exception.
            BeginAsyncTask(() => _offlineConfig.AddConfigFile(filePath, GetModelInfo(deviceInfo)),
                AddConfigFileCompleted, Path.Combine(_offlineConfig.OpenedProject.Project.Name, directoryPath));

            PromptService.ShowShade(null, Resources.Prompt_AddingConfigFile, null);
        }

        public static void ImportConfigFile()
        {
            String[] filePaths;
            Boolean? result = PromptService.SelectMultipleFiles(Resources.SelectImportFiles, Resources.ImportConfigFileFilter, out filePaths);
            if (result != true)
            {
                return;
            }

            Uri currentUri = GetCurrentNodeUri();
            String directoryPath = _offlineConfig.ObtainPathInProjectFromUri(currentUri);
            Path.Combine(_offlineConfig.OpenedProject.Project.Name, directoryPath);
            // The selected files are copied into a List and imported under the selected node.
            BeginAsyncTask(() => _offlineConfig.ImportConfigFile(new List<String>(filePaths), currentUri),
                ImportConfigFileCompleted, Path.Combine(_offlineConfig.OpenedProject.Project.Name, directoryPath));

            PromptService.ShowShade(null, Resources.Prompt_ImportingConfigFile, null);
        }

        public static void ExportConfigFile()
        {
            String directoryPath;
            Boolean result = PromptService.SelectFolder(Resources.SelectExportFolder, AppConfig.DefaultConfigFileDirectory, out directoryPath);
            if (!result)
            {
                return;
            }

            Uri currentUri = GetCurrentNodeUri();
            // Here the path in the project names the selected configuration file; it only builds
            // the event info, while the task exports by URI.
            String filePath = _offlineConfig.ObtainPathInProjectFromUri(currentUri);
            BeginAsyncTask(() =>
            {
                _offlineConfig.ExportConfigFile(currentUri, directoryPath);
            },
            ExportConfigFileCompleted, Path.Combine(_offlineConfig.OpenedProject.Project.Name, filePath));

            PromptService.ShowShade(null, Resources.Prompt_ExportingFile, null);
        }

        public static void CopyConfigFile()
        {
            Uri uri = GetCurrentNodeUri();
            Exception exception = null;
            try
            {
                // Synchronous copy to the project clipboard; the error is only passed to
                // CopyConfigFileCompleted.
                _offlineConfig.CopyConfigFile(uri);
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            finally
            {
                String filePath = _offlineConfig.ObtainPathInProjectFromUri(uri);
                NotifyCompletedEvent(CopyConfigFileCompleted, exception, Path.Combine(_offlineConfig.OpenedProject.Project.Name, filePath));
            }
        }

        public static void CutConfigFile()
        {
            Uri uri = GetCurrentNodeUri();
            Exception exception = null;
            try
            {
                // Synchronous cut; the error is only passed to CutConfigFileCompleted.
                _offlineConfig.CutConfigFile(uri);
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            finally
            {
                String filePath = _offlineConfig.ObtainPathInProjectFromUri(uri);
                NotifyCompletedEvent(CutConfigFileCompleted, exception, Path.Combine(_offlineConfig.OpenedProject.Project.Name, filePath));
            }
        }

        public static void PasteConfigFile()
        {
            Uri currentUri = GetCurrentNodeUri();
            String directoryPath = _offlineConfig.ObtainPathInProjectFromUri(currentUri);
            // Pastes the clipboard file into the selected folder or root.
            BeginAsyncTask(() =>
            {
                _offlineConfig.PasteConfigFile(currentUri);
            },
            PasteConfigFileCompleted, Path.Combine(_offlineConfig.OpenedProject.Project.Name, directoryPath));

            PromptService.ShowShade(null, Resources.Prompt_PastingFile, null);
        }

        public static Boolean RenameConfigFile(Uri nodeUri, String newName)
        {
            Exception exception = null;
            try
            {
                _offlineConfig.RenameFile(nodeUri, newName);
                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
                PromptForError(exception);
                return false;
            }
            finally
            {
                // The new name is reported with the extension added. Example: newName pump2 gives
                // pump2.ecfg as the second element.
                NotifyCompletedEvent(RenameConfigFileCompleted, exception, new String[] 
                { Path.Combine(_offlineConfig.OpenedProject.Project.Name, 
                    _offlineConfig.ObtainPathInProjectFromUri(nodeUri)), 
                    String.Format("{0}{1}", newName, ".ecfg")});
            }
        }

        public static void DeleteConfigFile()
        {
            Uri currentUri = GetCurrentNodeUri();
            String directoryPath = _offlineConfig.ObtainPathInProjectFromUri(currentUri);
            // The confirmation shows the file name without folder or extension. Example:
            // Line1\pump.ecfg is shown as pump.
            Boolean? result = PromptService.ShowMessageBox(Resources.Prompt_Warn,
                String.Format(Resources.Prompt_Delete_ConfigFile, Path.GetFileNameWithoutExtension(directoryPath)), MessageBoxButton.OKCancel, MessageImage.Warn);
            if (result != true)
            {
                return;
            }

            BeginAsyncTask(() =>
                _offlineConfig.DeleteConfigFile(currentUri),
                DeleteConfigFileCompleted, Path.Combine(_offlineConfig.OpenedProject.Project.Name, directoryPath));

            PromptService.ShowShade(null, Resources.Prompt_DeletingFile, null);
        }

        public static void ExportProjectItem()
        {
            Uri uri = GetCurrentNodeUri();
            // Folders and the project root share the Project host kind, so both go to
            // ExportFolder; files go to ExportConfigFile.
            if (uri.HostKind == Uri.UriHostKind.Project)
            {
                OfflineConfigService.ExportFolder();
            }
            if (uri.HostKind == Uri.UriHostKind.ConfigFile)
            {
                OfflineConfigService.ExportConfigFile();
            }
        }

        /// <summary>
        /// Copying needs an open project and a selected node that is neither the project root nor a
        /// node inside a file.
        /// </summary>
        public static Boolean CanCopyProjectItem()
        {
            if (!_offlineConfig.ProjectOpened)
            {
                return false;
            }
            Uri uri = GetCurrentNodeUri();
            if (uri == null)
            {
                return false;
            }
            if (uri == _offlineConfig.OpenedProject.Project.Uri)
            {
                return false;
            }
            // A ConfigFile-kind URI equal to the Uri built from its Host is the file node itself;
            // anything else is a group or parameter inside the file and cannot be copied.
            if (uri.HostKind == Uri.UriHostKind.ConfigFile && uri != new Uri(uri.Host))
            {
                return false;
            }
            return true;
        }

        public static void CopyProjectItem()
        {
            // Dispatch by host kind, as in ExportProjectItem.
            Uri uri = GetCurrentNodeUri();
            if (uri.HostKind == Uri.UriHostKind.Project)
            {
                OfflineConfigService.CopyFolder();
            }
            if (uri.HostKind == Uri.UriHostKind.ConfigFile)
            {
                OfflineConfigService.CopyConfigFile();
            }
        }

        /// <summary>
        /// Same rules as CanCopyProjectItem: no root and no nodes inside a file.
        /// </summary>
        public static Boolean CanCutProjectItem()
        {
            if (!_offlineConfig.ProjectOpened)
            {
                return false;
            }
            Uri uri = GetCurrentNodeUri();
            if (uri == null)
            {
                return false;
            }
            if (uri == _offlineConfig.OpenedProject.Project.Uri)
            {
                return false;
            }
            if (uri.HostKind == Uri.UriHostKind.ConfigFile && uri != new Uri(uri.Host))
            {
                return false;
            }
            return true;
        }

        public static void CutProjectItem()
        {
            Uri uri = GetCurrentNodeUri();
            if ( uri.HostKind == Uri.UriHostKind.Project)
            {
                OfflineConfigService.CutFolder();
            }
            if (uri.HostKind == Uri.UriHostKind.ConfigFile)
            {
                OfflineConfigService.CutConfigFile();
            }
        }

        /// <summary>
        /// Paste targets must be Project kind (root or folder), never a file, and the project
        /// clipboard must hold an item.
        /// </summary>
        public static Boolean CanPasteProjectItem()
        {
            if (!_offlineConfig.ProjectOpened)
            {
                return false;
            }
            Uri uri = GetCurrentNodeUri();
            if (uri == null)
            {
                return false;
            }
            if (uri.HostKind == Uri.UriHostKind.ConfigFile)
            {
                return false;
            }
            return _offlineConfig.OpenedProject.Project.Clipboard != null && 
                _offlineConfig.OpenedProject.Project.Clipboard.Item != null;
        }

        public static void PasteProjectItem()
        {
            // The paste operation is chosen by the type of the item on the clipboard, not by the
            // selected node.
            ProjectItem projectItem = _offlineConfig.OpenedProject.Project.Clipboard.Item;
            if (projectItem is ConfigFolder)
            {
                OfflineConfigService.PasteFolder();
            }
            if (projectItem is ConfigFile)
            {
                OfflineConfigService.PasteConfigFile();
            }
        }

        /// <summary>
        /// Unlike copy, cut and delete, the project root may be renamed; only nodes inside a file
        /// are excluded.
        /// </summary>
        public static Boolean CanRenameProjectItem()
        {
            if (!_offlineConfig.ProjectOpened)
            {
                return false;
            }
            Uri uri = GetCurrentNodeUri();
            if (uri == null)
            {
                return false;
            }
            if (uri.HostKind == Uri.UriHostKind.ConfigFile && uri != new Uri(uri.Host))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// “重命名”命令
        /// </summary>
        public static void RenameProjectItem()
        {
            Uri currentUri = GetCurrentNodeUri();
            // The node is searched under the project's root tree node.
            TreeItemViewModel treeNode = _offlineConfig.OpenedProject.TreeNode.Find(currentUri);

            if (treeNode != null)
            {
                // Removing before adding keeps exactly one subscription even if rename is started
                // several times on the same node.
                treeNode.NodeTextChanged -= OnNodeTextChanged;
                treeNode.NodeTextChanged += OnNodeTextChanged;

                // Starts in-place editing; the result arrives later through OnNodeTextChanged.
                treeNode.IsEditing = true;
            }
        }

        static void OnNodeTextChanged(Object sender, NodeTextChangedEventArgs args)
        {
            TreeItemViewModel treeNode = sender as TreeItemViewModel;
            if (treeNode == null)
            {
                return;
            }
            // The handler unsubscribes itself, so it handles only the edit started by
            // RenameProjectItem.
            treeNode.NodeTextChanged -= OnNodeTextChanged;

            args.AdjustPosition = true;
            // The root node compares equal to the project URI and goes to RenameProject; other
            // Project-kind nodes are folders.
            if (treeNode.NodeId.HostKind == Uri.UriHostKind.Project)
            {
                if (treeNode.NodeId == _offlineConfig.OpenedProject.Project.Uri)
                {
                    args.Cancel = !RenameProject(args.NewNodeText);
                }
                else
                {
                    args.Cancel = !RenameFolder(treeNode.NodeId, args.NewNodeText);
                }
            }
            if (treeNode.NodeId.HostKind == Uri.UriHostKind.ConfigFile)
            {
                // File nodes are renamed by file; a failed rename sets Cancel so the edit is
                // marked cancelled.
                args.Cancel = !RenameConfigFile(treeNode.NodeId, args.NewNodeText);
            }
        }

        /// <summary>
        /// Same rules as CanCopyProjectItem: the root and nodes inside a file cannot be deleted.
        /// </summary>
        public static Boolean CanDeleteProjectItem()
        {
            if (!_offlineConfig.ProjectOpened)
            {
                return false;
            }
            Uri uri = GetCurrentNodeUri();
            if (uri == null)
            {
                return false;
            }
            if (uri == _offlineConfig.OpenedProject.Project.Uri)
            {
                return false;
            }
            if (uri.HostKind == Uri.UriHostKind.ConfigFile && uri != new Uri(uri.Host))
            {
                return false;
            }
            return true;
        }

        public static void DeleteProjectItem()
        {
            // Dispatch by host kind; each branch asks for confirmation before deleting.
            Uri uri = GetCurrentNodeUri();
            if (uri.HostKind == Uri.UriHostKind.Project)
            {
                OfflineConfigService.DeleteFolder();
            }
            if (uri.HostKind == Uri.UriHostKind.ConfigFile)
            {
                OfflineConfigService.DeleteConfigFile();
            }
        }

        /// <summary>
        /// 将离线工程节点增加到离线工程结构树上
        /// </summary>
        static void AddProjectNodeToOfflineTree()
        {
            // Adds the project's root tree node, then shows and activates the config view on the
            // main window's thread if it is hidden; called from background tasks after the project
            // is created or opened.
            _offlineTree.AddNode(_offlineConfig.OpenedProject.TreeNode);
            ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () =>
            {
                if (DockerMangerService.IsConfigViewShow == false)
                {
                    DockerMangerService.ShowConfigView(false);
                    DockerMangerService.ActiveConfigView();
                }
            }, true);
        }
        #endregion
    }//end class
}
