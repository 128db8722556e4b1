/*
 * Drives the extension manager main window: it lists installed, remote or folder-based extensions
 * through the static ExtensionManagerService, rebuilds ExtensionCollection when the service raises
 * its success event, and sorts, filters and counts that collection through its default collection
 * view. Listing commands create a LoadingView before calling the service and then show it modally,
 * while the event handlers marshal back through the window dispatcher and report to that same
 * LoadingView. Install, uninstall and update each confirm with an AskView and then run a modal
 * ProgressView. The constructor subscribes to the service's static events and FireEvent removes
 * those subscriptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using ExtensionService.Interface;
using ExtensionService.ServiceImpl;
using System.Diagnostics;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace ExtensionMangerUI
{
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Recreated by each listing command and null until the first one, which is why both event
        /// handlers check it before reporting.
        /// </summary>
        private LoadingView _loadingView;
        private readonly MainView _currentWindow;
        /// <summary>
        /// True while the installed list is shown (constructor and SelectInstalledAll) and false
        /// for remote and folder listings; SetButtonState turns it into each new item's uninstall
        /// flag.
        /// </summary>
        private bool _isSelectLocalInstalled;
        private bool _isShowShade;
        private bool _isShowPath;
        private string _rescourcePath;
        private string _extensionName;
        private string _extensionVer;
        private string _extensionAuthor;
        private string _extensionMakeTime;
        private string _extensionInstallTime;
        private SelectItem _rangeType;
        private string _sortContent;
        private string _searchTag;
        /// <summary>
        /// Both flags come only from constructor arguments: _enableDesc widens search to
        /// descriptions and sets each item's DescVisible, and _enableDetailHtml gates
        /// ShowItemDetails.
        /// </summary>
        private bool _enableDesc;
        private bool _enableDetailHtml;
        private string _totalPackageNum;

        #region 可绑定数据

        /// <summary>
        /// Raised before every modal dialog the commands open and lowered after it returns,
        /// including when install, uninstall or update throw.
        /// </summary>
        public bool IsShowShade
        {
            get { return _isShowShade; }
            set
            {
                _isShowShade = value;
                Notify("IsShowShade");
            }
        }


        /// <summary>
        /// True only after SelectLocal; the installed and remote listings clear it, and GetLocal
        /// leaves it as it is.
        /// </summary>
        public bool IsShowPath
        {
            get { return _isShowPath; }
            set
            {
                _isShowPath = value;
                Notify("IsShowPath");
            }
        }

        /// <summary>
        /// Folder scanned for packages not yet installed; it starts from the service's saved
        /// default import path, and GetLocal updates both.
        /// </summary>
        public string RescourcePath
        {
            get { return _rescourcePath; }
            set
            {
                _rescourcePath = value;
                Notify("RescourcePath");
            }
        }

        public string ExtensionName
        {
            get { return _extensionName; }
            set
            {
                _extensionName = value;
                Notify("ExtensionName");
            }
        }

        public string ExtensionVer
        {
            get { return _extensionVer; }
            set
            {
                _extensionVer = value;
                Notify("ExtensionVer");
            }
        }

        public string ExtensionAuthor
        {
            get { return _extensionAuthor; }
            set
            {
                _extensionAuthor = value;
                Notify("ExtensionAuthor");
            }
        }

        public string ExtensionMakeTime
        {
            get { return _extensionMakeTime; }
            set
            {
                _extensionMakeTime = value;
                Notify("ExtensionMakeTime");
            }
        }

        public string ExtensionInstallTime
        {
            get { return _extensionInstallTime; }
            set
            {
                _extensionInstallTime = value;
                Notify("ExtensionInstallTime");
            }
        }

        /// <summary>
        /// Each new option re-sorts the view at once; the constructor writes the backing field
        /// directly and calls RangeChange itself.
        /// </summary>
        public SelectItem RangeType
        {
            get { return _rangeType; }
            set
            {
                _rangeType = value;
                Notify("RangeType");
                RangeChange();
            }
        }
        /// <summary>
        /// Each assignment reapplies the filter and recounts, so the empty string set by
        /// ClearSearch shows every item again.
        /// </summary>
        public string SortContent
        {
            get { return _sortContent; }
            set
            {
                _sortContent = value;
                Notify("SortContent");
                SelectTypeChange();
            }
        }

        /// <summary>
        /// Starts as a fixed placeholder label set in the constructor.
        /// </summary>
        public string SearchTag
        {
            get { return _searchTag; }
            set
            {
                _searchTag = value;
                Notify("SearchTag");
            }
        }

        /// <summary>
        /// Only assigned in the constructor.
        /// </summary>
        public bool EnableOnlineMode
        {
            private set;
            get;
        }

        /// <summary>
        /// Written by CalcTotalNum from the Ext_Num resource and the number of items that pass the
        /// search.
        /// </summary>
        public string TotalPackageNumMsg
        {
            get { return _totalPackageNum; }
            set
            {
                _totalPackageNum = value;
                Notify("TotalPackageNumMsg");
            }
        }

        #endregion

        #region 按钮命令

        private readonly DelegateCommand _selectInstalledAllCmd;
        public ICommand SelectInstalledAllCmd
        {
            get { return _selectInstalledAllCmd; }
        }

        private readonly DelegateCommand _selectRemoteCmd;
        public ICommand SelectRemoteCmd
        {
            get { return _selectRemoteCmd; }
        }


        private readonly DelegateCommand _selectLocalCmd;
        public ICommand SelectLocalCmd
        {
            get { return _selectLocalCmd; }
        }

        private readonly DelegateCommand _getLocalCmd;
        public ICommand GetLocalCmd
        {
            get { return _getLocalCmd; }
        }

        private readonly DelegateCommand _openDicCmd;
        public DelegateCommand OpenDicCmd
        {
            get { return _openDicCmd; }
        }

        /// <summary>
        /// Not exposed as properties; SearchListSucces hands these same three instances to every
        /// item it builds, and the item is passed back as the command parameter.
        /// </summary>
        private readonly DelegateCommand _installCmd;
        private readonly DelegateCommand _unInstallCmd;
        private readonly DelegateCommand _updateCmd;
        /// <summary>
        /// Its handler expects the selected ExtensionItemViewModel, or null to clear the details.
        /// </summary>
        private readonly DelegateCommand _selectItemChangedCmd;
        public ICommand SelectItemChangedCmd
        {
            get { return _selectItemChangedCmd; }
        }

        private readonly DelegateCommand _clearSearchCmd;
        public ICommand ClearSearchCmd
        {
            get { return _clearSearchCmd; }
        }

        #endregion
        /// <summary>
        /// Refilled in place on each successful listing; sorting and filtering live on this
        /// instance's default view, so assigning a new collection would leave them behind.
        /// </summary>
        public ObservableCollection<ExtensionItemViewModel> ExtensionCollection
        {
            get;
            set;
        }

        /// <summary>
        /// Two options, both on ExtensionInfo.Title: ascending first, descending second.
        /// </summary>
        public ObservableCollection<SelectItem> RangeCollection
        {
            get;
            set;
        }

        public MainViewModel(MainView wind,bool enableOnlineMode = true, bool enableDesc = true, bool enableDetailHtml = true)
        {
            _currentWindow = wind;
            EnableOnlineMode = false;

            _enableDesc = enableDesc;
            _enableDetailHtml = enableDetailHtml;

            IsShowPath = false;

            _isSelectLocalInstalled = true;
            // Assigns the field, so no change notification is raised during construction.
            _rescourcePath = ExtensionManagerService.GetDefaultImportPath();
            _searchTag = "搜索已安装(Ctrl+E)";

            _selectInstalledAllCmd = new DelegateCommand(SelectInstalledAll);
            _selectRemoteCmd = new DelegateCommand(SelectRemote);
            _selectLocalCmd = new DelegateCommand(SelectLocal);
            _getLocalCmd = new DelegateCommand(GetLocal);
            _openDicCmd = new DelegateCommand(OpenLocalDic);
            _installCmd = new DelegateCommand(Install);
            _unInstallCmd = new DelegateCommand(UnInstall);
            _updateCmd = new DelegateCommand(Update);
            _selectItemChangedCmd = new DelegateCommand(SelectItemChanged);
            _clearSearchCmd = new DelegateCommand(ClearSearch);

            ExtensionCollection = new ObservableCollection<ExtensionItemViewModel>();
            RangeCollection = new ObservableCollection<SelectItem>()
                                    {
                                        new SelectItem(ExtensionService.Properties.Resources.Main_Top_Range_NameAsc, "ExtensionInfo.Title", ListSortDirection.Ascending),
                                        new SelectItem(ExtensionService.Properties.Resources.Main_Top_Range_NameDesc, "ExtensionInfo.Title", ListSortDirection.Descending)
                                    };

            // Writes the field instead of RangeType so the setter does not run, then applies the
            // first option (title ascending) directly.
            _rangeType = RangeCollection[0];
            RangeChange();
            // Subscribed before InitData so the first local listing reaches SearchListSucces;
            // these events are static, so FireEvent must be called to detach this instance.
            ExtensionManagerService.NotifyListExtensionSuccess += SearchListSucces;
            ExtensionManagerService.NotifyListExtensionError += SearchListFailed;
            InitData();
        }

        /// <summary>
        /// The service may raise the event off the UI thread, so all work is queued through the
        /// window dispatcher. The collection is cleared and refilled from args.Extensions: each
        /// item gets its uninstall flag from the current listing mode, the description flag and the
        /// shared commands, and then the count is refreshed.
        /// </summary>
        private void SearchListSucces(object sender, ExtensionListArgs args)
        {
            _currentWindow.Dispatcher.BeginInvoke(new Action(() => {

                if(_loadingView != null)
                {
                    _loadingView.SearchSuccess();
                }
                ExtensionCollection.Clear();

                bool canUnInstall;
                ExtensionItemViewModel item;
                foreach (var temp in args.Extensions)
                {
                    canUnInstall = false;
                    // Yields true only when the installed list is being shown.
                    SetButtonState(out canUnInstall);
                    item = new ExtensionItemViewModel(canUnInstall, temp);
                    item.DescVisible = _enableDesc;
                    item.InstallCommand = _installCmd;
                    item.UnInstallCommand = _unInstallCmd;
                    item.UpdateCommand = _updateCmd;
                    ExtensionCollection.Add(item);
                }
                // Counts against the current search text, so an active filter is reflected in the
                // message.
                CalcTotalNum();
            }));
        }

        /// <summary>
        /// Also dispatched; it passes the exception info to the loading view and empties the list,
        /// leaving the count message as it was.
        /// </summary>
        private void SearchListFailed(object sender, ErrorArgs errorArgs)
        {
            _currentWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_loadingView != null)
                {
                    _loadingView.SearchFailed(errorArgs.ExceptionInfo);
                }
                ExtensionCollection.Clear(); 
            }));
        }

        /// <summary>
        /// The loading view is created before the service call so the handlers have a target, and
        /// ShowDialog follows the call; its modal loop keeps the dispatcher pumping, so queued
        /// result handlers run while it is open.
        /// </summary>
        private void SelectInstalledAll(object o)
        {
            IsShowPath = false;
            IsShowShade = true;
            _isSelectLocalInstalled = true;
            CreateLoadingView();
            ExtensionManagerService.ListLocalExtension(); 
            _loadingView.ShowDialog();
            IsShowShade = false;
        }

        private void SelectRemote(object o)
        {
            IsShowPath = false;
            IsShowShade = true;
            _isSelectLocalInstalled = false;
            CreateLoadingView();
            ExtensionManagerService.ListRemoteExtension(); 
            _loadingView.ShowDialog();
            IsShowShade = false;
        }

        /// <summary>
        /// Same pattern as SelectInstalledAll, but it scans RescourcePath for packages not yet
        /// installed and shows the folder path.
        /// </summary>
        private void SelectLocal(object o)
        {
            IsShowPath = true;
            IsShowShade = true;
            _isSelectLocalInstalled = false;
            CreateLoadingView();
            ExtensionManagerService.ListNotInstallExtensionInPath(RescourcePath);
            _loadingView.ShowDialog();
            IsShowShade = false;
        }

        /// <summary>
        /// Asks for a folder, starting at the current path. On OK the trimmed path is stored,
        /// scanned and saved as the new default import path before the loading dialog opens; any
        /// other result changes nothing. The Forms dialog is disposed in both cases.
        /// </summary>
        private void GetLocal(object o)
        {
            System.Windows.Forms.FolderBrowserDialog dic = new System.Windows.Forms.FolderBrowserDialog();
            dic.Description = ExtensionService.Properties.Resources.SelectScanPackagePath;
            dic.SelectedPath = _rescourcePath;
            if (dic.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                RescourcePath = dic.SelectedPath.Trim();
                IsShowShade = true;
                CreateLoadingView();

                ExtensionManagerService.ListNotInstallExtensionInPath(RescourcePath);
                ExtensionManagerService.SetDefaultImportPath(RescourcePath);
                _loadingView.ShowDialog();
                IsShowShade = false;
            }
            dic.Dispose();
        }

        /// <summary>
        /// Opens Explorer on the current folder; any failure is rethrown.
        /// </summary>
        private void OpenLocalDic(object o)
        {
            try
            {
                System.Diagnostics.Process.Start("explorer.exe", _rescourcePath);
            }
            catch (Exception)
            {
                throw;
            }
        }
  
        /// <summary>
        /// Ignores arguments that are not an ExtensionItemViewModel. It asks for confirmation with
        /// the extension title, and only an explicit true result opens the progress dialog bound to
        /// a ProgressViewModel; the view model's FireEvent runs after that dialog closes. A false
        /// or null answer just lowers the shade.
        /// </summary>
        private void Install(object o)
        {
            ExtensionItemViewModel item = o as ExtensionItemViewModel;
            if (item != null)
            {
                IsShowShade = true;
                AskView askView = new AskView(string.Format(ExtensionService.Properties.Resources.Main_InstallExt_Ask, item.ExtensionInfo.Title), _currentWindow);
                if (askView.ShowDialog() == true)
                {
                    try
                    {
                        ProgressViewModel viewModel = new ProgressViewModel(item, string.Format(ExtensionService.Properties.Resources.Main_InstallExt_Prepare, item.ExtensionInfo.Title));
                        ProgressView progView = new ProgressView(_currentWindow);
                        progView.Owner = _currentWindow;
                        progView.DataContext = viewModel;
                        viewModel.SetProsessView(progView);
                        progView.ShowDialog();
                        viewModel.FireEvent();
                        IsShowShade = false;
                    }
                    catch (Exception)
                    {
                        IsShowShade = false;
                        throw;
                    }
                }
                else
                {
                    IsShowShade = false;
                }
            }
        }

        /// <summary>
        /// Same flow as Install, but if IsProgressSuccess is set when the progress dialog closes,
        /// the item is removed and the count recalculated before FireEvent.
        /// </summary>
        private void UnInstall(object o)
        {
            ExtensionItemViewModel item = o as ExtensionItemViewModel;
            if (item != null)
            {
                IsShowShade = true;
                AskView askView = new AskView(string.Format(ExtensionService.Properties.Resources.Main_UnInstallExt_Ask, item.ExtensionInfo.Title), _currentWindow);
                if (askView.ShowDialog() == true)
                {
                    try
                    {
                        ProgressViewModel viewModel = new ProgressViewModel(item, string.Format(ExtensionService.Properties.Resources.Main_UnInstallExt_Prepare, item.ExtensionInfo.Title));
                        ProgressView progView = new ProgressView(_currentWindow);
                        progView.Owner = _currentWindow;
                        progView.DataContext = viewModel;
                        viewModel.SetProsessView(progView);
                        progView.ShowDialog();
                        if (viewModel.IsProgressSuccess)
                        {
                            ExtensionCollection.Remove(item);
                            CalcTotalNum();
                        }
                        viewModel.FireEvent();
                        IsShowShade = false;
                    }
                    catch (Exception)
                    {
                        IsShowShade = false;
                        throw;
                    }
                }
                else
                {
                    IsShowShade = false;
                }
            }
        }

        /// <summary>
        /// Same confirmation and progress flow as Install, with the update messages; the list is
        /// left unchanged.
        /// </summary>
        private void Update(object o)
        {
            ExtensionItemViewModel item = o as ExtensionItemViewModel;
            if (item != null)
            {
                IsShowShade = true;
                AskView askView = new AskView(string.Format(ExtensionService.Properties.Resources.Main_UpdateExt_Ask, item.ExtensionInfo.Title), _currentWindow);
                if (askView.ShowDialog() == true)
                {
                    try
                    {
                        ProgressViewModel viewModel = new ProgressViewModel(item, string.Format(ExtensionService.Properties.Resources.Main_UpdateExt_Prepare, item.ExtensionInfo.Title));
                        ProgressView progView = new ProgressView(_currentWindow);
                        progView.Owner = _currentWindow;
                        progView.DataContext = viewModel;
                        viewModel.SetProsessView(progView);
                        progView.ShowDialog();
                        viewModel.FireEvent();
                        IsShowShade = false;
                    }
                    catch (Exception)
                    {
                        IsShowShade = false;
                        throw;
                    }
                }
                else
                {
                    IsShowShade = false;
                }
            }
        }


        /// <summary>
        /// Copies the selected item's metadata into the detail properties; null or another type
        /// clears them all and sends an empty string to the detail view.
        /// </summary>
        private void SelectItemChanged(object o)
        {
            ExtensionItemViewModel item = o as ExtensionItemViewModel;
            if (item != null)
            {
                ExtensionName = item.ExtensionInfo.Title;
                ExtensionVer = item.ExtensionInfo.Version;
                ExtensionAuthor = item.ExtensionInfo.Author;
                ExtensionMakeTime = item.ExtensionInfo.Date;
                ExtensionInstallTime = item.ExtensionInfo.InstalledDate;
                ShowItemDetails(item.ExtensionInfo.Details);
            }
            else
            {
                ExtensionName = string.Empty;
                ExtensionVer = string.Empty;
                ExtensionAuthor = string.Empty;
                ExtensionMakeTime = string.Empty;
                ExtensionInstallTime = string.Empty;
                ShowItemDetails(string.Empty);
            }
        }

        private void ShowItemDetails(string html)
        {
            if (_enableDetailHtml)
            {
                _currentWindow.SetItemDeatails(html);
            }
        }

        private void ClearSearch(object o)
        {
            SortContent = string.Empty;
        }

        private  void InitData()
        {
            ExtensionManagerService.ListLocalExtension();
        }

        /// <summary>
        /// Replaces any earlier sort with a single SortDescription from the current option, e.g.
        /// "ExtensionInfo.Title" Descending for the second entry, and then refreshes.
        /// </summary>
        private void RangeChange()
        {
            ICollectionView view = CollectionViewSource.GetDefaultView(ExtensionCollection);
            view.SortDescriptions.Clear();
            SortDescription description = new SortDescription(_rangeType.SortType, _rangeType.Direction);
            view.SortDescriptions.Add(description);
            view.Refresh();
        }

        /// <summary>
        /// The same predicate is assigned each time, and Refresh re-evaluates it with the new
        /// _sortContent; if the view cannot filter, neither the filter nor the count changes.
        /// </summary>
        private void SelectTypeChange()
        {
            ICollectionView cView = CollectionViewSource.GetDefaultView(ExtensionCollection);
            if (cView.CanFilter)
            {
                cView.Filter = FilterItem;
                cView.Refresh();
                CalcTotalNum();
            }
        }

        /// <summary>
        /// Case-insensitive substring match. Because &amp;&amp; binds tighter than ||, an item
        /// passes if its title contains the text, or if descriptions are enabled and its
        /// description does. For search "pdf", the title "PDF Tools" passes once both sides are
        /// lowercased. Empty text matches every item.
        /// </summary>
        private bool FilterItem(object o)
        {
            bool result = false;
            ExtensionItemViewModel item = o as ExtensionItemViewModel;
            if (item != null)
            {
                if (item.ExtensionInfo.Title.ToLower().Contains(_sortContent.ToLower()) ||
                    _enableDesc && item.ExtensionInfo.Desc.ToLower().Contains(_sortContent.ToLower()))
                {
                    result = true;
                }
            }
            return result;
        }

        private void SetButtonState(out bool canUnInstall)
        {
            if (_isSelectLocalInstalled)
            {
                canUnInstall = true;
            }
            else
            {
                canUnInstall = false;
            }
        }

        /// <summary>
        /// Each listing gets a fresh dialog tied to the main window.
        /// </summary>
        private void CreateLoadingView()
        {
            _loadingView = new LoadingView(_currentWindow);
        }

        /// <summary>
        /// With no search text every item counts; otherwise only the items FilterItem accepts, e.g.
        /// 12 items with 3 matches formats Ext_Num with 3.
        /// </summary>
        private void CalcTotalNum()
        {
            if (string.IsNullOrEmpty(_sortContent))
            {
                TotalPackageNumMsg = string.Format(ExtensionService.Properties.Resources.Ext_Num, ExtensionCollection.Count);
            }
            else
            {
                TotalPackageNumMsg = string.Format(ExtensionService.Properties.Resources.Ext_Num, ExtensionCollection.Count(e => this.FilterItem(e)));
            }
        }

        /// <summary>
        /// Detaches the handlers from the static service events; until this runs, the service keeps
        /// this instance reachable and keeps calling it.
        /// </summary>
        public void FireEvent()
        {
            ExtensionManagerService.NotifyListExtensionSuccess -= SearchListSucces;
            ExtensionManagerService.NotifyListExtensionError -= SearchListFailed;
        }
    }
}
