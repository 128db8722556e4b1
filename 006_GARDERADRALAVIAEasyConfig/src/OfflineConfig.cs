/*
 * Keeps the set of open offline config files in a dictionary keyed by file Uri, next to at most
 * one open project. Standalone operations create, open, save and close files directly. Project
 * operations first call OpenedProject or its Project to change the data on disk. They then update
 * the dictionary, each file's path, the tabs and the tree nodes, and tree edits are marshalled to
 * the main window's thread. Every file added to or removed from the dictionary also adds or
 * removes a reference to its model's support package. While a project is open, its CreatingFile
 * and OpeningFile events register the files it creates or loads, and OverWritingFile asks the
 * user.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using GARDERA.ZENRIREX.Framework;
using GARDERA.ZENRIREX.Framework.Presentation;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    ///     离线业务
    ///     包含离线操作和工程操作
    /// </summary>
    public class OfflineConfig : IEnumerable<OpenedConfigFile>
    {
        #region Fields

        /// <summary>
        /// Open files keyed by their FileUri. Entries are added by the create/open methods, Save
        /// As, and the project creating/opening events. Each Add throws on a duplicate key.
        /// </summary>
        private readonly Dictionary<Uri, OpenedConfigFile> _openedConfigFiles;

        /// <summary>
        /// Null when no project is open. Most project methods dereference it without checking, so
        /// they require an open project.
        /// </summary>
        private OpenedProject _openedProject;

        #endregion

        #region Constructors

        public OfflineConfig()
        {
            _openedConfigFiles = new Dictionary<Uri, OpenedConfigFile>();
        }

        #endregion

        #region Properties

        public int OpenedFilesCount
        {
            get { return _openedConfigFiles.Count; }
        }


        public OpenedProject OpenedProject
        {
            get { return _openedProject; }
        }

        public bool ProjectOpened
        {
            get { return OpenedProject != null; }
        }

        #endregion

        #region 文件业务

        /// <summary>
        /// Enumerates the open files straight from the dictionary, so the dictionary must not
        /// change while a caller iterates.
        /// </summary>
        public IEnumerator<OpenedConfigFile> GetEnumerator()
        {
            foreach (OpenedConfigFile configFile in _openedConfigFiles.Values)
            {
                yield return configFile;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region File

        /// <summary>
        ///     是否已打开文件
        /// </summary>
        /// <param name="filePath">文件</param>
        /// <returns></returns>
        public bool IsFileOpened(string filePath)
        {
            // The linear scan uses exact string equality on the stored path. A match also selects
            // that file's tree node, so callers get the existing node focused as a side effect.
            foreach (OpenedConfigFile data in _openedConfigFiles.Values)
            {
                if (data.OfflineDevice.FilePath == filePath)
                {
                    data.FileNode.IsSelected = true;
                    return true;
                }
            }

            return false;
        }


        public OpenedConfigFile QueryConfigFileByFilePath(string filePath)
        {
            foreach (OpenedConfigFile data in _openedConfigFiles.Values)
            {
                if (data.OfflineDevice.FilePath == filePath)
                {
                    return data;
                }
            }
            return null;
        }

        public OpenedConfigFile QueryConfigFileByUri(Uri uri)
        {
            // The lookup key is a Uri rebuilt from only the host part of the given one, so
            // everything else in the given Uri is dropped before the dictionary is searched.
            Uri t = new Uri(uri.Host);
            if (_openedConfigFiles.ContainsKey(t))
            {
                return _openedConfigFiles[t];
            }
            return null;
        }

        #endregion

        #region 文件操作

        public void CreateOfflineDevice(DeviceModelInfo modelInfo, string filePath)
        {
            // An already open path returns here with its node selected by IsFileOpened, and no
            // second instance is created.
            if (IsFileOpened(filePath))
            {
                return;
            }

            OpenedConfigFile file = new OpenedConfigFile(modelInfo, filePath);
            // Each newly created file is registered, given a root-level tree node, written to disk
            // at once, and counted as a user of its support package.
            _openedConfigFiles.Add(file.FileUri, file);
            file.CreateTreeNode(0);
            file.Save(file.OfflineDevice.FilePath);
            BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>()
                                   .AddPackageReference(modelInfo.SupportPackageId);
        }

        public void OpenOfflineDevice(string filePath)
        {
            if (IsFileOpened(filePath))
            {
                return;
            }

            OpenedConfigFile file = new OpenedConfigFile(filePath);
            _openedConfigFiles.Add(file.FileUri, file);
            file.CreateTreeNode(0);
            BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>()
                                   .AddPackageReference(file.OfflineDevice.ModelInfo.SupportPackageId);
        }

        public void SaveOfflineDevice(Uri fileUri)
        {
            // The dictionary indexer throws KeyNotFoundException for a Uri that isn't an exact
            // key. The same holds for SaveAs and Close below.
            OpenedConfigFile file = _openedConfigFiles[fileUri];
            file.Save(file.OfflineDevice.FilePath);
        }

        public void SaveAsOfflineDevice(Uri fileUri, string savePath)
        {
            OpenedConfigFile file = _openedConfigFiles[fileUri];
            // 另存为新文件
            OpenedConfigFile newFile = file.CloneFile(savePath);
            if (!ProjectOpened && !IsFileOpened(savePath))
            {
                _openedConfigFiles.Add(newFile.FileUri, newFile);
                BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>()
                                       .AddPackageReference(newFile.OfflineDevice.ModelInfo.SupportPackageId);
            }
        }

        public void CloseOfflineDevice(Uri fileUri)
        {
            OpenedConfigFile file = _openedConfigFiles[fileUri];
            file.Close();
            // The entry is removed only after Close, and the package reference is released last,
            // using the closed file's model info.
            _openedConfigFiles.Remove(fileUri);
            BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>()
                                   .RemovePackageReference(file.OfflineDevice.ModelInfo.SupportPackageId);
            GC.Collect();
        }

        public void ClearOfflineDevice()
        {
            // Files are closed inside the loop, but the dictionary is cleared only after the loop,
            // because a Dictionary can't be changed while it is enumerated.
            foreach (OpenedConfigFile openedConfigFile in _openedConfigFiles.Values)
            {
                openedConfigFile.Close();
                BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>()
                                       .RemovePackageReference(openedConfigFile.OfflineDevice.ModelInfo.SupportPackageId);
            }
            _openedConfigFiles.Clear();
            GC.Collect();
        }

        #endregion

        #region 工程

        #region 工程操作

        public void CreateProject(string directory, string name)
        {
            _openedProject = new OpenedProject(directory, name);
            SubscribeProjectEvent(_openedProject.Project);
            InitProjectTree();
        }

        public void OpenProject(string projectFilePath)
        {
            // ProjectOnOpeningFile is handed to the OpenedProject constructor and is also
            // subscribed afterwards with the other project events.
            _openedProject = new OpenedProject(projectFilePath, ProjectOnOpeningFile);
            SubscribeProjectEvent(_openedProject.Project);
            InitProjectTree();
        }

        /// <summary>
        ///     关闭工程
        /// </summary>
        public void CloseProject()
        {
            // Events are detached before the reference is dropped. ClearOfflineDevice then closes
            // every open file, including any that was opened outside the project.
            UnsubscribeProjectEvent(_openedProject.Project);
            _openedProject = null;
            ClearOfflineDevice();
        }

        public string ObtainPathInProjectFromUri(Uri uri)
        {
            if (_openedProject == null)
            {
                // Without a project, an empty path is returned instead of throwing.
                return string.Empty;
            }
            return _openedProject.ObtainFilePathInProjectFromUri(uri);
        }

        #endregion

        #region 工程文件夹操作

        public void RenameProject(string newName)
        {
            _openedProject.RenameProject(newName);
        }

        public void AddFolder(Uri directoryUri)
        {
            string directoryPathInProject = ObtainPathInProjectFromUri(directoryUri);
            _openedProject.AddFolder(directoryPathInProject);
        }

        public void ImportFolder(string folderPath, Uri directoryUri)
        {
            string directoryPathInProject = ObtainPathInProjectFromUri(directoryUri);
            string destFolderPathInProject = _openedProject.ImportFolder(folderPath, directoryPathInProject);
            // Nodes of open files inside the imported folder replace their placeholder nodes.
            ComplementConfigFileNodeInPath(destFolderPathInProject);
        }

        public void ExportFolder(Uri folderUri, string directory)
        {
            string pathInProject = ObtainPathInProjectFromUri(folderUri);
            _openedProject.ExportFolder(pathInProject, directory);
        }

        public void CopyFolder(Uri folderUri)
        {
            string pathInProject = ObtainPathInProjectFromUri(folderUri);
            _openedProject.CopyFolder(pathInProject);
        }

        public void CutFolder(Uri folderUri)
        {
            string pathInProject = ObtainPathInProjectFromUri(folderUri);
            _openedProject.CutFolder(pathInProject);
        }

        public void PasteFolder(Uri directoryUri)
        {
            // The clipboard's operation and source parent are read before PasteFolder is called,
            // and the later decision uses these captured values.
            bool cut = _openedProject.Project.Clipboard.Operation == ProjectItemClipboard.EditOperation.Cut;
            string folderParentPathInProject = Path.GetDirectoryName(_openedProject.Project.Clipboard.Item.PathInProject);
            string directoryPathInProject = ObtainPathInProjectFromUri(directoryUri);
            string destFolderPathInProject = _openedProject.PasteFolder(directoryPathInProject);

            if (cut)
            {
                string currentDirectoryPathInProject = ObtainPathInProjectFromUri(directoryUri);
                // A cut pasted back into its own parent leaves file paths unchanged, so updating
                // them is skipped. A move into another directory refreshes the stored paths and
                // tab names of open files under the new location.
                if (folderParentPathInProject != currentDirectoryPathInProject)
                {
                    UpdateMovedConfigFilePath(destFolderPathInProject);
                }
            }
            else
            {
                // A copy produces new files, whose tree nodes are filled in from any opened files.
                ComplementConfigFileNodeInPath(destFolderPathInProject);
            }
        }

        public void RenameFolder(Uri folderUri, string newName)
        {
            string pathInProject = ObtainPathInProjectFromUri(folderUri);
            _openedProject.RenameFolder(pathInProject, newName);

            // 更新文件节点在工程数据中保存的路径
            string directoryPathInProject = Path.GetDirectoryName(pathInProject);
            // Builds the renamed folder's new path in the project. For example, "a\b" renamed to
            // "c" gives "a\c". A top-level "b" has an empty directory name, so the result is just
            // "c".
            string newPath = string.IsNullOrWhiteSpace(directoryPathInProject)
                                 ? newName
                                 : Path.Combine(directoryPathInProject, newName);
            UpdateMovedConfigFilePath(newPath);
        }

        public void DeleteFolder(Uri folderUri)
        {
            string pathInProject = ObtainPathInProjectFromUri(folderUri);
            // Open files in the folder are closed and unregistered before the folder is deleted.
            CloseConfigFilesInPath(pathInProject);
            _openedProject.DeleteFolder(pathInProject);
        }

        #endregion

        #region 工程配置文件操作

        public void AddConfigFile(string filePath, DeviceModelInfo modelInfo)
        {
            _openedProject.Project.AddConfigFile(filePath, modelInfo);
            // The project records the file first, and the tree node is then added on the UI
            // thread.
            ExecuteInUiThread(() => AddConfigFileNode(filePath));
        }

        public void ImportConfigFile(List<string> filePaths, Uri directoryUri)
        {
            string directoryPathInProject = ObtainPathInProjectFromUri(directoryUri);
            _openedProject.Project.ImportSetOfConfigFiles(filePaths, directoryPathInProject);
            // Every project file inside the target directory gets an AddConfigFileNode call, not
            // only the imported ones. AddConfigFileNode skips paths that already have a node, so
            // existing entries are left unchanged.
            _openedProject.Project.ConfigFiles.ForEach(f =>
                                                       {
                                                           Action action = null;
                                                           if (f.IsInPath(directoryPathInProject))
                                                           {
                                                               if (action == null)
                                                               {
                                                                   action = () => AddConfigFileNode(Path.Combine(
                                                                                                        _openedProject
                                                                                                            .Project
                                                                                                            .RootDirectory,
                                                                                                        f.PathInProject));
                                                               }

                                                               ExecuteInUiThread(action);
                                                           }
                                                       });
        }

        public void ExportConfigFile(Uri fileUri, string directory)
        {
            string pathInProject = ObtainPathInProjectFromUri(fileUri);
            // A false result from the project is turned into OperationCanceledException for the
            // caller.
            if (!_openedProject.Project.ExportConfigFile(pathInProject, directory))
            {
                throw new OperationCanceledException();
            }
        }

        public void CopyConfigFile(Uri fileUri)
        {
            string pathInProject = ObtainPathInProjectFromUri(fileUri);
            ConfigFile file = _openedProject.Project.FindConfigFile(pathInProject);
            // The clipboard receives a new ConfigFile built from the found file's PathInProject
            // and Uri.
            _openedProject.Project.PutInClipboard(new ProjectItemClipboard(ProjectItemClipboard.EditOperation.Copy,
                                                               new ConfigFile(file.PathInProject, file.Uri)));
        }

        public void CutConfigFile(Uri fileUri)
        {
            string pathInProject = ObtainPathInProjectFromUri(fileUri);
            ConfigFile file = _openedProject.Project.FindConfigFile(pathInProject);
            _openedProject.Project.PutInClipboard(new ProjectItemClipboard(ProjectItemClipboard.EditOperation.Cut,
                                                               new ConfigFile(file.PathInProject, file.Uri)));
        }

        public void PasteConfigFile(Uri directoryUri)
        {
            if (_openedProject.Project.Clipboard == null)
            {
                return;
            }

            string directoryPathInProject = ObtainPathInProjectFromUri(directoryUri);
            string filePath = _openedProject.Project.Clipboard.Item.PathInProject;

            if (_openedProject.Project.Clipboard.Operation == ProjectItemClipboard.EditOperation.Copy)
            {
                // CopyConfigFileTo returns a full path, or null when nothing was copied.
                // AddConfigFileNode expects the full path, because it strips the root directory
                // itself.
                string destFilePath = _openedProject.Project.CopyConfigFileTo(filePath, directoryPathInProject);
                if (destFilePath == null)
                {
                    return;
                }

                ExecuteInUiThread(() => AddConfigFileNode(destFilePath));
            }

            // The operation is read again here, separately from the copy branch above.
            if (_openedProject.Project.Clipboard.Operation == ProjectItemClipboard.EditOperation.Cut)
            {
                string destFilePath = _openedProject.Project.MoveConfigFile(filePath, directoryPathInProject);
                if (destFilePath == null)
                {
                    return;
                }

                // Turns the full destination path into a project-relative path by dropping the
                // root and one separator. For example, root "C:\P" and "C:\P\d\f.ecfg" give
                // "d\f.ecfg".
                string destFilePathInProject = destFilePath.Substring(_openedProject.Project.RootDirectory.Length + 1);

                // An unchanged relative path means the file didn't move, so neither paths nor
                // nodes are touched.
                if (filePath == destFilePathInProject)
                {
                    return;
                }
                UpdateMovedConfigFilePath(destFilePathInProject);
                ExecuteInUiThread(() =>
                                  {
                                      // The node is found by its old relative path, detached from
                                      // its parent, renamed to the new file name without
                                      // extension, and re-leveled. It is then inserted in order
                                      // under the destination directory, which is expanded, and
                                      // the node is selected.
                                      var fileNode = _openedProject.FindTreeNodeByPathInProject(filePath);
                                      if (fileNode == null)
                                      {
                                          return;
                                      }

                                      fileNode.ParentNode.Children.Remove(fileNode);
                                      fileNode.ParentNode = null;

                                      TreeItemViewModel directoryNode = ObtainDirectoryNodeFromFilePathInProject(destFilePathInProject);
                                      if (directoryNode == null)
                                      {
                                          return;
                                      }
                                      fileNode.OriginText = Path.GetFileNameWithoutExtension(destFilePath);
                                      fileNode.AdjustLevel(directoryNode.Level + 1);
                                      directoryNode.AddSubNodeInOrder(fileNode);
                                      directoryNode.IsExpanded = true;
                                      fileNode.IsSelected = true;
                                  });
            }
        }

        public void RenameFile(Uri fileUri, string newName)
        {
            OpenedConfigFile file = QueryConfigFileByUri(fileUri);
            if (ProjectOpened)
            {
                string filePath = Path.Combine(_openedProject.Project.RootDirectory, ObtainPathInProjectFromUri(fileUri));
                string directory = Path.GetDirectoryName(filePath);
                // Only the new file name goes to RenameConfigFile. For example, "abc" becomes
                // "abc.ecfg". The full path for an open file is rebuilt from the old directory.
                string newFilePath = string.Format("{0}{1}", newName, ".ecfg");
                _openedProject.Project.RenameConfigFile(filePath, newFilePath);
                // A project file that isn't open has no OpenedConfigFile, so only its tree node's
                // text changes and the method returns before the tab rename.
                if (file == null)
                {
                    Action action1 = () =>
                                     {
                                         TreeItemViewModel node = _openedProject.TreeNode.Find(fileUri);
                                         if (node == null)
                                         {
                                             return;
                                         }
                                         node.OriginText = newName;
                                     };
                    ExecuteInUiThread(action1);

                    return;
                }

                file.OfflineDevice.UpdateFilePath(Path.Combine(directory, newFilePath));

                Action action2 = () => file.FileNode.OriginText = newName;
                ExecuteInUiThread(action2);
            }
            else
            {
                // Outside a project, a Uri with no open file does nothing.
                if (file == null)
                {
                    return;
                }

                Action action = () => file.Rename(newName);
                ExecuteInUiThread(action);
            }

            TabMangerService.Rename(file.FileUri);
        }

        public void DeleteConfigFile(Uri fileUri)
        {
            string pathInProject = ObtainPathInProjectFromUri(fileUri);
            // Open files under the path are closed before the project deletes the file. The node
            // is then detached from its parent on the UI thread.
            CloseConfigFilesInPath(pathInProject);
            _openedProject.Project.DeleteConfigFile(pathInProject);
            ExecuteInUiThread(() =>
                              {
                                  TreeItemViewModel node = _openedProject.TreeNode.Find(fileUri);
                                  if (node == null)
                                  {
                                      return;
                                  }

                                  TreeItemViewModel parentNode = node.ParentNode;
                                  parentNode.Children.Remove(node);
                                  node.ParentNode = null;
                              });
        }

        #endregion

        #region 工程事件

        private void SubscribeProjectEvent(Project project)
        {
            project.CreatingFile += ProjectOnCreatingFile;
            project.OpeningFile += ProjectOnOpeningFile;
            project.OverWritingFile += ProjectOnOverWritingFile;
        }

        private void UnsubscribeProjectEvent(Project project)
        {
            project.CreatingFile -= ProjectOnCreatingFile;
            project.OpeningFile -= ProjectOnOpeningFile;
            project.OverWritingFile -= ProjectOnOverWritingFile;
        }

        /// <summary>
        /// Runs when the project creates a file. FileInfo must be a DeviceModelInfo, otherwise the
        /// cast throws. The new file is registered and saved. Its Uri is written back into args for
        /// the project's use.
        /// </summary>
        private void ProjectOnCreatingFile(object sender, CreateFileEventArgs args)
        {
            var modelInfo = (DeviceModelInfo) args.FileInfo;
            var file = new OpenedConfigFile(modelInfo, args.FilePath);
            _openedConfigFiles.Add(file.FileUri, file);
            file.OfflineDevice.SaveConfig(file.OfflineDevice.FilePath);
            BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>().AddPackageReference(modelInfo.SupportPackageId);
            args.FileUri = file.FileUri;
        }

        private void ProjectOnOpeningFile(object sender, OpenFileEventArgs args)
        {
            // Any failure here, including a duplicate key in the dictionary, is logged and
            // reported as a null FileUri instead of being thrown.
            try
            {
                var file = new OpenedConfigFile(args.FilePath);
                _openedConfigFiles.Add(file.FileUri, file);
                BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>().AddPackageReference(file.OfflineDevice.ModelInfo.SupportPackageId);
                args.FileUri = file.FileUri;
            }
            catch (Exception e)
            {
                args.FileUri = null;
                LogMangerService.WriteOperateLog(string.Format(Properties.Resources.ProjectManagement_OpenFileFailed, args.FilePath, e.Message));
            }
        }

        private void ProjectOnOverWritingFile(object sender, OverWriteFileEventArgs args)
        {
            bool? result = PromptService.ShowMessageBox(Properties.Resources.Prompt_Warn,
                        string.Format(Properties.Resources.ConfirmOverwriteFile, args.FilePath),
                        MessageBoxButton.YesNoCancel, MessageImage.Warn);
            // Yes maps to Yes and No maps to No. A null result, from cancel or a closed dialog,
            // maps to Cancel.
            if (result == true)
            {
                args.Option = OverWriteFileOption.Yes;
            }
            else if (result == false)
            {
                args.Option = OverWriteFileOption.No;
            }
            else
            {
                args.Option = OverWriteFileOption.Cancel;
            }
        }

        #endregion

        #region 私有方法

        /// <summary>
        ///     初始化工程树
        /// </summary>
        private void InitProjectTree()
        {
            _openedProject.TreeNode.IsExpanded = true;
            _openedProject.TreeNode.IsSelected = true;
            foreach (TreeItemViewModel folder in _openedProject.TreeNode.Children)
            {
                folder.IsExpanded = false;
            }

            // 添加配置文件节点
            _openedProject.Project.ConfigFiles.ForEach(
                f =>
                {
                    if (f.IsFileValid)
                    {
                        ComplementConfigFileNode(f.Uri);
                    }
                });
        }

        private void ComplementConfigFileNode(Uri fileUri)
        {
            OpenedConfigFile file = QueryConfigFileByUri(fileUri);
            if (file == null)
            {
                return;
            }

            // The placeholder node is found by the file Uri. The file's own node is built at the
            // same level and put at the same index in the parent, with parent links set on both
            // nodes, so sibling order is kept.
            TreeItemViewModel configFileNode = _openedProject.TreeNode.Find(fileUri);
            if (configFileNode == null)
            {
                return;
            }

            file.CreateTreeNode(configFileNode.Level);
            file.FileNode.ResetSelectedAndExpandedState();

            TreeItemViewModel directoryNode = configFileNode.ParentNode;
            int index = directoryNode.Children.IndexOf(configFileNode);
            directoryNode.Children.RemoveAt(index);
            configFileNode.ParentNode = null;
            directoryNode.Children.Insert(index, file.FileNode);
            file.FileNode.ParentNode = directoryNode;
        }

        private void ComplementConfigFileNodeInPath(string path)
        {
            _openedProject.Project.ConfigFiles.ForEach(
                f =>
                {
                    Action action = null;
                    // Files that are valid and inside the path each get their node swapped in a
                    // separate UI-thread call.
                    if (f.IsFileValid)
                    {
                        if (f.IsInPath(path))
                        {
                            if (action == null)
                            {
                                action = () => ComplementConfigFileNode(f.Uri);
                            }

                            ExecuteInUiThread(action);
                        }
                    }
                });
        }

        private void AddConfigFileNode(string filePath)
        {
            // filePath must be a full path under the project root, which is stripped together with
            // one separator to get the relative path.
            string pathInProject = filePath.Substring(_openedProject.Project.RootDirectory.Length + 1);
            TreeItemViewModel node = _openedProject.FindTreeNodeByPathInProject(pathInProject);
            if (node != null)
            {
                return;
            }

            TreeItemViewModel directoryNode = ObtainDirectoryNodeFromFilePathInProject(pathInProject);
            if (directoryNode == null)
            {
                return;
            }

            OpenedConfigFile file = QueryConfigFileByFilePath(filePath);
            // A path with no registered open file gets a placeholder node, built with a fresh
            // ConfigFile-kind Uri and the file name without extension. Otherwise the file's own
            // node is built one level below its directory. Either way the directory is expanded
            // and the new node selected.
            if (file == null)
            {
                var configFileNode = _openedProject.BuildInvalidConfigFileNode(new Uri(new UriHost(Uri.UriHostKind.ConfigFile)),
                                                              Path.GetFileNameWithoutExtension(filePath),
                                                              directoryNode.Level + 1);
                directoryNode.AddSubNodeInOrder(configFileNode);
                directoryNode.IsExpanded = true;
                configFileNode.IsSelected = true;
            }
            else
            {
                file.CreateTreeNode(directoryNode.Level+1);
                file.FileNode.ResetSelectedAndExpandedState();
                directoryNode.AddSubNodeInOrder(file.FileNode);
                directoryNode.IsExpanded = true;
                file.FileNode.IsSelected = true;
            }
        }

        private TreeItemViewModel ObtainDirectoryNodeFromFilePathInProject(string filePathInProject)
        {
            string directoryPathInProject = Path.GetDirectoryName(filePathInProject);

            // A null directory name selects the project root node. Any other name is looked up as
            // a tree path, and that lookup may return null.
            TreeItemViewModel directoryNode = directoryPathInProject == null
                                          ? _openedProject.TreeNode
                                          : _openedProject.FindTreeNodeByPathInProject(directoryPathInProject);
            return directoryNode;
        }

        private void UpdateMovedConfigFilePath(string pathInProject)
        {
            // New paths come from the project's own PathInProject values, so this is called after
            // the project has done the move or rename. Only valid files that are currently open
            // get their path and tab name updated.
            _openedProject.Project.ConfigFiles.ForEach(f =>
                                                       {
                                                           if (f.IsInPath(pathInProject))
                                                           {
                                                               if (f.IsFileValid)
                                                               {
                                                                   if (_openedConfigFiles.ContainsKey(f.Uri))
                                                                   {
                                                                       _openedConfigFiles[f.Uri].OfflineDevice.
                                                                           UpdateFilePath(Path.Combine(
                                                                               _openedProject.Project.RootDirectory,
                                                                               f.PathInProject));
                                                                       TabMangerService.Rename(f.Uri);
                                                                   }
                                                               }
                                                           }
                                                       });
        }

        private void CloseConfigFilesInPath(string pathInProject)
        {
            _openedProject.Project.ConfigFiles.ForEach(f =>
                                                       {
                                                           if (f.IsInPath(pathInProject))
                                                           {
                                                               if (f.IsFileValid)
                                                               {
                                                                   if (_openedConfigFiles.ContainsKey(f.Uri))
                                                                   {
                                                                       OpenedConfigFile file =
                                                                           _openedConfigFiles[f.Uri];
                                                                       // Close runs on the UI thread, while the dictionary
                                                                       // entry and package reference are removed here. A
                                                                       // single GC.Collect runs after all matches have been
                                                                       // handled.
                                                                       ExecuteInUiThread(() => file.Close());
                                                                       _openedConfigFiles.Remove(f.Uri);
                                                                       BusinessInstanceCreator.Instance<ISupportPackageManagementBusiness>().RemovePackageReference(file.OfflineDevice.ModelInfo.SupportPackageId);
                                                                   }
                                                               }
                                                           }
                                                       });
            GC.Collect();
        }

        private void ExecuteInUiThread(Action action)
        {
            // All tree and file UI changes in this class go through this call, with the main
            // window as target.
            ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, action, true);
        }

        #endregion

        #endregion
    }
}
