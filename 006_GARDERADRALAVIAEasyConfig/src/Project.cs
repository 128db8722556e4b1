/*
 * Manages a project of .ecfg configuration files and folders under one root directory, keeping the
 * disk tree and the ConfigFiles and ConfigFolders lists in step. Paths may arrive absolute (they
 * must lie under RootDirectory) or relative to it; ObtainProjectFileAbsolutePath and
 * ObtainProjectFileRelativePath convert between the two forms. AddConfigFolder registers folders
 * only while no listed configuration file is in them, and ClearNonEmptyConfigFoler later prunes
 * entries that have gained files. Creating and opening files, and choosing whether to overwrite,
 * are left to handlers of the CreatingFile, OpeningFile and OverWritingFile events. Most changing
 * operations end by writing the project XML through SaveProject, and removals or moves then drop a
 * clipboard item that no longer resolves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using AppProperties = GARDERA.DRALAVIA.EasyConfig.Properties;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 项目。
    /// </summary>
    [Serializable]
    public class Project
    {
        // 项目文件的扩展名。
        [XmlIgnore]
        public const string FileExtension = ".eproj";

        // 项目中配置文件数量上限。
        [XmlIgnore]
        public const int ConfigFilesCountUpperLimit = 100;

        // 项目应用程序中的URI。
        [XmlIgnore]
        public Uri Uri { get; private set; }

        // 项目目录。
        [XmlIgnore]
        public string RootDirectory { get; private set; }

        // 项目文件的完整路径。
        [XmlIgnore]
        public string ProjectFilePath { get; internal set; }

        // 项目文件的版本。
        [XmlAttribute(AttributeName = "Version")]
        public string Version { get; set; }

        // 项目名。
        [XmlAttribute(AttributeName = "Name")]
        public string Name { get; set; }

        // 项目中包含的配置文件的列表。
        [XmlElement(ElementName = "ConfigFile")]
        public List<ConfigFile> ConfigFiles { get; set; }

        // 项目中包含的工程目录的列表。
        [XmlElement(ElementName = "Folder")]
        public List<ConfigFolder> ConfigFolders { get; set; }

        // 剪贴板。
        // 类ProjectExplorer使用属性Clipboard以执行关于项目树的剪切、粘贴等操作。
        [XmlIgnore]
        public ProjectItemClipboard Clipboard { get; set; }

        /// <summary>
        /// 表示创建项目目录下的目录/文件时所引发的事件。
        /// </summary>
        public event EventHandler<CreateFileEventArgs> CreatingFile;

        /// <summary>
        /// 表示打开项目目录下的目录/文件时所引发的事件。
        /// </summary>
        public event EventHandler<OpenFileEventArgs> OpeningFile;

        /// <summary>
        /// 表示覆盖项目目录下的目录/文件时所引发的事件。
        /// </summary>
        public event EventHandler<OverWriteFileEventArgs> OverWritingFile;

        /// <summary>
        /// 表示项目剪贴板发生变化时所引发的事件。
        /// </summary>
        public event EventHandler<ClipboardChangedEventArgs> ClipboardChanged;

        /// <summary>
        /// 判断指定目录中是否已存在以指定前缀命名的目录，如果存在，则生成一个新的默认目录的名称。
        /// </summary>
        /// <param name="directory">在该目录中生成文件。</param>
        /// <param name="namePrefix">文件名的前缀。</param>
        /// <returns>文件名，该文件在指定的目录中唯一</returns>
        public static string GenerateDefaultFolderName(string directory, string namePrefix)
        {
            // Returns namePrefix itself when no directory of that name exists; otherwise it tries
            // namePrefix_1, namePrefix_2 and so on up to 65535 and returns the first free one. For
            // example, with "Folder" and "Folder_1" present it returns "Folder_2". Only
            // directories are checked, not files of the same name.
            if (!Directory.Exists(Path.Combine(directory, namePrefix)))
            {
                return namePrefix;
            }

            for (int i = 1; i <= 65535; i++)
            {
                string folderName = string.Format("{0}_{1}", namePrefix, i);
                string folderPath = Path.Combine(directory, folderName);
                if (!Directory.Exists(folderPath))
                {
                    return folderName;
                }
            }

            // Reached only when all 65535 suffixed names are taken; the prefix comes back
            // unchanged.
            return namePrefix;
        }

        /// <summary>
        /// 根据指定的文件路径，生成一个在磁盘上不存在的新文件路径。
        /// </summary>
        /// <param name="filePath">文件路径。</param>
        /// <returns>文件路径，该文件在磁盘上不存在。</returns>
        public static string GenerateNonRepeatingFileName(string filePath)
        {
            // Unlike the folder variant, the unsuffixed path is never returned: the first
            // candidate is name(1). For example, "C:\p\a.ecfg" gives "C:\p\a(1).ecfg" if that is
            // free, else "C:\p\a(2).ecfg", and so on.
            for (int i = 1; i <= 65535; i++)
            {
                string directory = Path.GetDirectoryName(filePath);
                string name = Path.GetFileNameWithoutExtension(filePath);
                string extension = Path.GetExtension(filePath);

                string newFilePath = Path.Combine(directory, string.Format("{0}({1}){2}", name, i, extension));
                if (!File.Exists(newFilePath))
                {
                    return newFilePath;
                }
            }

            // Reached only when all 65535 candidates exist; the input path is returned unchanged.
            return filePath;
        }

        /// <summary>
        /// 根据一个目录的父目录，将一个绝对路径转换为相对路径。
        /// </summary>
        /// <param name="folderPath">路径中的父目录。</param>
        /// <param name="path">一个绝对路径。</param>
        /// <returns>一个相对于参数2所给出的目录的父目录的相对路径。</returns>
        public static string GeneratePathRelativeToFolderParent(string folderPath, string path)
        {
            // Cuts the parent of folderPath off path. For example, folderPath "C:\p\cfg" and path
            // "C:\p\cfg\a.ecfg" give parent "C:\p" and result "cfg\a.ecfg". When folderPath is a
            // root such as "C:\", GetDirectoryName returns null and the drive-letter form from the
            // next line is kept.
            string parentDir = Path.GetDirectoryName(folderPath);
            string relativePath = Path.Combine(folderPath.Substring(0, 1), path.Substring(3)); // "C:\aaa\bb.txt" => "C\aaa\bb.txt"
            if (parentDir != null)
            {
                // Assumes path begins with parentDir followed by one separator; the +1 skips that
                // separator.
                relativePath = path.Substring(parentDir.Length + 1);
            }

            return relativePath;
        }

        public static Project Open(string projectFilePath, EventHandler<OpenFileEventArgs> openingFileHandler)
        {
            // Loads the project from XML, takes RootDirectory and ProjectFilePath from the project
            // file's own location, then raises openingFileHandler once per listed file with its
            // absolute path and stores the Uri the handler left in the event args.
            var project = ObjectXmlFile.Load<Project>(projectFilePath);
            // RootDirectory must be set before the loop, because ObtainProjectFileAbsolutePath
            // combines each relative PathInProject with it.
            project.RootDirectory = Path.GetDirectoryName(projectFilePath);
            project.ProjectFilePath = projectFilePath;

            // Register configuration files.
            project.ConfigFiles.ForEach(f =>
            {
                var openFileEventArgs = new OpenFileEventArgs(project.ObtainProjectFileAbsolutePath(f.PathInProject));
                EventNotifier.NotifyEvent(project, openingFileHandler, openFileEventArgs);
                f.Uri = openFileEventArgs.FileUri;
            });

            return project;
        }

        // 构造函数。
        public Project()
        {
            // Parameterless constructor, which XmlSerializer also needs to build an instance; it
            // starts with empty strings, empty lists and Version "1.0".
            Uri = new Uri(new UriHost(Uri.UriHostKind.Project));
            RootDirectory = string.Empty;
            ProjectFilePath = string.Empty;
            Version = "1.0";
            Name = string.Empty;
            ConfigFiles = new List<ConfigFile>();
            ConfigFolders = new List<ConfigFolder>();
        }

        public Project(string directory, string version, string name)
            : this()
        {
            // Both the root folder and the project file name come from name. For example,
            // directory "D:\work" and name "demo" give RootDirectory "D:\work\demo" and
            // ProjectFilePath "D:\work\demo\demo.eproj". The folder is created if absent and the
            // project file is written at once.
            RootDirectory = Path.Combine(directory, name);
            // RootDirectory must already be set, because ObtainProjectFileAbsolutePath combines
            // with it.
            ProjectFilePath = ObtainProjectFileAbsolutePath(string.Format("{0}{1}", name, FileExtension));
            Version = version;
            Name = name;
            CreateFolderIfNotExists(RootDirectory);
            SaveProject();
        }

        // 将项目有关的东西放到剪贴板中。
        public void PutInClipboard(ProjectItemClipboard clipboard)
        {
            // The old value is captured first so the event args carry both. ClipboardChanged is
            // raised only when the reference actually changes, and passing null clears the
            // clipboard.
            var oldClipboard = Clipboard;
            if (Clipboard != clipboard)
            {
                Clipboard = clipboard;
                EventNotifier.NotifyEvent(this, ClipboardChanged, new ClipboardChangedEventArgs(oldClipboard, clipboard));
            }
        }

        // 添加工程目录。
        public void AddFolder(string folderPath)
        {
            // 在项目目录中，创建目录。
            var folderAbsPath = ObtainProjectFileAbsolutePath(folderPath);
            // folderPath may be relative or absolute inside the project. AddConfigFolder then
            // lists it only if no listed configuration file lies in it and it is not already
            // listed.
            CreateFolderIfNotExists(folderAbsPath);

            // 项目中只添加目录，用来保存目录的相对路径。
            AddConfigFolder(folderAbsPath);

            SaveProject();
        }

        // 导入目录。
        public string ImportFolder(string folderPath, string destDirectory)
        {
            // 导入目录。
            var destFolderPath = ImportAllOfFolder(folderPath, destDirectory);

            // 清除项目中不是空目录的目录。
            ClearNonEmptyConfigFoler();

            // ImportAllOfFolder registers the new folders while they are still empty. Once the
            // imported files are in ConfigFiles, the prune removes the entries that now hold
            // files, and only then is the project saved.
            SaveProject();

            // The absolute path of the created folder, which may carry a _n suffix.
            return destFolderPath;
        }

        // 导出目录。
        // 注意，导出的文件不添加到当前项目中。
        public void ExportFolder(string folderPath, string destDirectory)
        {
            // The source must be inside the project, but destDirectory is used as given. Only the
            // directory structure and .ecfg files are copied; nothing is added to the project and
            // nothing is saved.
            var srcFolderPath = ObtainProjectFileAbsolutePath(folderPath);
            var destFolderPath = Path.Combine(destDirectory, ObtainFolderName(folderPath));

            // 获取目录中的所有子目录和配置文件。
            var subDirs = ObtainSubDirectories(srcFolderPath, SearchOption.AllDirectories, false);
            var configFiles = ObtainFilesInDirectory(srcFolderPath, SearchOption.AllDirectories, "*.ecfg");

            // 为目标目录生成唯一的目录名。
            destFolderPath = CreateNonRepeatingFolder(destFolderPath);

            // 生成对应的目录结构。
            subDirs.ForEach(f =>
            {
                // Rebuilds each subdirectory's path relative to the source under the new folder.
                // For example, source "C:\p\cfg" and subdirectory "C:\p\cfg\sub\x" give "sub\x"
                // under destFolderPath.
                var d = Path.Combine(destFolderPath, f.Substring(srcFolderPath.Length + 1));
                CreateFolderIfNotExists(d);
            });

            // 复制配置文件。
            configFiles.ForEach(f =>
            {
                // Each file's target directory is mirrored the same way, and the file's own parent
                // is taken.
                var d = Path.GetDirectoryName(Path.Combine(destFolderPath, f.Substring(srcFolderPath.Length + 1)));
                // A declined overwrite returns false and skips only this file. A cancel throws
                // OperationCanceledException, which ends the whole export with files copied so far
                // left in place.
                ExportConfigFile(f, d); // 可以取消
            });
        }

        // 删除工程目录。
        public void DeleteFolder(string folderPath)
        {
            // Returns without saving when the folder is missing on disk, so entries for it stay in
            // the project.
            var folderAbsPath = ObtainProjectFileAbsolutePath(folderPath);

            // 若工程目录不存在，则直接返回。
            if (!Directory.Exists(folderAbsPath))
            {
                return;
            }

            // 获取工程目录及其中的所有子目录。
            var subDirs = ObtainSubDirectories(folderAbsPath);

            // 从磁盘上删除工程目录及其中的所有文件和子目录。
            Directory.Delete(folderAbsPath, true);

            // 从项目中删除工程目录及其中的所有子目录。
            for (int i = 0; i < subDirs.Count; i++)
            {
                // subDirs includes the folder itself (includeSelf defaults to true), so its own
                // entry and every nested entry are removed; DeleteConfigFoler ignores paths that
                // are not listed.
                DeleteConfigFoler(subDirs[i]);
            }

            // 从项目中删除存储于工程目录中或子目录中的所有配置文件。
            for (int i = 0; i < ConfigFiles.Count; i++)
            {
                // Each file is checked against each deleted directory. On a match the file is
                // removed, i steps back so the element that shifted into slot i is not skipped,
                // and break moves on to the next file.
                for (int j = 0; j < subDirs.Count; j++)
                {
                    if (ConfigFiles[i].IsInDirectory(ObtainProjectFileRelativePath(subDirs[j])))
                    {
                        ConfigFiles.RemoveAt(i);
                        i--;
                        break;
                    }
                }
            }

            // 若被删除的工程目录所在的父目录已没有配置文件，则恢复该空目录。
            AddConfigFolder(Path.GetDirectoryName(folderAbsPath));

            // The save follows both the disk deletion and the list updates, including the parent
            // re-registered above.
            SaveProject();

            // Drops the clipboard item if it pointed into the deleted folder.
            ClearInvalidClipboardContent();
        }

        // 重命名工程目录。
        public void RenameFolder(string folderPath, string newName)
        {
            // The new path is the sibling of the folder under newName. For example, "cfg\old" with
            // "new" becomes "<root>\cfg\new".
            var srcFolderPath = ObtainProjectFileAbsolutePath(folderPath);
            var destFolderPath = ObtainProjectFileAbsolutePath(Path.Combine(Path.GetDirectoryName(srcFolderPath), newName));

            // Renaming to the same name does nothing and saves nothing.
            if (srcFolderPath == destFolderPath)
            {
                return;
            }

            // 重命名工程目录。
            MoveOrRenameFolder(srcFolderPath, destFolderPath);

            // Both relative paths are string conversions of the absolute ones. Each folder and
            // file entry's Move receives the old and new relative prefixes.
            var srcPathInProject = ObtainProjectFileRelativePath(srcFolderPath);
            var destPathInProject = ObtainProjectFileRelativePath(destFolderPath);

            // 更新项目中所有目录的相对路径。
            ConfigFolders.ForEach(f => f.Move(srcPathInProject, destPathInProject));

            // 更新项目中所有配置文件的相对路径。
            ConfigFiles.ForEach(f => f.Move(srcPathInProject, destPathInProject));

            // The parent is not re-registered here, because the renamed folder and its files are
            // still in it.
            SaveProject();

            // A clipboard item under the old name no longer resolves and is dropped.
            ClearInvalidClipboardContent();
        }

        // 将工程目录移动到指定的目录中。
        public string MoveFolder(string folderPath, string destDirectory)
        {
            // Keeps the folder's own name under destDirectory, which may be relative or absolute
            // inside the project.
            var srcFolderPath = ObtainProjectFileAbsolutePath(folderPath);
            var destFolderPath = ObtainProjectFileAbsolutePath(Path.Combine(destDirectory, ObtainFolderName(folderPath)));

            // Moving a folder onto its own location returns that path with no change and no save.
            if (srcFolderPath == destFolderPath)
            {
                return destFolderPath;
            }

            // 为目标目录生成唯一的工程目录名。
            destFolderPath = ObtainNonRepeatingFolderPath(destFolderPath);

            // 移动工程目录。
            MoveOrRenameFolder(srcFolderPath, destFolderPath);

            // destFolderPath may now carry a _n suffix from ObtainNonRepeatingFolderPath, which
            // also keeps MoveOrRenameFolder from throwing on an existing target. The relative
            // destination is taken from that final path.
            var srcPathInProject = ObtainProjectFileRelativePath(srcFolderPath);
            var destPathInProject = ObtainProjectFileRelativePath(destFolderPath);

            // 更新项目中所有目录的相对路径。
            ConfigFolders.ForEach(f => f.Move(srcPathInProject, destPathInProject));

            // 更新项目中所有配置文件的相对路径。
            ConfigFiles.ForEach(f => f.Move(srcPathInProject, destPathInProject));

            // 若移走的工程目录所在的父目录已没有配置文件，则恢复该空目录。
            AddConfigFolder(Path.GetDirectoryName(srcFolderPath));

            // The old parent has just been re-registered if no listed file remains in it.
            SaveProject();

            ClearInvalidClipboardContent();

            // The path actually used, which may be suffixed.
            return destFolderPath;
        }

        // 将工程目录复制到指定的目录中。
        public string CopyFolderTo(string folderPath, string destDirectory)
        {
            // 复制工程目录。
            var destFolderPath = CopyAllOfFolderTo(folderPath, destDirectory);

            // 清除项目中不是空目录的目录。
            ClearNonEmptyConfigFoler();

            // Same order as ImportFolder: copy, prune folder entries that now hold files, then
            // save.
            SaveProject();

            return destFolderPath;
        }

        // 查找工程目录。
        public ConfigFolder FindConfigFolder(string folderPath)
        {
            // Compares relative paths as exact strings, with no case folding or separator
            // normalisation, and returns the first match or null. An absolute path outside the
            // root throws.
            var relativePath = ObtainProjectFileRelativePath(folderPath);

            for (int i = 0; i < ConfigFolders.Count; i++)
            {
                if (relativePath == ConfigFolders[i].PathInProject)
                {
                    return ConfigFolders[i];
                }
            }

            return null;
        }

        // 添加配置文件。
        public void AddConfigFile(string filePath, object fileInfo)
        {
            // Non-.ecfg paths are silently ignored. The count limit is checked before the
            // CreatingFile event is raised.
            AddSingleConfigFile(filePath, fileInfo);

            // The new file may land in a folder listed as empty, so folder entries are pruned
            // before saving.
            ClearNonEmptyConfigFoler();

            SaveProject();
        }

        // 添加一组配置文件。
        public void AddSetOfConfigFiles(IList<string> filePaths, IList<object> fileInfos)
        {
            // filePaths and fileInfos are paired by index, so fileInfos needs at least as many
            // items. The limit is checked per file, so an exception midway leaves the earlier
            // files in ConfigFiles without a save.
            for (int i = 0; i < filePaths.Count; i++)
            {
                AddSingleConfigFile(filePaths[i], fileInfos[i]);
            }

            ClearNonEmptyConfigFoler();

            SaveProject();
        }

        // 导入配置文件。
        public void ImportConfigFile(string filePath, string destDirectory)
        {
            // filePath is a source file read as given and may lie outside the project;
            // destDirectory must be inside it.
            ImportSingleConfigFile(filePath, destDirectory);

            ClearNonEmptyConfigFoler();

            SaveProject();
        }

        // 导出配置文件。
        // 注意，导出的文件不添加到当前项目中。
        public bool ExportConfigFile(string filePath, string destDirectory)
        {
            // The target keeps the source's file name.
            var destFilePath = Path.Combine(destDirectory, Path.GetFileName(filePath));

            // 若目标文件存在，则触发一个选项事件。若选择不继续复制，则返回false；若选择取消操作，则抛出异常。
            if (File.Exists(destFilePath))
            {
                // The handler sets Option: No skips this file and returns false, Cancel throws
                // OperationCanceledException, and any other option falls through to overwrite.
                var eventArgs = new OverWriteFileEventArgs(destFilePath);
                EventNotifier.NotifyEvent(this, OverWritingFile, eventArgs);
                if (eventArgs.Option == OverWriteFileOption.No)
                {
                    return false;
                }
                if (eventArgs.Option == OverWriteFileOption.Cancel)
                {
                    throw new OperationCanceledException();
                }
            }

            // filePath is resolved against the project only for the source; the target was built
            // from its file name alone.
            var srcFilePath = ObtainProjectFileAbsolutePath(filePath);
            // The overwrite flag is true because an existing target has already been approved
            // above.
            File.Copy(srcFilePath, destFilePath, true);

            return true;
        }

        // 导入一组配置文件。
        public void ImportSetOfConfigFiles(IList<string> filePaths, string destDirectory)
        {
            // Each import checks the limit and may throw, leaving earlier copies on disk and in
            // the list without a save.
            for (int i = 0; i < filePaths.Count; i++)
            {
                ImportSingleConfigFile(filePaths[i], destDirectory);
            }

            ClearNonEmptyConfigFoler();

            SaveProject();
        }

        // 删除配置文件。
        public void DeleteConfigFile(string filePath)
        {
            // Removes the file from disk and from the list, may re-register its now-empty parent,
            // then saves and checks the clipboard.
            DeleteSingleConfigFile(filePath);

            SaveProject();

            ClearInvalidClipboardContent();
        }

        // 删除一组配置文件。
        public void DeleteSetOfConfigFiles(IList<string> filePaths)
        {
            // Every file is removed before the single save.
            for (int i = 0; i < filePaths.Count; i++)
            {
                DeleteSingleConfigFile(filePaths[i]);
            }

            SaveProject();

            ClearInvalidClipboardContent();
        }

        // 重命名配置文件。
        public void RenameConfigFile(string filePath, string newName)
        {
            // Only files listed in the project are renamed; an unknown path returns silently.
            var file = FindConfigFile(filePath);
            if (file == null)
            {
                return;
            }

            // The new relative path keeps the same directory. For a top-level relative filePath,
            // GetDirectoryName gives "" and Combine yields newName alone.
            var destPathInProject = ObtainProjectFileRelativePath(Path.Combine(Path.GetDirectoryName(filePath), newName));
            var srcFilePath = ObtainProjectFileAbsolutePath(filePath);
            var destFilePath = ObtainProjectFileAbsolutePath(destPathInProject);

            // Renaming to the same name does nothing.
            if (srcFilePath == destFilePath)
            {
                return;
            }

            // Throws ProjectManagementException if the target exists, leaving PathInProject
            // unchanged.
            MoveOrRenameFile(srcFilePath, destFilePath);
            file.PathInProject = destPathInProject;

            SaveProject();

            ClearInvalidClipboardContent();
        }

        // 将配置文件移动到指定的目录中。
        // 移动之后，若配置文件原先位于的目录是空目录，则添加该目录到项目中，并返回移动到的文件的绝对路径。
        // 若移动到的目录与配置文件原先位于的目录相同，则返回null。
        public string MoveConfigFile(string filePath, string destDirectory)
        {
            // Files not listed in the project give null.
            var file = FindConfigFile(filePath);
            if (file == null)
            {
                return null;
            }

            // The file keeps its name under destDirectory.
            var destPathInProject = ObtainProjectFileRelativePath(Path.Combine(destDirectory, Path.GetFileName(filePath)));
            var srcFilePath = ObtainProjectFileAbsolutePath(filePath);
            var destFilePath = ObtainProjectFileAbsolutePath(destPathInProject);

            // Moving into the same folder returns null, as the header states.
            if (srcFilePath == destFilePath)
            {
                return null;
            }

            // 为目标文件生成唯一的文件名。
            if (File.Exists(destFilePath))
            {
                // On a clash the file gets a name(n) suffix, and the relative path is recomputed
                // from the new absolute path.
                destFilePath = GenerateNonRepeatingFileName(destFilePath);
                destPathInProject = ObtainProjectFileRelativePath(destFilePath);
            }

            // 移动配置文件。
            MoveOrRenameFile(srcFilePath, destFilePath);
            file.PathInProject = destPathInProject;

            // 若配置文件是某父目录中的唯一文件，则恢复导入该空目录。
            RecoverEmptyFolder(filePath);

            // 清除项目中不是空目录的目录。
            ClearNonEmptyConfigFoler();

            // The old parent is restored first through RecoverEmptyFolder, using the original
            // filePath because PathInProject is already updated. The prune then drops the
            // destination folder's entry now that it holds the file.
            SaveProject();

            ClearInvalidClipboardContent();

            // The absolute path actually used, which may be suffixed.
            return destFilePath;
        }

        // 将配置文件复制到指定的目录中；若参数停指定的文件不存在，则返回null。
        public string CopyConfigFileTo(string filePath, string destDirectory)
        {
            // 复制配置文件。
            var destFilePath = CopySingleCofnigFileTo(filePath, destDirectory);
            // null when filePath is not a listed configuration file; nothing is saved then.
            if (destFilePath == null)
            {
                return null;
            }

            // 清除项目中不是空目录的目录。
            ClearNonEmptyConfigFoler();

            SaveProject();

            return destFilePath;
        }

        // 查找配置文件。
        public ConfigFile FindConfigFile(string filePath)
        {
            // Same exact string match as FindConfigFolder, over the file entries.
            var relativePath = ObtainProjectFileRelativePath(filePath);

            for (int i = 0; i < ConfigFiles.Count; i++)
            {
                if (relativePath == ConfigFiles[i].PathInProject)
                {
                    return ConfigFiles[i];
                }
            }

            return null;
        }

        // 若目录不存在，则创建目录。
        private void CreateFolderIfNotExists(string path)
        {
            // Directory.CreateDirectory also creates missing parents; the check only skips the
            // call when the folder already exists.
            if (Directory.Exists(path))
            {
                return;
            }

            Directory.CreateDirectory(path);
        }

        // 创建一个唯一的目录：在指定的目录中，若指定的目录不存在，则返回指定的目录；
        // 若存在，则返回一个由指定的目录的名称和数字下标构成的名称，该名称在目录中是唯一的。
        private string CreateNonRepeatingFolder(string path)
        {
            // For example, "D:\out\cfg" with "cfg" present becomes "D:\out\cfg_1", which is
            // created and returned.
            var folderPath = ObtainNonRepeatingFolderPath(path);
            Directory.CreateDirectory(folderPath);
            return folderPath;
        }

        // 获取一个唯一的目录路径：在指定的目录中，若指定的目录不存在，则返回指定的目录；
        // 若存在，则返回一个由指定的目录的名称和数字下标构成的名称，该名称在目录中是唯一的。
        private string ObtainNonRepeatingFolderPath(string path)
        {
            // Splits the path into parent and last segment and asks GenerateDefaultFolderName for
            // a free name in that parent; nothing is created here.
            var parentDir = Path.GetDirectoryName(path);
            var originalFolderName = ObtainFolderName(path);
            var folderPath = Path.Combine(parentDir, GenerateDefaultFolderName(parentDir, originalFolderName));
            return folderPath;
        }

        // 获取子目录。
        private List<string> ObtainSubDirectories(
            string path, SearchOption option = SearchOption.AllDirectories, bool includeSelf = true)
        {
            // With includeSelf the folder itself comes first, so callers that remove entries
            // handle it too.
            var subDirs = new List<string>(Directory.GetDirectories(path, "*", option));
            if (includeSelf)
            {
                subDirs.Insert(0, path);
            }
            return subDirs;
        }

        // 获取目录中文件。
        private List<string> ObtainFilesInDirectory(
            string path, SearchOption option = SearchOption.AllDirectories, string pattern = "*")
        {
            // The pattern is passed to Directory.GetFiles unchanged, and the search is recursive
            // by default.
            return new List<string>(Directory.GetFiles(path, pattern, option));
        }

        // 获取目录名。
        // 若path末尾有目录分隔符或为D(也即path不具有扩展名)，则认为path表示路径；否则认为path表示一个文件路径。
        private string ObtainFolderName(string path)
        {
            // For example, "cfg\a.ecfg" gives "cfg", the parent of the file, and "cfg\sub" gives
            // "sub".
            var dir = Path.HasExtension(path) ? Path.GetDirectoryName(path) : path;
            return string.IsNullOrWhiteSpace(dir) ? string.Empty : dir.Split(Path.DirectorySeparatorChar).Last();
        }

        // 获取绝对路径。
        private string ObtainProjectFileAbsolutePath(string path)
        {
            // A rooted path is accepted only if it equals RootDirectory or starts with
            // RootDirectory plus a separator, so "D:\work\demo2" is not taken as inside
            // "D:\work\demo". Both tests are case-sensitive string comparisons.
            if (Path.IsPathRooted(path))
            {
                if (path == RootDirectory || path.StartsWith(string.Format("{0}{1}", RootDirectory, Path.DirectorySeparatorChar)))
                {
                    return path;
                }

                throw new ProjectManagementException(AppProperties.Resources.ProjectManagement_PathNotInProject);
            }

            // Relative paths are joined to the root. For example, "cfg\a.ecfg" becomes
            // "D:\work\demo\cfg\a.ecfg".
            return Path.Combine(RootDirectory, path);
        }

        // 获取相对于项目根目录的路径。
        private string ObtainProjectFileRelativePath(string path)
        {
            // The inverse of ObtainProjectFileAbsolutePath. The root gives "",
            // "D:\work\demo\cfg\a.ecfg" gives "cfg\a.ecfg", and relative input is returned as is.
            if (Path.IsPathRooted(path))
            {
                if (path == RootDirectory)
                {
                    return string.Empty;
                }

                var prefix = string.Format("{0}{1}", RootDirectory, Path.DirectorySeparatorChar);
                if (path.StartsWith(prefix))
                {
                    return path.Substring(prefix.Length);
                }

                throw new ProjectManagementException(AppProperties.Resources.ProjectManagement_PathNotInProject);
            }

            return path;
        }

        // 添加工程目录到项目中。
        // 注意：该方法不将工程目录中的文件添加到项目中。
        private void AddConfigFolder(string folderPath)
        {
            // 若工程目录中包含配置文件，则不认为是空目录。
            if (!IsConfigFolderEmpty(folderPath))
            {
                return;
            }

            // 若工程目录已存在，则不添加目录。
            if (ConfigFolderExists(folderPath))
            {
                return;
            }

            // Entries store relative paths, which Open resolves against the root derived from the
            // project file's location.
            var relativePath = ObtainProjectFileRelativePath(folderPath);
            ConfigFolders.Add(new ConfigFolder(relativePath));
        }

        // 导入目录下的目录和文件。返回新目录。
        private string ImportAllOfFolder(string folderPath, string destDirectory)
        {
            // The source folder is read as given and may lie outside the project; the target is
            // forced inside it.
            var destFolderPath = ObtainProjectFileAbsolutePath(Path.Combine(destDirectory, ObtainFolderName(folderPath)));

            // 获取目录中的所有子目录和配置文件。
            var subDirs = ObtainSubDirectories(folderPath, SearchOption.AllDirectories, false);
            var configFiles = ObtainFilesInDirectory(folderPath, SearchOption.AllDirectories, "*.ecfg");

            // 为目标目录生成唯一的目录名。
            destFolderPath = CreateNonRepeatingFolder(destFolderPath);
            // The new root folder is listed while still empty; the caller's prune removes the
            // entry once files are imported into it.
            AddConfigFolder(destFolderPath);

            // 生成对应的目录结构。
            subDirs.ForEach(d =>
            {
                // Assumes folderPath has no trailing separator, so that the +1 cuts exactly the
                // prefix GetDirectories returned.
                var t = Path.Combine(destFolderPath, d.Substring(folderPath.Length + 1));
                CreateFolderIfNotExists(t);
                // Each subfolder is listed while empty, so subfolders that get no .ecfg file stay
                // listed.
                AddConfigFolder(t);
            });

            // 导入配置文件。
            configFiles.ForEach(f =>
            {
                var d = Path.GetDirectoryName(Path.Combine(destFolderPath, f.Substring(folderPath.Length + 1)));
                // ImportSingleConfigFile checks the limit per file, so a large folder can fail
                // partway with earlier files already copied.
                ImportSingleConfigFile(f, d);
            });

            return destFolderPath;
        }

        // 从项目中删除工程目录。
        private void DeleteConfigFoler(string folderPath)
        {
            // Removes only the list entry; the disk is untouched.
            var folder = FindConfigFolder(folderPath);
            if (folder == null)
            {
                return;
            }

            ConfigFolders.Remove(folder);
        }

        // 移动或重命名目录。
        private void MoveOrRenameFolder(string srcFolderPath, string destFolderPath)
        {
            // 若源目录不存在，则直接返回。
            if (!Directory.Exists(srcFolderPath))
            {
                // A missing source is not an error.
                return;
            }

            // 若目标目录已存在，则抛出异常。
            if (Directory.Exists(destFolderPath))
            {
                // Reports an existing target as a ProjectManagementException before Directory.Move
                // is called.
                throw new ProjectManagementException(AppProperties.Resources.ProjectManagement_FolderAlreadyExists);
            }

            Directory.Move(srcFolderPath, destFolderPath);
        }

        // 复制工程目录到指定的目录中。
        // 返回复制出来的目录的绝对路径。
        private string CopyAllOfFolderTo(string folderPath, string destDirectory)
        {
            // Unlike ImportAllOfFolder, the source must be inside the project, since its files are
            // looked up in ConfigFiles.
            var srcFolderPath = ObtainProjectFileAbsolutePath(folderPath);
            var destFolderPath = ObtainProjectFileAbsolutePath(Path.Combine(destDirectory, ObtainFolderName(folderPath)));

            // 获取目录中的所有子目录和配置文件。
            var subDirs = ObtainSubDirectories(srcFolderPath, SearchOption.AllDirectories, false);
            var configFiles = ObtainFilesInDirectory(srcFolderPath, SearchOption.AllDirectories, "*.ecfg");

            // 为目标目录生成唯一的目录名。
            destFolderPath = CreateNonRepeatingFolder(destFolderPath);
            // Listed as empty now; CopyFolderTo prunes it once copied files land in it.
            AddConfigFolder(destFolderPath);

            // 生成对应的目录结构。
            subDirs.ForEach(f =>
            {
                var d = Path.Combine(destFolderPath, f.Substring(srcFolderPath.Length + 1));
                CreateFolderIfNotExists(d);
                AddConfigFolder(d);
            });

            // 复制配置文件。
            configFiles.ForEach(f =>
            {
                var d = Path.GetDirectoryName(Path.Combine(destFolderPath, f.Substring(srcFolderPath.Length + 1)));
                // Each file is turned back into a relative path so CopySingleCofnigFileTo can find
                // it in ConfigFiles; .ecfg files on disk that are not listed return null and are
                // not copied.
                CopySingleCofnigFileTo(ObtainProjectFileRelativePath(f), d);
            });

            return destFolderPath;
        }

        // 从项目中删除不为空的目录。
        // 例：若项目中存在目录中没有子目录、含有配置文件的目录，则它将被删除。
        private void ClearNonEmptyConfigFoler()
        {
            // For each folder entry, the first file whose IsInPath matches removes it. i-- keeps
            // the index on the shifted element, and break stops scanning files for the removed
            // folder.
            for (int i = 0; i < ConfigFolders.Count; i++)
            {
                for (int j = 0; j < ConfigFiles.Count; j++)
                {
                    if (ConfigFiles[j].IsInPath(ConfigFolders[i].PathInProject))
                    {
                        ConfigFolders.RemoveAt(i);
                        i--;
                        break;
                    }
                }
            }
        }

        // 判断指定的路径是否是项目的工程目录。
        private bool ConfigFolderExists(string folderPath)
        {
            // Checks the list only, not the disk.
            return !(FindConfigFolder(folderPath) == null);
        }

        // 如果指定的目录不存在配置文件，则返回真。
        // 需要注意的是，它没有判断指定的工程目录中是否有子目录存在。
        private bool IsConfigFolderEmpty(string folderPath)
        {
            // Emptiness is judged from ConfigFiles entries, not from the disk.
            var relativePath = ObtainProjectFileRelativePath(folderPath);

            for (int i = 0; i < ConfigFiles.Count; i++)
            {
                if (ConfigFiles[i].IsInPath(relativePath))
                {
                    return false;
                }
            }

            return true;
        }

        // 如果项目中的配置文件数量超过了上限，则抛出一个异常。
        private void ValidateConfigFilesCount(int addFilesCount)
        {
            // For example, with 99 files, adding 1 gives 100 and is allowed, while with 100 files,
            // adding 1 gives 101 and throws. The message is formatted with the limit.
            if (ConfigFiles.Count + addFilesCount > ConfigFilesCountUpperLimit)
            {
                throw new ProjectManagementException(
                    string.Format(AppProperties.Resources.ProjectManagement_ConfigFileCountLimit, ConfigFilesCountUpperLimit));
            }
        }

        // 如果项目中没有包含指定的配置文件，则添加该文件到项目中。
        private void AddConfigFileIfNotExists(string filePath, Uri fileUri)
        {
            // Keeps ConfigFiles free of duplicate relative paths.
            if (ConfigFileExists(filePath))
            {
                return;
            }

            var relativePath = ObtainProjectFileRelativePath(filePath);
            ConfigFiles.Add(new ConfigFile(relativePath, fileUri));
        }

        // 添加配置文件；若扩展名不是ecfg，则不处理。
        // 若定位的配置文件在磁盘上不存在，则创建该文件；若配置文件在项目中不存在，则创建该文件并添加到项目的配置文件中。
        private void AddSingleConfigFile(string filePath, object fileInfo)
        {
            // The comparison is case-sensitive, so ".ECFG" is ignored.
            if (Path.GetExtension(filePath) != ".ecfg")
            {
                return;
            }

            // 若创建成功文件，则项目中的满足条件的配置文件数量会增加1；若项目中配置文件达上限，则抛出异常。
            ValidateConfigFilesCount(1);

            // 创建配置文件。
            var absPath = ObtainProjectFileAbsolutePath(filePath);
            // Creating the file is left to the CreatingFile handler; the FileUri it leaves in the
            // args is stored with the new entry.
            var createFileEventArgs = new CreateFileEventArgs(absPath, fileInfo);
            EventNotifier.NotifyEvent(this, CreatingFile, createFileEventArgs);

            // 将创建的配置文件添加到项目中；若项目中有了，则不添加。
            AddConfigFileIfNotExists(filePath, createFileEventArgs.FileUri);
        }

        // 导入配置文件。
        private void ImportSingleConfigFile(string filePath, string destDirectory)
        {
            // filePath is the source as given; only the target is checked to be inside the
            // project.
            var destFilePath = ObtainProjectFileAbsolutePath(Path.Combine(destDirectory, Path.GetFileName(filePath)));

            // 若导入成功一个文件，则项目中的满足条件的配置文件数量会增加1；若项目中配置文件达上限，则抛出异常。
            ValidateConfigFilesCount(1);

            // 若目标文件存在，则为目标文件生成唯一的文件名。
            if (File.Exists(destFilePath))
            {
                // The clash gets a name(n) suffix, so an existing project file is not replaced.
                destFilePath = GenerateNonRepeatingFileName(destFilePath);
            }

            File.Copy(filePath, destFilePath, true);

            // 打开配置文件并获取其Uri。
            var openingFileEventArgs = new OpenFileEventArgs(destFilePath);
            // The OpeningFile handler supplies the Uri stored with the new entry.
            EventNotifier.NotifyEvent(this, OpeningFile, openingFileEventArgs);

            // 将导入的配置文件添加到项目中。
            AddConfigFileIfNotExists(destFilePath, openingFileEventArgs.FileUri);
        }

        // 删除配置文件。
        private void DeleteSingleConfigFile(string filePath)
        {
            // 删除磁盘上的配置文件。
            var absPath = ObtainProjectFileAbsolutePath(filePath);
            // The disk file and the list entry are removed independently, so either one may
            // already be missing.
            if (File.Exists(absPath))
            {
                File.Delete(absPath);
            }

            // 删除项目中的配置文件。
            var file = FindConfigFile(filePath);
            // The entry is removed before RecoverEmptyFolder so that this file no longer counts.
            if (file != null)
            {
                ConfigFiles.Remove(file);
            }

            // 若已被删除的配置文件是某父目录中的唯一文件，则恢复导入该空目录。
            RecoverEmptyFolder(filePath);
        }

        // 将配置文件复制到指定的目录中。
        // 若参数停指定的文件不存在，则返回null。
        private string CopySingleCofnigFileTo(string filePath, string destDirectory)
        {
            // 检查参数中的文件是否存在于该项目中。若不存在，则忽略该文件。
            var file = FindConfigFile(filePath);
            // Only listed files are copied; others give null.
            if (file == null)
            {
                return null;
            }

            // The target keeps the file's name under destDirectory.
            var destPathInProject = ObtainProjectFileRelativePath(Path.Combine(destDirectory, Path.GetFileName(filePath)));
            var srcFilePath = ObtainProjectFileAbsolutePath(filePath);
            var destFilePath = ObtainProjectFileAbsolutePath(destPathInProject);

            // 若复制成功一个文件，则项目中的满足条件的配置文件数量会增加1；若项目中配置文件达上限，则抛出异常。
            ValidateConfigFilesCount(1);

            // 若目标文件存在，则为目标文件生成唯一的文件名。
            if (File.Exists(destFilePath))
            {
                // The clash gets a name(n) suffix.
                destFilePath = GenerateNonRepeatingFileName(destFilePath);
            }

            File.Copy(srcFilePath, destFilePath, true);

            // 打开配置文件并获取其Uri。
            var openingFileEventArgs = new OpenFileEventArgs(destFilePath);
            // The copy is opened through OpeningFile to get its Uri before being listed.
            EventNotifier.NotifyEvent(this, OpeningFile, openingFileEventArgs);

            // 将复制到的配置文件添加到项目中；若项目已存在，则不添加。
            AddConfigFileIfNotExists(destFilePath, openingFileEventArgs.FileUri);

            // The absolute path of the copy.
            return destFilePath;
        }

        // 恢复导入该空目录。
        private void RecoverEmptyFolder(string filePath)
        {
            // 若已被删除的配置文件是某父目录中的唯一配置文件，则添加该目录到项目中。
            var fileRelPath = ObtainProjectFileRelativePath(filePath);
            // The parent is taken in relative form; for a top-level file it is "". The caller must
            // already have removed or moved the file's entry, or it would count as still present.
            var parentDir = Path.GetDirectoryName(fileRelPath);
            var isEmptyFolder = true;

            // The loop does not stop early; any matching file marks the folder non-empty.
            for (int i = 0; i < ConfigFiles.Count; i++)
            {
                if (ConfigFiles[i].IsInDirectory(parentDir))
                {
                    isEmptyFolder = false;
                }
            }

            // 添加空目录到项目中。
            if (isEmptyFolder)
            {
                // The entry is added with the relative parent path.
                ConfigFolders.Add(new ConfigFolder(parentDir));
            }
        }

        // 移动或重命名文件。
        private void MoveOrRenameFile(string srcFilePath, string destFilePath)
        {
            // 若源文件不存在，则直接返回。
            if (!File.Exists(srcFilePath))
            {
                // A missing source is not an error.
                return;
            }

            // 若目标文件已存在，则抛出异常。
            if (File.Exists(destFilePath))
            {
                // Reports an existing target as a ProjectManagementException before File.Move is
                // called.
                throw new ProjectManagementException(AppProperties.Resources.ProjectManagement_FileAlreadyExists);
            }

            File.Move(srcFilePath, destFilePath);
        }

        // 判断指定的文件是否是项目的配置文件。
        private bool ConfigFileExists(string filePath)
        {
            // Checks the list only, not the disk.
            return !(FindConfigFile(filePath) == null);
        }

        // 若剪切板中的内容的项目中不存在，则清空剪切板。
        private void ClearInvalidClipboardContent()
        {
            // An empty clipboard needs no check.
            if (Clipboard == null)
            {
                return;
            }

            // The item is kept while its path is a listed folder or any config file IsInPath of
            // it. Otherwise PutInClipboard(null) clears it and raises ClipboardChanged.
            if (!ConfigFolderExists(Clipboard.Item.PathInProject) &&
                ConfigFiles.All(f => !f.IsInPath(Clipboard.Item.PathInProject)))
            {
                PutInClipboard(null);
            }
        }

        // 保存项目文件。
        private void SaveProject()
        {
            // ProjectFilePath must be set; members marked XmlIgnore are skipped if ObjectXmlFile
            // uses XmlSerializer.
            ObjectXmlFile.Save(ProjectFilePath, this);
        }
    }
}
