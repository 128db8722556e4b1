/*
 * Keeps a registry of open document tabs keyed by Uri and works out each tab's window title and
 * tooltip. When a tab is added whose title matches an existing tab, both switch to a longer title.
 * The longer title appends a config or model name and the group path taken from the Uri. When a
 * tab is removed, the remaining tabs with that title go back to the short form. The new titles are
 * pushed onto the AvalonDock document windows found among the workbench's view contents. Rename
 * refreshes every tab under a device Uri through the main window's dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Xceed.Wpf.AvalonDock;
using Xceed.Wpf.AvalonDock.Layout;
using GARDERA.ZENRIREX.Framework;
using GARDERA.ZENRIREX.Framework.Presentation;
using GARDERA.DRALAVIA.EasyConfig.Properties;
namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Holds the title state of one tab. OriginalTitle, TabUri and the IsAllPath flag together
    /// produce CurrentTitle and Tip.
    /// </summary>
    public class TabFileInfo
    {
        /// <summary>
        /// 配置文件名或者设备型号名
        /// </summary>
        public string OriginalTitle{get;set;}

        /// <summary>
        /// 当前显示的Title
        /// </summary>
        public string CurrentTitle
        {
            get
            {
                // IsAllPath is set while another tab shares OriginalTitle. In that case, a title
                // "A" becomes "A - " followed by the config or model name, the directory separator
                // and the relative group path.
                if (this.IsAllPath)
                {
                    return this.OriginalTitle + " - " + this.GetConfigGroupName(this.TabUri,false);
                }
                else
                {
                    return this.OriginalTitle;
                }
            }
        }

        /// <summary>
        /// DocumentWindow的Tooltip
        /// </summary>
        public string Tip
        {
            get
            {
                // The tooltip always uses the long form. It starts with the file path for an
                // opened config file, or with the model name for an online device.
                return this.GetConfigGroupName(this.TabUri, true);
            }
        }

        public Uri TabUri { get; set; }
        public bool IsAllPath { get; set; }

        /// <summary>
        /// This only sets the flag. The visible window title changes only when ChangeTitle or
        /// ChangeAllTitle writes CurrentTitle to the window.
        /// </summary>
        public void ChangedTitle(bool isWidthPath)
        {
            this.IsAllPath = isWidthPath;
        }

        /// <summary>
        /// 获得tab对应的配置文件力的根配置组名称
        /// </summary>
        /// <param name="groupUri">组Uri</param>
        /// <returns>组名</returns>
        private string GetConfigGroupName(Uri groupUri,bool isfullPath)
        {
            // The Uri's host part serves as the root, so the relative Uri computed from it is the
            // group path beneath the device or file.
            Uri devUri = new Uri(groupUri.Host);
            try
            {
                Uri relativeUri = devUri.MakeRelativeUri(groupUri);
                if (relativeUri != null)
                {
                    if (isfullPath)
                    {
                        return this.GetConfigPath(groupUri) + Path.DirectorySeparatorChar + relativeUri.ToString();
                    }
                    else
                    {
                        return this.GetConfigName(groupUri) + Path.DirectorySeparatorChar + relativeUri.ToString();
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
            catch(Exception e)
            {
                // Any failure while building the name is shown as a warning and its stack trace is
                // logged. The method then returns an empty string, so the title and tooltip still
                // get a value.
                PromptService.ShowExceptionMessageBox(Resources.Prompt_Warn, e.Message, MessageBoxButton.OK, MessageImage.Warn);
                LoggingService.Warn(e.StackTrace);
                return string.Empty;
            }
        }

        /// <summary>
        /// 根据给定的Uri取得配置文件或者设备型号名
        /// </summary>
        /// <param name="groupUri"></param>
        /// <returns></returns>
        private string GetConfigName(Uri groupUri)
        {
            string condigName = "";
            // An OnlineDevice host marks an online device, and a ConfigFile host marks an opened offline file;
            // any other host type gives an empty name.
            if(groupUri.HostKind == Uri.UriHostKind.OnlineDevice)
            {
                OnlineDevice onlineDevice = OnlineConfigService.GetConnectedDeviceByUri(groupUri).OnlineDevice;
                if (onlineDevice != null)
                {
                    // For an online device, the name shown is the model from its ModelInfo.
                    condigName = onlineDevice.ModelInfo.Model;
                }
            }
            else if (groupUri.HostKind == Uri.UriHostKind.ConfigFile)
            {
                OpenedConfigFile config = OfflineConfigService.GetConfigFileByUri(groupUri);
                if (config != null)
                {
                    condigName = config.FileName;
                }
            }
            return condigName;
        }

        /// <summary>
        /// 根据给定Uri为离线程序返回文件路径
        /// </summary>
        /// <param name="groupUri"></param>
        /// <returns></returns>
        private string GetConfigPath(Uri groupUri)
        {
            string path = "";
            if (groupUri.HostKind == Uri.UriHostKind.OnlineDevice)
            {
                OnlineDevice onlineDevice = OnlineConfigService.GetConnectedDeviceByUri(groupUri).OnlineDevice;
                if (onlineDevice != null)
                {
                    // An online device has no file path here, so the model name is used, the same
                    // as in GetConfigName.
                    path = onlineDevice.ModelInfo.Model;
                }
            }
            else if (groupUri.HostKind == Uri.UriHostKind.ConfigFile)
            {
                OfflineDevice device = OfflineConfigService.GetConfigFileByUri(groupUri).OfflineDevice;
                if (device != null)
                {
                    // For an offline config, the path is the FilePath of the OfflineDevice behind
                    // the opened file.
                    path = device.FilePath;
                }
            }
            return path;
        }
    }
    /// <summary>
    /// Carries the Uri of the tab concerned when TabChanged is raised.
    /// </summary>
    public class TabChangedEventArg : EventArgs
    {
        public Uri TabUri { get; private set; }
        public TabChangedEventArg(Uri uri)
        {
            TabUri = uri;
        }
    }
    /// <summary>
    /// All members are static, so one tab registry is shared by the whole application.
    /// </summary>
    public static class TabMangerService
    {
        /// <summary>
        /// This is raised only through RaiseEvent, and always with a null sender.
        /// </summary>
        public static event EventHandler<TabChangedEventArg> TabChanged;
        /// <summary>
        /// Entries are keyed by tab Uri, and each Uri appears at most once because AddTab ignores a
        /// key that already exists.
        /// </summary>
        private static readonly Dictionary<Uri, TabFileInfo> TabDic = new Dictionary<Uri, TabFileInfo>();
        /// <summary>
        /// Outside code assigns this. ActiveRealTimeTab uses it to find the matching view.
        /// </summary>
        public static Uri CurrentActiveTab { get; set; }
        public static int TabCount
        {
            get
            {
                return TabDic.Count;
            }
        }
        /// <summary>
        /// The duplicate check runs before the new entry is added, so it compares against existing
        /// tabs only. Only their windows are updated there; the new tab's long or short title can
        /// be read through GetTitle.
        /// </summary>
        public static void AddTab(Uri tabUri,string groupname)
        {
            if (!TabDic.ContainsKey(tabUri))
            {
                TabFileInfo newInfo = new TabFileInfo() { TabUri = tabUri, OriginalTitle = groupname, IsAllPath = false };
                CheckTittleRepeatWhenAdd(newInfo);
                TabDic.Add(tabUri, newInfo);
            }
        }
        /// <summary>
        /// The entry is removed before the check, so the check loops only over the tabs that
        /// remain.
        /// </summary>
        public static void Remove(Uri tabUri)
        {
            if (TabDic.ContainsKey(tabUri))
            {
                TabFileInfo deleteInfo = TabDic[tabUri];
                TabDic.Remove(tabUri);
                CheckTittleRepeatWhenDelete(deleteInfo);
            }
        }

        /// <summary>
        /// 刷新指定设备下所有标签的标题和提示
        /// </summary>
        /// <param name="devUri">设备Uri</param>
        public static void Rename(Uri devUri)
        {
            // ChangeAllTitle sets window properties, so it is queued onto the main window's thread
            // instead of running on the caller's thread.
            ThreadTransform.BeginInvoke(GARDERA.ZENRIREX.Framework.Presentation.WorkbenchSingleton.MainWindow, new Action(delegate
            {
                ChangeAllTitle(devUri);
            }), true);
        }

        public static string GetTitle(Uri tabUri)
        {
            // An unknown Uri gives an empty string instead of an exception. GetTip below behaves
            // the same way.
            if (TabDic.ContainsKey(tabUri))
            {
                return TabDic[tabUri].CurrentTitle;
            }
            else
            {
                return "";
            }
        }
        public static string GetTip(Uri tabUri)
        {
            if (TabDic.ContainsKey(tabUri))
            {
                return TabDic[tabUri].Tip;
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Finds the first view whose UriForView equals CurrentActiveTab and passes isActive to it.
        /// Nothing happens if ViewContents is null or no view matches.
        /// </summary>
        public static void ActiveRealTimeTab(bool isActive)
        {
            EasyConfigWorkbench mainEasyConfigForm = WorkbenchSingleton.Workbench as EasyConfigWorkbench;
            List<IViewContent> list = mainEasyConfigForm.ViewContents;
            if (list != null)
            {
                AbstractViewContent findContent = null;
                foreach (IViewContent iViewContent in list)
                {
                    AbstractViewContent v = iViewContent as AbstractViewContent;
                    if (v != null)
                    {
                        if (v.UriForView == CurrentActiveTab)
                        {
                            findContent = v;
                            break;
                        }
                    }
                }
                if (findContent != null)
                {
                    findContent.Actived(isActive);
                }
            }
        }
        private static void CheckTittleRepeatWhenAdd(TabFileInfo info)
        {
            foreach (KeyValuePair<Uri, TabFileInfo> tab in TabDic)
            {
                // This reference comparison skips the tab itself.
                if (info != tab.Value)
                {
                    // For example, with one tab "A" open, adding a second "A" turns both to the
                    // long title. A third "A" also gets the long form, and the first two are
                    // simply set to it again.
                    if (info.OriginalTitle == tab.Value.OriginalTitle)
                    {
                        info.ChangedTitle(true);
                        tab.Value.ChangedTitle(true);
                        ChangeTitle(tab.Value);
                    }
                }
            }
        }
        private static void CheckTittleRepeatWhenDelete(TabFileInfo info)
        {
            foreach (KeyValuePair<Uri, TabFileInfo> tab in TabDic)
            {
                if (info != tab.Value)
                {
                    // Each remaining tab with the same title is set back to the short form and its
                    // window is refreshed.
                    if (info.OriginalTitle == tab.Value.OriginalTitle)
                    {
                        tab.Value.ChangedTitle(false);
                        ChangeTitle(tab.Value);
                    }
                }
            }
        }
        private static void RaiseEvent(Uri tabUri)
        {
            if (TabChanged != null)
            {
                TabChanged(null, new TabChangedEventArg(tabUri));
            }
        }
        private static void ChangeTitle(TabFileInfo info)
        {
            // Stops at the first view whose UriForView equals the tab's Uri and that has a window,
            // then writes both the title and the tooltip to it.
            List<IViewContent> list = (WorkbenchSingleton.Workbench as EasyConfigWorkbench).ViewContents;
            foreach (IViewContent vc in list)
            {
                Uri uriView = ((AbstractViewContent)vc).UriForView;
                if (uriView != null && uriView == info.TabUri && vc.WorkbenchWindow != null)
                {
                    AvalonDocumentWindow window = (AvalonDocumentWindow)vc.WorkbenchWindow;
                    window.Title = info.CurrentTitle;
                    window.ToolTip = info.Tip;
                    break;
                }
            }
        }
        private static void ChangeAllTitle(Uri devUri)
        {
            List<IViewContent> list = (WorkbenchSingleton.Workbench as EasyConfigWorkbench).ViewContents;
            foreach (IViewContent vc in list)
            {
                Uri uriView = ((AbstractViewContent)vc).UriForView;
                // IsBaseOf selects every view under the device Uri. Unlike ChangeTitle, this loop
                // goes through all matches, and views whose Uri is not registered in TabDic keep
                // their current titles.
                if (uriView != null && devUri.IsBaseOf(uriView) && TabDic.ContainsKey(uriView) && vc.WorkbenchWindow != null)
                {
                    AvalonDocumentWindow window = (AvalonDocumentWindow)vc.WorkbenchWindow;
                    window.Title = TabDic[uriView].CurrentTitle;
                    window.ToolTip = TabDic[uriView].Tip;
                }
            }
        }

    }
}
