/*
 * Keeps one configuration file's OfflineDevice together with its tree node and the editor tabs
 * opened for it. Each public constructor creates the device and subscribes it to
 * DeviceFunction.PropertyChanged, and CreateTreeNode then builds the node tree and adds a second
 * handler. FileNode stays null until CreateTreeNode runs, so saving and value-change handling need
 * it first. Close closes the tabs and removes both handlers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using GARDERA.ZENRIREX.Framework.Presentation;
using Xceed.Wpf.AvalonDock.Layout;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class OpenedConfigFile
    {
        public OfflineDevice OfflineDevice { get; private set; }
        /// <summary>
        /// GetErrorInfo reads these URIs and reports one line for each distinct config group they
        /// resolve to.
        /// </summary>
        public List<Uri> InvalidParameters;
        /// <summary>
        /// Tabs tracked for this file: Save saves each one, Close closes each one, and AddFileTab
        /// drops a tab when its document window closes.
        /// </summary>
        private List<IViewContent> _fileTabs;
        public TreeItemViewModel FileNode { get; private set; }
        public Uri FileUri { get { return OfflineDevice.Uri; } }
        public string FileName { get { return Path.GetFileNameWithoutExtension(OfflineDevice.FilePath); } }
        public bool IsFileDirty { get { return OfflineDevice.IsDirty; } }

        private OpenedConfigFile()
        {
            InvalidParameters = new List<Uri>();
            _fileTabs = new List<IViewContent>();
        }

        public OpenedConfigFile(DeviceModelInfo modelInfo, string filePath) : this()
        {
            OfflineDevice = new OfflineDevice(modelInfo, filePath);
            OfflineDevice.SwitchDeviceOptions(OfflineDevice.ModelInfo.OptionType);

            DeviceFunction.PropertyChanged += OfflineDevice.ConfigValueChangedHandler;
        }

        public OpenedConfigFile(string filePath) : this()
        {
            OfflineDevice = new OfflineDevice(filePath);

            DeviceFunction.PropertyChanged += OfflineDevice.ConfigValueChangedHandler;
        }

        /// <summary>
        /// Example: a file at C:\cfg\a.xml renamed to "b" moves to C:\cfg\b.xml, keeping its folder
        /// and extension; the root node's text follows only when the node is a ConfigItemViewModel.
        /// </summary>
        public void Rename(string newName)
        {
            string fileDir = Path.GetDirectoryName(OfflineDevice.FilePath);
            string extension = Path.GetExtension(OfflineDevice.FilePath);
            string filePath = Path.Combine(fileDir, newName + extension);
            OfflineDevice.MoveConfig(filePath);

            ConfigItemViewModel item = FileNode as ConfigItemViewModel;
            if (item != null)
            {
                item.OriginText = newName;
            }
        }
        
        /// <summary>
        /// The node's edited flag is only set here, never cleared, and only when the device reports
        /// the file dirty after the switch.
        /// </summary>
        public void ModifyDeviceOptions(IDictionary<string, string> optionType)
        {
            OfflineDevice.SwitchDeviceOptions(optionType);

            bool changed = OfflineDevice.IsConfigDirty(FileUri);
            if (changed)
            {
                ConfigItemViewModel item = FileNode as ConfigItemViewModel;
                if (item != null)
                {
                    FileNode.IsEditor = true;
                }
            }
        }

        /// <summary>
        /// Collects the other groups that share the Tag of the group at uri, excluding that group
        /// itself; nothing is added if uri does not resolve or its group has no Tag.
        /// </summary>
        public void FindConfigGroupsWithSameTag(Uri uri, IList<ParamConfigGroup> sameTagGroups)
        {
            ParamConfigGroup configGroup = OfflineDevice.FindConfigGroupByUri(uri);
            if (configGroup != null && !string.IsNullOrEmpty(configGroup.Tag))
            {
                foreach (Uri key in OfflineDevice.EditingConfigDict.Keys)
                {
                    if (key != uri && OfflineDevice.EditingConfigDict[key].Tag == configGroup.Tag)
                    {
                        sameTagGroups.Add(OfflineDevice.EditingConfigDict[key]);
                    }
                }
            }
        }
        
        /// <summary>
        /// The device is written first, then each tracked tab is saved, then the node;
        /// FileNode.Save needs CreateTreeNode to have run.
        /// </summary>
        public void Save(string savePath)
        {
            OfflineDevice.SaveConfig(savePath);
 
            AbstractViewContent avc;
            foreach (IViewContent content in _fileTabs)
            {
                avc = content as AbstractViewContent;
                if (avc != null)
                {
                    avc.Save(null);
                }
            }
 
            FileNode.Save();
        }

        public void GetErrorInfo(IList<string> configList)
        {
            // Holds the group URIs already reported, so several invalid parameters in one group
            // give a single line; URIs that resolve to no group are skipped.
            List<Uri> insideList = new List<Uri>();
            foreach (Uri uri in InvalidParameters)
            {
                ParamConfigGroup config = OfflineDevice.FindConfigGroupByUri(uri);
                if (config != null && !insideList.Contains(config.Uri))
                {
                    insideList.Add(config.Uri);
                    Uri relativeUri = FileUri.MakeRelativeUri(config.Uri);
                    configList.Add(string.Format("{0}{1}{2}", OfflineDevice.FilePath, Path.DirectorySeparatorChar, relativeUri));
                }
            }
        }

        /// <summary>
        /// The copy gets a cloned device that is saved to filePath at once, its own tree and both
        /// handlers; tabs and invalid parameters are not copied, because the private constructor
        /// starts them empty.
        /// </summary>
        public OpenedConfigFile CloneFile(string filePath)
        {
            OpenedConfigFile newFile = new OpenedConfigFile();
            newFile.OfflineDevice = OfflineDevice.Clone();
            newFile.OfflineDevice.SaveConfig(filePath);
            newFile.CreateTreeNode();
            DeviceFunction.PropertyChanged += newFile.OfflineDevice.ConfigValueChangedHandler;
            return newFile;
        }

        public void Close()
        {
            int counter = 0;
            // Closing a window removes its tab through the Closed handler added in AddFileTab;
            // tabs that stay in the list are stepped over.
            while(counter < _fileTabs.Count)
            {
                int count = _fileTabs.Count;
                AbstractViewContent content = _fileTabs[counter] as AbstractViewContent;
                if (content != null && content.WorkbenchWindow != null)
                {
                    content.WorkbenchWindow.CloseWindow(true);
                }
                // A drop in the count means the next tab has slid into this index, so counter
                // stays where it is. Example: with three tabs, closing index 0 leaves two, and
                // index 0 now holds the former second tab.
                if (_fileTabs.Count == count)
                {
                    counter++;
                }
            }

            // Removes both handlers, the device's from the constructor and ParameterChanged from
            // CreateTreeNode; removing a handler that was never added has no effect.
            DeviceFunction.PropertyChanged -= OfflineDevice.ConfigValueChangedHandler;
            DeviceFunction.PropertyChanged -= ParameterChanged;
        }

        /// <summary>
        /// Adding the same content twice is ignored. Only AvalonDocumentWindow windows get the
        /// Closed handler that removes the tab, so other tabs stay in the list.
        /// </summary>
        public void AddFileTab(IViewContent content)
        {
            if (!_fileTabs.Contains(content))
            {
                _fileTabs.Add(content);
                var window = content.WorkbenchWindow as AvalonDocumentWindow;
                if (window != null)
                {
                    ((LayoutContent)window).Closed += (EventHandler)((sender, args) =>
                    {
                        _fileTabs.Remove(content);
                    });
                }
            }
        }

        /// <summary>
        /// baseLevel is the level given to the root, and node kinds and expansion depend on depth
        /// relative to it. The build runs through ThreadTransform.Invoke with the main window, and
        /// the value handler is added afterwards.
        /// </summary>
        public void CreateTreeNode(int baseLevel = 0)
        {
            ThreadTransform.Invoke(WorkbenchSingleton.MainWindow, () =>
            {
                FileNode = AnsysTreeNode(OfflineDevice.GenerateOfflineDeviceTree(),
                    baseLevel, baseLevel, OfflineDevice.ModelInfo.Model);
            }, true);
            
            DeviceFunction.PropertyChanged += ParameterChanged;
        }

        /// <summary>
        /// Acts only on Value changes of URIs under this file's URI and copies IsFileDirty into the
        /// node, so the flag can be cleared as well as set.
        /// </summary>
        private void ParameterChanged(object sender, ConfigPropertyChangedEventArgs args)
        {
            if (OfflineDevice.Uri.IsBaseOf(args.ConfigUri) && args.PropertyName == "Value")
            {
                FileNode.IsEditor = IsFileDirty;
            }
        }

        /// <summary>
        /// Recursive build: the root (relative depth 0) is always a selected ConfigItemViewModel
        /// with the file icon, other childless nodes become leaves whose menu comes from their
        /// config group, and the rest become branches. Example: with baseLevel 2, the root is level
        /// 2 and its children at level 3 are expanded, but level 4 is not. Only the root gets the
        /// device name, and a null node yields null, which the parent skips.
        /// </summary>
        private TreeItemViewModel AnsysTreeNode(TreeNode node, int baseLevel, int level, string device = "")
        {
            TreeItemViewModel treeNode = null;

            if (node != null)
            {
                if (level - baseLevel == 0)
                {
                    treeNode = new ConfigItemViewModel(node, level, device)
                    {
                        IsSelected = true,
                        Icon = "pack://application:,,,/GARDERA.DRALAVIA.EasyConfig;component/Src/UI/Icon/Tree/file.png"
                    };
                    treeNode.CreateContextMenu(null);
                }
                else if (node.Children.Count == 0)
                {
                    treeNode = new LeafItemViewModel(node, level, device);
                    treeNode.CreateContextMenu(OfflineDevice.FindConfigGroupByUri(node.NodeId));
                }
                else
                {
                    treeNode = new BranchItemViewModel(node, level, device);
                    treeNode.CreateContextMenu(null);
                    if (level - baseLevel == 1)
                    {
                        treeNode.Icon = "pack://application:,,,/GARDERA.DRALAVIA.EasyConfig;component/Src/UI/Icon/Tree/paramconfig.png";
                    }
                }

                if (level - baseLevel < 2)
                {
                    treeNode.IsExpanded = true;
                }

                if (level - baseLevel == 0)
                {
                    treeNode.IsSelected = true;
                }

                foreach (var child in node.Children)
                {
                    var subNode = AnsysTreeNode(child, baseLevel, level + 1, "");
                    if (subNode != null)
                    {
                        treeNode.AddSubNode(subNode);
                    }
                }

                // A branch's context menu is created again from the group of its first descendant
                // leaf, which is reached by following the first child at each level until a node
                // has none.
                if (treeNode is BranchItemViewModel)
                {
                    TreeItemViewModel leaf = treeNode;
                    while (leaf.Children.Count != 0)
                    {
                        foreach (var child in leaf.Children)
                        {
                            leaf = child;
                            break;
                        }
                    }

                    IDeviceFunctionGroup obj = OfflineDevice.FindConfigGroupByUri(leaf.NodeId);
                    treeNode.CreateContextMenu(obj);
                }
            }

            return treeNode;
        }
    }
}
