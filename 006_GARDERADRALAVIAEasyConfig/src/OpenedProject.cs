using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using GARDERA.ZENRIREX.Framework.Presentation;
using System.Windows.Controls;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Describe an project which was opened in EasyConfig.
    /// </summary>
    public class OpenedProject
    {
        /// <summary>
        /// Gets the project object.
        /// </summary>
        public Project Project { get; private set; }

        /// <summary>
        /// Gets or sets the root node of a TreeView object which will present the structure of the opened project.
        /// </summary>
        public TreeItemViewModel TreeNode { get; set; }

        /// <summary>
        /// Initializes an instance and creates a project file in the specified directory.
        /// </summary>
        /// <param name="directory">The directory where the project file will be generated.</param>
        /// <param name="name">The name of the project that will also be used to name the project file.</param>
        public OpenedProject(string directory, string name)
        {
            // A new project always starts at version "1.0".
            Project = new Project(directory, "1.0", name);
            Project.ClipboardChanged += OnProjectClipboardChanged;

            // The tree is built only after the clipboard handler is attached, so later clipboard
            // changes update the nodes.
            TreeNode = GenerateProjectTreeNode(Project);
        }

        /// <summary>
        /// Initializes an instance and load the project file.
        /// </summary>
        /// <param name="projectFilePath">The full path of the project file.</param>
        /// <param name="openHandler">The event handler which may be triggered while opening the project file.</param>
        public OpenedProject(string projectFilePath, EventHandler<OpenFileEventArgs> openHandler)
        {
           
            Project = Project.Open(projectFilePath, openHandler);
            Project.ClipboardChanged += OnProjectClipboardChanged;

            TreeNode = GenerateProjectTreeNode(Project);
        }

        /// <summary>
        /// Renames the project, which will generate a new project file with the same content accordingly.
        /// </summary>
        /// <param name="newName">The new name of the project.</param>
        public void RenameProject(string newName)
        {
            // Renaming to the same name does nothing.
            if (Project.Name == newName) { return; }

            // The project file is moved to "<newName>.eproj" beside it (a name already taken
            // throws and leaves the project as it was), then written with the new name.
            string newFilePath = Path.Combine(Project.RootDirectory, newName + Project.FileExtension);
            File.Move(Project.ProjectFilePath, newFilePath);
            Project.ProjectFilePath = newFilePath;
            Project.Name = newName;
            ObjectXmlFile.Save(newFilePath, Project);
        }

        /// <summary>
        /// Adds an empty folder to the opened project.
        /// </summary>
        /// <param name="directoryInProject">The directory path relative to the project directory in which the folder will be added.
        /// If the directory is further contained in other folders, the values of each parent folder and itself separated by "\" will be concatenated together.
        /// If the directory is the project self, an <see cref="String.Empty"/> should be passed in. </param>
        public void AddFolder(string directoryInProject)
        {
            // Picks a default "Folder" name that does not clash with the folders already in the
            // target directory.
            string folderName = Project.GenerateDefaultFolderName(Path.Combine(Project.RootDirectory, directoryInProject), "Folder");
            string pathInProject = Path.Combine(directoryInProject, folderName);
            Project.AddFolder(pathInProject);

            // The project changes on disk first; the tree is updated on the UI thread afterwards.
            ExecuteInUiThread(() =>
            {
                TreeItemViewModel directoryNode = FindTreeNodeByPathInProject(directoryInProject);
                if (directoryNode != null)
                {
                    TreeItemViewModel folderNode = BuildFolderNode(folderName, directoryNode.Level + 1);
                    directoryNode.AddSubNodeInOrder(folderNode);
                    directoryNode.IsExpanded = true;
                    folderNode.IsSelected = true;
                }
            });
        }

        /// <summary>
        /// Imports an external folder to the opened project.
        /// </summary>
        /// <param name="folderPath">The external folder path.</param>
        /// <param name="directory">The directory path relative to the project directory in which the folder will be imported.
        /// If the directory is further contained in other folders, the values of each parent folder and itself separated by "\" will be concatenated together.
        /// If the directory is the project self, an <see cref="String.Empty"/> should be passed in. </param>
        /// <returns>The directory of the imported folder, without project name in it.</returns>
        public string ImportFolder(string folderPath, string directory)
        {
            // The imported folder may get a new name, so the last segment of the returned path is
            // used instead of the source name.
            string destFolderName = Project.ImportFolder(folderPath, directory).Split(Path.DirectorySeparatorChar).Last();

            ExecuteInUiThread(() =>
            {
                TreeItemViewModel directoryNode = FindTreeNodeByPathInProject(directory);
                if (directoryNode == null) { return; }

                // Files and folders are both walked, so empty subfolders still get tree nodes.
                string[] configFilePaths = Directory.GetFiles(folderPath, string.Format("{0}{1}", "*", ".ecfg"), SearchOption.AllDirectories);
                foreach (var configFilePath in configFilePaths)
                {
                    // The extra 1 skips the separator after folderPath; a folderPath with a
                    // trailing separator would cut one character too many.
                    string pathInProject = Path.Combine(destFolderName, configFilePath.Substring(folderPath.Length + 1));
                    GenerateAllTreeNodeInPath(Project, directoryNode, pathInProject);
                }

                string[] folders = Directory.GetDirectories(folderPath, "*", SearchOption.AllDirectories);
                foreach (var folder in folders)
                {
                    string pathInProject = Path.Combine(destFolderName, folder.Substring(folderPath.Length + 1));
                    GenerateAllTreeNodeInPath(Project, directoryNode, pathInProject);
                }

                directoryNode.IsExpanded = true;
                directoryNode.IsSelected = true;
            });

            return Path.Combine(directory, destFolderName);
        }

        /// <summary>
        /// Exports the specified folder to an direction.
        /// </summary>
        /// <param name="folderPath">The folder in the opened project to be exported.</param>
        /// <param name="directory">The destination directory.</param>
        public void ExportFolder(string folderPath, string directory)
        {
            Project.ExportFolder(folderPath, directory);
        }

        /// <summary>
        /// Copys the folder to the clipboard for later pasting operations.
        /// </summary>
        /// <param name="folderPath">The path of the folder in the project.</param>
        public void CopyFolder(string folderPath)
        {
            if (string.IsNullOrWhiteSpace(folderPath)) { return; }

            ProjectItemClipboard clipboard = new ProjectItemClipboard(ProjectItemClipboard.EditOperation.Copy, new ConfigFolder(folderPath));
            Project.PutInClipboard(clipboard);
        }

        /// <summary>
        /// Cuts the folder to the clipboard for later pasting operations.
        /// </summary>
        /// <param name="folderPath">The path of the folder in the project.</param>
        public void CutFolder(string folderPath)
        {
            if (string.IsNullOrWhiteSpace(folderPath)) { return; }

            ProjectItemClipboard clipboard = new ProjectItemClipboard(ProjectItemClipboard.EditOperation.Cut, new ConfigFolder(folderPath));
            Project.PutInClipboard(clipboard);
        }

        /// <summary>
        /// Pastes the folder stored in the clipboard to the specify directory.
        /// </summary>
        /// <param name="directory">The directory path relative to the project directory in which the folder will be pasted.
        /// If the directory is further contained in other folders, the values of each parent folder and itself separated by "\" will be concatenated together.
        /// If the directory is the project self, an <see cref="String.Empty"/> should be passed in. </param>
        /// <returns>The path in the project of folder generated by the pasting operation.</returns>
        public string PasteFolder(string directory)
        {
            // Returns null when nothing is in the clipboard or the operation is neither Copy nor
            // Cut.
            if (Project.Clipboard == null) { return null; }

            var folder = Project.Clipboard.Item;
            if (Project.Clipboard.Operation == ProjectItemClipboard.EditOperation.Copy)
            {
                string descFolderPath = Project.CopyFolderTo(folder.PathInProject, directory);
                string folderPathInProject = Path.Combine(directory, descFolderPath.Split(Path.DirectorySeparatorChar).Last());

                ExecuteInUiThread(() =>
                {
                    var parentNode = FindTreeNodeByPathInProject(directory);
                    if (parentNode == null) { return; }

                    Project.ConfigFiles.ForEach(f =>
                    {
                        if (f.IsInPath(folderPathInProject))
                        {
                            // Paths are made relative to the paste directory; at the project root,
                            // where directory is empty, nothing is stripped.
                            string pathInParentNode = directory == string.Empty ? f.PathInProject : f.PathInProject.Substring(directory.Length + 1);
                            GenerateAllTreeNodeInPath(Project, parentNode, pathInParentNode);
                        }
                    });

                    Project.ConfigFolders.ForEach(f =>
                    {
                        if (f.IsInPath(folderPathInProject))
                        {
                            string pathInParentNode = directory == string.Empty ? f.PathInProject : f.PathInProject.Substring(directory.Length + 1);
                            GenerateAllTreeNodeInPath(Project, parentNode, pathInParentNode);
                        }
                    });

                    parentNode.IsExpanded = true;

                    TreeItemViewModel node = FindTreeNodeByPathInProject(folderPathInProject);
                    if (node != null)
                    {
                        node.IsSelected = true;
                    }
                });

                return folderPathInProject;
            }
            else if (Project.Clipboard.Operation == ProjectItemClipboard.EditOperation.Cut)
            {
                // Move right now
                string destFolderPath = Project.MoveFolder(folder.PathInProject, directory);
                string destFolderName = destFolderPath.Split(Path.DirectorySeparatorChar).Last();
                // A cut can be pasted only once, so the clipboard is emptied straight after the
                // move.
                Project.PutInClipboard(null);

                ExecuteInUiThread(() =>
                {
                    TreeItemViewModel originalNode = FindTreeNodeByPathInProject(folder.PathInProject);
                    TreeItemViewModel parentNode = FindTreeNodeByPathInProject(directory);
                    if (originalNode == null || parentNode == null) { return; }

                    // The existing node is moved and renamed instead of rebuilt, so its children
                    // and state are kept.
                    originalNode.ParentNode.Children.Remove(originalNode);

                    originalNode.ParentNode = null;
                    originalNode.NodeText = destFolderName;
                    // Levels are reset for the whole moved subtree to one below the new parent.
                    originalNode.AdjustLevel((parentNode.Level + 1));
                    parentNode.AddSubNodeInOrder(originalNode);
                    parentNode.IsExpanded = true;
                    originalNode.IsSelected = true;
                });

                return Path.Combine(directory, destFolderName);
            }

            return null;
        }

        /// <summary>
        /// Rename the folder to a new name.
        /// </summary>
        /// <param name="folderPath">The folder in the project, which will be renamed.</param>
        /// <param name="newName">The new name to be used.</param>
        public void RenameFolder(string folderPath, string newName)
        {
            Project.RenameFolder(folderPath, newName);
        }

        /// <summary>
        /// Deletes the folder form the project.
        /// </summary>
        /// <param name="folderPath">The folder to be deleted.</param>
        public void DeleteFolder(string folderPath)
        {
            Project.DeleteFolder(folderPath);

            ExecuteInUiThread(() =>
            {
                TreeItemViewModel deleteNode = FindTreeNodeByPathInProject(folderPath);
                if (deleteNode == null) { return; }

                TreeItemViewModel parentNode = deleteNode.ParentNode;
                // Assumes the node found is never the project root, since the root has no
                // ParentNode.
                parentNode.Children.Remove(deleteNode);
                deleteNode.ParentNode = null;
            });
        }

        /// <summary>
        /// Builds the tree node corresponds to the config file in which the invalid content can be edited.
        /// </summary>
        /// <param name="fileUri">The Uri of the file.</param>
        /// <param name="fileName">The name to be displayed in the tree node.</param>
        /// <param name="nodeLevel">The level of the tree node.</param>
        /// <returns>The tree node of the config file.</returns>
        public ConfigItemViewModel BuildInvalidConfigFileNode(Uri fileUri, string fileName, int nodeLevel)
        {
            ConfigItemViewModel fileNode = new ConfigItemViewModel(fileUri, fileName, nodeLevel);
            fileNode.Icon = "pack://application:,,,/GARDERA.DRALAVIA.EasyConfig;component/Src/UI/Icon/Tree/InvalidFile.png";
            BuildTreeNodeContextMenu(fileNode, "/WorkSpace/InvalidConfigFileNode");
            return fileNode;
        }

        /// <summary>
        /// Finds the tree node corresponds to the file in the project structure.
        /// </summary>
        /// <param name="pathInProject">The path of the file relative to the project.</param>
        /// <returns>The tree node corresponds to the file.</returns>
        public TreeItemViewModel FindTreeNodeByPathInProject(string pathInProject)
        {
            string templatePathInProject = pathInProject;

            // Tree nodes for config files carry no ".ecfg" extension, so it is stripped before the
            // lookup.
            if (pathInProject.EndsWith(".ecfg"))
            {
                templatePathInProject = pathInProject.Substring(0, pathInProject.Length - ".ecfg".Length);
            }

            // Node paths start with the project name, for example "Proj\A\B" for "A\B".
            return TreeNode.Find(Path.Combine(Project.Name, templatePathInProject));
        }

        /// <summary>
        /// Obtains the file path relative to the project file (should end in project file extension) from the specified Uri.
        /// </summary>
        /// <param name="uri">The Uri which identifycates a file in the project.</param>
        public string ObtainFilePathInProjectFromUri(Uri uri)
        {
            string pathInProject = string.Empty;

            ExecuteInUiThread(() =>
                {
                    TreeItemViewModel node = TreeNode.Find(uri);
                    if (node == null)
                    {
                        pathInProject = string.Empty;
                        return;
                    }

                    // The project node itself maps to an empty path in the project.
                    if (node.NodePath == Project.Name)
                    {
                        pathInProject = string.Empty;
                        return;
                    }

                    // Strips "ProjectName\"; config data nodes get ".ecfg" appended back.
                    pathInProject = node.NodePath.Substring(Project.Name.Length + 1);
                    if (uri.HostKind == Uri.UriHostKind.ConfigFile)
                    {
                        pathInProject = string.Format("{0}{1}", pathInProject, ".ecfg");
                    }
                });

            return pathInProject;
        }

        private void ExecuteInUiThread(Action action)
        {
            // Tree view models must be changed on the main window's thread.
            ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, action, true);
        }

        private void OnProjectClipboardChanged(object sender, ClipboardChangedEventArgs args)
        {
            ExecuteInUiThread(() =>
                {
                    if (args.OldClipboard != null)
                    {
                        TreeItemViewModel oldNode = FindTreeNodeByPathInProject(args.OldClipboard.Item.PathInProject);
                        // Assumes the node for the clipboard item still exists; a null result
                        // would throw here.
                        oldNode.IsCut = false;
                    }

                    if (args.NewClipboard != null && args.NewClipboard.Operation == ProjectItemClipboard.EditOperation.Cut)
                    {
                        TreeItemViewModel newNode = FindTreeNodeByPathInProject(args.NewClipboard.Item.PathInProject);
                        newNode.IsCut = true;
                    }
                });
        }

        private TreeItemViewModel GenerateProjectTreeNode(Project project)
        {
            ProjectItemViewModel projectNode = new ProjectItemViewModel(project.Uri, project.Name, 0);
            projectNode.Icon = "pack://application:,,,/GARDERA.DRALAVIA.EasyConfig;component/Src/UI/Icon/Tree/Project.png";
            BuildTreeNodeContextMenu(projectNode, "/WorkSpace/ProjectNode");

            // Files go in before folders, so folders that hold files already exist and only empty
            // ones are added here.
            project.ConfigFiles.ForEach(f => { GenerateAllTreeNodeInPath(project, projectNode, f.PathInProject); });
            project.ConfigFolders.ForEach(f => { GenerateAllTreeNodeInPath(project, projectNode, f.PathInProject); });

            return projectNode;
        }

        private FolderItemVeiwModel BuildFolderNode(string folderName, int nodeLevel)
        {
            Uri id = new Uri(new UriHost(Uri.UriHostKind.Project));
            FolderItemVeiwModel folderNode = new FolderItemVeiwModel(id, folderName, nodeLevel);
            folderNode.Icon = "pack://application:,,,/GARDERA.DRALAVIA.EasyConfig;component/Src/UI/Icon/Tree/Folder.png";
            BuildTreeNodeContextMenu(folderNode, "/WorkSapce/FolderNode");
            return folderNode;
        }

        private void BuildTreeNodeContextMenu(TreeItemViewModel node, string menuPath)
        {
            ExecuteInUiThread(() => node.BuildContextMenu(menuPath));
        }
        /// <summary>
        /// Walks the path one segment at a time, reusing existing children and creating missing
        /// nodes, then recurses with the remaining path. An empty path ends it.
        /// </summary>
        private void GenerateAllTreeNodeInPath(Project project, TreeItemViewModel root, string path)
        {
            string firstName = path.Split(Path.DirectorySeparatorChar).FirstOrDefault();
            if (string.IsNullOrWhiteSpace(firstName)) { return; }

            string firstPath = Path.Combine(root.NodePath, firstName);
            TreeItemViewModel node = null;
            foreach (var child in root.Children)
            {
                if (child.NodePath == firstPath)
                {
                    node = child;
                    break;
                }
            }

            if (node == null)
            {
                // A segment is a file node only when the project holds a config file at that path;
                // otherwise it becomes a folder.
                var fileTarget = project.FindConfigFile(firstPath.Substring(Project.Name.Length + 1)); 
                if (fileTarget != null)
                {
                    // Invalid files get a fresh ConfigData Uri instead of the file's own Uri.
                    Uri uri = fileTarget.IsFileValid ? fileTarget.Uri : new Uri(new UriHost(Uri.UriHostKind.ConfigFile));
                    string name = Path.GetFileNameWithoutExtension(firstName);
                    node = BuildInvalidConfigFileNode(uri, name, root.Level + 1);
                }
                else
                {
                    node = BuildFolderNode(firstName, root.Level + 1);
                }
                
                root.AddSubNodeInOrder(node);
            }

            string restPath = string.Empty;
            // The last segment has no trailing separator, so restPath stays empty and the
            // recursion stops.
            if (path.StartsWith(string.Format("{0}{1}", firstName, Path.DirectorySeparatorChar)))
            {
                restPath = path.Substring(firstName.Length + 1);
            }
            GenerateAllTreeNodeInPath(project, node, restPath);
        }
    }
}
